/*
 * Immutable carrier for the values needed to set up a tenant: address, name, login, log level,
 * proxy details and timeout. The primary constructor fixes every value, and get-only properties
 * expose them. It puts into one flat record the fields that TenantModel spreads over the tenant
 * and its settings list, and it holds the proxy password only as bytes.
 */
namespace QUANOLIO_RICH.Models;

public class TenantSkeletonModel(
    string url,
    string name,
    string login,
    string loglevel,
    string proxyHost,
    string proxyPort,
    string proxyUser,
    byte[] proxyPasswordBytes,
    string proxyDomain,
    int timeout)
{
    public string Url { get; } = url;
    public string Name { get; } = name;
    public string Login { get; } = login;
    public string Loglevel { get; } = loglevel;
    public string Proxyhost { get; } = proxyHost;
    public string Proxyport { get; } = proxyPort;
    public string Proxyuser { get; } = proxyUser;
    public byte[] Proxypasswordbytes { get; } = proxyPasswordBytes;
    public string Proxydomain { get; } = proxyDomain;
    public int Timeout { get; } = timeout;
}
