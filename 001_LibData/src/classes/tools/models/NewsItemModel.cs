/*
 * JSON shape of one news item: subject, content, author, validity range, dates, status, one image
 * and attachment files.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class NewsItemModel : Model
    {
        [JsonProperty("id")] public int Id { get; set; }

        [JsonProperty(PropertyName = "betreff")]
        public string Betreff { get; set; }

        [JsonProperty(PropertyName = "inhalt")]
        public string Inhalt { get; set; }

        [JsonProperty(PropertyName = "author")]
        public string Author { get; set; }

        /// <summary>
        /// Gueltigvon is required as a non-nullable DateTime, while Gueltigbis is nullable and may
        /// be null in the payload.
        /// </summary>
        [JsonProperty(PropertyName = "gueltigvon")]
        public DateTime Gueltigvon { get; set; }

        [JsonProperty(PropertyName = "gueltigbis")]
        public DateTime? Gueltigbis { get; set; }

        [JsonProperty(PropertyName = "erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty(PropertyName = "geaendertam")]
        public DateTime? Geaendertam { get; set; }

        [JsonProperty(PropertyName = "sortierung")]
        public int? Sortierung { get; set; }

        [JsonProperty(PropertyName = "idstatus")]
        public int Idstatus { get; set; }

        /// <summary>
        /// A single MediaModel, null when the item has no image key or a JSON null.
        /// </summary>
        [JsonProperty(PropertyName = "bild")] public MediaModel Bild { get; set; }

        /// <summary>
        /// Attachments use the same MediaModel shape as Bild and may be null.
        /// </summary>
        [JsonProperty(PropertyName = "anlagen")]
        public List<MediaModel> Anlagen { get; set; }
    }
}
