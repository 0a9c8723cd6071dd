/*
 * Keeps an in-memory copy of the level_stat table, keyed by the combined id string from
 * Account.GetIdNumString, and applies incremental changes to it. The cache is reloaded when it is
 * older than 30 seconds. GetList and Get refresh the cache if needed and then read it under a
 * shared lock. Add forces a reload and, in one transaction, inserts the row if it is missing, adds
 * the deltas and writes a history row. It then forces another reload so later reads see the
 * change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace sysaNia.Models {
    public partial class LevelStat : ObservableObject {
        [ObservableProperty] public string m_IdCode;
        [ObservableProperty] public string m_IdNumber;
        [ObservableProperty] public decimal m_OrdersSumm;
        [ObservableProperty] public int m_ChildsSumm;
        [ObservableProperty] public DateTime? m_LastCheckDate;

        /// <summary>
        /// Maps the current row by column position, so the table's column order must be code,
        /// number, orders sum, child count and last check date. A NULL in column 4 becomes null; a
        /// NULL in any other column makes its typed getter throw.
        /// </summary>
        static LevelStat FromDataReader(IDataReader dr) {
            return new LevelStat() {
                IdCode = dr.GetString(0),
                IdNumber = dr.GetString(1),
                OrdersSumm = dr.GetDecimal(2),
                ChildsSumm = dr.GetInt32(3),
                LastCheckDate = dr.IsDBNull(4) ? (DateTime?)null : dr.GetDateTime(4),
            };
        }
        /// <summary>
        /// Guards both CacheTime and Cache; every rebuild and every read takes it.
        /// </summary>
        readonly static object CacheLock = new object();
        static DateTime? CacheTime = null;
        /// <summary>
        /// Number of seconds a loaded cache counts as fresh.
        /// </summary>
        static double CacheInterval = 30.0d;
        static IDictionary<string, LevelStat> Cache = new Dictionary<string, LevelStat>();
        static void UpdateCache() {
            lock (CacheLock) {
                // A null CacheTime means the cache was never loaded or was invalidated. Example:
                // loaded at 10:00:00 and called at 10:00:20 gives 20 < 30, so it returns; at
                // 10:00:31 it reloads.
                if (CacheTime != null && (DateTime.Now - CacheTime).Value.TotalSeconds < CacheInterval)
                    return;
                // The rebuild runs under the lock, so readers never see a half-filled dictionary.
                // Dictionary.Add throws if two rows give the same key, and CacheTime then stays
                // unset, so the next call reloads again.
                Cache.Clear();
                foreach (var ls in GetFromDatabase()) {
                    Cache.Add(Account.GetIdNumString(ls.IdCode, ls.IdNumber), ls);
                }
                CacheTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Clearing CacheTime makes the following UpdateCache reload whatever the cache's age.
        /// </summary>
        static void ForceCacheUpdate() {
            lock (CacheLock) CacheTime = null;
            UpdateCache();
        }
        /// <summary>
        /// Being an iterator, it keeps the connection and reader open until the caller finishes
        /// enumerating, which UpdateCache does inside the lock.
        /// </summary>
        static IEnumerable<LevelStat> GetFromDatabase() {
            using (IDbConnection db = Db.Get()) {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT * FROM [level_stat]");
                using (IDataReader dr = cmd.ExecuteReader()) {
                    while (dr.Read()) {
                        yield return FromDataReader(dr);
                    }
                }
            }
        }
        /// <summary>
        /// Returns an array copy so callers can enumerate it while another thread rebuilds the
        /// dictionary.
        /// </summary>
        public static IEnumerable<LevelStat> GetList() {
            UpdateCache();
            lock (CacheLock) {
                return Cache.Values.ToArray();
            }
        }
        /// <summary>
        /// Returns null when no row exists for the pair.
        /// </summary>
        public static LevelStat Get(string idCode, string idNumber) {
            UpdateCache();
            var key = Account.GetIdNumString(idCode, idNumber);
            lock (CacheLock) {
                if (Cache.ContainsKey(key)) {
                    return Cache[key];
                }
                return null;
            }
        }
        public static void Add(string idCode, string idNumber, int? orderId, decimal summDiff,
            string? idChildCode, string? idChildNumber, int childsDiff) {
            // Reloads so the existence check below uses current data rather than a copy up to 30
            // seconds old.
            ForceCacheUpdate();
            LevelStat ls = Get(idCode, idNumber);
            using (IDbConnection db = Db.Get()) {
                IDbTransaction tran = db.BeginTransaction();
                try {
                    IDbCommand cmd = db.CreateCommand();
                    cmd.Transaction = tran;
                    if (ls == null) {
                        // The new row gets only its key columns; the UPDATE below then adds the
                        // deltas to the table's defaults.
                        cmd.CommandText = Db.SQL("INSERT INTO [level_stat] ([id_code], [id_number]) VALUES (@idCode, @idNumber)");
                        Db.SetParam(cmd, "@idCode", idCode);
                        Db.SetParam(cmd, "@idNumber", idNumber);
                        cmd.ExecuteNonQuery();
                    }
                    // The database adds the delta to the stored value; for example, orders_summ
                    // 100 with summDiff 25 becomes 125.
                    cmd.CommandText = Db.SQL("UPDATE [level_stat] SET [orders_summ]=[orders_summ] + @summDiff, [childs_summ]=[childs_summ] + @childDiff WHERE [id_code]=@idCode AND [id_number]=@idNumber");
                    Db.SetParam(cmd, "@idCode", idCode);
                    Db.SetParam(cmd, "@idNumber", idNumber);
                    Db.SetParam(cmd, "@summDiff", summDiff);
                    Db.SetParam(cmd, "@childDiff", childsDiff);
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = Db.SQL("INSERT INTO [level_stat_history] ([id_code], [id_number], [summ_diff], [childs_diff], [order_id], [id_child_code], [id_child_number]) " +
                        "VALUES (@idCode, @idNumber, @summDiff, @childDiff, @orderId, @idChildCode, @idChildNumber)");
                    Db.SetParam(cmd, "@idCode", idCode);
                    Db.SetParam(cmd, "@idNumber", idNumber);
                    Db.SetParam(cmd, "@summDiff", summDiff);
                    Db.SetParam(cmd, "@childDiff", childsDiff);
                    // Null arguments are sent as DBNull so the history row stores NULL.
                    Db.SetParam(cmd, "@orderId", orderId == null ? DBNull.Value : orderId);
                    Db.SetParam(cmd, "@idChildCode", idChildCode == null ? DBNull.Value : idChildCode);
                    Db.SetParam(cmd, "@idChildNumber", idChildNumber == null ? DBNull.Value : idChildNumber);
                    cmd.ExecuteNonQuery();
                    tran.Commit();
                } catch {
                    tran.Rollback();
                    throw;
                }
            }
            // Not reached on failure, so the cache is only refreshed after a commit.
            ForceCacheUpdate();
        }
    }
}
