/*
 * Declares the client contract for a remote web service: login and logout, then asynchronous fetch
 * and update calls for appointments, news, annotations, files, settings, two-factor setup, chat
 * channels and messages. Token and OAuth state are settable properties, so callers and the
 * implementation share them through the same instance. Every method except HasWebserviceToken
 * returns a Task and must be awaited for its result or completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using LibData.classes.tools.models;
using LibData.classes.tools.models.Config;
using LibData.classes.tools.models.Chat;
using LibData.classes.tools.HttpParameter.Chat;

namespace LibData.classes.tools
{
    public interface IRimHttpClient
    {
        string WebserviceToken { get; set; }
        AuthenticationResult OAuthAccessToken { get; set; }
        OAuthConfig OAuthConfig { get; set; }

        bool HasWebserviceToken();

        Task<LoginModel> Login(string username, string password);
        /// <summary>
        /// A call with only username and password binds to the two-parameter overload above,
        /// because C# prefers an overload that needs no default argument filled in, so this one is
        /// reached only when parameters is passed.
        /// </summary>
        Task<LoginModel> Login(string username, string password, Dictionary<string, string>[] parameters = null);
        Task<ResponseModel> Logout();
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
        Task<List<GetNewsModel>> GetNews();
        Task<NewsResponseModel> GetNewsIncremental(DateTime dateFrom);
        Task<List<NewsItemUpdated>> SetNews(List<NewsItemUpdate> items);
        Task<List<GetNewItemsModel>> GetNewItems();
        Task<List<GetNewItemsModel>> SetNewItems(List<GetNewItemsModel> newItems);
        Task<List<GetTopsModel>> GetTops(int idTermin);
        Task<List<GetVorgangModel>> GetVorgang(List<int> idTops, List<int> idSitzungs);
        /// <summary>
        /// Returns raw bytes rather than a model, so the caller decides how to store or decode the
        /// media.
        /// </summary>
        Task<byte[]> GetMedia(string typ, int id, string doktyp);
        Task<List<AnnotationsModel>> GetAnnotations(DateTime lastUpdate);
        Task<ResponseModel> SetAnnotations(List<AnnotationsModel> annotations);
        Task<ResponseModel> DeleteAnnotations(List<string> ids);
        Task<List<GetAktenModel>> GetAkten(DateTime lastUpdate);
        Task<GetAktenModel> SetAkte(int id, string bezeichnung, bool restore);
        Task<GetAktenModel> TrashAkte(int id);
        Task<ResponseModel> SetAkteSharings(int idherkunft, int typherkunft, List<int> idkoerperschaften, bool delete);
        Task<GetAktenModel> UploadAkte(int idherkunft, int typherkunft, string filename, Stream data);
        Task<ResponseModel> SetUserSetting(string key, string value, bool persist);
        Task<List<GetGruppenModel>> GetGruppen(DateTime lastUpdate);
        /// <summary>
        /// The argument type alone picks the result shape: this overload yields a list of lists,
        /// while the int overload below yields one flat list.
        /// </summary>
        Task<List<List<GetToListModel.ToListItem>>> GetToList(DateTime lastUpdate);
        Task<List<GetToListModel.ToListItem>> GetToList(int idTermin);
        /// <summary>
        /// The @ escapes the C# keyword lock so it can be used as the parameter name.
        /// </summary>
        Task<ResponseModel> SetTo(bool @lock, int idtermin);
        Task<Dictionary<string, string>> GetStrings(string key);
        Task<GenerateQrCodeModel> GenerateQrCode(Dictionary<string, string> parameters);
        Task<GenerateBackupCodesModel> GenerateBackupCodes();
        Task<ResponseModel> ValidateSecondFactor(string code, string type);
        Task<PaginationModel<ChannelModel>> GetChannels(DateTime from, bool includeDeleted = true);
        Task<PaginationModel<MessageModel>> GetMessages(DateTime from, bool includeDeleted = true);
        /// <summary>
        /// Generic over the item type, so this one method can load a PaginationModel of any item
        /// type from a URL.
        /// </summary>
        Task<PaginationModel<T>> GetPage<T>(string url);
        Task<PaginationModel<SystemgroupModel>> GetSystemgroups(DateTime lastUpdate, bool includeDeleted);

        /// <summary>
        /// Takes an untyped object, so the request body's shape is not checked at compile time,
        /// unlike PatchChannel's typed parameter.
        /// </summary>
        Task<ChannelModel> PostChannel(object parameters);
        Task<ChannelModel> PatchChannel(PatchChannelParameter parameter);
        Task<ChannelModel> DeleteChannel(int id);
        /// <summary>
        /// Besides SendFeedback, the only method here without a result value, so completion is
        /// signalled only through the Task.
        /// </summary>
        Task DeleteMember(int idChannel, int idKoerperschaft);

        Task<MessageModel> PostMessage(object parameters);
        Task<MessageModel> PatchMessage(int id, string text);
        Task<MessageModel> DeleteMessage(int id);
    }
}
