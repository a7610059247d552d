/*
 * Handles checking, setting up and removing tenants. VerifyUrl normalizes the server address and
 * stores it and the proxy on the shared credentials service, then fetches server information
 * through a client from the factory. CheckLogin tries a user name and password through another
 * such client. CreateDataPaths, the two sync methods and DeleteTenant manage the tenant's folders,
 * synced data and files. Network and login errors become ConnectionFailedException or
 * LoginFailedException with localized titles, while sync and file-deletion errors are only logged.
 */
using LinqKit;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient.Exceptions;
using QUANOLIO_RICH.Exceptions;
using QUANOLIO_RICH.Factories;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Windows;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RimHttpClient.Models;
using System.IO.Abstractions;
using System.Net;

namespace QUANOLIO_RICH.Interactors
{
    public partial class TenantInteractor : ITenantInteractor
    {
        private readonly IRimHttpClientFactory rimHttpClientFactory;
        private readonly ICredentialsServiceRich credentialsService;
        private readonly ILogger logger;
        private readonly IStringsProvider strings;
        private readonly IFileSystem filesystem;
        private readonly IDataPathService dataPathService;
        private readonly ITenantProvider tenantProvider;
        private readonly ITenantRimDataService tenantRimDataService;

        /// <summary>
        /// GetRequiredService throws when a dependency is not registered, so a missing registration
        /// fails here rather than on first use.
        /// </summary>
        public TenantInteractor(IServiceProvider services)
        {
            rimHttpClientFactory = services.GetRequiredService<IRimHttpClientFactory>();
            credentialsService = services.GetRequiredService<ICredentialsServiceRich>();
            logger = services.GetRequiredService<ILogger>();
            strings = services.GetRequiredService<IStringsProvider>();
            filesystem = services.GetRequiredService<IFileSystem>();
            dataPathService = services.GetRequiredService<IDataPathService>();
            tenantProvider = services.GetRequiredService<ITenantProvider>();
            tenantRimDataService = services.GetRequiredService<ITenantRimDataService>();
        }


        public async Task CheckLogin(string username, string password)
        {
            try
            {
                var loginModel = await rimHttpClientFactory.CreateRimHttpClient().Login(username, password);
                // A failed login is reported only when the result is unsuccessful and its
                // second-factor status is negative. An unsuccessful result with a status of zero
                // or more returns without error.
                if (loginModel.Success == false && loginModel.SecondFactorStatus < 0)
                {
                    logger.Error("Fehler beim anmelden: " + loginModel.GetMessage());
                    throw new LoginFailedException(strings.GetString("Error"), loginModel.GetMessage());
                }
            }
            catch (RimException e)
            {
                // A RimException is kept whole as the inner cause, while any other exception
                // passes on only its message.
                logger.Error(e, "Fehler beim anmelden");
                throw new LoginFailedException(strings.GetString("Error"), e);
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim anmelden");
                throw new LoginFailedException(strings.GetString("Error"), e.Message);
            }
        }

        public async Task<VerifyUrlContainer> VerifyUrl(string url, TenantSettingsModel settings)
        {
            if (IsHttpOrHttpsRegex().IsMatch(url) == false)
            {
                url = "https://" + url + ".council-portal.example";
                logger.Verbose("Url ist eine ratsinfo Subdomaine");
            }
            else if (IsHttpsRegex().IsMatch(url) == false)
            {
                url = "https://" + url;
                logger.Verbose("Url ohne http(s):// angegeben");
            }

            // The URL and proxy are written before the request and stay set even if the check
            // below fails.
            credentialsService.RimUrl = url;
            credentialsService.Proxy = credentialsService.CreateProxy(settings.Proxyhost, settings.Proxyport,
                settings.Proxyuser, settings.Proxypassword, settings.Proxydomain);


            try
            {
                var serverInformation = await rimHttpClientFactory.CreateRimHttpClient().GetServerInformation();
                return new VerifyUrlContainer(url, serverInformation);
            }
            catch (RimException e)
            {
                logger.Error(e, "Fehler beim überprüfen der Verbindung zum Server");

                // Without a response model, a 404 is reported as an unreachable address and any
                // other status by its reason phrase. With a response model, the exception itself
                // becomes the inner cause.
                if (e.ResponseModel == null && e.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new ConnectionFailedException(strings.GetString("Error"), strings.GetString("AlertNoConnectionToServerAddress"));
                }
                else if (e.ResponseModel == null && e.StatusCode != HttpStatusCode.NotFound)
                {
                    throw new ConnectionFailedException(strings.GetString("Error"), e.ReasonPhrase);
                }

                throw new ConnectionFailedException(strings.GetString("Error"), e);
            }
            catch (HttpRequestException e)
            {
                logger.Error(e, "Fehler beim überprüfen der Verbindung zum Server");
                // Transport failures from HttpClient get the same no-connection message as a 404
                // without a response model.
                throw new ConnectionFailedException(strings.GetString("Error"), strings.GetString("AlertNoConnectionToServerAddress"));
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim überprüfen der Verbindung zum Server");
                throw new ConnectionFailedException(strings.GetString("Error"), e.Message);
            }
        }

        public void CreateDataPaths(int id)
        {
            // CreateDirectory also creates missing parent folders and does nothing if the folder
            // exists, so repeating this for the same id causes no error.
            filesystem.Directory.CreateDirectory(dataPathService.TenantDataPath(id));
            filesystem.Directory.CreateDirectory(dataPathService.TenantDocsPath(id));
        }

        public void DeleteTenant(int id)
        {
            // This runs outside the try, so its errors reach the caller; only the file cleanup
            // below is reduced to a warning.
            tenantProvider.DeleteTenant(id);

            try
            {
                // Pooled connections would keep the tenant's database open, with its key.
                Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
                // If this throws, the log-file deletion below is skipped too.
                filesystem.Directory.Delete(dataPathService.TenantPath(id), recursive: true);
                // The tenant's log files start with "tenant_", the id in three digits and "_",
                // e.g. "tenant_007_20260101.log" for id 7.
                filesystem.Directory.EnumerateFiles(dataPathService.AppLogsPath, $"tenant_{id:d3}_*")
                    .ForEach(f => filesystem.File.Delete(f));
            }
            catch (Exception e)
            {
                logger.Warning(e, "Fehler beim Löschen der Dateien eines Mandaten");
            }
        }

        public async Task SyncTenantDataprivacyData(GetServerInformationModel serverInformation, Dictionary<string, string> properties, int selectedTenantId)
        {
            try
            {
                // The dialog appears only when the service says it is needed and also returns data
                // for the tenant.
                var dataPrivacyNeedsDisplayed = await tenantRimDataService.DataprivacyNeedsDisplayed(serverInformation, properties, selectedTenantId);

                if (dataPrivacyNeedsDisplayed)
                {
                    var dataPrivacyProperties = tenantRimDataService.GetDataprivacy(selectedTenantId);
                    if (dataPrivacyProperties != null)
                    {
                        // ShowDialog is modal, so the method finishes only after the window is
                        // closed.
                        new HtmlContentWindow(dataPrivacyProperties["datenschutz.title"], dataPrivacyProperties["datenschutz.text"]).ShowDialog();
                    }
                }

            }
            catch (Exception e)
            {
                // Errors here, including any from the dialog, are logged and not rethrown.
                logger.Error(e, "Fehler beim Abrufen des Datenschutzes");
            }
        }

        public void SyncTenantRimData(Dictionary<string, string> properties, int selectedTenantId)
        {
            try
            {
                // Failures are logged and not rethrown, so the caller cannot tell whether
                // synchronization succeeded.
                tenantRimDataService.SynchronizeRimData(properties, selectedTenantId);
            }
            catch (Exception e)
            {
                logger.Error(e, "Fehler beim Synchronisieren der Mandantendaten");
            }
        }


        /// <summary>
        /// The alternation is ungrouped, so this matches a leading "http:" or "https:", or a slash
        /// or dot anywhere in the string.
        /// </summary>
        [GeneratedRegex("^https?:|/|\\.")]
        private static partial Regex IsHttpOrHttpsRegex();

        [GeneratedRegex("^https?://")]
        private static partial Regex IsHttpsRegex();
    }

    /// <summary>
    /// Pairs the normalized URL that was actually requested with the server information it
    /// returned, so callers get the prefixed form instead of what the user typed.
    /// </summary>
    public class VerifyUrlContainer
    {
        public string Url { get; }
        public GetServerInformationModel Serverinformation { get; }

        public VerifyUrlContainer(string url, GetServerInformationModel serverinformation)
        {
            Url = url;
            Serverinformation = serverinformation;
        }
    }
}
