/*
 * JSON shape of a chat systemgroup with origin pair, sort position, timestamps and member ids.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models.Chat
{
    public class SystemgroupModel
    {
        [JsonProperty("id")] public int Id { get; set; }
        /// <summary>
        /// Keys here are lowercase, unlike ChannelModel's typHerkunft; serialisation writes them
        /// lowercase, and Json.NET's case-insensitive fallback still matches other casings on read.
        /// </summary>
        [JsonProperty("typherkunft")] public int TypHerkunft { get; set; }
        /// <summary>
        /// IdHerkunft is nullable here but a plain int in ChannelModel.
        /// </summary>
        [JsonProperty("idherkunft")] public int? IdHerkunft { get; set; }
        [JsonProperty("name")] public string Name { get; [param: AllowNull] set; }
        [JsonProperty("sortierung")] public int Sortierung { get; set; }
        [JsonProperty("erstelltAm")] public DateTime ErstelltAm { get; set; }
        [JsonProperty("geaendertAm")] public DateTime? GeaendertAm { get; set; }
        [JsonProperty("geloeschtAm")] public DateTime? GeloeschtAm { get; set; }
        [JsonProperty("members")] public List<int> Members { get; [param: AllowNull] set; }
    }
}
