/*
 * Declares the asynchronous calls a RIM webservice client offers: login, session and second-factor
 * handling, user and server information, meetings, attendance and votes, news, media, annotations,
 * Akten, chat channels and messages, favorites and workflow actions. Several reads take a DateTime
 * cutoff, and incremental or paginated reads wrap their results in IncrementalResponseModel or
 * PaginationModel. Write calls mostly answer with the changed model or a generic ResponseModel,
 * and a few return a bare Task.
 */
using Newtonsoft.Json;
using RimHttpClient.Models;
using RimHttpClient.Models.Chat;
using RimHttpClient.Models.Frakte;
using RimHttpClient.Models.IVS;
using RimHttpClient.Models.News;
using RimHttpClient.Models.SecondFactor;
using RimHttpClient.Models.Top;
using RimHttpClient.Models.Vorgang;
using RimHttpClient.Models.Workflow;

namespace RimHttpClient
{
    public interface IRimHttpClient
    {
        bool HasWebserviceToken();

        Task<LoginModel> Login(string username, string password);
        /// <summary>
        /// A call with only username and password binds to the overload above, because C# prefers a
        /// candidate that needs no default arguments; this one is reached only when parameters is
        /// passed explicitly.
        /// </summary>
        Task<LoginModel> Login(string username, string password, Dictionary<string, string>[] parameters = default);
        Task<LoginModel> LoginWithToken(string username, string password);
        Task<LoginArgentumDataResponseModel> GetArgentumCredentials();
        Task<ResponseModel> Logout();
        Task<ResponseModel> KeepAlive();
        Task SendFeedback(object information);
        Task<CreateSessionModel> CreateSession();

        Task<GetUserInformationModel> GetUserInformation();
        Task<GetServerInformationModel> GetServerInformation();

        Task<DeletePrivateDataModel> DeletePrivateData(string data);
        Task<Dictionary<string, string>> GetProperties();

        Task<List<GetTermineModel>> GetTermine(DateTime dateFrom);

        Task<List<GetGremienModel>> GetGremien();
        Task<List<GetFraktionenModel>> GetFraktionen();
        Task<List<GetKoerperschaftenModel>> GetKoerperschaften(string orderBy = "lastName");

        Task<List<GetNewsModelLegacy>> GetNews();

        Task<IncrementalResponseModel<DataNewsKategorieIncremental>> GetNewsIncremental(DateTime dateFrom);

        Task<IncrementalResponseModel<List<NewsKategorieModelMultiCategory>>> GetNewsKategorieMultiCategory();

        Task<PaginationModel<NewsItemModelMultiCategory>> GetNewsMultiCategory(DateTime dateFrom);
        Task<List<NewsItemUpdated>> SetNews(List<NewsItemUpdate> items);

        Task<List<GetNewItemsModel>> GetNewItems();
        Task<List<GetNewItemsModel>> SetNewItems(List<GetNewItemsModel> newItems);

        Task<List<GetTopsModel>> GetTops(int idTermin);

        Task<List<GetVorgangModel>> GetVorgang(List<int> idTops, List<int> idSitzungs);

        /// <summary>
        /// The whole media content comes back as one byte array, so a large file is held in memory
        /// at once.
        /// </summary>
        Task<byte[]> GetMedia(string typ, int id, string doktyp);

        Task<List<AnnotationsModel>> GetAnnotations(DateTime lastUpdate);
        Task<ResponseModel> SetAnnotations(List<AnnotationsModel> annotations);
        Task<ResponseModel> DeleteAnnotations(List<string> ids);

        Task<List<GetAktenModel>> GetAkten(DateTime lastUpdate);
        Task<GetAktenModel> SetAkte(int id, string bezeichnung, bool restore);
        Task<GetAktenModel> TrashAkte(int id);
        Task<ResponseModel> SetAkteSharings(int idherkunft, int typherkunft, List<int> idkoerperschaften, bool delete);
        /// <summary>
        /// Upload takes a Stream instead of bytes; the origin is identified by the idherkunft and
        /// typherkunft pair, as in SetAkteSharings.
        /// </summary>
        Task<GetAktenModel> UploadAkte(int idherkunft, int typherkunft, string filename, Stream data);

        Task<ResponseModel> SetUserSetting(string key, string value, bool persist);

        Task<List<GetGruppenModel>> GetGruppen(DateTime lastUpdate);

        /// <summary>
        /// The DateTime overload returns nested lists and the int overload one flat list for a
        /// single termin; the argument type alone picks the overload.
        /// </summary>
        Task<List<List<ToListItem>>> GetToList(DateTime lastUpdate);
        Task<List<ToListItem>> GetToList(int idTermin);
        /// <summary>
        /// The @ escapes the keyword lock so it can serve as a parameter name.
        /// </summary>
        Task<ResponseModel> SetTo(bool @lock, int idtermin);

        Task<Dictionary<string, string>> GetStrings(string key);

        Task<GenerateQrCodeModel> GenerateQrCode(Dictionary<string, string> parameters);
        Task<GenerateBackupCodesModel> GenerateBackupCodes();
        Task<SecondFactorResponseModel> ValidateSecondFactor(string code, string type);
        Task<ResponseModel> SendSecondFactorEmail(bool forceNew);

        /// <summary>
        /// Channels and messages include deleted entries unless includeDeleted is false;
        /// GetSystemgroups has no default and needs the flag passed explicitly.
        /// </summary>
        Task<PaginationModel<ChannelModel>> GetChannels(DateTime from, bool includeDeleted = true);
        Task<PaginationModel<MessageModel>> GetMessages(DateTime from, bool includeDeleted = true);
        /// <summary>
        /// Generic page reader that takes a URL instead of filter arguments; T is the item type of
        /// the returned PaginationModel.
        /// </summary>
        Task<PaginationModel<T>> GetPage<T>(string url);
        Task<PaginationModel<SystemgroupModel>> GetSystemgroups(DateTime lastUpdate, bool includeDeleted);
        /// <summary>
        /// Channel creation takes an untyped object, so the compiler does not check its shape;
        /// PostMessage does the same.
        /// </summary>
        Task<ChannelModel> PostChannel(object parameters);
        /// <summary>
        /// Patching uses PatchChannelParameter, whose Id defaults to -1 and whose Name and Members
        /// default to empty values, not null.
        /// </summary>
        Task<ChannelModel> PatchChannel(PatchChannelParameter parameter);
        Task<ChannelModel> DeleteChannel(int id);
        Task DeleteMember(int idChannel, int idKoerperschaft);
        Task<MessageModel> PostMessage(object parameters);
        Task<MessageModel> PatchMessage(int id, string text);
        Task<MessageModel> DeleteMessage(int id);

        Task<PaginationModel<FavoritesCollectionModel>> GetFavoriteCollections(DateTime dateFrom, bool includeDeleted = true);
        Task<FavoritesCollectionModel> PostFavoriteCollection(string name);
        Task<FavoritesCollectionModel> PatchFavoriteCollection(int id, string name);
        Task<FavoritesCollectionModel> DeleteFavoriteCollection(int id);
        Task<PaginationModel<FavoritesItemModel>> GetFavoriteItems(DateTime dateFrom, bool includeDeleted = true);
        /// <summary>
        /// Items are addressed by the typHerkunft and idHerkunft pair rather than an own id,
        /// together with the list of collection ids.
        /// </summary>
        Task<List<FavoritesItemModel>> PatchFavoritesItem(int typHerkunft, int idHerkunft, List<int> idCollections);

        Task<List<MeetingResponseModel>> GetMeetings();
        Task<MeetingAttendanceResponseModel> PostMeetingAttendance(int idTermin, string deviceId, string code);
        Task DeleteMeetingAttendance(int idTermin, int idKoerperschaft);
        Task<List<VoteResponseModel>> GetVotesList(int idTermin);
        Task<VoteResponseModel> GetVote(int idSitzung, int nummer);
        Task<WorkflowAktionResponseModel> SetWorkflowAktion(int idAktion, int idAktionErledigt, int ergebnis, string erledigtHinweise);
    }
}
