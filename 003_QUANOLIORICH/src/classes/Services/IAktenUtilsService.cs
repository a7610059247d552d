/*
 * Declares one asynchronous SetSharings call over an idherkunft/typherkunft pair, a list of ids
 * and a delete flag.
 */
using LibData.classes.tools.models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.classes.Services
{
    public interface IAktenUtilsService
    {
        Task<ResponseModel> SetSharings(int idherkunft, int typherkunft, List<int> idkoerperschaften, bool delete);
    }
}
