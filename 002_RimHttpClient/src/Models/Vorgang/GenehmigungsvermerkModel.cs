/*
 * Binds one JSON object where every member except id is nullable, so absent keys come through as
 * null.
 */
namespace RimHttpClient.Models.Vorgang
{
    using Newtonsoft.Json;


    public class GenehmigungsvermerkModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("doktyp")]
        public string? Doktyp { get; set; }

        [JsonProperty("idherkunft")]
        public int? Idherkunft { get; set; }

        [JsonProperty("abweichend")]
        public int? Abweichend { get; set; }

        [JsonProperty("idgremium")]
        public int? Idgremium { get; set; }

        [JsonProperty("idkennung")]
        public int? Idkennung { get; set; }

        /// <summary>
        /// Same MediaModel shape as the beschluss members of BeratungModel and TopModel.
        /// </summary>
        [JsonProperty("beschluss")]
        public MediaModel? Beschluss { get; set; }

    }
}
