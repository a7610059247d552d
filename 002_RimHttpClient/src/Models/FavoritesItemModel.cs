/*
 * Maps one favorites entry with camelCase JSON keys, holding the IdCollection it belongs to and
 * its TypHerkunft/IdHerkunft pair.
 */
using System;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class FavoritesItemModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("idCollection")]
        public int IdCollection { get; set; }

        [JsonProperty("typHerkunft")]
        public int TypHerkunft { get; set; }

        [JsonProperty("idHerkunft")]
        public int IdHerkunft { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key leaves DateTime.MinValue and a JSON null throws, unlike
        /// the two nullable dates below.
        /// </summary>
        [JsonProperty("erstelltAm")]
        public DateTime ErstelltAm { get; set; }

        [JsonProperty("geaendertAm")]
        public DateTime? GeaendertAm { get; set; }

        [JsonProperty("geloeschtAm")]
        public DateTime? GeloeschtAm { get; set; }
    }
}
