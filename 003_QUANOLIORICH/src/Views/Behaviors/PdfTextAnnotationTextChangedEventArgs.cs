using System;

namespace QUANOLIO_RICH.Views.Behaviors;

/// <summary>
/// IdRich names the stored annotation whose text changed.
/// </summary>
public class PdfTextAnnotationTextChangedEventArgs : EventArgs {
	public string IdRich { get; }
	public string Text { get; }
	public PdfTextAnnotationTextChangedEventArgs(string idRich, string text) {
		IdRich = idRich;
		Text = text;
	}
}
