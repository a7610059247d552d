/*
 * Declares the synchronization calls that take server information, properties or a tenant.
 * SynchronizeDataprivacy is asynchronous and reports a bool, while the other synchronizations
 * return nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LibData.classes.tools.models;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.classes.Services;

public interface ITenantRimDataService
{
    /// <summary>
    /// Overloads differ only in whether a property dictionary is passed along with the server
    /// information.
    /// </summary>
    Task<bool> SynchronizeDataprivacy(GetServerInformationModel serverInformation);

    Task<bool> SynchronizeDataprivacy(GetServerInformationModel serverInformation, Dictionary<string, string> properties);

    /// <summary>
    /// These overloads take the tenant with either the server information or a property dictionary,
    /// never both.
    /// </summary>
    void SynchronizeRimData(GetServerInformationModel serverInformation, TenantModel tenant);

    void SynchronizeRimData(Dictionary<string, string> properties, TenantModel tenant);

    /// <summary>
    /// Needs server information, properties and a hasSecondFactor flag together.
    /// </summary>
    void SynchronizeRICHSettings(GetServerInformationModel serverInformation, Dictionary<string, string> properties, bool hasSecondFactor);
}
