/*
 * Adds a nullable idParent to the base category keys; it is null when absent.
 */
namespace RimHttpClient.Models.News
{
    using Newtonsoft.Json;

    public class NewsKategorieModelMultiCategory : NewsKategorieModelBase
    {
        [JsonProperty("idParent")]
        public int? IdParent { get; set; }
    }
}
