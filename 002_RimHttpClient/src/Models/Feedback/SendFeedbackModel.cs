/*
 * Binds the JSON keys success and reason to a flag and a text through Newtonsoft.Json.
 */
namespace RimHttpClient.Models.Feedback
{
   using Newtonsoft.Json;
   public class SendFeedbackModel
   {
      [JsonProperty("success")]
      public bool Success { get; set; }

      [JsonProperty("reason")]
      public string Reason { get; set; } = default!;
   }
}
