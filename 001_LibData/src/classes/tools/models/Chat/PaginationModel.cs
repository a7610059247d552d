/*
 * One page of a paged server response: the items, links to other pages and the server time.
 * GetCompleteData follows the next links through IRimHttpClient.GetPage and joins every page into
 * one list.
 */
using LibData.classes.tools.models.Pagination;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace LibData.classes.tools.models.Chat
{
    public class PaginationModel<T> : Model
    {
        [JsonProperty(PropertyName = "data")] public List<T> Data { get; set; }

        [JsonProperty(PropertyName = "links")] public PaginationLinksModel Links { get; set; }

        [JsonProperty(PropertyName = "serverDateTime")]
        public DateTime ServerDateTime { get; set; }

        //F-RIM-0279 get complete data including next pages and combine it into one data set
        public async Task<List<T>> GetCompleteData(IRimHttpClient rimClient)
        {
            // Builds a new list, so the Data of this page is not modified by the loop.
            var fullData = new List<T>();
            fullData.AddRange(Data);
            var next = Links.Next;
            // The loop continues only while the link contains lastSeenId followed by digits. For
            // example, "...?lastSeenId=42" fetches another page, while an empty or null link ends
            // it. Pages are requested one after another. If a server keeps returning a matching
            // link, the loop does not stop.
            while (!string.IsNullOrEmpty(next) && Regex.IsMatch(next, @".*lastSeenId=(\d+)"))
            {
                var pagination = await rimClient.GetPage<T>(next);
                // Null Data on a fetched page would make AddRange throw ArgumentNullException.
                fullData.AddRange(pagination.Data);
                next = pagination.Links.Next;
            }

            return fullData;
        }
    }
}
