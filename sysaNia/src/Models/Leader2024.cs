/*
 * Rebuilds the leaders_2024 table from scratch for a one-year period. UpdateTable loads all
 * accounts, currencies and orders paid in the period. For each account it counts the accounts
 * created in the period that name it as direct leader (subs), and the ones anywhere below it in
 * the leader chain (net_subs). It also totals the account's own converted order amounts (summ),
 * and each amount is added to every ancestor as well (net_summ). It then deletes all rows and
 * inserts one row per account. GetList streams the stored rows lazily.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace sysaNia.Models;

public partial class Leader2024 : ObservableObject
{
    [ObservableProperty]
    public string m_IdCode;

    [ObservableProperty]
    public string m_IdNumber;

    [ObservableProperty]
    public decimal m_Summ;

    [ObservableProperty]
    public int m_Subs;

    [ObservableProperty]
    public decimal m_NetSumm;

    [ObservableProperty]
    public int m_NetSubs;

    /// <summary>
    /// Column positions 0–5 must match the leaders_2024 order: code, number, summ, subs, net_summ,
    /// net_subs.
    /// </summary>
    static Leader2024 FromDataReader(IDataReader dr)
    {
        return new()
        {
            IdCode = dr.GetString(0),
            IdNumber = dr.GetString(1),
            Summ = dr.GetDecimal(2),
            Subs = dr.GetInt32(3),
            NetSumm = dr.GetDecimal(4),
            NetSubs = dr.GetInt32(5)
        };
    }

    public static IEnumerable<Leader2024> GetList()
    {
        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL($"SELECT * FROM [leaders_2024]");

            using (var dr = cmd.ExecuteReader()) while (dr.Read())
                yield return FromDataReader(dr);
        }
    }

    public const int NetSubsLimit = 1;
    public const decimal NetSummLimit = 1m;

    public static void UpdateTable()
    {
        // Both bounds are compared inclusively below, so the upper bound is the first instant of
        // the following year and a timestamp exactly equal to it still counts.
        var dateFrom = new DateTime(2024, 1, 1);
        var dateTo = new DateTime(2025, 1, 1);

        var orders = (from x in Order.GetList(loadProductList: true)
                      where x.Paid >= dateFrom && x.Paid <= dateTo
                      select x).ToList();

        // Client and leader references are turned into the same key form with
        // Account.GetIdNumString so they can be looked up here; ToDictionary throws if two
        // accounts produce the same key.
        var accList = Account.GetList().ToDictionary(x => x.IdNumString, x => x);

        var currList = Currency.GetList().ToDictionary(x => x.Id, x => x);

        var subsCountList = new Dictionary<string, int>();
        var subsTotalList = new Dictionary<string, decimal>();
        var netSubsCountList = new Dictionary<string, int>();
        var netSubsTotalList = new Dictionary<string, decimal>();

        // Every account gets zeroed entries first, so the loops and the final insert can index all
        // four dictionaries by any account key.
        foreach (var acc in accList.Values)
        {
            subsCountList.Add(acc.IdNumString, 0);
            subsTotalList.Add(acc.IdNumString, 0m);
            netSubsCountList.Add(acc.IdNumString, 0);
            netSubsTotalList.Add(acc.IdNumString, 0m);
        }

        foreach (var acc in accList.Values)
        {
            // Only accounts created inside the period add to counts; the negated test keeps both
            // bounds inclusive.
            if (!(acc.Created < dateFrom || acc.Created > dateTo))
            {
                // считаем свои субскрибции

                var leaderId = Account.GetIdNumString(acc.IdLeaderCode, acc.IdLeaderNumber);

                // A leader id that matches no account is skipped for the direct count.
                if (subsCountList.ContainsKey(leaderId))
                {
                    subsCountList[leaderId]++;
                }

                // считаем в прямых субскрибциях

                while (netSubsCountList.ContainsKey(leaderId))
                {
                    // Walks up the leader chain, adding one at each level. For C under B under A,
                    // B and A each gain one, and C itself gains nothing. The walk ends at the
                    // first id that is not an account key.
                    netSubsCountList[leaderId]++;

                    if (!accList.ContainsKey(leaderId))
                        break;

                    var leader = accList[leaderId];
                    leaderId = Account.GetIdNumString(leader.IdLeaderCode, leader.IdLeaderNumber);
                }
            }
        }

        foreach (var order in orders)
        {
            var clientId = Account.GetIdNumString(order.ClientCode, order.ClientNumber);

            if (accList.ContainsKey(clientId))
            {
                var client = accList[clientId];

                if (client is not null && subsTotalList.ContainsKey(clientId))
                {
                    // The product total is divided by the currency's Value and rounded to two
                    // decimals, e.g. 1000 with Value 80 gives 12.50. The currList indexer throws
                    // if the order's currency id is not in the list.
                    var ordSumm = Math.Round(order.ProductsSumm / currList[order.CurrencyId].Value, 2);
                    subsTotalList[clientId] += ordSumm;

                    var leaderId = Account.GetIdNumString(client.IdLeaderCode, client.IdLeaderNumber);

                    // Same upward walk as the counts: the amount goes to the client's leader and
                    // every ancestor, but not to the client's own net total.
                    while (netSubsTotalList.ContainsKey(leaderId))
                    {
                        netSubsTotalList[leaderId] += ordSumm;

                        if (!accList.ContainsKey(leaderId))
                            break;

                        var leader = accList[leaderId];
                        leaderId = Account.GetIdNumString(leader.IdLeaderCode, leader.IdLeaderNumber);
                    }
                }
            }
        }

        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();
            // Clearing first means the inserts below leave exactly one row per account.
            cmd.CommandText = Db.SQL($"DELETE FROM [leaders_2024]");
            cmd.ExecuteNonQuery();

            cmd.CommandText = Db.SQL($"INSERT INTO [leaders_2024] ([account_code], [account_number], [summ], [subs], [net_summ], [net_subs]) VALUES (@idCode, @idNumber, @summ, @subs, @netSumm, @netSubs)");

            // Accounts with all-zero totals are written too, so the table covers every loaded
            // account.
            foreach (var acc in accList)
            {
                var subsCount = subsCountList[acc.Key];
                var subsTotal = subsTotalList[acc.Key];

                var netSubsCount = netSubsCountList[acc.Key];
                var netSubsTotal = netSubsTotalList[acc.Key];

                Db.SetParam(cmd, "@idCode", acc.Value.IdCode);
                Db.SetParam(cmd, "@idNumber", acc.Value.IdNumber);

                Db.SetParam(cmd, "@summ", subsTotal);
                Db.SetParam(cmd, "@subs", subsCount);

                Db.SetParam(cmd, "@netSumm", netSubsTotal);
                Db.SetParam(cmd, "@netSubs", netSubsCount);

                cmd.ExecuteNonQuery();
            }
        }
    }
}
