/*
 * Binds a required termin date, nullable integer ids and counts, the gremium and abstimmung
 * strings, and an optional beschluss MediaModel.
 */
namespace RimHttpClient.Models.Vorgang
{
    using Newtonsoft.Json;
    using System;

    public class BeratungModel
    {
        [JsonProperty("idtermin")]
        public int? Idtermin { get; set; }

        /// <summary>
        /// Unlike the nullable idtermin, this date is required. A JSON null throws, and a missing
        /// key yields DateTime.MinValue.
        /// </summary>
        [JsonProperty("termin")]
        public DateTime Termin { get; set; }

        [JsonProperty("idstatusns")]
        public int? Idstatusns { get; set; }

        [JsonProperty("idgremium")]
        public int? Idgremium { get; set; }

        [JsonProperty("gremium")]
        public string Gremium { get; set; } = default!;

        [JsonProperty("idkennung")]
        public int? Idkennung { get; set; }

        [JsonProperty("idblocknummer")]
        public int? Idblocknummer { get; set; }

        [JsonProperty("beschluss")]
        public MediaModel? Beschluss { get; set; }

        [JsonProperty("anzahlabstimmung")]
        public int? Anzahlabstimmung { get; set; }

        [JsonProperty("abstimmung")]
        public string Abstimmung { get; set; } = default!;
    }

}
