// Stand-in for DevExpress.Pdf (not the maker's code): loads a PDF and gives its text, page by page
// in reading order, extracted by PdfPig.
using System;
using System.IO;
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace DevExpress.Pdf;

public class PdfDocumentProcessor : IDisposable
{
    private PdfDocument document;

    /// <summary>Reads the whole PDF from the stream (from its current position).</summary>
    public void LoadDocument(Stream stream)
    {
        ArgumentNullException.ThrowIfNull(stream);
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        document?.Dispose();
        document = PdfDocument.Open(buffer.ToArray());
    }

    /// <summary>The text of all pages, one page after another; empty when nothing is loaded.</summary>
    public string Text
    {
        get
        {
            if (document == null)
                return string.Empty;
            var text = new StringBuilder();
            foreach (Page page in document.GetPages())
                text.AppendLine(ContentOrderTextExtractor.GetText(page));
            return text.ToString();
        }
    }

    public void Dispose()
    {
        document?.Dispose();
        document = null;
        GC.SuppressFinalize(this);
    }
}
