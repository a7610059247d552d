/*
 * Maps a JSON object with id, bezeichnung, gruppierung and sortierung, the same four keys as
 * GetGremienModel and GetFraktionenModel but without their flag.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class GroupModel : Model
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; }

        [JsonProperty("gruppierung")]
        public int Gruppierung { get; set; }

        [JsonProperty("sortierung")]
        public int Sortierung { get; set; }
    }
}
