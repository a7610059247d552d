using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    /// <summary>
    /// Rückgabewert des Endpoints 'rim/getServerInformation'.
    /// </summary>
    public class GetServerInformationModel
    {
        /// <summary>
        /// Versionsname des Sitzungsdienst-Servers.
        /// </summary>
        [JsonProperty(PropertyName = "rimversion")]
        public string RimVersion { get; [param: AllowNull] set; }

        /// <summary>
        /// Version string alongside RimVersion; it may be null.
        /// </summary>
        [JsonProperty(PropertyName = "richversion")]
        public string RichVersion { get; [param: AllowNull] set; }

        /// <summary>
        /// Letzter Server-Update
        /// </summary>
        [JsonProperty(PropertyName = "lastupdate")]
        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// LastUpdate and LastChanged are not nullable, so a missing value deserializes to
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "lastchanged")]
        public DateTime LastChanged { get; set; }

        /// <summary>
        /// Lizenzname
        /// </summary>
        [JsonProperty(PropertyName = "lizenzname")]
        public string Lizenzname { get; [param: AllowNull] set; }

        /// <summary>
        /// Null when the server sends no start date for appointments.
        /// </summary>
        [JsonProperty(PropertyName = "termineab")]
        public DateTime? TermineAb { get; set; }

        /// <summary>
        /// Sollen auch Videokonferenzinfos in der Antwort enthalten sein
        /// </summary>
        [JsonProperty(PropertyName = "showvideoconferencelink")]
        public bool? ShowVideoconferenceLink { get; set; }

        /// <summary>
        /// Hash des Online-Datenschutzhinweises
        /// </summary>
        [JsonProperty(PropertyName = "datenschutzhash")]
        public string Datenschutzhash { get; [param: AllowNull] set; }

        /// <summary>
        /// Status der Einhaltung des Datenschutzhinweises
        /// 0 = keine Prüfung
        /// 1 = Hinweis ist in RIM hinterlegt ist, ungültig
        /// 2 = Hinweis ist in RIM hinterlegt ist, gültig
        /// </summary>
        [JsonProperty(PropertyName = "datenschutzstatus")]
        public int? Datenschutzstatus { get; set; }

        /// <summary>
        /// LizenznummerID
        /// </summary>
        [JsonProperty(PropertyName = "lizenzuid")]
        public string LizenzuId { get; [param: AllowNull] set; }

        /// <summary>
        /// Key-Value-Liste
        /// </summary>
        /// <remarks>Erforderlich für LDK-Access</remarks>
        [JsonProperty(PropertyName = "properties")]
        public Dictionary<string, string> Properties { get; [param: AllowNull] set; }
    }
}
