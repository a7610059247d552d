/*
 * Reads the codes key as a list of strings; it is null if absent.
 */
namespace RimHttpClient.Models.SecondFactor
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

   public class GenerateBackupCodesModel
   {
      [JsonProperty("codes")]
      public List<string> Codes { get; set; } = default!;
   }
}
