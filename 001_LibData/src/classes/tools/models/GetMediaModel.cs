/*
 * Receives the data field; Newtonsoft.Json reads a base64 string into the byte array.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class GetMediaModel : Model
    {
        [JsonProperty("data")]
        public byte[] data { get; set; }
    }
}
