/*
 * Loads orders and their product lines from the [order] and [order_product] tables, and writes
 * changed fields back. The static readers (GetList, GetListOrderSklad, GetById) run SELECTs whose
 * column order must match FromDataReader. They can attach product lines, which the computed totals
 * then sum. Update and the Register*Number methods write an existing Order's fields back. The
 * static document helpers store, test for and read byte arrays in three columns of the order row.
 * Each database method opens its own connection through Db.Get and releases it when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace sysaNia.Models
{
    public partial class Order : ObservableObject
    {
        /// <summary>
        /// The CommunityToolkit generator strips the m_ prefix, so the class uses generated
        /// properties such as Id and Status; Id is also the key that every query and update filters
        /// on.
        /// </summary>
        [ObservableProperty] public int m_Id;

        [ObservableProperty] public int m_Status;

        [ObservableProperty] public string m_ClientCode;

        [ObservableProperty] public string m_ClientNumber;

        [ObservableProperty] public string m_ClientName;

        [ObservableProperty] public string m_ClientEmail;

        [ObservableProperty] public string m_ClientPhone;

        [ObservableProperty] public string m_ClientIco;

        [ObservableProperty] public string m_ClientDic;

        /// <summary>
        /// Read with GetInt32 and no null check, so a NULL in bill_address or delivery_address
        /// makes FromDataReader throw.
        /// </summary>
        [ObservableProperty] public int m_BillAddress;

        [ObservableProperty] public int m_DeliveryAddress;

        [ObservableProperty] public string m_DeliveryName;

        [ObservableProperty] public string m_DeliveryLink;

        /// <summary>
        /// Zero or less is saved as NULL by Update, and NULL is read back as zero, so zero and NULL
        /// act the same way.
        /// </summary>
        [ObservableProperty] public decimal m_DeliveryPrice;

        [ObservableProperty] public decimal m_CodPrice;

        /// <summary>
        /// Subtracted after being multiplied by the currency's Value, in both SummForBonusCalc and
        /// TotalSumm.
        /// </summary>
        [ObservableProperty] public decimal m_Discount;

        [ObservableProperty] public int m_CurrencyId;

        /// <summary>
        /// Used as a fraction in TotalSumm: 0.21 adds 21 percent to the subtotal.
        /// </summary>
        [ObservableProperty] public decimal m_TaxPercent;

        [ObservableProperty] public decimal m_SalePercent;

        [ObservableProperty] public decimal m_BonusPercent;

        /// <summary>
        /// StringOrderNumber reads Created.Value, so it throws when Created is null. It joins the
        /// year, the week of year as two digits (weeks start on Monday, and the first week is the
        /// one holding the year's first day), and Id as five digits; week 7 with Id 42 gives the
        /// year followed by 0700042.
        /// </summary>
        [ObservableProperty] public DateTime? m_Created;

        [ObservableProperty] public DateTime? m_Modified;

        /// <summary>
        /// GetList and GetListOrderSklad filter on this date, and their ranges also include rows
        /// where it is NULL.
        /// </summary>
        [ObservableProperty] public DateTime? m_Paid;

        [ObservableProperty] public DateTime? m_Processed;

        [ObservableProperty] public DateTime? m_Sended;

        [ObservableProperty] public DateTime? m_Deliveried;

        [ObservableProperty] public string m_Note;

        [ObservableProperty] public int m_PaymentType;

        /// <summary>
        /// StringProformNumber shows Unk_Number when this is null or not positive, because null
        /// &gt; 0 is false. RegisterProformNumber fills it in after it writes the row.
        /// </summary>
        [ObservableProperty] public long? m_ProformNumber;

        /// <summary>
        /// StringInvoiceNumber shows Unk_Number for null or non-positive values in the same way.
        /// RegisterInvoiceNumber fills it in.
        /// </summary>
        [ObservableProperty] public long? m_InvoiceNumber;

        /// <summary>
        /// Stored as a byte; FromDataReader treats NULL or 0 as false and any value above 0 as
        /// true.
        /// </summary>
        [ObservableProperty] public bool m_BonusDone;

        /// <summary>
        /// Chooses which reader returns the order: GetList returns rows with 0 and
        /// GetListOrderSklad returns rows with 1. FromDataReader reads it with no null check.
        /// </summary>
        [ObservableProperty] public bool m_IsStorageOrder;

        [ObservableProperty] public DateTime? m_ProductionStarted;

        [ObservableProperty] public DateTime? m_ProductionFinished;

        /* Объединенные поля */ 
        public string StringOrderNumber =>
            $"{Created.Value.Year}{new GregorianCalendar().GetWeekOfYear(Created.Value, CalendarWeekRule.FirstDay, DayOfWeek.Monday):D2}{Id:D5}";

        /* Объединенные поля */
        public string StringProformNumber => ProformNumber > 0 ? ProformNumber.ToString() : "Unk_Number";

        /* Объединенные поля */
        public string StringInvoiceNumber => InvoiceNumber > 0 ? InvoiceNumber.ToString() : "Unk_Number";

        /* Подкачиваемая коллекция */
        [ObservableProperty]
        public System.Collections.ObjectModel.ObservableCollection<OrderProduct> m_Products;

        /* Вычисляемое свойство */
        public decimal ProductsSumm
        {
            // Returns zero when Products was never loaded, as well as when it is empty. For
            // example, 2 × 10 plus 1 × 5 gives 25.
            get => Products == null ? decimal.Zero : Products.Sum(i => i.Count * i.Price);
        }

        /* Вычисляемое свойство */
        public decimal SummForBonusCalc
        {
            get
            {
                // Currency.Get is called on every read of this property, because the currency row
                // supplies the factor applied to Discount.
                var ccy = Currency.Get(CurrencyId);
                // For example, ProductsSumm 100 with Discount 5 and a currency Value of 2 gives
                // 90. Delivery and COD prices are not counted here, unlike in TotalSumm.
                return (ProductsSumm - (Discount * ccy.Value));
            }
        }

        /* Вычисляемое свойство */
        public decimal TotalSumm
        {
            get
            {
                var ccy = Currency.Get(CurrencyId);
                // Subtotal before tax: products plus delivery plus COD, minus the scaled discount.
                var summ = ProductsSumm + DeliveryPrice + CodPrice - (Discount * ccy.Value);
                // Math.Round without a mode uses banker's rounding to two places. For example,
                // subtotal 100 with TaxPercent 0.21 gives 121.00.
                return Math.Round(summ + summ * TaxPercent, 2);
            }
        }

        /// <summary>
        /// Создает объект из DataReader
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private static Order FromDataReader(IDataReader dr)
        {
            // The ordinals 0 to 32 follow the column order of the SELECTs in GetList,
            // GetListOrderSklad and GetById, so a column added or moved there must be matched
            // here. Columns read with no IsDBNull check throw when their value is NULL: ids,
            // status, client code through phone, both addresses, currency, payment type and
            // is_storage_order.
            return new Order
            {
                Id = dr.GetInt32(0),
                Status = dr.GetInt32(1),
                ClientCode = dr.GetString(2),
                ClientNumber = dr.GetString(3),
                ClientName = dr.GetString(4),
                ClientEmail = dr.GetString(5),
                ClientPhone = dr.GetString(6),
                ClientIco = dr.IsDBNull(7) ? string.Empty : dr.GetString(7),
                ClientDic = dr.IsDBNull(8) ? string.Empty : dr.GetString(8),
                BillAddress = dr.GetInt32(9),
                DeliveryAddress = dr.GetInt32(10),
                DeliveryName = dr.IsDBNull(11) ? string.Empty : dr.GetString(11),
                DeliveryPrice = dr.IsDBNull(12) ? decimal.Zero : dr.GetDecimal(12),
                CodPrice = dr.IsDBNull(13) ? decimal.Zero : dr.GetDecimal(13),
                DeliveryLink = dr.IsDBNull(14) ? string.Empty : dr.GetString(14),
                Discount = dr.IsDBNull(15) ? decimal.Zero : dr.GetDecimal(15),
                CurrencyId = dr.GetInt32(16),
                TaxPercent = dr.IsDBNull(17) ? decimal.Zero : dr.GetDecimal(17),
                SalePercent = dr.IsDBNull(18) ? decimal.Zero : dr.GetDecimal(18),
                BonusPercent = dr.IsDBNull(19) ? decimal.Zero : dr.GetDecimal(19),
                Created = dr.IsDBNull(20) ? null : dr.GetDateTime(20),
                Modified = dr.IsDBNull(21) ? null : dr.GetDateTime(21),
                Paid = dr.IsDBNull(22) ? null : dr.GetDateTime(22),
                Processed = dr.IsDBNull(23) ? null : dr.GetDateTime(23),
                Sended = dr.IsDBNull(24) ? null : dr.GetDateTime(24),
                Deliveried = dr.IsDBNull(25) ? null : dr.GetDateTime(25),
                PaymentType = dr.GetInt32(26),
                ProformNumber = dr.IsDBNull(27) ? null : dr.GetInt64(27),
                InvoiceNumber = dr.IsDBNull(28) ? null : dr.GetInt64(28),
                BonusDone = !dr.IsDBNull(29) && dr.GetByte(29) > 0,
                IsStorageOrder = dr.GetByte(30) > 0,
                ProductionStarted = dr.IsDBNull(31) ? null : dr.GetDateTime(31),
                ProductionFinished = dr.IsDBNull(32) ? null : dr.GetDateTime(32)
            };
        }

        public void Update()
        {
            // Set before the UPDATE so that the saved row and this object carry the same Modified
            // time.
            Modified = DateTime.Now;

            using (var db = Db.Get())
            {
                var cmd = db.CreateCommand();
                // Only status, the date fields, the delivery link and prices, and the two flags
                // are written. Client data, discount, tax, sale and bonus percentages and the
                // document numbers are left unchanged in the row.
                cmd.CommandText = Db.SQL(
                    "UPDATE [order] " +
                    "SET [status]=@status, [created]=@cDate, [modified]=@mDate, [paid]=@payDate, [processed]=@processDate, [sended]=@sDate, [deliveried]=@deliveryDate, [delivery_link]=@trackLink, [delivery_price]=@deliveryPrice, [cod_price]=@codPrice, [bonus_done]=@bonusDone, [is_storage_order]=@isStorageOrder, [production_started]=@productionStarted, [production_finished]=@productionFinished " +
                    "WHERE [id]=@id");
                Db.SetParam(cmd, "@id", Id);
                Db.SetParam(cmd, "@status", Status);
                Db.SetParam(cmd, "@cDate", Created.HasValue ? Created : DBNull.Value);
                Db.SetParam(cmd, "@mDate", Modified.HasValue ? Modified : DBNull.Value);
                Db.SetParam(cmd, "@payDate", Paid.HasValue ? Paid : DBNull.Value);
                Db.SetParam(cmd, "@processDate", Processed.HasValue ? Processed : DBNull.Value);
                Db.SetParam(cmd, "@sDate", Sended.HasValue ? Sended : DBNull.Value);
                Db.SetParam(cmd, "@deliveryDate", Deliveried.HasValue ? Deliveried : DBNull.Value);
                // An empty or null link is saved as NULL, which FromDataReader reads back as an
                // empty string.
                Db.SetParam(cmd, "@trackLink", !string.IsNullOrEmpty(DeliveryLink) ? DeliveryLink : DBNull.Value);
                Db.SetParam(cmd, "@deliveryPrice", DeliveryPrice > decimal.Zero ? DeliveryPrice : DBNull.Value);
                Db.SetParam(cmd, "@codPrice", CodPrice > decimal.Zero ? CodPrice : DBNull.Value);
                Db.SetParam(cmd, "@bonusDone", BonusDone ? 1 : 0);
                Db.SetParam(cmd, "@isStorageOrder", IsStorageOrder ? 1 : 0);
                Db.SetParam(cmd, "@productionStarted", ProductionStarted.HasValue ? ProductionStarted : DBNull.Value);
                Db.SetParam(cmd, "@productionFinished", ProductionFinished.HasValue ? ProductionFinished : DBNull.Value);
                cmd.ExecuteNonQuery();

                // Without a loaded product list, only the order row is saved.
                if (Products == null)
                    return;

                // The same command object is reused for each product line, with the text and
                // parameters set again before each statement.
                foreach (var product in Products)
                {
                    cmd.CommandText = Db.SQL(
                        "SELECT id FROM [order_product] WHERE [product_id]=@productId AND [order_id]=@orderId");

                    Db.SetParam(cmd, "@orderId", Id);
                    Db.SetParam(cmd, "@productId", product.ProductId);

                    // ExecuteScalar returns null when the order has no line for this product. Such
                    // products are skipped, so this loop never inserts new lines.
                    var orderProductId = cmd.ExecuteScalar();

                    if (orderProductId != null)
                    {
                        // A count of zero removes the stored line, so setting Count to 0 and
                        // calling Update deletes it.
                        if (product.Count == 0)
                        {
                            cmd.CommandText =
                                Db.SQL("DELETE FROM [order_product] WHERE [id]=@orderProductId");

                            Db.SetParam(cmd, "@orderProductId", orderProductId);

                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // Otherwise the stored count and price are replaced with the values
                            // held in memory.
                            cmd.CommandText =
                                Db.SQL(
                                    "UPDATE [order_product] SET [count]=@count, [price]=@price " +
                                    "WHERE [id]=@orderProductId");

                            Db.SetParam(cmd, "@orderProductId", orderProductId);
                            Db.SetParam(cmd, "@count", product.Count);
                            Db.SetParam(cmd, "@price", product.Price);

                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Список заявок
        /// </summary>
        /// <param name="clientCode">Optional. Код клиента</param>
        /// <param name="clientNumber">Optional. Номер клиента</param>
        /// <param name="loadProductList">Нужно ли загружать список товаров</param>
        /// <param name="datefrom">Дата от</param>
        /// <param name="dateto">Дата до</param>
        /// <returns></returns>
        public static IEnumerable<Order> GetList(
            string clientCode = null, string clientNumber = null, bool loadProductList = false,
            DateTime? datefrom = null, DateTime? dateto = null)
        {
            // Groups product lines by order id. They are loaded before the orders so that each
            // order can be given its lines as it is read.
            var productsById = new Dictionary<int, IList<OrderProduct>>();
            using (var db = Db.Get())
            {
                var cmd = db.CreateCommand();

                // Формируем правило фильтра
                var clientPredicate = " WHERE [is_storage_order] = 0";
                // Each filter adds one condition. When any are present they replace the default
                // predicate, and every query still appends the storage flag check itself.
                var conditions = new List<string>();

                // The client filter applies only when both code and number are non-empty; one
                // value alone is ignored.
                if (!string.IsNullOrEmpty(clientCode) && !string.IsNullOrEmpty(clientNumber))
                {
                    Db.SetParam(cmd, "@cCode", clientCode);
                    Db.SetParam(cmd, "@cNumber", clientNumber);
                    conditions.Add("[client_code]=@cCode AND [client_number]=@cNumber");
                }

                // Unpaid orders are always included. Because AND binds tighter than OR, this reads
                // as (paid in range) OR paid IS NULL.
                if (datefrom != null && dateto != null)
                {
                    Db.SetParam(cmd, "@dateFrom", datefrom);
                    Db.SetParam(cmd, "@dateTo", dateto);
                    conditions.Add("([paid] >= @dateFrom AND [paid] <= @dateTo OR [paid] IS NULL)");
                }

                else if (datefrom != null)
                {
                    Db.SetParam(cmd, "@dateFrom", datefrom);
                    conditions.Add("([paid] >= @dateFrom OR [paid] IS NULL)");
                }

                else if (dateto != null)
                {
                    Db.SetParam(cmd, "@dateTo", dateto);
                    conditions.Add("([paid] <= @dateTo OR [paid] IS NULL)");
                }

                // With no filters the query ends up as WHERE [is_storage_order] = 0 AND
                // [is_storage_order] = 0. With filters, the conditions are joined by AND and the
                // flag check follows.
                if (conditions.Count > 0)
                    clientPredicate = " WHERE " + string.Join(" AND ", conditions);

                // Parameters were set on this command once, so the product query and the order
                // query share them.
                if (loadProductList)
                {
                    cmd.CommandText = Db.SQL(
                        $"SELECT [id], [order_id], [product_id], [count], [price], [dph] " +
                        $"FROM [order_product] WHERE [order_id] IN (SELECT [id] FROM [order] {clientPredicate} AND [is_storage_order] = 0 )"
                    );

                    // The reader is disposed before the order query runs on the same connection.
                    using (var dr = cmd.ExecuteReader())
                        while (dr.Read())
                        {
                            var product = OrderProduct.FromDataReader(dr);

                            // Creates a bucket the first time an order id appears.
                            if (!productsById.ContainsKey(product.OrderId))
                                productsById.Add(product.OrderId, new List<OrderProduct>());

                            productsById[product.OrderId].Add(product);
                        }
                }

                // The column list must stay in the order that FromDataReader reads by ordinal.
                cmd.CommandText = Db.SQL(
                    $"SELECT [id],[status],[client_code],[client_number],[client_name],[client_email],[client_phone],[client_ico],[client_dic],[bill_address],[delivery_address],[delivery_name],[delivery_price],[cod_price],[delivery_link],[discount],[currency_id],[tax_percent],[sale_percent],[bonus_percent],[created],[modified],[paid],[processed],[sended],[deliveried],[payment_type],[proform_number],[invoice_number],[bonus_done],[is_storage_order],[production_started],[production_finished] FROM [order] {clientPredicate} AND [is_storage_order] = 0");

                // This is an iterator: nothing runs until the result is enumerated. The connection
                // stays open until enumeration ends or the enumerator is disposed.
                using (var dr = cmd.ExecuteReader())
                    while (dr.Read())
                    {
                        var order = FromDataReader(dr);

                        // Orders with no product lines keep Products as null, not an empty
                        // collection, so ProductsSumm gives zero for them and Update skips lines.
                        if (productsById.ContainsKey(order.Id))
                            order.Products = new System.Collections.ObjectModel.ObservableCollection<OrderProduct>(productsById[order.Id]);

                        yield return order;
                    }
            }
        }
        
        /// <summary>
        /// Same steps as GetList, but for rows with is_storage_order = 1: the default predicate and
        /// both appended checks use 1. It shares the client filter, the paid date filter that
        /// includes unpaid rows, and the lazy, connection-holding enumeration.
        /// </summary>
        public static IEnumerable<Order> GetListOrderSklad(
            string clientCode = null, string clientNumber = null, bool loadProductList = false,
            DateTime? datefrom = null, DateTime? dateto = null)
        {
            var productsById = new Dictionary<int, IList<OrderProduct>>();
            using (var db = Db.Get())
            {
                var cmd = db.CreateCommand();

                // Формируем правило фильтра
                var clientPredicate = " WHERE [is_storage_order] = 1";
                var conditions = new List<string>();

                if (!string.IsNullOrEmpty(clientCode) && !string.IsNullOrEmpty(clientNumber))
                {
                    Db.SetParam(cmd, "@cCode", clientCode);
                    Db.SetParam(cmd, "@cNumber", clientNumber);
                    conditions.Add("[client_code]=@cCode AND [client_number]=@cNumber");
                }

                if (datefrom != null && dateto != null)
                {
                    Db.SetParam(cmd, "@dateFrom", datefrom);
                    Db.SetParam(cmd, "@dateTo", dateto);
                    conditions.Add("([paid] >= @dateFrom AND [paid] <= @dateTo OR [paid] IS NULL)");
                }

                else if (datefrom != null)
                {
                    Db.SetParam(cmd, "@dateFrom", datefrom);
                    conditions.Add("([paid] >= @dateFrom OR [paid] IS NULL)");
                }

                else if (dateto != null)
                {
                    Db.SetParam(cmd, "@dateTo", dateto);
                    conditions.Add("([paid] <= @dateTo OR [paid] IS NULL)");
                }

                if (conditions.Count > 0)
                    clientPredicate = " WHERE " + string.Join(" AND ", conditions);

                if (loadProductList)
                {
                    cmd.CommandText = Db.SQL(
                        $"SELECT [id], [order_id], [product_id], [count], [price], [dph] " +
                        $"FROM [order_product] WHERE [order_id] IN (SELECT [id] FROM [order] {clientPredicate} AND [is_storage_order] = 1)"
                    );

                    using (var dr = cmd.ExecuteReader())
                        while (dr.Read())
                        {
                            var product = OrderProduct.FromDataReader(dr);

                            if (!productsById.ContainsKey(product.OrderId))
                                productsById.Add(product.OrderId, new List<OrderProduct>());

                            productsById[product.OrderId].Add(product);
                        }
                }

                cmd.CommandText = Db.SQL(
                    $"SELECT [id],[status],[client_code],[client_number],[client_name],[client_email],[client_phone],[client_ico],[client_dic],[bill_address],[delivery_address],[delivery_name],[delivery_price],[cod_price],[delivery_link],[discount],[currency_id],[tax_percent],[sale_percent],[bonus_percent],[created],[modified],[paid],[processed],[sended],[deliveried],[payment_type],[proform_number],[invoice_number],[bonus_done],[is_storage_order],[production_started],[production_finished] FROM [order] {clientPredicate} AND [is_storage_order] = 1");

                using (var dr = cmd.ExecuteReader())
                    while (dr.Read())
                    {
                        var order = FromDataReader(dr);

                        if (productsById.ContainsKey(order.Id))
                            order.Products = new System.Collections.ObjectModel.ObservableCollection<OrderProduct>(productsById[order.Id]);

                        yield return order;
                    }
            }
        }
        
        /// <summary>
        /// Returns null when no order has this id. With loadProductList, Products is always set,
        /// and it is empty when the order has no lines, unlike the list readers.
        /// </summary>
        public static Order GetById(int id, bool loadProductList = false)
        {
            Order result = null;
            using (var db = Db.Get())
            {
                var cmd = db.CreateCommand();

                cmd.CommandText =
                    Db.SQL(
                        "SELECT [id],[status],[client_code],[client_number],[client_name],[client_email],[client_phone],[client_ico],[client_dic],[bill_address],[delivery_address],[delivery_name],[delivery_price],[cod_price],[delivery_link],[discount],[currency_id],[tax_percent],[sale_percent],[bonus_percent],[created],[modified],[paid],[processed],[sended],[deliveried],[payment_type],[proform_number],[invoice_number],[bonus_done],[is_storage_order],[production_started],[production_finished] FROM [order] WHERE [id]=@id");
                Db.SetParam(cmd, "@id", id);

                using (var dr = cmd.ExecuteReader())
                {
                    // Returning inside the using blocks still disposes the reader and the
                    // connection.
                    if (!dr.Read())
                        return null;

                    result = FromDataReader(dr);

                }

                // The reader above is closed by now, so the second query can run on the same
                // connection and reuse the @id parameter.
                if (result != null && loadProductList)
                {
                    result.Products = new System.Collections.ObjectModel.ObservableCollection<OrderProduct>();
                    cmd.CommandText = Db.SQL("SELECT [id], [order_id], [product_id], [count], [price], [dph] " +
                                             "FROM [order_product] WHERE [order_id]=@id");
                    using (var dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            var product = Models.OrderProduct.FromDataReader(dr);

                            result.Products.Add(product);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A null or empty array clears the column to NULL instead of storing zero bytes. fieldName
        /// is written into the SQL text, not passed as a parameter, so callers pass a column name;
        /// the public wrappers pass fixed ones.
        /// </summary>
        private static void SetDocument(int orderId, byte[] doc, string fieldName)
        {
            using (System.Data.IDbConnection db = Db.Get())
            {
                System.Data.IDbCommand cmd = db.CreateCommand();

                // An empty array and null are treated alike, so IsDocument reports false after
                // either.
                if (doc != null && doc.Length > 0)
                {
                    cmd.CommandText = Db.SQL("UPDATE [order] SET [" + fieldName + "]=@doc WHERE [id]=@id");
                    Db.SetParam(cmd, "@id", orderId);
                    Db.SetParam(cmd, "@doc", doc);
                }
                else
                {
                    cmd.CommandText = Db.SQL("UPDATE [order] SET [" + fieldName + "]=NULL WHERE [id]=@id");
                    Db.SetParam(cmd, "@id", orderId);
                }

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Counts rows that have the given id and a non-NULL document column. A missing order and
        /// an empty column both give false.
        /// </summary>
        private static bool IsDocument(int orderId, string fieldName)
        {
            using (System.Data.IDbConnection db = Db.Get())
            {
                System.Data.IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT COUNT(*) FROM [order] WHERE [id]=@id AND [" + fieldName + "] IS NOT NULL");
                Db.SetParam(cmd, "@id", orderId);

                // The cast expects COUNT(*) to come back as an int.
                return ((int)cmd.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Returns null both when the order row does not exist and when the column is NULL.
        /// </summary>
        private static byte[] GetDocument(int orderId, string fieldName)
        {
            using (System.Data.IDbConnection db = Db.Get())
            {
                System.Data.IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT [" + fieldName + "] FROM [order] WHERE [id]=@id");
                Db.SetParam(cmd, "@id", orderId);

                object doc = cmd.ExecuteScalar();
                if (doc == null || doc == System.DBNull.Value)
                    return null;

                return (byte[])doc;
            }
        }

        /// <summary>
        /// The public Set, Is and Get wrappers bind the helpers to the proform_document,
        /// invoice_document and bill_document columns.
        /// </summary>
        public static void SetProform(int orderId, byte[] doc)
        {
            SetDocument(orderId, doc, "proform_document");
        }

        public static void SetInvoice(int orderId, byte[] doc)
        {
            SetDocument(orderId, doc, "invoice_document");
        }

        public static void SetBill(int orderId, byte[] doc)
        {
            SetDocument(orderId, doc, "bill_document");
        }

        public static bool IsProform(int orderId)
        {
            return IsDocument(orderId, "proform_document");
        }

        public static bool IsInvoice(int orderId)
        {
            return IsDocument(orderId, "invoice_document");
        }

        public static bool IsBill(int orderId)
        {
            return IsDocument(orderId, "bill_document");
        }

        public static byte[] GetProform(int orderId)
        {
            return GetDocument(orderId, "proform_document");
        }

        public static byte[] GetInvoice(int orderId)
        {
            return GetDocument(orderId, "invoice_document");
        }

        public static byte[] GetBill(int orderId)
        {
            return GetDocument(orderId, "bill_document");
        }

        /// <summary>
        /// Gives the order the next proform number inside one transaction. The check, the MAX
        /// lookup and the UPDATE all run on that transaction. An order that already has a positive
        /// number is left unchanged.
        /// </summary>
        public void RegisterProformNumber()
        {
            using (IDbConnection db = Db.Get())
            {
                System.Data.IDbCommand cmd = db.CreateCommand();
                // The command must be tied to the transaction, or its statements would not be part
                // of it.
                System.Data.IDbTransaction tr = db.BeginTransaction();
                cmd.Transaction = tr;

                try
                {
                    // проверяем не является ли заявка уже счетом-проформой. если является выходим из функции
                    cmd.CommandText = Db.SQL("SELECT [proform_number] FROM [order] WHERE [id]=@id");
                    Db.SetParam(cmd, "@id", Id);

                    // The cast to long expects the column to come back as a 64-bit integer.
                    var v = cmd.ExecuteScalar();
                    if (v != null && v != DBNull.Value && (long)v > 0)
                    {
                        // Already numbered: nothing is written, and the ProformNumber property is
                        // not refreshed from the row.
                        tr.Rollback();
                        return;
                    }

                    // выбираем последний сиквенс
                    cmd.CommandText = Db.SQL("SELECT MAX([proform_number]) FROM [order] WHERE [id]>100");
                    // MAX is NULL when no row with id above 100 has a number, and that case is
                    // treated as 0.
                    v = cmd.ExecuteScalar();
                    if (v == null || v == DBNull.Value)
                        v = 0L;


                    long maxNum = (long)v;

                    // пробуем сформировать новый
                    long mustNum = long.Parse(string.Format("{0:D2}{1:D2}0001", DateTime.Now.Year - 2000,
                        DateTime.Now.Month));

                    // The next number follows the current maximum, unless that is below the floor.
                    // The floor is the two-digit year since 2000, then the two-digit month, then
                    // 0001. For example, a maximum of 12 gives 13, which is below any such floor,
                    // so the floor is used.
                    long newNum = maxNum + 1;

                    // Once the maximum is below the floor, numbering restarts at the floor; after
                    // that each call goes one past the maximum.
                    if (newNum < mustNum)
                        newNum = mustNum;

                    cmd.CommandText = Db.SQL("UPDATE [order] SET [proform_number]=@number WHERE [id]=@id");
                    Db.SetParam(cmd, "@id", Id);
                    Db.SetParam(cmd, "@number", newNum);
                    cmd.ExecuteNonQuery();

                    // Set only after the UPDATE has succeeded, so the object is not given a number
                    // the row lacks when the UPDATE throws.
                    ProformNumber = newNum;

                    tr.Commit();
                }
                catch
                {
                    // Any failure rolls the transaction back and rethrows to the caller.
                    tr.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Same steps as RegisterProformNumber, but on invoice_number and the InvoiceNumber
        /// property.
        /// </summary>
        public void RegisterInvoiceNumber()
        {
            using (IDbConnection db = Db.Get())
            {
                System.Data.IDbCommand cmd = db.CreateCommand();
                System.Data.IDbTransaction tr = db.BeginTransaction();
                cmd.Transaction = tr;

                try
                {
                    // проверяем не является ли заявка уже счетом-фактурой. если является выходим из функции
                    cmd.CommandText = Db.SQL("SELECT [invoice_number] FROM [order] WHERE [id]=@id");
                    Db.SetParam(cmd, "@id", Id);

                    // A positive stored invoice number makes the method roll back and return
                    // without writing.
                    var v = cmd.ExecuteScalar();
                    if (v != null && v != DBNull.Value && (long)v > 0)
                    {
                        tr.Rollback();
                        return;
                    }

                    // выбираем последний сиквенс
                    cmd.CommandText = Db.SQL("SELECT MAX([invoice_number]) FROM [order] WHERE [id]>100");
                    // No stored number among rows with id above 100 counts as 0.
                    v = cmd.ExecuteScalar();
                    if (v == null || v == DBNull.Value)
                        v = 0L;


                    long maxNum = (long)v;

                    // пробуем сформировать новый
                    long mustNum = long.Parse(string.Format("{0:D2}{1:D2}0001", DateTime.Now.Year - 2000, DateTime.Now.Month));
                    // The same year-month floor as for proform numbers applies; whichever is
                    // larger, the floor or the maximum plus one, is used.
                    long newNum = maxNum + 1;

                    if (newNum < mustNum)
                        newNum = mustNum;

                    cmd.CommandText = Db.SQL("UPDATE [order] SET [invoice_number]=@number WHERE [id]=@id");
                    Db.SetParam(cmd, "@id", Id);
                    Db.SetParam(cmd, "@number", newNum);
                    cmd.ExecuteNonQuery();

                    // Updated before Commit; if Commit throws, the catch block rolls back and
                    // rethrows.
                    InvoiceNumber = newNum;

                    tr.Commit();
                }
                catch
                {
                    tr.Rollback();
                    throw;
                }
            }
        }
    }
}
