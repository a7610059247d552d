using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace RimHttpClient.Models
{
    /// <summary>
    /// One page of results; Links.Next points to the following page.
    /// </summary>
    public class PaginationModel<T>
    {
        [JsonProperty("data")]
        public List<T> Data { get; [param: AllowNull] set; }

        [JsonProperty("links")]
        public PaginationLinksModel Links { get; [param: AllowNull] set; }

        [JsonProperty("serverDateTime")]
        public DateTime ServerDateTime { get; set; }

        /// <summary>
        /// Fasst die bisher geladenen Daten mit neu gepullten GetItems-Daten zusammen. 
        /// Wird so lange wiederholt, bis die Liste der 'Links.Next' zu einem Ende kommt.
        /// </summary>
        public async Task<List<T>> GetCompleteData(IRimHttpClient rimClient)
        {
            // Data and Links are assumed to be non-null; a null value throws.
            var result = new List<T>();
            result.AddRange(Data);

            var next = Links.Next;

            // Paging stops when Next is empty or has no numeric lastSeenId parameter. A server
            // that keeps sending the same link keeps the loop running.
            while (!string.IsNullOrEmpty(next) && (new System.Text.RegularExpressions.Regex(".*lastSeenId=(\\d+)")).IsMatch(next))
            {
                // Each page is fetched in turn. With no page limit the whole result set is held in
                // memory.
                var nextPaginationModel = await rimClient.GetPage<T>(next);

                result.AddRange(nextPaginationModel.Data);
                next = nextPaginationModel.Links.Next;
            }

            return result;
        }
    }
}
