/*
 * Maps a JSON result holding a success flag, a message and four timestamps; the property names are
 * lowercase, like their keys.
 */
using Newtonsoft.Json;
using System;

namespace LibData.classes.tools.models
{
    public class DeletePrivateDataModel : Model
    {
        [JsonProperty("success")]
        public Boolean success { get; set; }

        [JsonProperty("date")]
        public DateTime date { get; set; }

        /// <summary>
        /// dateAnnotations, dateAkten and dateGroups are nullable, so each may be absent on its
        /// own, while date falls back to DateTime.MinValue when missing.
        /// </summary>
        [JsonProperty("dateAnnotations")]
        public DateTime? dateAnnotations { get; set; }

        [JsonProperty("dateAkten")]
        public DateTime? dateAkten { get; set; }

        [JsonProperty("dateGroups")]
        public DateTime? dateGroups { get; set; }

        [JsonProperty("msg")]
        public string msg { get; set; }

    }
}
