/*
 * Binds three flags. The key triesExceeded fills TrysExceeded, because the attribute, not the
 * property name, sets the key.
 */
namespace RimHttpClient.Models.SecondFactor
{
    using Newtonsoft.Json;

   public class SecondFactorResponseModel
   {
      [JsonProperty("success")]
      public bool Success { get; set; }

      [JsonProperty("expired")]
      public bool Expired { get; set; }

      [JsonProperty("triesExceeded")]
      public bool TrysExceeded { get; set; }
   }
}
