/*
 * Runs the online login pipeline for a tenant: server login, then the second-factor step, then the
 * license check, folding each outcome into a LoginResultContainer. Connection errors and server
 * codes 130/131 offer offline login unless the tenant info sets Has2FA to anything other than
 * "False", in which case login fails. Code 150 locks the user, as does a failed license check, and
 * cancelling the second-factor dialog fails the login.
 */
using LibData.classes.tools.models;
using QUANOLIO_RICH.classes.Middleware.Auth;
using QUANOLIO_RICH.classes.Providers;
using RimHttpClient;
using RimHttpClient.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.classes.middleware.login;

public class LoginMiddleware : MiddlewareBase, ILoginMiddleware
{
    #region Properties and Varables
    private IRimHttpClient RimClient => Dependencies.RimHttpClient;
    #endregion

    #region Constructor and Methods
    public LoginMiddleware(IDependencyContainerRich dependencies) : base(dependencies)
    {
    }

    public async Task<LoginResultContainer> CheckLogin(TenantModel tenant, string password, GetServerInformationModel serverInfo, Dictionary<string, string> properties)
    {
        // Sent with the login as a single key/value pair that sets requestdlt to true.
        var optParams = new[]
        {
            new Dictionary<string, string>
            {
                { "key", "requestdlt" },
                { "value", "true" }
            }
        };

        LoginModel loginModel;
        try
        {
            loginModel = await RimClient.Login(tenant.Login, password, optParams);
        }
        catch
        {
            // Compares with false.ToString(), which is "False". A missing info map, a missing key
            // or that exact string allows offline mode, while "True" or any other text forces
            // failure.
            if (Dependencies.TenantsAdapter.SelectedTenant.Info == null || !Dependencies.TenantsAdapter.SelectedTenant.Info.ContainsKey("Has2FA") || Dependencies.TenantsAdapter.SelectedTenant.Info["Has2FA"] == false.ToString())
                return new LoginResultContainer(LoginResult.OfferOffline, Dependencies.StringsAdapter.GetString("AlertNoConnectionToServerShort2"), false);

            return new LoginResultContainer(LoginResult.Failure, Dependencies.StringsAdapter.GetString("AlertNoConnectionToServerShort2"), false);
        }

        // Only failures with a negative SecondFactorStatus are handled here. A failure with a null
        // FailureCode, or one that still needs a second factor, continues to the second-factor
        // step.
        if (!loginModel.Success && loginModel.SecondFactorStatus < 0)
        {
            // Result from server that user or app server is not reachable
            if (loginModel.FailureCode == 131 || loginModel.FailureCode == 130)
            {
                if (Dependencies.TenantsAdapter.SelectedTenant.Info == null || !Dependencies.TenantsAdapter.SelectedTenant.Info.ContainsKey("Has2FA") || Dependencies.TenantsAdapter.SelectedTenant.Info["Has2FA"] == false.ToString())
                    return new LoginResultContainer(LoginResult.OfferOffline, loginModel.FailureReason, false);

                return new LoginResultContainer(LoginResult.Failure, loginModel.FailureReason, false);
            }
            if (loginModel.FailureCode == 150)
                return new LoginResultContainer(LoginResult.LockUser, loginModel.FailureReason, false);
            if (loginModel.FailureCode != null)
                return new LoginResultContainer(LoginResult.Failure, loginModel.FailureReason, false);
        }

        var twoFactorMiddleware = new SecondFactorMiddleware(Dependencies);
        var twoFactorResult = await twoFactorMiddleware.Validate(loginModel, tenant.Login, properties);
        // HasSecondFactor in every later result comes from this code being zero or higher.
        var hasSecondFactor = twoFactorResult.Code >= 0;

        // Only code 2 stops the login here; other unsuccessful results, such as code 3, continue
        // to the license check.
        if (!twoFactorResult.Success)
        {
            // Cancel button pressed
            if (twoFactorResult.Code == 2)
                return new LoginResultContainer(LoginResult.Failure, twoFactorResult.Notice, hasSecondFactor);
        }

        var licenseMiddleware = new LicenseMiddleware(Dependencies);
        var licenseResult = await licenseMiddleware.Validate(loginModel, serverInfo, tenant);
        if (!licenseResult.Success)
            return new LoginResultContainer(LoginResult.LockUser, licenseResult.Notice, hasSecondFactor);

        // A successful license check may still carry a notice, such as the expiry hint, which is
        // passed on together with Success.
        if (licenseResult.Success && licenseResult.Notice != null)
            return new LoginResultContainer(LoginResult.Success, licenseResult.Notice, hasSecondFactor);

        return new LoginResultContainer(LoginResult.Success, null, hasSecondFactor);
    }
    #endregion
}
