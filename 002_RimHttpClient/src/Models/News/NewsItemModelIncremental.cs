/*
 * Binds one JSON object in which nearly every member is nullable, so keys absent from the payload
 * come through as null. Id, Idstatus and Gelesen are the non-nullable value members. They fall
 * back to 0 or false when missing and throw on an explicit JSON null.
 */
namespace RimHttpClient.Models.News
{
    using Newtonsoft.Json;
    public class NewsItemModelIncremental
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("betreff")]
        public string? Betreff { get; set; }

        [JsonProperty("inhalt")]
        public string? Inhalt { get; set; }

        [JsonProperty("author")]
        public string? Author { get; set; }

        [JsonProperty("gueltigvon")]
        public DateTime? Gueltigvon { get; set; }

        [JsonProperty("gueltigbis")]
        public DateTime? Gueltigbis { get; set; }

        [JsonProperty("erstelltam")]
        public DateTime? Erstelltam { get; set; }

        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        [JsonProperty("archivierenab")]
        public DateTime? ArchivierenAb { get; set; }

        [JsonProperty("sortierung")]
        public int? Sortierung { get; set; }

        [JsonProperty("idstatus")]
        public int Idstatus { get; set; }

        [JsonProperty("gelesen")]
        public bool Gelesen { get; set; }

        /// <summary>
        /// Holds a single MediaModel, while anlagen carries a list of them.
        /// </summary>
        [JsonProperty("bild")]
        public MediaModel? Bild { get; set; }

        [JsonProperty("anlagen")]
        public List<MediaModel>? Anlagen { get; set; }
    }
}
