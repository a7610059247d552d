/*
 * Supplies the pieces the Main.Tests classes build their service collections from. Storage goes to
 * a temp folder per instance that is migrated on construction, while settings and texts stay in
 * memory, and texts come back as their own keys so assertions compare keys. Message boxes record
 * their text and answer Yes, and dispatching runs inline on the caller's thread, so a view model's
 * work happens where the test can observe it. Any dependency a test path should never call is a
 * DispatchProxy that throws.
 */
using DevExpress.Mvvm;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using System.Reflection;

namespace Main.Tests;

/// <summary>
/// A temp folder with a database built by the program's migrations, opened as the program opens it.
/// </summary>
public sealed class TempDatabase : IDisposable, IDbContextFactory<RichDbContextBase>
{
    /// <summary>
    /// Passed to every context this factory creates, the migrating one included.
    /// </summary>
    private static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    public string Dir { get; } = Directory.CreateTempSubdirectory("mainview").FullName;

    public TempDatabase()
    {
        using var db = CreateDbContext();
        // Migrate runs in the constructor, so every test starts on the program's full schema.
        db.Database.Migrate();
    }

    public RichDbContextBase CreateDbContext() => new RichDbContext(Dir, Key);

    public void Dispose()
    {
        // Pooled SQLite connections keep the file open; clearing the pools first lets the folder
        // be deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, true);
    }
}

/// <summary>Settings kept in memory, with the program's defaults.</summary>
public sealed class MemorySettings : ZendeNoSettingsProvider
{
    private readonly Dictionary<RichSettingKey, string> values = [];
    public Dictionary<RichSettingKey, object> Defaults { get; } = new()
    {
        { RichSettingKey.TermineWochenVoraus, 8 },
        { RichSettingKey.TermineFilterNurEigene, false },
        { RichSettingKey.TermineFilterGremium, string.Empty },
        { RichSettingKey.TermineFilterFraktionen, string.Empty },
        { RichSettingKey.TermineFilterSonstige, string.Empty },
        { RichSettingKey.ProgramBehaviorConfirmClosing, true },
        { RichSettingKey.DataUpdateHistoryFromDate, DateTime.Today.AddMonths(-6).ToString() },
        { RichSettingKey.AttachmentsInVorlage, false },
        { RichSettingKey.DocumentInitialZoom, "fitvisible" },
        { RichSettingKey.AkteInPapers, true },
        { RichSettingKey.DocumentsPapersBeschluesseUmfang, 0 },
    };
    /// <summary>
    /// A stored string wins and is parsed; otherwise the default is cast. A key found in neither
    /// throws KeyNotFoundException, and a default of the wrong type throws InvalidCastException,
    /// for example GetInt on DocumentInitialZoom.
    /// </summary>
    public string GetValue(RichSettingKey key) => values.TryGetValue(key, out var v) ? v : (string)Defaults[key];
    public int GetInt(RichSettingKey key) => values.TryGetValue(key, out var v) ? int.Parse(v) : (int)Defaults[key];
    public bool GetBoolean(RichSettingKey key) => values.TryGetValue(key, out var v) ? bool.Parse(v) : (bool)Defaults[key];
    public void SetValue(RichSettingKey key, string value) => values[key] = value;
    /// <summary>
    /// Integers and booleans are kept as their ToString text, which GetInt and GetBoolean parse
    /// back.
    /// </summary>
    public void SetInt(RichSettingKey key, int value) => values[key] = value.ToString();
    public void SetBoolean(RichSettingKey key, bool value) => values[key] = value.ToString();
}

/// <summary>Texts by their keys.</summary>
public sealed class Strings : IStringsProvider
{
    public string GetString(string key) => key;
    /// <summary>
    /// Substitutions are ignored: the key itself comes back.
    /// </summary>
    public string GetString(string key, string placeholder, string substitution) => key;
    public string GetString(string key, Dictionary<string, string> substitutions) => key;
    public string GetRimString(string key) => key;
    public string GetRimString(string key, Dictionary<string, string> properties) => key;
    public bool GetRimBool(string key) => false;
}

/// <summary>Message boxes answered with Yes; their texts are kept.</summary>
public sealed class Boxes(List<string> shown) : IMessageBoxService
{
    public MessageResult Show(string text, string caption, MessageButton button, MessageIcon icon, MessageResult defaultResult)
    {
        // The lock serialises additions from commands that finish on the thread pool.
        lock (shown) shown.Add(text);
        // Answering Yes lets any confirmation prompt proceed.
        return MessageResult.Yes;
    }
}

public sealed class Online : IOnlineStatusService
{
    public bool ForceOfflineMode => false;
    public bool IsOnline => true;
    public void Reset() { }
    public void EnableForceOfflineMode() { }
}

public sealed class Dispatcher : IDispatcherService
{
    /// <summary>
    /// Runs the action synchronously and only then returns a completed task.
    /// </summary>
    public Task BeginInvoke(Action action) { action(); return Task.CompletedTask; }
    public void Invoke(Action action) => action();
}

/// <summary>A dependency the tested path never calls.</summary>
public class Unused : DispatchProxy
{
    /// <summary>
    /// Any call throws NotSupportedException with the method name as message, so a path that starts
    /// using such a dependency fails by name.
    /// </summary>
    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => throw new NotSupportedException(targetMethod?.Name);
}
