/*
 * Builds a registration form for an account as a PDF in memory and returns its bytes, with every
 * label taken from Translate in the requested language. Registration lays the page out from top to
 * bottom with iText: a logo and title header, the account identifier, fixed descriptive text, the
 * person type as three checkboxes, billing and mailing blocks, the leader section and an
 * authorization block. The closing part branches on regSubmit: without it the form gets blank
 * lines for a hand signature, date and city, and with it the text records the leader's
 * confirmation. A rotated notice is stamped on page one last, and the document must be closed
 * before the stream is read so that the file is complete.
 */
using sysaNia.Models;
using iText.IO.Image;
using iText.Kernel.Colors;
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
        /// Returns the finished PDF bytes. langId selects the translation for every label and acc
        /// supplies the printed data. When regSubmit is given, it switches the authorization block
        /// to the confirmation text, and its leader identifiers and Done value must then be set.
        /// </summary>
        public static byte[] Registration(Guid langId, Account acc, AccountRegSubmitToken? regSubmit = null)
        {
            // The four typeface files (regular, italic, bold and bold italic) are read from the
            // operating system's fonts folder. If any of them is missing there, font creation
            // below throws before any PDF content is written.
            string fontRegularPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "times.TTF");
            string fontItalicPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "timesi.TTF");
            string fontBoldPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "timesbd.TTF");
            string fontBoldItalicPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "timesbi.TTF");

            // FORCE_EMBEDDED puts the font program into the PDF, so the output renders the same on
            // a machine that lacks these files.
            PdfFont fontRegular = PdfFontFactory.CreateFont(fontRegularPath, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED); // System font
            PdfFont fontItalic = PdfFontFactory.CreateFont(fontItalicPath, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED); // System font
            PdfFont fontBold = PdfFontFactory.CreateFont(fontBoldPath, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED); // System font
            PdfFont fontBoldItalic = PdfFontFactory.CreateFont(fontBoldItalicPath, PdfFontFactory.EmbeddingStrategy.FORCE_EMBEDDED); // System font


            // PdfWriter, PdfDocument and Document form a chain into this memory stream. All layout
            // calls go through document, and the bytes become a complete PDF only when
            // document.Close runs at the end.
            using (MemoryStream stream = new MemoryStream())
            {
                PdfWriter writer = new PdfWriter(stream);
                PdfDocument pdf = new PdfDocument(writer);
                Document document = new Document(pdf);
                // Regular text is the default for everything added afterwards, and any element
                // that calls SetFont overrides it locally.
                document.SetFont(fontRegular);
                // iText takes these values in the order top, right, bottom, left, so the left
                // margin is 50 points against 20 on the other three sides.
                document.SetMargins(20f, 20f, 20f, 50f);

                // The array fixes the column count at two. Its entries stay at zero, and the cells
                // carry explicit widths instead.
                Table headerTable = new Table(new float[2]).UseAllAvailableWidth();

                Cell logoCell = new Cell(1, 1);
                // The logo is scaled to a fixed 185 by 55 points, the same 55-point height as the
                // title cell beside it.
                logoCell.Add(new Image(PngLogo).SetWidth(185).SetHeight(55));
                logoCell.SetBorder(Border.NO_BORDER);
                headerTable.AddCell(logoCell);

                // The same key yields two texts: Get gives the main title, and GetExtendedData
                // gives a second line that is printed smaller beneath it.
                var titleText = Translate.Get(langId, "PDF_Reg_Title");
                var titleTextExt = Translate.GetExtendedData(langId, "PDF_Reg_Title");
                Cell titleCell = new Cell(1, 1).SetWidth(340).SetHeight(55);
                // Two nested paragraphs separated by a newline stack the 18-point title over the
                // 12-point subtitle. The trailing Text raises the registered sign by 5 points at
                // 8-point size, so it sits as a superscript after the subtitle.
                titleCell.Add(new Paragraph().SetTextAlignment(TextAlignment.CENTER).SetVerticalAlignment(VerticalAlignment.MIDDLE)
                    .Add(new Paragraph(titleText).SetMargin(0).SetFont(fontBold).SetFontSize(18))
                    .Add(Environment.NewLine)
                    .Add(new Paragraph(titleTextExt).SetMargin(0).SetFont(fontBold).SetFontSize(12)
                        .Add(new Text("®").SetTextRise(5).SetFont(fontBold).SetFontSize(8))
                    ));
                // In this two-cell header only the title cell has a frame, a 4-point blue border,
                // because the logo cell's border was removed.
                titleCell.SetBorder(new SolidBorder(new DeviceRgb(0, 107, 193), 4));
                headerTable.AddCell(titleCell);

                // The header table is laid out now. The variable is then free to hold the next
                // table.
                document.Add(headerTable);

                // The separator image is stretched to 530 by 10 points, with 5 points of space
                // above and below it.
                document.Add(new Image(PngLine).SetMarginTop(5).SetMarginBottom(5).SetWidth(530).SetHeight(10));


                // headerTable is reused for each new table. Every earlier instance has already
                // been passed to document.Add before the variable is reassigned, so reassigning it
                // leaves the earlier layout unchanged.
                headerTable = new Table(new float[3]).SetMarginTop(10);

                // Three cells in three columns fill a single row: the translated label, the boxed
                // identifier and a second, red text for the same key.
                headerTable.AddCell(new Cell(1, 1)
                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Id")))
                    .SetFont(fontBold)
                    .SetBorder(Border.NO_BORDER)
                    .SetVerticalAlignment(VerticalAlignment.MIDDLE));

                // The identifier is the upper-cased code followed by the number, so IdCode "ab"
                // with number 1234 prints as AB1234. IdCode must not be null, or ToUpper throws.
                // The red border sits on the inner paragraph while the cell's own border is
                // removed, so only the text gets a box.
                headerTable.AddCell(new Cell(1, 1)
                    .Add(new Paragraph(acc.IdCode.ToUpper() + acc.IdNumber)
                        .SetPaddingLeft(10)
                        .SetPaddingRight(10)
                        .SetBorder(new SolidBorder(new DeviceRgb(255, 0, 0), 1))
                    )
                    .SetFont(fontBold).SetBorder(Border.NO_BORDER).SetPaddingLeft(20).SetPaddingRight(20).SetVerticalAlignment(VerticalAlignment.MIDDLE));

                headerTable.AddCell(new Cell(1, 1)
                    .Add(new Paragraph(Translate.GetExtendedData(langId, "PDF_Reg_Id")))
                    .SetBorder(Border.NO_BORDER)
                    .SetFontColor(new DeviceRgb(255, 0, 0))
                    .SetVerticalAlignment(VerticalAlignment.MIDDLE));

                document.Add(headerTable);

                // Three blocks of fixed translated text follow. Only the description comes from
                // GetExtendedData, and it is justified to both margins.
                document.Add(new Paragraph(Translate.Get(langId, "PDF_Reg_DiacomTechnology"))
                    .SetMargin(0)
                    .SetMarginTop(10)
                    .SetFont(fontBold)
                    .SetFontSize(12)
                );

                document.Add(new Paragraph(Translate.Get(langId, "PDF_Reg_DiacomTechnologyAddress"))
                    .SetMargin(0)
                    .SetFont(fontBold)
                    .SetFontSize(12)
                );

                document.Add(new Paragraph(Translate.GetExtendedData(langId, "PDF_Reg_DiacomTechnologyDesc"))
                    .SetMarginTop(10)
                    .SetFontSize(12)
                    .SetTextAlignment(TextAlignment.JUSTIFIED)
                );


                // A single full-width cell with only a bottom border acts as a section heading
                // with a grey rule under it. The same pattern is reused later as a plain divider.
                headerTable = new Table(new float[1]).SetMargin(0).SetMarginTop(10).UseAllAvailableWidth();
                Cell headerPersonalInfoCell = new Cell(1, 1)
                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_PersonInfo")).SetFont(fontBold).SetFontSize(12))
                    .SetBorder(Border.NO_BORDER)
                    .SetBorderBottom(new SolidBorder(new DeviceRgb(149, 149, 149), 1)); 
                headerTable.AddCell(headerPersonalInfoCell);

                document.Add(headerTable);

                // Three columns and three cells, so the person-type options sit side by side on
                // one row.
                headerTable = new Table(new float[3]).SetMargin(0);

                // PersonState picks which box is ticked: 1 ticks the individual option, 2 the
                // self-employed option and 3 the legal-entity option. Any other value, such as 0,
                // leaves all three unticked.
                Cell typeIndividualCell = new Cell(1, 1).SetWidth(170).SetBorder(Border.NO_BORDER)
                    .Add(new Paragraph()
                        .Add((acc.PersonState == 1 ? new Image(PngCheckChecked) : new Image(PngCheckDefault)).SetMarginRight(5))
                        .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_PersonInfo_Individual"))));

                headerTable.AddCell(typeIndividualCell);

                Cell typePayedCell = new Cell(1, 1).SetWidth(170).SetBorder(Border.NO_BORDER)
                    .Add(new Paragraph()
                        .Add((acc.PersonState == 2 ? new Image(PngCheckChecked) : new Image(PngCheckDefault)).SetMarginRight(5))
                        .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_PersonInfo_SelfEmployed"))));

                headerTable.AddCell(typePayedCell);


                Cell typeForeignCell = new Cell(1, 1).SetWidth(170).SetBorder(Border.NO_BORDER)
                    .Add(new Paragraph()
                        .Add((acc.PersonState == 3 ? new Image(PngCheckChecked) : new Image(PngCheckDefault)).SetMarginRight(5))
                        .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_PersonInfo_LegalEntity"))));

                headerTable.AddCell(typeForeignCell);

                document.Add(headerTable);

                document.Add(new Paragraph(Translate.Get(langId, "PDF_Reg_AddressInfo")).SetMargin(0).SetMarginTop(10).SetFont(fontBold).SetFontSize(12));
                // Country.Get may return null, and in that case the Region row prints empty text.
                Country? countryBill = Country.Get(acc.BillCountry);
                // The mail country is looked up only when MailCountry has a value; otherwise it
                // stays null and its Region row prints empty.
                Country? countryMail = acc.MailCountry.HasValue ? Country.Get(acc.MailCountry.Value) : null;

                // The billing data is split over two side-by-side cells of 250 points each.
                // Identity and tax fields go on the left, and address and contact fields go on the
                // right.
                headerTable = new Table(new float[2]).UseAllAvailableWidth();

                // Each row is an outer paragraph holding a regular label with a colon and a bold
                // value. Company, ICO and DIC fall back to empty text when they are null or empty,
                // while Name and Family are passed as they are.
                Cell billCell = new Cell(1, 1).SetWidth(250).SetBorder(Border.NO_BORDER)
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Name") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(acc.Name).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Family") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(acc.Family).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Company") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(!String.IsNullOrEmpty(acc.BillCompany) ? acc.BillCompany : String.Empty).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_ICO") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(!String.IsNullOrEmpty(acc.BillIco) ? acc.BillIco : String.Empty).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_DIC") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(!String.IsNullOrEmpty(acc.BillDic) ? acc.BillDic : String.Empty).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                    ;
                headerTable.AddCell(billCell);

                // City and zip code share one row joined by a comma, so a city "Town" with zip
                // 12345 prints as "Town, 12345".
                Cell addrBillCell = new Cell(1, 1).SetWidth(250).SetBorder(Border.NO_BORDER)
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Address") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(acc.BillAddress).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_City") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(acc.BillCity + ", " + acc.BillZipCode).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Region") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(countryBill != null ? countryBill.Name : String.Empty).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Phone") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(acc.Phone).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Email") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(acc.Email).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                    ;
                headerTable.AddCell(addrBillCell);

                // The billing table is added before the mailing heading, which keeps the two
                // blocks in this order on the page.
                document.Add(headerTable);

                // The heading pairs the bold label with the same key's extended text in
                // parentheses.
                document.Add(new Paragraph().SetMargin(0).SetMarginTop(10)
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_MailAddress") + ":").SetMarginRight(5).SetFont(fontBold).SetFontSize(12))
                                .Add(new Paragraph("(" + Translate.GetExtendedData(langId, "PDF_Reg_MailAddress") + ")").SetFont(fontRegular).SetFontSize(12))
                    );

                // The mailing block follows the billing layout but has fewer rows, and it replaces
                // each null or empty value with empty text.
                headerTable = new Table(new float[2]).UseAllAvailableWidth();

                Cell mailCell = new Cell(1, 1).SetWidth(250).SetBorder(Border.NO_BORDER)
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Name") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(!String.IsNullOrEmpty(acc.MailName) ? acc.MailName : String.Empty).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Family") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(String.Empty).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Company") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(!String.IsNullOrEmpty(acc.MailCompany) ? acc.MailCompany : String.Empty).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                    ;
                headerTable.AddCell(mailCell);

                // Each mail part is replaced on its own, so the comma separator always prints. A
                // city with no zip code gives "Town, ", and with neither set the row shows just ",
                // ".
                Cell addrMailCell = new Cell(1, 1).SetWidth(250).SetBorder(Border.NO_BORDER)
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Address") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(!String.IsNullOrEmpty(acc.MailAddress) ? acc.MailAddress : String.Empty).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_City") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph((!String.IsNullOrEmpty(acc.MailCity) ? acc.MailCity : String.Empty) + ", " + (!String.IsNullOrEmpty(acc.MailZipCode) ? acc.MailZipCode : String.Empty)).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                        .Add(new Paragraph().SetMargin(0)
                                                    .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Region") + ":").SetMargin(0).SetMarginRight(5).SetFont(fontRegular).SetFontSize(12))
                                                    .Add(new Paragraph(countryMail != null ? countryMail.Name : String.Empty).SetMargin(0).SetFont(fontBold).SetFontSize(12))
                                            )
                                    ;
                headerTable.AddCell(addrMailCell);

                document.Add(headerTable);


                document.Add(new Paragraph().SetMargin(0).SetMarginTop(10)
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Leader")).SetMargin(0).SetMarginRight(5).SetFont(fontBold).SetFontSize(12))
                                .Add(new Paragraph(Translate.GetExtendedData(langId, "PDF_Reg_Leader")).SetMargin(0).SetFont(fontRegular).SetFontSize(12))
                    );

                // The placeholder wraps the translated no-leader text in dashes. It is replaced
                // only when both the leader code and number are non-empty, so a code without a
                // number still shows the placeholder.
                string leaderIdString = "--- " + Translate.Get(langId, "PDF_Reg_NoLeader") + " ---";
                if (!String.IsNullOrEmpty(acc.IdLeaderCode) && !String.IsNullOrEmpty(acc.IdLeaderNumber))
                {
                    leaderIdString = acc.IdLeaderCode + acc.IdLeaderNumber;
                }

                // The leader identifier is boxed in blue. The checked image next to it is added
                // unconditionally, whatever the leader or account data.
                document.Add(new Paragraph().SetMargin(0)
                                .Add(new Paragraph(leaderIdString).SetMargin(0).SetMarginRight(5).SetPaddingLeft(10).SetPaddingRight(10)
                                            .SetBorder(new SolidBorder(new DeviceRgb(7, 116, 194), 1))
                                            .SetFont(fontBold).SetFontSize(10))
                                .Add(new Image(PngCheckChecked).SetMarginRight(5))
                                .Add(new Paragraph(Translate.Get(langId, "PDF_Reg_LeaderCanSeeMe")).SetMargin(0).SetFont(fontRegular).SetFontSize(10))
                    );

                // An empty cell with only a bottom border draws a grey divider line before the
                // authorization section.
                headerTable = new Table(new float[1]).SetMargin(0).SetMarginTop(15).UseAllAvailableWidth();
                Cell leaderLineCell = new Cell(1, 1)
                    .Add(new Paragraph(string.Empty).SetFont(fontBold).SetFontSize(12))
                    .SetBorder(Border.NO_BORDER)
                    .SetBorderBottom(new SolidBorder(new DeviceRgb(149, 149, 149), 1));
                headerTable.AddCell(leaderLineCell);

                document.Add(headerTable);

                document.Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Auth")).SetMargin(0).SetMarginTop(10).SetFont(fontBold).SetFontSize(14));
                // The body text switches key on regSubmit: PDF_Reg_Auth for a blank form and
                // PDF_Reg_Auth2 when a submission is supplied. The same null check drives the
                // branch below.
                document.Add(new Paragraph(Translate.GetExtendedData(langId, (regSubmit == null ? "PDF_Reg_Auth" : "PDF_Reg_Auth2"))).SetMargin(0).SetFont(fontRegular).SetFontSize(10).SetTextAlignment(TextAlignment.JUSTIFIED));

                // Without a submission, the form gets empty underlined cells to be filled in by
                // hand.
                if (regSubmit == null)
                {
                    // Six columns alternate between a label and a blank line for signature, date
                    // and city. Their widths add up to 126.66 + 126.66 + 50 + 88.33 + 50 + 88.33 =
                    // 529.98, about the 530 points used for the separator image.
                    headerTable = new Table(new float[6]).SetMargin(0).SetMarginTop(15).UseAllAvailableWidth();

                    Cell signCell = new Cell(1, 1).SetBorder(Border.NO_BORDER).SetWidth(126.66f).Add(new Paragraph(Translate.Get(langId, "PDF_Reg_Sign") + ":").SetFont(fontRegular).SetFontSize(12));
                    headerTable.AddCell(signCell);
                    // The blank cells hold no content; the black bottom border alone draws the
                    // line to write on.
                    Cell signEmptyCell = new Cell(1, 1).SetBorder(Border.NO_BORDER).SetWidth(126.66f).SetBorderBottom(new SolidBorder(new DeviceRgb(0, 0, 0), 1));
                    headerTable.AddCell(signEmptyCell);


                    Cell dateCell = new Cell(1, 1).SetBorder(Border.NO_BORDER).SetWidth(50).Add(new Paragraph(Translate.Get(langId, "PDF_Reg_FooterDate") + ":").SetTextAlignment(TextAlignment.RIGHT).SetFont(fontRegular).SetFontSize(12));
                    headerTable.AddCell(dateCell);
                    Cell dateEmptyCell = new Cell(1, 1).SetBorder(Border.NO_BORDER).SetWidth(88.33f).SetBorderBottom(new SolidBorder(new DeviceRgb(0, 0, 0), 1));
                    headerTable.AddCell(dateEmptyCell);

                    Cell cityCell = new Cell(1, 1).SetBorder(Border.NO_BORDER).SetWidth(50).Add(new Paragraph(Translate.Get(langId, "PDF_Reg_FooterCity") + ":").SetTextAlignment(TextAlignment.RIGHT).SetFont(fontRegular).SetFontSize(12));
                    headerTable.AddCell(cityCell);
                    Cell cityEmptyCell = new Cell(1, 1).SetBorder(Border.NO_BORDER).SetWidth(88.33f).SetBorderBottom(new SolidBorder(new DeviceRgb(0, 0, 0), 1));
                    headerTable.AddCell(cityEmptyCell);

                    document.Add(headerTable);

                    // The agreement row's cells of 250 and 280 points also total 530 points.
                    headerTable = new Table(new float[2]).SetMargin(0).SetMarginTop(15).UseAllAvailableWidth();

                    Cell agreementCell = new Cell(1, 1).SetBorder(Border.NO_BORDER).SetWidth(250).Add(new Paragraph(Translate.Get(langId, "PDF_Reg_FooterAgreement")).SetFont(fontRegular).SetFontSize(12));
                    headerTable.AddCell(agreementCell);
                    Cell agreementEmptyCell = new Cell(1, 1).SetBorder(Border.NO_BORDER).SetWidth(280).SetBorderBottom(new SolidBorder(new DeviceRgb(0, 0, 0), 1));
                    headerTable.AddCell(agreementEmptyCell);

                    document.Add(headerTable);
                }
                else
                {
                    // The leader is looked up from the submission's own code and number, not from
                    // acc. Its fields are read directly, so this path expects the lookup to return
                    // an account.
                    Account leader = Account.GetById(regSubmit.LeaderCode, regSubmit.LeaderNumber);
                    // Done.Value requires the submission to carry a completion time, and a null
                    // Done throws InvalidOperationException here. The \r\n splits the one
                    // paragraph into a leader line and a line with the day.month.year 24-hour
                    // timestamp and the IP.
                    string text = $"{Translate.Get(langId, "PDF_Reg_LeaderSubmit_Text")} {leader.Name} {leader.Family} - {leader.IdNumString}" +
                        $"\r\n{Translate.Get(langId, "PDF_Reg_DateTime")} {regSubmit.Done.Value.ToString("dd.MM.yyyy HH:mm:ss")} {Translate.Get(langId, "PDF_Reg_IP")} {regSubmit.Ip}";

                    headerTable = new Table(new float[1]).SetMargin(0).SetMarginTop(15).UseAllAvailableWidth();
                    Cell agreementCell = new Cell(1, 1).SetBorder(Border.NO_BORDER).Add(new Paragraph(text).SetFont(fontRegular).SetFontSize(12));
                    headerTable.AddCell(agreementCell);

                    document.Add(headerTable);
                }

                // The legal notice is built as a bordered paragraph but is placed at a fixed
                // position instead of being added to the flow, so it does not push other content.
                // MaxWidth caps its line length at 720 points, and after rotation that length runs
                // up the page.
                Paragraph footer = new Paragraph(Translate.Get(langId, "PDF_Reg_Law"))
                    .SetMargin(0)
                    .SetMaxWidth(720)
                    .SetBorderBottom(new SolidBorder(new DeviceRgb(177, 91, 91), 1))
                    .SetBorderLeft(new SolidBorder(new DeviceRgb(177, 91, 91), 1))
                    .SetPaddingTop(5)
                    .SetPaddingLeft(10)
                    .SetPaddingBottom(5)
                    .SetFont(fontBold)
                    .SetFontSize(8)
                    .SetFontColor(new DeviceRgb(177, 91, 91));

                // ShowTextAligned anchors the notice at x 10, y 50 on page 1 only, and rotates it
                // by 1.57 radians so it reads from bottom to top along the left edge. Page 1
                // already exists because of the content added above.
                document.ShowTextAligned(footer, 10, 50, 1, TextAlignment.LEFT, VerticalAlignment.TOP, 1.57f ); //90 degrees in radians

                // Close flushes and finishes the PDF through the writer. Reading the stream before
                // this point would give incomplete bytes.
                document.Close();

                // MemoryStream.ToArray still returns the contents after the writer has closed the
                // stream, and it runs before the using block disposes it.
                return stream.ToArray();
            }
        }
    }
}
