/*
 * Maps one favorites collection with camelCase JSON keys, unlike the lowercase keys of most other
 * models.
 */
using System;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class FavoritesCollectionModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("idOwner")]
        public int IdOwner { get; set; }

        [JsonProperty("name")]
        public string Name { get; [param: AllowNull] set; }

        /// <summary>
        /// Sort is a long, so values past the int range still deserialize.
        /// </summary>
        [JsonProperty("sort")]
        public long Sort { get; set; }

        [JsonProperty("erstelltAm")]
        public DateTime ErstelltAm { get; set; }

        [JsonProperty("geaendertAm")]
        public DateTime? GeaendertAm { get; set; }

        /// <summary>
        /// A missing key or a JSON null leaves this null.
        /// </summary>
        [JsonProperty("geloeschtAm")]
        public DateTime? GeloeschtAm { get; set; }
    }
}
