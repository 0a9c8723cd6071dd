/*
 * Draws the page footer for the bill and invoice PDFs and adds the total page count afterwards.
 * HandleEvent runs as each page ends: it paints a blue bar with a web line, then a three-column
 * row. The row holds the issuer label, the page counter, and the footer number given to the
 * constructor. The page counter reads "Page n / " followed by the shared placeholder form.
 * WriteTotal is called once after all content is added and writes the page count into that
 * placeholder, so the reference on every page shows the final value.
 */
using sysaNia.Models;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace sysaNia.Utils.Helper
{
    public static partial class PdfHelper
    {
        private partial class Footer : IEventHandler
        {
            public virtual void HandleEvent(Event @event)
            {
                string fontCalibriPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibri.TTF");
                string fontCalibriItalicPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrii.TTF");
                string fontCalibriBoldPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrib.TTF");
                string fontCalibriBoldItalicPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrib.TTF");
                _ = PdfFontFactory.CreateFont(fontCalibriPath, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
                _ = PdfFontFactory.CreateFont(fontCalibriItalicPath, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
                PdfFont fontCalibriBold = PdfFontFactory.CreateFont(fontCalibriBoldPath, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
                _ = PdfFontFactory.CreateFont(fontCalibriBoldItalicPath, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);

                PdfDocumentEvent docEvent = (PdfDocumentEvent)@event;
                PdfDocument pdf = docEvent.GetDocument();
                PdfPage page = docEvent.GetPage();
                // The page's 1-based position in the document, printed as the current page number.
                int pageNumber = pdf.GetPageNumber(page);
                Rectangle pageSize = page.GetPageSize();
                Canvas canvas = new(new PdfCanvas(page), pageSize);

                // The top margin of 790 is measured from the top of the canvas. On iText's default
                // A4 page of 842 points, the bar therefore starts about 52 points above the bottom
                // edge, inside the 60-point bottom margin the documents reserve.
                Table table = new Table(new float[1])
                    .UseAllAvailableWidth()
                    .SetMargins(790, 15, 0, 15);
                Cell cell = new Cell(1, 1).SetPaddingLeft(10)
                    .SetBorder(Border.NO_BORDER)
                    .SetTextAlignment(TextAlignment.RIGHT)
                    .SetVerticalAlignment(VerticalAlignment.MIDDLE)
                    .SetBackgroundColor(new iText.Kernel.Colors.DeviceRgb(66, 139, 202));

                cell.Add(new Paragraph("www.prirolia.example").SetPaddingRight(10).SetFont(fontCalibriBold).SetFontSize(7).SetFontColor(new iText.Kernel.Colors.DeviceRgb(255, 255, 255)));

                table.AddCell(cell);
                canvas.Add(table);

                // Three columns of 188 points directly below the bar: the issuer on the left, the
                // page counter in the centre, the footer number on the right.
                table = new Table(new float[3])
                   .UseAllAvailableWidth()
                   .SetMargins(0, 15, 0, 15)
                   .SetFontSize(8);

                cell = new Cell(1, 1).SetWidth(188).SetPaddingLeft(10)
                    .SetBorder(Border.NO_BORDER)
                    .SetTextAlignment(TextAlignment.LEFT)
                    .SetVerticalAlignment(VerticalAlignment.MIDDLE);
                cell.Add(new Paragraph(Translate.Get(LangId, "PDF_Proform_Vystavil") + ": " + Translate.Get(LangId, "PDF_Proform_INTERNET")));
                table.AddCell(cell);

                cell = new Cell(1, 1).SetWidth(188)
                    .SetBorder(Border.NO_BORDER)
                    .SetTextAlignment(TextAlignment.CENTER)
                    .SetVerticalAlignment(VerticalAlignment.MIDDLE);
                // The placeholder goes in as an image, so the total can be filled in later without
                // laying out the page again; on page 2 of 3 the counter reads 2 / 3 once
                // WriteTotal has run.
                cell.Add(new Paragraph()
                    .Add(Translate.Get(LangId, "PDF_Proform_Page") + ": ")
                    .Add(pageNumber.ToString())
                    .Add(" / ")
                    .Add(new Image(placeholder)));
                table.AddCell(cell);

                cell = new Cell(1, 1).SetWidth(188).SetPaddingRight(10)
                    .SetBorder(Border.NO_BORDER)
                    .SetTextAlignment(TextAlignment.RIGHT)
                    .SetVerticalAlignment(VerticalAlignment.MIDDLE);
                cell.Add(new Paragraph(Translate.Get(LangId, "PDF_Proform_FooterProform") + ": " + FooterNumber));
                table.AddCell(cell);

                canvas.Add(table);
                canvas.Close();

            }

            public void WriteTotal(PdfDocument pdf)
            {
                // Draws the page count at size 8 at the form's origin. The last page already
                // exists at this point and is counted, although document.Close, which finishes it,
                // is still to come.
                new Canvas(placeholder, pdf).ShowTextAligned(new Paragraph(pdf.GetNumberOfPages().ToString()).SetFontSize(8), 0, 0, TextAlignment.LEFT).Close();
            }
        }
    }
}
