/*
 * Binds optional MediaModel documents under vorlage and beschluss, text fields, and a mix of
 * required and nullable integer ids.
 */
namespace RimHttpClient.Models.Top
{
    using Newtonsoft.Json;

    public class TopModel
    {
        [JsonProperty("vorlage")]
        public MediaModel? Vorlage { get; set; }

        [JsonProperty("beschluss")]
        public MediaModel? Beschluss { get; set; }

        [JsonProperty("topnrtext")]
        public string Topnrtext { get; set; } = default!;

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; } = default!;

        [JsonProperty("nummer")]
        public string Nummer { get; set; } = default!;

        /// <summary>
        /// Idtop and Idfreiertop are both nullable, so either may be absent. Code reading them must
        /// handle null rather than expect 0.
        /// </summary>
        [JsonProperty("idtop")]
        public int? Idtop { get; set; }

        [JsonProperty("idfreiertop")]
        public int? Idfreiertop { get; set; }

        [JsonProperty("idsitzung")]
        public int Idsitzung { get; set; }

        [JsonProperty("idblocknummer")]
        public int? Idblocknummer { get; set; }

        /// <summary>
        /// Not nullable, so a missing ebene1 key reads as 0 and a JSON null throws.
        /// </summary>
        [JsonProperty("ebene1")]
        public int Ebene1 { get; set; }

        [JsonProperty("idterminprotokoll")]
        public int? Idterminprotokoll { get; set; }

        [JsonProperty("doktypprotokoll")]
        public string? Doktypprotokoll { get; set; }
    }
}
