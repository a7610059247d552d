/*
 * Carries the page number, rectangle and text of a newly created free-text PDF annotation.
 */
using System;
using DevExpress.Pdf;

namespace QUANOLIO_RICH.Views.Behaviors;

public class PdfFreeTextAnnotationCreatedEventArgs : EventArgs {
	public int PageNumber { get; }
	public PdfRectangle Rect { get; }
	public string Text { get; }
	public PdfFreeTextAnnotationCreatedEventArgs(int pageNumber, PdfRectangle rect, string text) {
		PageNumber = pageNumber;
		Rect = rect;
		Text = text;
	}
}
