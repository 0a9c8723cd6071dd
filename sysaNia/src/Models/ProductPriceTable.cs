/*
 * Keeps price rows from product_price_table in a static two-level cache, keyed first by currency
 * id and then by product id, and answers price lookups from it. Each public lookup first calls
 * UpdateCache. Under CacheLock, UpdateCache reloads every row through GetList and FromDataReader
 * when the cache is empty or older than 30 seconds, and the lookup then reads the dictionaries
 * under the same lock. Recalc derives the eighteen level prices from PriceBase, and Update writes
 * the row back and clears CacheTime so the next lookup reloads. GetTable hands out the cached
 * instances themselves, so edits to them show in Get until the next reload.
 */
namespace sysaNia.Models;

using System.Data;

/// <summary>Прайс-таблица товаров по валютам.</summary>
public partial class ProductPriceTable : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    /// <summary>
    /// The toolkit generates a public ProductId property from this field with the m_ prefix
    /// stripped; its setter raises change notifications, and the rest of the class uses the
    /// generated properties.
    /// </summary>
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private int m_ProductId;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private int m_CurrencyId;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_PriceBase;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_PriceCost;

    /// <summary>
    /// Price01 to Price18 are the per-level prices. Get maps level n to PriceNN, and Recalc
    /// computes each from PriceBase and the discount for the same level.
    /// </summary>
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price01;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price02;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price03;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price04;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price05;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price06;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price07;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price08;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price09;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price10;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price11;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price12;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price13;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price14;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price15;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price16;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price17;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private decimal m_Price18;

    /// <summary>Время обновления кэша.</summary>
    private static DateTime CacheTime;
        
    /// <summary>Кэш данных.</summary>
    private static IDictionary<int, IDictionary<int, ProductPriceTable>>? Cache;

    /// <summary>Объект блокировки кэша.</summary>
    private static object CacheLock = new object();
  
    /// <summary>
    /// Инициализация класса из чтения строки таблицы.
    /// </summary>
    /// <param name="dr">Объект чтения строки таблицы.</param>
    /// <returns>Инициализированный объект.</returns>
    private static ProductPriceTable FromDataReader(IDataReader dr)
    {
        // Columns are read by position, so the table's column order must be product id, currency
        // id, base price, the 18 level prices, and cost last at index 21. This order differs from
        // the field order above.
        return new ProductPriceTable()
        {
            ProductId = dr.GetInt32(0),
            CurrencyId = dr.GetInt32(1),
            
            PriceBase = dr.GetDecimal(2),
            Price01 = dr.GetDecimal(3), 
            Price02 = dr.GetDecimal(4), 
            Price03 = dr.GetDecimal(5), 
            Price04 = dr.GetDecimal(6), 
            Price05 = dr.GetDecimal(7), 
            Price06 = dr.GetDecimal(8), 
            Price07 = dr.GetDecimal(9), 
            Price08 = dr.GetDecimal(10), 
            Price09 = dr.GetDecimal(11), 
            Price10 = dr.GetDecimal(12), 
            Price11 = dr.GetDecimal(13), 
            Price12 = dr.GetDecimal(14), 
            Price13 = dr.GetDecimal(15), 
            Price14 = dr.GetDecimal(16), 
            Price15 = dr.GetDecimal(17), 
            Price16 = dr.GetDecimal(18), 
            Price17 = dr.GetDecimal(19), 
            Price18 = dr.GetDecimal(20),
            PriceCost = dr.GetDecimal(21)
        };
    }
  
    /// <summary>
    /// Получение списка товаров из БД.
    /// </summary>
    /// <returns>Список товаров.</returns>
    private static IEnumerable<ProductPriceTable> GetList()
    {
        // The method is a lazy iterator: nothing is queried until the caller enumerates it, and
        // the connection and reader are disposed when enumeration ends or the enumerator is
        // disposed.
        using (IDbConnection db = Db.Get())
        {
            IDbCommand cmd = db.CreateCommand();
            // SELECT * ties the result to the positional reads in FromDataReader, so adding or
            // reordering table columns shifts every price.
            cmd.CommandText = Db.SQL("SELECT * FROM [product_price_table]");
            using (IDataReader dr = cmd.ExecuteReader())
            while (dr.Read())
            {
                // Each row yields a new instance. In UpdateCache the whole read runs while
                // CacheLock is held.
                yield return FromDataReader(dr);
            }
        }
    }

    /// <summary>
    /// Обновить кэш цен.
    /// </summary>
    private static void UpdateCache()
    {
        lock(CacheLock)
        {
            // The cache is rebuilt when it was never loaded or when more than 30 seconds have
            // passed. For example, a load at time T is reused at T+20s and rebuilt at T+31s.
            // Update sets CacheTime to its default value, so the elapsed time becomes huge and
            // forces a rebuild.
            if (Cache is null || (DateTime.Now - CacheTime).TotalSeconds > 30)
            {
                // The new dictionary replaces the old one before it is filled. Readers also take
                // CacheLock, so they never see it half built. If GetList throws, the partly filled
                // cache stays in place, but CacheTime keeps its old value, so the next call tries
                // again.
                Cache = new Dictionary<int, IDictionary<int, ProductPriceTable>>();
                foreach (ProductPriceTable item in GetList())
                {
                    if (!Cache.ContainsKey(item.CurrencyId))
                    {
                        Cache.Add(item.CurrencyId, new Dictionary<int, ProductPriceTable>());
                    }
                    // Add throws if the table holds two rows with the same currency and product
                    // ids.
                    Cache[item.CurrencyId].Add(item.ProductId, item);
                }
                // The timestamp is set only after every row has loaded.
                CacheTime = DateTime.Now;
            }
        }
    }

    /// <summary>
    /// Прайс таблица товара для валюты.
    /// </summary>
    /// <param name="productId">ИД товара.</param>
    /// <param name="currencyId">ИД валюты.</param>
    /// <returns>Таблица цен.</returns>
    public static ProductPriceTable? GetTable(int productId, int currencyId)
    {
        // The refresh and the read use two separate lock sections. UpdateCache returns first, and
        // then the lookup takes the lock again.
        UpdateCache();
        lock (CacheLock)
        {
            if (Cache is null 
                || !Cache.ContainsKey(currencyId) || !Cache[currencyId].ContainsKey(productId))
            { 
                // A missing row for the requested currency falls back to the same product's row
                // for currency id 1. When currency id 1 itself was asked for, there is no second
                // try and the result is null.
                if (currencyId != 1 && Cache is not null && Cache.ContainsKey(1) 
                    && Cache[1].ContainsKey(productId))
                {
                    return Cache[1][productId];
                }
                // Null means neither the requested currency nor currency id 1 has a row for the
                // product.
                return null; 
            }
            return Cache[currencyId][productId];
        }
    }

    /// <summary>
    /// Sets Price18 through the generated setter, which raises change notification. Nothing is
    /// written to the database until Update is called.
    /// </summary>
    public void UpdatePrice18(decimal newPrice18)
    {
        Price18 = newPrice18;
    }

    /// <summary>
    /// Получить цену для пользователя.
    /// </summary>
    /// <param name="productId">ИД товара.</param>
    /// <param name="currencyId">ИД валюты.</param>
    /// <param name="level">Уровень пользователя.</param>
    /// <returns>Цена.</returns>
    public static decimal? Get(int productId, int currencyId, int level)
    {
        // Unlike GetTable, this lookup has no fallback to currency id 1. A missing currency or
        // product returns null.
        UpdateCache();
        lock (CacheLock)
        {
            if (!Cache!.ContainsKey(currencyId)) { return null; }
            if (!Cache[currencyId].ContainsKey(productId)) { return null; }
            // Cached values always come from FromDataReader and are never null, so this check only
            // guards entries placed in the dictionary some other way.
            if (Cache[currencyId][productId] is null) { return null; }
            // Levels 1 to 18 select Price01 to Price18 in turn. For example, level 7 returns
            // Price07.
            if (level == 1) { return Cache[currencyId][productId].Price01; }
            if (level == 2) { return Cache[currencyId][productId].Price02; }
            if (level == 3) { return Cache[currencyId][productId].Price03; }
            if (level == 4) { return Cache[currencyId][productId].Price04; }
            if (level == 5) { return Cache[currencyId][productId].Price05; }
            if (level == 6) { return Cache[currencyId][productId].Price06; }
            if (level == 7) { return Cache[currencyId][productId].Price07; }
            if (level == 8) { return Cache[currencyId][productId].Price08; }
            if (level == 9) { return Cache[currencyId][productId].Price09; }
            if (level == 10) { return Cache[currencyId][productId].Price10; }
            if (level == 11) { return Cache[currencyId][productId].Price11; }
            if (level == 12) { return Cache[currencyId][productId].Price12; }
            if (level == 13) { return Cache[currencyId][productId].Price13; }
            if (level == 14) { return Cache[currencyId][productId].Price14; }
            if (level == 15) { return Cache[currencyId][productId].Price15; }
            if (level == 16) { return Cache[currencyId][productId].Price16; }
            if (level == 17) { return Cache[currencyId][productId].Price17; }
            if (level == 18) { return Cache[currencyId][productId].Price18; }
            // Any level outside 1 to 18, such as 0, a negative value or 19, returns PriceBase.
            return Cache[currencyId][productId].PriceBase;
        }
    }

    /// <summary>
    /// Пересчитать цены по скидкам уровней вип.
    /// </summary>
    public void Recalc()
    {
        // Each level price is PriceBase minus PriceBase times that level's SalePercent, so
        // SalePercent acts as a fraction. For example, PriceBase 200 with SalePercent 0.05 gives
        // 200 − 10 = 190, and a SalePercent of 0 leaves the price equal to PriceBase.
        this.Price01 = this.PriceBase - this.PriceBase * BonusTable.Get(1).SalePercent;
        this.Price02 = this.PriceBase - this.PriceBase * BonusTable.Get(2).SalePercent;
        this.Price03 = this.PriceBase - this.PriceBase * BonusTable.Get(3).SalePercent;
        this.Price04 = this.PriceBase - this.PriceBase * BonusTable.Get(4).SalePercent;
        this.Price05 = this.PriceBase - this.PriceBase * BonusTable.Get(5).SalePercent;
        this.Price06 = this.PriceBase - this.PriceBase * BonusTable.Get(6).SalePercent;
        this.Price07 = this.PriceBase - this.PriceBase * BonusTable.Get(7).SalePercent;
        this.Price08 = this.PriceBase - this.PriceBase * BonusTable.Get(8).SalePercent;
        this.Price09 = this.PriceBase - this.PriceBase * BonusTable.Get(9).SalePercent;
        this.Price10 = this.PriceBase - this.PriceBase * BonusTable.Get(10).SalePercent;
        this.Price11 = this.PriceBase - this.PriceBase * BonusTable.Get(11).SalePercent;
        this.Price12 = this.PriceBase - this.PriceBase * BonusTable.Get(12).SalePercent;
        this.Price13 = this.PriceBase - this.PriceBase * BonusTable.Get(13).SalePercent;
        this.Price14 = this.PriceBase - this.PriceBase * BonusTable.Get(14).SalePercent;
        this.Price15 = this.PriceBase - this.PriceBase * BonusTable.Get(15).SalePercent;
        this.Price16 = this.PriceBase - this.PriceBase * BonusTable.Get(16).SalePercent;
        this.Price17 = this.PriceBase - this.PriceBase * BonusTable.Get(17).SalePercent;
        // PriceBase and PriceCost are left unchanged, and the results stay in memory until Update
        // saves them.
        this.Price18 = this.PriceBase - this.PriceBase * BonusTable.Get(18).SalePercent;
    }

    /// <summary>
    /// Обновить строку прайс-таблицы.
    /// </summary>
    public void Update()
    {
        // The row is saved by deleting the stored row and then inserting the current values, so a
        // row that did not exist yet is simply inserted.
        using (IDbConnection con = Db.Get())
        {
            IDbCommand cmd = con.CreateCommand();
            // Every parameter is attached once to the single command and serves both statements.
            // The DELETE uses only @pId and @vId, and the INSERT uses all of them.
            Db.SetParam(cmd, "@pId", this.ProductId);
            Db.SetParam(cmd, "@vId", this.CurrencyId);
            Db.SetParam(cmd, "@prBase", this.PriceBase);
            Db.SetParam(cmd, "@pr01", this.Price01);
            Db.SetParam(cmd, "@pr02", this.Price02);
            Db.SetParam(cmd, "@pr03", this.Price03);
            Db.SetParam(cmd, "@pr04", this.Price04);
            Db.SetParam(cmd, "@pr05", this.Price05);
            Db.SetParam(cmd, "@pr06", this.Price06);
            Db.SetParam(cmd, "@pr07", this.Price07);
            Db.SetParam(cmd, "@pr08", this.Price08);
            Db.SetParam(cmd, "@pr09", this.Price09);
            Db.SetParam(cmd, "@pr10", this.Price10);
            Db.SetParam(cmd, "@pr11", this.Price11);
            Db.SetParam(cmd, "@pr12", this.Price12);
            Db.SetParam(cmd, "@pr13", this.Price13);
            Db.SetParam(cmd, "@pr14", this.Price14);
            Db.SetParam(cmd, "@pr15", this.Price15);
            Db.SetParam(cmd, "@pr16", this.Price16);
            Db.SetParam(cmd, "@pr17", this.Price17);
            Db.SetParam(cmd, "@pr18", this.Price18);
            Db.SetParam(cmd, "@pc", this.PriceCost);
            // The row is identified by product id and valuta_id, the column that holds CurrencyId.
            cmd.CommandText = Db.SQL("DELETE FROM [product_price_table] WHERE [product_id]=@pId AND [valuta_id]=@vId");
            cmd.ExecuteNonQuery();
            // The column list and the VALUES list must stay in the same order. price_cost is last
            // here, matching its position in FromDataReader.
            cmd.CommandText = Db.SQL("INSERT INTO [product_price_table] " +
                                     "([product_id], [valuta_id], [price_base], [price_01], " +
                                     "[price_02], [price_03], [price_04], [price_05], [price_06], [price_07], " +
                                     "[price_08], [price_09], [price_10], [price_11], [price_12], [price_13], " +
                                     "[price_14], [price_15], [price_16], [price_17], [price_18], [price_cost]) " +
                                     "VALUES (@pId, @vId, @prBase, @pr01, @pr02, @pr03, @pr04, @pr05, @pr06, @pr07, " +
                                     "@pr08, @pr09, @pr10, @pr11, @pr12, @pr13, " +
                                     " @pr14, @pr15, @pr16, @pr17, @pr18, @pc)");
            cmd.ExecuteNonQuery();
            // Clearing the timestamp makes the next UpdateCache call reload the whole table, so
            // lookups pick up the saved row within one call instead of waiting up to 30 seconds.
            CacheTime = default(DateTime);
        }
    }
}
