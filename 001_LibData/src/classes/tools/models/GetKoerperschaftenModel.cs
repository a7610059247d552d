/*
 * Maps one JSON object that is used on its own and also as an element of GetGruppenModel.Member.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class GetKoerperschaftenModel : Model
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("gesamtebezeichnung")]
        public string Gesamtebezeichnung { get; set; }

        [JsonProperty("vorname")]
        public string Vorname { get; set; }

        [JsonProperty("nachname")]
        public string Nachname { get; set; }

        [JsonProperty("idfraktion")]
        public int? Idfraktion { get; set; }

        /// <summary>
        /// Each string key of the JSON object maps to an integer; a value that is not an integer
        /// makes deserialization fail.
        /// </summary>
        [JsonProperty("rights")]
        public Dictionary<string, int> Rights { get; set; }

        /// <summary>
        /// Nullable, so an absent key stays null and is kept apart from false.
        /// </summary>
        [JsonProperty("active")]
        public bool? Active { get; set; }

        [JsonProperty("idtypkoerperschaft")]
        public int? Idtypkoerperschaft { get; set; }
    }
}
