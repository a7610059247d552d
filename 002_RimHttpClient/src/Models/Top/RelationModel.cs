/*
 * Binds optional beschreibung and url strings plus two integers, idherkunft and typherkunft, which
 * default to 0 when missing.
 */
namespace RimHttpClient.Models.Top
{
    using Newtonsoft.Json;

   public class RelationModel
   {

      [JsonProperty("beschreibung")]
      public string? Beschreibung { get; set; }

      [JsonProperty("url")]
      public string? Url { get; set; }

      [JsonProperty("idherkunft")]
      public int IdHerkunft { get; set; }

      [JsonProperty("typherkunft")]
      public int TypHerkunft { get; set; }
   }
}
