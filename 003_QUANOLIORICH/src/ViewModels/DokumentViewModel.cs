using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DevExpress.Pdf;
using Microsoft.Extensions.DependencyInjection;
using QUANOLIO_RICH.Cache;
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

    public DokumentViewModel(Media media) : this(App.ServiceProvider, media) { }
    public DokumentViewModel(Uri uri) : this(App.ServiceProvider, uri) { }
    public DokumentViewModel(Media media, List<string> searchTerms) : this(App.ServiceProvider, media, searchTerms) { }

    public DokumentViewModel(IServiceProvider services, Media media, List<string>? searchTerms = null) : this(services)
    {
        Media = media;
        // An assembled document has no file of its own; each attachment becomes a bookmark.
        foreach (Media anlage in media.Anlagen)
        {
            var bookmark = new PdfBookmarkProxy(anlage.Name, false, anlage, null, []);
            bookmarkMedias.Add(bookmark, anlage);
            Bookmarks.Add(bookmark);
        }
        ShowMedia(media.Anlagen.FirstOrDefault() ?? media);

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
        ViewMode = DokumentViewMode.Dokument;
        // A document not downloaded yet shows an empty viewer.
        DocumentSource = documentsProvider.DocumentExists(media) ? documentsProvider.ReadDocument(media) : null;
        LoadAnnotations();
        UpdateBookmarkSelection();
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
        if (bookmarkMedias.TryGetValue(bookmark, out var media))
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
    /// Finds every term of SearchText in the text of the document shown, with some text before
    /// and after each hit.
    /// </summary>
    [RelayCommand]
    private void Search()
    {
        SearchResults.Clear();
        if (CurrentMedia is null || ViewMode != DokumentViewMode.Dokument || string.IsNullOrWhiteSpace(SearchText) || !documentsProvider.DocumentExists(CurrentMedia))
            return;
        KebabMenuState = PdfKebabMenuState.Search;

        string text;
        using (var processor = new PdfDocumentProcessor())
        using (var stream = documentsProvider.ReadDocument(CurrentMedia))
        {
            processor.LoadDocument(stream);
            text = processor.Text;
        }

        foreach (string term in SearchText.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            for (int i = text.IndexOf(term, StringComparison.CurrentCultureIgnoreCase); i >= 0; i = text.IndexOf(term, i + term.Length, StringComparison.CurrentCultureIgnoreCase))
            {
                int start = Math.Max(0, i - SearchContextLength);
                int end = Math.Min(text.Length, i + term.Length + SearchContextLength);
                // The text gives no page, so a hit has page 0 and is listed but not marked on a page.
                SearchResults.Add(new PdfSearchResultProxy(text[start..i], text.Substring(i, term.Length), text[(i + term.Length)..end], new PdfTextSearchResults(0, [])));
            }
        }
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
    /// Stores the strokes drawn with the ink behaviour as one annotation on the current page.
    /// </summary>
    public void CreateInkAnnotation(PdfInkAnnotationCreatedEventArgs args)
    {
        if (CurrentMedia is null)
            return;
        var color = new PdfRGBColor(args.Color.ScR, args.Color.ScG, args.Color.ScB);
        annotationProvider.CreateAnnotation(CurrentMedia, string.Empty, new Dictionary<string, string>
        {
            { "type", "ink" },
            { "page", CurrentPageNumber.ToString() },
            { "inks", AnnotationHelper.FormatInks(args.Points.Select(p => p.ToArray()).ToList()) },
            { "color", AnnotationHelper.FormatColorPt(color) },
            { "width", args.Strengh.ToString(System.Globalization.CultureInfo.InvariantCulture) }
        });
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
