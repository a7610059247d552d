/*
 * Contract for launching a process either by a name or from a fully specified ProcessStartInfo.
 */
using System.Diagnostics;

namespace QUANOLIO_RICH.classes.Adapters;

public interface IProcessStartAdapter
{
    void Start(string processName);
    void Start(ProcessStartInfo processStartInfo);
}
