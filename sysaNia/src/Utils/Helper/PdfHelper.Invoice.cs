/*
 * Builds the invoice PDF for an order with iText, using the same Header and Footer page handlers,
 * GetBankDetails and FormatPrice as the bill. Invoice first registers the invoice number, then
 * loads the currency, the billing address and the product list. It lays out supplier and customer
 * boxes, an item table with optional delivery and cash-on-delivery rows, a totals box, and a VAT
 * recapitulation with the signature stamp. The item table builds up a running sum. The totals
 * subtract a discount scaled by the currency value from that sum, then add tax on the remainder.
 * The page-total placeholder is filled before the document closes and its bytes are returned.
 */
using sysaNia.Models;
using iText.Kernel.Events;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;

namespace sysaNia.Utils.Helper
{
    public static partial class PdfHelper
    {
        /// <summary>
        /// Returns the invoice PDF as bytes. Item prices come from each OrderProduct; the delivery,
        /// cash-on-delivery and discount amounts come from the order. Every amount is printed as
        /// FormatPrice followed directly by currency.Symbol, with no space between them.
        /// </summary>
        public static byte[] Invoice(Guid langId, Order order)
        {
            #region Fonts
            // The font files come from the system Fonts folder and are fully embedded; a missing
            // file throws here, before any PDF object exists.
            string familyCallibri = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibri.TTF");
            string familyCallibriItalic = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrii.TTF");
            string familyCallibriBold = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrib.TTF");
            string familyCallibriBoldItalic = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "calibrib.TTF");

            PdfFont defaultFont = PdfFontFactory.CreateFont(familyCallibri, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
            PdfFont italicFont = PdfFontFactory.CreateFont(familyCallibriItalic, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
            PdfFont boldFont = PdfFontFactory.CreateFont(familyCallibriBold, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
            PdfFontFactory.CreateFont(familyCallibriBoldItalic, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED);
            #endregion

            // Runs before StringInvoiceNumber is read by the footer, the title and the customer
            // box below, so all three use the value the order holds after this call.
            order.RegisterInvoiceNumber();

            // The order's currency supplies the bank details, the symbol appended to every amount
            // and the factor applied to the discount.
            Currency currency = Currency.Get(order.CurrencyId);
            // Uses the billing address, order.BillAddress, where the bill uses the delivery
            // address; when no id matches, the customer address stays empty.
            Address? billAddress = Address.GetList(order.ClientCode, order.ClientNumber, true).Where(x => x.Id == order.BillAddress).FirstOrDefault();
            // Membership in this dictionary decides whether an item line shows its translated name
            // or the fallback Product_{id}.
            Dictionary<int, Product> products = Product.GetList().ToDictionary(x => x.Id, x => x);

            // Three CRLF-separated lines: the street, then postcode and city, then the country
            // name.
            string strClientAddress = billAddress != null ? $"{billAddress.Street},\r\n{billAddress.Postcode} {billAddress.City},\r\n{billAddress.Country!.Name}" : string.Empty;
            // Maps PaymentType codes 1, 2 and 3 to the translated _COD, _Card and _Bank labels.
            // Any other code prints "Unknown" in the customer box.
            Dictionary<int, string> PaymentTypePdfValues = new Dictionary<int, string>() { { 1, Translate.Get(langId, "PDF_Invoice_PaymentType_COD") }, { 2, Translate.Get(langId, "PDF_Invoice_PaymentType_Card") }, { 3, Translate.Get(langId, "PDF_Invoice_PaymentType_Bank") } };

            using (MemoryStream stream = new MemoryStream())
            {
                // The writer targets the in-memory stream, which holds the whole PDF once
                // document.Close has run.
                PdfDocument pdf = new PdfDocument(new PdfWriter(stream));
                Document document = new Document(pdf);
                document.SetFont(defaultFont);
                // Same margins as the bill: 90 points on top and 60 at the bottom leave room for
                // the header and footer drawn by the page events.
                document.SetMargins(90, 15, 60, 15);

                // The footer gets the invoice number, where the bill passes the order number.
                Header header = new Header(langId);
                Footer footer = new Footer(langId, order, order.StringInvoiceNumber);

                // Registered before the first Add, so the first page, which that call creates,
                // also gets its header and footer.
                pdf.AddEventHandler(PdfDocumentEvent.START_PAGE, header);
                pdf.AddEventHandler(PdfDocumentEvent.END_PAGE, footer);

                // The title shows the translated label followed by the registered invoice number.
                document.Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_Title")} {order.StringInvoiceNumber}").SetFont(boldFont).SetFontSize(18).SetTextAlignment(TextAlignment.CENTER));

                // Top row of two boxes: the supplier on the left, the customer and invoice data on
                // the right.
                Table table = new Table(new float[2]).UseAllAvailableWidth()
                    .SetFontSize(10)
                    ;
                // The supplier box has the bill's layout plus a bank paragraph. GetBankDetails
                // puts the account, IBAN and SWIFT on separate lines, so the account number shares
                // the line with its label.
                Cell cell = new Cell(1, 1)
                    .SetWidth(250)
                    .SetPaddings(0, 15, 0, 15)
                    .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_Dodavatel")}:").SetMarginTop(18).SetFont(boldFont).SetUnderline())
                    .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_CyvotroTechnology")).SetFont(boldFont).SetFontSize(14).SetFontColor(new iText.Kernel.Colors.DeviceRgb(7, 116, 194)))
                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_CyvotroTechnology_Street")},\r\n{Translate.Get(langId, "PDF_Invoice_CyvotroTechnology_City")},\r\n{Translate.Get(langId, "PDF_Invoice_CyvotroTechnology_Country")}").SetMultipliedLeading(1))
                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_ICO")}: 12345678\r\n{Translate.Get(langId, "PDF_Invoice_DIC")}: CZ12345678").SetMarginTop(10).SetMultipliedLeading(1))
                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_BankovniSpojeni")}: {GetBankDetails(currency)}").SetMarginTop(10).SetMultipliedLeading(1))
                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_CompanyRegistration")}").SetFontSize(8).SetMultipliedLeading(1).SetMarginTop(10));
                table.AddCell(cell);
                // The right side is a one-column stack of six cells: the invoice number row, the
                // customer box with 2-point top and bottom borders, then rows for payment method,
                // creation date and payment date. Each label/value row is a nested borderless
                // two-column table with the value right-aligned. A null Created or Paid date
                // prints as empty text; a set date prints as dd.MM.yyyy.
                cell = new Cell(1, 1)
                    .SetPadding(0)
                    .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                    .Add(new Table(new float[1]).UseAllAvailableWidth()
                        .SetMargin(0)
                        .AddCell(new Cell(1, 1)
                            .SetPaddings(0, 15, 0, 15)
                            .SetBorder(Border.NO_BORDER)
                            .SetBorderBottom(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                            .Add(new Table(new float[2])
                                .UseAllAvailableWidth()
                                .SetPadding(0)
                                .SetMargin(0)
                                .AddCell(new Cell(1, 1)
                                    .SetPadding(0)
                                    .SetMargin(0)
                                    .SetBorder(Border.NO_BORDER)
                                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_InvoiceNumber")}:").SetFont(boldFont))
                                    )
                                .AddCell(new Cell()
                                    .SetPadding(0)
                                    .SetMargin(0)
                                    .SetBorder(Border.NO_BORDER)
                                    .Add(new Paragraph(order.StringInvoiceNumber).SetFont(boldFont).SetTextAlignment(TextAlignment.RIGHT))
                                    )
                                )
                            )
                        .AddCell(new Cell(1, 1)
                            .SetPaddings(0, 15, 0, 15)
                            .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                            .SetBorderTop(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 2))
                            .SetBorderBottom(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 2))
                            .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_Odberatel")}:").SetFont(boldFont).SetUnderline())
                            .Add(new Paragraph(order.ClientName).SetMarginTop(10).SetFont(boldFont).SetFontSize(14).SetMultipliedLeading(1))
                            .Add(new Paragraph(strClientAddress).SetMarginTop(10).SetMultipliedLeading(1))
                            .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_ICO")}: {order.ClientIco}\r\n{Translate.Get(langId, "PDF_Invoice_DIC")}: {order.ClientDic}").SetMarginTop(10).SetMultipliedLeading(1))
                            )
                        .AddCell(new Cell(1, 1)
                            .SetPaddings(0, 15, 0, 15)
                            .SetBorder(Border.NO_BORDER)
                            .SetBorderTop(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                            .Add(new Table(new float[2]).UseAllAvailableWidth().SetPadding(0)
                                .SetMargin(0)
                                .AddCell(new Cell(1, 1)
                                    .SetPadding(0)
                                    .SetMargin(0)
                                    .SetBorder(Border.NO_BORDER)
                                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_PaymentMethod")}:"))
                                    )
                                .AddCell(new Cell()
                                    .SetPadding(0)
                                    .SetMargin(0)
                                    .SetBorder(Border.NO_BORDER)
                                    .Add(new Paragraph(PaymentTypePdfValues.ContainsKey(order.PaymentType) ? PaymentTypePdfValues[order.PaymentType] : "Unknown").SetTextAlignment(TextAlignment.RIGHT))
                                    )
                                )
                            )
                        .AddCell(new Cell(1, 1)
                            .SetPaddings(0, 15, 0, 15)
                            .SetBorder(Border.NO_BORDER)
                            .SetBorderTop(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                            .Add(new Table(new float[2]).UseAllAvailableWidth()
                                .SetPadding(0)
                                .SetMargin(0)
                                .AddCell(new Cell(1, 1)
                                    .SetPadding(0)
                                    .SetMargin(0)
                                    .SetBorder(Border.NO_BORDER)
                                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_CreateDate")}:"))
                                    )
                                .AddCell(new Cell()
                                    .SetPadding(0)
                                    .SetMargin(0)
                                    .SetBorder(Border.NO_BORDER)
                                    .Add(new Paragraph(order.Created.HasValue ? order.Created.Value.ToString("dd.MM.yyyy") : string.Empty).SetTextAlignment(TextAlignment.RIGHT))
                                    )
                                )
                            )
                        .AddCell(new Cell(1, 1)
                            .SetPaddings(0, 15, 0, 15)
                            .SetBorder(Border.NO_BORDER)
                            .SetBorderTop(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                            .Add(new Table(new float[2]).UseAllAvailableWidth()
                                .SetPadding(0)
                                .SetMargin(0)
                                .AddCell(new Cell(1, 1)
                                    .SetPadding(0)
                                    .SetMargin(0)
                                    .SetBorder(Border.NO_BORDER)
                                    .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_PaymentDate")}:"))
                                    )
                                .AddCell(new Cell()
                                    .SetPadding(0)
                                    .SetMargin(0)
                                    .SetBorder(Border.NO_BORDER)
                                    .Add(new Paragraph(order.Paid.HasValue ? order.Paid.Value.ToString("dd.MM.yyyy") : string.Empty).SetTextAlignment(TextAlignment.RIGHT))
                                    )
                                )
                            )
                        );
                table.AddCell(cell);
                document.Add(table);

                // Five columns: position, name, count, unit price and line sum without VAT. The
                // length of the array sets the column count.
                string[] headers = new string[] { Translate.Get(langId, "PDF_Invoice_TableColNum"), Translate.Get(langId, "PDF_Invoice_TableColName"), Translate.Get(langId, "PDF_Invoice_TableColCount"), Translate.Get(langId, "PDF_Invoice_TableColPrice"), Translate.Get(langId, "PDF_Invoice_TableColSummWithoutVAT") };
                table = new Table(new float[headers.Length]).UseAllAvailableWidth()
                    .SetMarginTop(10)
                    .SetFontSize(10)
                    .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1));

                // Same header styling as the bill: white inner borders, and blue outer borders
                // only on the first and last cells.
                for (int i = 0; i < headers.Length; i++)
                    table.AddCell(new Cell()
                        .SetBackgroundColor(new iText.Kernel.Colors.DeviceRgb(7, 116, 194))
                        .SetFontColor(new iText.Kernel.Colors.DeviceRgb(255, 255, 255))
                        .SetFont(boldFont)
                        .SetTextAlignment(TextAlignment.CENTER)
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetBorderLeft(i == 0 ? new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1) : new SolidBorder(new iText.Kernel.Colors.DeviceRgb(255, 255, 255), 1))
                        .SetBorderRight(i != headers.Length - 1 ? new SolidBorder(new iText.Kernel.Colors.DeviceRgb(255, 255, 255), 1) : new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .Add(new Paragraph(headers[i]).SetMultipliedLeading(1))
                        );

                // Running sum of every amount row printed in the table: the item lines plus the
                // optional delivery and cash-on-delivery charges. The totals box shows it as the
                // amount before discount.
                decimal summ = 0;
                for (int i = 0; i < order.Products.Count; i++)
                {
                    OrderProduct prod = order.Products.ElementAt(i);
                    // Line sum is the unit price times the count, computed in decimal: 12.50 × 3
                    // gives exactly 37.50.
                    decimal rowSumm = prod.Price * prod.Count;
                    summ += rowSumm;
                    table.AddCell(new Cell()
                        .SetBackgroundColor(i % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .Add(new Paragraph((i + 1).ToString()).SetMultipliedLeading(1))
                        );
                    // Falls back to the text Product_{id} when the id is absent from
                    // Product.GetList, instead of looking up a translation.
                    table.AddCell(new Cell()
                        .SetBackgroundColor(i % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .Add(new Paragraph(products.ContainsKey(prod.ProductId) ? Translate.RemoveSpacialChars(Translate.Get(langId, $"product_{prod.ProductId}")) : $"Product_{prod.ProductId}").SetMultipliedLeading(1))
                        );
                    table.AddCell(new Cell()
                        .SetBackgroundColor(i % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .Add(new Paragraph(prod.Count.ToString()).SetMultipliedLeading(1))
                        );
                    // The unit price and the line sum are right-aligned with 10 points of right
                    // padding.
                    table.AddCell(new Cell()
                        .SetBackgroundColor(i % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .SetPaddingRight(10)
                        .Add(new Paragraph(FormatPrice(prod.Price) + currency.Symbol).SetMultipliedLeading(1))
                        );
                    table.AddCell(new Cell()
                        .SetBackgroundColor(i % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .SetPaddingRight(10).Add(new Paragraph(FormatPrice(rowSumm) + currency.Symbol).SetMultipliedLeading(1))
                        );
                }
                // The delivery row appears only for a positive price; a zero or negative delivery
                // price is neither shown nor added to summ.
                if (order.DeliveryPrice > 0)
                {
                    decimal deliveryPrice = order.DeliveryPrice;
                    summ += deliveryPrice;

                    // The header row counts as a table row, so with three products the table has
                    // four rows: rowCount is 5, the row is numbered 4, and its shading uses 5 % 2,
                    // the same parity a fourth item at i = 3 would get.
                    int rowCount = table.GetNumberOfRows() + 1;
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .Add(new Paragraph((rowCount - 1).ToString()).SetMultipliedLeading(1))
                        );
                    // The row's name is the translated transport label rather than a product name.
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_Transport")).SetMultipliedLeading(1))
                        );
                    // Charge rows always show a quantity of 1.
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .Add(new Paragraph("1").SetMultipliedLeading(1))
                        );
                    // With a quantity of 1, the unit price and the line sum show the same amount.
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .SetPaddingRight(10)
                        .Add(new Paragraph(FormatPrice(order.DeliveryPrice) + currency.Symbol).SetMultipliedLeading(1))
                        );
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .SetPaddingRight(10)
                        .Add(new Paragraph(FormatPrice(deliveryPrice) + currency.Symbol).SetMultipliedLeading(1))
                        );
                }
                // Same pattern for the cash-on-delivery charge: the row is added only when the
                // charge is positive, it is added to summ, and it comes after any delivery row.
                if (order.CodPrice > 0)
                {
                    decimal codPrice = order.CodPrice;
                    summ += codPrice;

                    // Counted again after a possible delivery row, so numbering and shading
                    // continue. With three products and a delivery row the table has five rows,
                    // rowCount is 6, and this row is numbered 5.
                    int rowCount = table.GetNumberOfRows() + 1;
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .Add(new Paragraph((rowCount - 1).ToString()).SetMultipliedLeading(1))
                        );
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_COD")).SetMultipliedLeading(1))
                        );
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .Add(new Paragraph("1").SetMultipliedLeading(1))
                        );
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .SetPaddingRight(10)
                        .Add(new Paragraph(FormatPrice(order.CodPrice) + currency.Symbol).SetMultipliedLeading(1))
                        );
                    table.AddCell(new Cell()
                        .SetBackgroundColor(rowCount % 2 == 0 ? new iText.Kernel.Colors.DeviceRgb(255, 255, 255) : new iText.Kernel.Colors.DeviceRgb(221, 244, 255))
                        .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .SetPaddingRight(10)
                        .Add(new Paragraph(FormatPrice(codPrice) + currency.Symbol).SetMultipliedLeading(1))
                        );
                }

                // The item table is complete here, and summ now holds the amount before discount.
                document.Add(table);

                // order.Discount is multiplied by currency.Value before it is subtracted: a
                // Discount of 100 with a Value of 25 shows and subtracts 2500.
                decimal discount = (order.Discount * currency.Value);
                // The tax base is the sum minus the discount; a discount larger than summ makes
                // the base negative, and the tax and the total with it.
                decimal sumWithoutTax = (summ - discount);
                // TaxPercent is a fraction: 0.21 on a base of 1000 gives tax 210 and a total of
                // 1210. The rate is printed through an (int) cast of TaxPercent × 100, which
                // truncates, so 0.215 prints as 21%.
                decimal tax = (sumWithoutTax * order.TaxPercent);
                // The total to pay is the tax base plus tax; the same three values appear again in
                // the recapitulation.
                decimal total = sumWithoutTax + tax;
                // Totals box: an empty 250-point left cell, then a nested two-column table of
                // label/amount pairs for the sum, the discount, the VAT with its rate, and the
                // bold total to pay. KeepTogether stops the box from splitting across pages, and
                // KeepWithNext keeps it on the same page as the recapitulation heading that
                // follows.
                table = new Table(new float[2]).UseAllAvailableWidth()
                    .SetKeepTogether(true)
                    .SetKeepWithNext(true)
                    .SetFontSize(12)
                    .SetMargin(0)
                    .SetPadding(0)
                    .AddCell(new Cell()
                        .SetMargin(0)
                        .SetPaddings(0, 15, 0, 15)
                        .SetBorder(Border.NO_BORDER)
                        .SetWidth(250)
                        )
                    .AddCell(new Cell()
                        .SetMargin(0)
                        .SetPadding(0)
                        .SetBorder(Border.NO_BORDER)
                        .Add(new Table(new float[2]).UseAllAvailableWidth()
                            .AddCell(new Cell()
                                .SetPaddingLeft(10)
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_TotalSumm")).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetPaddingRight(10)
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .Add(new Paragraph(FormatPrice(summ) + currency.Symbol).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetPaddingLeft(10)
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_Sale")).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetPaddingRight(10)
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .Add(new Paragraph(FormatPrice(discount) + currency.Symbol).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetPaddingLeft(10)
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_TableColSummVAT")} ({(int)(order.TaxPercent * 100)}%)").SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetPaddingRight(10)
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .Add(new Paragraph(FormatPrice(tax) + currency.Symbol).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetPaddingLeft(10)
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_TotalToPay")).SetFont(boldFont).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetPaddingRight(10)
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .Add(new Paragraph(FormatPrice(total) + currency.Symbol).SetFont(boldFont).SetMultipliedLeading(1))
                                )
                            )
                        );
                // Added after all four amounts are known, so the box and the recapitulation below
                // show identical figures.
                document.Add(table);

                // The recapitulation heading is a separate paragraph; KeepTogether keeps its text
                // on one page.
                document.Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_Rekapitulace")).SetMarginTop(10).SetFont(boldFont).SetFontSize(12).SetKeepTogether(true));
                // A three-column layout of two rows. Row one holds the 280-point VAT recap table,
                // a 70-point gap and the stamp image. Row two holds two empty cells and, under the
                // stamp, the signature caption with a dotted top border. The recap table has four
                // columns: rate, base, VAT and total. It has one rate row and then a sum row with
                // an empty rate cell and the same amounts in bold, because the order carries a
                // single TaxPercent.
                table = new Table(new float[3]).UseAllAvailableWidth().SetKeepTogether(true)
                    .SetMargin(0)
                    .SetPadding(0)
                    .AddCell(new Cell()
                        .SetWidth(280)
                        .SetMargin(0)
                        .SetPadding(0)
                        .SetBorder(Border.NO_BORDER)
                        .Add(new Table(new float[4]).UseAllAvailableWidth()
                            .SetMargin(0)
                            .SetFontSize(10)
                            .SetBorder(Border.NO_BORDER)
                            .AddCell(new Cell()
                                .SetBackgroundColor(new iText.Kernel.Colors.DeviceRgb(7, 116, 194))
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetBorderRight(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(255, 255, 255), 1))
                                .SetTextAlignment(TextAlignment.CENTER)
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_Sazba")).SetFont(boldFont).SetFontColor(new iText.Kernel.Colors.DeviceRgb(255, 255, 255)).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBackgroundColor(new iText.Kernel.Colors.DeviceRgb(7, 116, 194))
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetBorderLeft(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(255, 255, 255), 1))
                                .SetBorderRight(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(255, 255, 255), 1))
                                .SetTextAlignment(TextAlignment.CENTER)
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_Zaklad")).SetFont(boldFont).SetFontColor(new iText.Kernel.Colors.DeviceRgb(255, 255, 255)).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBackgroundColor(new iText.Kernel.Colors.DeviceRgb(7, 116, 194))
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetBorderLeft(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(255, 255, 255), 1))
                                .SetBorderRight(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(255, 255, 255), 1))
                                .SetTextAlignment(TextAlignment.CENTER)
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_TableColSummVAT")).SetFont(boldFont).SetFontColor(new iText.Kernel.Colors.DeviceRgb(255, 255, 255)).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBackgroundColor(new iText.Kernel.Colors.DeviceRgb(7, 116, 194))
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetBorderLeft(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(255, 255, 255), 1))
                                .SetTextAlignment(TextAlignment.CENTER)
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Invoice_TotalSumm")).SetFont(boldFont).SetFontColor(new iText.Kernel.Colors.DeviceRgb(255, 255, 255)).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell().SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.CENTER)
                                .Add(new Paragraph($"{(int)(order.TaxPercent * 100)}%").SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .SetPaddingRight(10)
                                .Add(new Paragraph(FormatPrice(sumWithoutTax) + currency.Symbol).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .SetPaddingRight(10)
                                .Add(new Paragraph(FormatPrice(tax) + currency.Symbol).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .SetPaddingRight(10)
                                .Add(new Paragraph(FormatPrice(total) + currency.Symbol).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.CENTER)
                                .Add(new Paragraph(string.Empty).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .SetPaddingRight(10)
                                .Add(new Paragraph(FormatPrice(sumWithoutTax) + currency.Symbol).SetFont(boldFont).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .SetPaddingRight(10)
                                .Add(new Paragraph(FormatPrice(tax) + currency.Symbol).SetFont(boldFont).SetMultipliedLeading(1))
                                )
                            .AddCell(new Cell()
                                .SetBorder(new SolidBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                                .SetTextAlignment(TextAlignment.RIGHT)
                                .SetPaddingRight(10)
                                .Add(new Paragraph(FormatPrice(total) + currency.Symbol).SetFont(boldFont).SetMultipliedLeading(1))
                                )
                            )
                        )
                    .AddCell(new Cell()
                        .SetMargin(0)
                        .SetPadding(0)
                        .SetWidth(70)
                        .SetBorder(Border.NO_BORDER)
                        )
                    .AddCell(new Cell()
                        .SetBorder(Border.NO_BORDER)
                        .SetMargin(0)
                        .SetPadding(0)
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .Add(new Image(PngSign)
                            .SetWidth(116)
                            .SetHeight(116)
                            .SetHorizontalAlignment(HorizontalAlignment.CENTER)
                            )
                        )
                    .AddCell(new Cell()
                        .SetMargin(0)
                        .SetPadding(0)
                        .SetBorder(Border.NO_BORDER)
                        )
                    .AddCell(new Cell()
                        .SetMargin(0)
                        .SetPadding(0)
                        .SetBorder(Border.NO_BORDER)
                        )
                    .AddCell(new Cell()
                        .SetMargin(0)
                        .SetPadding(0)
                        .SetBorder(Border.NO_BORDER)
                        .SetBorderTop(new DottedBorder(new iText.Kernel.Colors.DeviceRgb(7, 116, 194), 1))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .Add(new Paragraph($"{Translate.Get(langId, "PDF_Invoice_SignDesc")}\r\n{Translate.Get(langId, "PDF_Invoice_CyvotroTechnology")}")
                            .SetFont(italicFont)
                            .SetFontSize(8)
                            .SetMultipliedLeading(1)
                            )
                        );
                // Adding the recapitulation completes the content, so the page count is final from
                // here on.
                document.Add(table);

                // Fills the footer placeholder with the final page count; this must happen before
                // Close flushes the pages that reference it.
                footer.WriteTotal(pdf);
                // Close finishes the last page and writes the PDF into stream. ToArray still works
                // on the closed MemoryStream.
                document.Close();
                return stream.ToArray();
            }
        }
    }
}
