/*
 * Binds one list item carrying a tree string and lft, rgt and depth integers. It also holds ids,
 * labels, an optional MediaModel attachment and a nullable list of RelationModel entries.
 */
namespace RimHttpClient.Models.Top
{
    using Newtonsoft.Json;

    public class ToListItem
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("tree")]
        public string Tree { get; set; } = default!;

        [JsonProperty("lft")]
        public int Lft { get; set; }

        [JsonProperty("rgt")]
        public int Rgt { get; set; }

        [JsonProperty("depth")]
        public int Depth { get; set; }

        [JsonProperty("idherkunft")]
        public int Idherkunft { get; set; }

        [JsonProperty("idtermin")]
        public int? Idtermin { get; set; }

        [JsonProperty("topnrtext")]
        public string Topnrtext { get; set; } = default!;

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; } = default!;

        /// <summary>
        /// Nullable, so an item whose idparent is null or missing deserializes with no parent id
        /// instead of 0.
        /// </summary>
        [JsonProperty("idparent")]
        public int? Idparent { get; set; }

        [JsonProperty("anlage")]
        public MediaModel? Anlage { get; set; }

        [JsonProperty("relations")]
        public List<RelationModel>? Relations { get; set; }
    }
}
