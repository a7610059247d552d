/*
 * Matches GetFraktionenModel field for field, except that its flag reads the key eigenes;
 * GroupModel has the same keys without any flag.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class GetGremienModel : Model
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; }

        [JsonProperty("gruppierung")]
        public int Gruppierung { get; set; }

        [JsonProperty("sortierung")]
        public int Sortierung { get; set; }

        [JsonProperty("eigenes")]
        public bool Eigenes { get; set; }
    }
}
