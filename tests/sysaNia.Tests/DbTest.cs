/*
 * The constructor also clears two static model caches. Exec and Scalar share Run, which binds an
 * object's properties as parameters. The Add helpers insert rows with fixed defaults, so a test
 * states only the values it checks. Because the database is chosen through process-wide state,
 * tests in the assembly run one at a time.
 */
using System.Reflection;
using sysaNia.Models;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sysaNia.Tests;

/// <summary>
/// Each test gets a fresh database on the SQL Server stand-in, made from the program's schema, and
/// fills it with data of its own through these helpers.
/// </summary>
public abstract class DbTest
{
    public static readonly Guid CzLang = Translate.CzLangId;

    protected DbTest()
    {
        UseNewDatabase();
    }

    public static void UseNewDatabase()
    {
        // Db.Provider and SYSANIA_DB belong to the whole process, which is why parallel test runs
        // are turned off: two tests at once would switch each other's database.
        Db.Provider = SqlServerStandIn.SqlServerStandInFactory.Instance;
        // A fresh GUID in the name gives each test its own file in the temp folder.
        string file = Path.Combine(Path.GetTempPath(), $"sysania-{Guid.NewGuid():N}.db");
        string schema = Path.Combine(AppContext.BaseDirectory, "schema.sql");
        Environment.SetEnvironmentVariable("SYSANIA_DB", $"Data Source={file};Schema={schema}");
        // The price and level caches of the models live for 30 seconds: a new database starts them anew.
        typeof(ProductPriceTable).GetField("Cache", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
        // The fields are found by name; if one is renamed, GetField returns null and the
        // null-forgiving access throws, failing every test as its constructor runs.
        typeof(LevelStat).GetField("CacheTime", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
    }

    /// <summary>Runs one statement; the properties of values are its parameters.</summary>
    public static void Exec(string sql, object values = null) => Run(sql, values, cmd => cmd.ExecuteNonQuery());

    /// <summary>
    /// Returns the first column of the first row; a NULL there comes back as DBNull.Value, as the
    /// password test expects.
    /// </summary>
    public static object Scalar(string sql, object values = null) => Run(sql, values, cmd => cmd.ExecuteScalar());

    /// <summary>
    /// Opens a connection for this one statement and disposes it afterwards, so no connection is
    /// kept between helper calls.
    /// </summary>
    static object Run(string sql, object values, Func<System.Data.IDbCommand, object> execute)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        // Each public property becomes a parameter named after it, so new { dic, number } fills
        // @dic and @number; a null values object adds none.
        foreach (PropertyInfo p in values?.GetType().GetProperties() ?? [])
            Db.SetParam(cmd, "@" + p.Name, p.GetValue(values));
        return execute(cmd);
    }

    public static void AddCountry(int id, string name, string code, bool isEu, Guid langId)
        => Exec("INSERT INTO [country] ([id], [name], [code], [is_eu], [lang_id]) VALUES (@id, @name, @code, @eu, @lang)",
            new { id, name, code, eu = isEu ? 1 : 0, lang = langId });

    /// <summary>
    /// The code doubles as the name, and appending the id to the bank strings makes them differ
    /// between currencies.
    /// </summary>
    public static void AddCurrency(int id, string code, decimal value, string symbol)
        => Exec("INSERT INTO [currency] ([id], [code], [name], [value], [symbol], [bank_iban], [bank_swift], [bank_account]) VALUES (@id, @code, @code, @value, @symbol, @iban, 'FIOBCZPP', @account)",
            new { id, code, value, symbol, iban = "CZ65 0800 0000 1920 0014 54" + id, account = "2000145399/080" + id });

    /// <summary>Czech crowns (1) and euros (2, 25 crowns to the euro), Czechia (1), Slovakia (2) and Germany (3).</summary>
    public static void AddCurrenciesAndCountries()
    {
        AddCurrency(1, "CZK", 1m, "Kč");
        // The value counts euros per crown: 1 / 25 = 0.04.
        AddCurrency(2, "EUR", 0.04m, "€");
        AddCountry(1, "Česká republika", "CZ", true, Translate.CzLangId);
        AddCountry(2, "Slovensko", "SK", true, Translate.SkLangId);
        AddCountry(3, "Deutschland", "DE", true, Translate.EnLangId);
    }

    /// <summary>
    /// By default this makes a level 1 account in country 1 without a leader, with an email built
    /// from the number. The DIC is 'CZ' joined to the number by the SQL || operator, so number 100
    /// gets CZ100.
    /// </summary>
    public static void AddAccount(string code, string number, string leaderCode = null, string leaderNumber = null,
        int level = 1, int country = 1, string email = null, DateTime? created = null, string name = "Jana", string family = "Nováková")
        => Exec("INSERT INTO [account] ([id_code], [id_number], [leader_code], [leader_number], [email], [level], [family], [name], [phone], [bill_postcode], [bill_country], [bill_city], [bill_street], [bill_dic], [bonus_balance], [created]) " +
                "VALUES (@code, @number, @leaderCode, @leaderNumber, @email, @level, @family, @name, '+420 777 000 111', '602 00', @country, 'Brno', 'Masarykova 1', 'CZ' || @number, 0, @created)",
            new { code, number, leaderCode, leaderNumber, email = email ?? $"{number}@example.com", level, family, name, country, created = created ?? new DateTime(2024, 3, 1) });

    /// <summary>
    /// Every product goes into category 1 with the vegano flag set, and the name defaults to
    /// Product followed by the id.
    /// </summary>
    public static void AddProduct(int id, string name = null, string barcode = null, int? producerId = null, int skladCount = 0)
        => Exec("INSERT INTO [product] ([id], [category_id], [name], [producer_id], [barcode], [sklad_count], [is_vegano]) VALUES (@id, 1, @name, @producerId, @barcode, @skladCount, 1)",
            new { id, name = name ?? $"Product {id}", producerId, barcode, skladCount });

    /// <summary>Adds an order and returns its id.</summary>
    public static int AddOrder(string clientCode, string clientNumber, DateTime? paid = null, bool storage = false, int status = 1,
        int currencyId = 1, DateTime? created = null, decimal delivery = 0, decimal cod = 0, decimal discount = 0, decimal tax = 0, int paymentType = 1,
        long? proform = null, long? invoice = null, int? id = null)
    {
        // The id column is written only when an id is given; otherwise the database assigns it,
        // and the @id parameter is set but not referenced.
        Exec("INSERT INTO [order] (" + (id == null ? "" : "[id], ") + "[status], [client_code], [client_number], [client_name], [client_email], [client_phone], [client_ico], [client_dic], [bill_address], [delivery_address], [delivery_price], [cod_price], [discount], [currency_id], [tax_percent], [created], [paid], [payment_type], [proform_number], [invoice_number], [bonus_done], [is_storage_order]) " +
             "VALUES (" + (id == null ? "" : "@id, ") + "@status, @clientCode, @clientNumber, 'Jana Nováková', 'jana@example.com', '+420 777 000 111', '12345678', 'CZ12345678', 1, 1, @delivery, @cod, @discount, @currencyId, @tax, @created, @paid, @paymentType, @proform, @invoice, 0, @storage)",
            new { status, clientCode, clientNumber, delivery, cod, discount, currencyId, tax, created = created ?? new DateTime(2024, 5, 6), paid, paymentType, proform, invoice, storage = storage ? 1 : 0, id });
        // The new order's id is read back as the highest id in the table.
        return (int)Scalar("SELECT MAX([id]) FROM [order]");
    }

    /// <summary>
    /// The second price is the first with 21 % added, so 22 becomes 26.62.
    /// </summary>
    public static void AddLine(int orderId, int productId, int count, decimal price)
        => OrderProduct.AddNewProduct(orderId, productId, count, price, price * 1.21m);
}
