/*
 * Models storages owned by an account code and number, each holding StorageItem rows with a
 * product count and V and H values. Loaders either read storages alone or attach their items, and
 * members such as GetCount see only the items a loader filled in. GetStorageForMe picks a storage
 * by walking an account's leader chain and falls back to storage 1. UpdateCount rewrites one item
 * row in a transaction, while UpdateProductQuantityAndPrice changes counts across storages and
 * rebuilds per-currency price tables.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using CommunityToolkit.Mvvm.ComponentModel;

namespace sysaNia.Models {
    public partial class Storage : ObservableObject {
        [ObservableProperty] private int m_Id;
        [ObservableProperty] private string m_AccountCode;
        [ObservableProperty] private string m_AccountNumber;
        [ObservableProperty] private IList<StorageItem> m_Items = new List<StorageItem>();

        /// <summary>
        /// SELECT * is read by position as id, account code, account number. Items starts empty for
        /// the loaders to fill.
        /// </summary>
        static private Storage FromDataReader(IDataReader dr) => new Storage() {
            Id = dr.GetInt32(0),
            AccountCode = dr.GetString(1),
            AccountNumber = dr.GetString(2),
            Items = new List<StorageItem>()
        };

        static public IEnumerable<Storage> GetList(bool loadItems = false) {
            // Storages are keyed by id so the second query can attach each item to its storage in
            // one pass.
            Dictionary<int, Storage> res = new Dictionary<int, Storage>();
            using (IDbConnection db = Db.Get()) {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT * FROM [storage]");

                using (IDataReader dr = cmd.ExecuteReader())
                    while (dr.Read()) {
                        var item = FromDataReader(dr);
                        res.Add(item.Id, item);
                    }

                if (loadItems) {
                    cmd.CommandText = Db.SQL("SELECT * FROM [storage_items]");

                    using (IDataReader dr = cmd.ExecuteReader())
                        while (dr.Read()) {
                            var item = StorageItem.FromDataReader(dr);
                            // This assumes every item's storage_id matches a storage read above;
                            // the indexer throws otherwise.
                            res[item.StorageId].Items.Add(item);
                        }
                }
            }
            return res.Values;
        }

        static public Storage? GetById(int id) {
            Storage? res = null;

            using (IDbConnection db = Db.Get()) {
                IDbCommand cmd = db.CreateCommand();
                // The parameter is bound once and reused by both queries on this command.
                Db.SetParam(cmd, "@id", id);
                cmd.CommandText = Db.SQL("SELECT * FROM [storage] WHERE [id]=@id");

                // Returns null when no storage has this id. Otherwise its items are read with a
                // second query.
                using (IDataReader dr = cmd.ExecuteReader())
                    if (!dr.Read())
                        return null;
                    else
                        res = FromDataReader(dr);

                cmd.CommandText = Db.SQL("SELECT * FROM [storage_items] WHERE [storage_id]=@id");
                using (IDataReader dr = cmd.ExecuteReader())
                    while (dr.Read()) {
                        var item = StorageItem.FromDataReader(dr);
                        res.Items.Add(item);
                    }
            }

            return res;
        }

        static public IEnumerable<StorageItem> GetProducts(int storageId) {
            List<StorageItem> res = new List<StorageItem>();
            using (IDbConnection db = Db.Get()) {
                IDbCommand cmd = db.CreateCommand();
                Db.SetParam(cmd, "@id", storageId);
                cmd.CommandText = Db.SQL("SELECT * FROM [storage_items] WHERE [storage_id]=@id");
                using (IDataReader dr = cmd.ExecuteReader())
                    while (dr.Read()) {
                        var item = StorageItem.FromDataReader(dr);
                        res.Add(item);
                    }
            }

            return res;
        }

        static public Storage GetStorageForMe(Account acc) {
            // A null account gets storage 1, the same fallback used when the leader chain finds
            // nothing.
            if (acc == null) return GetById(1);
            var dictAccount = Account.GetList().ToDictionary(x => x.IdNumString, x => x);
            var stores = Storage.GetList(true);

            // The search starts at the account's leader, not at the account itself.
            string id = acc.GetLeaderIdString();
            var accUp = (!string.IsNullOrEmpty(id) && dictAccount.ContainsKey(id)) ? dictAccount[id] : null;

            // Walks up the leader chain while each id names a known account, returning the first
            // storage whose owner id equals the current id. For example, with account → leader A →
            // leader B and only B owning storage 3, A matches nothing, id moves to B, and storage
            // 3 is returned.
            while (accUp != null) {
                foreach (var x in stores) {
                    var storeOwnerId = Account.GetIdNumString(x.AccountCode, x.AccountNumber);
                    if (id == storeOwnerId) return x;
                }
                id = dictAccount[id].GetLeaderIdString();
                accUp = (!string.IsNullOrEmpty(id) && dictAccount.ContainsKey(id)) ? dictAccount[id] : null;
            }

            return GetById(1);
        }

        /// <summary>
        /// Reads the in-memory Items, so it returns 0 for storages loaded without items. If several
        /// items match, the first one's count is returned.
        /// </summary>
        public int GetCount(int productId) {
            var wh = Items.Where(x => x.ProductId == productId);
            if (!wh.Any())
                return 0;
            return wh.First().Count;
        }

        /// <summary>
        /// Searches all storages and returns the first row for the product in reader order, or null
        /// if there is none.
        /// </summary>
        static public StorageItem? GetLocationById(int productId) {
            using (IDbConnection db = Db.Get()) {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT * FROM [storage_items] WHERE [product_id] = @productId");
                Db.SetParam(cmd, "@productId", productId);
                using (IDataReader dr = cmd.ExecuteReader()) {
                    if (dr.Read()) {
                        return StorageItem.FromDataReader(dr);
                    }
                }
            }
            return null;
        }

        public bool UpdateCount(int productId, int newCount, string V, string H) {
            // Applies the change to Items first so the object matches what is written below.
            var itm = Items.FirstOrDefault(x => x.ProductId == productId && x.StorageId == Id);
            if (itm != null) {
                itm.Count = newCount;
                itm.V = V;
                itm.H = H;
            }
            else
                Items.Add(new StorageItem {
                    StorageId = Id,
                    ProductId = productId,
                    Count = newCount,
                    V = V,
                    H = H
                });

            using (var db = Db.Get()) {
                var tr = db.BeginTransaction();
                try {
                    var cmd = db.CreateCommand();
                    cmd.Transaction = tr;
                    Db.SetParam(cmd, "@storageId", Id);
                    Db.SetParam(cmd, "@productId", productId);
                    Db.SetParam(cmd, "@count", newCount);
                    Db.SetParam(cmd, "@V", V);
                    Db.SetParam(cmd, "@H", H);
                    // A delete followed by an insert replaces this storage's row for the product,
                    // or creates it if absent. Both statements share the parameters bound above
                    // and run in one transaction.
                    cmd.CommandText = Db.SQL("DELETE FROM [storage_items] WHERE [storage_id]=@storageId AND [product_id]=@productId");
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = Db.SQL("INSERT INTO [storage_items] ([storage_id], [product_id], [count],[v],[H]) VALUES (@storageId, @productId, @count,@V,@H)");
                    cmd.ExecuteNonQuery();
                    tr.Commit();
                    return true;
                }
                catch {
                    tr.Rollback();
                    return false;
                }
            }
        }

        public static void UpdateProductQuantityAndPrice(int productId, int newQuantity, decimal newPrice = 0) {
            using (var db = Db.Get()) {
                var cmd = db.CreateCommand();

                // A zero price means a plain stock set: every storage row for the product gets the
                // absolute count, and prices are left untouched.
                if (newPrice == decimal.Zero) {
                    cmd.CommandText = "UPDATE storage_items SET count = @NewQuantity WHERE product_id = @ProductId";
                    Db.SetParam(cmd, "@NewQuantity", newQuantity);
                    Db.SetParam(cmd, "@ProductId", productId);
                    cmd.ExecuteNonQuery();
                    return;
                }

                // With a nonzero price, the quantity is instead added to the current count of
                // every storage row for the product.
                cmd.CommandText = "UPDATE storage_items SET count = count + @NewQuantity WHERE product_id = @ProductId";
                Db.SetParam(cmd, "@NewQuantity", newQuantity);
                Db.SetParam(cmd, "@ProductId", productId);
                cmd.ExecuteNonQuery();

                // Prices are recalculated only when there is no table for currency id 1 or its
                // cost is below the new price. Otherwise only PriceCost changes.
                var table = ProductPriceTable.GetTable(productId, 1);
                bool recalc = (table == null || table.PriceCost < newPrice);

                var curs = Currency.GetList();
                foreach (var x in curs) {
                    // Converts the price with each currency's Value, so a price of 2 with Value
                    // 2.5 gives a cost of 5.
                    var cost = newPrice * x.Value;
                    var tbl = ProductPriceTable.GetTable(productId, x.Id);
                    // A missing table, or one for a different currency, is replaced by a new one
                    // for this product and currency.
                    if (tbl == null || tbl.CurrencyId != x.Id)
                        tbl = new ProductPriceTable {
                            ProductId = productId,
                            CurrencyId = x.Id
                        };
                    tbl.PriceCost = cost;
                    if (recalc) {
                        // The markup steps down as the converted cost rises: 6 below 4, 5.5 from 4
                        // up to 6, and 5 from 6 upward. The cost of 5 above therefore gets a base
                        // of 27.5. Thresholds use each currency's own cost, so one price can get
                        // different markups in different currencies.
                        decimal markup = 6;

                        if (tbl.PriceCost >= 4 && tbl.PriceCost < 6)
                            markup = 5.5m;
                        if (tbl.PriceCost >= 6)
                            markup = 5m;

                        tbl.PriceBase = markup * tbl.PriceCost;

                        tbl.Recalc();
                    }
                    tbl.Update();
                }
            }
        }
    }

    public partial class StorageItem : ObservableObject {
        [ObservableProperty] private int m_StorageId;
        [ObservableProperty] private int m_ProductId;
        [ObservableProperty] private int m_Count;
        [ObservableProperty] private string m_V;
        [ObservableProperty] private string m_H;

        /// <summary>
        /// Columns are read by position as storage id, product id, count, V, H. NULL values in V or
        /// H become null.
        /// </summary>
        static public StorageItem FromDataReader(IDataReader dr) => new StorageItem() {
            StorageId = dr.GetInt32(0),
            ProductId = dr.GetInt32(1),
            Count = dr.GetInt32(2),
            V = dr.IsDBNull(3) ? null : dr.GetString(3),
            H = dr.IsDBNull(4) ? null : dr.GetString(4)
        };
    }
}
