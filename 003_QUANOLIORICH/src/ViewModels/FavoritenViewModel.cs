using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Views;
using RimHttpClient;
using RimHttpClient.Models;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// The favourites tab: collections and the items of the selected one. Opened with an item, it
/// files that item: the ticked collections are the ones it belongs to.
/// </summary>
public partial class FavoritenViewModel : ObservableObject, IDisposable
{
	private readonly IServiceProvider services;
	private readonly IFavoritenProvider favoritenProvider;
	private readonly IRimHttpClient rimHttpClient;
	private readonly IMessageBoxService messageBoxService;
	private readonly IStringsProvider strings;
	private readonly Serilog.ILogger logger;
	private readonly IDispatcherService dispatcherService;
	private readonly IMessenger messenger;

	/// <summary>
	/// The item being filed, or null when the tab only shows the collections.
	/// </summary>
	public FavoritesItemModel? NewItem { get; }

	public bool HasNewItem => NewItem != null;

	public ObservableCollection<FavoritesCollectionViewModel> Collections { get; } = [];

	public ObservableCollection<FavoritesItemViewModel> Items { get; } = [];

	[ObservableProperty]
	private FavoritesCollectionViewModel? selectedCollection;

	[ObservableProperty]
	private string newCollectionName = string.Empty;

	public FavoritenViewModel() : this(App.ServiceProvider, null, null) { }

	public FavoritenViewModel(FavoritesItemModel newItem) : this(App.ServiceProvider, newItem, null) { }

	public FavoritenViewModel(int idOpenCollection) : this(App.ServiceProvider, null, idOpenCollection) { }

	public FavoritenViewModel(IServiceProvider services, FavoritesItemModel? newItem, int? idOpenCollection)
	{
		this.services = services;
		favoritenProvider = services.GetRequiredService<IFavoritenProvider>();
		rimHttpClient = services.GetRequiredService<IRimHttpClient>();
		messageBoxService = services.GetRequiredService<IMessageBoxService>();
		strings = services.GetRequiredService<IStringsProvider>();
		logger = services.GetRequiredService<Serilog.ILogger>();
		dispatcherService = services.GetRequiredService<IDispatcherService>();
		messenger = services.GetRequiredService<IMessenger>();
		NewItem = newItem;

		// The updater reports every synced change; the lists are rebuilt on the UI thread.
		messenger.Register<FavoriteUpdateMessage>(this, (r, m) => dispatcherService.Invoke(LoadCollections));

		LoadCollections();
		if (idOpenCollection is int id)
		{
			OpenCollection(id);
		}
	}

	/// <summary>
	/// Rebuilds the collections, keeping the selection; with an item being filed, the collections
	/// holding it are ticked.
	/// </summary>
	private void LoadCollections()
	{
		int? idSelected = SelectedCollection?.Collection.Id;
		int[] idsChecked = NewItem != null ? favoritenProvider.GetIdCollectionsForHerkunft(NewItem.TypHerkunft, NewItem.IdHerkunft) : [];
		Collections.Clear();
		foreach (var collection in favoritenProvider.GetCollections())
		{
			Collections.Add(new FavoritesCollectionViewModel(services, collection, idsChecked.Contains(collection.Id)));
		}
		SelectedCollection = Collections.FirstOrDefault(c => c.Collection.Id == idSelected);
		LoadItems();
	}

	private void LoadItems()
	{
		Items.Clear();
		if (SelectedCollection == null)
			return;
		foreach (var item in favoritenProvider.GetItemsForCollection(SelectedCollection.Collection.Id))
		{
			Items.Add(new FavoritesItemViewModel(services, item));
		}
	}

	partial void OnSelectedCollectionChanged(FavoritesCollectionViewModel? value) => LoadItems();

	public void OpenCollection(int idCollection)
	{
		SelectedCollection = Collections.FirstOrDefault(c => c.Collection.Id == idCollection);
	}

	/// <summary>
	/// An empty filter accepts every collection; otherwise the name must contain it, ignoring case.
	/// </summary>
	public static bool FilterCollectionsByName(FavoritesCollectionViewModel? collection, string filterText)
	{
		if (string.IsNullOrWhiteSpace(filterText))
			return true;
		return collection?.CollectionName.Contains(filterText.Trim(), StringComparison.CurrentCultureIgnoreCase) ?? false;
	}

	/// <summary>
	/// As on renaming: the server's reason first, else the no-connection text.
	/// </summary>
	private void ShowError(Exception ex)
	{
		logger.Debug(ex, "Fehler beim Bearbeiten der Favoriten");
		string text = ex is RimHttpClient.Exceptions.RimException rimException
			? rimException.ResponseModel?.FailureReason ?? strings.GetString("AlertNoConnectionToServer")
			: strings.GetString("AlertNoConnectionToServer2");
		dispatcherService.Invoke(() => messageBoxService.ShowMessage(text, strings.GetString("Error")));
	}

	[RelayCommand]
	private async Task AddCollection()
	{
		if (string.IsNullOrEmpty(NewCollectionName))
		{
			messageBoxService.ShowMessage(strings.GetString("FavoritesNameEmpty"), strings.GetString("Error"));
			return;
		}
		if (favoritenProvider.CollectionNameTaken(NewCollectionName))
		{
			messageBoxService.ShowMessage(strings.GetString("FavoritesNameTaken"), strings.GetString("Error"));
			return;
		}
		try
		{
			favoritenProvider.AddCollection(await rimHttpClient.PostFavoriteCollection(NewCollectionName));
			NewCollectionName = string.Empty;
			LoadCollections();
		}
		catch (Exception ex) when (ex is RimHttpClient.Exceptions.RimException or HttpRequestException)
		{
			ShowError(ex);
		}
	}

	[RelayCommand]
	private async Task DeleteCollection(FavoritesCollectionViewModel collection)
	{
		if (messageBoxService.ShowMessage(strings.GetString("FavoritesCollectionDeleteQuestion", "%@", collection.CollectionName), strings.GetString("CommonFavorites"), MessageButton.YesNo) != MessageResult.Yes)
			return;
		try
		{
			await rimHttpClient.DeleteFavoriteCollection(collection.Collection.Id);
			favoritenProvider.RemoveCollection(collection.Collection.Id);
			LoadCollections();
		}
		catch (Exception ex) when (ex is RimHttpClient.Exceptions.RimException or HttpRequestException)
		{
			ShowError(ex);
		}
	}

	/// <summary>
	/// Sends the collections an origin belongs to; the server's answer replaces its items here.
	/// </summary>
	private async Task SetCollections(int typHerkunft, int idHerkunft, List<int> idCollections)
	{
		try
		{
			List<FavoritesItemModel> items = await rimHttpClient.PatchFavoritesItem(typHerkunft, idHerkunft, idCollections);
			favoritenProvider.UpdateItems(items, typHerkunft, idHerkunft);
			messenger.Send(new FavoriteChangeMessage(typHerkunft, idHerkunft));
			// The collections too: their ticks show where the item is filed now.
			LoadCollections();
		}
		catch (Exception ex) when (ex is RimHttpClient.Exceptions.RimException or HttpRequestException)
		{
			ShowError(ex);
		}
	}

	/// <summary>
	/// Files the item in exactly the ticked collections, so unticking one and ticking another moves it.
	/// </summary>
	[RelayCommand]
	private Task SaveItem() =>
		SetCollections(NewItem!.TypHerkunft, NewItem.IdHerkunft, [.. Collections.Where(c => c.IsChecked).Select(c => c.Collection.Id)]);

	[RelayCommand]
	private Task RemoveItem(FavoritesItemViewModel item) =>
		SetCollections(item.Item.TypHerkunft, item.Item.IdHerkunft,
			[.. favoritenProvider.GetIdCollectionsForHerkunft(item.Item.TypHerkunft, item.Item.IdHerkunft).Where(id => id != item.Item.IdCollection)]);

	/// <summary>
	/// Agenda items and proceedings open in the proceeding view, files and news files as documents.
	/// </summary>
	[RelayCommand]
	private void OpenItem(FavoritesItemViewModel item)
	{
		int id = item.Item.IdHerkunft;
		switch (item.Item.TypHerkunft)
		{
			case 200:
				messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(VorgangView), new Dictionary<string, int> { { "idsitzung", id } }, $"top idsitzung={id}")));
				break;
			case 505:
				messenger.Send(new OpenNewTabMessage(new TabInfo(typeof(VorgangView), new Dictionary<string, int> { { "idtop", id } }, $"vorgang idtop={id}")));
				break;
			case 2150:
				services.GetRequiredService<IMediaCommands>().OpenSingleMediaCommand.Execute(services.GetRequiredService<IMediaProvider>().GetMedia(id, "RIM"));
				break;
			case (int)FavoritenType.NewsMedien:
				services.GetRequiredService<IMediaCommands>().OpenSingleMediaCommand.Execute(services.GetRequiredService<IMediaProvider>().GetMedia(id, "A"));
				break;
		}
	}

	public void Dispose()
	{
		messenger.UnregisterAll(this);
	}
}
