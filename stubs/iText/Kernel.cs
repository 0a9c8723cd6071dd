/*
 * Stand-in for the kernel of iText 7 (not served by any registry here): the members that
 * PdfHelper calls, no more. A PdfDocument keeps its pages and event handlers; the layout classes
 * in Layout.cs fill it and write the file when the document closes.
 */
namespace iText.Kernel.Pdf
{
    using iText.Kernel.Events;
    using iText.Kernel.Geom;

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
        internal PdfPage(PdfDocument document)
        {
            Document = document;
        }

        internal PdfDocument Document { get; }

        /// <summary>What the handlers and the document placed on this page, in order.</summary>
        internal List<iText.Layout.Placed> Content { get; } = new();

        public Rectangle GetPageSize() => new Rectangle(0, 0, 595, 842);
    }

    public class PdfDocument
    {
        internal PdfWriter Writer { get; }
        internal List<PdfPage> Pages { get; } = new();
        readonly List<(string Type, IEventHandler Handler)> m_Handlers = new();

        public PdfDocument(PdfWriter writer)
        {
            Writer = writer;
        }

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
            var page = new PdfPage(this);
            Pages.Add(page);
            return page;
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
    public class PdfFont
    {
        internal PdfFont(string path, byte[] data)
        {
            Path = path;
            Data = data;
        }

        internal string Path { get; }
        internal byte[] Data { get; }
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
