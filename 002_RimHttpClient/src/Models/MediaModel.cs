/*
 * Maps one media or document node, with its metadata, key/value parameters and nested attachments.
 * Most ids are int? so that a JSON null or a missing key survives as null. Exportiert and
 * Existiert are non-nullable and take defaults when absent. One attachment level has the same
 * shape as its parent, so a document tree deserializes in a single pass.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class MediaModel
    {
        /// <summary>
        /// A list of pairs rather than a dictionary keeps the server's order and tolerates
        /// duplicate keys.
        /// </summary>
        [JsonProperty("parameter")]
        public List<KeyValueModel> Parameter { get; [param: AllowNull] set; }

        [JsonProperty("typ")]
        public string Typ { get; [param: AllowNull] set; }

        /// <summary>
        /// Recursive type, so attachments nest as deep as the JSON does, and each level is null
        /// when its "anlagen" key is missing.
        /// </summary>
        [JsonProperty("anlagen")]
        public List<MediaModel> Anlagen { get; [param: AllowNull] set; }

        [JsonProperty("dateiname")]
        public string Dateiname { get; set; }

        [JsonProperty("existiert")]
        public bool Existiert { get; set; }

        [JsonProperty("anlagebeschluss")]
        public int? Anlagebeschluss { get; set; }

        [JsonProperty("id")]
        public int? Id { get; set; }

        [JsonProperty("idherkunft")]
        public int? Idherkunft { get; set; }

        [JsonProperty("idkennung")]
        public int? Idkennung { get; set; }

        [JsonProperty("doktyp")]
        public string Doktyp { get; set; }

        [JsonProperty("doktypzusatz")]
        public string Doktypzusatz { get; [param: AllowNull] set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("kurzname")]
        public string Kurzname { get; set; }

        [JsonProperty("betreff")]
        public string Betreff { get; set; }

        [JsonProperty("nummer")]
        public string Nummer { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key gives DateTime.MinValue and a JSON null throws, while
        /// Aktualisiert below stays null in both cases.
        /// </summary>
        [JsonProperty("exportiert")]
        public DateTime Exportiert { get; set; }

        [JsonProperty("aktualisiert")]
        public DateTime? Aktualisiert { get; set; }

        [JsonProperty("idtermin")]
        public int? Idtermin { get; set; }

        /// <summary>
        /// Sortierung is a long?, unlike the int sort fields in the Gremium and Fraktion models.
        /// </summary>
        [JsonProperty("sortierung")]
        public long? Sortierung { get; set; }

        [JsonProperty("idtopstyp")]
        public int? Idtopstyp { get; set; }

        [JsonProperty("idstatus")]
        public int? Idstatus { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("linktype")]
        public string Linktype { get; set; }

        [JsonProperty("idparent")]
        public int? Idparent { get; set; }

        /// <summary>
        /// The PropertyName form binds the key exactly as the positional form used elsewhere does.
        /// </summary>
        [JsonProperty(PropertyName = "pdfpwdprotection")]
        public bool PdfPasswordProtection { get; set; }
    }
}
