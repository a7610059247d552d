/*
 * Maps a response that carries a list of ToListItem entries. Each item holds lft, rgt and depth
 * integers, an optional idparent, an attachment and a list of RelationModel links.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LibData.classes.tools.models
{
    public class GetToListModel : ResponseModel
    {
        /// <summary>
        /// Has no JsonProperty attribute, so Newtonsoft.Json maps it by its own name, ToList, and
        /// matches the JSON key case-insensitively when reading.
        /// </summary>
        public List<ToListItem> ToList { get; set; }

        /// <summary>
        /// Neither nested class has a base class, unlike the outer type, which inherits from
        /// ResponseModel.
        /// </summary>
        public class ToListItem
        {
            [JsonProperty("id")]
            public int Id { get; set; }

            [JsonProperty("tree")]
            public String Tree { get; set; }

            [JsonProperty("lft")]
            public int Lft { get; set; }

            [JsonProperty("rgt")]
            public int Rgt { get; set; }

            [JsonProperty("depth")]
            public int Depth { get; set; }

            [JsonProperty("idherkunft")]
            public int Idherkunft { get; set; }

            [JsonProperty("idtermin")]
            public int? Idtermin { get; set; }

            [JsonProperty("topnrtext")]
            public String Topnrtext { get; set; }

            [JsonProperty("bezeichnung")]
            public String Bezeichnung { get; set; }

            /// <summary>
            /// Idparent and Idtermin are nullable, so an item may arrive with neither value set.
            /// </summary>
            [JsonProperty("idparent")]
            public int? Idparent { get; set; }

            [JsonProperty("anlage")]
            public MediaModel Anlage { get; set; }

            /// <summary>
            /// A missing relations key leaves this list null rather than empty.
            /// </summary>
            [JsonProperty("relations")]
            public List<RelationModel> Relations { get; set; }
        }

        public class RelationModel
        {
            [JsonProperty("beschreibung")]
            public string Beschreibung { get; set; }

            [JsonProperty("url")]
            public string Url { get; set; }

            [JsonProperty("idherkunft")]
            public int IdHerkunft { get; set; }
            
            [JsonProperty("typherkunft")]
            public int TypHerkunft { get; set; }
        }

    }
}
