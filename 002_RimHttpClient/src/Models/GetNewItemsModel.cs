/*
 * Maps one entry of a new-items result with its id, typ, doktyp and flags.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class GetNewItemsModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("typ")]
        public string Typ { get; [param: AllowNull] set; }

        [JsonProperty("doktyp")]
        public string Doktyp { get; [param: AllowNull] set; }

        [JsonProperty("ablage")]
        public bool Ablage { get; set; }

        /// <summary>
        /// Gelesen is a string, not a bool, so any JSON value type other than a string would not
        /// map cleanly.
        /// </summary>
        [JsonProperty("gelesen")]
        public string Gelesen { get; [param: AllowNull] set; }
    }
}
