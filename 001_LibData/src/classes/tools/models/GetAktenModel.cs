/*
 * Maps one JSON record onto properties through Newtonsoft.Json. Unlike the Model-based classes
 * beside it, it inherits from ResponseModel, as GetToListModel does.
 */
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models
{
    public class GetAktenModel : ResponseModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("idbesitzer")]
        public int Idbesitzer { get; set; }

        [JsonProperty("typ")]
        public string Typ { get; set; }

        [JsonProperty("idtermin")]
        public int? Idtermin { get; set; }

        [JsonProperty("idherkunft")]
        public int Idherkunft { get; set; }

        [JsonProperty("typherkunft")]
        public int Typherkunft { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; }

        [JsonProperty("datei")]
        public string Datei { get; set; }

        /// <summary>
        /// Dateigroesse is a 32-bit int, so a JSON number above 2,147,483,647 makes deserialization
        /// fail.
        /// </summary>
        [JsonProperty("dateigroesse")]
        public int Dateigroesse { get; set; }

        /// <summary>
        /// Kept as the raw integer from the JSON; no mapping to a flag happens here.
        /// </summary>
        [JsonProperty("papierkorb")]
        public int Papierkorb { get; set; }

        [JsonProperty("erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        [JsonProperty("geloeschtam")]
        public DateTime? Geloeschtam { get; set; }

        /// <summary>
        /// Nullable, so a missing sharedfrom stays null instead of becoming 0.
        /// </summary>
        [JsonProperty("sharedfrom")]
        public int? Sharedfrom { get; set; }

        /// <summary>
        /// A missing key leaves Sharedto null, while an empty JSON array gives a zero-length array.
        /// </summary>
        [JsonProperty("sharedto")]
        public int[] Sharedto { get; set; }
    }
}
