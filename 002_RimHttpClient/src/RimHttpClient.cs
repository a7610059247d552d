using Newtonsoft.Json;
using RimHttpClient.Dependencies;
using RimHttpClient.Exceptions;
using RimHttpClient.Extensions;
using RimHttpClient.Models;
using RimHttpClient.Models.Chat;
using RimHttpClient.Models.Frakte;
using RimHttpClient.Models.IVS;
using RimHttpClient.Models.News;
using RimHttpClient.Models.SecondFactor;
using RimHttpClient.Models.Top;
using RimHttpClient.Models.Vorgang;
using RimHttpClient.Models.Workflow;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace RimHttpClient
{
    /// <summary>
    /// Client of the council information server. Base address, tokens, login data, proxy and OAuth
    /// settings are read from the credentials service on every request. Server errors are thrown
    /// as RimException; a refused connection, and a timeout once every attempt has timed out, as
    /// HttpRequestException.
    /// </summary>
    /// <remarks>
    /// Members with no older counterpart use these paths below "/webservice": LoginWithToken POST
    /// /apps/loginWithToken, GetArgentumCredentials GET /apps/getArgentumCredentials,
    /// SendSecondFactorEmail POST /apps/sendSecondFactorEmail, multi-category news GET
    /// /apps/news/categories and /apps/news/items, favourites /favorites/collections[/{id}] and
    /// /favorites/items (GET, POST, PATCH, DELETE as in chat), meetings GET /ivs/meetings,
    /// attendance POST /ivs/attendance and DELETE /ivs/attendance/{idTermin}-{idKoerperschaft},
    /// votes GET /ivs/votes?idTermin= and /ivs/votes/{idSitzung}-{nummer}, workflow POST
    /// /apps/setWorkflowAktion.
    /// </remarks>
    public class RimHttpClient : HttpClient, IRimHttpClient
    {
        private const int RETRY_AMOUNT = 2;
        private const int SESSION_TIMEOUT_MINUTES = 1;
        private const int MEDIA_TIMEOUT_SECONDS = 90;
        private const string WebservicePath = "webservice";

        // Shared by all instances (the app creates clients per use), so parallel callers renew an
        // expired OAuth token only once.
        private static readonly SemaphoreSlim oAuthSemaphore = new(1, 1);

        private readonly ICredentialsService credentials;
        private readonly IAzureConnector? azure;
        private readonly int timeoutSeconds;
        private static DateTime lastRequestTime;

        public RimHttpClient(ICredentialsService credentials, int timeout, string userAgent, IAzureConnector? azure)
            : base(new HttpClientHandler { Proxy = credentials.Proxy ?? DefaultProxy, UseProxy = true, AllowAutoRedirect = false })
        {
            this.credentials = credentials;
            this.azure = azure;
            timeoutSeconds = timeout;
            DefaultRequestHeaders.Add("User-Agent", userAgent);
        }

        public bool HasWebserviceToken() => !string.IsNullOrEmpty(credentials.WsToken);
        private bool HasOAuthAccessToken() => credentials.OAuthAccessToken != null;

        #region Session

        public Task<LoginModel> Login(string username, string password)
            => LoginRequest("/apps/login", new { username, password }, HasOAuthAccessToken());

        public Task<LoginModel> Login(string username, string password, Dictionary<string, string>[] parameters = default)
            => LoginRequest("/apps/login", new { username, password, parameter = parameters }, HasOAuthAccessToken());

        public Task<LoginModel> LoginWithToken(string username, string password)
            => LoginRequest("/apps/loginWithToken", new { username, password }, true);

        /// <summary>
        /// The stored token is replaced only when the server returns one, so a failed login keeps
        /// the previous token.
        /// </summary>
        private async Task<LoginModel> LoginRequest(string path, object body, bool includeAuthHeaders)
        {
            var model = await Request<LoginModel>(HttpMethod.Post, path, body, 4, false, includeAuthHeaders);
            if (model?.WebserviceToken != null)
                credentials.WsToken = model.WebserviceToken;
            return model;
        }

        public Task<LoginArgentumDataResponseModel> GetArgentumCredentials()
            => Request<LoginArgentumDataResponseModel>(HttpMethod.Get, "/apps/getArgentumCredentials");

        public Task<ResponseModel> Logout()
            => Request<ResponseModel>(HttpMethod.Get, "/apps/logout", retryAmount: 4, checkOnlineStatus: false);

        public Task<ResponseModel> KeepAlive()
            => Request<ResponseModel>(HttpMethod.Get, "/apps/keepAlive");

        public Task SendFeedback(object information)
            => RequestNoContent(HttpMethod.Post, "/apps/feedback", information);

        public Task<CreateSessionModel> CreateSession()
            => Request<CreateSessionModel>(HttpMethod.Post, "/apps/createSession", retryAmount: 4);

        public Task<GetUserInformationModel> GetUserInformation()
            => Request<GetUserInformationModel>(HttpMethod.Get, "/apps/getUserInformation", checkOnlineStatus: false);

        public Task<GetServerInformationModel> GetServerInformation()
            => Request<GetServerInformationModel>(HttpMethod.Get, "/apps/getServerInformation", checkOnlineStatus: false);

        /// <summary>
        /// Keys used by the callers: akten, gruppen, notizen, favoriten. Any other key sends no
        /// request and returns null.
        /// </summary>
        public async Task<DeletePrivateDataModel> DeletePrivateData(string data)
        {
            object? body = data switch
            {
                "akten" => new { akten = true },
                "gruppen" => new { gruppen = true },
                "notizen" => new { annotations = true },
                "favoriten" => new { favorites = true },
                _ => null
            };
            return body == null ? null : await Request<DeletePrivateDataModel>(HttpMethod.Post, "/apps/deletePrivateData", body);
        }

        public Task<Dictionary<string, string>> GetProperties()
            => Request<Dictionary<string, string>>(HttpMethod.Get, "/apps/properties");

        public async Task<Dictionary<string, string>> GetStrings(string key)
        {
            var list = await Request<List<KeyValueModel>>(HttpMethod.Get, "/apps/getStrings?key=" + key);
            return list.ToDictionary(k => k.Key, k => k.Value);
        }

        #endregion

        #region Second factor

        public Task<GenerateQrCodeModel> GenerateQrCode(Dictionary<string, string> parameters)
        {
            string querystring = string.Join("&", parameters.Select(k => k.Key + "=" + k.Value));
            if (querystring.Length > 0) querystring = "?" + querystring;
            return Request<GenerateQrCodeModel>(HttpMethod.Get, "/apps/generateQrCode" + querystring, retryAmount: 4);
        }

        public Task<GenerateBackupCodesModel> GenerateBackupCodes()
            => Request<GenerateBackupCodesModel>(HttpMethod.Get, "/apps/generateBackupCodes", retryAmount: 4);

        public Task<SecondFactorResponseModel> ValidateSecondFactor(string code, string type)
            => Request<SecondFactorResponseModel>(HttpMethod.Post, "/apps/validateSecondFactor", new { code, type }, 4);

        public Task<ResponseModel> SendSecondFactorEmail(bool forceNew)
            => Request<ResponseModel>(HttpMethod.Post, "/apps/sendSecondFactorEmail", new { forceNew }, 4);

        #endregion

        #region Meetings, news, documents

        /// <summary>
        /// The value -1 for idFraktion is sent on every call.
        /// </summary>
        public Task<List<GetTermineModel>> GetTermine(DateTime dateFrom)
            => Request<List<GetTermineModel>>(HttpMethod.Get, $"/apps/getTermine?dateFrom={dateFrom.ToWebserviceDateFormat()}&idFraktion=-1");

        public Task<List<GetTopsModel>> GetTops(int idTermin)
            => Request<List<GetTopsModel>>(HttpMethod.Get, $"/apps/getTops?idTermin={idTermin}");

        public Task<List<GetGremienModel>> GetGremien()
            => Request<List<GetGremienModel>>(HttpMethod.Get, "/apps/getGremien");

        public Task<List<GetFraktionenModel>> GetFraktionen()
            => Request<List<GetFraktionenModel>>(HttpMethod.Get, "/apps/getFraktionen");

        public Task<List<GetKoerperschaftenModel>> GetKoerperschaften(string orderBy = "lastName")
            => Request<List<GetKoerperschaftenModel>>(HttpMethod.Get, $"/apps/getKoerperschaften?orderBy={orderBy}");

        public Task<List<GetNewsModelLegacy>> GetNews()
            => Request<List<GetNewsModelLegacy>>(HttpMethod.Get, "/apps/getNews", retryAmount: 4);

        public Task<IncrementalResponseModel<DataNewsKategorieIncremental>> GetNewsIncremental(DateTime dateFrom)
            => Request<IncrementalResponseModel<DataNewsKategorieIncremental>>(HttpMethod.Get, $"/apps/news?dateFrom={dateFrom.ToWebserviceDateFormat()}", retryAmount: 4);

        public Task<IncrementalResponseModel<List<NewsKategorieModelMultiCategory>>> GetNewsKategorieMultiCategory()
            => Request<IncrementalResponseModel<List<NewsKategorieModelMultiCategory>>>(HttpMethod.Get, "/apps/news/categories", retryAmount: 4);

        public Task<PaginationModel<NewsItemModelMultiCategory>> GetNewsMultiCategory(DateTime dateFrom)
            => Request<PaginationModel<NewsItemModelMultiCategory>>(HttpMethod.Get, $"/apps/news/items?dateFrom={dateFrom.ToWebserviceDateFormat()}", retryAmount: 4);

        public Task<List<NewsItemUpdated>> SetNews(List<NewsItemUpdate> items)
            => Request<List<NewsItemUpdated>>(HttpMethod.Patch, "/apps/news", items, 4);

        public Task<List<GetNewItemsModel>> GetNewItems()
            => Request<List<GetNewItemsModel>>(HttpMethod.Get, "/apps/getNewItems", retryAmount: 4);

        public Task<List<GetNewItemsModel>> SetNewItems(List<GetNewItemsModel> newItems)
            => Request<List<GetNewItemsModel>>(HttpMethod.Post, "/apps/setNewItems", new { newItems }, 4);

        public Task<List<GetVorgangModel>> GetVorgang(List<int> idTops, List<int> idSitzungs)
            => Request<List<GetVorgangModel>>(HttpMethod.Post, "/apps/getVorgang", new { idTops, idSitzungs });

        public async Task<byte[]> GetMedia(string typ, int id, string doktyp)
        {
            using var response = await Send(HttpMethod.Get, $"/apps/getMedia?typ={typ}&id={id}&doktyp={doktyp}", null, RETRY_AMOUNT, MEDIA_TIMEOUT_SECONDS);
            return await response.Content.ReadAsByteArrayAsync();
        }

        public Task<List<AnnotationsModel>> GetAnnotations(DateTime lastUpdate)
            => Request<List<AnnotationsModel>>(HttpMethod.Get, $"/apps/getAnnotations?dateFrom={lastUpdate.ToWebserviceDateFormat()}");

        public Task<ResponseModel> SetAnnotations(List<AnnotationsModel> annotations)
            => Request<ResponseModel>(HttpMethod.Post, "/apps/setAnnotations", new { annotations });

        /// <summary>
        /// Each id is wrapped in an object: ["a"] is sent as [{"id":"a"}].
        /// </summary>
        public Task<ResponseModel> DeleteAnnotations(List<string> ids)
            => Request<ResponseModel>(HttpMethod.Post, "/apps/deleteAnnotations", new { ids = ids.Select(i => new { id = i }) });

        #endregion

        #region Akten

        public Task<List<GetAktenModel>> GetAkten(DateTime lastUpdate)
            => Request<List<GetAktenModel>>(HttpMethod.Get, $"/akte/getAkten?dateFrom={lastUpdate.ToWebserviceDateFormat()}");

        /// <summary>
        /// Sends either restore or bezeichnung, never both.
        /// </summary>
        public Task<GetAktenModel> SetAkte(int id, string bezeichnung, bool restore)
            => Request<GetAktenModel>(HttpMethod.Post, "/akte/setAkte", restore ? new { id, restore } : new { id, bezeichnung });

        public Task<GetAktenModel> TrashAkte(int id)
            => Request<GetAktenModel>(HttpMethod.Post, "/akte/trash", new { id });

        public Task<ResponseModel> SetAkteSharings(int idherkunft, int typherkunft, List<int> idkoerperschaften, bool delete)
            => Request<ResponseModel>(HttpMethod.Post, "/akte/setSharings", new { idherkunft, typherkunft, idkoerperschaften, delete });

        public async Task<GetAktenModel> UploadAkte(int idherkunft, int typherkunft, string filename, Stream data)
        {
            var filestream = new StreamContent(data);
            // Each UTF-8 byte becomes one char; the part headers go out Latin-1, so the server
            // receives the file name as UTF-8.
            var contentDispositionValue = $"form-data; name=\"file\"; filename=\"{filename}\"";
            filestream.Headers.Add("Content-Disposition", string.Join("", Encoding.UTF8.GetBytes(contentDispositionValue).Select(b => (char)b)));
            using var multiForm = new MultipartFormDataContent
            {
                { new StringContent(idherkunft.ToString()), "idherkunft" },
                { new StringContent(typherkunft.ToString()), "typherkunft" },
                { filestream, "file", filename },
            };
            using var response = await Send(HttpMethod.Post, "/akte/uploadFiles", multiForm, RETRY_AMOUNT, MEDIA_TIMEOUT_SECONDS);
            return await Deserialize<GetAktenModel>(response);
        }

        public Task<ResponseModel> SetUserSetting(string key, string value, bool persist)
            => Request<ResponseModel>(HttpMethod.Post, "/akte/setUserSetting", new { key, value, persist });

        public Task<List<GetGruppenModel>> GetGruppen(DateTime lastUpdate)
            => Request<List<GetGruppenModel>>(HttpMethod.Get, $"/akte/getGruppen?dateFrom={lastUpdate.ToWebserviceDateFormat()}");

        public Task<List<List<ToListItem>>> GetToList(DateTime lastUpdate)
            => Request<List<List<ToListItem>>>(HttpMethod.Get, $"/akte/getToList?dateFrom={lastUpdate.ToWebserviceDateFormat()}");

        public Task<List<ToListItem>> GetToList(int idTermin)
            => Request<List<ToListItem>>(HttpMethod.Get, $"/akte/getToList?idtermin={idTermin}");

        public Task<ResponseModel> SetTo(bool @lock, int idtermin)
            => Request<ResponseModel>(HttpMethod.Post, "/akte/setTo", new { @lock, idtermin });

        #endregion

        #region Chat

        /// <summary>
        /// url is the absolute link of a PaginationModel (Links.Next).
        /// </summary>
        public Task<PaginationModel<T>> GetPage<T>(string url)
            => Request<PaginationModel<T>>(HttpMethod.Get, url);

        public Task<PaginationModel<SystemgroupModel>> GetSystemgroups(DateTime lastUpdate, bool includeDeleted)
            => Request<PaginationModel<SystemgroupModel>>(HttpMethod.Get, $"/chat/systemgroups?dateFrom={lastUpdate.ToWebserviceDateFormat()}&includeDeleted={includeDeleted}");

        public Task<PaginationModel<ChannelModel>> GetChannels(DateTime from, bool includeDeleted = true)
            => Request<PaginationModel<ChannelModel>>(HttpMethod.Get, $"/chat/channels?dateFrom={from.ToWebserviceDateFormat()}&includeDeleted={includeDeleted}");

        public Task<PaginationModel<MessageModel>> GetMessages(DateTime from, bool includeDeleted = true)
            => Request<PaginationModel<MessageModel>>(HttpMethod.Get, $"/chat/messages?dateFrom={from.ToWebserviceDateFormat()}&includeDeleted={includeDeleted}");

        public Task<ChannelModel> PostChannel(object parameters)
            => Request<ChannelModel>(HttpMethod.Post, "/chat/channels", parameters);

        /// <summary>
        /// Only a non-empty name and a non-empty member list go into the body; with neither the
        /// body is JSON null.
        /// </summary>
        public Task<ChannelModel> PatchChannel(PatchChannelParameter parameter)
        {
            var content = new Dictionary<string, object>();
            if (parameter.Name != string.Empty) content["name"] = parameter.Name;
            if (parameter.Members.Count > 0) content["member"] = parameter.Members;
            return Request<ChannelModel>(HttpMethod.Patch, $"/chat/channels/{parameter.Id}", content.Count > 0 ? content : null);
        }

        public Task<ChannelModel> DeleteChannel(int id)
            => Request<ChannelModel>(HttpMethod.Delete, $"/chat/channels/{id}");

        /// <summary>
        /// The member is addressed as channel id and person id joined by a hyphen.
        /// </summary>
        public Task DeleteMember(int idChannel, int idKoerperschaft)
            => RequestNoContent(HttpMethod.Delete, $"/chat/channels/{idChannel}-{idKoerperschaft}");

        public Task<MessageModel> PostMessage(object parameters)
            => Request<MessageModel>(HttpMethod.Post, "/chat/messages", parameters);

        public Task<MessageModel> PatchMessage(int id, string text)
            => Request<MessageModel>(HttpMethod.Patch, $"/chat/messages/{id}", new { text });

        public Task<MessageModel> DeleteMessage(int id)
            => Request<MessageModel>(HttpMethod.Delete, $"/chat/messages/{id}");

        #endregion

        #region Favourites

        public Task<PaginationModel<FavoritesCollectionModel>> GetFavoriteCollections(DateTime dateFrom, bool includeDeleted = true)
            => Request<PaginationModel<FavoritesCollectionModel>>(HttpMethod.Get, $"/favorites/collections?dateFrom={dateFrom.ToWebserviceDateFormat()}&includeDeleted={includeDeleted}");

        public Task<FavoritesCollectionModel> PostFavoriteCollection(string name)
            => Request<FavoritesCollectionModel>(HttpMethod.Post, "/favorites/collections", new { name });

        public Task<FavoritesCollectionModel> PatchFavoriteCollection(int id, string name)
            => Request<FavoritesCollectionModel>(HttpMethod.Patch, $"/favorites/collections/{id}", new { name });

        public Task<FavoritesCollectionModel> DeleteFavoriteCollection(int id)
            => Request<FavoritesCollectionModel>(HttpMethod.Delete, $"/favorites/collections/{id}");

        public Task<PaginationModel<FavoritesItemModel>> GetFavoriteItems(DateTime dateFrom, bool includeDeleted = true)
            => Request<PaginationModel<FavoritesItemModel>>(HttpMethod.Get, $"/favorites/items?dateFrom={dateFrom.ToWebserviceDateFormat()}&includeDeleted={includeDeleted}");

        /// <summary>
        /// Sets the collections one source object belongs to; the answer lists its entries.
        /// </summary>
        public Task<List<FavoritesItemModel>> PatchFavoritesItem(int typHerkunft, int idHerkunft, List<int> idCollections)
            => Request<List<FavoritesItemModel>>(HttpMethod.Patch, "/favorites/items", new { typHerkunft, idHerkunft, idCollections });

        #endregion

        #region Meetings (attendance, votes) and workflow

        public Task<List<MeetingResponseModel>> GetMeetings()
            => Request<List<MeetingResponseModel>>(HttpMethod.Get, "/ivs/meetings");

        public Task<MeetingAttendanceResponseModel> PostMeetingAttendance(int idTermin, string deviceId, string code)
            => Request<MeetingAttendanceResponseModel>(HttpMethod.Post, "/ivs/attendance", new { idTermin, deviceId, code });

        public Task DeleteMeetingAttendance(int idTermin, int idKoerperschaft)
            => RequestNoContent(HttpMethod.Delete, $"/ivs/attendance/{idTermin}-{idKoerperschaft}");

        public Task<List<VoteResponseModel>> GetVotesList(int idTermin)
            => Request<List<VoteResponseModel>>(HttpMethod.Get, $"/ivs/votes?idTermin={idTermin}");

        public Task<VoteResponseModel> GetVote(int idSitzung, int nummer)
            => Request<VoteResponseModel>(HttpMethod.Get, $"/ivs/votes/{idSitzung}-{nummer}");

        public Task<WorkflowAktionResponseModel> SetWorkflowAktion(int idAktion, int idAktionErledigt, int ergebnis, string erledigtHinweise)
            => Request<WorkflowAktionResponseModel>(HttpMethod.Post, "/apps/setWorkflowAktion", new { idAktion, idAktionErledigt, ergebnis, erledigtHinweise });

        #endregion

        #region Request handling

        private async Task<T> Request<T>(HttpMethod verb, string path, object? body = null, int retryAmount = RETRY_AMOUNT, bool checkOnlineStatus = true, bool includeAuthHeaders = true)
        {
            // POST and PATCH always carry a JSON body (null becomes "null"), GET and DELETE none.
            HttpContent? content = verb == HttpMethod.Post || verb == HttpMethod.Patch
                ? new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
                : null;
            using var response = await Send(verb, path, content, retryAmount, timeoutSeconds, checkOnlineStatus, includeAuthHeaders);
            return await Deserialize<T>(response);
        }

        private async Task RequestNoContent(HttpMethod verb, string path, object? body = null)
        {
            HttpContent? content = verb == HttpMethod.Post
                ? new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
                : null;
            using var response = await Send(verb, path, content, RETRY_AMOUNT, timeoutSeconds);
        }

        /// <summary>
        /// A body that does not fit T is read as the server's ResponseModel and thrown.
        /// </summary>
        private static async Task<T> Deserialize<T>(HttpResponseMessage response)
        {
            string content = await response.Content.ReadAsStringAsync();
            try
            {
                return JsonConvert.DeserializeObject<T>(content)!;
            }
            catch (JsonException)
            {
                throw CreateRimException(response, content);
            }
        }

        /// <summary>
        /// Sends the request and returns a successful response. Only a timeout leads to another
        /// attempt (each attempt has its own timeout); a redirect of the service base does not
        /// use up an attempt; any other non-success status throws RimException at once. When
        /// every attempt has timed out, HttpRequestException is thrown. A refused connection
        /// surfaces as the HttpRequestException of HttpClient.
        /// </summary>
        private async Task<HttpResponseMessage> Send(HttpMethod verb, string path, HttpContent? content, int retryAmount, int timeout, bool checkOnlineStatus = true, bool includeAuthHeaders = true)
        {
            await RefreshOAuthToken();
            if (checkOnlineStatus) _ = CheckLoginStatus();

            for (int i = 0; i < retryAmount; i++)
            {
                // The request is not disposed, since that would dispose the content needed for the
                // next attempt.
                var request = new HttpRequestMessage(verb, path.StartsWith("http") ? path : $"{credentials.RimUrl}/{WebservicePath}{path}") { Content = content };
                if (includeAuthHeaders) AddAuthHeaders(request);

                HttpResponseMessage response;
                // 0 (no tenant signed in yet, e.g. while a tenant is being set up) sets no limit of
                // its own; HttpClient.Timeout still applies.
                using (var cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan))
                {
                    try
                    {
                        response = await SendAsync(request, cts.Token);
                    }
                    catch (TaskCanceledException)
                    {
                        continue;
                    }
                }

                // A full address (a next page) follows the redirect itself; a path is rebuilt on the
                // new base.
                if (NeedToProcessRedirect(response)) { if (path.StartsWith("http")) path = response.Headers.Location!.AbsoluteUri; response.Dispose(); i--; continue; }
                if (response.IsSuccessStatusCode)
                {
                    lastRequestTime = DateTime.Now;
                    return response;
                }
                using (response)
                {
                    throw CreateRimException(response, await response.Content.ReadAsStringAsync());
                }
            }
            throw new HttpRequestException($"Fehler beim Aufrufen des Endpunktes: {path} ({verb}) - Timeout");
        }

        /// <summary>
        /// With the server's ResponseModel when the body holds one, otherwise with the reason
        /// phrase.
        /// </summary>
        private static RimException CreateRimException(HttpResponseMessage response, string content)
        {
            ResponseModel? model = null;
            try
            {
                model = JsonConvert.DeserializeObject<ResponseModel>(content);
            }
            catch (JsonException) { }
            return model != null
                ? new RimException(response.StatusCode, model)
                : new RimException(response.StatusCode, response.ReasonPhrase ?? string.Empty);
        }

        /// <summary>
        /// 300, 301 and 302 with a location below "/webservice" move the service base; the new
        /// base is stored in the credentials service.
        /// </summary>
        private bool NeedToProcessRedirect(HttpResponseMessage response)
        {
            if (response.StatusCode is HttpStatusCode.MovedPermanently or HttpStatusCode.MultipleChoices or HttpStatusCode.Found
                && response.Headers.Location is { IsAbsoluteUri: true } location)
            {
                Match match = Regex.Match(location.AbsoluteUri, @"(.*)(/webservice.*)");
                if (match.Success)
                {
                    credentials.RimUrl = match.Groups[1].Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With both tokens the OAuth token goes in Authorization and the webservice token in
        /// ZENVANIA-Authorization; with one token, that one goes in Authorization.
        /// </summary>
        private void AddAuthHeaders(HttpRequestMessage request)
        {
            if (HasOAuthAccessToken())
            {
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + credentials.OAuthAccessToken.AccessToken);
                if (HasWebserviceToken())
                    request.Headers.TryAddWithoutValidation("ZENVANIA-Authorization", "Bearer " + credentials.WsToken);
            }
            else if (HasWebserviceToken())
            {
                request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + credentials.WsToken);
            }
        }

        /// <summary>
        /// Not awaited by the request. Logs in again with the stored credentials when the last
        /// successful request is more than SESSION_TIMEOUT_MINUTES old and the server reports user
        /// level 0. Errors are swallowed.
        /// </summary>
        private async Task CheckLoginStatus()
        {
            try
            {
                if (lastRequestTime < DateTime.Now.AddMinutes(-SESSION_TIMEOUT_MINUTES) && (await GetUserInformation()).Level == 0)
                {
                    await Login(credentials.Login, credentials.Password);
                }
            }
            catch { }
        }

        /// <summary>
        /// Renews the OAuth token when token and config are present and the token has expired.
        /// </summary>
        private async Task RefreshOAuthToken()
        {
            await oAuthSemaphore.WaitAsync();
            try
            {
                var token = credentials.OAuthAccessToken;
                var config = credentials.OAuthConfig;
                if (azure != null && token != null && config != null && token.ExpiresOn.UtcDateTime <= DateTime.UtcNow)
                {
                    credentials.OAuthAccessToken = await azure.GetAccessToken(config.ClientId, config.TenantId, config.Scopes, config.AuthenticationMode);
                }
            }
            finally
            {
                oAuthSemaphore.Release();
            }
        }

        #endregion
    }
}
