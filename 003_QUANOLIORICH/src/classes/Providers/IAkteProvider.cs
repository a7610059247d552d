/*
 * Three parameterless queries, each returning a list of TerminTopMedia.
 */
using System.Collections.Generic;

namespace QUANOLIO_RICH.classes.Providers;

public interface IAkteProvider
{
    List<TerminTopMedia> GetTerminAkten();

    List<TerminTopMedia> GetTopAkten();

    List<TerminTopMedia> GetVorgangAkten();
}
