using System.Net.Http;

using LibData.classes.zendeno;
using LibData.zendeNo;

using Microsoft.EntityFrameworkCore;

using RimHttpClient;
using RimHttpClient.Dependencies;

namespace LibData.classes.Providers
{
    /// <summary>
    /// Creates database contexts. Set the password before creating or updating the database.
    /// </summary>
    public interface ZendeNoDbContextProvider
    {
        RichDbContextBase CreateContext();

        void UpdateOrCreate();

        void SetDbPassword(string password);
    }
}
