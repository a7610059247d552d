/*
 * Pairs an id with a gelesen flag, under the JSON keys id and gelesen.
 */
namespace RimHttpClient.Models.News
{
    using Newtonsoft.Json;
    public class NewsItemUpdate
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("gelesen")]
        public bool Gelesen { get; set; }
    }
}
