/*
 * Extends ICredentialsService with an EncryptionKey byte array and with setting or clearing
 * credentials for a TenantModel with a password, timetout value and IWebProxy. It also builds an
 * IWebProxy from host, port and login parts.
 */
using RimHttpClient.Dependencies;
using QUANOLIO_RICH.Models;
using System.Net;

namespace QUANOLIO_RICH.Services
{
    public interface ICredentialsServiceRich : ICredentialsService
    {
        byte[] EncryptionKey { get; set; }

        void SetCredentials(TenantModel tenant, string password, int timetout, IWebProxy proxy);
        void ClearCredentials();
        string GetCurrentTenantId();
        int GetCurrentTenantTimetout();
        IWebProxy CreateProxy(string host, string port, string username, string password, string domain);
    }
}
