/*
 * Implements ISCProvider over the static SC members. Each property reads SC again on every access,
 * and each method forwards its argument unchanged.
 */
using LibData.zendeNo;
using System.IO;

namespace LibData.classes.Providers
{
    public class SCProvider : ISCProvider
    {
        public int ID => SC.ID;

        public int IdFraktion => SC.Idfraktion;

        public string DataPathTenants => SC.DataPathTenants;
        public bool ChatIsActive => SC.ChatIsActive;

        public bool CheckMinRIMVersion(string requiredVersion) => SC.CheckMinRIMVersion(requiredVersion);
        public DirectoryInfo GetTmpDirectory() => SC.GetTmpDirectory();
    }
}
