/*
 * Maps a tenant's configuration to and from JSON through Newtonsoft key names, with a list of
 * settings records that carry proxy, timeout and log-level values. The attribute strings, not the
 * C# names, fix the serialised form, so renaming a property leaves the format unchanged while
 * editing an attribute string changes it.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.Models;

public class TenantModel
{
    [JsonProperty("id")] public int Id { get; set; }
    [JsonProperty("login")] public string? Login { get; [param: AllowNull] set; }
    [JsonProperty("name")] public string? Name { get; [param: AllowNull] set; }
    [JsonProperty("url")] public string? Url { get; [param: AllowNull] set; }
    [JsonProperty("selected")] public bool Selected { get; [param: AllowNull] set; }
    /// <summary>
    /// Serialised under the key datumAb although the property is named TermineAb.
    /// </summary>
    [JsonProperty("datumAb")] public DateTime TermineAb { get; [param: AllowNull] set; }
    /// <summary>
    /// Stays null when the JSON has no settings key, because no list is created by default.
    /// </summary>
    [JsonProperty("settings")] public List<TenantSettingsModel>? Settings { get; [param: AllowNull] set; }
    [JsonProperty("info")] public Dictionary<string, string>? Info { get; [param: AllowNull] set; }
    [JsonProperty("oauth")] public OAuthConfig? OAuthConfig { get; set; }
}

public class TenantSettingsModel
{
    [JsonProperty("proxyhost")] public string? Proxyhost { get; [param: AllowNull] set; }
    [JsonProperty("proxyport")] public string? Proxyport { get; [param: AllowNull] set; }
    [JsonProperty("proxyuser")] public string? Proxyuser { get; [param: AllowNull] set; }
    [JsonProperty("proxypassword")] public string? Proxypassword { get; set; }
    /// <summary>
    /// Kept next to the plain Proxypassword string, and each is mapped to its own JSON key.
    /// </summary>
    [JsonProperty("proxypasswordbytes")] public byte[]? Proxypasswordbytes { get; [param: AllowNull] set; }
    [JsonProperty("proxydomain")] public string? Proxydomain { get; [param: AllowNull] set; }
    [JsonProperty("timeout")] public int Timeout { get; set; }
    [JsonProperty("loglevel")] public string? Loglevel { get; [param: AllowNull] set; }
}
