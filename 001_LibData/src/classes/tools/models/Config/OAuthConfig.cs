/*
 * Configuration of one OAuth provider, read and written as JSON with Newtonsoft.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LibData.classes.tools.models.Config
{
    public class OAuthConfig
    {
        [JsonProperty(PropertyName = "provider")] public string Provider { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null is left out when serializing, and a JSON null
        /// leaves the current value when deserializing.
        /// </summary>
        [JsonProperty(PropertyName = "url", NullValueHandling = NullValueHandling.Ignore)]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// The JSON text must be readable as a Guid, or deserialization fails. The same holds for
        /// ClientId.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public Guid TenantId { get; set; }

        [JsonProperty(PropertyName = "clientId")]
        public Guid ClientId { get; set; }

        [JsonProperty(PropertyName = "scopes")]
        public List<string> Scopes { get; set; }

        /// <summary>
        /// Stays false when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "appProxy")]
        public bool AppProxy { get; set; } = false;

        [JsonProperty(PropertyName = "authenticationMode", NullValueHandling = NullValueHandling.Ignore)]
        public AuthenticationMode AuthenticationMode { get; set; }
    }
}
