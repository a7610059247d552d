/*
 * Wraps HttpClient as a typed client for a web service whose base address is RimUrl plus
 * "/webservice". Most public methods describe one call as a RequestInfo and pass it to Request<T>
 * or RequestNoContent. Those two methods first refresh an expired OAuth token, then set the
 * authorization headers from the current tokens, then optionally check the session. After that
 * they send the request with a shared deadline and a retry count, follow redirects by rewriting
 * RimUrl, and turn JSON responses into models or exceptions. GetMedia and UploadAkte run their own
 * loops for binary and multipart traffic. All calls share instance state: the default headers,
 * RimUrl, LastRequestTime and both tokens. Login stores the webservice token that later calls
 * send.
 */
using LibData.classes.exceptions;
using LibData.classes.Extension.OAuth;
using LibData.classes.tools.models;
using LibData.classes.tools.models.Chat;
using LibData.classes.tools.models.Config;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using LibData.classes.tools.HttpParameter.Chat;

namespace LibData.classes.tools {

    /// <summary>
    /// Extends HttpClient rather than holding one, so the header and send methods used below act on
    /// this instance and apply to every request it makes.
    /// </summary>
    public class RimHttpClient : HttpClient, IRimHttpClient {
        /// <summary>
        /// Default attempt count for RequestInfo and for the loops in GetMedia and UploadAkte; some
        /// endpoints raise it to 4 per request.
        /// </summary>
        private const int RETRY_AMOUNT = 2;
        /// <summary>
        /// Idle time after which CheckLoginStatus asks the server whether the session is still
        /// logged in.
        /// </summary>
        private const int SESSION_TIMEOUT_MINUTES = 1;
        private const string WebservicePath = "webservice";
        /// <summary>
        /// Not readonly because NeedToProcessRedirect replaces it with the base taken from a
        /// redirect's Location header, and every later call builds its URL from it.
        /// </summary>
        private string RimUrl;
        /// <summary>
        /// Seconds for one CancellationTokenSource that covers all attempts of a Request or
        /// RequestNoContent call together, not each attempt separately.
        /// </summary>
        private readonly int TimeoutSeconds;
        /// <summary>
        /// Set only when Request&lt;T&gt; gets a success status and starts deserializing; it starts
        /// at DateTime.MinValue, so the first CheckLoginStatus always queries the server.
        /// </summary>
        private DateTime LastRequestTime;

        /// <summary>
        /// Read on every use, so a redirect that changes RimUrl takes effect in the next URL built
        /// from it.
        /// </summary>
        private string RimWebserviceUrl {
            get { return RimUrl + "/" + WebservicePath; }
        }

        /// <summary>
        /// Set by a successful Login and sent as a bearer token by IncludeAuthHeaders; null means
        /// none is sent.
        /// </summary>
        public string WebserviceToken { get; set; }
        /// <summary>
        /// Replaced by RefreshOAuthToken once ExpiresOn has passed, but only if OAuthConfig is also
        /// set.
        /// </summary>
        public AuthenticationResult OAuthAccessToken { get; set; }

        public OAuthConfig OAuthConfig { get; set; }

        public bool HasWebserviceToken() { return WebserviceToken != null; }
        public bool HasOAuthAccessToken() { return OAuthAccessToken != null; }
        /// <summary>
        /// Allows one holder at a time, so concurrent requests cannot fetch replacement OAuth
        /// tokens in parallel.
        /// </summary>
        private readonly SemaphoreSlim oAuthSemaphore = new SemaphoreSlim(1, 1);



        /// <summary>
        /// The User-Agent is added once to the default headers, so every request from this client
        /// carries it.
        /// </summary>
        public RimHttpClient(string rimURL, int timeoutSeconds, HttpClientHandler httpClientHandler) : base(httpClientHandler) {
            this.RimUrl = rimURL;
            this.TimeoutSeconds = timeoutSeconds;
            this.DefaultRequestHeaders.Add("User-Agent", zendeNo.SC.UserAgent);
        }
        
        /// <summary>
        /// Sends dateFrom in the service's date format and always passes idFraktion=-1.
        /// </summary>
        public async Task<List<GetTermineModel>> GetTermine(DateTime dateFrom) {
            return await Request<List<GetTermineModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getTermine") {
                QueryString = $"?dateFrom={DateTimeUtils.ToWebserviceFormat(dateFrom)}&idFraktion=-1",
            });
        }

        public async Task<List<GetTopsModel>> GetTops(int idTermin) {
            return await Request<List<GetTopsModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getTops") {
                QueryString = $"?idTermin={idTermin}",
            });
        }

        /// <summary>
        /// Sends headers only when an OAuth token exists, and skips CheckLoginStatus, which itself
        /// calls Login. A non-null token in the response replaces WebserviceToken; otherwise the
        /// old token is kept.
        /// </summary>
        public async Task<LoginModel> Login(string username, string password) {
            var model = await Request<LoginModel>(new RequestInfo(RimWebserviceUrl + "/apps/login", new { username = username, password = password }, HasOAuthAccessToken()) { RetryAmount = 4 }, false);
            var token = model?.WebserviceToken;
            if (token != null)
                this.WebserviceToken = token;
            return model;
        }

        /// <summary>
        /// Same as the two-argument Login, but also sends the parameter dictionaries under the JSON
        /// key "parameter".
        /// </summary>
        public async Task<LoginModel> Login(string username, string password, Dictionary<string, string>[] parameters) {
            var model = await Request<LoginModel>(new RequestInfo(RimWebserviceUrl + "/apps/login", new { username = username, password = password, parameter = parameters }, HasOAuthAccessToken()) { RetryAmount = 4 }, false);
            var token = model?.WebserviceToken;
            if (token != null)
                this.WebserviceToken = token;
            return model;
        }

        /// <summary>
        /// Skips the session check, so logging out cannot trigger an automatic re-login first. It
        /// does not clear WebserviceToken.
        /// </summary>
        public async Task<ResponseModel> Logout() {
            return await Request<ResponseModel>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/logout") { RetryAmount = 4 }, false);
        }

        public async Task SendFeedback(object information) {
            await RequestNoContent(new RequestInfo(RequestInfo.HttpVerb.POST, RimWebserviceUrl + "/apps/feedback") {
                PostConent = information
            });
        }

        /// <summary>
        /// A POST without a body: the serialized content is the JSON literal null.
        /// </summary>
        public async Task<CreateSessionModel> CreateSession() {
            return await Request<CreateSessionModel>(new RequestInfo(RequestInfo.HttpVerb.POST, RimWebserviceUrl + "/apps/createSession") { RetryAmount = 4 });
        }

        /// <summary>
        /// Skips the session check because CheckLoginStatus calls this method; with the check on,
        /// each call would start another check.
        /// </summary>
        public async Task<GetUserInformationModel> GetUserInformation() {
            return await Request<GetUserInformationModel>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getUserInformation"), false);
        }

        public async Task<GetServerInformationModel> GetServerInformation() {
            return await Request<GetServerInformationModel>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getServerInformation"), false);
        }

        /// <summary>
        /// Only "akten", "gruppen" and "notizen" send a request, each setting one flag; "notizen"
        /// maps to the JSON key "annotations". Any other value, null included, returns null without
        /// contacting the server.
        /// </summary>
        public async Task<DeletePrivateDataModel> DeletePrivateData(string data) {
            switch (data) {
                case "akten":
                    return await Request<DeletePrivateDataModel>(new RequestInfo(RimWebserviceUrl + "/apps/deletePrivateData", new { akten = true }));
                case "gruppen":
                    return await Request<DeletePrivateDataModel>(new RequestInfo(RimWebserviceUrl + "/apps/deletePrivateData", new { gruppen = true }));
                case "notizen":
                    return await Request<DeletePrivateDataModel>(new RequestInfo(RimWebserviceUrl + "/apps/deletePrivateData", new { annotations = true }));
                default:
                    return null;
            }
        }

        public async Task<Dictionary<string, string>> GetProperties() {
            return await Request<Dictionary<string, string>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/properties"));
        }

        /// <summary>
        /// The server returns key/value pairs, which are folded into a dictionary; a repeated key
        /// makes ToDictionary throw ArgumentException.
        /// </summary>
        public async Task<Dictionary<string, string>> GetStrings(string key) {
            var list = await Request<List<KeyValueModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getStrings") {
                QueryString = "?key=" + key
            });
            return list.ToDictionary(k => k.Key, k => k.Value);
        }

        /// <summary>
        /// Joins the pairs into a query string. For {a:1, b:2} the result is "?a=1&amp;b=2"; an
        /// empty dictionary adds no "?" at all.
        /// </summary>
        public async Task<GenerateQrCodeModel> GenerateQrCode(Dictionary<string, string> parameters) {
            string querystring = string.Join("&", parameters.Select(k => k.Key + "=" + k.Value));
            if (querystring.Length > 0) querystring = "?" + querystring;
            return await Request<GenerateQrCodeModel>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/generateQrCode") {
                QueryString = querystring,
                RetryAmount = 4
            });
        }

        public async Task<GenerateBackupCodesModel> GenerateBackupCodes() {
            return await Request<GenerateBackupCodesModel>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/generateBackupCodes") { RetryAmount = 4 });
        }

        public async Task<ResponseModel> ValidateSecondFactor(string code, string type) {
            return await Request<ResponseModel>(new RequestInfo(RimWebserviceUrl + "/apps/validateSecondFactor", new { code = code, type = type }) { RetryAmount = 4 });
        }

        public async Task<List<GetGremienModel>> GetGremien() {
            return await Request<List<GetGremienModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getGremien"));
        }

        public async Task<List<GetFraktionenModel>> GetFraktionen() {
            return await Request<List<GetFraktionenModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getFraktionen"));
        }

        /// <summary>
        /// The service receives orderBy as given, "lastName" by default.
        /// </summary>
        public async Task<List<GetKoerperschaftenModel>> GetKoerperschaften(string orderBy = "lastName") {
            return await Request<List<GetKoerperschaftenModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getKoerperschaften") {
                QueryString = $"?orderBy={orderBy}"
            });
        }

        public async Task<List<GetNewsModel>> GetNews() {
            return await Request<List<GetNewsModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getNews") { RetryAmount = 4 });
        }

        /// <summary>
        /// Same endpoint as SetNews, but as a GET with dateFrom; SetNews sends the updates as a
        /// PATCH.
        /// </summary>
        public async Task<NewsResponseModel> GetNewsIncremental(DateTime dateFrom) {
            return await Request<NewsResponseModel>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/news") { QueryString = $"?dateFrom={DateTimeUtils.ToWebserviceFormat(dateFrom)}", RetryAmount = 4 });
        }

        public async Task<List<NewsItemUpdated>> SetNews(List<NewsItemUpdate> items) {
            return await Request<List<NewsItemUpdated>>(new RequestInfo(RequestInfo.HttpVerb.PATCH, RimWebserviceUrl + "/apps/news") { PostConent = items, RetryAmount = 4 });
        }

        public async Task<List<GetNewItemsModel>> GetNewItems() {
            return await Request<List<GetNewItemsModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getNewItems") { RetryAmount = 4 });
        }

        public async Task<List<GetNewItemsModel>> SetNewItems(List<GetNewItemsModel> newItems) {
            // Posts the list under "newItems" together with a body field "retryAmount"; that body
            // field does not change this RequestInfo's RetryAmount.
            return await Request<List<GetNewItemsModel>>(new RequestInfo(RimWebserviceUrl + "/apps/setNewItems", new { newItems = newItems, retryAmount = 4 }));
        }

        /// <summary>
        /// Posts both id lists in one body; either list can be empty, and the server decides what
        /// that means.
        /// </summary>
        public async Task<List<GetVorgangModel>> GetVorgang(List<int> idTops, List<int> idSitzungs) {
            return await Request<List<GetVorgangModel>>(new RequestInfo(RimWebserviceUrl + "/apps/getVorgang", new { idTops = idTops, idSitzungs = idSitzungs }));
        }

        /// <summary>
        /// Handles its own auth and loop because the response is raw bytes, not JSON. There is a
        /// 90-second deadline for all attempts together. A redirect does not use up an attempt. Any
        /// status other than 200 counts as a failed attempt and is retried. Only
        /// TaskCanceledException is caught; other errors propagate at once.
        /// </summary>
        public async Task<byte[]> GetMedia(string typ, int id, string doktyp) {
            await RefreshOAuthToken();
            IncludeAuthHeaders(true);
            CheckLoginStatus();

            string failureReason = "keine Daten vom Webservice";
            CancellationTokenSource cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(90));
            // The URL is rebuilt each time, so an attempt after a redirect uses the new RimUrl.
            for (int i = 0; i < RETRY_AMOUNT; i++) {
                try {
                    string url = $"{RimWebserviceUrl + "/apps/getMedia"}?typ={typ}&id={id}&doktyp={doktyp}";
                    using (HttpResponseMessage response = await GetAsync(url, cts.Token)) {
                        // Decrementing i keeps the attempt count unchanged after a redirect.
                        if (NeedToProcessRedirect(response)) { i--; continue; }
                        if (response?.StatusCode == HttpStatusCode.OK) {
                            return await response.Content.ReadAsByteArrayAsync();
                        }
                    }
                } catch (TaskCanceledException timeoutException) {
                    failureReason = $"Timeout ({timeoutException})";
                }
            }
            // Reached when every attempt ended in a non-200 status or a timeout. The message holds
            // the last timeout text, or the default reason if no attempt timed out.
            throw new WebException($"Fehler beim Abrufen des Medias typ: {typ}, id{id}, doktyp{doktyp} - {failureReason}");
        }

        public async Task<List<AnnotationsModel>> GetAnnotations(DateTime lastUpdate) {
            return await Request<List<AnnotationsModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/apps/getAnnotations") {
                QueryString = $"?dateFrom={DateTimeUtils.ToWebserviceFormat(lastUpdate)}"
            });
        }

        public async Task<ResponseModel> SetAnnotations(List<AnnotationsModel> annotations) {
            return await Request<ResponseModel>(new RequestInfo(RimWebserviceUrl + "/apps/setAnnotations", new { annotations = annotations }));
        }

        public async Task<ResponseModel> DeleteAnnotations(List<string> ids) {
            // Wraps each id in its own object: ["a","b"] is sent as
            // {"ids":[{"id":"a"},{"id":"b"}]}.
            return await Request<ResponseModel>(new RequestInfo(RimWebserviceUrl + "/apps/deleteAnnotations", new { ids = ids.Select(i => new { id = i }) }));
        }

        public async Task<List<GetAktenModel>> GetAkten(DateTime lastUpdate) {
            return await Request<List<GetAktenModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/akte/getAkten") {
                QueryString = $"?dateFrom={DateTimeUtils.ToWebserviceFormat(lastUpdate)}"
            });
        }

        /// <summary>
        /// Builds the body as a dynamic JObject so that it carries either restore or bezeichnung,
        /// never both. With restore true only id and restore are sent; otherwise id and
        /// bezeichnung.
        /// </summary>
        public async Task<GetAktenModel> SetAkte(int id, string bezeichnung, bool restore) {
            dynamic parameters = new Newtonsoft.Json.Linq.JObject();
            parameters.id = id;
            if (restore) {
                parameters.restore = restore;

            } else {
                parameters.bezeichnung = bezeichnung;

            }
            return await Request<GetAktenModel>(new RequestInfo(RimWebserviceUrl + "/akte/setAkte", parameters));
        }

        public async Task<GetAktenModel> TrashAkte(int id) {
            return await Request<GetAktenModel>(new RequestInfo(RimWebserviceUrl + "/akte/trash", new { id = id }));
        }

        public async Task<ResponseModel> SetAkteSharings(int idherkunft, int typherkunft, List<int> idkoerperschaften, bool delete) {
            return await Request<ResponseModel>(new RequestInfo(RimWebserviceUrl + "/akte/setSharings", new { idherkunft = idherkunft, typherkunft = typherkunft, idkoerperschaften = idkoerperschaften, delete = delete }));
        }

        /// <summary>
        /// Posts a multipart form with idherkunft, typherkunft and the file stream. It uses a
        /// 90-second deadline and RETRY_AMOUNT attempts, and redirects do not count as attempts.
        /// Only a 200 response is parsed, into GetAktenModel; other statuses lead to another
        /// attempt, and then to the WebException.
        /// </summary>
        public async Task<GetAktenModel> UploadAkte(int idherkunft, int typherkunft, string filename, Stream data) {
            await RefreshOAuthToken();
            IncludeAuthHeaders(true);
            CheckLoginStatus();

            var filestream = new StreamContent(data);
            var contentDispositionValue = $"form-data; name=\"file\"; filename=\"{filename}\"";
            // The disposition value is encoded as UTF-8, and each byte becomes one char. So ASCII
            // names are unchanged, while "ä" becomes two chars with the values 0xC3 and 0xA4. The
            // header then carries the raw UTF-8 bytes of the filename.
            filestream.Headers.Add("Content-Disposition", string.Join("", Encoding.UTF8.GetBytes(contentDispositionValue).Select(b => (char)b)));
            var multiForm = new MultipartFormDataContent {
                {new StringContent(string.Format("{0}", idherkunft)), "idherkunft"},
                {new StringContent(string.Format("{0}", typherkunft)), "typherkunft"},
                {filestream, "file", filename},
            };
            
            // This reason is never changed here, because this loop catches no exceptions; timeouts
            // and errors propagate from PostAsync.
            string failureReason = "keine Daten vom Webservice";
            CancellationTokenSource cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(90));
            for (int i = 0; i < RETRY_AMOUNT; i++) {
                using (HttpResponseMessage response = await PostAsync(RimWebserviceUrl + "/akte/uploadFiles", multiForm, cts.Token)) {
                    if (NeedToProcessRedirect(response)) { i--; continue; }
                    if (response?.StatusCode == HttpStatusCode.OK) {
                        return JsonConvert.DeserializeObject<GetAktenModel>(await response.Content.ReadAsStringAsync());
                    }
                }
            }
            throw new WebException($"Fehler beim Hochladen der Akte idherkunft: {idherkunft}, typherkunft: {typherkunft}, filename: {filename} - {failureReason}");
        }

        public async Task<ResponseModel> SetUserSetting(string key, string value, bool persist) {
            return await Request<ResponseModel>(new RequestInfo(RimWebserviceUrl + "/akte/setUserSetting", new { key = key, value = value, persist = persist }));
        }

        public async Task<List<GetGruppenModel>> GetGruppen(DateTime lastUpdate) {
            return await Request<List<GetGruppenModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/akte/getGruppen") {
                QueryString = $"?dateFrom={DateTimeUtils.ToWebserviceFormat(lastUpdate)}"
            });
        }

        /// <summary>
        /// Overload by lastUpdate: the server returns one list of items per group, hence the nested
        /// list.
        /// </summary>
        public async Task<List<List<GetToListModel.ToListItem>>> GetToList(DateTime lastUpdate) {
            return await Request<List<List<GetToListModel.ToListItem>>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/akte/getToList") {
                QueryString = $"?dateFrom={DateTimeUtils.ToWebserviceFormat(lastUpdate)}"
            });
        }

        /// <summary>
        /// Overload by appointment id: a single flat list for one idtermin.
        /// </summary>
        public async Task<List<GetToListModel.ToListItem>> GetToList(int idTermin) {
            return await Request<List<GetToListModel.ToListItem>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/akte/getToList") {
                QueryString = $"?idtermin={idTermin}"
            });
        }

        /// <summary>
        /// The @ prefix allows the keyword lock as a name; it serializes as the JSON field "lock".
        /// </summary>
        public async Task<ResponseModel> SetTo(bool @lock, int idtermin) {
            return await Request<ResponseModel>(new RequestInfo(RimWebserviceUrl + "/akte/setTo", new { @lock = @lock, idtermin = idtermin }));
        }

        /// <summary>
        /// The caller passes a full URL, which can come from a previous page. If that URL starts
        /// with the current base and a redirect occurs, Request rewrites it like any other
        /// endpoint.
        /// </summary>
        public async Task<PaginationModel<T>> GetPage<T>(string url) {
            return await Request<PaginationModel<T>>(new RequestInfo(RequestInfo.HttpVerb.GET, url));
        }

        /// <summary>
        /// includeDeleted is put into the URL through bool.ToString, so it appears as "True" or
        /// "False".
        /// </summary>
        public async Task<PaginationModel<SystemgroupModel>> GetSystemgroups(DateTime lastUpdate, bool includeDeleted) {
            return await Request<PaginationModel<SystemgroupModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/chat/systemgroups") {
                QueryString = $"?dateFrom={DateTimeUtils.ToWebserviceFormat(lastUpdate)}&includeDeleted={includeDeleted}"
            });
        }

        public async Task<PaginationModel<ChannelModel>> GetChannels(DateTime from, bool includeDeleted = true) {
            return await Request<PaginationModel<ChannelModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/chat/channels") {
                QueryString = $"?dateFrom={DateTimeUtils.ToWebserviceFormat(from)}&includeDeleted={includeDeleted}"
            });
        }

        public async Task<PaginationModel<MessageModel>> GetMessages(DateTime from, bool includeDeleted = true) {
            return await Request<PaginationModel<MessageModel>>(new RequestInfo(RequestInfo.HttpVerb.GET, RimWebserviceUrl + "/chat/messages") {
                QueryString = $"?dateFrom={DateTimeUtils.ToWebserviceFormat(from)}&includeDeleted={includeDeleted}"
            });
        }
        
        public async Task<ChannelModel> PostChannel(object parameters) {
            return await Request<ChannelModel>(new RequestInfo(RimWebserviceUrl + "/chat/channels", parameters));
        }

        public async Task<ChannelModel> PatchChannel(PatchChannelParameter parameter) {
            object content;
            // Sends only the fields that carry a value. An empty Name leaves out "name", and an
            // empty Members list leaves out "member". If both are empty, the body is the JSON
            // literal null. A null Name is not equal to string.Empty, so it counts as a name and
            // is sent as null.
            if (parameter.Name != string.Empty && parameter.Members.Count > 0) {
                content = new { name = parameter.Name, member = parameter.Members };
            } else if (parameter.Name == string.Empty && parameter.Members.Count > 0) {
                content = new { member = parameter.Members };
            } else if (parameter.Name != string.Empty && parameter.Members.Count == 0) {
                content = new { name = parameter.Name };
            } else {
                content = null;
            }

            return await Request<ChannelModel>(new RequestInfo(RequestInfo.HttpVerb.PATCH, $"{RimWebserviceUrl}/chat/channels/{parameter.Id}") { PostConent = content });
        }

        public async Task<ChannelModel> DeleteChannel(int id) {
            return await Request<ChannelModel>(new RequestInfo(RequestInfo.HttpVerb.DELETE, $"{RimWebserviceUrl}/chat/channels/{id}"));
        }

        public async Task DeleteMember(int idChannel, int idKoerperschaft) {
            // The member is addressed by joining both ids with a hyphen: channel 5 and member 12
            // give ".../chat/channels/5-12".
            await RequestNoContent(new RequestInfo(RequestInfo.HttpVerb.DELETE, $"{RimWebserviceUrl}/chat/channels/{idChannel}-{idKoerperschaft}"));
        }

        public async Task<MessageModel> PostMessage(object parameters) {
            return await Request<MessageModel>(new RequestInfo(RimWebserviceUrl + "/chat/messages", parameters));
        }

        public async Task<MessageModel> PatchMessage(int id, string text) {
            return await Request<MessageModel>(new RequestInfo(RequestInfo.HttpVerb.PATCH, $"{RimWebserviceUrl}/chat/messages/{id}") { PostConent = new { text = text } });
        }

        public async Task<MessageModel> DeleteMessage(int id) {
            return await Request<MessageModel>(new RequestInfo(RequestInfo.HttpVerb.DELETE, $"{RimWebserviceUrl}/chat/messages/{id}"));
        }

        /// <summary>
        /// Core path for JSON endpoints. Each attempt sends the request, follows a redirect without
        /// using up an attempt, and returns the deserialized T on a success status. An error status
        /// throws RimException at once, without retrying. Only a timeout moves on to the next
        /// attempt. Once every attempt has timed out, a WebException naming the endpoint and verb
        /// is thrown.
        /// </summary>
        private async Task<T> Request<T>(RequestInfo requestInfo, bool checkOnlineStatus = true) {
            // The order matters: the token is refreshed before IncludeAuthHeaders copies it into
            // the default headers.
            await RefreshOAuthToken();
            IncludeAuthHeaders(requestInfo.IncludeAuthHeaders);
            if (checkOnlineStatus) CheckLoginStatus();

            string failureReason = "keine Daten vom Webservice";
            // One deadline for the whole loop. Once it has passed, every later attempt is
            // cancelled at once and simply records another timeout.
            CancellationTokenSource cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(TimeoutSeconds));
            for (int i = 0; i < requestInfo.RetryAmount; i++) {
                // Declared outside the try, so the finally block can dispose it whether the
                // attempt returns, throws or continues.
                HttpResponseMessage response = null;
                try {
                    switch (requestInfo.Verb) {
                        case RequestInfo.HttpVerb.GET:
                            response = await GetAsync(requestInfo.Endpoint + requestInfo.QueryString, cts.Token);
                            break;
                        case RequestInfo.HttpVerb.POST:
                            response = await PostAsync(requestInfo.Endpoint, new StringContent(JsonConvert.SerializeObject(requestInfo.PostConent), Encoding.UTF8, "application/json"), cts.Token);
                            break;
                        case RequestInfo.HttpVerb.PATCH:
                            response = await SendAsync(new HttpRequestMessage(new HttpMethod("PATCH"), requestInfo.Endpoint) { Content = new StringContent(JsonConvert.SerializeObject(requestInfo.PostConent), Encoding.UTF8, "application/json") }, cts.Token);
                            break;
                        case RequestInfo.HttpVerb.DELETE:
                            response = await SendAsync(new HttpRequestMessage(new HttpMethod("DELETE"), requestInfo.Endpoint + requestInfo.QueryString), cts.Token);
                            break;
                    }

                    string previousUrl = RimWebserviceUrl;
                    if (NeedToProcessRedirect(response)) {
                        if (requestInfo.Endpoint.StartsWith(previousUrl)) requestInfo.Endpoint = RimWebserviceUrl + requestInfo.Endpoint.Substring(previousUrl.Length);
                        i--; continue;
                    }
                    if (response?.IsSuccessStatusCode == true) {
                        try {
                            LastRequestTime = DateTime.Now;
                            // A null or empty body gives default(T), so callers can receive null
                            // on success.
                            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                        } catch (JsonException) {
                            // A 2xx body that does not fit T is read as ResponseModel, and it is
                            // thrown inside a RimException. If it does not fit ResponseModel
                            // either, the JsonException from that parse propagates instead.
                            throw new RimException(JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync()));
                        }
                    } else {
                        // response is null only if Verb matched no case, which the enum's four
                        // values rule out.
                        RimException ex = new RimException() { StatusCode = response.StatusCode, ReasonPhrase = response.ReasonPhrase };
                        try {
                            string content = await response.Content.ReadAsStringAsync();
                            // If the error body is not a ResponseModel, the bare catch still
                            // throws the exception with only the status code and reason phrase;
                            // otherwise the parsed model goes with it.
                            ex.ResponseModel = JsonConvert.DeserializeObject<ResponseModel>(content);
                        } catch {
                            throw ex;
                        }
                        throw ex;
                    }
                } catch (TaskCanceledException timeoutException) {
                    // Only timeouts are caught, so RimException and transport errors leave the
                    // loop at once and skip the remaining attempts.
                    failureReason = $"Timeout ({timeoutException})";
                } finally {
                    response?.Dispose();
                }
            }
            throw new WebException($"Fehler beim Aufrufen des Endpunktes: {requestInfo.Endpoint} ({requestInfo.Verb}) - {failureReason}");
        }

        /// <summary>
        /// Same flow as Request&lt;T&gt; for calls that return no body. GET is rejected with
        /// ArgumentException. A success status ends the loop. An error status throws a WebException
        /// that includes the status and the response text. No exception is caught, so a timeout
        /// propagates at once instead of leading to another attempt.
        /// </summary>
        private async Task RequestNoContent(RequestInfo requestInfo, bool checkOnlineStatus = true) {
            await RefreshOAuthToken();
            IncludeAuthHeaders(requestInfo.IncludeAuthHeaders);
            if (checkOnlineStatus) CheckLoginStatus();

            CancellationTokenSource cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(TimeoutSeconds));
            for (int i = 0; i < requestInfo.RetryAmount; i++) {
                HttpResponseMessage response = null;
                try {
                    switch (requestInfo.Verb) {
                        case RequestInfo.HttpVerb.POST:
                            response = await PostAsync(requestInfo.Endpoint, new StringContent(JsonConvert.SerializeObject(requestInfo.PostConent), Encoding.UTF8, "application/json"), cts.Token);
                            break;
                        case RequestInfo.HttpVerb.PATCH:
                            response = await SendAsync(new HttpRequestMessage(new HttpMethod("PATCH"), requestInfo.Endpoint) { Content = new StringContent(JsonConvert.SerializeObject(requestInfo.PostConent), Encoding.UTF8, "application/json") }, cts.Token);
                            break;
                        case RequestInfo.HttpVerb.DELETE:
                            response = await SendAsync(new HttpRequestMessage(new HttpMethod("DELETE"), requestInfo.Endpoint + requestInfo.QueryString), cts.Token);
                            break;
                        default:
                            throw new ArgumentException("RequestNoContent unterstützt nur die HTTP Verben POST, PATCH und DELETE");
                    }

                    string previousUrl = RimWebserviceUrl;
                    if (NeedToProcessRedirect(response)) {
                        if (requestInfo.Endpoint.StartsWith(previousUrl)) requestInfo.Endpoint = RimWebserviceUrl + requestInfo.Endpoint.Substring(previousUrl.Length);
                        i--; continue;
                    }
                    // The cast assumes a non-null response; it is always set, because any verb
                    // outside the three cases throws in the default branch.
                    if ((bool) response?.IsSuccessStatusCode) {
                        break;
                    } else {
                        throw new WebException($"Fehler beim Aufrufen des Endpunkts: {requestInfo.Endpoint} - ({requestInfo.Verb}) {response?.StatusCode} {await response?.Content.ReadAsStringAsync()}");
                    }
                } finally {
                    response?.Dispose();
                }
            }
        }

        private bool NeedToProcessRedirect(HttpResponseMessage response) {
            if (response?.StatusCode == HttpStatusCode.MovedPermanently || response?.StatusCode == HttpStatusCode.MultipleChoices || response?.StatusCode == HttpStatusCode.Found) {
                Match match = Regex.Match(response.Headers.Location.AbsoluteUri, @"(.*)(/webservice.*)");
                RimUrl = match.Groups[1].Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes to DefaultRequestHeaders, so the result applies to this request and to every
        /// later one until the next call. With both tokens, Authorization carries the OAuth token
        /// and the second header carries the webservice token. With only one token, that token goes
        /// into Authorization alone. With neither, the headers are left as they were.
        /// </summary>
        private void IncludeAuthHeaders(bool includeAuthHeaders) {
            if (!includeAuthHeaders) {
                DefaultRequestHeaders.Remove("Authorization");
                DefaultRequestHeaders.Remove("ZENVANIA-Authorization");
                return;
            }

            if (HasWebserviceToken() && HasOAuthAccessToken()) {
                DefaultRequestHeaders.Remove("Authorization");
                DefaultRequestHeaders.Remove("ZENVANIA-Authorization");
                DefaultRequestHeaders.Add("Authorization", "Bearer " + OAuthAccessToken.AccessToken);
                DefaultRequestHeaders.Add("ZENVANIA-Authorization", "Bearer " + WebserviceToken);

            } else if (HasWebserviceToken() && !HasOAuthAccessToken()) {
                DefaultRequestHeaders.Remove("Authorization");
                DefaultRequestHeaders.Remove("ZENVANIA-Authorization");
                DefaultRequestHeaders.Add("Authorization", "Bearer " + WebserviceToken);

            } else if (!HasWebserviceToken() && HasOAuthAccessToken()) {
                DefaultRequestHeaders.Remove("Authorization");
                DefaultRequestHeaders.Remove("ZENVANIA-Authorization");
                DefaultRequestHeaders.Add("Authorization", "Bearer " + OAuthAccessToken.AccessToken);
            }
        }

        /// <summary>
        /// Declared async void, so callers start it and continue without waiting for it; the
        /// request that called it is sent at the same time. It runs only after more than
        /// SESSION_TIMEOUT_MINUTES without a successful Request. It then logs in again with stored
        /// credentials if GetUserInformation reports Level 0. All exceptions are swallowed.
        /// </summary>
        private async void CheckLoginStatus() {
            try {
                if (LastRequestTime < DateTime.Now.AddMinutes(-SESSION_TIMEOUT_MINUTES) && (await GetUserInformation()).Level == 0) {
                    await Login(zendeNo.SC.Login, zendeNo.SC.Password);
                }
            } catch { }
        }

        /// <summary>
        /// Runs under the semaphore, so a second caller waits and then sees the token already
        /// replaced, instead of fetching another one. Nothing happens unless both the token and
        /// OAuthConfig are set and the token's UTC expiry has passed.
        /// </summary>
        private async Task RefreshOAuthToken() {
            await oAuthSemaphore.WaitAsync();
            try {
                if (OAuthAccessToken != null && OAuthConfig != null) {
                    if (OAuthAccessToken.ExpiresOn.UtcDateTime <= DateTime.UtcNow) {
                        var newOAuthAccessToken = await AzureConnector.GetAccessToken(
                            OAuthConfig.ClientId,
                            OAuthConfig.TenantId,
                            OAuthConfig.Scopes,
                            OAuthConfig.AuthenticationMode);

                        // The new token is also stored on RimWebviewHttpClient, so that class
                        // sends the same token as this one.
                        OAuthAccessToken = RimWebviewHttpClient.OAuthAccessToken = newOAuthAccessToken;
                    }
                }
            }
            finally {
                // Released in finally, so a failed token fetch does not leave the semaphore held
                // and block all later requests.
                oAuthSemaphore.Release();
            }
        }

        /// <summary>
        /// One call's settings: endpoint, verb, body, query string and attempt count. Endpoint is
        /// mutable so that Request and RequestNoContent can move it to a new base after a redirect.
        /// RetryAmount starts at RETRY_AMOUNT, and callers may override it with an initializer.
        /// </summary>
        private class RequestInfo {
            public enum HttpVerb { GET, POST, PATCH, DELETE }
            public string Endpoint;
            public readonly HttpVerb Verb;
            public object PostConent;
            public string QueryString;
            public readonly bool IncludeAuthHeaders;
            public int RetryAmount = RETRY_AMOUNT;

            /// <summary>
            /// Always creates a POST with a JSON body. Auth headers are sent unless the caller
            /// passes false, as Login does when no OAuth token exists.
            /// </summary>
            public RequestInfo(string endpoint, object postContent, bool includeAuthHeaders = true) {
                Endpoint = endpoint;
                Verb = HttpVerb.POST;
                PostConent = postContent;
                IncludeAuthHeaders = includeAuthHeaders;
            }

            /// <summary>
            /// For any verb without a body argument. QueryString and PostConent can still be set
            /// with an object initializer, as PATCH calls do. An unset QueryString is null, which
            /// adds nothing when joined to the endpoint.
            /// </summary>
            public RequestInfo(HttpVerb verb, string endpoint, bool includeAuthHeaders = true) {
                this.Verb = verb;
                Endpoint = endpoint;
                IncludeAuthHeaders = includeAuthHeaders;
            }
        }
    }
}
