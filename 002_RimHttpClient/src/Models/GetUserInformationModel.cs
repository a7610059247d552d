/*
 * Maps the user profile returned by the server, with plain fields, flags, nullable dates and a
 * list of menu entries. Non-nullable members take their default when a key is missing and make
 * Newtonsoft throw on a JSON null. Nullable ones keep null, which lets callers tell "not sent"
 * from false or zero. Key casing is mixed, so each JsonProperty name must match the server exactly
 * as written.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class GetUserInformationModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("anrede")]
        public string Anrede { get; [param: AllowNull] set; }

        [JsonProperty("titel")]
        public string Titel { get; [param: AllowNull] set; }

        [JsonProperty("vorname")]
        public string Vorname { get; [param: AllowNull] set; }

        [JsonProperty("nachname")]
        public string Nachname { get; [param: AllowNull] set; }

        /// <summary>
        /// This key is camelCase, while most keys in this class are lowercase.
        /// </summary>
        [JsonProperty("gesamteBezeichnung")]
        public string GesamteBezeichnung { get; [param: AllowNull] set; }

        [JsonProperty("idfraktion")]
        public int? Idfraktion { get; set; }

        [JsonProperty("fraktion")]
        public string Fraktion { get; [param: AllowNull] set; }

        [JsonProperty("workflow")]
        public bool Workflow { get; set; }

        [JsonProperty("level")]
        public int? Level { get; set; }

        /// <summary>
        /// Zugriffvon and Zugriffbis are non-nullable, so a missing key yields DateTime.MinValue
        /// for both.
        /// </summary>
        [JsonProperty("zugriffvon")]
        public DateTime Zugriffvon { get; set; }

        [JsonProperty("zugriffbis")]
        public DateTime Zugriffbis { get; set; }

        [JsonProperty("passwordvalid")]
        public bool Passwordvalid { get; set; }

        [JsonProperty("passwordvalidtill")]
        public DateTime? Passwordvalidtill { get; set; }

        [JsonProperty("akte")]
        public bool Akte { get; set; }

        [JsonProperty("fraktionsarbeit")]
        public bool Fraktionsarbeit { get; set; }

        [JsonProperty("fraktionsadmin")]
        public bool Fraktionsadmin { get; set; }

        /// <summary>
        /// The menu arrives as a list of key/value pairs rather than a dictionary, so order and
        /// duplicate keys survive, and it stays null if the key is absent.
        /// </summary>
        [JsonProperty("menuitems")]
        public List<KeyValueModel> Menuitems { get; [param: AllowNull] set; }

        /// <summary>
        /// These three dates use the same Annotations, Akten and Groups split as
        /// DeletePrivateDataModel, which adds a fourth date for favorites that has no counterpart
        /// here.
        /// </summary>
        [JsonProperty("persDatenGeloeschtAmAnnotations")]
        public DateTime? PersDatenGeloeschtAmAnnotations { get; set; }

        [JsonProperty("persDatenGeloeschtAmAkten")]
        public DateTime? PersDatenGeloeschtAmAkten { get; set; }

        [JsonProperty("persDatenGeloeschtAmGroups")]
        public DateTime? PersDatenGeloeschtAmGroups { get; set; }

        /// <summary>
        /// Chat and DocumentsPapersAkten are bool?, so null means the server did not send them,
        /// while Favorites below is a plain bool and defaults to false.
        /// </summary>
        [JsonProperty("chat")]
        public bool? Chat { get; set; }

        [JsonProperty("favorites")]
        public bool Favorites { get; set; }

        [JsonProperty("documentsPapersAkten")]
        public bool? DocumentsPapersAkten { get; set; }

        [JsonProperty("userMerged")]
        public DateTime? UserMerged { get; set; }

        [JsonProperty("documentsPapersBeschluesseAbweichend")]
        public bool DocumentsPapersBeschluesseAbweichend { get; set; }

        [JsonProperty("documentsPapersBeschluesseUmfang")]
        public int DocumentsPapersBeschluesseUmfang { get; set; }
    }
}
