/*
 * Starts processes through Process.Start. The name overload turns on UseShellExecute, so the shell
 * resolves the name, such as a document path or URL, to its associated program; the other overload
 * passes its ProcessStartInfo on unchanged.
 */
using System.Diagnostics;

namespace QUANOLIO_RICH.classes.Adapters;

public class ProcessStartAdapter : IProcessStartAdapter
{
    public void Start(string processName)
    {
        Process.Start(new ProcessStartInfo(processName) { UseShellExecute = true });
    }

    public void Start(ProcessStartInfo processStartInfo)
    {
        Process.Start(processStartInfo);
    }
}
