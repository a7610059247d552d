/*
 * Pairs an item id with a gelesen flag, mapped to the JSON keys id and gelesen.
 */
using Newtonsoft.Json;

namespace RimHttpClient.Models
{
    public class NewsItemUpdate
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("gelesen")]
        public bool Gelesen { get; set; }
    }
}
