/*
 * Holds one option as an integer value with its bezeichnung text, bound by Newtonsoft.Json.
 */
namespace RimHttpClient.Models.IVS
{
    using Newtonsoft.Json;

    public class VoteOptionResponseModel
    {
        [JsonProperty("value")]
        public int Value { get; set; }

        [JsonProperty("bezeichnung")]
        public string Bezeichnung { get; set; } = default!;
    }
}
