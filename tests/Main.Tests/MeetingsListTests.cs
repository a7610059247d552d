/*
 * Runs the meeting list filters of TermineProvider against nine seeded meetings whose start days
 * are counted from today, with settings held in memory so each test can change one key. Meetings
 * of type 1 belong to committee 1 (own) or 2, type 2 to faction 1 (own) or 2, types 8 and 9 have
 * neither, and meeting 9 lies ten days in the past. Ids returns the filtered list in the
 * provider's order, and the expected arrays show it sorted by start, latest first.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using RimHttpClient;
using System.Reflection;
using Xunit;

namespace Main.Tests;

public sealed class MeetingsListTests : IDisposable
{
    private readonly TempDatabase database = new();
    private readonly MemorySettings settings = new();
    private readonly ITermineProvider termine;

    public MeetingsListTests()
    {
        var today = DateTime.Today;
        using (var db = database.CreateDbContext())
        {
            db.Gremien.AddRange(new Gremium { Id = 1, Bezeichnung = "Rat", Eigenes = true }, new Gremium { Id = 2, Bezeichnung = "Bauausschuss" });
            db.Fraktionen.AddRange(new Fraktion { Id = 1, Bezeichnung = "Eigene", Eigene = true }, new Fraktion { Id = 2, Bezeichnung = "Andere" });
            db.Termine.AddRange(
                new Termin { Id = 1, Idtermintyp = 1, Idgremium = 1, Beginn = today.AddDays(1) },
                new Termin { Id = 2, Idtermintyp = 1, Idgremium = 2, Beginn = today.AddDays(2) },
                new Termin { Id = 3, Idtermintyp = 2, Idfraktion = 1, Beginn = today.AddDays(3) },
                new Termin { Id = 4, Idtermintyp = 2, Idfraktion = 2, Beginn = today.AddDays(4) },
                new Termin { Id = 5, Idtermintyp = 8, Beginn = today.AddDays(5) },
                new Termin { Id = 6, Idtermintyp = 9, Beginn = today.AddDays(6) },
                new Termin { Id = 7, Idtermintyp = 1, Idgremium = 1, Beginn = today.AddDays(30) },
                new Termin { Id = 8, Idtermintyp = 1, Idgremium = 2, Beginn = today.AddDays(100) },
                new Termin { Id = 9, Idtermintyp = 3, Beginn = today.AddDays(-10) });
            db.SaveChanges();
        }

        var services = new ServiceCollection()
            .AddSingleton<IDbContextFactory<RichDbContextBase>>(database)
            .AddSingleton<ZendeNoSettingsProvider>(settings)
            .AddSingleton(DispatchProxy.Create<IStringsProvider, Unused>())
            .AddSingleton(DispatchProxy.Create<IVorgangProvider, Unused>())
            .AddSingleton(DispatchProxy.Create<IRimHttpClient, Unused>())
            .AddTransient<IGremienProvider, GremienProvider>()
            .AddTransient<IFraktionProvider, FraktionProvider>()
            .BuildServiceProvider();
        termine = new TermineProvider(services);
    }

    public void Dispose() => database.Dispose();

    /// <summary>
    /// A new call reads the settings again, so a value set in the test body applies.
    /// </summary>
    private int[] Ids() => termine.GetFilteredTermine().Select(t => t.Id).ToArray();

    [Fact]
    public void DefaultSettingsListEveryMeetingOfTheNextEightWeeksNewestFirst()
    {
        // Meeting 8, 100 days ahead, lies beyond the default eight weeks (56 days); meeting 9, ten
        // days back, is still listed and comes last.
        Assert.Equal([7, 6, 5, 4, 3, 2, 1, 9], Ids());
    }

    [Theory]
    [InlineData(RichSettingKey.TermineWochenVoraus, "-1", new[] { 8, 7, 6, 5, 4, 3, 2, 1, 9 })]
    [InlineData(RichSettingKey.TermineFilterGremium, "[2]", new[] { 7, 6, 5, 4, 3, 1, 9 })]
    [InlineData(RichSettingKey.TermineFilterFraktionen, "[2]", new[] { 7, 6, 5, 3, 2, 1, 9 })]
    [InlineData(RichSettingKey.TermineFilterSonstige, "[8]", new[] { 7, 6, 4, 3, 2, 1, 9 })]
    [InlineData(RichSettingKey.TermineFilterGremium, "kein JSON", new[] { 7, 6, 5, 4, 3, 2, 1, 9 })]
    public void EachFilterSettingIsHonoured(RichSettingKey key, string value, int[] expected)
    {
        settings.SetValue(key, value);
        Assert.Equal(expected, Ids());
    }

    [Fact]
    public void OnlyOwnShowsOwnCommitteesAndFactionsAndIgnoresTheirSwitchedOffLists()
    {
        // With own only, meetings 1 and 7 of own committee 1 stay although [1] would hide them,
        // meeting 3 of own faction 1 stays, 2 and 4 go as not own, and the other-types list still
        // drops type 9, meeting 6: [7, 5, 3, 1, 9].
        settings.SetBoolean(RichSettingKey.TermineFilterNurEigene, true);
        settings.SetValue(RichSettingKey.TermineFilterGremium, "[1]");
        settings.SetValue(RichSettingKey.TermineFilterSonstige, "[9]");
        Assert.Equal([7, 5, 3, 1, 9], Ids());
    }
}
