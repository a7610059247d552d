/*
 * Pairs an id with an updated flag; missing keys give 0 and false.
 */
namespace RimHttpClient.Models.News
{
    using Newtonsoft.Json;

    public class NewsItemUpdated
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("updated")]
        public bool Updated { get; set; }
    }
}
