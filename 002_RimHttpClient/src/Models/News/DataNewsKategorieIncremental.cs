/*
 * Groups a list of NewsKategorieModelIncremental categories with a list of integer ids, under the
 * keys categories and deleted.
 */
namespace RimHttpClient.Models.News
{
    using Newtonsoft.Json;

    public class DataNewsKategorieIncremental
    {
        [JsonProperty("categories")]
        public List<NewsKategorieModelIncremental> Categories { get; set; } = default!;

        [JsonProperty("deleted")]
        public List<int> Deleted { get; set; } = default!;
    }
}
