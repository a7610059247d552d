/*
 * Handles the sign-in phase of a tenant session against the server behind the RIM client. It
 * checks that the server can be reached, logs in, reports the two-factor state, checks whether the
 * password has expired, synchronizes server properties and sends usage statistics. Server and
 * decryption failures are turned into the application's own exception types with localized titles.
 * Login stores the returned LoginModel, which Has2FA and GetLoginModel read, so those two can only
 * be called after a Login call has returned. The class also unlocks or re-encrypts the tenant key
 * with the user's password and prepares the local database, either by applying EF Core migrations
 * or by a one-time copy of a legacy SQLite file. That copy runs one entity group after another in
 * a fixed order, because later groups look up rows, such as Koerperschaften and shared media, that
 * earlier groups have already saved.
 */
using DevExpress.Mvvm;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RimHttpClient;
using RimHttpClient.Exceptions;
using RimHttpClient.Models;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Exceptions;
using QUANOLIO_RICH.Models;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.Windows;
using Serilog;
using System.Data.Common;
using System.Diagnostics;
using Media = LibData.zendeNo.DAO.Media;
using Version = System.Version;

namespace QUANOLIO_RICH.Interactors;

/// <summary>
/// Keeps login state per instance in has2FA and loginModel, so the Login call and the later Has2FA
/// or GetLoginModel calls must go through the same instance. All collaborators are resolved once,
/// in the constructor.
/// </summary>
public class CheckLoginInteractor : ICheckLoginInteractor
{
    private readonly IRimHttpClient rimHttpClient;
    private readonly IS24HttpClient s24HttpClient;
    private readonly ILogger logger;
    private readonly IStringsProvider strings;
    private readonly IUserSettingsProvider userSettings;
    private readonly IDbContextFactory<RichDbContextBase> dbFactory;
    private readonly IEncryptionService encryptionService;
    private readonly IDataPathService dataPathService;
    private readonly ITenantProvider tenantProvider;
    private readonly ITenantRimDataService tenantRimDataService;
    private readonly ICredentialsServiceRich credentialsService;
    private readonly IMessageBoxService messageBoxService;
    private readonly IDispatcherService dispatcherService;
    private readonly IFileSystem filesystem;

    /// <summary>
    /// Set to true when the server rejects the credentials but reports a second-factor status of
    /// zero or more; read through Has2FA.
    /// </summary>
    private bool has2FA;
    /// <summary>
    /// Stays null until Login has got an answer from the server without throwing; Has2FA and
    /// GetLoginModel throw InvalidOperationException while it is null.
    /// </summary>
    private LoginModel? loginModel;

    /// <summary>
    /// Resolves every dependency at once with GetRequiredService, so construction throws
    /// InvalidOperationException if any of these services is not registered, instead of failing at
    /// first use.
    /// </summary>
    public CheckLoginInteractor(IServiceProvider services)
    {
        rimHttpClient = services.GetRequiredService<IRimHttpClient>();
        s24HttpClient = services.GetRequiredService<IS24HttpClient>();
        logger = services.GetRequiredService<ILogger>();
        strings = services.GetRequiredService<IStringsProvider>();
        userSettings = services.GetRequiredService<IUserSettingsProvider>();
        dbFactory = services.GetRequiredService<IDbContextFactory<RichDbContextBase>>();
        encryptionService = services.GetRequiredService<IEncryptionService>();
        dataPathService = services.GetRequiredService<IDataPathService>();
        tenantProvider = services.GetRequiredService<ITenantProvider>();
        tenantRimDataService = services.GetRequiredService<ITenantRimDataService>();
        credentialsService = services.GetRequiredService<ICredentialsServiceRich>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        dispatcherService = services.GetRequiredService<IDispatcherService>();
        filesystem = services.GetRequiredService<IFileSystem>();
    }

    /// <summary>
    /// Logs in and then fetches the user information. Every failure leaves this method as a
    /// LoginFailedException with the localized Error title. On success, and when a second factor is
    /// still pending, the LoginModel is kept for Has2FA and GetLoginModel.
    /// </summary>
    public async Task<GetUserInformationModel> Login(string username, string password)
    {
        try
        {
            logger.Debug("Führe login aus");
            LoginModel login = await rimHttpClient.Login(username, password);

            // A failed login whose SecondFactorStatus is 0 or more counts as a pending second
            // factor, not as an error. The flag is set and control falls through to store the
            // model and request user information. Example: Success false and SecondFactorStatus 0
            // give has2FA true and no exception.
            if (!login.Success && login.SecondFactorStatus >= 0)
            {
                has2FA = true;
            }
            else if (!login.Success)
            {
                logger.Error("Fehler beim login: " + login.GetMessage());

                // For failure code 150 the given password is tried against the locally stored
                // tenant key. IsLocked is written only if DecryptTenantKey does not throw. Any
                // exception from either step is discarded, and the login still fails below.
                if (login.FailureCode == 150)
                {
                    try
                    {
                        DecryptTenantKey(password);
                        userSettings.Write("IsLocked", true);
                    }
                    catch { }
                }
                // All other failures, and code 150 as well, end here with the server's message.
                // This exception passes unchanged through the LoginFailedException handler below.
                throw new LoginFailedException(
                    strings.GetString("Error"),
                    login.GetMessage());
            }
            // Reached both on success and in the pending-second-factor case, so loginModel is
            // non-null after any Login call that returns.
            loginModel = login;
            logger.Debug("Führe getUserInformation aus");
            return await rimHttpClient.GetUserInformation();
        }
        catch (LoginFailedException)
        {
            // Rethrown as it is, so the general Exception handler further down does not wrap an
            // already prepared LoginFailedException a second time.
            throw;
        }

        catch (RimException rimException)
        {
            // A RimException is kept as the inner cause of the new exception, while any other
            // exception below passes on only its message text.
            logger.Error(rimException, "Fehler beim login");
            throw new LoginFailedException(
                strings.GetString("Error"),
                rimException);
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim login");
            throw new LoginFailedException(
                strings.GetString("Error"),
                e.Message);
        }
    }

    /// <summary>
    /// Sends an anonymous usage record for the tenant to the statistics client and returns that
    /// client's answer. The tenant login leaves this method only as a hash.
    /// </summary>
    public async Task<CheckAppServerModel?> SendStatistics(TenantModel tenant, GetServerInformationModel serverInfo)
    {
        try
        {
            // The tenant login becomes a SHA-1 digest of its UTF-8 bytes: 20 bytes, which
            // Convert.ToHexString renders as 40 hex characters before they are lowercased. For
            // example, a digest starting with bytes 0x3A, 0xF1 gives a string starting with
            // "3af1".
            string hash = System.Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(tenant.Login)))
                .ToLower().Replace("-", string.Empty);
            // The property names of this anonymous object, including rimInterfaceverion as
            // spelled, are the only field names the payload has, so renaming one changes what
            // CheckAppServer receives. appType is always sent empty.
            var data = new
            {
                os = Environment.OSVersion.Platform.ToString(),
                osVersion = System.Runtime.InteropServices.RuntimeInformation.OSDescription.TrimStart("Microsoft Windows ".ToCharArray()),
                appType = string.Empty,
                rimVersion = serverInfo.Lizenzname,
                sha1 = hash,
                instance = tenant.Url,
                rimInterfaceverion = serverInfo.RimVersion,
                appVersion = System.Windows.Application.ResourceAssembly.GetName().Version,
            };
            // A null answer from here and the null from the catch below look the same to callers,
            // who must handle null in either case.
            return await s24HttpClient.CheckAppServer(data);
        }
        catch (Exception e)
        {
            // Every exception, network errors included, is only logged as a warning and turned
            // into null, so a failed statistics call never propagates out of this method.
            logger.Warning(e, "Fehler beim Senden der Statisik");
            return null;
        }
    }

    /// <summary>
    /// Returns the flag set by Login. Throws InvalidOperationException as long as no Login call has
    /// returned.
    /// </summary>
    public bool Has2FA()
    {
        if (loginModel == null)
        {
            throw new InvalidOperationException("Der Login muss zunächst durchgeführt werden");
        }
        else
        {
            return has2FA;
        }
    }

    /// <summary>
    /// Returns the model stored by Login, also when a second factor is still pending. Throws
    /// InvalidOperationException if no Login call has returned yet.
    /// </summary>
    public LoginModel GetLoginModel()
    {
        if (loginModel == null)
        {
            throw new InvalidOperationException("Der Login muss zunächst durchgeführt werden");
        }
        else
        {
            return loginModel;
        }
    }

    /// <summary>
    /// Requests the server information as a reachability check and turns every failure into a
    /// ConnectionFailedException with the localized Error title.
    /// </summary>
    public async Task<GetServerInformationModel> CheckServerConnection()
    {
        try
        {
            return await rimHttpClient.GetServerInformation();
        }
        catch (RimException rimException)
        {
            // A RimException that carries a ResponseModel means the server did answer, so its
            // details are kept. Without one, no response came back and a generic no-connection
            // text is used instead.
            if (rimException.ResponseModel != null)
            {
                throw new ConnectionFailedException(
                    strings.GetString("Error"),
                    rimException);
            }
            else
            {
                throw new ConnectionFailedException(
                    strings.GetString("Error"),
                    strings.GetString("AlertNoConnectionToServer2"));
            }
        }
        catch (Exception e)
        {
            // Any other exception type is reduced to its message text.
            throw new ConnectionFailedException(
                strings.GetString("Error"),
                e.Message);
        }
    }

    /// <summary>
    /// Offline check against values kept in user settings. The stored LockedUser must equal the
    /// lowercased username, so "AdminUser" matches a stored "adminuser". The stored Password must
    /// equal the given password exactly, case included. Missing settings are read as empty text.
    /// </summary>
    public bool CheckOfflinePassword(string username, string password)
    {
        return userSettings.ReadString("LockedUser", "") == username.ToLower() && userSettings.ReadString("Password", "") == password;
    }

    /// <summary>
    /// Applies all pending EF Core migrations to the database of the current context factory, which
    /// creates the database if it does not exist yet. The context is disposed right afterwards.
    /// </summary>
    public void CreateOrMigrateDatabase()
    {
        using (var db = dbFactory.CreateDbContext())
        {
            db.Database.Migrate();
        }
    }

    /// <summary>
    /// Copies a legacy rich.sqlite database of the current tenant into the new EF Core schema, then
    /// marks the copy as done and renames the legacy file.
    /// </summary>
    public void MigrateOldDatabase()
    {
        string dbPath = dataPathService.TenantDataPath(tenantProvider.CurrentTenantId);
        // Runs at most once: it is skipped when the tenant folder has no legacy rich.sqlite file
        // or when the OldDbMigrated setting is already true.
        if (!filesystem.File.Exists(Path.Combine(dbPath, "rich.sqlite")) || userSettings.ReadBool("OldDbMigrated"))
        {
            return;
        }
        try
        {
            // The legacy context is opened with the credentials service's encryption key and first
            // brought to its own latest schema, so that the copy below reads the tables and
            // columns it expects. It is then disposed and opened again for the copy.
            using (var oldDb = new LibData.classes.zendeno.RichDbContextOld(dbPath, credentialsService.EncryptionKey))
            {
                oldDb.Database.Migrate();
            }
            using (var oldDb = new LibData.classes.zendeno.RichDbContextOld(dbPath, credentialsService.EncryptionKey))
            using (var newDb = dbFactory.CreateDbContext())
            {
                // The first eight steps, up to MigrateFraktionen, log and swallow their own
                // errors. The steps from MigrateTermine on rethrow, and the first rethrow skips
                // every remaining step through the catch below. All steps share one newDb context,
                // so entities added by a step that failed before saving stay tracked and can be
                // saved by a later step's SaveChanges.
                MigrateUserSettings(oldDb, newDb);
                MigrateRimProperties(oldDb, newDb);
                MigrateRichSettings(oldDb, newDb);
                MigrateRichTasks(oldDb, newDb);
                // Must run before Gruppen, Termine, Tops and the chat step, because those resolve
                // Koerperschaften by Id with Single against the new database and throw when one is
                // missing.
                MigrateKoerperschaften(oldDb, newDb);
                MigrateGruppen(oldDb, newDb);
                MigrateGremien(oldDb, newDb);
                MigrateFraktionen(oldDb, newDb);
                // Termine and Tops share media through the MediaId lookup, and whichever step
                // meets a given medium first creates it.
                MigrateTermine(oldDb, newDb);
                MigrateTops(oldDb, newDb);
                MigrateNews(oldDb, newDb);
                MigrateAnnotations(oldDb, newDb);
                MigrateChat(oldDb, newDb);
                MigrateFavorites(oldDb, newDb);
                // Runs last because it stores legacy MediaId values as references to the media
                // that the earlier steps created with the same ids.
                MigrateVolltext(oldDb, newDb);
            }
        }
        catch (Exception e)
        {
            // A failed step is only logged. The flag below is set and the file renamed anyway, so
            // an interrupted copy is not attempted again on the next start.
            logger.Error(e, "Migrieren der DB abgebrochen");
        }
        userSettings.Write("OldDbMigrated", true);

        try
        {
            // Renaming to rich.sqlite.back also makes the existence check above fail on later
            // runs. A failed rename is only a warning, because the settings flag already prevents
            // another run.
            filesystem.File.Move(Path.Combine(dbPath, "rich.sqlite"), Path.Combine(dbPath, "rich.sqlite.back"));
        }
        catch (Exception e)
        {
            logger.Warning(e, "Alte DB konnte nicht umbenannt werden");
        }
    }

    /// <summary>
    /// Plain field copy with no database lookup, so two calls for the same legacy medium give two
    /// separate entities. Nullable text fields become empty strings, and a missing Parameter
    /// collection becomes an empty dictionary. A duplicate key in Parameter makes ToDictionary
    /// throw.
    /// </summary>
    private static Models.dao.Media OldMediaToNewMedia(Media oldMedia)
    {
        Models.dao.Media media = new()
        {
            MediaId = oldMedia.MediaId,
            Id = oldMedia.Id,
            Typ = oldMedia.Typ,
            Doktyp = oldMedia.Doktyp,
            Doktypzusatz = oldMedia.Doktypzusatz ?? string.Empty,
            Idherkunft = oldMedia.Idherkunft,
            Idkennung = oldMedia.Idkennung,
            Name = oldMedia.Name,
            Kurzname = oldMedia.Kurzname ?? string.Empty,
            Betreff = oldMedia.Betreff ?? string.Empty,
            Nummer = oldMedia.Nummer ?? string.Empty,
            PdfPasswordProtection = oldMedia.PdfPasswordProtection,
            Dateiname = oldMedia.Dateiname,
            Dateigroesse = oldMedia.Dateigroesse,
            Existiert = oldMedia.Existiert,
            AnlageBeschluss = oldMedia.AnlageBeschluss,
            Exportiert = oldMedia.Exportiert,
            Aktualisiert = oldMedia.Aktualisiert,
            ForceUpdate = oldMedia.ForceUpdate,
            Sortierung = oldMedia.Sortierung,
            Topnr = oldMedia.Topnr ?? string.Empty,
            Link = oldMedia.Link ?? string.Empty,
            Linktype = oldMedia.Linktype ?? string.Empty,
            IdBesitzer = oldMedia.IdBesitzer,
            TypHerkunft = oldMedia.TypHerkunft,
            Papierkorb = oldMedia.Papierkorb,
            Volltexterstellt = oldMedia.Volltexterstellt,
            Parameters = oldMedia.Parameter?.ToDictionary(p => p.Key, p => p.Value) ?? new Dictionary<string, string>(),
        };
        return media;
    }

    /// <summary>
    /// Find-or-create conversion keyed by MediaId: a medium already in the new database is reused;
    /// otherwise one is built, its Koerperschaften are linked, and it is saved at once. The
    /// immediate SaveChanges matters because SingleOrDefault on the DbSet queries the database, so
    /// a medium that was only added would not be found by the next call and would be created twice.
    /// </summary>
    private static Models.dao.Media OldMediaToNewMedia(RichDbContextBase newDb, Media oldMedia)
    {
        var media = newDb.Medias.SingleOrDefault(m => m.MediaId == oldMedia.MediaId);
        if (media == null)
        {
            media = OldMediaToNewMedia(oldMedia);
            // Each referenced Koerperschaft must already be saved in the new database, or Single
            // throws.
            media.Koerperschaften = oldMedia.MediaKoerperschaften.Select(k => newDb.Koerperschaften.Single(kn => kn.Id == k.KoerperschaftId)).ToList();
            newDb.Medias.Add(media);
            newDb.SaveChanges();
        }
        return media;
    }

    /// <summary>
    /// Passes each legacy attachment through the find-or-create converter, so an attachment shared
    /// by several documents becomes one entity referenced from each. The result keeps the input
    /// order.
    /// </summary>
    private static List<Models.dao.Media> OldAnlagenToNewAnlagen(RichDbContextBase newDb, List<Media> anlagenOld)
    {
        return anlagenOld.Select(anlageOld =>
        {
            return OldMediaToNewMedia(newDb, anlageOld);
        }).ToList();
    }

    /// <summary>
    /// Same find-or-create pattern as the media converter, keyed by the Genehmigungsvermerk Id. The
    /// Beschluss and its attachments are converted through the find-or-create helpers before the
    /// new record is saved.
    /// </summary>
    private static Genehmigungsvermerk OldGvToNewGv(RichDbContextBase newDb, LibData.zendeNo.DAO.Genehmigungsvermerk oldGv)
    {
        var gv = newDb.Genehmigungsvermerke.SingleOrDefault(g => g.Id == oldGv.Id);
        if (gv == null)
        {
            gv = new Genehmigungsvermerk
            {
                Id = oldGv.Id,
                Doktyp = oldGv.Doktyp,
                Idherkunft = oldGv?.Idherkunft,
                Abweichend = oldGv?.Abweichend,
                Idgremium = oldGv?.Idgremium,
                Idkennung = oldGv?.Idkennung,
            };
            if (oldGv.Beschluss != null)
            {
                var beschluss = OldMediaToNewMedia(newDb, oldGv.Beschluss);
                gv.Beschluss = beschluss;
                // Attachments come from the Beschluss's MediaMedias join rows, one Anlage per row.
                gv.Beschluss.Anlagen = OldAnlagenToNewAnlagen(newDb, oldGv.Beschluss.MediaMedias.Select(mm => mm.Anlage).ToList());
            }
            newDb.Genehmigungsvermerke.Add(gv);
            newDb.SaveChanges();
        }
        return gv;
    }

    /// <summary>
    /// Find-or-create conversion of a Vorgang keyed by its Guid, including its documents and its
    /// Beratungsfolge. The new Vorgang is saved before the method returns.
    /// </summary>
    private static Vorgang OldVorangToNewVorgang(RichDbContextBase newDb, LibData.zendeNo.DAO.Vorgang vorgangOld)
    {
        var vorgang = newDb.Vorgaenge.SingleOrDefault(v => v.Guid == vorgangOld.Guid);
        if (vorgang == null)
        {
            // Akten, Genehmigungsvermerk and Niederschrift are converted while the object is
            // built. Each of those helpers saves right away, so these records already exist in the
            // database before this Vorgang is added.
            vorgang = new Vorgang
            {
                Guid = vorgangOld.Guid,
                Idsitzung = vorgangOld.Idsitzung,
                Idtop = vorgangOld.Idtop,
                Typ = vorgangOld.Typ ?? string.Empty,
                Nummer = vorgangOld.Nummer ?? string.Empty,
                Betreff = vorgangOld.Betreff ?? string.Empty,
                Federfuehrung = vorgangOld.Federfuehrung ?? string.Empty,
                Akten = vorgangOld.Akten.Select(m => OldMediaToNewMedia(newDb, m)).ToList(),
                Genehmigungsvermerk = vorgangOld.Genehmigungsvermerk != null ? OldGvToNewGv(newDb, vorgangOld.Genehmigungsvermerk) : null,
                Niederschrift = vorgangOld.Niederschrift != null ? OldMediaToNewMedia(newDb, vorgangOld.Niederschrift) : null,
            };
            // Vorlage and Beschluss each get their attachments from their own MediaMedias rows
            // after the find-or-create conversion.
            var vorlage = vorgangOld.Vorlage;
            if (vorlage != null)
            {
                var vorlageNew = OldMediaToNewMedia(newDb, vorlage);
                vorlageNew.Anlagen = OldAnlagenToNewAnlagen(newDb, vorlage.MediaMedias.Select(mm => mm.Anlage).ToList());
                vorgang.Vorlage = vorlageNew;
            }

            var beschluss = vorgangOld.Beschluss;
            if (beschluss != null)
            {
                var beschlussNew = OldMediaToNewMedia(newDb, beschluss);
                beschlussNew.Anlagen = OldAnlagenToNewAnlagen(newDb, beschluss.MediaMedias.Select(mm => mm.Anlage).ToList());
                vorgang.Beschluss = beschlussNew;
            }

            // Every Beratung is created new with the legacy GUID and tied to this Vorgang through
            // its Guid. Only the optional Beschluss of a Beratung goes through the find-or-create
            // converter.
            foreach (var beratung in vorgangOld.Beratungsfolge)
            {
                var beratungNew = new Beratung
                {
                    Guid = beratung.GUID,
                    VorgangGuid = vorgangOld.Guid,
                    Idtermin = beratung.Idtermin,
                    Termin = beratung.Termin,
                    Idgremium = beratung.Idgremium,
                    Idstatusns = beratung.Idstatusns,
                    Idblocknummer = beratung.Idblocknummer,
                    Anzahlabstimmung = beratung.Anzahlabstimmung,
                    Abstimmung = beratung.Abstimmung ?? string.Empty,
                };
                if (beratung.Beschluss != null)
                {
                    beratungNew.Beschluss = OldMediaToNewMedia(newDb, beratung.Beschluss);
                    beratungNew.Beschluss.Anlagen = OldAnlagenToNewAnlagen(newDb, beratung.Beschluss.MediaMedias.Select(mm => mm.Anlage).ToList());
                }
                vorgang.Beratungsfolge.Add(beratungNew);
            }

            // Saved at once, so a later call with the same Guid finds it through the database
            // query above.
            newDb.Vorgaenge.Add(vorgang);
            newDb.SaveChanges();
        }
        return vorgang;
    }

    /// <summary>
    /// Copies every legacy user setting into the new database with a single SaveChanges. An error
    /// is logged and the migration continues with the next step.
    /// </summary>
    private void MigrateUserSettings(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var userSetting in oldDb.UserSettings.AsNoTracking())
            {
                newDb.UserSettings.Add(new UserSetting { Name = userSetting.Name, Value = userSetting.Value, Type = userSetting.Type });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der UserSettings");
        }
    }

    /// <summary>
    /// Fills RimProperties from the legacy RimProperties table when it has rows. Otherwise it falls
    /// back to legacy user settings whose names start with "properties.".
    /// </summary>
    private void MigrateRimProperties(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            if (oldDb.RimProperties.Any())
            {
                foreach (var prop in oldDb.RimProperties.AsNoTracking())
                {
                    newDb.RimProperties.Add(new RimProperty { Key = prop.Key, Value = prop.Value });
                }
            }
            else
            {
                // Remove(0, 11) strips the 11-character prefix "properties.", so the setting
                // "properties.serverTitle" becomes the key "serverTitle".
                if (oldDb.UserSettings.Any(u => u.Name.StartsWith("properties.")))
                {
                    var properties = oldDb.UserSettings.Where(u => u.Name.StartsWith("properties.")).ToArray();
                    newDb.RimProperties.AddRange(properties.Select(u => new RimProperty(u.Name.Remove(0, 11), u.Value)));
                    oldDb.UserSettings.RemoveRange(properties);
                }
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der RimProperties");
        }
    }

    /// <summary>
    /// Copies the legacy RichPreferences rows one to one into RichSetting. Errors are logged and
    /// swallowed like in the other settings steps.
    /// </summary>
    private void MigrateRichSettings(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var richPref in oldDb.RichPreferences.AsNoTracking())
            {
                newDb.RichSetting.Add(new RichSetting { Bezeichnung = richPref.Bezeichnung, Einstellung = richPref.Einstellung });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der RichSettings");
        }
    }

    /// <summary>
    /// Turns the unfinished legacy background tasks into RichTask rows. Each numeric legacy Action
    /// is mapped to a TaskType, and its '#'-separated key=value parameter text becomes a typed
    /// dictionary.
    /// </summary>
    private void MigrateRichTasks(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            // Only tasks whose Done is null are carried over.
            foreach (var task in oldDb.RichTasks.Where(t => t.Done == null).AsNoTracking())
            {
                Dictionary<string, object> parameters = new();
                TaskType type;
                // Actions not listed here reach default and are skipped by continue, just like
                // download tasks whose medium cannot be resolved.
                switch (task.Action)
                {
                    case 5:
                    case 6:
                        type = TaskType.CheckMediasTask;
                        break;
                    case 11:
                    case 12:
                    case 15:
                        type = TaskType.DownloadMediaTask;
                        // Example: Parameters "id=42#typ=vorlage" splits into ["id","42"] and
                        // ["typ","vorlage"], which gives id 42 as an int and typ "vorlage". Other
                        // keys are ignored. A repeated key makes Add throw, and the outer catch
                        // then ends the whole tasks step.
                        foreach (var itemList in task.Parameters.Split('#').Select(p => p.Split('=')))
                        {
                            switch (itemList[0])
                            {
                                case "id":
                                    parameters.Add("id", int.Parse(itemList[1]));
                                    break;

                                case "typ":
                                    parameters.Add("typ", itemList[1]);
                                    break;
                            }
                        }
                        try
                        {
                            // The Doktyp is looked up in the legacy Medias by Id and Typ. A
                            // missing id or typ key, no matching medium, or more than one match
                            // all throw here. The task is then skipped with a warning instead of
                            // failing the step.
                            parameters.Add("doktyp", oldDb.Medias.Single(m => m.Id == (int)parameters["id"] && m.Typ == (string)parameters["typ"]).Doktyp);
                        }
                        catch (Exception e)
                        {
                            logger.Warning(e, "DownloadMediaTask kann nicht mirgiert werden");
                            continue;
                        }
                        break;
                    case 17:
                        type = TaskType.DownloadVorgangTask;
                        // Unlike the other cases this builds a dictionary directly, so every
                        // segment must contain '=' and every key must be unique, or the exception
                        // ends the tasks step through the outer catch. Example: "id=7#isidtop=1"
                        // gives idTops [7], while "id=7" alone gives idSitzungs [7].
                        var parametersDict = task.Parameters.Split('#').ToDictionary(p => p.Split('=')[0], p => p.Split('=')[1]);
                        if (parametersDict.TryGetValue("isidtop", out string? isIdTop) && isIdTop == "1")
                        {
                            parameters.Add("idTops", new List<int>() { int.Parse(parametersDict["id"]) });
                        }
                        else
                        {
                            parameters.Add("idSitzungs", new List<int>() { int.Parse(parametersDict["id"]) });
                        }
                        break;
                    case 21:
                        type = TaskType.GetToTask;
                        foreach (var itemList in task.Parameters.Split('#').Select(p => p.Split('=')))
                        {
                            if (itemList[0] == "id")
                            {
                                // The legacy id key is stored as idTermin for this task type.
                                // DownloadToListTask below does the same.
                                parameters.Add("idTermin", int.Parse(itemList[1]));
                            }
                        }
                        break;
                    case 32:
                        type = TaskType.SynchronizeAnnotationsTask;
                        break;
                    case 33:
                        type = TaskType.CommitAnnotationTask;
                        foreach (var itemList in task.Parameters.Split('#').Select(p => p.Split('=')))
                        {
                            if (itemList[0] == "idrich")
                            {
                                // idrich is copied as text, not parsed, unlike the numeric ids of
                                // the other cases. DeleteAnnotationTask below does the same.
                                parameters.Add("idrich", itemList[1]);
                            }
                        }
                        break;
                    case 34:
                        type = TaskType.DeleteAnnotationTask;
                        foreach (var itemList in task.Parameters.Split('#').Select(p => p.Split('=')))
                        {
                            if (itemList[0] == "idrich")
                            {
                                parameters.Add("idrich", itemList[1]);
                            }
                        }
                        break;
                    case 40:
                        type = TaskType.DownloadAktenTask;
                        break;
                    case 41:
                        type = TaskType.DownloadGruppenTask;
                        break;
                    case 45:
                        type = TaskType.DownloadToListTask;
                        foreach (var itemList in task.Parameters.Split('#').Select(p => p.Split('=')))
                        {
                            if (itemList[0] == "id")
                            {
                                parameters.Add("idTermin", int.Parse(itemList[1]));
                            }
                        }
                        break;
                    case 46:
                        type = TaskType.DownloadNewsTask;
                        break;
                    case 50:
                        type = TaskType.DownloadSystemgroupsTask;
                        break;
                    case 51:
                        type = TaskType.PostChannelTask;
                        foreach (var itemList in task.Parameters.Split('#').Select(p => p.Split('=')))
                        {
                            if (itemList[0] == "id")
                            {
                                // PostChannel, PostMessage, PatchMessage and DeleteMessage tasks
                                // each keep only the id key as an int. int.Parse throws on
                                // non-numeric text, which ends the tasks step.
                                parameters.Add("id", int.Parse(itemList[1]));
                            }
                        }
                        break;
                    case 52:
                        type = TaskType.PostMessageTask;
                        foreach (var itemList in task.Parameters.Split('#').Select(p => p.Split('=')))
                        {
                            if (itemList[0] == "id")
                            {
                                parameters.Add("id", int.Parse(itemList[1]));
                            }
                        }
                        break;
                    case 53:
                        type = TaskType.PatchMessageTask;
                        foreach (var itemList in task.Parameters.Split('#').Select(p => p.Split('=')))
                        {
                            if (itemList[0] == "id")
                            {
                                parameters.Add("id", int.Parse(itemList[1]));
                            }
                        }
                        break;
                    case 54:
                        type = TaskType.DeleteMessageTask;
                        foreach (var itemList in task.Parameters.Split('#').Select(p => p.Split('=')))
                        {
                            if (itemList[0] == "id")
                            {
                                parameters.Add("id", int.Parse(itemList[1]));
                            }
                        }
                        break;
                    default:
                        continue;
                }
                // Keeps the legacy Id and attempt count. A null LastAttempt becomes the default
                // value of its type.
                newDb.RichTasks.Add(new RichTask
                {
                    Id = task.Id,
                    Attempts = task.Attempts,
                    LastAttempt = task.LastAttempt.GetValueOrDefault(),
                    Type = type,
                    Parameters = parameters,
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der RichTasks");
        }
    }

    /// <summary>
    /// Koerperschaften keep their legacy Id, so later steps can resolve them by Id. Each legacy
    /// right row becomes one dictionary entry, 1 when granted and 0 otherwise: Name "edit" with
    /// HasRight true gives ["edit"] = 1. Two rights with the same Name make ToDictionary throw.
    /// </summary>
    private void MigrateKoerperschaften(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var koerperschaft in oldDb.Koerperschaften.AsNoTracking().Include(k => k.Rights))
            {
                newDb.Koerperschaften.Add(new Koerperschaft
                {
                    Id = koerperschaft.Id,
                    IdTypKoerperschaft = koerperschaft.IdTypKoerperschaft,
                    GesamteBezeichnung = koerperschaft.GesamteBezeichnung,
                    Vorname = koerperschaft.Vorname ?? string.Empty,
                    Nachname = koerperschaft.Nachname ?? string.Empty,
                    IdFraktion = koerperschaft.IdFraktion,
                    Active = koerperschaft.Active,
                    Rights = koerperschaft.Rights.ToDictionary(r => r.Name, r => r.HasRight ? 1 : 0)
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der Koeperschaften");
        }
    }

    /// <summary>
    /// Group members are resolved by Id among the Koerperschaften that were already saved, so a
    /// member Id with no migrated Koerperschaft makes Single throw.
    /// </summary>
    private void MigrateGruppen(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var gruppe in oldDb.Gruppen.AsNoTracking().Include(g => g.GruppeKoerperschaften))
            {
                newDb.Gruppen.Add(new Gruppe
                {
                    Id = gruppe.Id,
                    IdBesitzer = gruppe.IdBesitzer,
                    Name = gruppe.Name,
                    IdFraktion = gruppe.IdFraktion,
                    IsAdmin = gruppe.IsAdmin,
                    Erstellt = gruppe.Erstellt,
                    Geaendert = gruppe.Geaendert,
                    Koerperschaften = gruppe.GruppeKoerperschaften.Select(gk => newDb.Koerperschaften.Single(k => k.Id == gk.KoerperschaftId)).ToList(),
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der Gruppen");
        }
    }

    /// <summary>
    /// Copies the Gremien with their legacy Ids; the step has no lookups.
    /// </summary>
    private void MigrateGremien(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var gremium in oldDb.Gremien.AsNoTracking())
            {
                newDb.Gremien.Add(new Gremium
                {
                    Id = gremium.Id,
                    Bezeichnung = gremium.Bezeichnung,
                    Gruppierung = gremium.Gruppierung,
                    Sortierung = gremium.Sortierung,
                    Eigenes = gremium.Eigenes,
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der Gremien");
        }
    }

    /// <summary>
    /// Copies the Fraktionen with their legacy Ids; the step has no lookups.
    /// </summary>
    private void MigrateFraktionen(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var fraktion in oldDb.Fraktionen.AsNoTracking())
            {
                newDb.Fraktionen.Add(new Fraktion
                {
                    Id = fraktion.Id,
                    Bezeichnung = fraktion.Bezeichnung,
                    Gruppierung = fraktion.Gruppierung,
                    Sortierung = fraktion.Sortierung,
                    Eigene = fraktion.Eigene,
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der Gremien");
        }
    }

    /// <summary>
    /// Copies every Termin with its documents, and afterwards attaches its Vorlagen. Errors are
    /// logged and rethrown.
    /// </summary>
    private void MigrateTermine(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            // The Includes load what the conversion reads: the media lists, the
            // Genehmigungsvermerke down to their Beschluss attachments, and the Vorlagen join rows
            // down to each Vorlage's attachments. Akten also bring their MediaKoerperschaften,
            // which the find-or-create converter uses to link Koerperschaften.
            foreach (var termin in oldDb.Termine.AsNoTracking()
                .Include(t => t.Einladungen)
                .Include(t => t.Niederschriften)
                .Include(t => t.Anlagen)
                .Include(t => t.Akten)!.ThenInclude(m => m.MediaKoerperschaften)
                .Include(t => t.Genehmigungsvermerke)!.ThenInclude(g => g.Beschluss)!.ThenInclude(m => m.MediaMedias)!.ThenInclude(mm => mm.Anlage)
                .Include(t => t.Vorlagen)!.ThenInclude(tm => tm.Media)!.ThenInclude(m => m!.MediaMedias)!.ThenInclude(mm => mm.Anlage))
            {
                // Einladungen, Niederschriften and Anlagen use the plain converter and become new
                // entities for each Termin. Akten and Genehmigungsvermerke use the find-or-create
                // helpers.
                var terminNew = new Termin
                {
                    Id = termin.Id,
                    Idtermintyp = termin.Idtermintyp,
                    Idgremium = termin.Idgremium,
                    Idfraktion = termin.Idfraktion,
                    Gremium = termin.Gremium ?? string.Empty,
                    Beginn = termin.Beginn,
                    Ende = termin.Ende,
                    Ort = termin.Ort,
                    Bemerkung = termin.Bemerkung ?? string.Empty,
                    Uebersicht = termin.Uebersicht ?? string.Empty,
                    GesamteUebersicht = termin.GesamteUebersicht ?? string.Empty,
                    Idstatusel = termin.Idstatusel,
                    Idstatusns = termin.Idstatusns,
                    Aktualisiert = termin.Aktualisiert,
                    VideoconferenceCode = termin.VideoconferenceCode ?? string.Empty,
                    VideoconferenceId = termin.VideoconferenceId ?? string.Empty,
                    VideoconferenceLink = termin.VideoconferenceLink ?? string.Empty,
                    VideoconferenceLinkDescription = termin.VideoconferenceLinkDescription ?? string.Empty,
                    VideoconferenceNotice = termin.VideoconferenceNotice ?? string.Empty,
                    VideoconferenceSystem = termin.VideoconferenceSystem ?? string.Empty,
                    VideoconferenceTiptext = termin.VideoconferenceTiptext ?? string.Empty,
                    Einladungen = termin.Einladungen.Select(m => OldMediaToNewMedia(m)).ToList(),
                    Niederschriften = termin.Niederschriften.Select(m => OldMediaToNewMedia(m)).ToList(),
                    Genehmigungsvermerke = termin.Genehmigungsvermerke.Select(g => OldGvToNewGv(newDb, g)).ToList(),
                    Anlagen = termin.Anlagen.Select(m => OldMediaToNewMedia(m)).ToList(),
                    Akten = termin.Akten.Select(m => OldMediaToNewMedia(newDb, m)).ToList(),
                };
                // The Termin is saved before its Vorlagen are attached.
                newDb.Termine.Add(terminNew);
                newDb.SaveChanges();
                // Reads the saved Termin back with its Genehmigungsvermerke and Vorlagen loaded,
                // and the Vorlagen below are added to that instance.
                terminNew = newDb.Termine
                    .Include(t => t.Genehmigungsvermerke)!.ThenInclude(g => g.Beschluss)!.ThenInclude(g => g.Anlagen)
                    .Include(t => t.Vorlagen)!.ThenInclude(m => m.Anlagen)
                    .Single(t => t.Id == terminNew.Id);
                // Each Vorlage and its attachments go through the find-or-create converter, so a
                // Vorlage that a Top or a Vorgang also uses stays a single entity.
                foreach (Media vorlage in termin.Vorlagen.Select(tm => tm.Media))
                {
                    var vorlageNew = OldMediaToNewMedia(newDb, vorlage);
                    vorlageNew.Anlagen = OldAnlagenToNewAnlagen(newDb, vorlage.MediaMedias.Select(mm => mm.Anlage).ToList());
                    terminNew.Vorlagen.Add(vorlageNew);
                }
                newDb.SaveChanges();
            }
        }
        catch (Exception e)
        {
            // Unlike the earlier steps this rethrows, which skips MigrateOldDatabase's remaining
            // steps.
            logger.Error(e, "Fehler beim Migrieren der Termine");
            throw;
        }
    }

    /// <summary>
    /// Copies every Top with its documents, its Vorgang and that Vorgang's extra Vorlagen, saving
    /// once for each Top. Errors are logged and rethrown.
    /// </summary>
    private void MigrateTops(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var top in oldDb.Tops.AsNoTracking()
                .Include(t => t.Akten)!.ThenInclude(m => m.MediaKoerperschaften)
                .Include(t => t.Vorlage)!.ThenInclude(m => m!.MediaMedias)!.ThenInclude(mm => mm.Anlage)
                .Include(t => t.Beschluss)!.ThenInclude(m => m!.MediaMedias)!.ThenInclude(mm => mm.Anlage)
                .Include(t => t.Anlage)
                .Include(t => t.Vorgang)!.ThenInclude(v => v!.Akten)!.ThenInclude(m => m.MediaKoerperschaften)
                .Include(t => t.Vorgang)!.ThenInclude(v => v!.Beratungsfolge)
                .Include(t => t.Vorgang)!.ThenInclude(v => v!.Genehmigungsvermerk)
                .Include(t => t.Vorgang)!.ThenInclude(v => v!.Niederschrift)
                .Include(t => t.Vorgang)!.ThenInclude(v => v!.Vorlage)!.ThenInclude(m => m!.MediaMedias)!.ThenInclude(mm => mm.Anlage)
                .Include(t => t.Vorgang)!.ThenInclude(v => v!.Beschluss)!.ThenInclude(m => m!.MediaMedias)!.ThenInclude(mm => mm.Anlage)
                .Include(t => t.Vorgang)!.ThenInclude(v => v!.Vorlagen)
                .Include(t => t.Relations))
            {
                // Akten use the find-or-create converter, while the single Anlage uses the plain
                // converter and becomes a new entity. Relations are copied as new rows with their
                // legacy Ids.
                var topNew = new Top
                {
                    TopId = top.TopId,
                    Idtop = top.Idtop,
                    Idsitzung = top.Idsitzung,
                    Iditsitzung = top.Iditsitzung,
                    Sortierung = top.Sortierung,
                    Topnrtext = top.Topnrtext ?? string.Empty,
                    Nummer = top.Nummer ?? string.Empty,
                    Bezeichnung = top.Bezeichnung ?? string.Empty,
                    Ebene1 = top.Ebene1,
                    Idblocknummer = top.Idblocknummer,
                    Idtermin = top.Idtermin,
                    Akten = top.Akten.Select(m => OldMediaToNewMedia(newDb, m)).ToList(),
                    Anlage = top.Anlage != null ? OldMediaToNewMedia(top.Anlage) : null,
                    Relations = top.Relations.Select(r => new Models.dao.Relation { Id = r.Id, IdHerkunft = r.IdHerkunft, TypHerkunft = r.TypHerkunft }).ToList(),
                };
                newDb.Tops.Add(topNew);
                newDb.SaveChanges();
                // Reads the saved Top back with its Vorlage, Beschluss and Vorgang collections
                // loaded, so the assignments and Add calls below work on loaded navigations.
                topNew = newDb.Tops
                    .Include(t => t.Vorlage)!.ThenInclude(m => m!.Anlagen)
                    .Include(t => t.Beschluss)!.ThenInclude(m => m!.Anlagen)
                    .Include(t => t.Vorgang)!.ThenInclude(m => m!.Akten)
                    .Include(t => t.Vorgang)!.ThenInclude(m => m!.Niederschrift)
                    .Include(t => t.Vorgang)!.ThenInclude(m => m!.Genehmigungsvermerk)
                    .Include(t => t.Vorgang)!.ThenInclude(m => m!.Beratungsfolge)
                    .Include(t => t.Vorgang)!.ThenInclude(m => m!.ErgaenzendeVorlagen)
                    .Include(t => t.Vorgang)!.ThenInclude(m => m!.KorrespondierendeVorlagen)
                    .Include(t => t.Vorgang)!.ThenInclude(m => m!.Vorlage)!.ThenInclude(m => m!.Anlagen)
                    .Include(t => t.Vorgang)!.ThenInclude(m => m!.Beschluss)!.ThenInclude(m => m!.Anlagen)
                    .Single(t => t.TopId == topNew.TopId);
                var vorlage = top.Vorlage;
                if (vorlage != null)
                {
                    var vorlageNew = OldMediaToNewMedia(newDb, vorlage);
                    vorlageNew.Anlagen = OldAnlagenToNewAnlagen(newDb, vorlage.MediaMedias.Select(mm => mm.Anlage).ToList());
                    topNew.Vorlage = vorlageNew;
                }
                var beschluss = top.Beschluss;
                if (beschluss != null)
                {
                    var beschlussNew = OldMediaToNewMedia(newDb, beschluss);
                    beschlussNew.Anlagen = OldAnlagenToNewAnlagen(newDb, beschluss.MediaMedias.Select(mm => mm.Anlage).ToList());
                    topNew.Beschluss = beschlussNew;
                }
                var vorgang = top.Vorgang;
                if (vorgang != null)
                {
                    // The Vorgang is found or created by Guid, so several Tops of the same Vorgang
                    // share one entity.
                    topNew.Vorgang = OldVorangToNewVorgang(newDb, vorgang);
                    // The Vorgang's Vorlagen references carry only a MediaId and a Type, so each
                    // medium is read again from the legacy database together with its attachment
                    // rows before it is converted.
                    foreach (var vorgangMedia in vorgang.Vorlagen)
                    {
                        Media media = oldDb.Medias.Include(m => m.MediaMedias).ThenInclude(mm => mm.Anlage).Single(m => m.MediaId == vorgangMedia.MediaId);
                        var mediaNew = OldMediaToNewMedia(newDb, media);
                        mediaNew.Anlagen = OldAnlagenToNewAnlagen(newDb, media.MediaMedias.Select(mm => mm.Anlage).ToList());
                        // Type 0 puts the medium into ErgaenzendeVorlagen; any other value puts it
                        // into KorrespondierendeVorlagen.
                        if (vorgangMedia.Type == 0)
                        {
                            topNew.Vorgang.ErgaenzendeVorlagen.Add(mediaNew);
                        }
                        else
                        {
                            topNew.Vorgang.KorrespondierendeVorlagen.Add(mediaNew);
                        }
                    }
                }
                newDb.SaveChanges();
            }
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der Tops");
            throw;
        }
    }

    /// <summary>
    /// Copies every news category with all its items in one SaveChanges. Errors are logged and
    /// rethrown.
    /// </summary>
    private void MigrateNews(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            // An item's image and attachments go through the plain converter, so they become new
            // entities even when the same medium already exists in the new database.
            foreach (var newKategorie in oldDb.NewsKategorien.AsNoTracking()
                .Include(k => k.News)!.ThenInclude(n => n.Bild)
                .Include(k => k.News)!.ThenInclude(n => n.Anlagen))
            {
                newDb.NewsKategorien.Add(new NewsKategorie()
                {
                    Id = newKategorie.Id,
                    Bezeichnung = newKategorie.Bezeichnung,
                    Typ = newKategorie.Typ,
                    IdStatus = newKategorie.IdStatus,
                    News = newKategorie.News.Select(n => new NewsItem
                    {
                        Id = n.Id,
                        IdStatus = n.IdStatus,
                        Betreff = n.Betreff,
                        Inhalt = n.Inhalt,
                        GueltigVon = n.GueltigVon,
                        GueltigBis = n.GueltigBis,
                        Erstelltam = n.Erstelltam,
                        Geaendertam = n.Geaendertam,
                        Author = n.Author,
                        Sortierung = n.Sortierung,
                        Bild = n.Bild != null ? OldMediaToNewMedia(n.Bild) : null,
                        Anlagen = n.Anlagen.Select(m => OldMediaToNewMedia(m)).ToList()
                    }).ToList()
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der News");
            throw;
        }
    }

    /// <summary>
    /// Copies the annotations with their legacy Idrich. Each Parameter list becomes a dictionary,
    /// where a duplicate key throws and, because of the rethrow, ends the migration steps.
    /// </summary>
    private void MigrateAnnotations(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var annotation in oldDb.Annotations.AsNoTracking())
            {
                newDb.Annotations.Add(new Annotation
                {
                    Idrich = annotation.Idrich,
                    Anzeigen = annotation.Anzeigen,
                    Erstelltam = annotation.Erstelltam,
                    Erstelltvonid = annotation.Erstelltvonid,
                    Geaendertam = annotation.Geaendertam,
                    Geaendertvonid = annotation.Geaendertvonid,
                    Idfraktion = annotation.Idfraktion,
                    Idherkunft = annotation.Idherkunft,
                    Typherkunft = annotation.Typherkunft,
                    Notiz = annotation.Notiz,
                    Parameters = annotation.Parameter.ToDictionary(p => p.Key, p => p.Value),
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der Annotationen");
            throw;
        }
    }

    /// <summary>
    /// Copies Systemgroups, then Channels, then Messages, with a save after each group, because
    /// each later group relies on rows saved by the earlier one.
    /// </summary>
    private void MigrateChat(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var systemgroup in oldDb.Systemgroups.AsNoTracking().Include(s => s.SystemgroupKoerperschaften))
            {
                newDb.Systemgroups.Add(new Systemgroup
                {
                    Id = systemgroup.Id,
                    Erstellt = systemgroup.Erstellt,
                    Geaendert = systemgroup.Geaendert,
                    IdHerkunft = systemgroup.IdHerkunft,
                    TypHerkunft = systemgroup.TypHerkunft,
                    Name = systemgroup.Name,
                    Sortierung = systemgroup.Sortierung,
                    Koerperschaften = systemgroup.SystemgroupKoerperschaften.Select(sk => newDb.Koerperschaften.Single(k => k.Id == sk.KoerperschaftId)).ToList(),
                });
            }
            // Saved before the channels, because each channel looks its Systemgroup up in the
            // database with Single.
            newDb.SaveChanges();
            foreach (var channelOld in oldDb.Channels.AsNoTracking().Include(c => c.ChannelKoerperschaften).Include(c => c.Systemgroup))
            {
                // A channel without IdSystemgroup gets no Systemgroup. If it has one, that group
                // must exist or Single throws. Member Koerperschaften are resolved by Id in the
                // same way.
                newDb.Channels.Add(new Channel
                {
                    Id = channelOld.Id,
                    Erstellt = channelOld.Erstellt,
                    Geaendert = channelOld.Geaendert,
                    IdBesitzer = channelOld.IdBesitzer,
                    IdHerkunft = channelOld.IdHerkunft,
                    TypHerkunft = channelOld.TypHerkunft,
                    Name = channelOld.Name,
                    Systemgroup = channelOld.IdSystemgroup.HasValue ? newDb.Systemgroups.Single(s => s.Id == channelOld.IdSystemgroup) : null,
                    Koerperschaften = channelOld.ChannelKoerperschaften.Select(ck => newDb.Koerperschaften.Single(k => k.Id == ck.KoerperschaftId)).ToList(),
                });
            }
            // Messages carry only the ids of channel, author and parent, so they are copied after
            // the channels without any lookup.
            newDb.SaveChanges();
            foreach (var message in oldDb.Messages.AsNoTracking())
            {
                newDb.Messages.Add(new Message
                {
                    Id = message.Id,
                    Erstellt = message.Erstellt,
                    Geaendert = message.Geaendert,
                    Geloescht = message.Geloescht,
                    IdChannel = message.IdChannel,
                    IdKoerperschaft = message.IdKoerperschaft,
                    IdParent = message.IdParent,
                    System = message.System,
                    Text = message.Text,
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren des Chats");
            throw;
        }
    }

    /// <summary>
    /// Copies favorite collections and favorite items with their legacy Ids, so IdCollection still
    /// points to the matching collection. Both are stored in one SaveChanges.
    /// </summary>
    private void MigrateFavorites(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            foreach (var collection in oldDb.Collections)
            {
                newDb.FavoritesCollections.Add(new()
                {
                    Id = collection.Id,
                    ErstelltAm = collection.ErstelltAm,
                    GeaendertAm = collection.GeaendertAm,
                    GeloeschtAm = collection.GeloeschtAm,
                    IdOwner = collection.IdOwner,
                    Name = collection.Name,
                    Sort = collection.Sort,
                });
            }

            foreach (var item in oldDb.Favorites)
            {
                newDb.FavoritesItems.Add(new()
                {
                    Id = item.Id,
                    IdCollection = item.IdCollection,
                    TypHerkunft = item.TypHerkunft,
                    IdHerkunft = item.IdHerkunft,
                    ErstelltAm = item.ErstelltAm,
                    GeaendertAm = item.GeaendertAm,
                    GeloeschtAm = item.GeloeschtAm,
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der Favoriten");
            throw;
        }
    }

    /// <summary>
    /// Moves the full-text index entries and keys them to media by MediaId instead of by the legacy
    /// Id and Typ pair.
    /// </summary>
    private void MigrateVolltext(LibData.classes.zendeno.RichDbContextOld oldDb, RichDbContextBase newDb)
    {
        try
        {
            // The inner join on the pair (Id, Typ) finds the medium for each legacy index row.
            // Index rows without such a medium are dropped, and a row matching several media
            // yields one new entry per match.
            foreach (var vmedia in (from volltextindex in oldDb.Volltextindizes
                                    join media in oldDb.Medias
                                    on new { volltextindex.Id, volltextindex.Typ } equals new { media.Id, media.Typ }
                                    select new { Volltext = volltextindex, Media = media })
                                   .AsNoTracking())
            {
                // The new entry uses the legacy MediaId, which the media steps kept, so it refers
                // to the migrated medium.
                newDb.Add(new Models.dao.Volltextindex
                {
                    MediaId = vmedia.Media.MediaId,
                    Volltext = vmedia.Volltext.Volltext,
                });
            }
            newDb.SaveChanges();
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim Migrieren der Volltexte");
            throw;
        }
    }

    /// <summary>
    /// Reads the tenant key from the current tenant's data folder with the given password. Only a
    /// CryptographicException is turned into DecryptionFailedException with the localized
    /// wrong-password text; other exceptions pass through unchanged.
    /// </summary>
    public void DecryptTenantKey(string password)
    {
        try
        {
            encryptionService.ReadTenantKey(dataPathService.TenantDataPath(tenantProvider.CurrentTenantId), password);
        }
        catch (System.Security.Cryptography.CryptographicException e)
        {
            logger.Error(e, "Fehler beim Entschlüsseln des Mandantenschlüssels");
            throw new DecryptionFailedException(
                strings.GetString("Error"),
                strings.GetString("PasswordIncorrectLong"));
        }
    }

    /// <summary>
    /// Re-encrypts the tenant key in the current tenant's data folder from the old password to the
    /// new one. A CryptographicException, as when the old password does not fit, becomes
    /// DecryptionFailedException; other exceptions pass through.
    /// </summary>
    public void ReencryptTenantKey(string oldPassword, string newPassword)
    {
        try
        {
            encryptionService.ReEncryptTenantKey(dataPathService.TenantDataPath(tenantProvider.CurrentTenantId), oldPassword, newPassword);
        }
        catch (System.Security.Cryptography.CryptographicException e)
        {
            logger.Error(e, "Fehler beim Entschlüsseln des Mandantenschlüssels mit dem altem Passwort");
            throw new DecryptionFailedException(
                strings.GetString("Error"),
                strings.GetString("PasswordIncorrectLong"));
        }
    }

    /// <summary>
    /// Fetches the server properties, shows the data privacy text when the tenant data service says
    /// it is due, and then stores the properties for the current tenant. Returns the properties, or
    /// null after any failure.
    /// </summary>
    public async Task<Dictionary<string, string>?> SynchronizeRimData(GetServerInformationModel serverInformation)
    {
        try
        {
            var properties = await rimHttpClient.GetProperties();
            if (await tenantRimDataService.DataprivacyNeedsDisplayed(serverInformation, properties, tenantProvider.CurrentTenantId))
            {
                var dataPrivacy = tenantRimDataService.GetDataprivacy(tenantProvider.CurrentTenantId);
                if (dataPrivacy != null)
                {
                    // The window is created and shown modally through the dispatcher service
                    // rather than directly from the caller's thread.
                    dispatcherService.Invoke(() =>
                    {
                        // Both keys must exist in the data privacy dictionary. A missing key
                        // throws, and the method then returns null through the catch below.
                        new HtmlContentWindow(dataPrivacy["datenschutz.title"], dataPrivacy["datenschutz.text"]).ShowDialog();
                    });
                }
            }
            // Synchronization runs whether or not the dialog was shown.
            tenantRimDataService.SynchronizeRimData(properties, tenantProvider.CurrentTenantId);
            // Returns the properties just fetched; any exception, including one from the dialog or
            // from synchronization, yields null instead.
            return properties;
        }
        catch (Exception e)
        {
            logger.Error(e, "Fehler beim synchronisieren der Rim Daten");
            return null;
        }
    }

    /// <summary>
    /// Returns false and offers the password-change page when the server marks the password as
    /// invalid. Otherwise it records or clears the stored expiry date and returns true.
    /// </summary>
    public bool CheckPasswordValidity(GetUserInformationModel userInformation)
    {
        if (!userInformation.Passwordvalid)
        {
            dispatcherService.Invoke(() =>
            {
                // The message text is built from the KennwortAbgelaufenOnline resource, with a
                // mapping that replaces the %@ token by the fixed text given here.
                if (messageBoxService.ShowMessage($"{strings.GetString("KennwortAbgelaufenOnline", new Dictionary<string, string> { { "%@", "Gremieninfosystem" } })}",
                    strings.GetString("KennwortAbgelaufenTitle"),
                    MessageButton.OKCancel) == MessageResult.OK)
                {
                    // Opens RimUrl + "/kennwort/" through the system shell, so a RimUrl ending in
                    // "/rim" gives an address ending in "/rim/kennwort/".
                    Process.Start(new ProcessStartInfo(credentialsService.RimUrl + "/kennwort/") { UseShellExecute = true });
                }
            });
            // False is returned whatever the user picks in the message box.
            return false;
        }
        else
        {
            // A known expiry date is stored under password.validTill. When the server sends none,
            // the setting is deleted so no earlier date stays stored.
            if (userInformation.Passwordvalidtill is { } validTill)
            {
                userSettings.Write("password.validTill", validTill);
            }
            else
            {
                userSettings.Delete("password.validTill");
            }
            return true;
        }
    }
}
