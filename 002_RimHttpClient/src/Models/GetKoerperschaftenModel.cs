using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    /// <summary>
    /// Rückgabewert des Endpoints 'rim/getKoerperschaften'
    /// </summary>
    public class GetKoerperschaftenModel
    {
        /// <summary>
        /// ID der Körperschaft
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        /// <summary>
        /// Full display name, which may be null; Vorname and Nachname are not marked AllowNull.
        /// </summary>
        [JsonProperty(PropertyName = "gesamtebezeichnung")]
        public string Gesamtebezeichnung { get; [param: AllowNull] set; }

        [JsonProperty(PropertyName = "vorname")]
        public string Vorname { get; set; }

        [JsonProperty(PropertyName = "nachname")]
        public string Nachname { get; set; }

        /// <summary>
        /// ID der Fraktion, wenn in ALLRIS/AMTSIS angegeben.
        /// </summary>
        [JsonProperty(PropertyName = "idfraktion")]
        public int? Idfraktion { get; set; }

        /// <summary>
        /// Map from right name to an integer level. It is null when the server omits it, so check
        /// before looking up keys.
        /// </summary>
        [JsonProperty(PropertyName = "rights")]
        public Dictionary<string, int> Rights { get; [param: AllowNull] set; }

        /// <summary>
        /// Nullable, so a missing value stays distinct from false.
        /// </summary>
        [JsonProperty(PropertyName = "active")]
        public bool? Active { get; set; }

        /// <summary>
        /// ID des Typs, wenn in ALLRIS/AMTSIS angegeben.
        /// </summary>
        [JsonProperty(PropertyName = "idtypkoerperschaft")]
        public int? Idtypkoerperschaft { get; set; }
    }
}
