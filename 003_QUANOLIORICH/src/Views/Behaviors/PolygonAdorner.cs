/*
 * Draws ink strokes over the document panel as round-capped line segments joining consecutive
 * points. SetPolygons converts each stroke from PDF document coordinates to panel pixels and
 * stores it, and OnRender draws them all with one pen built from Color, BrushStrength and
 * ZoomFactor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.PdfViewer;

namespace QUANOLIO_RICH.Views.Behaviors;

public class PolygonAdorner : Adorner {
	readonly List<Polygon> polygons = [];
	public Color Color { get; set; }
	public double BrushStrength { get; set; }
	public double ZoomFactor { get; set; }

	public PolygonAdorner(DocumentViewerPanel adornedElement) : base(adornedElement) { }

	protected override void OnRender(DrawingContext drawingContext) {
		// Width is in pixels after zoom, so strength 12 at zoom 1.5 gives an 18 pixel line.
		var pen = new Pen(new SolidColorBrush(Color), BrushStrength * ZoomFactor) {
			StartLineCap = PenLineCap.Round,
			EndLineCap = PenLineCap.Round
		};
		foreach(IEnumerable<System.Windows.Point> points in polygons.Select(p => p.Points)) {
			// A stroke with a single point draws nothing, so a click without movement leaves no
			// visible mark.
			if(points.Count() > 1) {
				var startPoint = points.First();
				foreach(var endPoint in points.Skip(1)) {
					drawingContext.DrawLine(pen, endPoint, startPoint);
					startPoint = endPoint;
				}
			}
		}
	}

	public void SetPolygons(IList<IList<DevExpress.Pdf.PdfPoint>> pdfPolygons, PdfViewerControl pdfViewer) {
		// Replaces all stored strokes but does not repaint; callers invalidate the adorner
		// afterwards.
		polygons.Clear();
		foreach(IList<DevExpress.Pdf.PdfPoint> points in pdfPolygons) {
			var polygon = new Polygon();
			foreach(var point in points.Select(p => pdfViewer.ConvertDocumentPositionToPixel(new DevExpress.Pdf.PdfDocumentPosition(pdfViewer.CurrentPageNumber, p)))) {
				polygon.Points.Add(pdfViewer.TranslatePoint(point, AdornedElement));
			}
			polygons.Add(polygon);
		}
	}
}
