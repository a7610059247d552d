/*
 * Server reply that carries a session id and the cookie name to use for it.
 */
using Newtonsoft.Json;

namespace LibData.classes.tools.models
{
    public class CreateSessionModel : Model
    {
        [JsonProperty("sessionId")] public string SessionID { get; set; }

        /// <summary>
        /// Defaults to "PHPSESSID" when the reply has no sessionName key.
        /// </summary>
        [JsonProperty("sessionName")] public string SessionName { get; set; } = "PHPSESSID";
    }
}
