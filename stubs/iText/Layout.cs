/*
 * Stand-in for the layout part of iText 7 (not served by any registry here): the elements,
 * borders and properties that PdfHelper calls, no more. Every element keeps what it is given
 * (its text, children and properties). The Document lays each element out when it is added
 * (Flow.cs), starting new pages as needed and calling the page-start and page-end handlers of
 * each page; the drawing and the writing of the PDF are handed on to PDFsharp 6.2.4 (MIT).
 */
namespace iText.Layout
{
    using iText.Kernel.Events;
    using iText.Kernel.Colors;
    using iText.Kernel.Font;
    using iText.Kernel.Geom;
    using iText.Kernel.Pdf;
    using iText.Kernel.Pdf.Canvas;
    using iText.Kernel.Pdf.Xobject;
    using iText.Layout.Borders;
    using iText.Layout.Element;
    using iText.Layout.Properties;
    using PdfSharp.Drawing;

    /// <summary>What every element keeps: its properties by name.</summary>
    internal interface IPropertyBag
    {
        Dictionary<string, object> Properties { get; }
    }

    public abstract class ElementPropertyContainer<T> : IPropertyBag where T : ElementPropertyContainer<T>
    {
        internal Dictionary<string, object> Properties { get; } = new();

        Dictionary<string, object> IPropertyBag.Properties => Properties;

        internal TValue Get<TValue>(string name) => Properties.TryGetValue(name, out var v) ? (TValue)v : default;

        T Set(string name, object value)
        {
            Properties[name] = value;
            return (T)this;
        }

        public T SetFont(PdfFont font) => Set("Font", font);
        public T SetFontSize(float size) => Set("FontSize", size);
        public T SetFontColor(Color color) => Set("FontColor", color);
        public T SetBackgroundColor(Color color) => Set("BackgroundColor", color);
        public T SetTextAlignment(TextAlignment alignment) => Set("TextAlignment", alignment);
        public T SetVerticalAlignment(VerticalAlignment alignment) => Set("VerticalAlignment", alignment);
        public T SetHorizontalAlignment(HorizontalAlignment alignment) => Set("HorizontalAlignment", alignment);
        public T SetUnderline() => Set("Underline", true);
        public T SetTextRise(float rise) => Set("TextRise", rise);
        public T SetMultipliedLeading(float leading) => Set("Leading", leading);
        public T SetKeepTogether(bool keep) => Set("KeepTogether", keep);
        public T SetKeepWithNext(bool keep) => Set("KeepWithNext", keep);
        public T SetWidth(float width) => Set("Width", width);
        public T SetHeight(float height) => Set("Height", height);
        public T SetMaxWidth(float width) => Set("MaxWidth", width);
        public T SetMargin(float margin) => SetMargins(margin, margin, margin, margin);
        public T SetMargins(float top, float right, float bottom, float left)
            => SetMarginTop(top).SetMarginRight(right).SetMarginBottom(bottom).SetMarginLeft(left);
        public T SetMarginTop(float margin) => Set("MarginTop", margin);
        public T SetMarginRight(float margin) => Set("MarginRight", margin);
        public T SetMarginBottom(float margin) => Set("MarginBottom", margin);
        public T SetMarginLeft(float margin) => Set("MarginLeft", margin);
        public T SetPadding(float padding) => SetPaddings(padding, padding, padding, padding);
        public T SetPaddings(float top, float right, float bottom, float left)
            => SetPaddingTop(top).SetPaddingRight(right).SetPaddingBottom(bottom).SetPaddingLeft(left);
        public T SetPaddingTop(float padding) => Set("PaddingTop", padding);
        public T SetPaddingRight(float padding) => Set("PaddingRight", padding);
        public T SetPaddingBottom(float padding) => Set("PaddingBottom", padding);
        public T SetPaddingLeft(float padding) => Set("PaddingLeft", padding);
        public T SetBorder(Border border) => Set("Border", border);
        public T SetBorderTop(Border border) => Set("BorderTop", border);
        public T SetBorderRight(Border border) => Set("BorderRight", border);
        public T SetBorderBottom(Border border) => Set("BorderBottom", border);
        public T SetBorderLeft(Border border) => Set("BorderLeft", border);
    }

    public class Document : ElementPropertyContainer<Document>
    {
        readonly PdfDocument m_Pdf;
        readonly List<(Paragraph P, float X, float Y, int Page, TextAlignment Align, VerticalAlignment VAlign, float Angle)> m_Waiting = new();
        PdfPage m_Page;
        double m_Y;
        bool m_Empty, m_Closed;

        public Document(PdfDocument pdfDoc)
        {
            m_Pdf = pdfDoc;
            m_Pdf.Owner = this;
        }

        double Margin(string side) => Get<float?>("Margin" + side) ?? 36;

        public Document Add(IBlockElement element) => Place(element);

        public Document Add(Image image) => Place(image);

        /// <summary>Lays the element out now, piece by piece (lines, rows, images), on as many pages as it needs.</summary>
        Document Place(IElement element)
        {
            if (m_Page == null)
                NewPage();
            double bottom = PdfPage.Height - Margin("Bottom");
            var pieces = m_Pdf.Flow.Block(element, PdfPage.Width - Margin("Left") - Margin("Right"), new Style().With(this));
            double total = pieces.Sum(x => x.Height);
            if (element is IPropertyBag bag && bag.Properties.TryGetValue("KeepTogether", out var keep) && (bool)keep
                && !m_Empty && m_Y + total > bottom && total <= bottom - Margin("Top"))
                NextPage();
            foreach (var piece in pieces)
            {
                if (!m_Empty && m_Y + piece.Height > bottom)
                {
                    NextPage();
                    if (piece.Paint == null)
                        continue;
                }
                if (piece.Paint != null)
                {
                    piece.Paint(m_Page.Graphics, Margin("Left"), m_Y);
                    m_Empty = false;
                }
                m_Y += piece.Height;
            }
            return this;
        }

        void NewPage()
        {
            m_Page = m_Pdf.AddNewPage();
            m_Y = Margin("Top");
            m_Empty = true;
            m_Pdf.Fire(PdfDocumentEvent.START_PAGE, m_Page);
            foreach (var item in m_Waiting.Where(x => x.Page >= 1 && x.Page <= m_Pdf.GetNumberOfPages()).ToList())
            {
                m_Waiting.Remove(item);
                Draw(item);
            }
        }

        void NextPage()
        {
            m_Pdf.Fire(PdfDocumentEvent.END_PAGE, m_Page);
            NewPage();
        }

        public Document ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment textAlign, VerticalAlignment vertAlign, float radAngle)
        {
            var item = (p, x, y, pageNumber, textAlign, vertAlign, radAngle);
            if (pageNumber >= 1 && pageNumber <= m_Pdf.GetNumberOfPages())
                Draw(item);
            else
                m_Waiting.Add(item);
            return this;
        }

        /// <summary>The paragraph at (X, Y) from the bottom left of its page, turned by Angle radians counterclockwise.</summary>
        void Draw((Paragraph P, float X, float Y, int Page, TextAlignment Align, VerticalAlignment VAlign, float Angle) item)
        {
            var style = new Style().With(this);
            double width = Math.Min(item.P.Get<float?>("MaxWidth") ?? float.MaxValue, m_Pdf.Flow.NaturalWidth(item.P, style) + 1);
            var body = Flow.Stack(m_Pdf.Flow.Block(item.P, width, style));
            double dx = item.Align switch { TextAlignment.CENTER => -width / 2, TextAlignment.RIGHT => -width, _ => 0 };
            double dy = item.VAlign switch { VerticalAlignment.MIDDLE => -body.Height / 2, VerticalAlignment.BOTTOM => -body.Height, _ => 0 };
            var g = m_Pdf.Pages[item.Page - 1].Graphics;
            var state = g.Save();
            var at = new XPoint(item.X, PdfPage.Height - item.Y);
            g.RotateAtTransform(-item.Angle * 180 / Math.PI, at);
            body.Paint(g, at.X + dx, at.Y + dy);
            g.Restore(state);
        }

        /// <summary>Ends the last page (its page-end handlers run) and writes the PDF into the writer's stream.</summary>
        public void Close()
        {
            if (m_Closed)
                return;
            m_Closed = true;
            // Closing before any page was added makes one blank page here, with its page-start and
            // page-end handlers run; iText fails instead with a "document has no pages" error.
            if (m_Page == null)
                NewPage();
            m_Pdf.Fire(PdfDocumentEvent.END_PAGE, m_Page);
            m_Waiting.Clear(); // for pages that never came
            m_Pdf.Save();
        }
    }

    public class Canvas
    {
        readonly PdfCanvas m_Canvas;
        readonly Rectangle m_Area;
        readonly PdfFormXObject m_XObject;
        readonly PdfDocument m_Pdf;
        double m_Y;

        public Canvas(PdfCanvas pdfCanvas, Rectangle rootArea)
        {
            m_Canvas = pdfCanvas;
            m_Area = rootArea;
            m_Y = PdfPage.Height - rootArea.Y - rootArea.Height;
        }

        public Canvas(PdfFormXObject formXObject, PdfDocument pdfDocument)
        {
            m_XObject = formXObject;
            m_Pdf = pdfDocument;
        }

        /// <summary>
        /// Draws the paragraph into the form XObject: the bottom of its box at y, and x its left, middle
        /// or right, from the XObject's bottom left. As in iText, without margins and with a leading of 1
        /// unless it has one.
        /// </summary>
        public Canvas ShowTextAligned(Paragraph p, float x, float y, TextAlignment textAlign)
        {
            p.SetMargin(0);
            if (p.Get<float?>("Leading") == null)
                p.SetMultipliedLeading(1);
            var style = new Style { Font = m_Pdf.Owner?.Get<PdfFont>("Font") };
            double width = m_Pdf.Flow.NaturalWidth(p, style) + 1;
            var body = Flow.Stack(m_Pdf.Flow.Block(p, width, style));
            double dx = textAlign switch { TextAlignment.CENTER => -width / 2, TextAlignment.RIGHT => -width, _ => 0 };
            double bottom = m_XObject.BBox.Height - y;
            m_XObject.Draw((g, left, top) => body.Paint(g, left + x + dx, top + bottom - body.Height));
            return this;
        }

        /// <summary>Draws the element now, below what this canvas drew before, from the top of its area.</summary>
        public Canvas Add(IBlockElement element)
        {
            var page = m_Canvas.Page;
            // iText would fall back to Helvetica; the document's font keeps Cyrillic text readable.
            var style = new Style { Font = page.Document.Owner?.Get<PdfFont>("Font") };
            foreach (var piece in page.Document.Flow.Block(element, m_Area.Width, style))
            {
                piece.Paint?.Invoke(page.Graphics, m_Area.X, m_Y);
                m_Y += piece.Height;
            }
            return this;
        }

        /// <summary>
        /// This does nothing here, because Add and ShowTextAligned draw as soon as they are called.
        /// In iText, Close finishes and flushes the canvas's layout.
        /// </summary>
        public void Close()
        {
        }
    }
}

namespace iText.Layout.Element
{
    using iText.IO.Image;

    public interface IElement
    {
    }

    public interface IBlockElement : IElement
    {
    }

    public interface ILeafElement : IElement
    {
    }

    public class Text : iText.Layout.ElementPropertyContainer<Text>, ILeafElement
    {
        public Text(string text)
        {
            Value = text;
        }

        internal string Value { get; }
    }

    public class Image : iText.Layout.ElementPropertyContainer<Image>, ILeafElement
    {
        public Image(ImageData img)
        {
            Data = img;
        }

        public Image(iText.Kernel.Pdf.Xobject.PdfFormXObject xObject)
        {
            XObject = xObject;
        }

        internal ImageData Data { get; }

        /// <summary>The form XObject it shows, in place of image data.</summary>
        internal iText.Kernel.Pdf.Xobject.PdfFormXObject XObject { get; }
    }

    public abstract class BlockElement<T> : iText.Layout.ElementPropertyContainer<T>, IBlockElement where T : BlockElement<T>
    {
        internal List<IElement> Children { get; } = new();
    }

    public class Paragraph : BlockElement<Paragraph>
    {
        public Paragraph()
        {
        }

        public Paragraph(string text)
        {
            Add(text);
        }

        public Paragraph Add(string text) => Add(new Text(text));

        public Paragraph Add(ILeafElement element)
        {
            Children.Add(element);
            return this;
        }

        public Paragraph Add(IBlockElement element)
        {
            Children.Add(element);
            return this;
        }
    }

    public class Cell : BlockElement<Cell>
    {
        public Cell() : this(1, 1)
        {
        }

        public Cell(int rowspan, int colspan)
        {
            Rowspan = Math.Max(rowspan, 1);
            Colspan = Math.Max(colspan, 1);
        }

        internal int Rowspan { get; }
        internal int Colspan { get; }

        public Cell Add(IBlockElement element)
        {
            Children.Add(element);
            return this;
        }

        public Cell Add(Image element)
        {
            Children.Add(element);
            return this;
        }
    }

    public class Table : BlockElement<Table>
    {
        readonly int m_Columns;
        int m_Column;

        public Table(float[] pointColumnWidths)
        {
            m_Columns = Math.Max(pointColumnWidths.Length, 1);
            PointWidths = pointColumnWidths;
        }

        /// <summary>The widths given (a 0 leaves the column to its cells' SetWidth or to an equal share).</summary>
        internal float[] PointWidths { get; }

        /// <summary>The cells row by row.</summary>
        internal List<List<Cell>> Rows { get; } = new();

        internal int Columns => m_Columns;

        public Table UseAllAvailableWidth() => SetWidth(float.MaxValue);

        /// <summary>A cell goes into the current row, or starts a new one where the row has no room left.</summary>
        public Table AddCell(Cell cell)
        {
            // Only the colspans of the current row are counted here. iText also keeps free the
            // columns that rowspans from earlier rows take up in later rows.
            if (Rows.Count == 0 || m_Column + cell.Colspan > m_Columns)
            {
                Rows.Add(new List<Cell>());
                m_Column = 0;
            }
            Rows[^1].Add(cell);
            m_Column += cell.Colspan;
            return this;
        }

        public int GetNumberOfRows() => Rows.Count;
    }
}

namespace iText.Layout.Borders
{
    using iText.Kernel.Colors;

    public abstract class Border
    {
        /// <summary>No border at all, as in iText.</summary>
        public static readonly Border NO_BORDER = null;

        protected Border(Color color, float width)
        {
            Color = color;
            Width = width;
        }

        internal Color Color { get; }
        internal float Width { get; }
    }

    public class SolidBorder : Border
    {
        public SolidBorder(Color color, float width) : base(color, width)
        {
        }
    }

    public class DottedBorder : Border
    {
        public DottedBorder(Color color, float width) : base(color, width)
        {
        }
    }
}

namespace iText.Layout.Properties
{
    public enum TextAlignment
    {
        LEFT,
        CENTER,
        RIGHT,
        JUSTIFIED,
        JUSTIFIED_ALL
    }

    public enum VerticalAlignment
    {
        TOP,
        MIDDLE,
        BOTTOM
    }

    public enum HorizontalAlignment
    {
        LEFT,
        CENTER,
        RIGHT
    }
}
