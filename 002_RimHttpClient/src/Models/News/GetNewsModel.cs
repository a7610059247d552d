/*
 * Defines the Newtonsoft.Json mapping for a news category that holds a list of items, each with
 * text fields, timestamps, an optional sort value, a status number and media references.
 * Properties bind to lowercase JSON keys through JsonProperty, so renaming a C# property leaves
 * the wire format unchanged.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RimHttpClient.Models.News
{
    public class GetNewsModel
    {
        [JsonProperty("typ")]
        public string Typ { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("elemente")]
        public List<NewsItemModel> Elemente { get; set; }

        [JsonProperty("idstatus")]
        public int Idstatus { get; set; }


    }


    public class NewsItemModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("betreff")]
        public string Betreff { get; set; }

        [JsonProperty("inhalt")]
        public string Inhalt { get; set; }

        [JsonProperty("author")]
        public string Author { get; set; }

        /// <summary>
        /// Non-nullable, so a JSON null here makes Newtonsoft.Json throw, and an absent key leaves
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("gueltigvon")]
        public DateTime Gueltigvon { get; set; }

        /// <summary>
        /// Nullable, so a null or missing value deserializes to null rather than failing.
        /// </summary>
        [JsonProperty("gueltigbis")]
        public DateTime? Gueltigbis { get; set; }

        [JsonProperty("erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        /// <summary>
        /// Nullable as well, so items may arrive without any sortierung value.
        /// </summary>
        [JsonProperty("sortierung")]
        public int? Sortierung { get; set; }

        [JsonProperty("idstatus")]
        public int Idstatus { get; set; }

        [JsonProperty("bild")]
        public MediaModel Bild { get; set; }

        /// <summary>
        /// A single bild object is kept apart from the anlagen list, although both use MediaModel.
        /// </summary>
        [JsonProperty("anlagen")]
        public List<MediaModel> Anlagen { get; set; }
    }
}
