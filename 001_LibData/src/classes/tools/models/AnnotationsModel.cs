/*
 * Maps one JSON object with lowercase keys onto properties through Newtonsoft.Json attributes and
 * inherits from Model.
 */
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models
{
    public class AnnotationsModel : Model
    {
        /// <summary>
        /// Nullable, so a missing or null id deserializes as null rather than 0.
        /// </summary>
        [JsonProperty("id")]
        public int? Id { get; set; }

        [JsonProperty("idrich")]
        public string Idrich { get; set; }

        [JsonProperty("idherkunft")]
        public int Idherkunft { get; set; }

        [JsonProperty("typherkunft")]
        public int Typherkunft { get; set; }

        [JsonProperty("idfraktion")]
        public int? Idfraktion { get; set; }

        [JsonProperty("notiz")]
        public string Notiz { get; set; }

        [JsonProperty("parameter")]
        public string Parameter { get; set; }

        [JsonProperty("anzeigen")]
        public bool Anzeigen { get; set; }

        /// <summary>
        /// Non-nullable, so a missing key leaves DateTime.MinValue and a JSON null makes
        /// deserialization fail.
        /// </summary>
        [JsonProperty("erstelltam")]
        public DateTime Erstelltam { get; set; }

        [JsonProperty("erstelltvon")]
        public int Erstelltvon { get; set; }

        /// <summary>
        /// Unlike Erstelltam, this is nullable, so null here does not break deserialization.
        /// </summary>
        [JsonProperty("geaendertam")]
        public DateTime? Geaendertam { get; set; }

        [JsonProperty("geaendertvon")]
        public int? Geaendertvon { get; set; }
    }
}
