/*
 * Reads only geaendertam as a nullable date; other keys in the JSON are ignored.
 */
namespace RimHttpClient.Models.Workflow
{
   using Newtonsoft.Json;
   public class WorkflowAktionResponseModel
   {
      [JsonProperty("geaendertam")]
      public DateTime? GeaendertAm { get; set; }
   }
}
