/*
 * Maps one large JSON object onto properties via Newtonsoft.Json, with no logic of its own, so a
 * missing key leaves the type's default.
 */
using LibData.classes.tools;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Windows.ApplicationModel.Contacts;

namespace LibData.classes.tools.models
{
    public class GetUserInformationModel : Model
    {
        [JsonProperty("id")]
        public int? Id { get; set; }

        [JsonProperty("anrede")]
        public string Anrede { get; set; }

        [JsonProperty("titel")]
        public string Titel { get; set; }

        [JsonProperty("vorname")]
        public string Vorname { get; set; }

        [JsonProperty("nachname")]
        public string Nachname { get; set; }

        /// <summary>
        /// Camel-cased here but all lowercase in GetKoerperschaftenModel; Newtonsoft.Json falls
        /// back to a case-insensitive match when reading, so either spelling fills this property.
        /// </summary>
        [JsonProperty("gesamteBezeichnung")]
        public string GesamteBezeichnung { get; set; }

        [JsonProperty("idfraktion")]
        public int? Idfraktion { get; set; }

        [JsonProperty("fraktion")]
        public string Fraktion { get; set; }

        [JsonProperty("workflow")]
        public bool Workflow { get; set; }

        [JsonProperty("level")]
        public int? Level { get; set; }

        /// <summary>
        /// Zugriffvon and Zugriffbis are non-nullable, so a JSON null fails deserialization, while
        /// Passwordvalidtill may be null.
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

        [JsonProperty("menuitems")]
        public List<KeyValueModel> Menuitems { get; set; }

        /// <summary>
        /// Each of these three dates is nullable and stays null when absent.
        /// </summary>
        [JsonProperty("persDatenGeloeschtAmAnnotations")]
        public DateTime? PersDatenGeloeschtAmAnnotations { get; set; }

        [JsonProperty("persDatenGeloeschtAmAkten")]
        public DateTime? PersDatenGeloeschtAmAkten { get; set; }

        [JsonProperty("persDatenGeloeschtAmGroups")]
        public DateTime? PersDatenGeloeschtAmGroups { get; set; }

        /// <summary>
        /// Chat and DocumentsPapersAkten are bool?, so a missing key is null rather than false.
        /// </summary>
        [JsonProperty("chat")]
        public Boolean? Chat { get; set; }

        [JsonProperty("documentsPapersAkten")]
        public Boolean? DocumentsPapersAkten { get; set; }

        [JsonProperty("userMerged")]
        public DateTime? UserMerged { get; set; }
    }
}
