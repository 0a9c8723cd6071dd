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
        var dateFrom = new DateTime(2024, 1, 1);
        var dateTo = new DateTime(2025, 1, 1);
        var pl = true;

        var orders = (from x in Order.GetList(loadProductList: pl)
                      where x.Paid >= dateFrom && x.Paid <= dateTo
                      select x).ToList();

        var accList = Account.GetList().ToDictionary(x => x.IdNumString, x => x);

        var currList = Currency.GetList().ToDictionary(x => x.Id, x => x);

        var subsCountList = new Dictionary<string, int>();
        var subsTotalList = new Dictionary<string, decimal>();
        var netSubsCountList = new Dictionary<string, int>();
        var netSubsTotalList = new Dictionary<string, decimal>();

        foreach (var acc in accList.Values)
        {
            subsCountList.Add(acc.IdNumString, 0);
            subsTotalList.Add(acc.IdNumString, 0m);
            netSubsCountList.Add(acc.IdNumString, 0);
            netSubsTotalList.Add(acc.IdNumString, 0m);
        }

        foreach (var acc in accList.Values)
        {
            if (!(acc.Created < dateFrom || acc.Created > dateTo))
            {
                // считаем свои субскрибции

                var tmp = Account.GetIdNumString(acc.IdLeaderCode, acc.IdLeaderNumber);

                if (subsCountList.ContainsKey(tmp))
                {
                    subsCountList[tmp]++;
                }

                // считаем в прямых субскрибциях

                while (netSubsCountList.ContainsKey(tmp))
                {
                    netSubsCountList[tmp]++;

                    if (!accList.ContainsKey(tmp))
                        break;

                    var acc3 = accList[tmp];
                    tmp = Account.GetIdNumString(acc3.IdLeaderCode, acc3.IdLeaderNumber);
                }
            }
        }

        foreach (var order in orders)
        {
            var tmp = Account.GetIdNumString(order.ClientCode, order.ClientNumber);

            if (accList.ContainsKey(tmp))
            {
                var acc1 = accList[tmp];

                if (acc1 is not null && subsTotalList.ContainsKey(tmp))
                {
                    var ordSumm = Math.Round(order.ProductsSumm / currList[order.CurrencyId].Value, 2);
                    subsTotalList[tmp] += ordSumm;

                    var tmp2 = Account.GetIdNumString(acc1.IdLeaderCode, acc1.IdLeaderNumber);

                    while (netSubsTotalList.ContainsKey(tmp2))
                    {
                        netSubsTotalList[tmp2] += ordSumm;

                        if (!accList.ContainsKey(tmp2))
                            break;

                        var acc2 = accList[tmp2];
                        tmp2 = Account.GetIdNumString(acc2.IdLeaderCode, acc2.IdLeaderNumber);
                    }
                }
            }
        }

        using (var db = Db.Get())
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL($"DELETE FROM [leaders_2024]");
            cmd.ExecuteNonQuery();

            cmd.CommandText = Db.SQL($"INSERT INTO [leaders_2024] ([account_code], [account_number], [summ], [subs], [net_summ], [net_subs]) VALUES (@idCode, @idNumber, @summ, @subs, @netSumm, @netSubs)");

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
