/*
 * Maps rows of the order_product table (one product line of an order, with its count and two
 * prices) to observable objects for data binding, and writes such rows back. FromDataReader builds
 * an instance from a reader positioned on a row. AddNewProduct, UpdateProduct and Delete each open
 * their own connection from Db, run one parameterized statement and dispose the connection on
 * return.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Data;

namespace sysaNia.Models
{
    public partial class OrderProduct : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a public Id property with change notification from this field,
        /// dropping the m_ prefix; the fields below follow the same pattern.
        /// </summary>
        [ObservableProperty]
        public int m_Id;

        [ObservableProperty]
        public int m_OrderId;

        [ObservableProperty]
        public int m_ProductId;

        [ObservableProperty]
        public int m_Count;

        [ObservableProperty]
        public decimal m_Price;

        /// <summary>
        /// Stored in the [dph] column, as the SQL statements below show.
        /// </summary>
        [ObservableProperty]
        public decimal m_PriceWithDph;

        /// <summary>
        /// The name is not cached: every read calls Product.GetById with the current ProductId.
        /// </summary>
        public string ProductName => Product.GetById(ProductId).Name;

        /// <summary>
        /// Reads by ordinal, so the query feeding it must select id, order_id, product_id, count,
        /// price and the [dph] value in exactly that order.
        /// </summary>
        public static OrderProduct FromDataReader(IDataReader dr)
        {
            return new OrderProduct()
            {
                Id = dr.GetInt32(0),
                OrderId = dr.GetInt32(1),
                ProductId = dr.GetInt32(2),
                Count = dr.GetInt32(3),
                Price = dr.GetDecimal(4),
                PriceWithDph = dr.GetDecimal(5),
            };
        }


        public static void AddNewProduct(int OrderId, int ProductId, int Count, decimal? Price, decimal? PriceWithDph)
        {
            using var conn = Db.Get();
            var cmd = conn.CreateCommand();

            cmd.CommandText = Db.SQL("INSERT INTO [order_product] ([order_id], [product_id], [count], [price], [dph]) VALUES (@OrderId, @ProductId, @Count, @Price, @PriceWithDph)");
            Db.SetParam(cmd, "@OrderId", OrderId);
            Db.SetParam(cmd, "@ProductId", ProductId);
            Db.SetParam(cmd, "@Count", Count);
            Db.SetParam(cmd, "@Price", Price);
            // A null price with dph is sent as DBNull so the column receives SQL NULL.
            Db.SetParam(cmd, "@PriceWithDph", PriceWithDph == null ? DBNull.Value : (object)PriceWithDph);
            cmd.ExecuteNonQuery();
        }

        public static void Delete(int id)
        {
            using var conn = Db.Get();
            var cmd = conn.CreateCommand();
            cmd.CommandText = Db.SQL("Delete From [order_product] WHERE [id] = @id;");
            Db.SetParam(cmd, "@id", id);
            cmd.ExecuteNonQuery();
        }

        public static void UpdateProduct(int orderProductId, int orderId, int productId, int count, decimal price, decimal? priceWithDph)
        {
            using var conn = Db.Get();
            var cmd = conn.CreateCommand();

            // Overwrites every column of the row whose id matches; if no row matches, nothing
            // changes.
            cmd.CommandText = Db.SQL("UPDATE [order_product] SET [order_id] = @OrderId, [product_id] = @ProductId, [count] = @Count, [price] = @Price, [dph] = @PriceWithDph WHERE [id] = @OrderProductId");
            Db.SetParam(cmd, "@OrderProductId", orderProductId);
            Db.SetParam(cmd, "@OrderId", orderId);
            Db.SetParam(cmd, "@ProductId", productId);
            Db.SetParam(cmd, "@Count", count);
            Db.SetParam(cmd, "@Price", price);
            Db.SetParam(cmd, "@PriceWithDph", priceWithDph == null ? DBNull.Value : (object)priceWithDph);

            cmd.ExecuteNonQuery();
        }
    }
}
