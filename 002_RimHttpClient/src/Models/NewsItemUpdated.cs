/*
 * Pairs an item id with an updated flag, mapped to the JSON keys id and updated.
 */
using Newtonsoft.Json;

namespace RimHttpClient.Models
{
    public class NewsItemUpdated
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("updated")]
        public bool Updated { get; set; }
    }
}
