/*
 * Binds a category object carrying a nested list of NewsItemModelLegacy entries.
 */
namespace RimHttpClient.Models.News
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

   public class GetNewsModelLegacy
   {
      [JsonProperty("typ")]
      public string Typ { get; set; } = default!;

      [JsonProperty("bezeichnung")]
      public string Bezeichnung { get; set; } = default!;

      [JsonProperty("id")]
      public int Id { get; set; }

      /// <summary>
      /// Declared nullable, so a missing or null elemente key leaves null rather than an empty
      /// list.
      /// </summary>
      [JsonProperty("elemente")]
      public List<NewsItemModelLegacy>? Elemente { get; set; } = default!;

      [JsonProperty("idstatus")]
      public int Idstatus { get; set; }
   }
}
