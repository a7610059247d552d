using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    /// <summary>
    /// Rückgabewert des Endpoints 'rim/getServerInformation' und 'auth/createSession'.
    /// </summary>
    public class CreateSessionModel
    {
        /// <summary>
        /// Session ID, die der Sitzungsdienst-Server zuweist.
        /// </summary>
        [JsonProperty(PropertyName = "sessionId")]
        public string SessionID { get; [param: AllowNull] set; }

        /// <summary>
        /// Session Name, nach der sich der Sitzungsdienst-Server nennt.
        /// </summary>
        [JsonProperty(PropertyName = "sessionName")]
        public string SessionName { get; set; } = "PHPSESSID";
    }
}
