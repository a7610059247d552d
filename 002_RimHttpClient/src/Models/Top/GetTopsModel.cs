/*
 * Binds nullable MediaModel lists, GenehmigungsvermerkModel entries and TopModel entries under one
 * integer idTermin; any absent list is null.
 */
namespace RimHttpClient.Models.Top
{
    using Newtonsoft.Json;

   public class GetTopsModel
   {
      [JsonProperty("idTermin")]
      public int IdTermin { get; set; }

      [JsonProperty("einladungen")]
      public List<MediaModel>? Einladungen { get; set; }

      [JsonProperty("niederschriften")]
      public List<MediaModel>? Niederschriften { get; set; }

      /// <summary>
      /// The partial name Vorgang resolves through the enclosing RimHttpClient.Models namespace.
      /// </summary>
      [JsonProperty("genehmigungsvermerke")]
      public List<Vorgang.GenehmigungsvermerkModel>? Genehmigungsvermerke { get; set; }

      [JsonProperty("vorlagen")]
      public List<MediaModel>? Vorlagen { get; set; }

      [JsonProperty("anlagen")]
      public List<MediaModel>? Anlagen { get; set; }

      [JsonProperty("tops")]
      public List<TopModel>? Tops { get; set; }

   }
}
