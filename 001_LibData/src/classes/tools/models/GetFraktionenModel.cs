/*
 * Maps a JSON object with id, bezeichnung, gruppierung, sortierung and the flag eigene;
 * GetGremienModel has the same shape but reads eigenes.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class GetFraktionenModel : Model
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; }

        [JsonProperty("gruppierung")]
        public int Gruppierung { get; set; }

        [JsonProperty("sortierung")]
        public int Sortierung { get; set; }

        [JsonProperty("eigene")]
        public bool Eigene { get; set; }
    }
}
