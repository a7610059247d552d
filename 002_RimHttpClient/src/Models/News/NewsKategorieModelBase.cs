/*
 * Abstract base holding the typ, bezeichnung, id and idstatus keys that
 * NewsKategorieModelIncremental and NewsKategorieModelMultiCategory inherit, so a key added here
 * appears in both.
 */
namespace RimHttpClient.Models.News
{
    using Newtonsoft.Json;

  public abstract class NewsKategorieModelBase
   {
      [JsonProperty("typ")]
      public string Typ { get; set; } = default!;

      [JsonProperty("bezeichnung")]
      public string Bezeichnung { get; set; } = default!;

      [JsonProperty("id")]
      public int Id { get; set; }

      [JsonProperty("idstatus")]
      public int Idstatus { get; set; }
   }
}
