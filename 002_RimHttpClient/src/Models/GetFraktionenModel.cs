using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    /// <summary>
    /// Rückgabewert des Endpoints 'rim/getFraktionen'
    /// </summary>
    public class GetFraktionenModel
    {
        /// <summary>
        /// Fraktions ID
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        /// <summary>
        /// Bezeichnung der Fraktion
        /// </summary>
        [JsonProperty(PropertyName = "bezeichnung")]
        public string Bezeichnung { get; [param: AllowNull] set; }

        /// <summary>
        /// Bezeichnung der Gruppen-ID. Gruppen-ID
        /// </summary>
        [JsonProperty(PropertyName = "gruppierung")]
        public int Gruppierung { get; set; }

        /// <summary>
        /// Sortierung der Fraktionen untereinander
        /// </summary>
        [JsonProperty(PropertyName = "sortierung")]
        public int Sortierung { get; set; }

        /// <summary>
        /// true = Es gehört der verwendeten PHPSESSID zu, false = Keine direkte Zugehörigkeit zur PHPSESSID
        /// </summary>
        [JsonProperty(PropertyName = "eigene")]
        public bool Eigene { get; set; }
    }
}
