/*
 * Posts JSON bodies to named endpoints under one fixed base address and deserializes the reply
 * into the requested model. CheckAppServer and SendFeedback both pass through the private Request
 * helper, which makes up to two attempts and accepts only status 200. Any other status on both
 * attempts ends in an HttpRequestException naming the endpoint, while exceptions thrown by
 * PostAsync itself propagate at once without a second try. The class inherits HttpClient, so the
 * handler passed in and the User-Agent header are shared by every call on one instance.
 */
using Newtonsoft.Json;
using RimHttpClient.Models;
using RimHttpClient.Models.Feedback;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;

namespace RimHttpClient
{
    public class S24HttpClient : HttpClient, IS24HttpClient
    {
        private const string WEBSERVICE_URL = "https://meeting-portal.example/webservice/apps";

        public S24HttpClient(HttpClientHandler httpClientHandler, string userAgent) : base(httpClientHandler)
        {
            // Set once on DefaultRequestHeaders, so the header goes out on every request this
            // instance sends.
            DefaultRequestHeaders.Add("User-Agent", userAgent);
        }

        /// <summary>
        /// Prüft die Konfiguration des Sitzungsdienst-Organisationsprofils.
        /// </summary>
        public async Task<CheckAppServerModel> CheckAppServer(object post)
        {
            return await Request<CheckAppServerModel>("checkAppServer", post);
        }

        /// <summary>
        /// Übertragung von Feedback
        /// </summary>
        /// <param name="information">MediaId und Feedback</param>
        public async Task<SendFeedbackModel> SendFeedback(object information)
        {
            return await Request<SendFeedbackModel>("sendFeedback", information);
        }

        /// <summary>
        /// Hilfsfunktion zum Aufbereiten der Anfragen inkl. Prüfung und zwei Versuchen
        /// </summary>
        /// <exception cref="HttpRequestException"></exception>
        private async Task<T> Request<T>(string endpoint, object postParams)
        {
            // Two passes give one retry; any status other than 200, including other 2xx codes,
            // counts as failure.
            for (int i = 0; i < 2; i++)
            {
                // The URL is the base address, a slash and the endpoint name, and the body is the
                // serialized object in a StringContent, which uses its default text media type.
                var response = await PostAsync($"{WEBSERVICE_URL}/{endpoint}", new StringContent(
                    JsonConvert.SerializeObject(postParams))
                );

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string responseText = await response.Content.ReadAsStringAsync();

                    // A body of literal null deserializes to null, not to an exception.
                    return JsonConvert.DeserializeObject<T>(responseText);
                }
            }

            // Only reached after both attempts returned a non-200 status.
            throw new HttpRequestException($"Fehler beim Aufrufen des S24-Endpunktes: {endpoint}");
        }
    }
}
