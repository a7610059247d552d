// Stand-in for DevExpress.Pdf (not the maker's code): loads a PDF (with its password, if it has
// one) and gives its page count and its text, page by page in reading order, extracted by PdfPig.
using System;
using System.IO;
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.Exceptions;

namespace DevExpress.Pdf;

public class PdfDocumentProcessor : IDisposable
{
    private PdfDocument document;

    /// <summary>Reads the whole PDF from the stream (from its current position).</summary>
    public void LoadDocument(Stream stream) => LoadDocument(stream, string.Empty);

    /// <summary>Reads a PDF protected by a password; a wrong one throws PdfIncorrectPasswordException.</summary>
    public void LoadDocument(Stream stream, string password)
    {
        ArgumentNullException.ThrowIfNull(stream);
        using var buffer = new MemoryStream();
        stream.CopyTo(buffer);
        document?.Dispose();
        try
        {
            document = PdfDocument.Open(buffer.ToArray(), new ParsingOptions { Password = password });
        }
        catch (PdfDocumentEncryptedException e)
        {
            throw new PdfIncorrectPasswordException(e.Message);
        }
    }

    /// <summary>0 when nothing is loaded.</summary>
    public int PageCount => document?.NumberOfPages ?? 0;

    /// <summary>The text of one page, numbered from 1.</summary>
    public string GetPageText(int pageNumber) => ContentOrderTextExtractor.GetText(document.GetPage(pageNumber));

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

/// <summary>The password given does not open the document.</summary>
public class PdfIncorrectPasswordException(string message) : Exception(message);
