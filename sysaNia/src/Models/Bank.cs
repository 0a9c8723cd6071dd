/*
 * Maps one joined row of a bank statement and its currency account into an observable Bank object,
 * and provides static methods that read and write the bank_docs and currency tables directly.
 * GetList joins every statement with its account and feeds each row through FromDataReader.
 * GetAccount reads only the account number and id of each currency row. Statements are added,
 * updated or deleted as whole rows, and their attached file can also be set, read or cleared on
 * its own without touching date or month. The account methods write every currency column at once,
 * so callers must pass all values even when changing only one.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace sysaNia.Models
{
    public partial class Bank : ObservableObject
    {
        /// <summary>
        /// Holds the bank_docs row id in objects from GetList, but the currency row id in objects
        /// from GetAccount.
        /// </summary>
        [ObservableProperty] public int id;
        /// <summary>
        /// Currency row id that the statement belongs to.
        /// </summary>
        [ObservableProperty] public int id_account;
        /// <summary>
        /// Null when the statement row has no date.
        /// </summary>
        [ObservableProperty] public DateTime? date;
        [ObservableProperty] public int month;
        [ObservableProperty] public string documents_name;
        /// <summary>
        /// Raw file bytes, or null when no file is attached.
        /// </summary>
        [ObservableProperty] public byte[] documents_data;

        [ObservableProperty] public string iban;
        [ObservableProperty] public string swift;
        [ObservableProperty] public string account_number;
        [ObservableProperty] public string valuta;
        [ObservableProperty] public string code;
        [ObservableProperty] public string name;
        /// <summary>
        /// Read as 0 when the database column is NULL, so a stored 0 cannot be told apart from a
        /// missing value.
        /// </summary>
        [ObservableProperty] public decimal value;

        /// <summary>
        /// Expects a reader positioned on a row with the column names of the GetList query. Each
        /// nullable column is checked with IsDBNull first because the typed getters throw on NULL.
        /// Columns are looked up by name, so a missing column raises an error here rather than
        /// giving a default.
        /// </summary>
        public static Bank FromDataReader(IDataReader dr)
        {
            // Two id columns are read: id_dock is the statement id aliased in the query, and id is
            // the currency id that arrives through currency.*.
            return new Bank
            {
                Id = dr.GetInt32(dr.GetOrdinal("id_dock")),
                id_account = dr.GetInt32(dr.GetOrdinal("id")),
                Date = dr.IsDBNull(dr.GetOrdinal("date")) ? null : dr.GetDateTime(dr.GetOrdinal("date")),
                Month = dr.GetInt32(dr.GetOrdinal("month")),
                Documents_name = dr.IsDBNull(dr.GetOrdinal("document_name")) ? null : dr.GetString(dr.GetOrdinal("document_name")),
                Documents_data = dr.IsDBNull(dr.GetOrdinal("document")) ? null : (byte[])dr.GetValue(dr.GetOrdinal("document")),
                Iban = dr.IsDBNull(dr.GetOrdinal("bank_iban")) ? null : dr.GetString(dr.GetOrdinal("bank_iban")),
                Swift = dr.IsDBNull(dr.GetOrdinal("bank_swift")) ? null : dr.GetString(dr.GetOrdinal("bank_swift")),
                Account_number = dr.IsDBNull(dr.GetOrdinal("bank_account")) ? null : dr.GetString(dr.GetOrdinal("bank_account")),
                Valuta = dr.IsDBNull(dr.GetOrdinal("symbol")) ? null : dr.GetString(dr.GetOrdinal("symbol")),
                Code = dr.IsDBNull(dr.GetOrdinal("code")) ? null : dr.GetString(dr.GetOrdinal("code")),
                Name = dr.IsDBNull(dr.GetOrdinal("name")) ? null : dr.GetString(dr.GetOrdinal("name")),
                Value = dr.IsDBNull(dr.GetOrdinal("value")) ? 0 : dr.GetDecimal(dr.GetOrdinal("value")),
            };
        }

        /// <summary>
        /// Lazy iterator: the query runs only when enumeration starts, and the connection and
        /// reader stay open until the loop finishes or the enumerator is disposed. The inner join
        /// leaves out statements whose currency_id matches no currency row.
        /// </summary>
        public static IEnumerable<Bank> GetList()
        {
            using IDbConnection conn = Db.Get();
            IDbCommand cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT bank_docs.id AS id_dock, bank_docs.date, bank_docs.month, bank_docs.document_name, bank_docs.document, currency.* " +
                "FROM bank_docs JOIN currency ON bank_docs.currency_id = currency.id;";
            using IDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
            {
                // Each yielded object is new and built from the current row, so it stays valid
                // after the reader moves on.
                yield return FromDataReader(dr);
            }
        }
        /// <summary>
        /// Inserts a new currency account. Null strings are stored as NULL, while the numeric
        /// values are always written as given.
        /// </summary>
        public static void AddAccount(string code, string nameval, decimal value, string symbol, int symbol_pos, string number_account, string iban, string swift, int thepay_id)
        {
            using (IDbConnection conn = Db.Get())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = Db.SQL("INSERT INTO [currency] ([code],[name],[value],[symbol],[symbol_pos],[thepay_id],[bank_iban], [bank_swift], [bank_account]) VALUES (@code,@nameval,@value,@symbol,@symbol_pos,@thepay_id,@iban, @swift, @number)");
                Db.SetParam(cmd, "@iban", iban ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@swift", swift ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@number", number_account ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@code", code ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@nameval", nameval ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@value", value);
                Db.SetParam(cmd, "@symbol", symbol ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@symbol_pos", symbol_pos);
                Db.SetParam(cmd, "@thepay_id", thepay_id);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Unlike GetList, this builds the whole list before returning, so the connection is closed
        /// by the time the call ends. Each Bank carries only the account number and the currency id
        /// in Id; all other fields stay at their defaults.
        /// </summary>
        public static List<Bank> GetAccount()
        {
            List<Bank> list = new List<Bank>();
            using (IDbConnection conn = Db.Get())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "Select Distinct currency.bank_account, currency.id from currency";
                using IDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    list.Add(new Bank
                    {
                        account_number = dr.IsDBNull(0) ? null : dr.GetString(0),
                        Id = dr.GetInt32(1)
                    });
                }
            }
            return list;
        }
        /// <summary>
        /// Adds one statement row linked to the currency with id id_account; a null date or
        /// document name is stored as NULL.
        /// </summary>
        public static void AddBankItem(int id_account, DateTime? Date, int month, string document_name, byte[] document)
        {
            using (IDbConnection conn = Db.Get())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = Db.SQL("INSERT INTO [bank_docs] ([date], [month],[currency_id],[document_name],[document]) VALUES (@Date, @month,@id_account, @DocumentName, @DocumentData)");
                Db.SetParam(cmd, "@id_account", id_account);
                Db.SetParam(cmd, "@Date", Date != null ? Date.Value : DBNull.Value);
                Db.SetParam(cmd, "@month", month);
                Db.SetParam(cmd, "@DocumentName", document_name ?? (object)DBNull.Value);
                // Both branches declare the file as an unlimited-size Image parameter, so a NULL
                // file still has a binary type for the column.
                if (document != null)
                {
                    SqlParameter p = new("@DocumentData", SqlDbType.Image, -1) { Value = document };
                    cmd.Parameters.Add(p);
                }
                else
                {
                    SqlParameter p = new("@DocumentData", SqlDbType.Image, -1) { Value = DBNull.Value };
                    cmd.Parameters.Add(p);
                }
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Returns the file bytes of one statement, or null both when no row has that id
        /// (ExecuteScalar gives null) and when the row has no file (DBNull).
        /// </summary>
        public static IEnumerable<byte> GetDocument(int id)
        {
            using (IDbConnection conn = Db.Get())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT [document] FROM [bank_docs] WHERE [id]=@id");
                Db.SetParam(cmd, "@id", id);
                object res = cmd.ExecuteScalar();
                if (res == null || res == DBNull.Value) return null;
                else return (byte[])res;
            }
        }
        /// <summary>
        /// Clears only the attached file and its name; the statement row, its date, month and
        /// account link stay.
        /// </summary>
        public static void DeleteDocument(int fileId)
        {
            using (IDbConnection conn = Db.Get())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = Db.SQL("UPDATE [bank_docs] SET [document] = Null, [document_name] = Null WHERE [id]=@fileId");
                Db.SetParam(cmd, "@fileId", fileId);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Attaches or replaces the file of an existing statement row. It inserts nothing, and an
        /// id with no row leaves the table unchanged.
        /// </summary>
        public static void InsertDock(int id_file, string document_name, byte[] document_data)
        {
            using (IDbConnection conn = Db.Get())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = Db.SQL("UPDATE [bank_docs] SET [document_name] = @document_name,[document] = @document_data WHERE id = @id;");
                Db.SetParam(cmd, "@document_name", document_name);
                Db.SetParam(cmd, "@id", id_file);
                Db.SetParam(cmd, "@document_data", document_data);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Removes the statement row together with its file; the currency account it points to is
        /// not touched.
        /// </summary>
        public static void Delete(int Id)
        {
            using (IDbConnection conn = Db.Get())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = Db.SQL("DELETE FROM [bank_docs] WHERE [id]=@Id");
                Db.SetParam(cmd, "@Id", Id);
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Overwrites every column of the statement, including the file, so passing null
        /// DocumentData removes an attached file. id_account is written to currency_id.
        /// </summary>
        public static void UpdateBankItem(int id, int id_account, DateTime? Date, int month, string DocumentName, byte[] DocumentData)
        {
            using (IDbConnection conn = Db.Get())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE [bank_docs] SET [currency_id] = @SupplerId,[month] = @month,[date] = @Date, [document_name] = @DocumentName, [document] = @DocumentData WHERE [id] = @Id";
                Db.SetParam(cmd, "@Id", id);
                Db.SetParam(cmd, "@SupplerId", id_account);
                Db.SetParam(cmd, "@month", month);
                // Only the date part is stored here: 14:30 on a day is saved as midnight of that
                // day, whereas AddBankItem stores the time as given.
                Db.SetParam(cmd, "@Date", Date != null ? Date.Value.Date : DBNull.Value);
                Db.SetParam(cmd, "@DocumentName", DocumentName ?? (object)DBNull.Value);
                // The file is passed as a VarBinary SqlParameter in both branches so that a DBNull
                // value still carries a binary type.
                if (DocumentData != null)
                {
                    cmd.Parameters.Add(new SqlParameter("@DocumentData", SqlDbType.VarBinary) { Value = DocumentData });
                }
                else
                {
                    cmd.Parameters.Add(new SqlParameter("@DocumentData", SqlDbType.VarBinary) { Value = DBNull.Value });
                }
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Rewrites every column of the currency row with id fileId. Null strings become NULL, so
        /// any value a caller leaves null is erased, not kept.
        /// </summary>
        public static void UpdateAccount(int fileId, string iban, string swift, string number, string code, string name, decimal value, string symbol, int symbol_pos, int thepay_id)
        {
            using (IDbConnection conn = Db.Get())
            {
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = Db.SQL("UPDATE [currency] SET [bank_iban] = @iban, [bank_swift] = @swift, [bank_account] = @number, [code] = @code, [name] = @name, [value] = @value, [symbol] = @symbol,[symbol_pos]=@symbol_pos,[thepay_id]=@thepay_id WHERE [id] = @fileId");
                Db.SetParam(cmd, "@fileId", fileId);
                Db.SetParam(cmd, "@iban", iban ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@swift", swift ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@number", number ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@code", code ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@name", name ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@value", value);
                Db.SetParam(cmd, "@symbol", symbol ?? (object)DBNull.Value);
                Db.SetParam(cmd, "@symbol_pos", symbol_pos);
                Db.SetParam(cmd, "@thepay_id", thepay_id);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
