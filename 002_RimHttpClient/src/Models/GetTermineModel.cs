using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    /// <summary>
    /// Rückgabewert des Endpoints 'rim/getTermine'
    /// </summary>
    public class GetTermineModel
    {
        /// <summary>
        /// ID des Termins
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        /// <summary>
        /// ID des Termintyps
        /// </summary>
        [JsonProperty(PropertyName = "idtermintyp")]
        public int Idtermintyp { get; set; }

        /// <summary>
        /// Gremiums ID
        /// </summary>
        [JsonProperty(PropertyName = "idgremium")]
        public int? Idgremium { get; set; }

        /// <summary>
        /// Übersicht des Termins
        /// </summary>
        [JsonProperty(PropertyName = "uebersicht")]
        public string Uebersicht { get; set; }

        /// <summary>
        /// Gesamtübersicht des Termins
        /// </summary>
        [JsonProperty(PropertyName = "gesamteuebersicht")]
        public string Gesamteuebersicht { get; set; }

        /// <summary>
        /// Wird als Gremiumsidentifier verwendet. OPTIONAL
        /// </summary>
        [JsonProperty(PropertyName = "gremium")]
        public string Gremium { get; set; }

        /// <summary>
        /// Beginndatum des Termins
        /// </summary>
        [JsonProperty(PropertyName = "beginn")]
        public System.DateTime Beginn { get; set; }

        /// <summary>
        /// Endedatum des Termins
        /// </summary>
        [JsonProperty(PropertyName = "ende")]
        public System.DateTime Ende { get; set; }

        /// <summary>
        /// Ort des Termins
        /// </summary>
        [JsonProperty(PropertyName = "ort")]
        public string Ort { get; [param: AllowNull] set; }

        /// <summary>
        /// Bemerkung am Termin
        /// </summary>
        [JsonProperty(PropertyName = "bemerkung")]
        public string Bemerkung { get; set; }

        /// <summary>
        /// ID des Status im Sitzungsdienst
        /// </summary>
        [JsonProperty(PropertyName = "idstatusel")]
        public int Idstatusel { get; set; }

        /// <summary>
        /// ID des Status im Allris/Amtsis
        /// </summary>
        [JsonProperty(PropertyName = "idstatusns")]
        public int Idstatusns { get; set; }

        /// <summary>
        /// Datum der letzten Übertragung des Termins
        /// </summary>
        [JsonProperty(PropertyName = "aktualisiert")]
        public System.DateTime? Aktualisiert { get; set; }

        /// <summary>
        /// ID Fraktion (OPTIONAL)
        /// </summary>
        [JsonProperty(PropertyName = "idfraktion")]
        public int? Idfraktion { get; set; }

        /// <summary>
        /// Name des Videokonferenzsystem
        /// </summary>
        [JsonProperty(PropertyName = "videoconferencesystem")]
        public string VideoconferenceSystem { get; set; }

        /// <summary>
        /// URL zum Videokonferenzsystem
        /// </summary>
        [JsonProperty(PropertyName = "videoconferencelink")]
        public string VideoconferenceLink { get; set; }

        /// <summary>
        /// Beschreibung des VC-Links (OPTIONAL)
        /// </summary>
        [JsonProperty(PropertyName = "videoconferencelinkdescription")]
        public string VideoconferenceLinkDescription { get; set; }

        /// <summary>
        /// VC-ID (OPTIONAL)
        /// </summary>
        [JsonProperty(PropertyName = "videoconferenceid")]
        public string VideoconferenceId { get; set; }

        /// <summary>
        /// VC-Passwort (OPTIONAL)
        /// </summary>
        [JsonProperty(PropertyName = "videoconferencecode")]
        public string VideoconferenceCode { get; set; }

        /// <summary>
        /// Bemerkung zum Video-Konferenzlink
        /// </summary>
        [JsonProperty(PropertyName = "videoconferencenotice")]
        public string VideoconferenceNotice { get; set; }

        /// <summary>
        /// Anzeigetext auf der Public Page "schnell-dabei"
        /// </summary>
        [JsonProperty(PropertyName = "videoconferencetiptext")]
        public string VideoconferenceTiptext { get; set; }
    }
}
