/*
 * Binds one JSON object to typed properties with Newtonsoft.Json and nests its options as a list
 * of VoteOptionResponseModel entries.
 */
namespace RimHttpClient.Models.IVS
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

   public class VoteResponseModel
   {
      [JsonProperty("id")]
      public int Id { get; set; }

      [JsonProperty("nummer")]
      public int Nummer { get; set; }

      [JsonProperty("aktionId")]
      public int AktionId { get; set; }

      /// <summary>
      /// Newtonsoft.Json parses a GUID string here. A malformed string or a JSON null makes
      /// deserialization throw, and a missing key leaves Guid.Empty.
      /// </summary>
      [JsonProperty("aktionGuid")]
      public Guid AktionGuid { get; set; }

      [JsonProperty("voteType")]
      public string VoteType { get; set; } = default!;

      /// <summary>
      /// Null when the options key is absent, since the initializer only suppresses the warning.
      /// </summary>
      [JsonProperty("options")]
      public List<VoteOptionResponseModel> Options { get; set; } = default!;

      [JsonProperty("topSortierung")]
      public int TopSortierung { get; set; }

      [JsonProperty("topNummer")]
      public string TopNummer { get; set; } = default!;

      [JsonProperty("topBezeichnung")]
      public string TopBezeichnung { get; set; } = default!;

      [JsonProperty("topKennung")]
      public string TopKennung { get; set; } = default!;

      [JsonProperty("terminId")]
      public int TerminId { get; set; }
   }
}
