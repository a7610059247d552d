/*
 * Maps one single sign-on provider configuration to JSON and back. Guid fields parse from GUID
 * strings, so a malformed value throws and a missing key leaves Guid.Empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace RimHttpClient.Models
{
    /// <summary>
    /// Konfigurationsdarstellung für die SSO-Authentifizierung am Sitzungsdienst.
    /// </summary>
    public class OAuthConfig
    {
        [JsonProperty(PropertyName = "provider")]
        public string Provider { get; [param: AllowNull] set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null Url is left out when serializing, and a JSON null
        /// on read leaves the property unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "url", NullValueHandling = NullValueHandling.Ignore)]
        public string Url { get; [param: AllowNull] set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; [param: AllowNull] set; }

        [JsonProperty(PropertyName = "tenantId")]
        public Guid TenantId { get; set; }

        [JsonProperty(PropertyName = "clientId")]
        public Guid ClientId { get; set; }

        /// <summary>
        /// Scopes stays null when the key is absent, so readers must check it before enumerating.
        /// </summary>
        [JsonProperty(PropertyName = "scopes")]
        public List<string> Scopes { get; [param: AllowNull] set; }

        [JsonProperty(PropertyName = "appProxy")]
        public bool AppProxy { get; set; }

        /// <summary>
        /// Ignore also applies here, so a JSON null for "authenticationMode" leaves the current
        /// value untouched.
        /// </summary>
        [JsonProperty(PropertyName = "authenticationMode", NullValueHandling = NullValueHandling.Ignore)]
        public AuthenticationMode AuthenticationMode { get; set; }
    }
}
