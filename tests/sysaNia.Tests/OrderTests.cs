/*
 * Tests the order model against the test database that DbTest provides. It covers addresses per
 * client, order lists filtered by client and paid date, totals and order numbers, saving orders
 * and their lines, attached documents, and the month-based proform and invoice numbering. Each
 * test seeds rows through the DbTest helpers AddOrder, AddLine and AddProduct, then reads them
 * back through the model's static methods, so every expected value traces to the seeded counts and
 * prices. The constructor seeds currencies, countries and products 1 and 2 before each test, and
 * the order lines refer to those products.
 */
using System.Globalization;
using sysaNia.Models;

namespace sysaNia.Tests;

public class OrderTests : DbTest
{
    public OrderTests()
    {
        AddCurrenciesAndCountries();
        // Order lines in these tests use only product ids 1 and 2;
        // OrderLinesAreAddedUpdatedAndDeleted reads the name seeded here back as ProductName.
        AddProduct(1, "Vitamin C");
        AddProduct(2, "Zinek");
    }

    [Fact]
    public void AddressesAreCreatedListedAndRemoved()
    {
        // The first address has a person name and no company, the second a company and no person;
        // the null company is expected to read back as an empty string.
        Address.Create("CZ", "100", "Jana Nováková", null, "Masarykova 1", "Brno", "602 00", 1);
        Address.Create("CZ", "100", null, "Firma s.r.o.", "Hlavní 2", "Praha", "110 00", 3);

        // The lower-case country code still finds both rows, so the lookup does not depend on
        // case.
        var list = Address.GetList("cz", "100").ToList();
        Assert.Equal(2, list.Count);
        Address first = Address.GetById(list[0].Id);
        // Country id 1 resolves to its seeded name through first.Country.
        Assert.Equal(("Masarykova 1", "Brno", "602 00", "Česká republika", "Jana Nováková", ""),
            (first.Street, first.City, first.Postcode, first.Country.Name, first.Fio, first.Company));
        Assert.True(first.IsActive);

        // Remove keeps the row: the list with false leaves the removed address out, while the
        // default call after it still counts both.
        Address.Remove(list[0].Id);
        Assert.Equal("Hlavní 2", Assert.Single(Address.GetList("CZ", "100", false)).Street);
        Assert.Equal(2, Address.GetList("CZ", "100").Count());
    }

    [Fact]
    public void OrderListFiltersByClientAndPaidDatesAndLoadsItsLines()
    {
        // Five orders for two clients. The storage order is expected in no GetList result, only in
        // GetListOrderSklad.
        int january = AddOrder("CZ", "100", paid: new DateTime(2024, 1, 10));
        int june = AddOrder("CZ", "100", paid: new DateTime(2024, 6, 10));
        int unpaid = AddOrder("CZ", "100");
        int other = AddOrder("CZ", "200", paid: new DateTime(2024, 6, 10));
        int storage = AddOrder("CZ", "100", paid: new DateTime(2024, 6, 10), storage: true);
        AddLine(june, 1, 2, 100m);
        AddLine(june, 2, 1, 50m);
        AddLine(storage, 1, 5, 80m);

        // The expected arrays follow creation order, and Assert.Equal also checks that order.
        Assert.Equal(new[] { january, june, unpaid, other }, Order.GetList().Select(x => x.Id));
        Assert.Equal(new[] { january, june, unpaid }, Order.GetList("CZ", "100").Select(x => x.Id));
        // Dates filter on the paid date: the March-to-December window drops the January order,
        // while the unpaid order, having no paid date, stays in every filtered list.
        Assert.Equal(new[] { june, unpaid }, Order.GetList("CZ", "100", false, new DateTime(2024, 3, 1), new DateTime(2024, 12, 31)).Select(x => x.Id));
        Assert.Equal(new[] { june, unpaid, other }, Order.GetList(datefrom: new DateTime(2024, 3, 1)).Select(x => x.Id));
        // dateto alone cuts both June orders and again keeps the unpaid one.
        Assert.Equal(new[] { january, unpaid }, Order.GetList("CZ", "100", dateto: new DateTime(2024, 3, 1)).Select(x => x.Id));

        // Passing true loads the lines: 2 × 100 + 1 × 50 = 250. Without it Products stays null.
        Order withLines = Order.GetList("CZ", "100", true).Single(x => x.Id == june);
        Assert.Equal(250m, withLines.ProductsSumm);
        Assert.Null(Order.GetList("CZ", "100").Single(x => x.Id == june).Products);

        // The one storage line gives 5 × 80 = 400. Client CZ/200 has only an ordinary order, so
        // its storage list is empty.
        Order sklad = Assert.Single(Order.GetListOrderSklad(loadProductList: true));
        Assert.Equal(storage, sklad.Id);
        Assert.True(sklad.IsStorageOrder);
        Assert.Equal(400m, sklad.ProductsSumm);
        Assert.Empty(Order.GetListOrderSklad("CZ", "200"));
    }

    [Fact]
    public void OrderIsReadWithItsTotalsAndNumber()
    {
        // Currency 2 converts at 0.04 (the value RecordTests reads for it), which is why the
        // discount of 10 counts as 0.4 below.
        int id = AddOrder("CZ", "100", currencyId: 2, created: new DateTime(2024, 5, 6), delivery: 5m, cod: 2m, discount: 10m, tax: 0.21m);
        AddLine(id, 1, 2, 10m);
        AddLine(id, 2, 3, 5m);

        Order order = Order.GetById(id, true);

        Assert.Equal(2, order.Products.Count);
        // 2 × 10 + 3 × 5 = 35.
        Assert.Equal(35m, order.ProductsSumm);
        // 35 minus the converted discount, 10 × 0.04 = 0.4. Delivery and cash on delivery are not
        // part of this base.
        Assert.Equal(34.6m, order.SummForBonusCalc);
        // (35 + 5 + 2 - 0.4) × 1.21 = 50.336, rounded to 50.34.
        Assert.Equal(Math.Round((35m + 5m + 2m - 0.4m) * 1.21m, 2), order.TotalSumm);
        // The number is the creation year, then the two-digit week of year (weeks start on Monday,
        // and week 1 begins on the first day of the year), then the id padded to five digits, so
        // id 7 ends in 00007.
        int week = new GregorianCalendar().GetWeekOfYear(new DateTime(2024, 5, 6), CalendarWeekRule.FirstDay, DayOfWeek.Monday);
        Assert.Equal($"2024{week:D2}{id:D5}", order.StringOrderNumber);
        // No proform number has been registered yet, so the string form is Unk_Number.
        Assert.Equal("Unk_Number", order.StringProformNumber);
        Assert.Null(Order.GetById(id).Products);
        // An unknown id gives null rather than throwing.
        Assert.Null(Order.GetById(999));
    }

    [Fact]
    public void UpdateWritesTheOrderAndItsLinesAndDeletesALineWhoseCountIsZero()
    {
        int id = AddOrder("CZ", "100");
        AddLine(id, 1, 2, 10m);
        AddLine(id, 2, 3, 5m);
        Order order = Order.GetById(id, true);

        // Setting the second line's count to 0 is expected to delete that line when Update saves.
        order.Status = (int)OrderStatusEnum.Sended;
        order.Sended = new DateTime(2024, 7, 1);
        order.DeliveryLink = "https://track.example/1";
        order.Products[0].Count = 4;
        order.Products[0].Price = 9m;
        order.Products[1].Count = 0;
        order.Update();

        Order stored = Order.GetById(id, true);
        Assert.Equal((int)OrderStatusEnum.Sended, stored.Status);
        Assert.Equal(new DateTime(2024, 7, 1), stored.Sended);
        Assert.Equal("https://track.example/1", stored.DeliveryLink);
        // Update also stamps Modified.
        Assert.NotNull(stored.Modified);
        OrderProduct line = Assert.Single(stored.Products);
        Assert.Equal((1, 4, 9m), (line.ProductId, line.Count, line.Price));
    }

    [Fact]
    public void OrderLinesAreAddedUpdatedAndDeleted()
    {
        int id = AddOrder("CZ", "100");
        // Arguments are order id, product id, count, price and the PriceWithDph value, here 1.21
        // times the price.
        OrderProduct.AddNewProduct(id, 1, 2, 10m, 12.1m);
        OrderProduct.AddNewProduct(id, 2, 1, 20m, 24.2m);
        var lines = Order.GetById(id, true).Products;

        Assert.Equal("Vitamin C", lines[0].ProductName);
        // UpdateProduct rewrites the second line with product 1, so after the first line is
        // deleted the remaining line is product 1 with the new count and prices.
        OrderProduct.UpdateProduct(lines[1].Id, id, 1, 7, 11m, 13.31m);
        OrderProduct.Delete(lines[0].Id);

        OrderProduct line = Assert.Single(Order.GetById(id, true).Products);
        Assert.Equal((1, 7, 11m, 13.31m), (line.ProductId, line.Count, line.Price, line.PriceWithDph));
    }

    [Fact]
    public void OrderDocumentsAreSetReadAndCleared()
    {
        int id = AddOrder("CZ", "100");

        // Each document kind is stored separately for the order, and each Is method reports
        // whether its kind is present.
        Order.SetProform(id, [1]);
        Order.SetInvoice(id, [2]);
        Order.SetBill(id, [3]);
        Assert.True(Order.IsProform(id) && Order.IsInvoice(id) && Order.IsBill(id));
        Assert.Equal(new byte[] { 1 }, Order.GetProform(id));
        Assert.Equal(new byte[] { 2 }, Order.GetInvoice(id));
        Assert.Equal(new byte[] { 3 }, Order.GetBill(id));

        // Setting null clears only the invoice; the proform stays.
        Order.SetInvoice(id, null);
        Assert.False(Order.IsInvoice(id));
        Assert.Null(Order.GetInvoice(id));
        Assert.True(Order.IsProform(id));
    }

    [Fact]
    public void ProformNumberIsKeptContinuedOrStartsTheMonth()
    {
        // The current month's first number: two-digit year, two-digit month, then 0001.
        long monthStart = long.Parse($"{DateTime.Now:yyMM}0001");
        // Order 101 holds the highest existing number, but under another year-month prefix, so it
        // must not be continued.
        AddOrder("CZ", "100", id: 101, proform: 24010007);
        // An order that already has a number keeps it when registered again.
        Order kept = Order.GetById(AddOrder("CZ", "100", id: 102, proform: 24010003));
        Order first = Order.GetById(AddOrder("CZ", "100", id: 103));
        Order next = Order.GetById(AddOrder("CZ", "100", id: 104));

        kept.RegisterProformNumber();
        // 103 gets the month's first number, and 104, registered after it, gets the next one. The
        // in-memory objects are updated as well as the stored rows.
        first.RegisterProformNumber();
        next.RegisterProformNumber();

        Assert.Equal(24010003, Order.GetById(102).ProformNumber);
        Assert.Equal(monthStart, first.ProformNumber);
        Assert.Equal(monthStart, Order.GetById(103).ProformNumber);
        Assert.Equal(monthStart + 1, Order.GetById(104).ProformNumber);
        Assert.Equal((monthStart + 1).ToString(), next.StringProformNumber);
    }

    [Fact]
    public void InvoiceNumberIsKeptContinuedOrStartsTheMonth()
    {
        long monthStart = long.Parse($"{DateTime.Now:yyMM}0001");
        // Same scheme as the proform test, applied to the separate invoice series.
        AddOrder("CZ", "100", id: 101, invoice: 24010007);
        Order kept = Order.GetById(AddOrder("CZ", "100", id: 102, invoice: 24010003));
        Order first = Order.GetById(AddOrder("CZ", "100", id: 103));
        Order next = Order.GetById(AddOrder("CZ", "100", id: 104));

        kept.RegisterInvoiceNumber();
        first.RegisterInvoiceNumber();
        next.RegisterInvoiceNumber();

        Assert.Equal(24010003, Order.GetById(102).InvoiceNumber);
        Assert.Equal(monthStart, Order.GetById(103).InvoiceNumber);
        Assert.Equal(monthStart + 1, next.InvoiceNumber);
    }

    [Fact]
    public void NumberingWithoutAnyNumberedOrderStartsTheMonth()
    {
        long monthStart = long.Parse($"{DateTime.Now:yyMM}0001");
        // The proform and invoice series are independent: registering both on one order gives each
        // the month's first number.
        Order order = Order.GetById(AddOrder("CZ", "100", id: 101));

        order.RegisterProformNumber();
        order.RegisterInvoiceNumber();

        Assert.Equal((monthStart, monthStart), (Order.GetById(order.Id).ProformNumber, Order.GetById(order.Id).InvoiceNumber));
    }
}
