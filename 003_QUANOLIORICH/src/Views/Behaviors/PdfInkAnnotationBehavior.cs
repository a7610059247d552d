/*
 * Lets the user draw freehand ink strokes over a PDF viewer while IsEnabled is true, and reports
 * them as one annotation when it turns false. Once the viewer is loaded it hooks mouse, size, zoom
 * and scroll events and adds a PolygonAdorner over the document panel. Left-button down captures
 * the mouse and starts a new stroke, moves append points, and button up ends the stroke; each
 * change re-projects the strokes to pixels and repaints. Strokes are kept in PDF document
 * coordinates so they follow scrolling and zoom, and turning IsEnabled off raises
 * PdfInkAnnotationCreated with them and clears them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Mvvm.UI;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.PdfViewer;

namespace QUANOLIO_RICH.Views.Behaviors;

public class PdfInkAnnotationBehavior : Behavior<PdfViewerControl> {
	AdornerLayer controlAdornerLayer;
	/// <summary>
	/// All strokes drawn since the last finish, each a list of document-space points; cleared only
	/// by FinishAnnotation.
	/// </summary>
	readonly IList<IList<DevExpress.Pdf.PdfPoint>> pointsList = new List<IList<DevExpress.Pdf.PdfPoint>>();
	PolygonAdorner polygonAdorner;
	DocumentViewerPanel documentPanel;
	DXScrollViewer scrollViewer;
	/// <summary>
	/// The stroke being drawn; non-null only between a button-down that started a stroke and the
	/// next button-up.
	/// </summary>
	List<DevExpress.Pdf.PdfPoint> currentPointsList;
	/// <summary>
	/// Setting this false is what ends an annotation, because the callback runs FinishAnnotation.
	/// </summary>
	public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(PdfInkAnnotationBehavior), new PropertyMetadata(false, OnIsEnabledPropertyCallback));

	/// <summary>
	/// Pen width in document units, default 12; it is multiplied by the zoom factor when drawn.
	/// </summary>
	public static readonly DependencyProperty BrushStrengthProperty = DependencyProperty.Register("BrushStrength", typeof(double), typeof(PdfInkAnnotationBehavior), new PropertyMetadata(12.0));

	// Using a DependencyProperty as the backing store for BrushColor.  This enables animation, styling, binding, etc...
	public static readonly DependencyProperty BrushColorProperty = DependencyProperty.Register("BrushColor", typeof(Color), typeof(PdfInkAnnotationBehavior), new PropertyMetadata(Colors.Red));

	public event PdfInkAnnotationCreatedEventHandler PdfInkAnnotationCreated;

	void NotifyInkAnnotationCreated() {
		if(polygonAdorner != null) {
			// Raised only when the adorner exists. The args carry the live pointsList, which
			// FinishAnnotation clears right after this returns, so handlers must read or copy the
			// strokes before returning.
			PdfInkAnnotationCreated?.Invoke(this, new PdfInkAnnotationCreatedEventArgs(pointsList, BrushColor, BrushStrength));
		}
	}

	static void OnIsEnabledPropertyCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e) {
		if(sender is PdfInkAnnotationBehavior behavior) {
			behavior.OnIsEnabledChanged();
		}
	}

	protected virtual void OnIsEnabledChanged() {
		if(!IsEnabled) {
			FinishAnnotation();
		}
	}

	public bool IsEnabled {
		get => (bool)GetValue(IsEnabledProperty);
		set => SetValue(IsEnabledProperty, value);
	}

	public double BrushStrength {
		get => (double)GetValue(BrushStrengthProperty);
		set => SetValue(BrushStrengthProperty, value);
	}

	public System.Windows.Media.Color BrushColor {
		get => (System.Windows.Media.Color)GetValue(BrushColorProperty);
		set => SetValue(BrushColorProperty, value);
	}

	/// <summary>
	/// Event hooks and the adorner need the viewer's template, so setup waits for Loaded when the
	/// viewer is not loaded yet.
	/// </summary>
	protected override void OnAttached() {
		base.OnAttached();
		if(AssociatedObject.IsLoaded) {
			CreateAdorner();
		} else {
			AssociatedObject.Loaded += OnLoaded;
		}
	}

	void OnLoaded(object sender, RoutedEventArgs e) {
		// Unsubscribing first keeps a later Loaded from adding a second adorner and a second set
		// of handlers.
		AssociatedObject.Loaded -= OnLoaded;
		CreateAdorner();
	}

	protected virtual void CreateAdorner() {
		AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
		AssociatedObject.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
		AssociatedObject.PreviewMouseMove += OnPreviewMouseMove;
		AssociatedObject.SizeChanged += OnSizeChanged;
		AssociatedObject.ZoomChanged += OnZoomChanged;
		// The mouse, size and zoom handlers are hooked before these lookups, so if either part is
		// missing the handlers stay attached but the null guards in them make them do nothing.
		documentPanel = LayoutTreeHelper.GetVisualChildren(this.AssociatedObject).OfType<DocumentViewerPanel>().FirstOrDefault();
		if(documentPanel is null) {
			return;
		}
		scrollViewer = LayoutTreeHelper.GetVisualChildren(this.AssociatedObject).OfType<DXScrollViewer>().FirstOrDefault(x => x.Name == "PART_ScrollViewer");
		if(scrollViewer is null) {
			return;
		}
		scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
		this.controlAdornerLayer = AdornerLayer.GetAdornerLayer(documentPanel);
		polygonAdorner = new PolygonAdorner(documentPanel);
		this.controlAdornerLayer.Add(polygonAdorner);
	}

	private void OnZoomChanged(object sender, RoutedEventArgs e) {
		if(polygonAdorner != null) {
			polygonAdorner.ZoomFactor = this.AssociatedObject.ZoomFactor;
		}
	}

	/// <summary>
	/// Scrolling moves pages relative to the panel, so the stored document points are re-projected
	/// to pixels before repainting.
	/// </summary>
	private void ScrollViewer_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e) {
		polygonAdorner?.SetPolygons(pointsList, this.AssociatedObject);
		this.UpdateAdorner();
	}

	void OnSizeChanged(object sender, SizeChangedEventArgs e) {
		polygonAdorner?.SetPolygons(pointsList, this.AssociatedObject);
		this.UpdateAdorner();
	}

	protected virtual void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
		// Only presses whose original source is the scroll viewer itself start a stroke; presses
		// on other parts of the viewer pass through.
		if(!IsEnabled || (e.OriginalSource is not DXScrollViewer) || documentPanel is null || polygonAdorner is null) {
			return;
		}

		// The adorner draws every stroke with one pen, so the color and width taken here apply to
		// all strokes at the next repaint.
		if(!documentPanel.IsMouseCaptured) {
			documentPanel.CaptureMouse();
			polygonAdorner.Color = BrushColor;
			polygonAdorner.BrushStrength = BrushStrength;
			polygonAdorner.ZoomFactor = this.AssociatedObject.ZoomFactor;
			DevExpress.Pdf.PdfDocumentPosition pdfPoint = this.AssociatedObject.ConvertPixelToDocumentPosition(e.GetPosition(this.AssociatedObject));
			// A converted point at exactly (0, 0) makes the press return without starting a
			// stroke.
			if(pdfPoint.Point.X == 0 && pdfPoint.Point.Y == 0) {
				return;
			}
			currentPointsList = [];
			pointsList.Add(currentPointsList);
			currentPointsList.Add(pdfPoint.Point);
			UpdateAdornerPolygons();
			UpdateAdorner();
			// Marking the preview event handled keeps the viewer's own handling of this press from
			// running.
			e.Handled = true;
		}
	}

	void OnPreviewMouseMove(object sender, MouseEventArgs e) {
		if(documentPanel is null || !IsEnabled) {
			return;
		}
		else if(documentPanel.IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed && currentPointsList != null) {
			DevExpress.Pdf.PdfDocumentPosition pdfPoint = this.AssociatedObject.ConvertPixelToDocumentPosition(e.GetPosition(this.AssociatedObject));
			if(pdfPoint.Point.X == 0 && pdfPoint.Point.Y == 0) {
				return;
			}
			currentPointsList.Add(pdfPoint.Point);
			UpdateAdornerPolygons();
			UpdateAdorner();
			e.Handled = true;
		}
	}

	/// <summary>
	/// Passes the stored strokes plus the current one to the adorner, which converts them to panel
	/// pixels; the outer list is copied before adding.
	/// </summary>
	private void UpdateAdornerPolygons() {
		var points = pointsList.ToList();
		if(currentPointsList != null) {
			points.Add(currentPointsList);
		}
		polygonAdorner?.SetPolygons(points, this.AssociatedObject);
	}

	/// <summary>
	/// Releasing ends the current stroke but keeps it in pointsList, so several strokes build up
	/// one annotation until IsEnabled goes false.
	/// </summary>
	protected virtual void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
		if(!IsEnabled) {
			return;
		}
		documentPanel?.ReleaseMouseCapture();
		this.UpdateAdorner();
		currentPointsList = null;
		e.Handled = true;
	}

	/// <summary>
	/// Does nothing when no stroke was drawn. It is reached only from OnIsEnabledChanged with
	/// IsEnabled already false, so the final assignment raises no further callback.
	/// </summary>
	void FinishAnnotation() {
		if(pointsList.Count > 0) {
			this.UpdateAdorner();
			this.NotifyInkAnnotationCreated();
			pointsList.Clear();
			// Re-syncs the adorner with the emptied list so the finished strokes disappear from
			// the overlay.
			UpdateAdornerPolygons();
			IsEnabled = false;
		}
	}

	protected virtual void DestroyAdorner() {
		if(polygonAdorner != null) {
			controlAdornerLayer?.Remove(polygonAdorner);
		}
	}

	protected virtual void UpdateAdorner() {
		polygonAdorner?.InvalidateVisual();
	}

	/// <summary>
	/// Unhooks every handler that OnAttached and CreateAdorner added, then removes the adorner from
	/// its layer.
	/// </summary>
	protected override void OnDetaching() {
		AssociatedObject.Loaded -= OnLoaded;
		AssociatedObject.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
		AssociatedObject.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
		AssociatedObject.PreviewMouseMove -= OnPreviewMouseMove;
		AssociatedObject.SizeChanged -= OnSizeChanged;
		AssociatedObject.ZoomChanged -= OnZoomChanged;
		if(scrollViewer != null) {
			scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
		}
		DestroyAdorner();
		base.OnDetaching();
	}
}
