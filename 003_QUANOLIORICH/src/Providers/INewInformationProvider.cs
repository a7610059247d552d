/*
 * Declares four NewInformationMediaTermin lists, one for each letter suffix, and a count that can
 * be limited to unread entries. It also declares three asynchronous writes:
 * SetNewInformationAblage for a list of ids, and SetNewInformationGelesen for one id, with or
 * without a typ string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Providers
{
    public interface INewInformationProvider
    {
        List<NewInformationMediaTermin> GetNewInformationMediaListE();
        List<NewInformationMediaTermin> GetNewInformationMediaListN();
        List<NewInformationMediaTermin> GetNewInformationMediaListT();
        List<NewInformationMediaTermin> GetNewInformationMediaListA();
        int GetNewInformationCount(bool onlyUnread);
        Task SetNewInformationAblage(List<int> ids);
        Task SetNewInformationGelesen(int id);
        Task SetNewInformationGelesen(int id, string typ);
    }
}
