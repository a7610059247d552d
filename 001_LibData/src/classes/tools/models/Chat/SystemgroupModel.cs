/*
 * JSON shape of a system group: origin, name, sort order, dates and member ids.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LibData.classes.tools.models.Chat
{
    public class SystemgroupModel : Model
    {
        [JsonProperty(PropertyName = "id")] public int Id { get; set; }

        /// <summary>
        /// The keys here are all lowercase, unlike "typHerkunft" in ChannelModel. IdHerkunft is
        /// also nullable here, while in ChannelModel it is not.
        /// </summary>
        [JsonProperty(PropertyName = "typherkunft")]
        public int TypHerkunft { get; set; }

        [JsonProperty(PropertyName = "idherkunft")]
        public int? IdHerkunft { get; set; }

        [JsonProperty(PropertyName = "name")] public string Name { get; set; }

        [JsonProperty(PropertyName = "sortierung")]
        public int Sortierung { get; set; }

        [JsonProperty(PropertyName = "erstelltAm")]
        public DateTime ErstelltAm { get; set; }

        [JsonProperty(PropertyName = "geaendertAm")]
        public DateTime? GeaendertAm { get; set; }

        [JsonProperty(PropertyName = "geloeschtAm")]
        public DateTime? GeloeschtAm { get; set; }

        /// <summary>
        /// Left null when the key is absent, so check for null before enumerating.
        /// </summary>
        [JsonProperty(PropertyName = "members")]
        public List<int> Members { get; set; }
    }
}
