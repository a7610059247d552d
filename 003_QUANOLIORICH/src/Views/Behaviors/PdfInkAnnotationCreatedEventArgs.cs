/*
 * Carries a finished ink annotation to subscribers: the strokes as lists of PDF document points,
 * plus the pen color and width used to draw them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using DevExpress.Pdf;

namespace QUANOLIO_RICH.Views.Behaviors;

public class PdfInkAnnotationCreatedEventArgs : EventArgs {
	public IList<IList<PdfPoint>> Points { get; }
	public Color Color { get; }
	public double Strength { get; }
	public PdfInkAnnotationCreatedEventArgs(IList<IList<PdfPoint>> points, Color color, double strength) {
		Points = points;
		Color = color;
		Strength = strength;
	}
}
