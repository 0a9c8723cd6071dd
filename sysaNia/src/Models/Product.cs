/*
 * Represents a product row as an observable model and holds the static queries that read and write
 * the product table. Every read goes through FromDataReader, which maps columns by position, so
 * each SELECT feeding it must list columns in the order GetById uses. GetById also attaches the
 * product's ingredient and file lists, which the other readers leave null. UpdateProductAndPrice
 * adds to the stock count and then rewrites a price row for every currency, while
 * UpdateKardProduct overwrites the card's codes and flags in one UPDATE.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace sysaNia.Models;

public partial class Product : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    /// <summary>
    /// The toolkit generates a public property with change notification from each marked field,
    /// dropping the m_ prefix, so m_Id is read and set as Id; the static methods below use those
    /// generated names.
    /// </summary>
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public int m_Id = 0;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public int m_CategoryId = 0;

    /// <summary>
    /// Nullable because FromDataReader stores null here when the column is DB NULL, unlike
    /// CategoryId, which falls back to 0.
    /// </summary>
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public int? m_OurProductId = null;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public int? m_ProducerId = null;

    /// <summary>
    /// FromDataReader puts string.Empty into the string fields for DB NULL, so a loaded product
    /// holds no null in them, while a Product built directly starts with null.
    /// </summary>
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public string m_Barcode;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public string m_Name;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public string m_ProducerName;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public int? m_DayRecomendation = null;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public int? m_TotalCount = null;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public string m_Comment;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public string m_Description;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public string m_Attention;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public string m_DayRecomendationText;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public bool m_IsGmoFree;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public bool m_IsVegano;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public bool m_IsGlutenFree;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public bool m_IsSoyFree;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public bool m_IsNoEurope;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public bool m_IsLab;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public bool m_IsCer;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public bool m_IsVeganCapsule;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public bool m_IsPregnat;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public double m_StarRate;

    /// <summary>
    /// Plain properties without change notification; unlike the other string fields, FromDataReader
    /// keeps DB NULL as null here.
    /// </summary>
    public string V { get; set; }

    public string H { get; set; }

    /// <summary>
    /// Only GetById fills these two lists; products from GetList, GetProductByBarcode and
    /// GetProductByCode leave both null.
    /// </summary>
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public ObservableCollection<Ingredient> m_IngredientList;
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty] public ObservableCollection<ProductFile> m_FileList;

    // Метод, который будет генерировать Product из IDataReader
    public static Product FromDataReader(IDataReader dr)
    {
        // Columns are read by ordinal: 0 is id, 1 to 22 follow the SELECT order in GetById, 23
        // (sklad_count there) is skipped, and 24 and 25 go to V and H. Id, the nine flags and
        // StarRate are read without IsDBNull checks, so those columns must hold values; each flag
        // is true for any byte above 0, so 2 also counts as true.
        return new Product
        {
            Id = dr.GetInt32(0),
            CategoryId = dr.IsDBNull(1) ? 0 : dr.GetInt32(1),
            Name = dr.IsDBNull(2) ? string.Empty : dr.GetString(2),
            OurProductId = dr.IsDBNull(3) ? null : dr.GetInt32(3),
            ProducerId = dr.IsDBNull(4) ? null : dr.GetInt32(4),
            Barcode = dr.IsDBNull(5) ? string.Empty : dr.GetString(5),
            ProducerName = dr.IsDBNull(6) ? string.Empty : dr.GetString(6),
            DayRecomendation = dr.IsDBNull(7) ? null : dr.GetInt32(7),
            TotalCount = dr.IsDBNull(8) ? null : dr.GetInt32(8),
            Comment = dr.IsDBNull(9) ? string.Empty : dr.GetString(9),
            Description = dr.IsDBNull(10) ? string.Empty : dr.GetString(10),
            Attention = dr.IsDBNull(11) ? string.Empty : dr.GetString(11),
            DayRecomendationText = dr.IsDBNull(12) ? string.Empty : dr.GetString(12),
            IsGmoFree = dr.GetByte(13) > 0,
            IsVegano = dr.GetByte(14) > 0,
            IsGlutenFree = dr.GetByte(15) > 0,
            IsSoyFree = dr.GetByte(16) > 0,
            IsNoEurope = dr.GetByte(17) > 0,
            IsLab = dr.GetByte(18) > 0,
            IsCer = dr.GetByte(19) > 0,
            IsVeganCapsule = dr.GetByte(20) > 0,
            IsPregnat = dr.GetByte(21) > 0,
            StarRate = dr.GetDouble(22),
            V = dr.IsDBNull(24) ? null : dr.GetString(24),
            H = dr.IsDBNull(25) ? null : dr.GetString(25)
        };
    }
    //методы
    /// <summary>извлекается товар по определенному id</summary>
    public static Product GetById(int id)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        cmd.CommandText = Db.SQL("SELECT [id],[category_id],[name],[our_product_id],[producer_id],[barcode],[producer_name],[day_recomendation],[total_count],[comment],[description],[attention],[day_recomendation_text],[is_gmo_free],[is_vegano],[is_gluten_free],[is_soy_free],[is_no_europe],[is_lab],[is_cer],[is_vegan_capsule],[is_pregnat],[star_rate],[sklad_count],[V],[H] FROM [product] WHERE [id]=@id");
        Db.SetParam(cmd, "@id", id);
        using var dr = cmd.ExecuteReader();
        // An id with no row returns null before any ingredient or file query runs.
        if (!dr.Read()) return null;

        // Ingredients and files are fetched by id while this reader is still open, then wrapped in
        // new observable collections on the mapped product.
        var ingreds = Models.Ingredient.GetByProduct(id);
        var prodFiles = Models.ProductFile.GetByProductId(id);

        var pr = FromDataReader(dr);
        if (pr != null)
        {
            pr.IngredientList = new ObservableCollection<Models.Ingredient>(ingreds);
            pr.FileList = new ObservableCollection<Models.ProductFile>(prodFiles);
        }
        return pr;
    }
    /// <summary>извлекает полный список товаров</summary>
    public static IEnumerable<Product> GetList()
    {
        // Because the method is an iterator, nothing runs until the first MoveNext, and the
        // connection and reader stay open until the caller finishes or disposes the enumeration.
        using var db = Db.Get();
        var cmd = db.CreateCommand(); cmd.CommandText = Db.SQL("SELECT [id],[category_id],[name],[our_product_id],[producer_id],[barcode],[producer_name],[day_recomendation],[total_count],[comment],[description],[attention],[day_recomendation_text],[is_gmo_free],[is_vegano],[is_gluten_free],[is_soy_free],[is_no_europe],[is_lab],[is_cer],[is_vegan_capsule],[is_pregnat],[star_rate],[sklad_count],[V],[H] FROM [product]");
        using var dr = cmd.ExecuteReader();
        while (dr.Read())
            yield return FromDataReader(dr);
    }
    /// <summary>изменяет количество товара на складе и себестоимость товара</summary>
    /// <param name="productId">id товара у которого нужно изменить значения</param>
    /// <param name="newQuantity">количество товара</param>
    /// <param name="newPrice">новое значение себестоимости для товара</param>
    public static void UpdateProductAndPrice(int productId, int newQuantity, decimal newPrice)
    {
        using (IDbConnection connection = Db.Get())
        {
            // Обновление количества товара в таблице Product
            IDbCommand updateProductCommand = connection.CreateCommand();
            // Adds to the stored count rather than replacing it, so a negative newQuantity lowers
            // stock; an unknown productId changes no row and raises no error.
            updateProductCommand.CommandText = "UPDATE Product SET sklad_count = sklad_count + @NewQuantity WHERE id = @ProductId";
            Db.SetParam(updateProductCommand, "@NewQuantity", newQuantity);
            Db.SetParam(updateProductCommand, "@ProductId", productId);
            updateProductCommand.ExecuteNonQuery();

            // Обновление цены в таблице ProductPriceTable
            var currentPriceTable = ProductPriceTable.GetTable(productId, 1);
            // Decided once, from the currency 1 row, before the loop rewrites that row: markups
            // are recomputed only when no such row exists or its stored cost is below newPrice. A
            // lower or equal new cost still updates PriceCost but leaves PriceBase as it was.
            // Example: stored 4 and newPrice 5 give true; stored 5 and newPrice 5 give false.
            var recalc = currentPriceTable == null || currentPriceTable.PriceCost < newPrice;
            var currencies = Currency.GetList();
            foreach (var curr in currencies)
            {
                // Cost in each currency is newPrice times that currency's Value, e.g. 5 × 1 = 5
                // and 5 × 2.5 = 12.5.
                decimal cost = newPrice * curr.Value;
                var priceTable = ProductPriceTable.GetTable(productId, curr.Id);
                // A missing row, or one whose CurrencyId differs from the requested currency, is
                // replaced by a new object for this product and currency.
                if (priceTable == null || priceTable.CurrencyId != curr.Id)
                {
                    priceTable = new()
                    {
                        ProductId = productId,
                        CurrencyId = curr.Id
                    };
                }
                priceTable.PriceCost = cost;

                if (recalc)
                {
                    // Markup tiers apply to the per-currency cost: below 4 the markup is 6, from 4
                    // up to but not including 6 it is 5.5, and from 6 up it is 5. Example: cost 3
                    // gives PriceBase 18, cost 5 gives 27.5, cost 6 gives 30, so one newPrice can
                    // fall into different tiers in different currencies.
                    var markup = 6m;
                    if (priceTable.PriceCost >= 4 && priceTable.PriceCost < 6)
                        markup = 5.5m;
                    if (priceTable.PriceCost >= 6)
                        markup = 5;

                    priceTable.PriceBase = markup * priceTable.PriceCost;
                    priceTable.Recalc();
                }
                // Runs for every currency whether or not recalc is true, so the new PriceCost is
                // saved even when PriceBase is kept.
                priceTable.Update();
            }
        }
    }
    /// <summary>извлекается товар по окончанию штрих-кода</summary>
    /// <param name="barcode">окончание штрих-кода товара</param>
    public static Product GetProductByBarcode(string barcode)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        // FromDataReader maps by position, so this relies on the table's own column order matching
        // the order listed in GetById.
        cmd.CommandText = "Select * FROM product WHERE barcode LIKE @barcode";
        // The leading % makes this a suffix match: '123' finds '4600123'. When several barcodes
        // share the suffix, only the first row returned is mapped. An empty argument matches any
        // non-null barcode, and % or _ inside the argument act as wildcards.
        Db.SetParam(cmd, "@barcode", "%" + barcode);
        using var dr = cmd.ExecuteReader();
        if (!dr.Read()) return null;
        return FromDataReader(dr);
    }
    /// <summary>извлекается товар по id производителя</summary>
    /// <param name="codepost">id производителя</param>
    public static Product GetProductByCode(int codepost)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        // Only the first row with this producer_id is mapped and any further matches are ignored;
        // no match returns null.
        cmd.CommandText = Db.SQL("SELECT * FROM product WHERE producer_id = @codepost");
        Db.SetParam(cmd, "@codepost", codepost);
        using var dr = cmd.ExecuteReader();
        if (!dr.Read()) return null;
        return FromDataReader(dr);
    }
    /// <summary>обновление характеристик карточки товара</summary>
    /// <param name="id">id товара</param>
    /// <param name="ourProductId">наше созданное id товара</param>
    /// <param name="producerId">id производителя</param>
    /// <param name="barcode">штрих код производителя</param>
    /// <param name="dayRecommendation">краткая информация рекомендации</param>
    /// <param name="totalCount">общее количество товара</param>
    /// <param name="isGmoFree">без генномод продукции гмо</param>
    /// <param name="isVegano">веганский продукт</param>
    /// <param name="isGlutenFree">без глютена</param>
    /// <param name="isSoyFree">без сои</param>
    /// <param name="isNoEurope">без европ продукции</param>
    /// <param name="isLab">лабораторный признак</param>
    /// <param name="isCer">сертифицирован</param>
    /// <param name="isVeganCapsule">веганская капсула</param>
    /// <param name="isPregnant">можно для беременных продукт</param>
    /// <param name="V">значение поля V</param>
    /// <param name="H">значение поля H</param>
    public static void UpdateKardProduct(
        int id,
        int ourProductId,
        int producerId,
        string barcode,
        string dayRecommendation,
        int totalCount,
        bool isGmoFree,
        bool isVegano,
        bool isGlutenFree,
        bool isSoyFree,
        bool isNoEurope,
        bool isLab,
        bool isCer,
        bool isVeganCapsule,
        bool isPregnant, string V, string H)
    {
        using var db = Db.Get();
        var cmd = db.CreateCommand();
        // Name, category, comment, description, attention and star rate are not part of this
        // statement and keep their stored values; an id with no row updates nothing.
        cmd.CommandText = @"
            UPDATE Product SET 
                our_product_id = @ourProductId, 
                producer_id = @producerId, 
                barcode = @barcode, 
                day_recomendation = @dayRecommendation, 
                total_count = @totalCount, 
                is_gmo_free = @isGmoFree, 
                is_vegano = @isVegano, 
                is_gluten_free = @isGlutenFree, 
                is_soy_free = @isSoyFree, 
                is_no_europe = @isNoEurope, 
                is_lab = @isLab, 
                is_cer = @isCer, 
                is_vegan_capsule = @isVeganCapsule, 
                is_pregnat = @isPregnant, 
                V = @V, 
                H = @H 
            WHERE id = @id";

        // Each placeholder in the statement above needs a parameter of the same name here,
        // including @id for the WHERE clause.
        Db.SetParam(cmd, "@id", id);
        Db.SetParam(cmd, "@ourProductId", ourProductId);
        Db.SetParam(cmd, "@producerId", producerId);
        Db.SetParam(cmd, "@barcode", barcode);
        Db.SetParam(cmd, "@dayRecommendation", dayRecommendation);
        Db.SetParam(cmd, "@totalCount", totalCount);
        Db.SetParam(cmd, "@isGmoFree", isGmoFree);
        Db.SetParam(cmd, "@isVegano", isVegano);
        Db.SetParam(cmd, "@isGlutenFree", isGlutenFree);
        Db.SetParam(cmd, "@isSoyFree", isSoyFree);
        Db.SetParam(cmd, "@isNoEurope", isNoEurope);
        Db.SetParam(cmd, "@isLab", isLab);
        Db.SetParam(cmd, "@isCer", isCer);
        Db.SetParam(cmd, "@isVeganCapsule", isVeganCapsule);
        Db.SetParam(cmd, "@isPregnant", isPregnant);
        Db.SetParam(cmd, "@V", V);
        Db.SetParam(cmd, "@H", H);

        cmd.ExecuteNonQuery();
    }
}
