/*
 * Has the same category shape as GetNewsModel, but its elemente are NewsItemModelIncremental
 * items. NewsResponseModel's Data.Categories deserializes into a list of these.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RimHttpClient.Models.News
{
    public class GetNewsModelIncremental
    {
        [JsonProperty("typ")]
        public string Typ { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// NewsItemModelIncremental lives in the enclosing RimHttpClient.Models namespace, so it
        /// resolves here without a using directive.
        /// </summary>
        [JsonProperty("elemente")]
        public List<NewsItemModelIncremental> Elemente { get; set; }

        [JsonProperty("idstatus")]
        public int Idstatus { get; set; }
    }
}
