/*
 * Maps one news item from the incremental feed. It carries every NewsItemModel field, plus an
 * archivierenab timestamp and a gelesen flag.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RimHttpClient.Models
{
    public class NewsItemModelIncremental
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("betreff")]
        public string Betreff { get; set; }

        [JsonProperty("inhalt")]
        public string Inhalt { get; set; }

        [JsonProperty("author")]
        public string Author { get; set; }

        [JsonProperty("gueltigvon")]
        public DateTime Gueltigvon { get; set; }

        [JsonProperty("gueltigbis")]
        public DateTime? Gueltigbis { get; set; }

        [JsonProperty("erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        /// <summary>
        /// Non-nullable like Gueltigvon and Erstelltam, so a JSON null throws during
        /// deserialization, and an absent key leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("archivierenab")]
        public DateTime ArchivierenAb { get; set; }

        [JsonProperty("sortierung")]
        public int? Sortierung { get; set; }

        [JsonProperty("idstatus")]
        public int Idstatus { get; set; }

        /// <summary>
        /// Plain bool, so an absent key leaves it false.
        /// </summary>
        [JsonProperty("gelesen")]
        public bool Gelesen { get; set; }

        [JsonProperty("bild")]
        public MediaModel Bild { get; set; }

        [JsonProperty("anlagen")]
        public List<MediaModel> Anlagen { get; set; }
    }
}
