/*
 * Maps one Gremium entry from JSON. Its shape mirrors GetFraktionenModel except that the flag is
 * keyed "eigenes", and a missing key leaves false.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    public class GetGremienModel
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; [param: AllowNull] set; }

        [JsonProperty("gruppierung")]
        public int Gruppierung { get; set; }

        [JsonProperty("sortierung")]
        public int Sortierung { get; set; }

        [JsonProperty("eigenes")]
        public bool Eigenes { get; set; }
    }
}
