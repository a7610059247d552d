/*
 * Adds a nullable list of NewsItemModelIncremental entries under elemente to the base category
 * keys.
 */
namespace RimHttpClient.Models.News
{
    using Newtonsoft.Json;

   public class NewsKategorieModelIncremental : NewsKategorieModelBase
   {
      [JsonProperty("elemente")]
      public List<NewsItemModelIncremental>? Elemente { get; set; } = default!;

   }
}
