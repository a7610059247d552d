/*
 * JSON shape of a chat channel, mapped with Newtonsoft. The ids, dates and member ids come
 * straight from the payload. ErrorResponseModel also uses it for its data field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LibData.classes.tools.models.Chat
{
    public class ChannelModel : Model
    {
        [JsonProperty(PropertyName = "id")] public int Id { get; set; }

        [JsonProperty(PropertyName = "name")] public string Name { get; set; }

        [JsonProperty(PropertyName = "typHerkunft")]
        public int TypHerkunft { get; set; }

        [JsonProperty(PropertyName = "idHerkunft")]
        public int IdHerkunft { get; set; }

        /// <summary>
        /// Nullable, so a JSON null is accepted here. A null for the non-nullable Id or ErstelltAm
        /// would make deserialization fail.
        /// </summary>
        [JsonProperty(PropertyName = "idSystemgroup")]
        public int? IdSystemgroup { get; set; }

        [JsonProperty(PropertyName = "idBesitzer")]
        public int? IdBesitzer { get; set; }

        [JsonProperty(PropertyName = "erstelltAm")]
        public DateTime ErstelltAm { get; set; }

        [JsonProperty(PropertyName = "geaendertAm")]
        public DateTime? GeaendertAm { get; set; }

        [JsonProperty(PropertyName = "geloeschtAm")]
        public DateTime? GeloeschtAm { get; set; }

        /// <summary>
        /// Left null when the payload has no members key.
        /// </summary>
        [JsonProperty(PropertyName = "members")]
        public List<int> Members { get; set; }

        /// <summary>
        /// True only when both fields still hold their defaults. For example, deserializing {}
        /// gives Id 0 and DateTime.MinValue, so it is true. Any nonzero Id makes it false.
        /// </summary>
        public bool IsInvalid => ErstelltAm.Equals(DateTime.MinValue) && Id == 0;
    }
}
