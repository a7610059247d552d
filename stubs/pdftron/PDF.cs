// Stand-in for the pdftron PDF engine (not the maker's code): the pdftron.PDF members the project
// calls. It parses no PDF and renders nothing:
// - a document read from a stream keeps its bytes but shows no pages, so text extraction yields
//   "" and Save returns the bytes unchanged;
// - a new document (PDFDoc()) collects the pages pushed to it and the images placed on them, and
//   Save writes them as a small valid PDF (one RGB image XObject per placed image);
// - text, fonts, glyph paths and graphics states are inert values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using pdftron.Common;
using pdftron.SDF;

namespace pdftron.PDF
{
    public class PDFDoc : IDisposable
    {
        private readonly byte[] original;
        private readonly List<Page> pages = new List<Page>();
        private readonly object sync = new object();
        private readonly SDFDoc sdfDoc;
        private bool modified;

        public PDFDoc()
        {
            sdfDoc = new SDFDoc(this);
        }

        public PDFDoc(Stream stream) : this()
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            original = copy.ToArray();
        }

        /// <summary>No security handler here: every document counts as opened.</summary>
        public bool InitStdSecurityHandler(string password) => true;

        public bool TryLock() => Monitor.TryEnter(sync);

        public void Unlock() => Monitor.Exit(sync);

        public PageIterator GetPageIterator() => new PageIterator(pages);

        public SDFDoc GetSDFDoc() => sdfDoc;

        public Page PageCreate(Rect mediaBox) => new Page(mediaBox);

        public void PagePushBack(Page page)
        {
            pages.Add(page);
            modified = true;
        }

        public byte[] Save(SDFDoc.SaveOptions options)
        {
            if (original == null) return WriteNewDocument();
            if (!modified) return (byte[])original.Clone();
            throw new NotSupportedException("The pdftron stand-in cannot change a loaded PDF.");
        }

        public void Save(Stream stream, SDFDoc.SaveOptions options)
        {
            byte[] bytes = Save(options);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose() { }

        private byte[] WriteNewDocument()
        {
            // Object bodies, numbered from 1: 1 is the catalog, 2 the page tree.
            var objects = new List<byte[]> { null, null };
            int Add(byte[] body) { objects.Add(body); return objects.Count; }

            var kids = new List<int>();
            foreach (Page page in pages)
            {
                var resources = new StringBuilder();
                var content = new StringBuilder();
                int n = 0;
                foreach (Element element in page.Elements.Where(e => e.ImageData != null))
                {
                    Image image = element.ImageData;
                    int imageObj = Add(StreamObject(
                        $"/Type /XObject /Subtype /Image /Width {image.Width} /Height {image.Height} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /FlateDecode",
                        Deflate(image.Rgb)));
                    resources.Append($"/Im{n} {imageObj} 0 R ");
                    content.Append($"q {Num(element.Width)} 0 0 {Num(element.Height)} {Num(element.X)} {Num(element.Y)} cm /Im{n} Do Q\n");
                    n++;
                }
                int contentObj = Add(StreamObject(string.Empty, Encoding.ASCII.GetBytes(content.ToString())));
                Rect box = page.MediaBox;
                kids.Add(Add(Ascii(
                    $"<< /Type /Page /Parent 2 0 R /MediaBox [{Num(box.X1)} {Num(box.Y1)} {Num(box.X2)} {Num(box.Y2)}] " +
                    $"/Resources << /XObject << {resources}>> >> /Contents {contentObj} 0 R >>")));
            }
            objects[0] = Ascii("<< /Type /Catalog /Pages 2 0 R >>");
            objects[1] = Ascii($"<< /Type /Pages /Kids [{string.Join(" ", kids.Select(k => k + " 0 R"))}] /Count {kids.Count} >>");

            using var output = new MemoryStream();
            void Write(string text) { byte[] b = Ascii(text); output.Write(b, 0, b.Length); }
            Write("%PDF-1.4\n");
            output.Write(new byte[] { (byte)'%', 0xE2, 0xE3, 0xCF, 0xD3, (byte)'\n' }, 0, 6);
            var offsets = new long[objects.Count];
            for (int i = 0; i < objects.Count; i++)
            {
                offsets[i] = output.Position;
                Write($"{i + 1} 0 obj\n");
                output.Write(objects[i], 0, objects[i].Length);
                Write("\nendobj\n");
            }
            long xref = output.Position;
            Write($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (long offset in offsets) Write($"{offset:D10} 00000 n \n");
            Write($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return output.ToArray();
        }

        private static byte[] StreamObject(string dictionaryEntries, byte[] data)
        {
            byte[] head = Ascii($"<< {dictionaryEntries} /Length {data.Length} >>\nstream\n");
            byte[] tail = Ascii("\nendstream");
            return head.Concat(data).Concat(tail).ToArray();
        }

        private static byte[] Deflate(byte[] data)
        {
            using var buffer = new MemoryStream();
            using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, leaveOpen: true))
            {
                zlib.Write(data, 0, data.Length);
            }
            return buffer.ToArray();
        }

        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        private static string Num(double value) => value.ToString("0.####", CultureInfo.InvariantCulture);
    }

    public class PageIterator
    {
        private readonly IReadOnlyList<Page> pages;
        private int index;

        internal PageIterator(IReadOnlyList<Page> pages) { this.pages = pages; }

        public bool HasNext() => index < pages.Count;
        public Page Current() => pages[index];
        public void Next() => index++;
    }

    public class Page
    {
        public enum Rotate
        {
            e_0,
            e_90,
            e_180,
            e_270,
        }

        internal Page(Rect mediaBox) { MediaBox = mediaBox; }

        internal Rect MediaBox { get; }
        internal List<Element> Elements { get; } = new List<Element>();
    }

    public class Rect
    {
        public Rect(double x1, double y1, double x2, double y2)
        {
            X1 = x1; Y1 = y1; X2 = x2; Y2 = y2;
        }

        internal double X1 { get; }
        internal double Y1 { get; }
        internal double X2 { get; }
        internal double Y2 { get; }
    }

    public struct Point
    {
        public double x;
        public double y;
    }

    public class ColorPt
    {
        private readonly double[] components;

        public ColorPt(double c0, double c1, double c2)
        {
            components = new[] { c0, c1, c2 };
        }

        public double Get(int index) => components[index];
    }

    /// <summary>Extracts no text: the stand-in reads no page content.</summary>
    public class TextExtractor : IDisposable
    {
        [Flags]
        public enum ProcessingFlags
        {
            e_no_dup_remove = 1,
            e_remove_hidden_text = 2,
            e_no_invisible_text = 4,
            e_no_watermarks = 8,
            e_extract_using_zorder = 16,
        }

        public void Begin(Page page, Rect clip = null, ProcessingFlags flags = 0) { }

        public string GetAsText() => string.Empty;

        public void Dispose() { }
    }

    /// <summary>Reads no elements: the stand-in does not parse page content.</summary>
    public class ElementReader : IDisposable
    {
        public void Begin(Page page) { }
        public Element Next() => null;
        public void End() { }
        public void Dispose() { }
    }

    /// <summary>Collects the written elements on the page; only images reach a saved new document.</summary>
    public class ElementWriter : IDisposable
    {
        public enum WriteMode
        {
            e_replacement,
        }

        private Page page;

        public void Begin(Page page) { this.page = page; }

        public void Begin(Page page, WriteMode mode, bool flag)
        {
            this.page = page;
            if (mode == WriteMode.e_replacement) page.Elements.Clear();
        }

        public void WriteElement(Element element) => page.Elements.Add(element);
        public void WritePlacedElement(Element element) => page.Elements.Add(element);
        public void End() { page = null; }
        public void Dispose() { }
    }

    public class ElementBuilder : IDisposable
    {
        public Element CreateImage(Image image, double x, double y, double width, double height) =>
            new Element(Element.Type.e_image) { ImageData = image, X = x, Y = y, Width = width, Height = height };

        /// <summary>The path data is not kept: nothing is drawn.</summary>
        public Element CreatePath(double[] points, int pointCount, byte[] operators, int operatorCount) =>
            new Element(Element.Type.e_path);

        public void Dispose() { }
    }

    public class Element
    {
        public enum Type
        {
            e_path,
            e_text,
            e_image,
        }

        private readonly Type type;
        private readonly GState gState = new GState();

        internal Element(Type type) { this.type = type; }

        internal Image ImageData { get; set; }
        internal double X { get; set; }
        internal double Y { get; set; }
        internal double Width { get; set; }
        internal double Height { get; set; }

        public new Type GetType() => type;
        public GState GetGState() => gState;
        public CharIterator GetCharIterator() => new CharIterator();
        public Matrix2D GetTextMatrix() => new Matrix2D();
        public void SetPathFill(bool fill) { }
        public void SetPathStroke(bool stroke) { }
    }

    /// <summary>Keeps font, size and fill colour; the other settings are ignored.</summary>
    public class GState
    {
        private Font font = new Font();
        private double fontSize;
        private ColorPt fillColor = new ColorPt(0, 0, 0);

        public Font GetFont() => font;
        public double GetFontSize() => fontSize;
        public double GetHorizontalScale() => 100;
        public ColorPt GetFillColor() => fillColor;

        public void SetFont(Font font, double fontSize) { this.font = font; this.fontSize = fontSize; }
        public void SetFillColor(ColorPt color) { fillColor = color; }
        public void SetTransform(Matrix2D matrix) { }
        public void SetOverprintMode(int mode) { }
        public void SetStrokeOverprint(bool overprint) { }
        public void SetFillOverprint(bool overprint) { }
        public void SetStrokeOpacity(double opacity) { }
        public void SetFillOpacity(double opacity) { }
        public void SetAutoStrokeAdjust(bool adjust) { }
        public void SetSmoothnessTolerance(double tolerance) { }
    }

    /// <summary>A font with no glyph outlines.</summary>
    public class Font
    {
        public Obj GetSDFObj() => new Obj();
        public double GetUnitsPerEm() => 1000;
        public PathData GetGlyphPath(int charCode, bool conicsToCubics) =>
            new PathData { defined = false, points = Array.Empty<double>(), operators = Array.Empty<byte>() };
    }

    public class PathData
    {
        public bool defined;
        public double[] points;
        public byte[] operators;
    }

    public struct CharData
    {
        public int char_code;
        public double x;
        public double y;
    }

    /// <summary>Yields no characters.</summary>
    public class CharIterator
    {
        public bool HasNext() => false;
        public CharData Current() => default;
        public void Next() { }
    }

    /// <summary>An RGB raster taken from a bitmap, written as an image XObject by PDFDoc.Save.</summary>
    public class Image
    {
        private Image(int width, int height, byte[] rgb)
        {
            Width = width; Height = height; Rgb = rgb;
        }

        internal int Width { get; }
        internal int Height { get; }
        internal byte[] Rgb { get; }

        public static Image Create(SDFDoc doc, System.Drawing.Bitmap bitmap)
        {
            int width = bitmap.Width, height = bitmap.Height;
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            try
            {
                var row = new byte[Math.Abs(data.Stride)];
                var rgb = new byte[width * height * 3];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), row, 0, row.Length);
                    for (int x = 0; x < width; x++)
                    {
                        // Format24bppRgb stores blue, green, red.
                        int target = (y * width + x) * 3;
                        rgb[target] = row[x * 3 + 2];
                        rgb[target + 1] = row[x * 3 + 1];
                        rgb[target + 2] = row[x * 3];
                    }
                }
                return new Image(width, height, rgb);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        public int GetImageWidth() => Width;
        public int GetImageHeight() => Height;
    }
}
