/*
 * Tests the product side of the model: product cards with ingredients and files, and lookups by
 * barcode and producer code. It also covers stock intake, whose markup bands set prices in every
 * currency, storage quantities, the per-level price table, ingredient substances and units, and
 * product ratings. Most data is inserted straight into tables with Exec and read back through the
 * model's static methods. The constructor seeds currencies and countries, so costs can be
 * converted and priced for currencies 1 and 2.
 */
using sysaNia.Models;

namespace sysaNia.Tests;

public class ProductTests : DbTest
{
    public ProductTests()
    {
        AddCurrenciesAndCountries();
    }

    /// <summary>
    /// Product 1 gets ingredient 10 in unit 1 and ingredient 11 in unit 2, which has no units row;
    /// product 2 gets ingredient 11 in unit 1. The tests expect one ingredient per product, so the
    /// row with the missing unit is not read.
    /// </summary>
    static void AddIngredients()
    {
        Exec("INSERT INTO [units] ([id], [code], [usymbol], [ucode]) VALUES (1, 'mg', 'mg', 'MG')");
        Exec("INSERT INTO [ingredient] ([id], [name]) VALUES (10, 'Ascorbic acid'), (11, 'Zinc')");
        Exec("INSERT INTO [product_ingredient] ([product_id], [ingredient_id], [weight], [unit_id], [rhp]) VALUES (1, 10, 500, 1, 625), (1, 11, 10, 2, 100), (2, 11, 15, 1, 150)");
    }

    [Fact]
    public void ProductIsReadWithItsIngredientsAndFiles()
    {
        AddProduct(1, "Vitamin C", "8594000000017", producerId: 77);
        AddProduct(2, "Zinek", "8594000000024");
        AddIngredients();
        ProductFile.AddProductFile(1, "leaflet.pdf", "application/pdf", [1, 2]);

        Product product = Product.GetById(1);
        Assert.Equal(("Vitamin C", 77, true, false), (product.Name, product.ProducerId, product.IsVegano, product.IsLab));
        // Only the ingredient with an existing unit is listed. NameInternal comes from the table,
        // and Name is expected as Name_10 because no language row is written for it.
        Ingredient ingredient = Assert.Single(product.IngredientList);
        Assert.Equal((10, "Ascorbic acid", "Name_10", 500d, "mg", 625d), (ingredient.Id, ingredient.NameInternal, ingredient.Name, ingredient.Weight, ingredient.WeightUnit.USymbol, ingredient.RHP));
        Assert.Equal("leaflet.pdf", Assert.Single(product.FileList).Filename);
        Assert.Null(Product.GetById(3));

        Assert.Equal(new[] { 1, 2 }, Product.GetList().Select(x => x.Id));
        // A partial barcode finds product 2, whose barcode contains 024.
        Assert.Equal(2, Product.GetProductByBarcode("024").Id);
        Assert.Null(Product.GetProductByBarcode("999"));
        // GetProductByCode searches by the producer id set above.
        Assert.Equal(1, Product.GetProductByCode(77).Id);
        Assert.Null(Product.GetProductByCode(78));
    }

    [Fact]
    public void ProductCardIsUpdated()
    {
        AddProduct(1);

        // Arguments are id, OurProductId, ProducerId, barcode, DayRecomendation as a string (read
        // back as 2), TotalCount, the nine flags in the order asserted below, then V and H.
        Product.UpdateKardProduct(1, 501, 77, "8594000000017", "2", 60, true, false, true, false, true, false, true, false, true, "V1", "H2");

        Product product = Product.GetById(1);
        Assert.Equal((501, 77, "8594000000017", 2, 60), (product.OurProductId, product.ProducerId, product.Barcode, product.DayRecomendation, product.TotalCount));
        Assert.Equal((true, false, true, false, true, false, true, false, true),
            (product.IsGmoFree, product.IsVegano, product.IsGlutenFree, product.IsSoyFree, product.IsNoEurope, product.IsLab, product.IsCer, product.IsVeganCapsule, product.IsPregnat));
        Assert.Equal(("V1", "H2"), (product.V, product.H));
        // GetList reads V and H too, not only GetById.
        Assert.Equal(("V1", "H2"), (Product.GetList().Single().V, Product.GetList().Single().H));
    }

    [Fact]
    public void StockIntakeAddsTheCountAndPricesEveryCurrencyByItsMarkupBand()
    {
        AddProduct(1, skladCount: 4);

        // Adds 10 pieces at cost 5 in currency 1: the count becomes 4 + 10 = 14, and since 5 lies
        // in the band from 4 to under 6, the base is 5 × 5.5 = 27.5.
        Product.UpdateProductAndPrice(1, 10, 5m);

        Assert.Equal(14, Scalar("SELECT [sklad_count] FROM [product] WHERE [id]=1"));
        ProductPriceTable czk = ProductPriceTable.GetTable(1, 1);
        Assert.Equal((5m, 27.5m), (czk.PriceCost, czk.PriceBase));
        // Level prices take the level's sale percent off the base: 15% for level 1, 66% for level
        // 18.
        Assert.Equal(27.5m - 27.5m * 0.15m, czk.Price01);
        Assert.Equal(27.5m - 27.5m * 0.66m, czk.Price18);
        ProductPriceTable eur = ProductPriceTable.GetTable(1, 2);
        // The cost converts at 0.04, so 5 × 0.04 = 0.2; that is under 4, so six times it gives
        // 1.2.
        Assert.Equal((0.2m, 1.2m), (eur.PriceCost, eur.PriceBase));

        // A cheaper intake keeps the prices and records the cost.
        Product.UpdateProductAndPrice(1, 1, 3m);
        czk = ProductPriceTable.GetTable(1, 1);
        Assert.Equal((3m, 27.5m), (czk.PriceCost, czk.PriceBase));

        // A dearer one prices anew: under 4 six times the cost, from 4 five and a half, from 6 five times.
        Product.UpdateProductAndPrice(1, 1, 8m);
        // 8 lies in the top band: 8 × 5 = 40.
        Assert.Equal(40m, ProductPriceTable.GetTable(1, 1).PriceBase);
        Product.UpdateProductAndPrice(1, 1, 200m);
        // Cost 200 gives 1000 in currency 1. Converted, it is 8 in currency 2, which again gives
        // 40.
        Assert.Equal((1000m, 40m), (ProductPriceTable.GetTable(1, 1).PriceBase, ProductPriceTable.GetTable(1, 2).PriceBase));
    }

    [Fact]
    public void StorageIntakeSetsTheCountWithoutPriceAndAddsItWithAPrice()
    {
        AddProduct(1);
        Exec("INSERT INTO [storage] ([id], [account_code], [account_number]) VALUES (1, 'CZ', '26000245')");
        Exec("INSERT INTO [storage_items] ([storage_id], [product_id], [count]) VALUES (1, 1, 5)");

        // Without a price the count is set to 3 rather than added, and no price table is created.
        Storage.UpdateProductQuantityAndPrice(1, 3);
        Assert.Equal(3, Storage.GetById(1).GetCount(1));
        Assert.Null(ProductPriceTable.GetTable(1, 1));

        // With a price, 4 is added to 3 for a count of 7. Cost 2 is under 4, so the base is 12; in
        // currency 2 the cost is 0.08, giving 0.48.
        Storage.UpdateProductQuantityAndPrice(1, 4, 2m);
        Assert.Equal(7, Storage.GetById(1).GetCount(1));
        Assert.Equal((2m, 12m), (ProductPriceTable.GetTable(1, 1).PriceCost, ProductPriceTable.GetTable(1, 1).PriceBase));
        Assert.Equal(0.48m, ProductPriceTable.GetTable(1, 2).PriceBase);
    }

    [Fact]
    public void PriceTableFallsBackToCurrencyOneAndGivesTheLevelPrice()
    {
        AddProduct(1);
        // Recalc derives the level prices from PriceBase before Update stores the table.
        var table = new ProductPriceTable { ProductId = 1, CurrencyId = 1, PriceBase = 100m, PriceCost = 20m };
        table.Recalc();
        table.Update();

        // Currency 3 has no table of its own, so GetTable falls back to currency 1's table. A
        // product without any table gives null.
        Assert.Equal(100m, ProductPriceTable.GetTable(1, 3).PriceBase);
        Assert.Null(ProductPriceTable.GetTable(2, 1));
        // Level 0 is the base price. Level 1 is 100 - 15% = 85, level 3 is 100 - 21% = 79, and
        // level 18 is 100 - 66% = 34.
        Assert.Equal(100m, ProductPriceTable.Get(1, 1, 0));
        Assert.Equal(85m, ProductPriceTable.Get(1, 1, 1));
        Assert.Equal(79m, ProductPriceTable.Get(1, 1, 3));
        Assert.Equal(34m, ProductPriceTable.Get(1, 1, 18));
        // Unlike GetTable, Get does not fall back to currency 1.
        Assert.Null(ProductPriceTable.Get(1, 2, 1));
        Assert.Null(ProductPriceTable.Get(2, 1, 1));
        Assert.Equal(0.66m, BonusTable.Get(18).SalePercent);
        // 18 is the last level with a bonus row.
        Assert.Null(BonusTable.Get(19));
    }

    [Fact]
    public void ProductFilesAreAddedReadAndDeleted()
    {
        // Files are stored against product ids 1 and 2 without any product rows being added in
        // this test.
        ProductFile.AddProductFile(1, "leaflet.pdf", "application/pdf", [1, 2, 3]);
        ProductFile.AddProductFile(1, "photo.png", "image/png", [4]);
        ProductFile.AddProductFile(2, "card.pdf", "application/pdf", [5]);

        var files = ProductFile.GetByProductId(1).ToList();
        Assert.Equal(new[] { "leaflet.pdf", "photo.png" }, files.Select(x => x.Filename));
        Assert.Equal("application/pdf", ProductFile.GetById(files[0].Id).ContentType);
        Assert.Equal(new byte[] { 1, 2, 3 }, ProductFile.GetFile(files[0].Id));
        // GetByProductAll groups files by product id.
        var all = ProductFile.GetByProductAll();
        Assert.Equal((2, 1), (all[1].Count, all[2].Count));

        ProductFile.DeleteProductFile(files[0].Id);
        // Deleting removes both the record and its content.
        Assert.Null(ProductFile.GetById(files[0].Id));
        Assert.Null(ProductFile.GetFile(files[0].Id));
        Assert.Single(ProductFile.GetByProductId(1));
    }

    [Fact]
    public void IngredientsSubsAndUnitsAreRead()
    {
        AddIngredients();
        // Substance 1 has a null comment, which the list is expected to read as an empty string.
        Exec("INSERT INTO [subs] ([id], [name], [name_sp], [comment]) VALUES (1, 'Kyselina', 'Acidum', NULL), (2, 'Zinek', 'Zincum', 'ze zinku')");
        Exec("INSERT INTO [ing2sub] ([ing_id], [sub_id], [mass], [weight_id]) VALUES (10, 1, 0.5, 1)");

        Assert.Equal("mg", MetricUnit.GetDict()[1].Code);
        Assert.Equal("Zinc", Ingredient.GetDict()[11].NameInternal);
        var byProduct = Ingredient.GetByProductAll();
        // Product 1 counts one ingredient, because the unit-2 row is again left out.
        Assert.Equal((1, 1), (byProduct[1].Count, byProduct[2].Count));
        Assert.Equal(150d, byProduct[2][0].RHP);

        Assert.Equal(new[] { "", "ze zinku" }, IngredientSub.GetList().Select(x => x.Comment));
        // GetList with an ingredient id gives only the substances linked to it through ing2sub;
        // ingredient 11 has none.
        IngredientSub sub = Assert.Single(IngredientSub.GetList(10));
        Assert.Equal(("Kyselina", "Acidum", 0.5d, 1), (sub.Name, sub.NameSp, sub.Mass, sub.WeightId));
        Assert.Empty(IngredientSub.GetList(11));
    }

    [Fact]
    public void RatingNeedsAnOrderNewerThanTheLastRateAndStaysWithinZeroToFive()
    {
        AddProduct(1);
        AddProduct(2);
        // The order for product 2 has status 0 and is expected not to qualify, so rating product 2
        // fails.
        AddLine(AddOrder("CZ", "100", created: new DateTime(2024, 5, 6)), 1, 1, 10m);
        AddLine(AddOrder("CZ", "100", status: 0, created: new DateTime(2024, 5, 7)), 2, 1, 10m);

        Assert.Null(Rate.Create("CZ", "100", 2, DateTime.Now, 4, "not sent yet"));
        // Client CZ/200 has no order containing product 1.
        Assert.Null(Rate.Create("CZ", "200", 1, DateTime.Now, 4, "never bought"));

        // A value of 7 is clamped to 5.
        Rate first = Rate.Create("CZ", "100", 1, DateTime.Now, 7, "výborné");
        Assert.Equal(5, first.Value);
        // A further rating needs an order created after the previous rating.
        Assert.Null(Rate.Create("CZ", "100", 1, DateTime.Now, 4, "again"));

        // An order created a minute ahead qualifies; -3 is clamped to 0.
        AddLine(AddOrder("CZ", "100", created: DateTime.Now.AddMinutes(1)), 1, 1, 10m);
        Assert.Equal(0, Rate.Create("CZ", "100", 1, DateTime.Now, -3, "zklamání").Value);

        Assert.Equal(new[] { 5d, 0d }, Rate.GetList(1, "CZ", "100").Select(x => x.Value));
        // StarRate averages the ratings: (5 + 0) / 2 = 2.5.
        Assert.Equal(2.5d, Product.GetById(1).StarRate);
        Assert.Empty(Rate.GetList(2));
    }
}
