/*
 * Paging links of a server response. PaginationModel.GetCompleteData reads only Next.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models.Pagination
{
    public class PaginationLinksModel : Model
    {
        [JsonProperty(PropertyName = "self")] public string Self { get; set; }

        [JsonProperty(PropertyName = "first")] public string First { get; set; }

        /// <summary>
        /// Null or empty on the last page, which ends the loop in GetCompleteData.
        /// </summary>
        [JsonProperty(PropertyName = "next")] public string Next { get; set; }
    }
}
