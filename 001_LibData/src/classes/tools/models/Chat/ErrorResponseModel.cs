/*
 * JSON error reply from the chat service: a message, a numeric code and an optional ChannelModel
 * payload.
 */
using Newtonsoft.Json;


namespace LibData.classes.tools.models.Chat
{
    public class ErrorResponseModel : Model
    {
        [JsonProperty(PropertyName = "msg")] public string Message { get; set; }

        [JsonProperty(PropertyName = "code")] public int Code { get; set; }

        [JsonProperty(PropertyName = "data")] public ChannelModel Data { get; set; }
    }
}
