/*
 * Declares an asynchronous login check that takes a tenant, a password, the server information and
 * a property dictionary, and returns a LoginResultContainer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LibData.classes.tools.models;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.classes.middleware.login;

public interface ILoginMiddleware
{
    Task<LoginResultContainer> CheckLogin(TenantModel tenant, string password, GetServerInformationModel serverInfo, Dictionary<string, string> properties);
}
