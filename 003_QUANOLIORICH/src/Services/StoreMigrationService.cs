/*
 * Moves user data once from an earlier packaged app (a store or a sideloaded package family) into
 * this app's data folder and then uninstalls those packages. MigrateFromStore checks a flag read
 * from global settings in the constructor, looks for installed packages of either family and asks
 * the user through a message box on the dispatcher. On Yes, it copies the package's LocalState
 * tree recursively and removes the packages. The STORE_MIGRATED setting is written true in a
 * finally block, whether the user declined, nothing was found or an error was logged, so later
 * instances skip all of this.
 */
using DevExpress.Mvvm;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Providers;
using Serilog;
using System.IO;
using System.IO.Abstractions;
using Windows.ApplicationModel;
using Windows.Management.Deployment;
#pragma warning disable WM001 // Process needs app restart on Windows Store installation

namespace QUANOLIO_RICH.Services
{
    public class StoreMigrationService : IStoreMigrationService
    {
        public StoreMigrationService(IServiceProvider services)
        {
            messageBoxService = services.GetRequiredService<IMessageBoxService>();
            dataPathService = services.GetRequiredService<IDataPathService>();
            globalSettingsProvider = services.GetRequiredService<IGlobalSettingsProvider>();
            strings = services.GetRequiredService<IStringsProvider>();
            logger = services.GetRequiredService<ILogger>();
            filesystem = services.GetRequiredService<IFileSystem>();
            dispatcher = services.GetRequiredService<IDispatcherService>();

            // Read once here; the finally block in MigrateFromStore updates the stored setting but
            // not this field.
            HasBeenMigrated = globalSettingsProvider.GetGlobalSetting(GlobalSetting.STORE_MIGRATED, false);
        }

        private readonly IMessageBoxService messageBoxService;
        private readonly IDataPathService dataPathService;
        private readonly IGlobalSettingsProvider globalSettingsProvider;
        private readonly IStringsProvider strings;
        private readonly ILogger logger;
        private readonly IFileSystem filesystem;
        private readonly IDispatcherService dispatcher;

        private readonly bool HasBeenMigrated;

        private string AppDataPath => dataPathService.AppDataPath;

        /// <summary>
        /// Package family names compared with each installed package's Id.FamilyName; the store one
        /// also picks the message text and the source folder.
        /// </summary>
        private const string WINRICH_APP_NAME = "53488DallerexSoftwareGmb.winRICH-dieSitzungsApp_5dc7m4b6q6a4j";
        private const string WINRICH_APP_NAME_SIDELOADING = "winRICH_y26bv0pmj1d1e";

        public async Task MigrateFromStore()
        {
            if (!HasBeenMigrated)
            {
                var pkgMan = new PackageManager();

                try
                {
                    bool hasWinRichStore = pkgMan.FindPackagesForUser("").Any(p => p.Id.FamilyName == WINRICH_APP_NAME);
                    bool hasWinRichSide = pkgMan.FindPackagesForUser("").Any(p => p.Id.FamilyName == WINRICH_APP_NAME_SIDELOADING);

                    if (hasWinRichStore || hasWinRichSide)
                    {
                        // Read after dispatcher.Invoke, which sets it from the message box on the
                        // UI thread.
                        MessageResult result = MessageResult.Yes;

                        dispatcher.Invoke(() => result = messageBoxService.ShowMessage(
                            strings.GetString(hasWinRichStore ? "ProgrammUpdateMessageMigrationMessageStore" : "ProgrammUpdateMessageMigrationMessageSide"),
                            strings.GetString("ProgrammUpdateMessageMigrationTitle"),
                            MessageButton.YesNo));

                        if (result == MessageResult.Yes)
                        {
                            // If both families are installed, only the store package's LocalState
                            // is copied, though both families are removed below.
                            var source = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages", hasWinRichStore ? WINRICH_APP_NAME : WINRICH_APP_NAME_SIDELOADING, "LocalState");

                            if (!Directory.Exists(AppDataPath))
                            {
                                _ = Directory.CreateDirectory(AppDataPath);
                            }

                            // Existing files with the same names in AppDataPath are overwritten.
                            CopyDirectoryRecursively(filesystem.DirectoryInfo.New(source), AppDataPath);

                            // Packages are removed only after copying finishes; an exception
                            // during the copy skips removal and goes to the catch, with the flag
                            // still set.
                            if (hasWinRichStore)
                            {
                                foreach (var winRichPackage in pkgMan.FindPackagesForUser("").Where(p => p.Id.FamilyName == WINRICH_APP_NAME))
                                {
                                    await pkgMan.RemovePackageAsync(winRichPackage.Id.FullName);
                                }
                            }

                            if (hasWinRichSide)
                            {
                                foreach (var winRichPackage in pkgMan.FindPackagesForUser("").Where(p => p.Id.FamilyName == WINRICH_APP_NAME_SIDELOADING))
                                {
                                    await pkgMan.RemovePackageAsync(winRichPackage.Id.FullName);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so the caller always sees
                    // MigrateFromStore complete normally.
                    logger.Error(ex, "Fehler beim Migrieren der Mandanten von der Store Version");
                }
                finally
                {
                    globalSettingsProvider.SetGlobalSetting(GlobalSetting.STORE_MIGRATED, true);
                }
            }
        }

        /// <summary>
        /// Copies depth-first: a directory's files first, then each subdirectory into the same
        /// relative path under destPath, creating folders as needed and overwriting existing files.
        /// </summary>
        private void CopyDirectoryRecursively(IDirectoryInfo directoryInfo, string destPath)
        {
            if (!filesystem.Directory.Exists(destPath))
            {
                _ = filesystem.Directory.CreateDirectory(destPath);
            }

            foreach (var file in directoryInfo.GetFiles())
            {
                _ = file.CopyTo(Path.Combine(destPath, file.Name), overwrite: true);
            }

            foreach (var subDir in directoryInfo.GetDirectories())
            {
                CopyDirectoryRecursively(subDir, Path.Combine(destPath, subDir.Name));
            }
        }
    }
}
