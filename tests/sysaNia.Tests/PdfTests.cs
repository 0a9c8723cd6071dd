/*
 * Renders the registration form, proform, invoice and bill PDFs through PdfHelper and checks them
 * by extracting the page text with PdfPig. The constructor starts the shared services server,
 * whose language rows supply the Czech titles and labels asserted here. It then seeds a leader
 * account, a client account linked to it with one address, products 1 and 2, and order 101, whose
 * proform and invoice numbers carry another year-month prefix. Tests build order 102 with two
 * lines through OrderWithLines. Rendering a proform or invoice also registers its number, and the
 * tests read that number back from the database.
 */
using System.Globalization;
using sysaNia.Models;
using sysaNia.Utils.Helper;
using UglyToad.PdfPig;

namespace sysaNia.Tests;

public class PdfTests : DbTest
{
    public PdfTests()
    {
        // This must run before anything translates, because Start writes the language rows the
        // PDFs look up.
        Services.Start();
        AddCurrenciesAndCountries();
        // This leader's name and code are what the confirmed registration line prints.
        AddAccount("CZ", "26000245", level: 18, name: "Karel", family: "Novák");
        AddAccount("CZ", "100", "CZ", "26000245");
        Address.Create("CZ", "100", "Jana Nováková", null, "Masarykova 1", "Brno", "602 00", 1);
        AddProduct(1);
        AddProduct(2);
        // This order's numbers are under another year-month prefix, so order 102 starts the
        // current month's series.
        AddOrder("CZ", "100", id: 101, proform: 24010007, invoice: 24010007);
    }

    static string Text(byte[] pdf)
    {
        using PdfDocument doc = PdfDocument.Open(pdf);
        // Joins the text of every page, so assertions do not depend on where a page breaks.
        return string.Join("\n", doc.GetPages().Select(x => x.Text));
    }

    /// <summary>
    /// Two decimals with the current culture's separators, the form in which amounts are expected
    /// to appear in the PDF.
    /// </summary>
    static string Price(decimal value) => value.ToString("N2", CultureInfo.CurrentCulture.NumberFormat);

    Order OrderWithLines(int currencyId, decimal delivery, decimal cod)
    {
        // The lines give 2 × 123.5 = 247 and 1 × 50 = 50, a product total of 297. The discount of
        // 10 and tax of 0.21 feed the totals the callers assert.
        int id = AddOrder("CZ", "100", id: 102, currencyId: currencyId, delivery: delivery, cod: cod, discount: 10m, tax: 0.21m, paid: new DateTime(2024, 6, 10));
        AddLine(id, 1, 2, 123.5m);
        AddLine(id, 2, 1, 50m);
        return Order.GetById(id, true);
    }

    [Fact]
    public void RegistrationWithoutSubmitTokenHasSignatureLines()
    {
        string text = Text(PdfHelper.Registration(CzLang, Account.GetById("CZ", "100")));

        Assert.Contains("Registrační formulář", text);
        Assert.Contains("CZ100", text);
        Assert.Contains("Jana", text);
        Assert.Contains("Podpis:", text);
        // Without a token the form ends with a signature field and no confirmation.
        Assert.DoesNotContain("Registraci potvrdil", text);
    }

    [Fact]
    public void RegistrationWithADoneTokenNamesTheLeaderDateAndIp()
    {
        AccountRegSubmitToken token = AccountRegSubmitToken.Create("CZ", "100", "CZ", "26000245");
        // Done and Ip are set only on the object passed to Registration; nothing is saved.
        token.Done = new DateTime(2024, 5, 6, 7, 8, 9);
        token.Ip = "192.0.2.7";

        string text = Text(PdfHelper.Registration(CzLang, Account.GetById("CZ", "100"), token));

        Assert.Contains("Registraci potvrdil Karel Novák - CZ26000245", text);
        // The date is printed as day.month.year hours:minutes:seconds.
        Assert.Contains("Dne 06.05.2024 07:08:09 z IP 192.0.2.7", text);
        Assert.DoesNotContain("Podpis:", text);
    }

    [Fact]
    public void ProformRegistersItsNumberAndShowsClientProductsAndSums()
    {
        long number = long.Parse($"{DateTime.Now:yyMM}0001");
        Order order = OrderWithLines(1, 99m, 30m);

        // Rendering the proform registers its number as a side effect.
        string text = Text(PdfHelper.Proform(CzLang, order));

        Assert.Equal(number, Order.GetById(order.Id).ProformNumber);
        Assert.Contains($"Zálohová faktura {number}", text);
        Assert.Contains("Jana Nováková", text);
        Assert.Contains("Masarykova 1", text);
        Assert.Contains("Vitamin C", text);
        Assert.Contains("Zinek", text);
        // For currency 1, Kč follows the amount directly.
        Assert.Contains($"{Price(123.5m)}Kč", text);
        Assert.Contains($"{Price(247m)}Kč", text);
        Assert.Contains("Doprava", text);
        Assert.Contains($"{Price(99m)}Kč", text);
        Assert.Contains("Dobírka", text);
        // (247 + 50 + 99 + 30 - 10) * 1.21
        Assert.Contains($"{Price(503.36m)}Kč", text);
    }

    [Fact]
    public void InvoiceRegistersItsNumberAndShowsTheSumsInTheOrdersCurrency()
    {
        long number = long.Parse($"{DateTime.Now:yyMM}0001");
        // Currency 2 with no delivery or cash-on-delivery charge; the Doprava row is then expected
        // to be left out.
        Order order = OrderWithLines(2, 0m, 0m);

        string text = Text(PdfHelper.Invoice(CzLang, order));

        Assert.Equal(number, Order.GetById(order.Id).InvoiceNumber);
        Assert.Contains($"Faktura {number}", text);
        Assert.Contains("Jana Nováková", text);
        Assert.Contains("Zinek", text);
        // The product price is printed in the order's currency as stored, followed by €. Price
        // formats the total 358.886 to two decimals.
        Assert.Contains($"{Price(50m)}€", text);
        Assert.DoesNotContain("Doprava", text);
        // (247 + 50 - 10 * 0.04) * 1.21
        Assert.Contains($"{Price(358.886m)}€", text);
    }

    [Fact]
    public void BillListsTheProductsAndCounts()
    {
        Order order = OrderWithLines(1, 99m, 0m);

        string text = Text(PdfHelper.Bill(CzLang, order));

        // The bill title carries the order id padded to eight digits. A bill shows no prices at
        // all, hence no Kč anywhere.
        Assert.Contains("Dodací list 00000102", text);
        Assert.Contains("Vitamin C", text);
        Assert.Contains("Zinek", text);
        Assert.Contains("Masarykova 1", text);
        Assert.DoesNotContain("Kč", text);
    }

    [Fact]
    public void EveryPageOfALongBillShowsThePageCount()
    {
        int id = AddOrder("CZ", "100", id: 102);
        // 58 more single lines, enough to spill onto a second page.
        for (int product = 3; product <= 60; product++)
        {
            AddProduct(product);
            AddLine(id, product, 1, 10m);
        }

        using PdfDocument doc = PdfDocument.Open(PdfHelper.Bill(CzLang, Order.GetById(id, true)));

        var pages = doc.GetPages().ToList();
        Assert.True(pages.Count > 1);
        foreach (var page in pages)
        {
            // The footer's "Page: n / " is the lowest "/" on the page; the count stands right after it.
            var slash = page.Letters.Where(x => x.Value == "/").MinBy(x => x.StartBaseLine.Y);
            // PDF baselines grow upward, so MinBy gives the lowest slash. Letters starting within
            // 20 units right of it and less than 8 units off its baseline form the page count.
            var after = page.Letters.Where(x => x.StartBaseLine.X > slash.EndBaseLine.X && x.StartBaseLine.X < slash.EndBaseLine.X + 20
                && Math.Abs(x.StartBaseLine.Y - slash.StartBaseLine.Y) < 8);
            // Ordering those letters by X rebuilds a multi-digit count such as 12.
            Assert.Equal(pages.Count.ToString(), string.Concat(after.OrderBy(x => x.StartBaseLine.X).Select(x => x.Value)).Trim());
        }
    }
}
