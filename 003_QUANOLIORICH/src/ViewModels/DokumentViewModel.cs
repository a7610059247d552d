using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Mvvm;
using DevExpress.Pdf;
using DevExpress.Xpf.DocumentViewer;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.BackgroundServices.Tasks;
using QUANOLIO_RICH.Cache;
using QUANOLIO_RICH.Commands;
using QUANOLIO_RICH.Messages;
using QUANOLIO_RICH.Models.dao;
using QUANOLIO_RICH.Providers;
using QUANOLIO_RICH.Views.Behaviors;
using QUANOLIO_RICH.windows.dialogs;

namespace QUANOLIO_RICH.ViewModels;

/// <summary>
/// One document tab: a stored document, an assembled document (its attachments shown one at a
/// time, listed as bookmarks) or a remote file. Holds the bookmarks, annotations and search hits
/// of the document shown.
/// </summary>
public partial class DokumentViewModel : ObservableObject, IDisposable
{
    private const int SearchContextLength = 30;

    private readonly IDocumentsProvider documentsProvider;
    private readonly IAnnotationProvider annotationProvider;
    private readonly IPdfPasswordCache passwordCache;
    private readonly IStringsProvider strings;
    private readonly IMessenger messenger;
    private readonly IMessageBoxService messageBoxService;
    private readonly ZendeNoSettingsProvider richSettings;
    private readonly ZendeNoTaskProvider taskProvider;
    private readonly IMediaCommands mediaCommands;
    private readonly Dictionary<PdfBookmarkProxy, Media> bookmarkMedias = [];

    public Media? Media { get; }
    public Uri? Uri { get; }
    public string Title => Media?.Name ?? Uri?.ToString() ?? string.Empty;

    public ObservableCollection<PdfBookmarkProxy> Bookmarks { get; } = [];
    public ObservableCollection<PdfAnnotationProxy> Annotations { get; } = [];
    public ObservableCollection<PdfSearchResultProxy> SearchResults { get; } = [];

    [ObservableProperty] private Media? currentMedia;
    [ObservableProperty] private object? documentSource;
    [ObservableProperty] private int currentPageNumber = 1;
    [ObservableProperty] private int pageCount;
    [ObservableProperty] private DokumentViewMode viewMode = DokumentViewMode.Dokument;
    [ObservableProperty] private PdfKebabMenuState kebabMenuState = PdfKebabMenuState.Overview;
    [ObservableProperty] private string password = string.Empty;
    [ObservableProperty] private string searchText = string.Empty;
    [ObservableProperty] private bool isInkEnabled;
    [ObservableProperty] private ZoomMode zoomMode;

    public DokumentViewModel(Media media) : this(App.ServiceProvider, media) { }
    public DokumentViewModel(Uri uri) : this(App.ServiceProvider, uri) { }
    public DokumentViewModel(Media media, List<string> searchTerms) : this(App.ServiceProvider, media, searchTerms) { }

    public DokumentViewModel(IServiceProvider services, Media media, List<string>? searchTerms = null) : this(services)
    {
        Media = media;
        // Only an assembled document (a bookmark built by the composers) has no file of its own: its
        // tree of attachments becomes the bookmarks and its first PDF is shown. A stored
        // document is shown as itself; its attachments are not loaded.
        if (media.Typ == "B")
        {
            foreach (PdfBookmarkProxy bookmark in CreateBookmarks(media.Anlagen))
                Bookmarks.Add(bookmark);
        }
        ShowMedia(bookmarkMedias.Values.FirstOrDefault(IsPdf) ?? media);

        if (searchTerms is { Count: > 0 })
        {
            SearchText = string.Join(" ", searchTerms);
            Search();
        }
    }

    public DokumentViewModel(IServiceProvider services, Uri uri) : this(services)
    {
        Uri = uri;
        DocumentSource = uri;
    }

    private DokumentViewModel(IServiceProvider services)
    {
        documentsProvider = services.GetRequiredService<IDocumentsProvider>();
        annotationProvider = services.GetRequiredService<IAnnotationProvider>();
        passwordCache = services.GetRequiredService<IPdfPasswordCache>();
        strings = services.GetRequiredService<IStringsProvider>();
        messenger = services.GetRequiredService<IMessenger>();
        messageBoxService = services.GetRequiredService<IMessageBoxService>();
        richSettings = services.GetRequiredService<ZendeNoSettingsProvider>();
        taskProvider = services.GetRequiredService<ZendeNoTaskProvider>();
        mediaCommands = services.GetRequiredService<IMediaCommands>();
        ZoomMode = richSettings.GetValue(RichSettingKey.DocumentInitialZoom) switch { "fitwidth" => ZoomMode.FitToWidth, "100" => ZoomMode.ActualSize, _ => ZoomMode.FitToVisible };
    }

    /// <summary>
    /// Only PDFs are shown in the tab; other files are opened as MediaCommands opens them.
    /// </summary>
    private static bool IsPdf(Media media) => media.Dateiname.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A document becomes a bookmark; an assembled node becomes a bookmark holding its children,
    /// or only its children where the composer marked it to skip.
    /// </summary>
    private List<PdfBookmarkProxy> CreateBookmarks(List<Media> medias)
    {
        List<PdfBookmarkProxy> bookmarks = [];
        foreach (Media media in medias)
        {
            if (media.Typ != "B")
            {
                var bookmark = new PdfBookmarkProxy(media.Name, false, media, null, []);
                bookmarkMedias.Add(bookmark, media);
                bookmarks.Add(bookmark);
            }
            else if (media.Parameters.GetValueOrDefault("skipBookmark") == true.ToString())
                bookmarks.AddRange(CreateBookmarks(media.Anlagen));
            else
                bookmarks.Add(new PdfBookmarkProxy(media.Name, true, null, null, CreateBookmarks(media.Anlagen)));
        }
        return bookmarks;
    }

    private void ShowMedia(Media media)
    {
        (DocumentSource as IDisposable)?.Dispose();
        CurrentMedia = media;
        CurrentPageNumber = 1;
        SearchResults.Clear();
        // A protected document waits for its password unless one was entered before in this session.
        if (media.PdfPasswordProtection && string.IsNullOrEmpty(passwordCache.GetPassword(media.MediaId)))
        {
            ViewMode = DokumentViewMode.Passwort;
            DocumentSource = null;
            return;
        }
        Password = media.PdfPasswordProtection ? passwordCache.GetPassword(media.MediaId) : string.Empty;
        try
        {
            using (PdfDocumentProcessor? processor = ReadDocument(Password))
                PageCount = processor?.PageCount ?? 0;
        }
        catch (PdfIncorrectPasswordException)
        {
            // The password is checked once the file is there; a wrong one is dropped and asked again.
            passwordCache.SetPassword(media.MediaId, string.Empty);
            messageBoxService.ShowMessage(strings.GetString("PasswordIncorrectLong"), strings.GetString("Error"));
            ViewMode = DokumentViewMode.Passwort;
            DocumentSource = null;
            return;
        }
        ViewMode = DokumentViewMode.Dokument;
        // A document not downloaded yet shows an empty viewer.
        DocumentSource = documentsProvider.DocumentExists(media) ? documentsProvider.ReadDocument(media) : null;
        LoadAnnotations();
        UpdateBookmarkSelection();
    }

    /// <summary>
    /// The document shown, read with the given password; null while it is not downloaded.
    /// </summary>
    private PdfDocumentProcessor? ReadDocument(string password)
    {
        if (CurrentMedia is null || !documentsProvider.DocumentExists(CurrentMedia))
            return null;
        var processor = new PdfDocumentProcessor();
        using (var stream = documentsProvider.ReadDocument(CurrentMedia))
            processor.LoadDocument(stream, password);
        return processor;
    }

    private void LoadAnnotations()
    {
        Annotations.Clear();
        if (CurrentMedia is null)
            return;
        foreach (Annotation annotation in annotationProvider.GetAnnotations(CurrentMedia))
        {
            annotation.Parameters.TryGetValue("page", out var page);
            annotation.Parameters.TryGetValue("type", out var type);
            Annotations.Add(new PdfAnnotationProxy(strings, annotation.Idrich, int.TryParse(page, out var p) ? p : 0, type ?? string.Empty, annotation.Notiz, CurrentMedia.Name));
        }
    }

    private void UpdateBookmarkSelection()
    {
        if (CurrentMedia is null)
            return;
        foreach (PdfBookmarkProxy bookmark in Bookmarks)
            bookmark.UpdateSelection(CurrentMedia, CurrentPageNumber);
    }

    partial void OnCurrentPageNumberChanged(int value) => UpdateBookmarkSelection();

    [RelayCommand]
    private void OpenBookmark(PdfBookmarkProxy bookmark)
    {
        if (bookmarkMedias.TryGetValue(bookmark, out var media) && !IsPdf(media))
            mediaCommands.OpenSingleMediaCommand.Execute(media);
        else if (media is not null)
            ShowMedia(media);
        else if (bookmark.Page is int page)
            CurrentPageNumber = page;
    }

    [RelayCommand]
    private void SubmitPassword()
    {
        if (CurrentMedia is null || string.IsNullOrEmpty(Password))
            return;
        passwordCache.SetPassword(CurrentMedia.MediaId, Password);
        ShowMedia(CurrentMedia);
    }

    /// <summary>
    /// Finds every term of SearchText in the text of the document shown, page by page, with some
    /// text before and after each hit.
    /// </summary>
    [RelayCommand]
    private void Search()
    {
        SearchResults.Clear();
        if (CurrentMedia is null || ViewMode != DokumentViewMode.Dokument || string.IsNullOrWhiteSpace(SearchText) || !documentsProvider.DocumentExists(CurrentMedia))
            return;
        KebabMenuState = PdfKebabMenuState.Search;

        using PdfDocumentProcessor processor = ReadDocument(Password)!;
        for (int page = 1; page <= processor.PageCount; page++)
        {
            string text = processor.GetPageText(page);
            foreach (string term in SearchText.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                for (int i = text.IndexOf(term, StringComparison.CurrentCultureIgnoreCase); i >= 0; i = text.IndexOf(term, i + term.Length, StringComparison.CurrentCultureIgnoreCase))
                {
                    int start = Math.Max(0, i - SearchContextLength);
                    int end = Math.Min(text.Length, i + term.Length + SearchContextLength);
                    // A hit has its page but no area, so it is not marked on the page.
                    SearchResults.Add(new PdfSearchResultProxy(text[start..i], text.Substring(i, term.Length), text[(i + term.Length)..end], new PdfTextSearchResults(page, [])));
                }
            }
        }
    }

    [RelayCommand]
    private void OpenSearchResult(PdfSearchResultProxy result)
    {
        CurrentPageNumber = result.SearchResults.PageNumber;
    }

    [RelayCommand]
    private void SetKebabMenuState(PdfKebabMenuState state)
    {
        KebabMenuState = state;
        if (state == PdfKebabMenuState.JumpTo)
        {
            int page = new JumpToPageDialog(PageCount).DisplayDialog();
            if (page > 0)
                CurrentPageNumber = page;
            KebabMenuState = PdfKebabMenuState.Overview;
        }
        else if (state == PdfKebabMenuState.Informations && CurrentMedia is not null)
        {
            new DocumentInformationsDialog(CurrentMedia.Dateigroesse, CurrentMedia.Exportiert, CurrentMedia.Aktualisiert).ShowDialog();
            KebabMenuState = PdfKebabMenuState.Overview;
        }
    }

    /// <summary>
    /// Stores the strokes drawn with the ink behaviour as one annotation on the current page and
    /// queues its commit to the server.
    /// </summary>
    public void CreateInkAnnotation(PdfInkAnnotationCreatedEventArgs args)
    {
        if (CurrentMedia is null)
            return;
        var color = new PdfRGBColor(args.Color.ScR, args.Color.ScG, args.Color.ScB);
        Annotation annotation = annotationProvider.CreateAnnotation(CurrentMedia, string.Empty, new Dictionary<string, string>
        {
            { "type", "ink" },
            { "page", CurrentPageNumber.ToString() },
            { "inks", AnnotationHelper.FormatInks(args.Points.Select(p => p.ToArray()).ToList()) },
            { "color", AnnotationHelper.FormatColorPt(color) },
            { "width", args.Strength.ToString(System.Globalization.CultureInfo.InvariantCulture) }
        });
        taskProvider.AddTask(CommitAnnotationTask.CreateRichTask(annotation.Idrich));
        AnnotationsChanged();
    }

    private void AnnotationsChanged()
    {
        LoadAnnotations();
        messenger.Send(new AnnotationChangedMessage(annotationProvider.GetIdHerkunftSide(CurrentMedia!), annotationProvider.GetTypHerkunftSide(CurrentMedia!)));
    }

    public void Dispose()
    {
        (DocumentSource as IDisposable)?.Dispose();
    }
}
