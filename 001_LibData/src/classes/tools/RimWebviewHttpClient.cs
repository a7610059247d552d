/*
 * HttpClient for RIM session calls against one base URL, sending the user agent fixed at
 * construction and, when one is set, a bearer token. The token is static, so every instance sends
 * whatever token was stored last. Each request method refreshes the Authorization header before
 * sending, then reads the JSON body into a ResponseModel and reports its Success flag.
 */
using LibData.Tools;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using pdftron;
using RimHttpClient.Models;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace LibData.classes.tools
{
    public class RimWebviewHttpClient : HttpClient
    {
        private readonly string RimUrl;
        public static AuthenticationResult OAuthAccessToken { get; set; }

        public RimWebviewHttpClient(string url, HttpMessageHandler handler, string userAgent) : base(handler)
        {
            RimUrl = url;
            DefaultRequestHeaders.Add("User-Agent", userAgent);
        }

        /// <summary>
        /// Without a token the header is left untouched, so a token set earlier keeps being sent.
        /// Remove before Add keeps exactly one Authorization value.
        /// </summary>
        private void SetRequestHeaders()
        {
            if (OAuthAccessToken != null)
            {
                DefaultRequestHeaders.Remove("Authorization");
                DefaultRequestHeaders.Add("Authorization", $"Bearer {OAuthAccessToken.AccessToken}");
            }
        }

        /// <summary>
        /// Verlängert eine RIM-Session
        /// </summary>
        public async Task<bool> KeepAlive()
        {
            // The HTTP status is not checked. Any failure, including an unreadable or empty body,
            // is logged at debug level and turns into false.
            try
            {
                SetRequestHeaders();

                string requestUrl = RimUrl + "/webservice/apps/keepAlive";

                var httpResponse = await GetAsync(requestUrl, HttpCompletionOption.ResponseContentRead);

                string responseBody = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                ResponseModel model = JsonConvert.DeserializeObject<ResponseModel>(responseBody);

                return model.Success;
            }
            catch (Exception ex)
            {
                Logging.LogException("Fehler beim Verlängern der Session", Logging.LogLevel.Debug, ex, true);
                return false;
            }
        }

        /// <summary>
        /// Beendet eine RIM-Session
        /// </summary>
        public async Task<bool> Logout()
        {
            try
            {
                SetRequestHeaders();
                string requestUrl = RimUrl + "/webservice/apps/logout";

                // The POST carries no content. Errors are handled the same way as in KeepAlive.
                var httpResponse = await PostAsync(requestUrl, null);

                string responseBody = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                ResponseModel model = JsonConvert.DeserializeObject<ResponseModel>(responseBody);
                
                return model.Success;
            }
            catch (Exception ex)
            {
                Logging.LogException("Fehler beim Ausloggen im RIM-Durchgriff", Logging.LogLevel.Debug, ex, true);
                return false;
            }
        }
    }
}
