/*
 * Binds the same keys as NewsItemModelIncremental except gelesen and archivierenab, with stricter
 * types. Betreff, Inhalt and Author are non-nullable strings, and Gueltigvon and Erstelltam are
 * non-nullable dates.
 */
namespace RimHttpClient.Models.News
{
    using Newtonsoft.Json;

    public class NewsItemModelLegacy
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("betreff")]
        public string Betreff { get; set; } = default!;

        [JsonProperty("inhalt")]
        public string Inhalt { get; set; } = default!;

        [JsonProperty("author")]
        public string Author { get; set; } = default!;

        /// <summary>
        /// An explicit JSON null here makes Newtonsoft.Json throw, and a missing key leaves
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("gueltigvon")]
        public DateTime Gueltigvon { get; set; }

        [JsonProperty("gueltigbis")]
        public DateTime? Gueltigbis { get; set; }

        [JsonProperty("erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        [JsonProperty("sortierung")]
        public int? Sortierung { get; set; }

        [JsonProperty("idstatus")]
        public int Idstatus { get; set; }

        [JsonProperty("bild")]
        public MediaModel? Bild { get; set; }

        [JsonProperty("anlagen")]
        public List<MediaModel>? Anlagen { get; set; }
    }
}
