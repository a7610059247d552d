using RimHttpClient.Models;

namespace QUANOLIO_RICH.Providers
{
    public interface IOAuthConfigProvider
    {
        /// <summary>
        /// Returns the OAuth settings used when a tenant brings none of its own.
        /// </summary>
        OAuthConfig GetDefaultOAuthConfig();
    }
}
