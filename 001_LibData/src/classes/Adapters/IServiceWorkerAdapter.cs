/*
 * Worker control: Start takes an ICrypt, with Stop, Restart and two online flags.
 */
using LibData.Tools.Crypt;

namespace LibData.classes.Adapters
{
    public interface IServiceWorkerAdapter
    {
        bool ForceOfflineMode { get; set; }

        bool IsOnline { get; set; }

        void Stop();

        void Start(ICrypt crypt);

        void DeleteTerminData(bool reloadDocs);

        void Restart();
    }
}
