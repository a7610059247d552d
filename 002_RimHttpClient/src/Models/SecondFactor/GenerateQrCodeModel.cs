/*
 * Holds two strings, image and type, bound by Newtonsoft.Json; both stay null if missing.
 */
namespace RimHttpClient.Models.SecondFactor
{
   using Newtonsoft.Json;

   public class GenerateQrCodeModel
   {
      [JsonProperty("image")]
      public string Image { get; set; } = default!;

      [JsonProperty("type")]
      public string Type { get; set; } = default!;
   }
}
