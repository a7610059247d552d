/*
 * Reply to a feedback submission: a success flag and a reason text.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class SendFeedbackModel : Model
    {
        [JsonProperty("success")] public bool Success { get; set; }

        [JsonProperty("reason")] public string Reason { get; set; }
    }
}
