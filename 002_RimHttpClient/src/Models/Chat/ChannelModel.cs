/*
 * JSON shape of a chat channel mapped with Newtonsoft.Json: name, origin pair, optional
 * systemgroup and owner, timestamps and member ids. The nullable fields accept null or missing
 * values in the JSON.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models.Chat
{
    public class ChannelModel
    {
        [JsonProperty("id")] public int Id { get; [param: AllowNull] set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("typHerkunft")] public int TypHerkunft { get; set; }
        [JsonProperty("idHerkunft")] public int IdHerkunft { get; set; }
        [JsonProperty("idSystemgroup")] public int? IdSystemgroup { get; set; }
        [JsonProperty("idBesitzer")] public int? IdBesitzer { get; set; }
        [JsonProperty("erstelltAm")] public DateTime ErstelltAm { get; set; }
        [JsonProperty("geaendertAm")] public DateTime? GeaendertAm { get; set; }
        [JsonProperty("geloeschtAm")] public DateTime? GeloeschtAm { get; set; }
        /// <summary>
        /// [param: AllowNull] only silences nullable warnings when null is assigned, so the getter
        /// can return null despite its non-null type and readers should check.
        /// </summary>
        [JsonProperty("members")] public List<int> Members { get; [param: AllowNull] set; }
    }
}
