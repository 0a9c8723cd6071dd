/*
 * Stand-in for the kernel of iText 7 (not served by any registry here): the members that
 * PdfHelper calls, no more. It hands the writing of the PDF on to PDFsharp 6.2.4 (MIT): a
 * PdfDocument holds a PDFsharp document, its pages and the event handlers; fonts are the TTF
 * files' own bytes, embedded by PDFsharp with Unicode encoding; images are PNG bytes.
 */
namespace iText.Kernel.Pdf
{
    using iText.IO.Image;
    using iText.Kernel.Events;
    using iText.Kernel.Geom;
    using PdfSharp.Drawing;

    public class PdfWriter
    {
        internal Stream Stream { get; }

        public PdfWriter(Stream stream)
        {
            Stream = stream;
        }
    }

    public class PdfPage
    {
        internal const float Width = 595, Height = 842; // A4, as iText's default

        XGraphics m_Graphics;

        internal PdfPage(PdfDocument document, PdfSharp.Pdf.PdfPage target)
        {
            Document = document;
            Target = target;
        }

        internal PdfDocument Document { get; }
        internal PdfSharp.Pdf.PdfPage Target { get; }

        /// <summary>Where the handlers and the document draw on this page, from the top left, in points.</summary>
        internal XGraphics Graphics => m_Graphics ??= XGraphics.FromPdfPage(Target);

        internal void Finish()
        {
            m_Graphics?.Dispose();
            m_Graphics = null;
        }

        public Rectangle GetPageSize() => new Rectangle(0, 0, Width, Height);
    }

    public class PdfDocument
    {
        readonly PdfSharp.Pdf.PdfDocument m_Target = new();
        readonly List<(string Type, IEventHandler Handler)> m_Handlers = new();
        readonly Dictionary<ImageData, XImage> m_Images = new();
        iText.Layout.Flow m_Flow;

        public PdfDocument(PdfWriter writer)
        {
            Writer = writer;
        }

        internal PdfWriter Writer { get; }
        internal List<PdfPage> Pages { get; } = new();

        /// <summary>The Document laid onto this PDF, if any (its font is the fallback of handlers' canvases).</summary>
        internal iText.Layout.Document Owner { get; set; }

        internal iText.Layout.Flow Flow => m_Flow ??= new iText.Layout.Flow(this);

        public void AddEventHandler(string type, IEventHandler handler)
        {
            m_Handlers.Add((type, handler));
        }

        internal void Fire(string type, PdfPage page)
        {
            foreach (var h in m_Handlers.Where(x => x.Type == type).ToList())
                h.Handler.HandleEvent(new PdfDocumentEvent(type, this, page));
        }

        internal PdfPage AddNewPage()
        {
            var target = m_Target.AddPage();
            target.Width = XUnit.FromPoint(PdfPage.Width);
            target.Height = XUnit.FromPoint(PdfPage.Height);
            var page = new PdfPage(this, target);
            Pages.Add(page);
            return page;
        }

        internal XImage Image(ImageData data)
        {
            if (!m_Images.TryGetValue(data, out var image))
                m_Images[data] = image = XImage.FromStream(new MemoryStream(data.Data));
            return image;
        }

        /// <summary>Writes the PDF into the writer's stream and leaves the stream open.</summary>
        internal void Save()
        {
            foreach (var page in Pages)
                page.Finish();
            m_Target.Save(Writer.Stream, false);
        }

        public int GetPageNumber(PdfPage page) => Pages.IndexOf(page) + 1;

        public int GetNumberOfPages() => Pages.Count;
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    using iText.Kernel.Pdf;

    public class PdfCanvas
    {
        internal PdfPage Page { get; }

        public PdfCanvas(PdfPage page)
        {
            Page = page;
        }
    }
}

namespace iText.Kernel.Pdf.Xobject
{
    using iText.Kernel.Geom;
    using iText.Layout;
    using PdfSharp.Drawing;

    /// <summary>
    /// A form XObject: content that shows wherever it was put, also what is drawn into it after that
    /// (each place is painted with the content it has and with all that is drawn into it later).
    /// </summary>
    public class PdfFormXObject
    {
        readonly List<Painter> m_Content = new();
        readonly List<(XGraphics G, double X, double Top)> m_Places = new();

        public PdfFormXObject(Rectangle bBox)
        {
            BBox = bBox;
        }

        internal Rectangle BBox { get; }

        /// <summary>Puts it on a page with its top left at (x, top), in points from the page's top left.</summary>
        internal void Place(XGraphics g, double x, double top)
        {
            m_Places.Add((g, x, top));
            foreach (var paint in m_Content)
                paint(g, x, top);
        }

        /// <summary>Draws into it, from its own top left, at every place it stands.</summary>
        internal void Draw(Painter paint)
        {
            m_Content.Add(paint);
            foreach (var (g, x, top) in m_Places)
                paint(g, x, top);
        }
    }
}

namespace iText.Kernel.Events
{
    using iText.Kernel.Pdf;

    public class Event
    {
        readonly string m_Type;

        protected Event(string type)
        {
            m_Type = type;
        }

        public string GetEventType() => m_Type;
    }

    public class PdfDocumentEvent : Event
    {
        public const string START_PAGE = "StartPdfPage";
        public const string END_PAGE = "EndPdfPage";

        readonly PdfDocument m_Document;
        readonly PdfPage m_Page;

        public PdfDocumentEvent(string type, PdfDocument document, PdfPage page) : base(type)
        {
            m_Document = document;
            m_Page = page;
        }

        public PdfDocument GetDocument() => m_Document;

        public PdfPage GetPage() => m_Page;
    }

    public interface IEventHandler
    {
        void HandleEvent(Event @event);
    }
}

namespace iText.Kernel.Geom
{
    public class Rectangle
    {
        public Rectangle(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; }
        public float Y { get; }
        public float Width { get; }
        public float Height { get; }
    }
}

namespace iText.Kernel.Font
{
    using PdfSharp.Drawing;
    using PdfSharp.Pdf;

    public class PdfFont
    {
        readonly Dictionary<double, XFont> m_Sizes = new();
        XGlyphTypeface m_Typeface;

        internal PdfFont(string path, byte[] data)
        {
            Path = path;
            Data = data;
        }

        internal string Path { get; }
        internal byte[] Data { get; }

        /// <summary>This font file at a size, embedded with Unicode encoding (so the text can be read back).</summary>
        internal XFont Get(double size)
        {
            lock (m_Sizes)
            {
                if (!m_Sizes.TryGetValue(size, out var font))
                {
                    m_Typeface ??= new XGlyphTypeface(XFontSource.GetOrCreateFrom(Data));
                    m_Sizes[size] = font = new XFont(m_Typeface, size, new XPdfFontOptions(PdfFontEncoding.Unicode), null);
                }
                return font;
            }
        }
    }

    public static class PdfFontFactory
    {
        public enum EmbeddingStrategy
        {
            FORCE_EMBEDDED,
            FORCE_NOT_EMBEDDED,
            PREFER_EMBEDDED,
            PREFER_NOT_EMBEDDED
        }

        /// <summary>Reads the font file; a missing file fails here, as it does in iText.</summary>
        public static PdfFont CreateFont(string path, EmbeddingStrategy embeddingStrategy)
            => new PdfFont(path, File.ReadAllBytes(path));
    }
}

namespace iText.Kernel.Colors
{
    public class Color
    {
        protected Color(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
        }

        internal int R { get; }
        internal int G { get; }
        internal int B { get; }
    }

    public class DeviceRgb : Color
    {
        public DeviceRgb(int r, int g, int b) : base(r, g, b)
        {
        }
    }
}

namespace iText.IO.Image
{
    public class ImageData
    {
        internal ImageData(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }
    }

    public static class ImageDataFactory
    {
        public static ImageData CreatePng(byte[] bytes) => new ImageData(bytes);
    }
}
