/*
 * Interface that exposes the tenant data path, a temporary directory, the chat flag, two ids and a
 * minimum-version check.
 */
using System.IO;

namespace LibData.classes.Providers
{
    public interface ISCProvider
    {
        string DataPathTenants { get; }
        DirectoryInfo GetTmpDirectory();

        bool ChatIsActive { get; }

        int ID { get; }

        int IdFraktion { get; }

        bool CheckMinRIMVersion(string requiredVersion);
    }
}
