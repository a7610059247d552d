/*
 * Maps one JSON object with an id, two type strings and two status fields.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class GetNewItemsModel : Model
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("typ")]
        public string Typ { get; set; }

        [JsonProperty("doktyp")]
        public string Doktyp { get; set; }
        [JsonProperty("ablage")]
        public bool Ablage { get; set; }

        /// <summary>
        /// A string here, whereas NewsItemModelIncremental and NewsItemUpdate read the same key as
        /// bool.
        /// </summary>
        [JsonProperty("gelesen")]
        public string Gelesen { get; set; }
    }
}
