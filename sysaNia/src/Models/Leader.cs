/*
 * Keeps a running total per account in the leaders table, an amount and a count, keyed by account
 * code plus account number. Get fetches one row or null, and GetList streams all rows lazily while
 * its connection stays open. Inc first reads the current row through Get, then either adds to that
 * row or inserts a new one on a separate connection.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.Generic;
using System.Data;

namespace sysaNia.Models;

public partial class Leader : ObservableObject
{
    [ObservableProperty]
    public string m_AccountCode;

    [ObservableProperty]
    public string m_AccountNumber;

    [ObservableProperty]
    public decimal m_Summ;

    [ObservableProperty]
    public int m_Subs;

    /// <summary>
    /// Reads by column position after SELECT *, so the leaders table must list code, number, summ
    /// and subs in that order.
    /// </summary>
    static Leader FromDataReader(IDataReader dr)
    {
        return new()
        {
            AccountCode = dr.GetString(0),
            AccountNumber = dr.GetString(1),
            Summ = dr.GetDecimal(2),
            Subs = dr.GetInt32(3)
        };
    }

    /// <summary>
    /// Returns the first matching row only, or null when no row matches.
    /// </summary>
    public static Leader Get(string code, string number)
    {
        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL($"SELECT * FROM [leaders] WHERE [account_code]=@accCode AND [account_number]=@accNumber");
            Db.SetParam(cmd, "@accCode", code);
            Db.SetParam(cmd, "@accNumber", number);

            using (var dr = cmd.ExecuteReader())
            {
                return dr.Read() ? FromDataReader(dr) : null;
            }
        }
    }

    public static IEnumerable<Leader> GetList()
    {
        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL($"SELECT * FROM [leaders]");

            using (var dr = cmd.ExecuteReader()) while (dr.Read())
                yield return FromDataReader(dr);
        }
    }

    /// <summary>
    /// Adds to the stored totals instead of overwriting them. For example, a stored 100.50 with 3
    /// subs plus summ 20 and subs 1 writes 120.50 and 4. The totals come from the values Get read
    /// just before the update.
    /// </summary>
    public static void Inc(string code, string number, decimal summ, int subs)
    {
        var leader = Get(code, number);

        if (leader is not null)
        {
            using (var db = Db.Get())
            {
                var cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL($"UPDATE [leaders] SET [summ]=@summ, [subs]=@subs WHERE [account_code]=@accCode AND [account_number]=@accNumber");
                Db.SetParam(cmd, "@accCode", code);
                Db.SetParam(cmd, "@accNumber", number);
                Db.SetParam(cmd, "@summ", summ + leader.Summ);
                Db.SetParam(cmd, "@subs", subs + leader.Subs);
                cmd.ExecuteNonQuery();
            }
        }
        else
        {
            // No row yet, so the given amounts become the starting totals.
            using (var db = Db.Get())
            {
                var cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL($"INSERT INTO [leaders] ([account_code], [account_number], [summ], [subs]) VALUES (@accCode, @accNumber, @summ, @subs)");
                Db.SetParam(cmd, "@accCode", code);
                Db.SetParam(cmd, "@accNumber", number);
                Db.SetParam(cmd, "@summ", summ);
                Db.SetParam(cmd, "@subs", subs);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
