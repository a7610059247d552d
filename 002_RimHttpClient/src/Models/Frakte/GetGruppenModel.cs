/*
 * Binds one JSON object to typed properties with Newtonsoft.Json, including a nested array of
 * GetKoerperschaftenModel entries.
 */
namespace RimHttpClient.Models.Frakte
{
    using Newtonsoft.Json;

   public class GetGruppenModel
   {
      [JsonProperty("id")]
      public int Id { get; set; }

      [JsonProperty("idbesitzer")]
      public int Idbesitzer { get; set; }

      [JsonProperty("name")]
      public string Name { get; set; } = default!;

      [JsonProperty("idfraktion")]
      public int Idfraktion { get; set; }

      [JsonProperty("isadmin")]
      public bool Isadmin { get; set; }

      [JsonProperty("erstelltam")]
      public DateTime Erstelltam { get; set; }

      [JsonProperty("geaendertam")]
      public DateTime? Geaendertam { get; set; }

      [JsonProperty("geloeschtam")]
      public DateTime? Geloeschtam { get; set; }

      /// <summary>
      /// Left null when the JSON has no member key, so check it before iterating. An empty JSON
      /// array yields a zero-length array.
      /// </summary>
      [JsonProperty("member")]
      public GetKoerperschaftenModel[] Member { get; set; } = default!;
   }
}
