/*
 * Tests storages, bonuses, level and leader statistics, and the yearly leader table. The
 * constructor adds the currencies, the countries and the level 18 root CZ26000245, which tops
 * every leader chain the tests build. Sums in euros are turned into crowns at the 0.04 rate before
 * they count.
 */
using sysaNia.Models;

namespace sysaNia.Tests;

public class NetworkTests : DbTest
{
    public NetworkTests()
    {
        AddCurrenciesAndCountries();
        AddAccount("CZ", "26000245", level: 18, created: new DateTime(2020, 1, 1));
    }

    [Fact]
    public void StorageForMeIsTheNearestLeadersStorage()
    {
        AddAccount("CZ", "100", "CZ", "26000245", level: 5);
        AddAccount("CZ", "200", "CZ", "100");
        AddAccount("CZ", "300", "CZ", "200");
        AddAccount("DE", "400", country: 3);
        // Storage 1 belongs to the root and storage 2 to CZ100.
        Exec("INSERT INTO [storage] ([id], [account_code], [account_number]) VALUES (1, 'CZ', '26000245'), (2, 'CZ', '100')");
        Exec("INSERT INTO [storage_items] ([storage_id], [product_id], [count], [v], [H]) VALUES (2, 1, 8, 'A', '3')");

        // The search starts at the account's leader. CZ300 and CZ200 reach CZ100's storage, and
        // CZ100 skips its own and gets the root's. An account without a leader, or no account at
        // all, also gets the root's.
        Assert.Equal(2, Storage.GetStorageForMe(Account.GetById("CZ", "300")).Id);
        Assert.Equal(2, Storage.GetStorageForMe(Account.GetById("CZ", "200")).Id);
        Assert.Equal(1, Storage.GetStorageForMe(Account.GetById("CZ", "100")).Id);
        Assert.Equal(1, Storage.GetStorageForMe(Account.GetById("DE", "400")).Id);
        Assert.Equal(1, Storage.GetStorageForMe(null).Id);
    }

    [Fact]
    public void StorageCountsAreReadAndUpdated()
    {
        Exec("INSERT INTO [storage] ([id], [account_code], [account_number]) VALUES (1, 'CZ', '26000245'), (2, 'CZ', '100')");
        Exec("INSERT INTO [storage_items] ([storage_id], [product_id], [count], [v], [H]) VALUES (2, 1, 8, 'A', '3')");
        Storage storage = Storage.GetById(2);

        // A product without a row counts 0.
        Assert.Equal((8, 0), (storage.GetCount(1), storage.GetCount(2)));
        Assert.Equal(("A", "3"), (Storage.GetLocationById(1).V, Storage.GetLocationById(1).H));
        Assert.Null(Storage.GetLocationById(2));
        // An existing row gets its count and place overwritten, and a missing product gets a new
        // row; both report true.
        Assert.True(storage.UpdateCount(1, 6, "B", "4"));
        Assert.True(storage.UpdateCount(2, 3, "C", "1"));

        var items = Storage.GetProducts(2).OrderBy(x => x.ProductId).ToList();
        Assert.Equal(new[] { (1, 6, "B"), (2, 3, "C") }, items.Select(x => (x.ProductId, x.Count, x.V)));
        // Storage 1 has no items and storage 2 now has two.
        Assert.Equal(new[] { 0, 2 }, Storage.GetList(true).Select(x => x.Items.Count).OrderBy(x => x));
        Assert.Null(Storage.GetById(3));
    }

    [Fact]
    public void BonusesPayEachLeaderUpTheChainItsLevelsPercent()
    {
        AddAccount("CZ", "100", "CZ", "26000245", level: 1);
        AddAccount("CZ", "200", "CZ", "100", level: 5);
        AddAccount("CZ", "300", "CZ", "200");
        AddProduct(1);
        int order = AddOrder("CZ", "300", currencyId: 2, discount: 4m);
        // Two pieces at 22 EUR make 44 before the discount; the line's second price does not enter
        // the sum.
        AddLine(order, 1, 2, 22m);

        Assert.True(BonusHistory.ApplyBonuses(Order.GetById(order, true)));

        // (44 - 4) EUR at 0.04 = 1000 CZK: 1.1 % for level 5, nothing for level 1, 3.7 % for level 18.
        Assert.Equal(11m, Account.GetById("CZ", "200").BonusBalance);
        Assert.Equal(0m, Account.GetById("CZ", "100").BonusBalance);
        Assert.Equal(37m, Account.GetById("CZ", "26000245").BonusBalance);
        BonusHistory history = Assert.Single(BonusHistory.GetList("CZ", "200"));
        Assert.Equal((order, 11m, BonusHistory.BonusHistoryReasonEnum.Add), (history.OrderId, history.Value, history.Reason));
        // A zero bonus writes no history row, and the buyer CZ300 gets none either.
        Assert.Empty(BonusHistory.GetList("CZ", "100"));
        Assert.Empty(BonusHistory.GetList("CZ", "300"));

        // An order of an unknown client pays nothing, and a history entry for an unknown account
        // is not created.
        Assert.False(BonusHistory.ApplyBonuses(new Order { ClientCode = "CZ", ClientNumber = "999" }));
        Assert.Null(BonusHistory.Create("CZ", "999", order, 5m, BonusHistory.BonusHistoryReasonEnum.Gift));
        Assert.Equal(BonusHistory.BonusHistoryReasonEnum.Gift, BonusHistory.Create("CZ", "100", order, 5m, BonusHistory.BonusHistoryReasonEnum.Gift).Reason);

        // The amount is added to the balance: 11 + 2.5 = 13.5.
        Account.AddBonusBalance("CZ", "200", 2.5m);
        Assert.Equal(13.5m, Account.GetById("CZ", "200").BonusBalance);
    }

    [Fact]
    public void LevelStatisticsStartARowThenAddToIt()
    {
        // The first Add for an account inserts its row, and later ones add to its sums. Every call
        // also writes one history row.
        LevelStat.Add("CZ", "100", 5, 100.5m, null, null, 0);
        LevelStat.Add("CZ", "100", null, 0m, "CZ", "200", 1);
        LevelStat.Add("CZ", "200", 6, 20m, null, null, 0);

        // The code is matched regardless of case.
        LevelStat stat = LevelStat.Get("cz", "100");
        Assert.Equal((100.5m, 1), (stat.OrdersSumm, stat.ChildsSumm));
        Assert.Equal(2, LevelStat.GetList().Count());
        Assert.Null(LevelStat.Get("CZ", "300"));
        Assert.Equal(3, Scalar("SELECT COUNT(*) FROM [level_stat_history]"));
        Assert.Equal("200", Scalar("SELECT [id_child_number] FROM [level_stat_history] WHERE [childs_diff]=1"));

        // A failing Add leaves no history row behind.
        Assert.ThrowsAny<Exception>(() => LevelStat.Add(null, "300", 7, 5m, null, null, 0));
        Assert.Equal(3, Scalar("SELECT COUNT(*) FROM [level_stat_history]"));
    }

    [Fact]
    public void LeadersStartARowThenAddToIt()
    {
        // Inc adds both values: 500 + 250 = 750 and 1 + 2 = 3.
        Leader.Inc("CZ", "100", 500m, 1);
        Leader.Inc("CZ", "100", 250m, 2);
        Leader.Inc("CZ", "200", 10m, 0);

        Leader leader = Leader.Get("CZ", "100");
        Assert.Equal((750m, 3), (leader.Summ, leader.Subs));
        Assert.Equal(2, Leader.GetList().Count());
        Assert.Null(Leader.Get("CZ", "300"));
    }

    [Fact]
    public void Leaders2024CountTheYearsNewMembersAndPaidOrdersUpTheChain()
    {
        AddAccount("CZ", "100", "CZ", "26000245", created: new DateTime(2024, 2, 1));
        AddAccount("CZ", "200", "CZ", "100", created: new DateTime(2024, 5, 1));
        AddAccount("CZ", "300", "CZ", "100", created: new DateTime(2023, 12, 1));
        AddProduct(1);
        // Only orders paid in the year count. CZ200's 2 × 100 CZK plus 10 EUR / 0.04 = 250 CZK
        // make 450, while the order paid the year before and the unpaid one are left out.
        AddLine(AddOrder("CZ", "200", paid: new DateTime(2024, 6, 1)), 1, 2, 100m);
        AddLine(AddOrder("CZ", "200", paid: new DateTime(2024, 7, 1), currencyId: 2), 1, 1, 10m);
        AddLine(AddOrder("CZ", "100", paid: new DateTime(2023, 11, 1)), 1, 1, 999m);
        AddLine(AddOrder("CZ", "300"), 1, 1, 999m);
        // This is a row for an account that does not exist, and the rebuilt table no longer has
        // it.
        Exec("INSERT INTO [leaders_2024] ([account_code], [account_number], [summ], [subs], [net_summ], [net_subs]) VALUES ('CZ', '999', 1, 1, 1, 1)");

        Leader2024.UpdateTable();

        var rows = Leader2024.GetList().ToDictionary(x => x.IdCode + x.IdNumber, x => (x.Summ, x.Subs, x.NetSumm, x.NetSubs));
        // Subs counts direct members created in the year, so CZ300 from the year before is left
        // out. Net values add up the branch below, not the account itself, giving the root two new
        // members and 450.
        Assert.Equal(4, rows.Count);
        Assert.Equal((450m, 0, 0m, 0), rows["CZ200"]);
        Assert.Equal((0m, 1, 450m, 1), rows["CZ100"]);
        Assert.Equal((0m, 1, 450m, 2), rows["CZ26000245"]);
        Assert.Equal((0m, 0, 0m, 0), rows["CZ300"]);
    }
}
