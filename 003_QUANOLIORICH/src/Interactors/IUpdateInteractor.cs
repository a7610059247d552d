/*
 * Declares update steps that apply server information to local data and settings, and user
 * information to local state; the settings property map may be null.
 */
using RimHttpClient.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Interactors
{
    public interface IUpdateInteractor
    {
        Task UpdateData(GetServerInformationModel serverInformation);
        void SynchronizeRICHSettings(GetServerInformationModel serverInformation, Dictionary<string, string>? properties);
        void SynchronizeUserInformation(GetUserInformationModel userInformation);
    }
}
