/*
 * Runs an abstract Update task repeatedly on its own thread until it is stopped. Start creates the
 * thread. Run marks the updater as running, awaits Update and swallows its exceptions. It then
 * waits until Interval seconds have passed since that update began, or until Restart asks for an
 * early run, polling every 100 ms. Stop only clears IsRunning, so the loop ends after the current
 * update and wait finish.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LibData.classes.Adapters;
using LibData.classes.Providers;
using RimHttpClient;

namespace LibData.classes.service.WebserviceUpdater {
    public abstract class WebserviceUpdater {
        protected object IsRunningLock = new object();
        protected readonly IRimHttpClient RimClient;
        protected readonly ZendeNoDbContextProvider DbContextProvider;
        protected readonly IUserSettingsAdapter UserSettings;
        protected readonly ISCAdapter SettingsClass;

        private readonly object RestartLock = new object();
        private bool _IsRunning;
        /// <summary>
        /// The client, context provider and adapters are read from the container once, so the
        /// updater keeps using the instances it got here.
        /// </summary>
        public WebserviceUpdater(int interval, IDependencyContainer dependencies) {
            Interval = interval;
            lock (IsRunningLock) {
                IsRunning = false;
            }

            RimClient = dependencies.RimHttpClient;
            DbContextProvider = dependencies.RichDbContextProvider;
            UserSettings = dependencies.UserSettings;
            SettingsClass = dependencies.SCAdapter;
        }

        private Thread Thread { get; set; }
        public bool IsRunning {
            get => _IsRunning;
            private set {
                lock (IsRunningLock) {
                    _IsRunning = value;
                }
            }
        }

        private bool RestartRun { get; set; }
        public int Interval { get; set; }
        public abstract Task Update();
        public void Stop() {
            lock (IsRunningLock) {
                IsRunning = false;
            }
        }

        /// <summary>
        /// Cuts the current wait short; the flag is cleared when the wait ends.
        /// </summary>
        public void Restart() {
            lock (RestartLock) {
                RestartRun = true;
            }
        }

        public void Start() {
            Thread = new Thread(Run);
            Thread.Start();
        }

        private async void Run() {
            lock (IsRunningLock) {
                IsRunning = true;
            }

            while (IsRunning) {
                var startTime = DateTime.Now;
                try {
                    await Update();
                }
                catch (Exception) {
                    // Keep the loop alive; the next run retries after the wait.
                }
                var runAgain = false;
                while (!runAgain) {
                    // Interval counts from the start of Update. With Interval 60 and an update
                    // that takes 45 s, the next run starts about 15 s later. An update longer than
                    // 60 s is followed by only one 100 ms pause.
                    if ((DateTime.Now - startTime).TotalMilliseconds >= Interval * 1000) {
                        runAgain = true;
                        // A pending Restart is discarded here, because this run starts anyway.
                        RestartRun = false;
                    }
                    else {
                        lock (RestartLock) {
                            runAgain = RestartRun;
                            RestartRun = false;
                        }
                    }

                    Thread.Sleep(100);
                }
            }
        }
    }
}
