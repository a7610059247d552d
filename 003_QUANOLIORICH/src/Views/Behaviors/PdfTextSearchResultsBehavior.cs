/*
 * Highlights text search results on the current page by drawing translucent rectangles over the
 * PDF viewer's document panel. Once the viewer is loaded it adds a RectanglesAdorner and
 * recomputes the rectangles when the viewer scrolls, when the bound result collection changes, or
 * when CurrentPageNumber changes. Each recompute filters the results to that page, converts their
 * document-space rectangles to panel pixels and replaces the adorner's whole set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.PdfViewer;
using QUANOLIO_RICH.ViewModels;

namespace QUANOLIO_RICH.Views.Behaviors;

public class PdfTextSearchResultsBehavior : Behavior<PdfViewerControl> {
	AdornerLayer controlAdornerLayer;
	RectanglesAdorner rectanglesAdorner;
	DocumentViewerPanel documentPanel;
	DXScrollViewer scrollViewer;

	/// <summary>
	/// Assigning a collection only subscribes to its CollectionChanged; nothing is redrawn until
	/// that event fires, the page changes, the viewer scrolls or the viewer loads.
	/// </summary>
	public static readonly DependencyProperty PdfTextSearchResultsProperty = DependencyProperty.Register("PdfTextSearchResults", typeof(ObservableCollection<PdfSearchResultProxy>), typeof(PdfTextSearchResultsBehavior), new PropertyMetadata(OnPdfTextSearchResultsBehaviorCallback));
	/// <summary>
	/// A page change redraws through the same path as a collection change.
	/// </summary>
	public static readonly DependencyProperty CurrentPageNumberProperty = DependencyProperty.Register("CurrentPageNumber", typeof(int), typeof(PdfTextSearchResultsBehavior), new PropertyMetadata(OnCurrentPageNumberBehaviorCallback));
	static void OnPdfTextSearchResultsBehaviorCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
		if(sender is PdfTextSearchResultsBehavior behavior) {
			behavior.OnPdfTextSearchResultsChanged();
		}
	}

	static void OnCurrentPageNumberBehaviorCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
		if(sender is PdfTextSearchResultsBehavior behavior) {
			behavior.UpdateSearchResultsRecs(null, EventArgs.Empty);
		}
	}

	public ObservableCollection<PdfSearchResultProxy> PdfTextSearchResults {
		get => (ObservableCollection<PdfSearchResultProxy>)GetValue(PdfTextSearchResultsProperty);
		set => SetValue(PdfTextSearchResultsProperty, value);
	}

	public int CurrentPageNumber {
		get => (int)GetValue(CurrentPageNumberProperty);
		set => SetValue(CurrentPageNumberProperty, value);
	}

	protected void OnPdfTextSearchResultsChanged() {
		if(PdfTextSearchResults != null) {
			PdfTextSearchResults.CollectionChanged += UpdateSearchResultsRecs;
		}
	}

	void UpdateSearchResultsRecs(object sender, EventArgs e) {
		// Dispatcher.Invoke runs the redraw on the UI thread and blocks the caller until it
		// finishes, so a collection change raised from a worker thread can still update the
		// adorner.
		Application.Current.Dispatcher.Invoke(new Action(() => {
			SetRects(CurrentPageNumber);
		}));
	}

	protected override void OnAttached() {
		base.OnAttached();
		if(AssociatedObject.IsLoaded) {
			CreateAdorner();
		} else {
			AssociatedObject.Loaded += OnLoaded;
		}
	}

	void OnLoaded(object sender, RoutedEventArgs e) {
		AssociatedObject.Loaded -= OnLoaded;
		CreateAdorner();
		// Draws once at load so results that already exist appear without waiting for a change.
		SetRects(CurrentPageNumber);
	}

	protected virtual void CreateAdorner() {
		documentPanel = LayoutTreeHelper.GetVisualChildren(this.AssociatedObject).OfType<DocumentViewerPanel>().FirstOrDefault();
		if(documentPanel is null) {
			return;
		}
		scrollViewer = LayoutTreeHelper.GetVisualChildren(this.AssociatedObject).OfType<DXScrollViewer>().FirstOrDefault(x => x.Name == "PART_ScrollViewer");
		if(scrollViewer is null) {
			return;
		}
		scrollViewer.ScrollChanged += PdfTextSearchResultsBehavior_ScrollChanged;
		this.controlAdornerLayer = AdornerLayer.GetAdornerLayer(documentPanel);
		rectanglesAdorner = new RectanglesAdorner(documentPanel);
		this.controlAdornerLayer.Add(rectanglesAdorner);
	}

	private void PdfTextSearchResultsBehavior_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e) {
		SetRects(CurrentPageNumber);
	}

	void SetRects(int page) {
		// Returns without drawing before the adorner exists, for page numbers below 1, or with no
		// bound collection.
		if(rectanglesAdorner is null || page < 1 || PdfTextSearchResults is null) {
			return;
		}
		List<Rect> recs = [];
		foreach(var rect in PdfTextSearchResults.Where(r => r.SearchResults.PageNumber == page).Where(r => r.SearchResults.Rectangles != null).Select(r => r.SearchResults.Rectangles).ToList()) {
			foreach(var item in rect) {
				// Vertices[0] and Vertices[2] serve as opposite corners; each is converted to
				// viewer pixels and then into panel coordinates, where the adorner draws. new
				// Rect(p1, p2) orders the corners itself, so (50, 30) and (10, 20) give x 10, y
				// 20, width 40, height 10.
				var topLeft = this.AssociatedObject.TranslatePoint(this.AssociatedObject.ConvertDocumentPositionToPixel(new DevExpress.Pdf.PdfDocumentPosition(this.AssociatedObject.CurrentPageNumber, item.Vertices[0])), documentPanel);
				var bottomRight = this.AssociatedObject.TranslatePoint(this.AssociatedObject.ConvertDocumentPositionToPixel(new DevExpress.Pdf.PdfDocumentPosition(this.AssociatedObject.CurrentPageNumber, item.Vertices[2])), documentPanel);
				recs.Add(new Rect(topLeft, bottomRight));
			}
		}
		// The adorner receives a fresh array that replaces every previous highlight; an empty
		// array clears them all.
		this.rectanglesAdorner.SetRects([.. recs]);
	}

	protected virtual void DestroyAdorner() {
		if(rectanglesAdorner != null) {
			controlAdornerLayer?.Remove(rectanglesAdorner);
		}
	}

	protected override void OnDetaching() {
		AssociatedObject.Loaded -= OnLoaded;
		if(scrollViewer != null) {
			scrollViewer.ScrollChanged -= PdfTextSearchResultsBehavior_ScrollChanged;
		}
		DestroyAdorner();
		base.OnDetaching();
	}
}
