/*
 * Sends requests to a remote web service over HTTP POST. Each public method names an endpoint and
 * passes its argument to Request. Request serializes the argument as JSON, posts it to the fixed
 * base address plus that endpoint, and deserializes a 200 OK body into the requested model type.
 */
using System.Net.Http;
using System;
using System.Threading.Tasks;
using LibData.classes.tools.models;
using Newtonsoft.Json;
using System.Net;

namespace LibData.classes.tools
{
    public class S24HttpClient : HttpClient, IS24HttpClient
    {
        const string WEBSERVICE_URL = "https://appserver.example/webservice/apps";

        public async Task<CheckAppServerModel> CheckAppServer(object post)
        {
            return await Request<CheckAppServerModel>("checkAppServer", post);
        }

        public async Task<SendFeedbackModel> SendFeedback(object information)
        {
            return await Request<SendFeedbackModel>("sendFeedback", information);
        }

        private async Task<T> Request<T>(string endpoint, object postParams)
        {
            // At most two attempts are made. Any status other than 200 OK, including other 2xx
            // codes, triggers a second post. Exceptions thrown by PostAsync are not caught, so
            // they end the loop at once.
            for(int counter = 0; counter < 2; counter++)
            {
                var response = await PostAsync($"{WEBSERVICE_URL}/{endpoint}", new StringContent(JsonConvert.SerializeObject(postParams)));
                if (response?.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var responseModel = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                    return responseModel;
                }
            }
            // Reached only when both attempts returned a status other than 200 OK; the message
            // carries the endpoint name.
            throw new WebException($"Fehler beim Aufrufen des ZENVANIA-Endpunktes: {endpoint}");
        }
    }
}
