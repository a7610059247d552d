/*
 * Maps an incremental news response: changed categories and a list of deleted ids inside a data
 * object, plus a serverDateTime timestamp beside it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RimHttpClient.Models.News
{
    public class NewsResponseModel
    {
        [JsonProperty("data")]
        public Data Data { get; set; }

        [JsonProperty("serverDateTime")]
        public DateTime ServerDateTime { get; set; }
    }

    public class Data
    {
        [JsonProperty("categories")]
        public List<GetNewsModelIncremental> Categories { get; set; }

        /// <summary>
        /// Holds bare integer ids rather than item objects.
        /// </summary>
        [JsonProperty("deleted")]
        public List<int> Deleted { get; set; }
    }
}
