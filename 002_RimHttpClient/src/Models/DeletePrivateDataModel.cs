/*
 * Holds the reply to a deletion request, with a success flag, an optional message and four
 * nullable dates for Annotations, Akten, Groups and Favorites.
 */
using System;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class DeletePrivateDataModel
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        /// <summary>
        /// A missing key or a JSON null leaves each of these dates null, so null means "no date
        /// reported".
        /// </summary>
        [JsonProperty("dateAnnotations")]
        public DateTime? DateAnnotations { get; set; }

        [JsonProperty("dateAkten")]
        public DateTime? DateAkten { get; set; }

        [JsonProperty("dateGroups")]
        public DateTime? DateGroups { get; set; }

        [JsonProperty("dateFavorites")]
        public DateTime? DateFavorites { get; set; }

        [JsonProperty("msg")]
        public string Msg { get; [param: AllowNull] set; }
    }
}
