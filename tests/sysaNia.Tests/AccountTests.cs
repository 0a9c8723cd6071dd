/*
 * Checks account reads and writes, with each test inserting its own accounts through the DbTest
 * helpers. Accounts point to a leader by code and number, and several tests build short chains
 * from the level 18 root downward. They check that lookups, document storage, the network and the
 * tree follow those links.
 */
using sysaNia.Models;

namespace sysaNia.Tests;

public class AccountTests : DbTest
{
    [Fact]
    public void AccountsAreListedAndFoundByIdAndEmail()
    {
        // The root is at level 18 with no leader, and the account under it gets its own email so
        // the lookup below can use different letter case.
        AddAccount("CZ", "26000245", level: 18);
        AddAccount("CZ", "100", "CZ", "26000245", email: "jana@example.com");

        Assert.Equal(2, Account.GetList().Count());
        Account acc = Account.GetById("CZ", "100");
        Assert.Equal("CZ100", acc.IdNumString);
        Assert.Equal("CZ26000245", acc.GetLeaderIdString());
        // AddAccount writes no password, so Pass comes back null.
        Assert.Null(acc.Pass);
        Assert.Equal("CZ100", Account.GetByEmail("Jana@Example.com").IdNumString);
        Assert.Null(Account.GetById("CZ", "999"));
        // An empty code finds nothing even though number 100 exists.
        Assert.Null(Account.GetById("", "100"));
    }

    [Fact]
    public void UpdateWritesANewPasswordHashOnlyWhenPassEqualsPassRepeat()
    {
        AddAccount("CZ", "100");
        Account acc = Account.GetById("CZ", "100");

        // The two passwords differ here, so Update leaves the pass column NULL while still saving
        // the phone and the storage flag.
        acc.Pass = "tajne";
        acc.PassRepeat = "jine";
        acc.Phone = "+420 111";
        acc.IsStorage = true;
        acc.Update();
        Assert.Equal(DBNull.Value, Scalar("SELECT [pass] FROM [account] WHERE [id_number]='100'"));
        Assert.Equal("+420 111", Account.GetById("CZ", "100").Phone);
        Assert.True(Account.GetById("CZ", "100").IsStorage);

        acc.PassRepeat = "tajne";
        acc.IsStorage = false;
        acc.Update();
        // Once they match, the column holds GetPassHash of the text, not the text itself.
        Assert.Equal(Account.GetPassHash("tajne"), Scalar("SELECT [pass] FROM [account] WHERE [id_number]='100'"));
        Assert.False(Account.GetById("CZ", "100").IsStorage);
    }

    [Fact]
    public void LeaderIdStringFollowsLevelOwnLeaderAndCountry()
    {
        // Level 18 gets no leader string even with one set, and level 17 keeps its own leader with
        // the code uppercased. Level 1 without a full leader of its own falls back to CZ26000245
        // in countries 1 and 2 but gets null in country 3.
        Assert.Null(new Account { Level = 18, IdLeaderCode = "CZ", IdLeaderNumber = "5", BillCountry = 1 }.GetLeaderIdString());
        Assert.Equal("SK7", new Account { Level = 17, IdLeaderCode = "sk", IdLeaderNumber = "7", BillCountry = 3 }.GetLeaderIdString());
        Assert.Equal("CZ26000245", new Account { Level = 1, BillCountry = 1 }.GetLeaderIdString());
        Assert.Equal("CZ26000245", new Account { Level = 1, IdLeaderCode = "CZ", BillCountry = 2 }.GetLeaderIdString());
        Assert.Null(new Account { Level = 1, BillCountry = 3 }.GetLeaderIdString());
    }

    [Fact]
    public void LettersListAllForTheRootAndTheDirectOnesForALeader()
    {
        AddAccount("CZ", "26000245", level: 18);
        AddAccount("CZ", "100", "CZ", "26000245");
        AddAccount("CZ", "200", "CZ", "100");
        AddAccount("CZ", "300", "CZ", "100");

        // The root's list holds all four accounts, itself included; CZ100 sees only its direct
        // ones, and a leaf sees none.
        Assert.Equal(4, Account.GetListLetters("CZ", "26000245").Count());
        Assert.Equal(new[] { "CZ200", "CZ300" }, Account.GetListLetters("CZ", "100").Select(x => x.IdNumString).OrderBy(x => x));
        Assert.Empty(Account.GetListLetters("CZ", "200"));
    }

    [Fact]
    public void DocumentsAreSetReadAndCleared()
    {
        AddAccount("CZ", "100");
        AddAccount("CZ", "200");
        byte[] doc = [1, 2, 3];

        Account.SetRegDocument("CZ", "100", doc);
        Account.AddDocumentSubmit("CZ", "100", [4, 5]);
        Assert.True(Account.IsRegDocument("CZ", "100"));
        Assert.Equal(doc, Account.GetRegDocument("CZ", "100"));
        Assert.True(Account.IsRegSubmitDocument("CZ", "100"));
        Assert.Equal(new byte[] { 4, 5 }, Account.GetDocumentSubmit("CZ", "100"));
        // With both documents on CZ100, GetClientWithDocument yields only CZ200.
        Assert.Equal(new[] { "CZ200" }, Account.GetClientWithDocument().Select(x => x.IdNumString));

        // An empty array counts as no document, and clearing it also empties what
        // AddDocumentSubmit stored.
        Account.SetRegSubmitDocument("CZ", "100", []);
        Assert.False(Account.IsRegSubmitDocument("CZ", "100"));
        Assert.Null(Account.GetRegSubmitDocument("CZ", "100"));
        Assert.Null(Account.GetDocumentSubmit("CZ", "100"));
        Assert.False(Account.IsRegDocument("CZ", "200"));
    }

    [Fact]
    public void NetworkAndTreeFollowTheLeaders()
    {
        AddAccount("CZ", "26000245", level: 18);
        AddAccount("CZ", "100", "CZ", "26000245");
        AddAccount("CZ", "200", "CZ", "100");
        AddAccount("CZ", "300", "CZ", "200");
        AddAccount("DE", "400", country: 3);
        var list = Account.GetList().ToList();

        // The network of CZ100 reaches two levels down and leaves out the account itself.
        Assert.Equal(new[] { "CZ200", "CZ300" }, Account.GetMyNetwork(list.First(x => x.IdNumber == "100"), list).Select(x => x.IdNumString));

        AccountTreeItem root = AccountTreeItem.Generate(list);
        Assert.Equal("CZ26000245", root.Item.IdNumString);
        // DE400 has no leader, so the tree hangs it under the root beside CZ100.
        Assert.Equal(new[] { "CZ100", "DE400" }, root.Childs.Select(x => x.Item.IdNumString).OrderBy(x => x));
        AccountTreeItem cz100 = root.Childs.First(x => x.Item.IdNumber == "100");
        Assert.Equal("CZ200", Assert.Single(cz100.Childs).Item.IdNumString);
        Assert.Equal("CZ300", Assert.Single(Assert.Single(cz100.Childs).Childs).Item.IdNumString);
        Assert.Empty(root.Childs.First(x => x.Item.IdNumber == "400").Childs);
    }
}
