/*
 * JSON shape of one agenda item. It holds the template and decision documents, the number texts,
 * several ids and the level.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class TopModel : Model
    {
        /// <summary>
        /// The template and the decision are both MediaModel nodes, and either can be null.
        /// </summary>
        [JsonProperty(PropertyName = "vorlage")]
        public MediaModel Vorlage { get; set; }

        [JsonProperty(PropertyName = "beschluss")]
        public MediaModel Beschluss { get; set; }

        [JsonProperty(PropertyName = "topnrtext")]
        public string Topnrtext { get; set; }

        [JsonProperty(PropertyName = "bezeichnung")]
        public string Bezeichnung { get; set; }

        [JsonProperty(PropertyName = "nummer")]
        public string Nummer { get; set; }

        /// <summary>
        /// Nullable, like Idfreiertop. The payload can fill one, the other or neither.
        /// </summary>
        [JsonProperty(PropertyName = "idtop")]
        public int? Idtop { get; set; }

        [JsonProperty(PropertyName = "idfreiertop")]
        public int? Idfreiertop { get; set; }

        /// <summary>
        /// Idsitzung and Ebene1 are non-nullable. A JSON null for either makes deserialization
        /// fail, and a missing key leaves 0.
        /// </summary>
        [JsonProperty(PropertyName = "idsitzung")]
        public int Idsitzung { get; set; }

        [JsonProperty(PropertyName = "idblocknummer")]
        public int? Idblocknummer { get; set; }

        [JsonProperty(PropertyName = "ebene1")]
        public int Ebene1 { get; set; }

        /// <summary>
        /// Nullable minutes id, listed next to the minutes document type Doktypprotokoll.
        /// </summary>
        [JsonProperty(PropertyName = "idterminprotokoll")]
        public int? Idterminprotokoll { get; set; }

        [JsonProperty(PropertyName = "doktypprotokoll")]
        public string Doktypprotokoll { get; set; }
    }
}
