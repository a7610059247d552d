/*
 * Runs an OAuth login for a config and authentication mode, returning a pair of strings.
 */
using RimHttpClient.Models;
using System;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Interactors
{
    public interface IOAuthInteractor
    {
        Task<Tuple<string, string>> PerformOAuthLogin(OAuthConfig oAuthConfig, AuthenticationMode authenticationMode);
    }
}
