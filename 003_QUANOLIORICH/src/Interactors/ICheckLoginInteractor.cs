/*
 * Declares the steps around signing in: online login returning user information, server connection
 * checks, an offline password check, database creation or migration, decrypting and re-encrypting
 * the tenant key, syncing Rim data into a string map, and checking password validity from user
 * information.
 */
using RimHttpClient.Models;
using QUANOLIO_RICH.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Interactors
{
    public interface ICheckLoginInteractor
    {
        Task<GetUserInformationModel> Login(string username, string password);
        Task<CheckAppServerModel> SendStatistics(TenantModel tenant, GetServerInformationModel serverInfo);
        bool Has2FA();
        LoginModel GetLoginModel();
        Task<GetServerInformationModel> CheckServerConnection();
        bool CheckOfflinePassword(string username, string password);
        void CreateOrMigrateDatabase();
        void MigrateOldDatabase();
        void DecryptTenantKey(string password);
        void ReencryptTenantKey(string oldPassword, string newPassword);
        Task<Dictionary<string, string>> SynchronizeRimData(GetServerInformationModel serverInformation);
        bool CheckPasswordValidity(GetUserInformationModel userInformation);
    }
}
