/*
 * Tests the reference and back-office records: currencies and countries from the seed, bank
 * accounts with their statement items and documents, suppliers, downloadable files grouped by
 * name, and customer feedback. Each test writes through the model's static methods and reads back
 * with the list and id lookups. The order of calls within a test matters, for example a document
 * is attached, read, removed and read again.
 */
using sysaNia.Models;

namespace sysaNia.Tests;

public class RecordTests : DbTest
{
    [Fact]
    public void CurrenciesAndCountriesAreRead()
    {
        AddCurrenciesAndCountries();

        Currency eur = Currency.Get(2);
        // Value is the factor that converts prices into this currency, as 5 × 0.04 = 0.2 in
        // ProductTests.
        Assert.Equal((0.04m, "€", "2000145399/0802"), (eur.Value, eur.Symbol, eur.BankAccount));
        Assert.Equal(2, Currency.GetList().Count());
        // Unknown ids give null in both lookups.
        Assert.Null(Currency.Get(9));
        Country sk = Country.Get(2);
        Assert.Equal(("Slovensko", "SK", true, Translate.SkLangId), (sk.Name, sk.Code, sk.IsEU, sk.LangId));
        Assert.Equal(new[] { "CZ", "SK", "DE" }, Country.GetList().Select(x => x.Code));
        Assert.Null(Country.Get(9));
    }

    [Fact]
    public void BankAccountsAndStatementsAreKept()
    {
        // The third account gets no account number, and GetAccount returns that as null. The list
        // is sorted by id before comparing.
        Bank.AddAccount("CZK", "Koruna", 1m, "Kč", 1, "2000145399/0800", "CZ65 0800", "GIBACZPX", 7);
        Bank.AddAccount("EUR", "Euro", 0.04m, "€", 0, null, null, null, 8);
        // UpdateAccount takes the id, Iban, Swift and account number first, in a different order
        // from AddAccount.
        Bank.UpdateAccount(2, "CZ11 2010", "FIOBCZPP", "2100000002/2010", "EUR", "Euro", 0.04m, "€", 0, 8);
        Bank.AddAccount("USD", "Dollar", 0.05m, "$", 0, null, null, null, 9);
        Assert.Equal(new[] { ("2000145399/0800", 1), ("2100000002/2010", 2), (null, 3) }, Bank.GetAccount().Select(x => (x.Account_number, x.Id)).OrderBy(x => x.Id));

        // Statement items take the account id, date, month number, document name and content; item
        // 2 has no date and no document.
        Bank.AddBankItem(1, new DateTime(2024, 5, 6, 14, 30, 0), 5, "may.pdf", [1, 2]);
        Bank.AddBankItem(2, null, 6, null, null);
        var list = Bank.GetList().ToList();
        Assert.Equal(2, list.Count);
        Bank may = list[0];
        // Each item carries its account's currency fields, so item 1 shows Kč, CZK and 1.
        Assert.Equal((1, new DateTime(2024, 5, 6, 14, 30, 0), 5, "may.pdf", "Kč", "CZK", 1m), (may.Id_account, may.Date, may.Month, may.Documents_name, may.Valuta, may.Code, may.Value));
        Assert.Equal(new byte[] { 1, 2 }, may.Documents_data);
        // Item 2 shows the Iban and Swift that UpdateAccount set.
        Assert.Equal(("CZ11 2010", "FIOBCZPP"), (list[1].Iban, list[1].Swift));
        Assert.Null(list[1].Date);
        Assert.Null(Bank.GetDocument(list[1].Id));

        // InsertDock attaches a document to an existing item, and DeleteDocument removes only the
        // document.
        Bank.InsertDock(list[1].Id, "june.pdf", [3]);
        Assert.Equal(new byte[] { 3 }, Bank.GetDocument(list[1].Id));
        Bank.DeleteDocument(may.Id);
        Assert.Null(Bank.GetDocument(may.Id));

        Bank.UpdateBankItem(may.Id, 2, new DateTime(2024, 7, 8, 14, 30, 0), 7, "july.pdf", [4]);
        may = Bank.GetList().First(x => x.Id == may.Id);
        // The update is expected to keep only the date part, dropping the 14:30 time that
        // AddBankItem kept.
        Assert.Equal((2, new DateTime(2024, 7, 8), 7, "july.pdf"), (may.Id_account, may.Date, may.Month, may.Documents_name));
        // Passing null content on update clears the document.
        Bank.UpdateBankItem(may.Id, 2, null, 7, null, null);
        Assert.Null(Bank.GetDocument(may.Id));

        Bank.Delete(may.Id);
        Assert.Single(Bank.GetList());
    }

    [Fact]
    public void SuppliersAreAddedUpdatedAndDeleted()
    {
        // Phone and email fields passed as null read back as null, as Phone2 shows below.
        Suppliers.Add("Bio s.r.o.", "12345678", "CZ12345678", "Polní 3", "Olomouc", 77900, "CZ", "+420 585 000 000", null, null, "bio@example.com");
        Suppliers.Add("Herba a.s.", null, null, "Lesní 4", "Zlín", 76001, "CZ", "+420 577 000 000", "+420 600 000 000", "577 000 001", null);

        Suppliers bio = Suppliers.GetList().First();
        Assert.Equal(("12345678", "Polní 3", 77900, "bio@example.com", null), (bio.Ico, bio.Address, bio.ZipCode, bio.Email, bio.Phone2));
        Suppliers.Update(bio.Id, "Bio CZ s.r.o.", "87654321", "CZ87654321", "Polní 5", "Olomouc", 77900, "CZ", "+420 585 111 111", null, null, "info@example.com");
        Assert.Equal(("Bio CZ s.r.o.", "87654321", "info@example.com"), (Suppliers.GetById(bio.Id).Name, Suppliers.GetById(bio.Id).Ico, Suppliers.GetById(bio.Id).Email));
        // GetSuppliers lists both suppliers after the rename.
        Assert.Equal(new[] { "Bio CZ s.r.o.", "Herba a.s." }, Suppliers.GetSuppliers().Select(x => x.Name));

        Suppliers.Delete(bio.Id);
        Assert.Null(Suppliers.GetById(bio.Id));
        Assert.Single(Suppliers.GetList());
    }

    [Fact]
    public void DownloadsAreAddedFoundByGroupAndDeleted()
    {
        // AddFile returns the new id as a nullable int.
        int? manual = DownloadFileItem.AddFile("Manuals", "manual.pdf", [1, 2], "application/pdf");
        int? price = DownloadFileItem.AddFile("Prices", "prices.xlsx", [3], "application/vnd.ms-excel");

        Assert.Equal(2, DownloadFileItem.GetList().Count());
        Assert.Equal("manual.pdf", DownloadFileItem.GetById(manual.Value).FileName);
        Assert.Equal(new byte[] { 1, 2 }, DownloadFileItem.GetFile(manual.Value));
        // The group lookup ignores case and surrounding spaces.
        Assert.Equal(manual, Assert.Single(DownloadFileItem.GetFileByGroup(" MANUALS ")).Id);
        // GetGroups lists each group name once.
        Assert.Equal(new[] { "Manuals", "Prices" }, DownloadFileItem.GetGroups());

        // UpdateFile reports whether the id existed. Moving the price file into Manuals leaves two
        // files in that group.
        Assert.True(DownloadFileItem.UpdateFile(price.Value, "Manuals", "prices-2024.xlsx", [4], "application/vnd.ms-excel"));
        Assert.False(DownloadFileItem.UpdateFile(999, "Manuals", "x", [5], "text/plain"));
        Assert.Equal(2, DownloadFileItem.GetFileByGroup("manuals").Count());

        DownloadFileItem.DeleteFile(manual.Value);
        Assert.Null(DownloadFileItem.GetById(manual.Value));
        Assert.Null(DownloadFileItem.GetFile(manual.Value));
    }

    [Fact]
    public void FeedbackIsCreatedListedAndAnswered()
    {
        Feedback first = Feedback.Create("jana@example.com", "Kdy dorazí zásilka?");
        Feedback second = Feedback.Create("petr@example.com", "Děkuji");

        Assert.Equal("Kdy dorazí zásilka?", Feedback.GetById(first.Id).Message);
        first.Response = "Zítra.";
        // Update saves the response and sets Done. The second item, updated with no response,
        // keeps an empty string yet also leaves the open list.
        first.Update();
        second.Update();

        Feedback answered = Feedback.GetById(first.Id);
        Assert.Equal("Zítra.", answered.Response);
        Assert.NotNull(answered.Done);
        Assert.Equal("", Feedback.GetById(second.Id).Response);
        // GetList() lists only feedback not yet done, while GetList(true) also lists the done
        // ones.
        Assert.Empty(Feedback.GetList());
        Assert.Equal(2, Feedback.GetList(true).Count());
        Assert.Null(Feedback.GetById(999));
        // A new message appears in the open list again.
        Feedback.Create("eva@example.com", "Dotaz");
        Assert.Single(Feedback.GetList());
    }
}
