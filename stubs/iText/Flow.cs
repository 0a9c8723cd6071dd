/*
 * Part of the stand-in for iText 7 (not served by any registry here): a plain layout of the
 * elements of Layout.cs into pieces (lines of text, table rows, images, blank space) that the
 * Document puts on its pages and a Canvas on its area. The drawing is handed on to PDFsharp
 * 6.2.4 (MIT), which writes the PDF. No layout engine beyond that: word wrapping, tables with
 * columns side by side, inline nested paragraphs and images, borders and backgrounds.
 */
namespace iText.Layout
{
    using System.Text.RegularExpressions;
    using iText.Kernel.Colors;
    using iText.Kernel.Font;
    using iText.Layout.Borders;
    using iText.Layout.Element;
    using iText.Layout.Properties;
    using PdfSharp.Drawing;

    /// <summary>Draws laid-out content with its top left at (x, top), in points from the page's top left.</summary>
    internal delegate void Painter(XGraphics g, double x, double top);

    /// <summary>A slice of laid-out content; a piece with no painter is blank space.</summary>
    internal sealed record Piece(double Height, Painter Paint);

    /// <summary>The properties a child takes from its parent, as in iText.</summary>
    internal sealed class Style
    {
        internal PdfFont Font;
        internal float Size = 12;
        internal Color Color;
        internal TextAlignment Align;
        internal bool Underline;

        internal Style With(IPropertyBag element)
        {
            var s = (Style)MemberwiseClone();
            var p = element.Properties;
            if (p.TryGetValue("Font", out var font) && font != null) s.Font = (PdfFont)font;
            if (p.TryGetValue("FontSize", out var size)) s.Size = (float)size;
            if (p.TryGetValue("FontColor", out var color)) s.Color = (Color)color;
            if (p.TryGetValue("TextAlignment", out var align)) s.Align = (TextAlignment)align;
            if (p.TryGetValue("Underline", out var underline)) s.Underline = (bool)underline;
            return s;
        }
    }

    internal sealed class Flow
    {
        static readonly Border CellBorder = new SolidBorder(new DeviceRgb(0, 0, 0), 0.5f);

        readonly iText.Kernel.Pdf.PdfDocument m_Pdf;
        readonly XGraphics m_Measure = XGraphics.CreateMeasureContext(new XSize(595, 842), XGraphicsUnit.Point, XPageDirection.Downwards, null);

        internal Flow(iText.Kernel.Pdf.PdfDocument pdf)
        {
            m_Pdf = pdf;
        }

        record struct Sides(double T, double R, double B, double L);

        abstract record Run;
        sealed record Word(string Text, Style S, double Rise) : Run;
        sealed record Gap(double W) : Run;
        sealed record Box(double W, double H, Painter Paint) : Run;
        sealed record Break(float Size) : Run;

        sealed class Line
        {
            internal readonly List<(Run R, double X, double W)> Items = new();
            internal double Width;
            internal readonly float Size;

            internal Line(float size)
            {
                Size = size;
            }
        }

        internal List<Piece> Block(IElement element, double width, Style parent) => element switch
        {
            Paragraph p => ParagraphPieces(p, width, parent.With(p)),
            Table t => TablePieces(t, width, parent.With(t)),
            Image i => ImagePieces(i, width),
            _ => new List<Piece>()
        };

        internal static Piece Stack(IEnumerable<Piece> pieces)
        {
            var list = pieces.ToList();
            return new Piece(list.Sum(x => x.Height), (g, x, top) =>
            {
                foreach (var piece in list)
                {
                    piece.Paint?.Invoke(g, x, top);
                    top += piece.Height;
                }
            });
        }

        /// <summary>The width the paragraph takes on one line (with its margins and paddings), for ShowTextAligned.</summary>
        internal double NaturalWidth(Paragraph p, Style parent)
        {
            Sides m = Edges(p, "Margin", 4, 0), pad = Edges(p, "Padding", 0, 0);
            return Lines(p, 1e6, parent.With(p)).Select(x => x.Width).DefaultIfEmpty(0).Max() + m.L + m.R + pad.L + pad.R;
        }

        static Piece Space(double height) => new(height, null);

        static Sides Edges(IPropertyBag e, string name, double topBottom, double leftRight)
        {
            double Get(string side, double dflt) => e.Properties.TryGetValue(name + side, out var v) ? (float)v : dflt;
            return new Sides(Get("Top", topBottom), Get("Right", leftRight), Get("Bottom", topBottom), Get("Left", leftRight));
        }

        List<Piece> ParagraphPieces(Paragraph p, double width, Style s)
        {
            Sides m = Edges(p, "Margin", 4, 0), pad = Edges(p, "Padding", 0, 0);
            double inner = width - m.L - m.R - pad.L - pad.R;
            // Leading that is not set is 1.2 times each line's largest font size in this stub,
            // where iText's Paragraph defaults to a multiplied leading of 1.35.
            float leading = p.Get<float?>("Leading") ?? 1.2f;
            var lines = Lines(p, inner, s).Select(x => LinePiece(x, inner, s, leading)).ToList();

            var result = new List<Piece> { Space(m.T) };
            if (p.Properties.Keys.Any(k => k.StartsWith("Border") || k == "BackgroundColor"))
            {
                var body = Stack(lines);
                double w = width - m.L - m.R, h = pad.T + body.Height + pad.B;
                result.Add(new Piece(h, (g, x, top) =>
                {
                    Background(g, p, x + m.L, top, w, h);
                    body.Paint(g, x + m.L + pad.L, top + pad.T);
                    Borders(g, p, x + m.L, top, w, h, null);
                }));
            }
            else
            {
                result.Add(Space(pad.T));
                result.AddRange(lines.Select(line => new Piece(line.Height, (g, x, top) => line.Paint?.Invoke(g, x + m.L + pad.L, top))));
                result.Add(Space(pad.B));
            }
            result.Add(Space(m.B));
            return result.Where(x => x.Height > 0 || x.Paint != null).ToList();
        }

        /// <summary>The paragraph's texts, images and nested paragraphs in a row, as words, spaces and boxes.</summary>
        void Flatten(Paragraph p, Style s, double width, List<Run> runs)
        {
            foreach (var child in p.Children)
            {
                switch (child)
                {
                    case Text t:
                        var ts = s.With(t);
                        var parts = t.Value.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
                        for (int i = 0; i < parts.Length; i++)
                        {
                            if (i > 0)
                                runs.Add(new Break(ts.Size));
                            foreach (Match word in Regex.Matches(parts[i], @"\s+|\S+"))
                                runs.Add(new Word(word.Value, ts, t.Get<float?>("TextRise") ?? 0));
                        }
                        break;
                    case Paragraph q:
                        Sides qm = Edges(q, "Margin", 0, 0), qp = Edges(q, "Padding", 0, 0);
                        runs.Add(new Gap(qm.L + qp.L));
                        Flatten(q, s.With(q), width, runs);
                        runs.Add(new Gap(qp.R + qm.R));
                        break;
                    case Image image when image.XObject != null:
                        var form = image.XObject;
                        runs.Add(new Box(form.BBox.Width, form.BBox.Height, form.Place));
                        break;
                    case Image image:
                        var im = Edges(image, "Margin", 0, 0);
                        var (img, w, h) = Picture(image, width - im.L - im.R);
                        runs.Add(new Box(im.L + w + im.R, h, (g, x, top) => g.DrawImage(img, x + im.L, top, w, h)));
                        break;
                    case IBlockElement block:
                        var body = Stack(Block(block, width, s));
                        runs.Add(new Box(width, body.Height, body.Paint));
                        break;
                }
            }
        }

        List<Line> Lines(Paragraph p, double width, Style s)
        {
            var runs = new List<Run>();
            Flatten(p, s, width, runs);
            var lines = new List<Line>();
            if (runs.Count == 0)
                return lines;
            var line = new Line(s.Size);
            lines.Add(line);
            foreach (var run in runs)
            {
                if (run is Break b)
                {
                    End(line);
                    lines.Add(line = new Line(b.Size));
                    continue;
                }
                bool space = run is Word sp && char.IsWhiteSpace(sp.Text[0]);
                if (space && line.Items.Count == 0)
                    continue;
                if (!space && line.Items.Count > 0 && line.Width + Width(run) > width)
                {
                    End(line);
                    lines.Add(line = new Line(s.Size));
                }
                if (run is Word word && !space)
                {
                    string text = word.Text; // a word longer than the line is cut where it must
                    while (line.Items.Count == 0 && text.Length > 1 && Measure(text, word.S) > width)
                    {
                        int n = text.Length - 1;
                        while (n > 1 && Measure(text[..n], word.S) > width)
                            n--;
                        Add(line, word with { Text = text[..n] });
                        lines.Add(line = new Line(s.Size));
                        text = text[n..];
                    }
                    Add(line, word with { Text = text });
                }
                else
                    Add(line, run);
            }
            End(line);
            return lines;
        }

        /// <summary>Adds a run to the line; words of one text go together into one string.</summary>
        void Add(Line line, Run run)
        {
            if (run is Word w && line.Items.Count > 0 && line.Items[^1].R is Word last && last.S == w.S && last.Rise == w.Rise)
            {
                var merged = last with { Text = last.Text + w.Text };
                double width = Width(merged);
                line.Width += width - line.Items[^1].W;
                line.Items[^1] = (merged, line.Items[^1].X, width);
                return;
            }
            double runWidth = Width(run);
            line.Items.Add((run, line.Width, runWidth));
            line.Width += runWidth;
        }

        /// <summary>Drops the spaces at the end of a line.</summary>
        void End(Line line)
        {
            if (line.Items.Count == 0 || line.Items[^1].R is not Word w || w.Text.TrimEnd() == w.Text)
                return;
            var trimmed = w with { Text = w.Text.TrimEnd() };
            double width = Width(trimmed);
            line.Width += width - line.Items[^1].W;
            if (trimmed.Text.Length == 0)
                line.Items.RemoveAt(line.Items.Count - 1);
            else
                line.Items[^1] = (trimmed, line.Items[^1].X, width);
        }

        Piece LinePiece(Line line, double width, Style s, float leading)
        {
            double size = line.Items.Where(x => x.R is Word).Select(x => (double)((Word)x.R).S.Size).DefaultIfEmpty(line.Size).Max();
            // The ascent is a fixed 0.8 of the font size plus half the extra leading, and the
            // descent is the rest; iText takes ascender and descender from the font's own metrics
            // instead.
            double lead = size * leading, ascent = size * 0.8 + (lead - size) / 2, descent = lead - ascent;
            ascent = Math.Max(ascent, line.Items.Select(x => x.R is Box b ? b.H : 0).DefaultIfEmpty(0).Max());
            // Only CENTER and RIGHT move a line here; every other alignment, JUSTIFIED included,
            // leaves it flush left, unlike iText, which stretches justified lines to the full
            // width.
            double offset = s.Align switch
            {
                TextAlignment.CENTER => (width - line.Width) / 2,
                TextAlignment.RIGHT => width - line.Width,
                _ => 0
            };
            return new Piece(ascent + descent, (g, x, top) =>
            {
                double baseline = top + ascent;
                foreach (var (run, at, w) in line.Items)
                {
                    double left = x + offset + at;
                    if (run is Box box)
                        box.Paint(g, left, baseline - box.H);
                    else if (run is Word word && word.Text.Trim().Length > 0)
                    {
                        g.DrawString(word.Text, Font(word.S), new XSolidBrush(ToX(word.S.Color)), left, baseline - word.Rise, XStringFormats.BaseLineLeft);
                        if (word.S.Underline)
                            g.DrawLine(new XPen(ToX(word.S.Color), word.S.Size / 16), left, baseline + word.S.Size / 8, left + w, baseline + word.S.Size / 8);
                    }
                }
            });
        }

        double Width(Run run) => run switch
        {
            Word w => Measure(w.Text, w.S),
            Gap gap => gap.W,
            Box box => box.W,
            _ => 0
        };

        double Measure(string text, Style s) => m_Measure.MeasureString(text, Font(s)).Width;

        /// <summary>
        /// A text with no font set throws here, unlike iText, which falls back to Helvetica.
        /// </summary>
        static XFont Font(Style s) => (s.Font ?? throw new InvalidOperationException(
            "iText stand-in: no font for this text; set one with SetFont on the document or the element")).Get(s.Size);

        /// <summary>The image and its size: SetWidth/SetHeight where given (the other side keeps the ratio), else its own.</summary>
        (XImage Image, double W, double H) Picture(Image image, double width)
        {
            var img = m_Pdf.Image(image.Data);
            float? sw = image.Get<float?>("Width"), sh = image.Get<float?>("Height");
            double w = sw ?? (sh.HasValue ? img.PointWidth * sh.Value / img.PointHeight : img.PointWidth);
            double h = sh ?? (sw.HasValue ? img.PointHeight * sw.Value / img.PointWidth : img.PointHeight);
            if (w > width && width > 0)
                (w, h) = (width, h * width / w);
            return (img, w, h);
        }

        List<Piece> ImagePieces(Image image, double width)
        {
            var m = Edges(image, "Margin", 0, 0);
            var (img, w, h) = Picture(image, width - m.L - m.R);
            double free = width - m.L - m.R - w;
            double offset = image.Get<HorizontalAlignment?>("HorizontalAlignment") switch
            {
                HorizontalAlignment.CENTER => free / 2,
                HorizontalAlignment.RIGHT => free,
                _ => 0
            };
            return new List<Piece> { Space(m.T), new Piece(h, (g, x, top) => g.DrawImage(img, x + m.L + offset, top, w, h)), Space(m.B) };
        }

        List<Piece> TablePieces(Table t, double width, Style s)
        {
            var m = Edges(t, "Margin", 0, 0);
            double tableWidth = Math.Min(width - m.L - m.R, t.Get<float?>("Width") ?? float.MaxValue);
            var columns = Columns(t, tableWidth);
            var result = new List<Piece> { Space(m.T) };
            result.AddRange(t.Rows.Select(row => RowPiece(row, columns, s, m.L)));
            result.Add(Space(m.B));
            return result;
        }

        /// <summary>Column widths: given ones (table or cells' SetWidth), the rest shares what is left; all scaled to the width.</summary>
        static double[] Columns(Table t, double width)
        {
            var w = new double[t.Columns];
            for (int i = 0; i < w.Length && i < t.PointWidths.Length; i++)
                w[i] = t.PointWidths[i];
            foreach (var row in t.Rows)
            {
                int col = 0;
                foreach (var cell in row)
                {
                    if (cell.Colspan == 1 && col < w.Length && w[col] <= 0 && cell.Get<float?>("Width") is float cw)
                        w[col] = cw;
                    col += cell.Colspan;
                }
            }
            int unknown = w.Count(x => x <= 0);
            double known = w.Where(x => x > 0).Sum(), rest = width - known;
            double share = unknown == 0 ? 0 : rest > 10 * unknown ? rest / unknown : known > 0 ? known / (w.Length - unknown) : width / w.Length;
            for (int i = 0; i < w.Length; i++)
                if (w[i] <= 0)
                    w[i] = share;
            double sum = w.Sum();
            return w.Select(x => sum > 0 ? x * width / sum : 0).ToArray();
        }

        Piece RowPiece(List<Cell> row, double[] columns, Style s, double dx)
        {
            var cells = new List<(Cell C, double X, double W, Sides Pad, Piece Body)>();
            double x = dx, height = 0;
            int col = 0;
            foreach (var cell in row)
            {
                double w = columns.Skip(col).Take(cell.Colspan).Sum();
                col += cell.Colspan;
                var pad = Edges(cell, "Padding", 2, 2);
                var style = s.With(cell);
                var body = Stack(cell.Children.SelectMany(e => Block(e, w - pad.L - pad.R, style)));
                height = Math.Max(height, Math.Max(pad.T + body.Height + pad.B, cell.Get<float?>("Height") ?? 0));
                cells.Add((cell, x, w, pad, body));
                x += w;
            }
            return new Piece(height, (g, left, top) =>
            {
                foreach (var (cell, cx, w, pad, body) in cells)
                {
                    double free = height - pad.T - body.Height - pad.B;
                    double offset = cell.Get<VerticalAlignment?>("VerticalAlignment") switch
                    {
                        VerticalAlignment.MIDDLE => free / 2,
                        VerticalAlignment.BOTTOM => free,
                        _ => 0
                    };
                    Background(g, cell, left + cx, top, w, height);
                    body.Paint(g, left + cx + pad.L, top + pad.T + offset);
                }
                foreach (var (cell, cx, w, _, _) in cells)
                    Borders(g, cell, left + cx, top, w, height, CellBorder);
            });
        }

        static void Background(XGraphics g, IPropertyBag e, double x, double y, double w, double h)
        {
            if (e.Properties.TryGetValue("BackgroundColor", out var c) && c is Color color)
                g.DrawRectangle(new XSolidBrush(ToX(color)), x, y, w, h);
        }

        static void Borders(XGraphics g, IPropertyBag e, double x, double y, double w, double h, Border dflt)
        {
            Edge(g, Side(e, "Top", dflt), x, y, x + w, y);
            Edge(g, Side(e, "Right", dflt), x + w, y, x + w, y + h);
            Edge(g, Side(e, "Bottom", dflt), x, y + h, x + w, y + h);
            Edge(g, Side(e, "Left", dflt), x, y, x, y + h);
        }

        static Border Side(IPropertyBag e, string side, Border dflt)
            => e.Properties.TryGetValue("Border" + side, out var b) || e.Properties.TryGetValue("Border", out b) ? (Border)b : dflt;

        static void Edge(XGraphics g, Border b, double x1, double y1, double x2, double y2)
        {
            if (b == null || b.Width <= 0)
                return;
            var pen = new XPen(ToX(b.Color), b.Width);
            // Any border other than a DottedBorder is drawn as a plain solid line in this stub,
            // whereas iText draws its dashed, double and other border kinds with their own
            // patterns.
            if (b is DottedBorder)
                pen.DashStyle = XDashStyle.Dot;
            g.DrawLine(pen, x1, y1, x2, y2);
        }

        static XColor ToX(Color c) => c == null ? XColors.Black : XColor.FromArgb(c.R, c.G, c.B);
    }
}
