/*
 * Builds a proforma invoice PDF for one order with iText and returns the finished file as a byte
 * array. Proform first loads fonts and looks up the order's currency, billing address and
 * payment-type labels. It then lays out a supplier and customer panel, an item table that can gain
 * delivery and cash-on-delivery rows, a totals block and a signature block. Header and Footer
 * page-event handlers draw on each page. RegisterProformNumber is called before anything reads
 * StringProformNumber, and the footer's WriteTotal runs after the last content but before the
 * document is closed.
 */
using sysaNia.Models;
using iText.Kernel.Events;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace sysaNia.Utils.Helper;

public static partial class PdfHelper
{
    /// <summary>
    /// Makes one call to order.RegisterProformNumber, so each call acts on the order as well as
    /// rendering it. All text labels are looked up through Translate.Get with langId, and all
    /// amounts are shown with currency.Symbol.
    /// </summary>
    public static byte[] Proform(Guid langId, Order order)
    {
        // Font paths point into the system fonts folder, so these files must exist on the machine
        // that renders. A missing file makes CreateFont fail before any PDF is started.
        var calibriTtf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibri.TTF");
        var calibriiTtf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrii.TTF");
        var calibribTtf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrib.TTF");
        var calibribiTtf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrib.TTF");
        // FORCE_EMBEDDED puts the font data inside the PDF, so the output does not depend on fonts
        // installed where it is opened.
        var mainFont = PdfFontFactory.CreateFont(calibriTtf, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
        var subTextFont = PdfFontFactory.CreateFont(calibriiTtf, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
        var boldFont = PdfFontFactory.CreateFont(calibribTtf, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
        var boldItalicsFont = PdfFontFactory.CreateFont(calibribiTtf, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);

        // Must stay ahead of the title, the Footer constructor and the info panel, because each of
        // them reads order.StringProformNumber.
        order.RegisterProformNumber();
        
        // The currency feeds three things: the bank details text, the symbol after every amount,
        // and the rate used to convert the discount further down.
        var currency = Currency.Get(order.CurrencyId);
        // The client's address list is filtered to the one whose Id matches order.BillAddress. If
        // nothing matches, address is null and the customer block prints an empty address.
        var address = Address.GetList(order.ClientCode, order.ClientNumber, true).Where(x => x.Id == order.BillAddress).FirstOrDefault();
        var products = Product.GetList().ToDictionary(x => x.Id, x => x);

        // CRLF breaks put street, postcode with city, and country on separate lines inside one
        // paragraph.
        var formattedAddress = address != null ? $"{address.Street},\r\n{address.Postcode} {address.City},\r\n{address.Country.Name}" : string.Empty;
        
        // Only payment types 1 to 3 have labels. Any other order.PaymentType is printed as the
        // literal "Unknown" in the info panel.
        var paymentTypes = new Dictionary<int, string>
        {
            { 1, Translate.Get(langId, "PDF_Proform_PaymentType_COD") },
            { 2, Translate.Get(langId, "PDF_Proform_PaymentType_Card") },
            { 3, Translate.Get(langId, "PDF_Proform_PaymentType_Bank") }
        };
        
        // PdfWriter writes into this MemoryStream. Calling ToArray after document.Close still
        // works, because a MemoryStream keeps its buffer readable after it is closed.
        using (var stream = new MemoryStream())
        {
            var pdfDocument = new PdfDocument(new PdfWriter(stream));
            var document = new Document(pdfDocument);
            // Sets the default font for every element that does not call SetFont itself.
            document.SetFont(mainFont);

            // iText margin order is top, right, bottom, left, so body content starts 90 points
            // from the top edge and stops 60 points above the bottom edge.
            document.SetMargins(90, 15, 60, 15);
            
            // Both handlers are registered before any content is added, because START_PAGE for the
            // first page fires when the first element is laid out. Registering them later would
            // leave page one without a header.
            Header pageEventHeader = new Header(langId);
            // The footer gets the order and its number. The same instance is used again at the end
            // for WriteTotal, so it must stay in this variable.
            Footer pageEventFooter = new Footer(langId, order, order.StringProformNumber);
            pdfDocument.AddEventHandler(PdfDocumentEvent.START_PAGE, pageEventHeader);
            pdfDocument.AddEventHandler(PdfDocumentEvent.END_PAGE, pageEventFooter);

            
            // Centered 18-point bold title made of the translated title followed by the proforma
            // number.
            document.Add(new Paragraph($"{Translate.Get(langId, "PDF_Proform_Title")} {order.StringProformNumber}")
                .SetFont(boldFont)
                .SetFontSize(18)
                .SetTextAlignment(TextAlignment.CENTER));
                
            // The two columns have zero relative widths. UseAllAvailableWidth spreads them across
            // the page, and the left cell's SetWidth(250) then fixes the supplier panel's width.
            Table infoTable = new Table(new float[2]).UseAllAvailableWidth().SetFontSize(10);
            
            // The supplier panel is made of translated name and address keys, fixed registration
            // numbers, bank details from GetBankDetails for the order's currency, and a small
            // registration note. Each paragraph after the heading uses a top margin of 10 to
            // separate the groups.
            Cell infoCell = new Cell(1, 1).SetWidth(250).SetPaddings(0, 15, 0, 15).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                new Paragraph($"{Translate.Get(langId, "PDF_Proform_Dodavatel")}:")
                    .SetMarginTop(18).SetFont(boldFont).SetUnderline()
            ).Add(
                new Paragraph($"{Translate.Get(langId, "PDF_Proform_CyvotroTechnology")}")
                    .SetFont(boldFont).SetFontSize(14).SetFontColor(new DeviceRgb(7, 116, 194))
            ).Add(
                new Paragraph($"{Translate.Get(langId, "PDF_Proform_CyvotroTechnology_Street")},\r\n" +
                              $"{Translate.Get(langId, "PDF_Proform_CyvotroTechnology_City")},\r\n" +
                              $"{Translate.Get(langId, "PDF_Proform_CyvotroTechnology_Country")}").
                    SetMultipliedLeading(1f)
            ).Add(
                new Paragraph($"{Translate.Get(langId, "PDF_Proform_ICO")}: 12345678\r\n" +
                              $"{Translate.Get(langId, "PDF_Proform_DIC")}: CZ12345678")
                    .SetMarginTop(10).SetMultipliedLeading(1)
            ).Add(
                new Paragraph($"{Translate.Get(langId, "PDF_Proform_BankovniSpojeni")}: " + GetBankDetails(currency))
                    .SetMarginTop(10).SetMultipliedLeading(1)
            ).Add(
                new Paragraph($"{Translate.Get(langId, "PDF_Proform_CompanyRegistration")}")
                    .SetMarginTop(10).SetFontSize(8).SetMultipliedLeading(1)
            );
            // First cell of the two-column row. The right-hand panel built next fills the second
            // column.
            infoTable.AddCell(infoCell);
            // The right panel is a one-column nested table with five stacked cells: proforma
            // number, customer block, payment method, creation date and payment date. Each
            // label/value pair is its own borderless two-column table, so the label sits left and
            // the value is right-aligned within the same padding. The customer cell's top and
            // bottom borders are 2 points thick, while its neighbours use 1 point. order.Created
            // must have a value, because .Value throws when it is null; order.Paid prints as empty
            // while it has no value.
            infoCell = new Cell(1, 1).SetPadding(0).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                    new Table(new float[1]).UseAllAvailableWidth().SetMargin(0).AddCell( 
                            new Cell(1, 1).SetPaddings(0, 15, 0, 15).SetBorder(Border.NO_BORDER).SetBorderBottom(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                                    new Table(new float[2]).UseAllAvailableWidth().SetPadding(0).SetMargin(0).AddCell(
                                            new Cell(1, 1).SetPadding(0).SetMargin(0).SetBorder(Border.NO_BORDER).Add(
                                                    new Paragraph($"{Translate.Get(langId, "PDF_Proform_ProformNumber")}:").SetFont(boldFont)
                                            )
                                    ).AddCell(
                                            new Cell().SetPadding(0).SetMargin(0).SetBorder(Border.NO_BORDER).Add(
                                                    new Paragraph(order.StringProformNumber).SetFont(boldFont).SetTextAlignment(TextAlignment.RIGHT)
                                            )
                                    )
                            )
                    ).AddCell(
                            new Cell(1, 1).SetPaddings(0, 15, 0, 15).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetBorderTop(new SolidBorder(new DeviceRgb(7, 116, 194), 2)).SetBorderBottom(new SolidBorder(new DeviceRgb(7, 116, 194), 2)).Add(
                                    new Paragraph($"{Translate.Get(langId, "PDF_Proform_Odberatel")}:").SetFont(boldFont).SetUnderline()
                            ).Add(
                                    new Paragraph(order.ClientName).SetMarginTop(10).SetFont(boldFont).SetFontSize(14).SetMultipliedLeading(1)
                            ).Add(
                                    new Paragraph($"{formattedAddress}").SetMarginTop(10).SetMultipliedLeading(1)
                            ).Add(
                                    new Paragraph($"{Translate.Get(langId, "PDF_Proform_ICO")}: {order.ClientIco}\r\n" +
                                                  $"{Translate.Get(langId, "PDF_Proform_DIC")}: {order.ClientDic}").
                                        SetMarginTop(10).SetMultipliedLeading(1)
                            )
                    ).AddCell(
                            new Cell(1, 1).SetPaddings(0, 15, 0, 15).SetBorder(Border.NO_BORDER).SetBorderTop(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                                    new Table(new float[2]).UseAllAvailableWidth().SetPadding(0).SetMargin(0).AddCell(
                                            new Cell(1, 1).SetPadding(0).SetMargin(0).SetBorder(Border.NO_BORDER).Add(
                                                    new Paragraph($"{Translate.Get(langId, "PDF_Proform_PaymentMethod")}:")
                                            )
                                    ).AddCell(
                                            new Cell().SetPadding(0).SetMargin(0).SetBorder(Border.NO_BORDER).Add(
                                                    new Paragraph(paymentTypes.ContainsKey(order.PaymentType) ? paymentTypes[order.PaymentType] : "Unknown").SetTextAlignment(TextAlignment.RIGHT)
                                            )
                                    )
                            )
                    ).AddCell(
                            new Cell(1, 1).SetPaddings(0, 15, 0, 15).SetBorder(Border.NO_BORDER).SetBorderTop(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                                    new Table(new float[2]).UseAllAvailableWidth().SetPadding(0).SetMargin(0).AddCell(
                                            new Cell(1, 1).SetPadding(0).SetMargin(0).SetBorder(Border.NO_BORDER).Add(
                                                    new Paragraph($"{Translate.Get(langId, "PDF_Proform_CreateDate")}:")
                                            )
                                    ).AddCell(
                                            new Cell().SetPadding(0).SetMargin(0).SetBorder(Border.NO_BORDER).Add(
                                                    new Paragraph(order.Created.Value.ToString("dd.MM.yyyy")).SetTextAlignment(TextAlignment.RIGHT)
                                            )
                                    )
                            )
                    ).AddCell(
                            new Cell(1, 1).SetPaddings(0, 15, 0, 15).SetBorder(Border.NO_BORDER).SetBorderTop(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                                    new Table(new float[2]).UseAllAvailableWidth().SetPadding(0).SetMargin(0).AddCell(
                                            new Cell(1, 1).SetPadding(0).SetMargin(0).SetBorder(Border.NO_BORDER).Add(
                                                    new Paragraph($"{Translate.Get(langId, "PDF_Proform_PaymentDate")}:")
                                            )
                                    ).AddCell(
                                            new Cell().SetPadding(0).SetMargin(0).SetBorder(Border.NO_BORDER).Add(
                                                    new Paragraph(order.Paid.HasValue ? order.Paid.Value.ToString("dd.MM.yyyy") : string.Empty).SetTextAlignment(TextAlignment.RIGHT)
                                            )
                                    )
                            )
                    )
            );
            
            // Adds the right panel as the second cell, which completes the single row of the info
            // table.
            infoTable.AddCell(infoCell);
            // The info table is added before the variable is reused for the item table.
            document.Add(infoTable); 
            
            
            // The length of this array sets the column count of the item table, and the header
            // loop below walks the same array. Adding a header here therefore also requires adding
            // a cell to every data row.
            var infoColumns = new[]
            {
                Translate.Get(langId, "PDF_Proform_TableColNum"),
                Translate.Get(langId, "PDF_Proform_TableColName"),
                Translate.Get(langId, "PDF_Proform_TableColCount"),
                Translate.Get(langId, "PDF_Proform_TableColPrice"),
                Translate.Get(langId, "PDF_Proform_TableColSummWithoutVAT")
            };
            
            // The infoTable variable is reused for the item table, which has one column per header
            // label and a 10-point gap above.
            infoTable = new Table(new float[infoColumns.Length]).UseAllAvailableWidth().SetMarginTop(10).SetFontSize(10).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1));

            // Header cells are added with AddCell like normal cells, so they count as the table's
            // first row in GetNumberOfRows later on.
            for (var i = 0; i < infoColumns.Length; i++)
            {
                // Inner header edges are white so the columns look separated on the coloured
                // background. The leftmost left border and the rightmost right border stay in the
                // table colour.
                var headCell = new Cell()
                    .SetBackgroundColor(new DeviceRgb(7, 116, 194))
                    .SetFontColor(new DeviceRgb(255, 255, 255))
                    .SetFont(boldFont)
                    .SetTextAlignment(TextAlignment.CENTER)
                    .SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1))
                    .SetBorderLeft(i == 0 ? new SolidBorder(new DeviceRgb(7, 116, 194), 1) : new SolidBorder(new DeviceRgb(255, 255, 255), 1))
                    .SetBorderRight(i != infoColumns.Length - 1 ? new SolidBorder(new DeviceRgb(255, 255, 255), 1) : new SolidBorder(new DeviceRgb(7, 116, 194), 1))
                    .Add(new Paragraph(infoColumns[i]).SetMultipliedLeading(1f));
                    // Each header label becomes one cell, and the five cells fill the first row.
                    infoTable.AddCell(headCell);
            }

            // Running net total. It collects the item totals and, when present, the delivery and
            // cash-on-delivery prices, before discount and VAT.
            var sumProducts = 0m;
            // Products is accessed by index through ElementAt, so i is both the position and the
            // zero-based row index used for striping and numbering.
            for (var i = 0; i < order.Products.Count; i++)
            {
                var orderProduct = order.Products.ElementAt(i);
                // The line total is unit price times count. For example, Price 12.50 and Count 3
                // gives 37.50, which goes into the last column and into sumProducts.
                var price = orderProduct.Price * orderProduct.Count;
                sumProducts += price;
                // Rows alternate background: an even i is white and an odd i is light blue. The
                // printed row number is i+1, so the first product shows 1.
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.CENTER).Add(new Paragraph((i+1).ToString()).SetMultipliedLeading(1f)));
                // The product name is the translation of key product_{ProductId}, passed through
                // Translate.RemoveSpacialChars before printing.
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(new Paragraph(Translate.RemoveSpacialChars(Translate.Get(langId, $"product_{orderProduct.ProductId}"))).SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.CENTER).Add(new Paragraph(orderProduct.Count.ToString()).SetMultipliedLeading(1f)));
                // Unit price column. The next cell prints the computed line total with the same
                // formatting.
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).SetPaddingRight(10).Add(new Paragraph($"{FormatPrice(orderProduct.Price)}{currency.Symbol}").SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).SetPaddingRight(10).Add(new Paragraph($"{FormatPrice(price)}{currency.Symbol}").SetMultipliedLeading(1f)));
            }

            // The delivery row appears only when the price is positive, with quantity fixed at 1.
            // The price counts toward sumProducts like a product.
            if (order.DeliveryPrice > 0)
            {
                var price = order.DeliveryPrice;
                sumProducts += price;
                
                // The row count includes the header row, so it continues the product numbering and
                // striping. For example, with 3 products there are 4 rows, so i is 5: the row is
                // numbered 4 and is odd, so it is light blue, following white row 3.
                var i = infoTable.GetNumberOfRows() + 1;
                
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.CENTER).Add(new Paragraph((i-1).ToString()).SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(new Paragraph(Translate.Get(langId, "PDF_Proform_Transport")).SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.CENTER).Add(new Paragraph("1").SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).SetPaddingRight(10).Add(new Paragraph($"{FormatPrice(order.DeliveryPrice)}{currency.Symbol}").SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).SetPaddingRight(10).Add(new Paragraph($"{FormatPrice(price)}{currency.Symbol}").SetMultipliedLeading(1f)));
            }
            
            // Same pattern as delivery for the cash-on-delivery fee. The two rows are independent,
            // and this one is numbered after the delivery row when both exist.
            if (order.CodPrice > 0)
            {
                var price = order.CodPrice;
                sumProducts += price;
                
                // With 3 products plus delivery there are 5 rows, so i is 6: the row is numbered 5
                // and is even, so it is white, continuing the striping.
                var i = infoTable.GetNumberOfRows() + 1;
                
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.CENTER).Add(new Paragraph((i-1).ToString()).SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(new Paragraph(Translate.Get(langId, "PDF_Proform_COD")).SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.CENTER).Add(new Paragraph("1").SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).SetPaddingRight(10).Add(new Paragraph($"{FormatPrice(order.CodPrice)}{currency.Symbol}").SetMultipliedLeading(1f)));
                infoTable.AddCell(new Cell().SetBackgroundColor((i % 2 == 0 ? new DeviceRgb(255, 255, 255) : new DeviceRgb(221, 244, 255))).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).SetPaddingRight(10).Add(new Paragraph($"{FormatPrice(price)}{currency.Symbol}").SetMultipliedLeading(1f)));
            }
            
            // Adds the finished item table, with its header, the product rows and any fee rows.
            document.Add(infoTable);
            
            // Discount is multiplied by currency.Value before it is subtracted. For example,
            // Discount 100 with Value 1 gives 100.
            var sumDiscount = order.Discount * currency.Value;
            // Despite its name, this variable holds the total after the discount has been taken
            // off.
            var sumProductsWithoutDiscount = sumProducts - sumDiscount;
            // VAT is charged on the discounted total. For example, a net sum of 1000, a discount
            // of 100 and TaxPercent 0.21 give 900, VAT 189 and a result of 1089.
            var sumVat = sumProductsWithoutDiscount * order.TaxPercent;
            var result = sumProductsWithoutDiscount + sumVat;

            // The empty left cell, 250 wide, pushes the totals grid to the right so it lines up
            // under the customer panel. KeepTogether stops the block from splitting across pages,
            // and KeepWithNext asks the layout to keep it on the page of the following signature
            // table.
            infoTable = new Table(new float[2]).UseAllAvailableWidth().SetKeepTogether(true).SetKeepWithNext(true).SetFontSize(12).SetMargin(0).SetPadding(0).AddCell(
                    new Cell().SetMargin(0).SetPaddings(0, 15, 0, 15).SetBorder(Border.NO_BORDER).SetWidth(250)).AddCell(
                    new Cell().SetMargin(0).SetPadding(0).SetBorder(Border.NO_BORDER).Add(
                            new Table(new float[2]).UseAllAvailableWidth().AddCell(
                                    new Cell().SetPaddingLeft(10).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                                            new Paragraph(Translate.Get(langId, "PDF_Proform_TotalSumm")).SetMultipliedLeading(1f)
                                    )
                            ).AddCell(
                                    new Cell().SetPaddingRight(10).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).Add(
                                            new Paragraph($"{FormatPrice(sumProducts)}{currency.Symbol}").SetMultipliedLeading(1f)
                                    )
                            ).AddCell(
                                    new Cell().SetPaddingLeft(10).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                                            new Paragraph(Translate.Get(langId, "PDF_Proform_Sale")).SetMultipliedLeading(1f)
                                    )
                            ).AddCell(
                                    new Cell().SetPaddingRight(10).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).Add(
                                            new Paragraph($"{FormatPrice(sumDiscount)}{currency.Symbol}").SetMultipliedLeading(1f)
                                    )
                            ).AddCell(
                                    new Cell().SetPaddingLeft(10).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                                            new Paragraph($"{Translate.Get(langId, "PDF_Proform_TableColSummVAT")} ({(int)(order.TaxPercent*100)}%)").SetMultipliedLeading(1f)
                                    )
                            ).AddCell(
                                    new Cell().SetPaddingRight(10).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).Add(
                                            new Paragraph($"{FormatPrice(sumVat)}{currency.Symbol}").SetMultipliedLeading(1f)
                                    )
                            ).AddCell(
                                    new Cell().SetPaddingLeft(10).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).Add(
                                            new Paragraph(Translate.Get(langId, "PDF_Proform_TotalToPay")).SetFont(boldFont).SetMultipliedLeading(1f)
                                    )
                            ).AddCell(
                                    new Cell().SetPaddingRight(10).SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.RIGHT).Add(
                                            new Paragraph($"{FormatPrice(result)}{currency.Symbol}").SetFont(boldFont).SetMultipliedLeading(1f)
                                    )
                            )
                    )
            );
            
            // Adds the totals block, which shows the undiscounted sum, the discount, the VAT and
            // the bold amount to pay.
            document.Add(infoTable);
            
            // Two-row signature layout: the image from PngSign, 116 points square, sits in the
            // right column, with a dotted top border under it acting as the signing line above the
            // caption. The 350-wide empty left cells push it to the right.
            infoTable = new Table(new float[2]).UseAllAvailableWidth().SetKeepTogether(true).AddCell(
                    new Cell().SetWidth(350).SetBorder(Border.NO_BORDER)).AddCell(
                    new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.RIGHT).Add(
                            new Image(PngSign).SetHeight(116).SetWidth(116).SetHorizontalAlignment(HorizontalAlignment.CENTER)
                    )
            ).AddCell(
                    new Cell().SetBorder(Border.NO_BORDER)).AddCell(
                    new Cell().SetBorder(Border.NO_BORDER).SetBorderTop(new DottedBorder(new DeviceRgb(7, 116, 194), 1)).SetTextAlignment(TextAlignment.CENTER).Add(
                            new Paragraph($"{Translate.Get(langId, "PDF_Proform_SignDesc")}\r\n" +
                                          $"{Translate.Get(langId, "PDF_Proform_CyvotroTechnology")}")
                                .SetFont(subTextFont).SetFontSize(8).SetMultipliedLeading(1f)
                    )
            );
            
            // Adds the signature block, the last body content.
            document.Add(infoTable);

            // WriteTotal runs after all content has been laid out and before Close, while the
            // PdfDocument can still be written to.
            pageEventFooter.WriteTotal(pdfDocument);
            // Closing the Document also closes the PdfDocument and its writer, which flushes the
            // complete file into the stream.
            document.Close();
            
            // ToArray copies the finished PDF bytes out of the closed stream.
            return stream.ToArray();
        }
    }
}
