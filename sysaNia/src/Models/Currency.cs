/*
 * Reads currencies from the currency table. Get returns the one row with the given id, or null
 * where none matches, and GetList yields every row. Each opens its own connection through Db.Get,
 * and FromDataReader maps the columns by position, so the SELECT lists must keep that order.
 */
using System.Data;

namespace sysaNia.Models
{
    public class Currency
    {
        public int Id { get; set; }
        public decimal Value { get; set; }
        public string Symbol { get; set; }
        public string BankAccount { get; set; }
        public string BankIban { get; set; }
        public string BankSwift { get; set; }

        /// <summary>
        /// A NULL symbol or bank field becomes an empty string. Id and Value are read without a
        /// NULL check.
        /// </summary>
        static Currency FromDataReader(IDataReader dr) => new Currency
        {
            Id = dr.GetInt32(0),
            Value = dr.GetDecimal(1),
            Symbol = dr.IsDBNull(2) ? string.Empty : dr.GetString(2),
            BankAccount = dr.IsDBNull(3) ? string.Empty : dr.GetString(3),
            BankIban = dr.IsDBNull(4) ? string.Empty : dr.GetString(4),
            BankSwift = dr.IsDBNull(5) ? string.Empty : dr.GetString(5)
        };

        public static Currency Get(int id)
        {
            using IDbConnection db = Db.Get();
            IDbCommand cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL("SELECT [id], [value], [symbol], [bank_account], [bank_iban], [bank_swift] FROM [currency] WHERE [id]=@id");
            Db.SetParam(cmd, "@id", id);
            using IDataReader dr = cmd.ExecuteReader();
            return dr.Read() ? FromDataReader(dr) : null;
        }

        /// <summary>
        /// This is an iterator, so the query runs only when the caller starts enumerating, and the
        /// connection stays open until enumeration ends or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<Currency> GetList()
        {
            using IDbConnection db = Db.Get();
            IDbCommand cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL("SELECT [id], [value], [symbol], [bank_account], [bank_iban], [bank_swift] FROM [currency]");
            using IDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
                yield return FromDataReader(dr);
        }
    }
}
