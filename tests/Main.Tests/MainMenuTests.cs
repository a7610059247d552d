/*
 * Checks that the main menu's downloads entry asks the tab control for the news listing with a
 * downloads flag, and that a listing built with that flag shows only download categories. The main
 * view model runs over a migrated temporary database holding one news category of type NW and one
 * of type DL, with real menu, news, committee, faction and meeting providers and background
 * workers that do nothing. The tab service is a DispatchProxy that records the arguments of every
 * call, so the test reads back exactly what the command requested and feeds the flag on to the
 * listing.
 */
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.BackgroundServices;
using QUANOLIO_RICH.Database;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Services;
using QUANOLIO_RICH.ViewModels;
using QUANOLIO_RICH.Views;
using RimHttpClient;
using System.Reflection;
using Xunit;

namespace Main.Tests;

public sealed class MainMenuTests
{
    /// <summary>The tab control's service (attached in MainView): records the tabs asked for.</summary>
    public class Tabs : DispatchProxy
    {
        public List<object?[]> Opened { get; } = [];
        /// <summary>
        /// Any method called on the tab service lands here; its arguments are kept in call order
        /// and null is returned.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) { Opened.Add(args!); return null; }
    }

    /// <summary>A background worker that does nothing.</summary>
    public class Idle : DispatchProxy
    {
        /// <summary>
        /// Task-returning members get a completed task so awaiting callers carry on; every other
        /// member returns null.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => targetMethod?.ReturnType == typeof(Task) ? Task.CompletedTask : null;
    }

    /// <summary>
    /// Status 5, valid since yesterday for thirty more days and archived only from day ten, so the
    /// item counts as current whenever the test runs.
    /// </summary>
    private static NewsItem Item(int id, string betreff) => new()
    {
        Id = id, Betreff = betreff, IdStatus = 5, Erstelltam = DateTime.Now,
        GueltigVon = DateTime.Now.AddDays(-1), GueltigBis = DateTime.Now.AddDays(30), ArchivierenAb = DateTime.Now.AddDays(10)
    };

    [Fact]
    public void DownloadsEntry_OpensTheDownloadsListing()
    {
        using var database = new TempDatabase();
        using (var db = database.CreateDbContext())
        {
            db.NewsKategorien.AddRange(new NewsKategorie { Id = 1, Typ = "NW", Bezeichnung = "Rat", News = [Item(1, "Sitzung")] },
                                       new NewsKategorie { Id = 2, Typ = "DL", Bezeichnung = "Formulare", News = [Item(2, "Antrag")] });
            db.SaveChanges();
        }
        using var services = new ServiceCollection()
            .AddSingleton<IDbContextFactory<RichDbContextBase>>(database)
            .AddSingleton<ZendeNoSettingsProvider>(new MemorySettings())
            .AddSingleton<IUserSettingsProvider, UserSettingsProvider>()
            .AddSingleton<IStringsProvider>(new Strings())
            .AddSingleton<IMessenger>(new WeakReferenceMessenger())
            .AddSingleton<IDispatcherService>(new Dispatcher())
            .AddSingleton<Serilog.ILogger>(Serilog.Core.Logger.None)
            .AddSingleton<IOnlineStatusService>(new Online())
            .AddSingleton(DispatchProxy.Create<IRimHttpClient, Unused>())
            .AddSingleton(DispatchProxy.Create<IVorgangProvider, Unused>())
            .AddSingleton(DispatchProxy.Create<IMainWindowService, Unused>())
            .AddTransient<IGremienProvider, GremienProvider>()
            .AddTransient<IFraktionProvider, FraktionProvider>()
            .AddTransient<ITermineProvider, TermineProvider>()
            .AddTransient<IRimMenuProvider, RimMenuProvider>()
            .AddTransient<INewsProvider, NewsProvider>()
            .AddSingleton(DispatchProxy.Create<IDataServiceWorker, Idle>())
            .AddSingleton(DispatchProxy.Create<IDocsServiceWorker, Idle>())
            .AddSingleton(DispatchProxy.Create<IFavoritenWebserviceUpdater, Idle>())
            .AddSingleton(DispatchProxy.Create<IChatWebserviceUpdater, Idle>())
            .BuildServiceProvider();
        using var main = new MainViewModel(services);
        var tabs = DispatchProxy.Create<ITabControlService, Tabs>();
        // Hands the recorder to the main view model as its tab service before the command runs.
        ViewModelServiceRegistry.Register(tabs, main);

        main.OpenDownloadsCommand.Execute(null);

        // The proxy object is itself a Tabs instance, so the cast through object reaches its list;
        // Single fails if the command opened no tab or more than one.
        var opened = ((Tabs)(object)tabs).Opened.Single();
        Assert.Equal([typeof(NewsUebersichtView), true, "Downloads"], opened);
        // TabControlService passes the flag to NewsUebersichtView, which creates its view model with it.
        using var listing = new NewsUebersichtViewModel(services, (bool)opened[1]!);
        Assert.Equal("MenuDownloads", listing.Header);
        // Only the DL category appears; the NW category Rat is left out of the downloads listing.
        Assert.Equal(["Formulare"], listing.Kategorien.Select(k => k.Name));
    }
}
