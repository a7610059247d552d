/*
 * Paints a set of rectangles, in adorned-element coordinates, as half-transparent blue fills;
 * SetRects swaps in the whole set and triggers a repaint.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace QUANOLIO_RICH.Views.Behaviors;

public class RectanglesAdorner : Adorner {
	Rect[] rects = [];

	public RectanglesAdorner(UIElement adornedElement) : base(adornedElement) { }

	public void SetRects(Rect[] rects) {
		this.rects = rects;
		InvalidateVisual();
	}

	protected override void OnRender(DrawingContext drawingContext) {
		drawingContext.PushOpacity(0.5);
		foreach(var rec in rects) {
			drawingContext.DrawRectangle(Brushes.Blue, null, rec);
		}
	}
}
