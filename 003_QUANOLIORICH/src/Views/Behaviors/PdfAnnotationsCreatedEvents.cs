/*
 * Declares three event handler delegates for PDF annotations. They cover an ink annotation being
 * created, a free-text annotation being created, and a text annotation's text changing, and each
 * has its own args type.
 */
namespace QUANOLIO_RICH.Views.Behaviors
{
    public delegate void PdfInkAnnotationCreatedEventHandler(object sender, PdfInkAnnotationCreatedEventArgs args);

    public delegate void PdfFreeTextAnnotationCreatedEventHandler(object sender, PdfFreeTextAnnotationCreatedEventArgs args);

    public delegate void PdfTextAnnotationTextChangedEventHandler(object Sender, PdfTextAnnotationTextChangedEventArgs args);
}
