using LibData.zendeNo;
using LibData.Tools;
using LibData.Tools.Crypt;
using pdftron.Common;
using pdftron.Filters;
using pdftron.PDF;
using pdftron.SDF;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;

namespace LibData
{
    /// <summary>
    /// Stellt Methoden zum PDF-Erzeugung mittels PDF.NET zur Nutzung im gesamten Projekt bereit.
    /// Die Methoden sind statisch um die Verwendung zu vereinfachen.
    /// </summary>
    public class PdfUtil
    {
        /// <summary>
        /// Erstellt den Textindex einer RIM-Datei in der Tabelle Volltextindex der Datenbank.
        /// Tabelle Medien wird auf erstellt gesetzt
        /// </summary>
        /// <param name="typ">RIM-Typ (z.B. ERE, ZEM, FBC...)</param>
        /// <param name="id">Id der Datei</param>
        public static void SaveTextIndex(string typ, int id, ICrypt encryptor)
        {
            // The path comes from GetMediaPath with true; a missing file returns without touching
            // either table, so Volltexterstellt stays unchanged.
            string fileName = Tools.Utils.GetMediaPath(typ, id, true);
            if (!File.Exists(fileName)) return;

            // The file is decrypted through the encryptor before parsing, and CreateVolltext
            // returns an empty string rather than null on timeout or error, so an empty index is
            // still stored and the media is marked as done.
            string volltext = PdfUtil.CreateVolltext(typ, id, fileName, encryptor.ReadFile(fileName), encryptor);

            using (var dbContext = classes.Providers.RichDbContextProvider.CreateContext())
            {
                // SingleOrDefault throws if more than one index row shares this Id and Typ; the
                // pair acts as the key.
                var volltextindexDAO = (from v in dbContext.Volltextindizes where v.Id == id && v.Typ == typ select v).SingleOrDefault();

                // In both branches the matching Medias row must exist: the update path
                // dereferences SingleOrDefault directly and the insert path uses Single, so a
                // missing media row throws before SaveChanges.
                if (volltextindexDAO != null)
                {
                    volltextindexDAO.Volltext = volltext;
                    (from m in dbContext.Medias where m.Id == id && m.Typ == typ select m).SingleOrDefault()
                        .Volltexterstellt = true;
                }
                else
                {
                    (from m in dbContext.Medias where m.Id == id && m.Typ == typ select m).Single().Volltexterstellt =
                        true;

                    volltextindexDAO = new classes.dao.Volltextindex()
                    {
                        Id = id,
                        Typ = typ,
                        Volltext = volltext
                    };
                    dbContext.Volltextindizes.Add(volltextindexDAO);
                }

                // The index text and the Volltexterstellt flag are written in one SaveChanges, so
                // they are stored together or not at all.
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Konvertiert die Textinhalte des PDF-Dokuments in eine Textdatei und gibt diese zurück
        /// </summary>
        /// <param name="filename">vollständiger Dateiname der PDF-Datei</param>
        /// <param name="doc">destination pdf</param>
        public static string CreateTextIndex(string filename, PDFDoc doc, ICrypt encryptor)
        {
            #region variables
            StringBuilder result = new StringBuilder();
            // Stamp redrawing and the write-back of the file only run when the minimum RIM version
            // check fails; otherwise the document is only read.
            bool innenVorne = !SC.CheckMinRIMVersion(SC.RIMVersions.DYNA_PDF_WATERMARK_2021);//wird sowieso im Stempelplan gehandled
            bool doLock;
            Regex regex;
            #endregion variables
            try
            {
                // Only the empty password is tried; a document that needs a real password yields
                // an empty string and is never rewritten.
                if (!doc.InitStdSecurityHandler(string.Empty)) return string.Empty;
                doLock = false;
                if (innenVorne)
                {
                    // The lock is taken only when the page contents will be rewritten, and doLock
                    // records whether it was actually acquired so Unlock is called only then.
                    doLock = doc.TryLock();
                }
                // Matches lines made only of non-word characters, such as punctuation or
                // whitespace, which are dropped from the index.
                regex = new Regex(@"^\W*$");
                var itr = doc.GetPageIterator();
                while (itr.HasNext())
                {
                    var page = itr.Current();
                    using (TextExtractor txt = new TextExtractor())
                    {
                        if (innenVorne)
                        {
                            using (var reader = new ElementReader())
                            {
                                using (var writer = new ElementWriter())
                                {
                                    // The reader and writer must both be started on the same page
                                    // and ended in the reverse order; replacement mode swaps the
                                    // page content for what ProcessText writes.
                                    reader.Begin(page);
                                    writer.Begin(page, ElementWriter.WriteMode.e_replacement, false);
                                    ProcessText(reader, writer);
                                    writer.End();
                                    reader.End();
                                }
                            }
                        }

                        // Extraction runs after the rewrite, so redrawn stamp text is already
                        // paths and no longer part of the extracted text.
                        txt.Begin(page,
                            null,
                            TextExtractor.ProcessingFlags.e_no_dup_remove
                            | TextExtractor.ProcessingFlags.e_remove_hidden_text
                            | TextExtractor.ProcessingFlags.e_no_invisible_text
                            | TextExtractor.ProcessingFlags.e_no_watermarks
                            | TextExtractor.ProcessingFlags.e_extract_using_zorder);
                        // Every kept line is followed by exactly one newline, and empty or
                        // symbol-only lines are skipped, so blank lines do not reach the index.
                        string[] strArr = txt.GetAsText().Split('\n');
                        foreach (var item in strArr)
                        {
                            if (regex.IsMatch(item) || item.Length == 0) continue;
                            result.Append(item);
                            result.Append('\n');
                        }
                    }
                    itr.Next();
                }

                if (innenVorne)
                {
                    // The modified document is saved and written back encrypted to the original
                    // path, only when stamps were processed; the lock is released after saving but
                    // before the file write.
                    byte[] tmp = doc.Save(SDFDoc.SaveOptions.e_linearized);
                    if (doLock)
                    {
                        doc.Unlock();
                    }
                    encryptor.WriteFile(tmp, filename);
                }
            }
            catch (Exception)
            {
            }
            // Any exception is swallowed, so the caller receives whatever text was collected up to
            // the failure, possibly partial or empty.
            return result.ToString();
        }

        /// <summary>
        /// Processes the intercepted text, and passes all other page data to the specified element writer.
        /// </summary>
        /// <param name="page_reader">
        /// The element reader that is reading the page elements.
        /// </param>
        /// <param name="writer">
        /// The writer that will receive all other page elements along with the replacement text elements.
        /// </param>
        private static void ProcessText(ElementReader page_reader, ElementWriter writer)
        {
            Element element;
            // Read page contents
            while ((element = page_reader.Next()) != null)
            {
                if (element.GetType() != Element.Type.e_text)
                {
                    // Just copy non-text elements
                    writer.WriteElement(element);
                    continue;
                }

                bool isStempelText = false;
                GState gs = element.GetGState();
                // A text element counts as stamp text when any name value in its font dictionary
                // equals F999.
                Obj fontDict = gs.GetFont().GetSDFObj();
                if (fontDict.IsDict())
                {
                    var fontDictIt = fontDict.GetDictIterator();
                    while (fontDictIt.HasNext())
                    {
                        Obj obj = fontDictIt.Value();
                        if (obj.IsName() && obj.GetName() == "F999")
                        {
                            isStempelText = true;
                            break;
                        }
                        fontDictIt.Next();
                    }
                }

                if (isStempelText)
                {
                    ElementBuilder element_builder = new ElementBuilder();
                    CharIterator itr = element.GetCharIterator();
                    double font_size = gs.GetFontSize();
                    Font font = gs.GetFont();

                    // Flips the y axis of the glyph outline; the translation part is overwritten
                    // per character below.
                    Matrix2D text_u_trans = new Matrix2D(1, 0, 0, -1, 0, 0); // move 'up'
                    // The horizontal scale is stored as a percentage, so 100 becomes 1.0.
                    double h_scale = gs.GetHorizontalScale() / 100;

                    Matrix2D text_matrix = element.GetTextMatrix();

                    // Calculate horizontal scaling and font size.
                    Matrix2D horizond_v_scale = new Matrix2D(font_size * h_scale, 0, 0, font_size, 0, 0);
                    double upem = font.GetUnitsPerEm();
                    // Glyph outlines are in font units; for example with 1000 units per em and a
                    // 12 pt font, one unit maps to 0.012 pt vertically.
                    horizond_v_scale = new Matrix2D(1 / upem, 0, 0, 1 / upem, 0, 0) * horizond_v_scale;
                    while (itr.HasNext())
                    {
                        PathData result = font.GetGlyphPath(itr.Current().char_code, true);
                        // Glyphs without an outline, such as spaces, are skipped and produce no
                        // path.
                        if (!result.defined || result.points.Length == 0)
                        {
                            itr.Next(); continue;
                        }
                        byte[] path_ops = result.operators;
                        double[] path_data = result.points;
                        Element glyph_path = element_builder.CreatePath(path_data,
                            path_data.Length,
                            path_ops,
                            path_ops.Length);

                        glyph_path.GetGState().SetFont(font, font_size);
                        glyph_path.GetGState().SetFillColor(gs.GetFillColor());
                        // Every glyph is drawn as a filled path at 20 percent opacity in the
                        // original fill colour, which gives the faint outlined look instead of
                        // real text.
                        glyph_path.GetGState().SetOverprintMode(1);
                        glyph_path.GetGState().SetStrokeOverprint(false);
                        glyph_path.GetGState().SetFillOverprint(false);
                        glyph_path.GetGState().SetStrokeOpacity(0.2);
                        glyph_path.GetGState().SetFillOpacity(0.2);
                        glyph_path.GetGState().SetAutoStrokeAdjust(false);
                        glyph_path.GetGState().SetSmoothnessTolerance(0.02);
                        text_u_trans.m_h = itr.Current().x;
                        text_u_trans.m_v = itr.Current().y;

                        // The order is text matrix, then per-glyph offset and flip, then font
                        // scaling; changing the multiplication order misplaces or misscales the
                        // glyphs.
                        Matrix2D final = new Matrix2D(text_matrix);
                        final *= text_u_trans;
                        final *= horizond_v_scale;

                        glyph_path.GetGState().SetTransform(final);
                        glyph_path.SetPathFill(true);
                        glyph_path.SetPathStroke(false);

                        writer.WritePlacedElement(glyph_path);
                        itr.Next();// go to next glyph 
                    }
                }
                else
                {
                    // Non-stamp text is copied unchanged and stays extractable.
                    writer.WriteElement(element);// output text as is with info about each single character
                }
            }
        }

        /// <summary>
        /// Konvertiert Bild in ein PDF
        /// </summary>
        /// <param name="image">Bild</param>
        /// <returns>PDF</returns>
        public static System.IO.MemoryStream ConvertToPdf(System.IO.MemoryStream image)
        {
            using (var doc = new pdftron.PDF.PDFDoc())
            {

                using (var eb = new pdftron.PDF.ElementBuilder())
                {
                    using (var writer = new pdftron.PDF.ElementWriter())
                    {
                        using (var b = new System.Drawing.Bitmap(image))
                        {
                            pdftron.PDF.Image pdftronImage = pdftron.PDF.Image.Create(doc.GetSDFDoc(), b); // used to embed images
                            // The page is exactly the image size in pixels, taken as PDF points,
                            // and the image fills it from the origin.
                            pdftron.PDF.Page page = doc.PageCreate(new pdftron.PDF.Rect(0, 0, Convert.ToDouble(pdftronImage.GetImageWidth()), Convert.ToDouble(pdftronImage.GetImageHeight())));

                            writer.Begin(page); // begin writing to this page
                            pdftron.PDF.Element element = eb.CreateImage(pdftronImage, 0, 0, pdftronImage.GetImageWidth(), pdftronImage.GetImageHeight());
                            writer.WritePlacedElement(element); // write the image

                            writer.End();  // save changes to the current page
                            doc.PagePushBack(page); // page is placed after all existing pages in the document

                            // The stream is not disposed here and belongs to the caller; its
                            // position is reset so it can be read from the start.
                            System.IO.MemoryStream res = new System.IO.MemoryStream();

                            doc.Save(res, pdftron.SDF.SDFDoc.SaveOptions.e_linearized);// all done, save the modified document
                            res.Position = 0;

                            return res;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Konvertiert die Textinhalte des PDF-Dokuments in eine Textdatei und gibt diese als String zurück
        /// </summary>
        /// <param name="pdf">destination pdf stream</param>
        /// <returns>Volltext oder <code>null</code> im Fehlerfall></returns>
        public static string GetFulltext(Stream pdf)
        {
            try
            {
                using (var doc = new PDFDoc(pdf))
                {
                    PageIterator iter = doc.GetPageIterator();
                    string volltext = "";
                    while (iter.HasNext())
                    {
                        Page page = iter.Current();
                        TextExtractor text = new TextExtractor();
                        text.Begin(page);
                        // Page texts are joined with no separator between pages.
                        volltext += text.GetAsText();
                        text.Dispose();
                        iter.Next();
                    }
                    return volltext;
                }
            }
            catch (Exception) { }
            // On any failure null is returned, unlike CreateVolltext, which returns an empty
            // string.
            return null;
        }

        /// <summary>
        /// Erstellung des Volltextindexes
        /// </summary>
        /// <param name="typ"></param>
        /// <param name="id"></param>
        /// <param name="path"></param>
        /// <param name="ms"></param>
        /// <returns></returns>
        public static string CreateVolltext(string typ, int id, string path, Stream ms, ICrypt encryptor)
        {
            string fulltext = null;
            try
            {
                {
                    DateTime start = DateTime.Now;
                    // Extraction runs on its own thread so it can be abandoned after 60 seconds;
                    // the result reaches this method through the captured local. The thread owns
                    // the document, so it is disposed only when the thread has left it.
                    Thread thread = new Thread(() =>
                    {
                        using (var doc = new PDFDoc(ms))
                        {
                            Tools.Logging.Debug($"Textindex erstellt: {typ}-{id}");
                            fulltext = PdfUtil.CreateTextIndex(path, doc, encryptor);
                        }
                    }
                    ) { IsBackground = true };

                    thread.Start();
                    while (thread.IsAlive)
                    {
                        // The timeout is only checked once per second, so a job can run up to
                        // about 61 seconds.
                        Thread.Sleep(1000);
                        if ((DateTime.Now - start).TotalSeconds > 60d)
                        {
                            Tools.Logging.Error($"Fehler beim Erstellen des Textindexes (Timeout): {typ}-{id}");
                            // The thread is left to finish in the background; Thread.Abort is not
                            // supported on this runtime.
                            return string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.LogException($"Fehler beim Erstellen des Textindexes: {typ}-{id}\n", Tools.Logging.LogLevel.Error, ex, true);
            }
            // Null is turned into an empty string on every path, so callers never receive null.
            if (fulltext == null)
            {
                fulltext = string.Empty;
            }
            return fulltext;
        }

    }
}
