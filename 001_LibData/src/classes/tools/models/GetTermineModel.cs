/*
 * JSON shape of one appointment as the server returns it. It holds the type, the optional
 * committee and its name, the start and end, the place, remarks, two status ids, the last update
 * time, an optional faction id and video-conference details. The class adds no behavior;
 * Newtonsoft fills it by the lowercase key names.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class GetTermineModel : Model
    {
        /// <summary>
        /// Id, the type id, both status ids and the three DateTime fields are non-nullable. A JSON
        /// null for any of them makes deserialization fail, and a missing key leaves 0 or
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "idtermintyp")]
        public int Idtermintyp { get; set; }

        /// <summary>
        /// Nullable, so an appointment without a committee can carry a JSON null.
        /// </summary>
        [JsonProperty(PropertyName = "idgremium")]
        public int? Idgremium { get; set; }

        [JsonProperty(PropertyName = "uebersicht")]
        public string Uebersicht { get; set; }

        [JsonProperty(PropertyName = "gesamteuebersicht")]
        public string Gesamteuebersicht { get; set; }

        [JsonProperty(PropertyName = "gremium")]
        public string Gremium { get; set; }

        /// <summary>
        /// Beginn and Ende are not compared here, so nothing enforces that the start comes before
        /// the end.
        /// </summary>
        [JsonProperty(PropertyName = "beginn")]
        public System.DateTime Beginn { get; set; }

        [JsonProperty(PropertyName = "ende")]
        public System.DateTime Ende { get; set; }

        [JsonProperty(PropertyName = "ort")]
        public string Ort { get; set; }

        [JsonProperty(PropertyName = "bemerkung")]
        public string Bemerkung { get; set; }

        [JsonProperty(PropertyName = "idstatusel")]
        public int Idstatusel { get; set; }

        [JsonProperty(PropertyName = "idstatusns")]
        public int Idstatusns { get; set; }

        [JsonProperty(PropertyName = "aktualisiert")]
        public System.DateTime Aktualisiert { get; set; }

        /// <summary>
        /// Nullable, like Idgremium. It is absent or null when the appointment is tied to no
        /// faction.
        /// </summary>
        [JsonProperty(PropertyName = "idfraktion")]
        public int? Idfraktion { get; set; }

        /// <summary>
        /// The video-conference strings are plain optional text. Each one is null when its key is
        /// missing or null in the payload.
        /// </summary>
        [JsonProperty(PropertyName = "videoconferencesystem")]
        public string VideoconferenceSystem { get; set; }

        [JsonProperty(PropertyName = "videoconferencelink")]
        public string VideoconferenceLink { get; set; }

        [JsonProperty(PropertyName = "videoconferencelinkdescription")]
        public string VideoconferenceLinkDescription { get; set; }

        [JsonProperty(PropertyName = "videoconferenceid")]
        public string VideoconferenceId { get; set; }

        [JsonProperty(PropertyName = "videoconferencecode")]
        public string VideoconferenceCode { get; set; }

        [JsonProperty(PropertyName = "videoconferencenotice")]
        public string VideoconferenceNotice { get; set; }

        [JsonProperty(PropertyName = "videoconferencetiptext")]
        public string VideoconferenceTiptext { get; set; }
    }
}
