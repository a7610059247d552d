/*
 * Extends NewsItemModelIncremental, so its JSON carries every base key plus kategorieIds and a
 * nullable geloeschtam.
 */
namespace RimHttpClient.Models.News
{
    using Newtonsoft.Json;

    public class NewsItemModelMultiCategory : NewsItemModelIncremental
    {
        [JsonProperty("kategorieIds")]
        public List<int> KategorieIds { get; set; } = default!;

        [JsonProperty("geloeschtam")]
        public DateTime? Geloeschtam { get; set; }
    }
}
