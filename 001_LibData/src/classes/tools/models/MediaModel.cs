/*
 * JSON node for one document or attachment. It is used by TopModel, GetTopsModel and
 * NewsItemModel. Anlagen nests further MediaModel nodes, so a document can form a tree of
 * attachments of any depth. Most ids are nullable, so one shape serves several kinds of document.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class MediaModel : Model
    {
        /// <summary>
        /// List of KeyValueModel entries. It is null when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "parameter")] public List<KeyValueModel> Parameter { get; set; }

        [JsonProperty(PropertyName = "typ")] public string Typ { get; set; }

        /// <summary>
        /// Recursive children. Any code that walks this tree must handle a null list at each level.
        /// </summary>
        [JsonProperty(PropertyName = "anlagen")]
        public List<MediaModel> Anlagen { get; set; }

        [JsonProperty(PropertyName = "dateiname")]
        public string Dateiname { get; set; }

        /// <summary>
        /// Non-nullable bool, so it reads false both when the key is absent and when it is false.
        /// </summary>
        [JsonProperty(PropertyName = "existiert")]
        public bool Existiert { get; set; }

        [JsonProperty(PropertyName = "anlagebeschluss")]
        public int? Anlagebeschluss { get; set; }

        [JsonProperty(PropertyName = "id")] public int? Id { get; set; }

        [JsonProperty(PropertyName = "idherkunft")]
        public int? Idherkunft { get; set; }

        [JsonProperty(PropertyName = "idkennung")]
        public int? Idkennung { get; set; }

        [JsonProperty(PropertyName = "doktyp")]
        public string Doktyp { get; set; }

        [JsonProperty(PropertyName = "doktypzusatz")]
        public string Doktypzusatz { get; set; }

        [JsonProperty(PropertyName = "name")] public string Name { get; set; }

        [JsonProperty(PropertyName = "kurzname")]
        public string Kurzname { get; set; }

        [JsonProperty(PropertyName = "betreff")]
        public string Betreff { get; set; }

        [JsonProperty(PropertyName = "nummer")]
        public string Nummer { get; set; }

        /// <summary>
        /// Non-nullable, unlike Aktualisiert. A JSON null here makes deserialization fail, and a
        /// missing key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "exportiert")]
        public DateTime Exportiert { get; set; }

        [JsonProperty(PropertyName = "aktualisiert")]
        public DateTime? Aktualisiert { get; set; }

        [JsonProperty(PropertyName = "idtermin")]
        public int? Idtermin { get; set; }

        /// <summary>
        /// A long rather than an int, so sort keys beyond the int range still fit.
        /// </summary>
        [JsonProperty(PropertyName = "sortierung")]
        public long? Sortierung { get; set; }

        [JsonProperty(PropertyName = "idtopstyp")]
        public int? Idtopstyp { get; set; }

        [JsonProperty(PropertyName = "idstatus")]
        public int? Idstatus { get; set; }

        [JsonProperty(PropertyName = "link")]
        public string Link { get; set; }

        [JsonProperty(PropertyName = "linktype")]
        public string Linktype { get; set; }

        [JsonProperty(PropertyName = "idparent")]
        public int? Idparent { get; set; }

        /// <summary>
        /// Stays false unless the payload sets it.
        /// </summary>
        [JsonProperty(PropertyName = "pdfpwdprotection")]
        public bool PdfPasswordProtection { get; set; }
    }
}
