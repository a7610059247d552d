/*
 * Receives the JSON result of S24HttpClient.CheckAppServer; both flags default to false when their
 * keys are missing, and UrlValidUntil stays null.
 */
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models
{
    public class CheckAppServerModel : Model
    {
        [JsonProperty("urlvalid")]
        public Boolean UrlValid { get; set; }

        [JsonProperty("urlvaliduntil")]
        public DateTime? UrlValidUntil { get; set; }

        [JsonProperty("success")]
        public Boolean Success { get; set; }
    }
}
