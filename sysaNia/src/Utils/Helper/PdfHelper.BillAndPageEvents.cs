/*
 * Builds a bill PDF for an order with iText and holds the page event handlers that the invoice
 * uses as well. Bill lays a title, supplier and customer boxes, a numbered table of products with
 * counts and a signature block into an in-memory document, then returns its bytes. Header is
 * registered for START_PAGE and draws a logo row and a coloured bar on each new page. Footer,
 * declared partly here, is registered for END_PAGE. Its page-total form must be filled through
 * WriteTotal after all content is added and before the document is closed.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;


using iText.IO.Image;

using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Xobject;
using iText.Kernel.Colors;
using iText.Kernel.Events;
using iText.Kernel.Geom;

using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Layout.Borders;

using sysaNia.Models;

using Path = System.IO.Path;

namespace sysaNia.Utils.Helper
{
    public static partial class PdfHelper
    {
        /// <summary>
        /// Returns the finished PDF as bytes. langId selects the translation of every label through
        /// Translate.Get. order supplies the client data, the product lines and the order number
        /// that the footer prints.
        /// </summary>
        public static byte[] Bill(Guid langId, Order order)
        {
            // Font files are read from the system Fonts folder and fully embedded, so the PDF
            // carries its own glyphs; CreateFont throws when a file is missing, before any page is
            // built.
            string fontRegular = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibri.TTF");
            string fontItalic = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrii.TTF");
            string fontBold = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrib.TTF");
            string fontBoldItalic = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrib.TTF");

            PdfFont regular = PdfFontFactory.CreateFont(fontRegular, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
            PdfFont italic = PdfFontFactory.CreateFont(fontItalic, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
            PdfFont bold = PdfFontFactory.CreateFont(fontBold, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
            PdfFont boldItalic = PdfFontFactory.CreateFont(fontBoldItalic, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);

            // The delivery address is taken from the client's address list by matching
            // order.DeliveryAddress; when nothing matches, address is null and the address block
            // below becomes an empty string.
            var address = Address.GetList(order.ClientCode, order.ClientNumber, true).Where(x => x.Id == order.DeliveryAddress).FirstOrDefault();
            var products = Product.GetList().ToDictionary(x => x.Id, x => x);
            // CRLF splits the paragraph into three lines: the street, then postcode and city, then
            // the country name.
            string deliveryAddress = address != null ? $"{address.Street},\r\n{address.Postcode} {address.City},\r\n{address.Country.Name}" : string.Empty;

            // The writer, the PDF document and the layout document all write into this stream,
            // whose bytes are complete only after document.Close below.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                PdfWriter writer = new PdfWriter(memoryStream);
                PdfDocument pdfDocument = new PdfDocument(writer);

                Document document = new Document(pdfDocument);
                document.SetFont(regular);
                // Margins run top, right, bottom, left: 90 points on top and 60 at the bottom keep
                // the flowed content clear of the header and footer that the page events draw over
                // the same page.
                document.SetMargins(90f, 15f, 60f, 15f);

                // One handler instance serves every page. The footer also keeps the order number
                // and the shared page-total placeholder.
                Header header = new Header(langId);
                Footer footer = new Footer(langId, order, order.StringOrderNumber);
                // The handlers are registered before the first Add, because that call creates the
                // first page, which would otherwise get no header.
                pdfDocument.AddEventHandler(PdfDocumentEvent.START_PAGE, header);
                pdfDocument.AddEventHandler(PdfDocumentEvent.END_PAGE, footer);

                // The D8 format pads an integer Id to eight digits, so order 42 gets the title
                // suffix 00000042.
                document.Add(new Paragraph($"{Translate.Get(langId, "PDF_Bill_Title")} {order.Id:D8}").SetFont(bold).SetFontSize(18f).SetTextAlignment(TextAlignment.CENTER));

                // Top row of two boxes: supplier details on the left in a fixed 250-point cell,
                // customer details on the right.
                Table table = new Table(new float[2]).UseAllAvailableWidth().SetFontSize(10f);

                // The supplier texts come from translation keys, while the ICO and DIC values are
                // fixed in the code and are the same for every language.
                Cell cell = new Cell(1, 1)
                    .SetWidth(250f)
                    .SetPaddings(0f, 15f, 0f, 15f)
                    .SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1f))
                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Bill_Dodavatel")}:")
                        .SetMarginTop(18f)
                        .SetFont(bold)
                        .SetUnderline())
                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Bill_CyvotroTechnology")}")
                        .SetFont(bold)
                        .SetFontSize(14f)
                        .SetFontColor(new DeviceRgb(7, 116, 194)))
                    .Add(new Paragraph($@"{Translate.Get(langId, "PDF_Bill_CyvotroTechnology_Street")},
{Translate.Get(langId, "PDF_Bill_CyvotroTechnology_City")},
{Translate.Get(langId, "PDF_Bill_CyvotroTechnology_Country")}").SetMultipliedLeading(1f))
                    .Add(new Paragraph(@$"{Translate.Get(langId, "PDF_Bill_ICO")}: 12345678
{Translate.Get(langId, "PDF_Bill_DIC")}: CZ12345678")
                        .SetMarginTop(10f).SetMultipliedLeading(1f))
                    .Add(new Paragraph(@$"{Translate.Get(langId, "PDF_Bill_CompanyRegistration")}")
                        .SetMarginTop(10f)
                        .SetFontSize(8f).SetMultipliedLeading(1f));
                table.AddCell(cell);
                // The customer cell has zero padding and holds a nested one-column table whose
                // cell carries the 15-point side padding and the texts.
                cell = new Cell(1, 1)
                    .SetPadding(0f)
                    .SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1f)).Add(
                        new Table(new float[1]).UseAllAvailableWidth().SetMargin(0f)
                            .AddCell(new Cell(1, 1)
                                .SetPaddings(0f, 15f, 0f, 15f)
                                .SetBorder(Border.NO_BORDER)
                                .Add(new Paragraph($"{Translate.Get(langId, "PDF_Bill_Odberatel")}:").SetFont(bold).SetUnderline())
                                .Add(new Paragraph(order.ClientName).SetMarginTop(10f).SetFont(bold).SetFontSize(14f).SetMultipliedLeading(1f))
                                .Add(new Paragraph(deliveryAddress).SetMarginTop(10f).SetMultipliedLeading(1f))
                                .Add(new Paragraph(@$"{Translate.Get(langId, "PDF_Bill_ICO")}: {order.ClientIco}
{Translate.Get(langId, "PDF_Bill_DIC")}: {order.ClientDic}").SetMarginTop(10f).SetMultipliedLeading(1f))
                            ));
                table.AddCell(cell);
                document.Add(table);


                // The length of the header array also sets the table's column count, so a new
                // header adds a column.
                string[] headers = new string[] { Translate.Get(langId, "PDF_Bill_TableColNum"), Translate.Get(langId, "PDF_Bill_TableColName"), Translate.Get(langId, "PDF_Bill_TableColCount") };
                table = new Table(new float[headers.Length]).UseAllAvailableWidth()
                    .SetMarginTop(20f)
                    .SetFontSize(10f)
                    .SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1f));

                // Header cells are blue with white text, and the inner borders are white, so the
                // columns look divided by white lines. Only the first cell's left border and the
                // last cell's right border stay blue, matching the table frame. With three
                // headers, i = 0 gets blue left and white right, i = 1 white on both sides, and i
                // = 2 white left and blue right.
                for (int i = 0; i < headers.Length; i++)
                {
                    table.AddCell(new Cell().
                        SetBackgroundColor(new DeviceRgb(7, 116, 194)).
                        SetFontColor(new DeviceRgb(255, 255, 255)).
                        SetFont(bold).
                        SetTextAlignment(TextAlignment.CENTER).
                        SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1f)).
                        SetBorderLeft(i == 0 ? new SolidBorder(new DeviceRgb(7, 116, 194), 1f) : new SolidBorder(new DeviceRgb(255, 255, 255), 1f)).
                        SetBorderRight(i != headers.Length - 1 ? new SolidBorder(new DeviceRgb(255, 255, 255), 1f) : new SolidBorder(new DeviceRgb(7, 116, 194), 1f)).
                        Add(new Paragraph(headers[i]).SetMultipliedLeading(1f)));
                }

                // Each order line becomes a row of three cells. Rows alternate white for even i
                // and light blue for odd i, and the position printed is i + 1, so the first line
                // shows 1.
                for (int i = 0; i < order.Products.Count; i++)
                {
                    // ElementAt takes the items in the collection's enumeration order, and that
                    // order sets the row order.
                    OrderProduct product = order.Products.ElementAt(i);

                    table.AddCell(new Cell()
                        .SetBackgroundColor(i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1f))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .Add(new Paragraph($"{i + 1}").SetMultipliedLeading(1f)));
                    // The name is the translation of the key product_{ProductId}, passed through
                    // Translate.RemoveSpacialChars. No check against the product list is made
                    // here.
                    table.AddCell(new Cell()
                        .SetBackgroundColor(i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1f))
                        .Add(new Paragraph(Translate.RemoveSpacialChars(Translate.Get(langId, $"product_{product.ProductId}"))).SetMultipliedLeading(1f)));
                    table.AddCell(new Cell()
                        .SetBackgroundColor(i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1f))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .Add(new Paragraph($"{product.Count}").SetMultipliedLeading(1f)));
                }

                document.Add(table);

                // KeepTogether moves the whole signature table to the next page rather than
                // separating the stamp from its caption.
                table = new Table(new float[2])
                    .UseAllAvailableWidth()
                    .SetMarginTop(20f)
                    .SetKeepTogether(true);

                // An empty 350-point cell pushes the stamp image into the right column. The next
                // row repeats this layout with a dotted top border and the caption under the
                // stamp.
                table.AddCell(new Cell().SetWidth(350f).SetBorder(Border.NO_BORDER));
                table.AddCell(new Cell()
                    .SetBorder(Border.NO_BORDER)
                    .SetTextAlignment(TextAlignment.RIGHT)
                    .Add(new Image(PngSign)
                        .SetWidth(116f)
                        .SetHeight(116f)
                        .SetHorizontalAlignment(HorizontalAlignment.CENTER)));
                table.AddCell(new Cell().SetBorder(Border.NO_BORDER));
                table.AddCell(new Cell()
                    .SetBorder(Border.NO_BORDER)
                    .SetBorderTop(new DottedBorder(new DeviceRgb(7, 116, 194), 1f))
                    .SetTextAlignment(TextAlignment.CENTER)
                    .Add(new Paragraph($@"{Translate.Get(langId, "PDF_Bill_SignDesc")}
{Translate.Get(langId, "PDF_Bill_CyvotroTechnology")}").SetFont(italic).SetFontSize(8f).SetMultipliedLeading(1f)));

                document.Add(table);

                // Writes the page count into the footer placeholder once all content is laid out.
                // This must come before Close, which flushes the pages that reference the
                // placeholder.
                footer.WriteTotal(pdfDocument);

                // Close ends the last page and flushes the PDF into memoryStream. ToArray still
                // works on a MemoryStream after it has been closed.
                document.Close();
                return memoryStream.ToArray();
            }
        }


        /// <summary>
        /// Uses two decimals and the group separator of the current culture, so 1234.5 gives
        /// 1,234.50 under en-US, and the output changes with the machine's culture.
        /// </summary>
        static String FormatPrice(decimal value)
        {
            return value.ToString("N2", CultureInfo.CurrentCulture.NumberFormat);
        }


        /// <summary>
        /// Draws the page header at the top of each page it is registered for: a row with the logo
        /// and a right-aligned web line, then a full-width blue bar with translated white text.
        /// </summary>
        private class Header : IEventHandler
        {
            private Guid LangId;

            public Header(Guid langId)
            {
                LangId = langId;
            }

            public virtual void HandleEvent(Event @event)
            {
                // These fonts are created inside the handler on every page event, separately from
                // the fonts Bill creates.
                string fontRegular = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibri.TTF");
                string fontItalic = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrii.TTF");
                string fontBold = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrib.TTF");
                string fontBoldItalic = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibriz.TTF");

                PdfFont regular = PdfFontFactory.CreateFont(fontRegular, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
                PdfFont italic = PdfFontFactory.CreateFont(fontItalic, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
                PdfFont bold = PdfFontFactory.CreateFont(fontBold, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
                PdfFont boldItalic = PdfFontFactory.CreateFont(fontBoldItalic, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);

                PdfDocumentEvent docEvent = (PdfDocumentEvent)@event;
                PdfDocument pdf = docEvent.GetDocument();
                PdfPage page = docEvent.GetPage();
                Rectangle pageSize = page.GetPageSize();

                // The canvas covers the whole page rectangle, so table margins are measured from
                // the page's top edge. Its content is painted over the page together with the
                // flowed document.
                Canvas canvas = new Canvas(new PdfCanvas(page), pageSize);

                // Margins of 15 points on the top and sides place the logo row just inside the
                // page corner.
                Table table = new Table(new float[2]).UseAllAvailableWidth().SetMargins(15f, 15f, 0f, 15f);
                Cell cell = new Cell(1, 1);
                cell.Add(new Image(PdfHelper.PngLogo)
                    .SetMarginLeft(10f)
                    .SetWidth(105f)
                    .SetHeight(35f));
                cell.SetBorder(iText.Layout.Borders.Border.NO_BORDER);
                table.AddCell(cell);
                // The right cell is 450 points wide and 45 high with bottom alignment, so its text
                // sits at the bottom of the cell, next to the 35-point-high logo.
                cell = new Cell(1, 1).SetWidth(450f).SetHeight(45f);
                cell.Add(new Paragraph()
                    .SetMarginRight(10f).SetTextAlignment(TextAlignment.RIGHT)
                        .SetFont(boldItalic).SetFontSize(8f)
                        .Add(new Paragraph("www.vendor.example").SetMargin(0f)
                            .SetFontColor(new DeviceRgb(66, 139, 202))));
                cell.SetBorder(iText.Layout.Borders.Border.NO_BORDER);
                cell.SetVerticalAlignment(VerticalAlignment.BOTTOM);
                table.AddCell(cell);
                canvas.Add(table);

                // A second table on the same canvas flows directly below the logo row and forms a
                // full-width blue bar.
                table = new Table(new float[1]).UseAllAvailableWidth().SetMargins(0f, 15f, 0f, 15f);
                cell = new Cell(1, 1)
                    .SetPaddingLeft(10f)
                    .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                    .SetTextAlignment(TextAlignment.LEFT)
                    .SetVerticalAlignment(VerticalAlignment.MIDDLE)
                    .SetBackgroundColor(new DeviceRgb(66, 139, 202));
                cell.Add(new Paragraph($"{Translate.Get(LangId, "PDF_Proform_CyvotroTechnology")}")
                    .SetFont(bold).SetFontSize(7f).SetFontColor(new DeviceRgb(255, 255, 255)));
                table.AddCell(cell);
                canvas.Add(table);

                // Closing the canvas ends drawing on this page's content stream; every page event
                // builds a new canvas.
                canvas.Close();
            }
        }

        private partial class Footer : IEventHandler
        {
            /// <summary>
            /// side is the width and height of the square placeholder form created in the
            /// constructor.
            /// </summary>
            protected float side = 20f;
            protected float x = 300f;
            protected float y = 25f;
            protected float space = 4.5f;
            protected float descent = 3f;

            Guid LangId;
            Order Order;
            string FooterNumber;

            /// <summary>
            /// One form XObject is shared by every footer. Each page draws a reference to it, and
            /// WriteTotal fills it once at the end, so every page shows the final total.
            /// </summary>
            PdfFormXObject placeholder;

            public Footer(Guid langId, Order order, string footerNumber)
            {
                LangId = langId;
                Order = order;
                FooterNumber = footerNumber;

                // The form's 20×20 bounding box clips whatever is drawn into it; that leaves room
                // for a few digits at size 8.
                placeholder = new PdfFormXObject(new Rectangle(0, 0, side, side));
            }
        }
    }
}
