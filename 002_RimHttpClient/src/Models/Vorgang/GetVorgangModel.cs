/*
 * Binds MediaModel documents singly and in lists, BeratungModel entries under beratungsfolge, and
 * one GenehmigungsvermerkModel. Every member except Federfuehrung is declared nullable.
 */
namespace RimHttpClient.Models.Vorgang
{
    using Newtonsoft.Json;

    public class GetVorgangModel
    {
        [JsonProperty("idTop")]
        public int? IdTop { get; set; }

        [JsonProperty("idSitzung")]
        public int? IdSitzung { get; set; }

        [JsonProperty("typ")]
        public string? Typ { get; set; }

        [JsonProperty("nummer")]
        public string? Nummer { get; set; }

        [JsonProperty("betreff")]
        public string? Betreff { get; set; }

        [JsonProperty("federfuehrung")]
        public string Federfuehrung { get; set; }

        [JsonProperty("vorlage")]
        public MediaModel? Vorlage { get; set; }

        /// <summary>
        /// Two separate MediaModel lists, korrespondierendevorlage and ergaenzendevorlage, each
        /// null when its key is absent.
        /// </summary>
        [JsonProperty("korrespondierendevorlage")]
        public List<MediaModel>? Korrespondierendevorlage { get; set; }

        [JsonProperty("ergaenzendevorlage")]
        public List<MediaModel>? Ergaenzendevorlage { get; set; }

        [JsonProperty("beschluss")]
        public MediaModel? Beschluss { get; set; }

        [JsonProperty("niederschrift")]
        public MediaModel? Niederschrift { get; set; }

        /// <summary>
        /// Each BeratungModel requires a termin date, so a single entry whose termin is null makes
        /// the whole deserialization throw.
        /// </summary>
        [JsonProperty("beratungsfolge")]
        public List<BeratungModel>? Beratungsfolge { get; set; }

        [JsonProperty("genehmigungsvermerk")]
        public GenehmigungsvermerkModel? Genehmigungsvermerk { get; set; }
    }

}
