/*
 * Maps one JSON object onto properties via Newtonsoft.Json; GetVorgangModel keeps a list of these
 * in Beratungsfolge, and Beschluss nests a MediaModel.
 */
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models
{
    public class BeratungModel : Model
    {
        [JsonProperty("idtermin")]
        public int? Idtermin { get; set; }

        /// <summary>
        /// Termin is the only non-nullable value here: a missing key gives DateTime.MinValue, and a
        /// JSON null fails deserialization.
        /// </summary>
        [JsonProperty("termin")]
        public DateTime Termin { get; set; }

        [JsonProperty("idstatusns")]
        public int? Idstatusns { get; set; }

        [JsonProperty("idgremium")]
        public int? Idgremium { get; set; }

        [JsonProperty("gremium")]
        public String Gremium { get; set; }

        [JsonProperty("idkennung")]
        public int? Idkennung { get; set; }

        [JsonProperty("idblocknummer")]
        public int? Idblocknummer { get; set; }

        [JsonProperty("beschluss")]
        public MediaModel Beschluss { get; set; }

        [JsonProperty("anzahlabstimmung")]
        public int? Anzahlabstimmung { get; set; }

        [JsonProperty("abstimmung")]
        public string Abstimmung { get; set; }
    }
}
