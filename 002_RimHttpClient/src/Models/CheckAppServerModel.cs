using Newtonsoft.Json;
using System;

namespace RimHttpClient.Models
{
    /// <summary>
    /// Abfrage der Konfiguration eines Sitzungsdienst-Organisationsprofils
    /// </summary>
    public class CheckAppServerModel
    {
        /// <summary>
        ///  true wenn die URL noch gültig sit (Mainintenance Modus), ansonsten false
        /// </summary>
        [JsonProperty(PropertyName = "urlvalid")]
        public bool UrlValid { get; set; }

        /// <summary>
        /// Enddatum der Gültigkeit der aktuellen URL, falls urlValid true ist.
        /// </summary>
        [JsonProperty(PropertyName = "urlvaliduntil")]
        public DateTime? UrlValidUntil { get; set; }

        /// <summary>
        /// true wenn die Request erfolgreich ausgeführt wurde ansonsten false
        /// </summary>
        [JsonProperty(PropertyName = "success")]
        public bool Success { get; set; }
    }
}
