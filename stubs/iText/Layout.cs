/*
 * Stand-in for the layout part of iText 7 (not served by any registry here): the elements,
 * borders and properties that PdfHelper calls, no more. Every element keeps what it is given
 * (its text, children and properties); the Document lays the content onto pages, calling the
 * page-start and page-end handlers of each page, when it closes.
 */
namespace iText.Layout
{
    using iText.Kernel.Colors;
    using iText.Kernel.Font;
    using iText.Kernel.Geom;
    using iText.Kernel.Pdf;
    using iText.Kernel.Pdf.Canvas;
    using iText.Layout.Borders;
    using iText.Layout.Element;
    using iText.Layout.Properties;

    /// <summary>An element put on a page: in the flow, or at a point (x, y from the bottom left).</summary>
    internal record Placed(IElement Element, float? X = null, float? Y = null);

    public abstract class ElementPropertyContainer<T> where T : ElementPropertyContainer<T>
    {
        internal Dictionary<string, object> Properties { get; } = new();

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
        readonly List<Placed> m_Content = new();
        readonly List<(Placed Item, int PageNumber)> m_Aligned = new();

        public Document(PdfDocument pdfDoc)
        {
            m_Pdf = pdfDoc;
        }

        public Document Add(IBlockElement element)
        {
            m_Content.Add(new Placed(element));
            return this;
        }

        public Document Add(Image image)
        {
            m_Content.Add(new Placed(image));
            return this;
        }

        public Document ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment textAlign, VerticalAlignment vertAlign, float radAngle)
        {
            m_Aligned.Add((new Placed(p, x, y), pageNumber));
            return this;
        }

        public void Close()
        {
            PdfPage page = m_Pdf.AddNewPage();
            m_Pdf.Fire(iText.Kernel.Events.PdfDocumentEvent.START_PAGE, page);
            page.Content.AddRange(m_Content);
            page.Content.AddRange(m_Aligned.Select(x => x.Item));
            m_Pdf.Fire(iText.Kernel.Events.PdfDocumentEvent.END_PAGE, page);
        }
    }

    public class Canvas
    {
        readonly PdfCanvas m_Canvas;

        public Canvas(PdfCanvas pdfCanvas, Rectangle rootArea)
        {
            m_Canvas = pdfCanvas;
        }

        public Canvas Add(IBlockElement element)
        {
            m_Canvas.Page.Content.Add(new Placed(element));
            return this;
        }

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

        internal ImageData Data { get; }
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
        }

        /// <summary>The cells row by row.</summary>
        internal List<List<Cell>> Rows { get; } = new();

        internal int Columns => m_Columns;

        public Table UseAllAvailableWidth() => SetWidth(float.MaxValue);

        /// <summary>A cell goes into the current row, or starts a new one where the row has no room left.</summary>
        public Table AddCell(Cell cell)
        {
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
