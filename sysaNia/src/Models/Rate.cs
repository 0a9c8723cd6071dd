/*
 * Stores product ratings with comments and keeps the product's stored star rate equal to the
 * average of its ratings. Create first asks IsCanComment, which requires a qualifying order
 * containing the product and allows one rating per such purchase. It then inserts the clamped
 * rating, recomputes the average over every rating of the product through GetList, and writes that
 * average to the product row. GetList is a lazy iterator on its own connection, so each
 * enumeration runs its query again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace sysaNia.Models {
    public partial class Rate : ObservableObject {
        [ObservableProperty] public string m_IdCode;
        [ObservableProperty] public string m_IdNumber;
        [ObservableProperty] public int m_ProductId;
        [ObservableProperty] public DateTime m_Timestamp;
        [ObservableProperty] public double m_Value;
        [ObservableProperty] public string m_Comment;

        /// <summary>
        /// Columns are read by position, so their order must match the SELECT lists in GetList:
        /// code, number, product, timestamp, rate, comment.
        /// </summary>
        static private Rate? FromDataReader(IDataReader dr) => new Rate {
            IdCode = dr.GetString(0),
            IdNumber = dr.GetString(1),
            ProductId = dr.GetInt32(2),
            Timestamp = dr.GetDateTime(3),
            Value = dr.GetDouble(4),
            Comment = dr.GetString(5),
        };

        static public IEnumerable<Rate> GetList(int productId, string? idCode = null, string? idNumber = null) {
            using (IDbConnection db = Db.Get()) {
                IDbCommand cmd = db.CreateCommand();
                // Both identifiers are needed to narrow the result to one customer. If either is
                // null or empty, every rating of the product is returned.
                if (string.IsNullOrEmpty(idCode) || string.IsNullOrEmpty(idNumber)) {
                    cmd.CommandText = Db.SQL("SELECT [id_code], [id_number], [product_id], [ts], [rate], [comment] FROM [rates] WHERE [product_id]=@pId");
                    Db.SetParam(cmd, "@pId", productId);
                }
                else {
                    cmd.CommandText = Db.SQL("SELECT [id_code], [id_number], [product_id], [ts], [rate], [comment] FROM [rates] WHERE [product_id]=@pId AND [id_code]=@idCode AND [id_number]=@idNumber");
                    Db.SetParam(cmd, "@pId", productId);
                    Db.SetParam(cmd, "@idCode", idCode);
                    Db.SetParam(cmd, "@idNumber", idNumber);
                }

                // Because the method yields, nothing executes before the first MoveNext. The
                // connection and reader stay open until the caller finishes or disposes the
                // enumeration.
                using (IDataReader dr = cmd.ExecuteReader())
                    while (dr.Read())
                        yield return FromDataReader(dr);
            }
        }

        static public Rate? Create(string idCode, string idNumber, int productId, DateTime ts, double rate, string comment) {
            if (!IsCanComment(idCode, idNumber, productId))
                return null;

            // Clamps the rating into 0..5, so 7 becomes 5 and -1 becomes 0. The clamped value is
            // also what the returned object holds.
            rate = Math.Max(0, Math.Min(5, rate));
            using (IDbConnection db = Db.Get()) {
                IDbCommand cmdIns = db.CreateCommand();
                cmdIns.CommandText = Db.SQL("INSERT INTO [rates] ([id_code], [id_number], [product_id], [ts], [rate], [comment]) VALUES (@idCode, @idNumber, @pId, @ts, @rate, @comment)");
                Db.SetParam(cmdIns, "@idCode", idCode);
                Db.SetParam(cmdIns, "@idNumber", idNumber);
                Db.SetParam(cmdIns, "@pId", productId);
                Db.SetParam(cmdIns, "@ts", ts);
                Db.SetParam(cmdIns, "@rate", rate);
                Db.SetParam(cmdIns, "@comment", comment);
                cmdIns.ExecuteNonQuery();
            }

            // Reads all ratings of the product, including the row just inserted, so the list is
            // not empty here. For example, existing ratings 4 and 5 plus a new 3 give an average
            // of 12 / 3 = 4.
            var lst = GetList(productId).Select(x => x.Value).ToArray();
            var avgRate = lst.Sum() / lst.Count();

            using (var db = Db.Get()) {
                var cmdUpd = db.CreateCommand();
                cmdUpd.CommandText = Db.SQL("UPDATE [product] SET [star_rate]=@rate WHERE [id]=@pId");
                Db.SetParam(cmdUpd, "@pId", productId);
                Db.SetParam(cmdUpd, "@rate", avgRate);
                cmdUpd.ExecuteNonQuery();
            }

            return new Rate {
                IdCode = idCode,
                IdNumber = idNumber,
                ProductId = productId,
                Timestamp = ts,
                Value = rate,
                Comment = comment
            };
        }

        static public bool IsCanComment(string idCode, string idNumber, int productId) {
            // Keeps this customer's orders with a nonzero status that contain the product, sorted
            // oldest Created first so Last picks the newest.
            Order[] orders = Order.GetList(idCode, idNumber, true).Where(x => x.Status != 0
                && x.Products.Where(y => y.ProductId == productId).Any()
            ).OrderBy(x => x.Created).ToArray();

            if (!orders.Any())
                return false;

            // This is a lazy query: Any and the OrderBy below each run it separately.
            var rates = GetList(productId, idCode, idNumber);
            if (!rates.Any())
                return true;

            // A new rating is allowed only when the newest qualifying order was created after the
            // customer's latest rating, so each fresh purchase unlocks one more rating. An order
            // without a Created value denies it.
            var lastOrder = orders.Last();
            var lastRate = rates.OrderBy(x => x.Timestamp).Last();
            if (!lastOrder.Created.HasValue)
                return false;

            return lastOrder.Created.Value > lastRate.Timestamp;
        }
    }
}
