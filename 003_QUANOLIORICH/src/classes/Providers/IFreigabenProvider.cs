/*
 * Builds the sharing containers for one AkteItemViewModel.
 */
using System.Collections.Generic;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.classes.Providers;

public interface IFreigabenProvider
{
    List<SharingContainer> GetSharingContainers(AkteItemViewModel akteItem);
}
