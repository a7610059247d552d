using System;
using System.Collections.Generic;
using QUANOLIO_RICH.Models.dao;
using System.Threading.Tasks;

namespace QUANOLIO_RICH.Providers
{
    /// <summary>
    /// Appointments (Termine) with their agendas.
    /// </summary>
    public interface ITermineProvider
    {
        bool HasTermin(int idTermin);
        List<Termin> GetTermine(DateTime? dateTill = null);
        /// <summary>
        /// The meetings list: GetTermine up to the weeks ahead in the settings, without the
        /// committees, factions and other types the filter settings switch off.
        /// </summary>
        List<Termin> GetFilteredTermine();
        Termin GetTermin(int id);
        /// <summary>
        /// Each tuple pairs a type id with its display name. A null dateTill sets no upper bound.
        /// </summary>
        List<Tuple<int, string>> GetSonstigeTerminTypen(DateTime? dateTill = null);
        /// <summary>
        /// Async because locking for the faction goes through the server.
        /// </summary>
        Task LockFactionTo(int idTermin, bool lockStatus);
        void ResetTermin(int idTermin);
    }
}
