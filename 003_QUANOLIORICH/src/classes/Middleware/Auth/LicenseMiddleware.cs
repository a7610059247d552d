/*
 * Checks the app-server license after login. For servers that IsForeignServer flags, it sends
 * client statistics through the S24 client, awaits the CheckAppServerModel reply and turns it into
 * a MiddlewareResult. An invalid URL fails; a validity end under 14 days away still succeeds but
 * carries a hint message; a failed send or any error while sending counts as success. For other
 * servers the statistics are sent without awaiting and the login is accepted. LoginMiddleware
 * locks the user when this result fails.
 */
using LibData.Tools.Logging;
using LibData.classes.Adapters;
using RimHttpClient;
using RimHttpClient.Models;
using QUANOLIO_RICH.classes.Adapters;
using QUANOLIO_RICH.classes.Providers;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.classes.Middleware.Auth;

public class LicenseMiddleware : middleware.MiddlewareBase
{
    #region Properties and Variables
    private IS24HttpClient S24Client => Dependencies.S24HttpClient;
    private IStringsAdapter Strings => Dependencies.StringsAdapter;
    private ILoggingAdapter LoggingAdapter => Dependencies.LoggingAdapter;
    #endregion

    #region Constructor and Methods
    public LicenseMiddleware(IDependencyContainerRich dependencies) : base(dependencies)
    {
    }

    public async Task<MiddlewareResult> Validate(LoginModel loginResult, GetServerInformationModel serverInfo, LibData.classes.tools.models.TenantModel tenant)
    {
        // Only this branch waits for the reply. The else branch starts the request without await
        // and ignores its result, so login goes on while the request runs.
        if (IsForeignServer(loginResult, serverInfo))
        {
            var result = await SendStatistics(tenant, serverInfo);
            // SendStatistics returns null when sending failed, so an unreachable statistics
            // service does not block login.
            if (result == null)
                return new MiddlewareResult(true);

            if (!result.UrlValid)
                return new MiddlewareResult(false, 0, Strings.GetString("Hint"), Strings.GetString("AlertAppServerLicenseInvalid"));

            if (result.UrlValidUntil.HasValue)
            {
                // Example: a validity end ten days ahead gives 10 and triggers the hint. A date
                // that has already passed gives a negative value and takes the same branch, still
                // returning success.
                var remainingDays = (result.UrlValidUntil.Value - DateTime.Now).TotalDays;
                if (remainingDays < 14)
                {
                    var parameters = new Dictionary<string, string> { { "%@", result.UrlValidUntil.Value.ToString("dd.MM.yyyy") } };
                    return new MiddlewareResult(true, 0, Strings.GetString("Hint"), Strings.GetString("LoginLicenseExpiringSoonAlertMessage", parameters));
                }
            }
        }
        else
            SendStatistics(tenant, serverInfo);

        return new MiddlewareResult(true);
    }

    private bool IsForeignServer(LoginModel loginResult, GetServerInformationModel serverInfo)
    {
        // True when the lowercased license name equals one fixed name, the license id is null or
        // empty, or the login data lacks a first entry holding both "key" and "value".
        return serverInfo.Lizenzname.ToLower() == "provox" || serverInfo.LizenzuId == null || serverInfo.LizenzuId == string.Empty || loginResult.Data == null || loginResult.Data.Length < 1 || !loginResult.Data[0].ContainsKey("key") || !loginResult.Data[0].ContainsKey("value");
    }

    private async Task<CheckAppServerModel> SendStatistics(LibData.classes.tools.models.TenantModel tenant, GetServerInformationModel serverInfo)
    {
        try
        {
            var sha = new SHA1CryptoServiceProvider();
            // Only a lowercase hex SHA-1 digest of the login is sent, with BitConverter's dashes
            // removed; for example, bytes AB-01 become "ab01".
            var username = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(tenant.Login))).ToLower().Replace("-", string.Empty);

            var kundenInfo = new
            {
                Foo = Environment.OSVersion.Platform.ToString(),
                Nextcenter = System.Runtime.InteropServices.RuntimeInformation.OSDescription.TrimStart("Microsoft Windows ".ToCharArray()),
                Next = string.Empty,
                Lizenzname = serverInfo.Lizenzname,
                Username = username,
                tenant.Url,
                ServerVersion = serverInfo.RimVersion,
                ClientVersion = Dependencies.SCAdapter.Version
            };

            return await S24Client.CheckAppServer(kundenInfo);
        }
        catch (Exception ex)
        {
            LoggingAdapter.LogException("Fehler beim Senden der Statisik", LogLevel.Warning, ex);
        }

        return null;
    }
    #endregion
}
