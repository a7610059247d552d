/*
 * JSON shape of one chat message in a channel, with an optional parent message, edit and delete
 * timestamps and a system flag.
 */
using Newtonsoft.Json;

namespace RimHttpClient.Models.Chat
{
    public class MessageModel
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("idChannel")] public int IdChannel { get; set; }
        [JsonProperty("idParent")] public int? IdParent { get; set; }
        [JsonProperty("idKoerperschaft")] public int IdKoerperschaft { get; set; }
        [JsonProperty("text")] public string Text { get; set; }
        [JsonProperty("erstelltAm")] public DateTime ErstelltAm { get; set; }
        [JsonProperty("geaendertAm")] public DateTime? GeaendertAm { get; set; }
        [JsonProperty("geloeschtAm")] public DateTime? GeloeschtAm { get; set; }
        /// <summary>
        /// Inside this class the property name System hides the System namespace, so namespace
        /// references here need global::System.
        /// </summary>
        [JsonProperty("system")] public bool System { get; set; }
    }
}
