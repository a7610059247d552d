/*
 * Holds the paging links of a response. PaginationModel.GetCompleteData keeps following Next while
 * it is non-empty and contains lastSeenId followed by digits.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace RimHttpClient.Models
{
    public class PaginationLinksModel
    {
        [JsonProperty("self")]
        public string Self { get; [param: AllowNull] set; }

        [JsonProperty("first")]
        public string First { get; [param: AllowNull] set; }

        [JsonProperty("next")]
        public string Next { get; [param: AllowNull] set; }
    }
}
