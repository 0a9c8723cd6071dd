/*
 * Starts the local HTTP server that the program's service calls reach, once per test run, and
 * prepares its language data. Start picks a free loopback port and points SYSANIA_LANG_DB at a
 * fresh temporary database file and SYSANIA_LANG_SERVICE at the server's language path. It then
 * writes the translation rows through AddLangRow, and only after that creates and starts the
 * server. AddLangRow reads its connection string from SYSANIA_LANG_DB, so it works only after
 * Start has set that variable.
 */
using System.Data;
using System.Net;
using System.Net.Sockets;
using ServicesStandIn;
using sysaNia.Models;

namespace sysaNia.Tests;

/// <summary>
/// The services stand-in, started once for the test run on a free port of 127.0.0.1, with a
/// language database of its own. Translate caches the language data for 60 seconds, so all the
/// translations the tests read are written here, before the first lookup.
/// </summary>
public static class Services
{
    /// <summary>
    /// Set once by Start; once it is non-null, later Start calls return at once.
    /// </summary>
    static StandInServer s_Server;

    public static string Url { get; private set; }

    public static StandInServer Server => s_Server;

    /// <summary>
    /// Binding port 0 lets the operating system choose an unused port. The listener is stopped at
    /// once so the server can bind that port.
    /// </summary>
    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public static void Start()
    {
        // Later calls, for example from other test class instances, return here, so the
        // environment and rows are set up only once.
        if (s_Server != null)
            return;

        // The program waits on its Bot API calls (Wait()) on pool threads while the stand-in answers
        // on others: enough threads from the start keep a two-core machine from starving.
        ThreadPool.SetMinThreads(32, 32);
        Url = $"http://127.0.0.1:{FreePort()}/";

        // A new file name per run keeps runs from sharing language rows. The Schema entry names
        // the language.sql file beside the test binaries.
        string langDb = Path.Combine(Path.GetTempPath(), $"sysania-lang-{Guid.NewGuid():N}.db");
        Environment.SetEnvironmentVariable("SYSANIA_LANG_DB", $"Data Source={langDb};Schema={Path.Combine(AppContext.BaseDirectory, "language.sql")}");
        Environment.SetEnvironmentVariable("SYSANIA_LANG_SERVICE", Url + "language");

        Guid cz = Translate.CzLangId;
        AddLangRow(cz, "product_1", "*Vitamin C", "");
        AddLangRow(cz, "product_2", "#*Zinek", "");
        AddLangRow(cz, "unit_1", "*mg", "#miligram");
        AddLangRow(cz, "Multi", "Více", "A\r\n B \r\n\r\nC");
        AddLangRow(cz, "Layout_Bonus_Add", "Bonus za objednávku", "");
        AddLangRow(cz, "Layout_Bonus_Cash", "Výplata", "");
        AddLangRow(cz, "Layout_Bonus_Discount", "Sleva", "");
        AddLangRow(cz, "Layout_Bonus_Reset", "Vynulování", "");
        AddLangRow(cz, "Layout_Bonus_Refund", "Vratka", "");
        AddLangRow(cz, "Layout_Bonus_Gift", "Dárek", "");
        AddLangRow(Translate.RuLangId, "product_1", "Витамин C", "");
        // The PDF_ keys supply the titles and labels that PdfTests asserts, such as Zálohová
        // faktura and Dodací list.
        AddLangRow(cz, "PDF_Reg_Title", "Registrační formulář", "Síť poradců");
        AddLangRow(cz, "PDF_Reg_Sign", "Podpis", "");
        AddLangRow(cz, "PDF_Reg_LeaderSubmit_Text", "Registraci potvrdil", "");
        AddLangRow(cz, "PDF_Reg_DateTime", "Dne", "");
        AddLangRow(cz, "PDF_Reg_IP", "z IP", "");
        AddLangRow(cz, "PDF_Proform_Title", "Zálohová faktura", "");
        AddLangRow(cz, "PDF_Proform_Transport", "Doprava", "");
        AddLangRow(cz, "PDF_Proform_COD", "Dobírka", "");
        AddLangRow(cz, "PDF_Proform_TotalToPay", "Celkem k úhradě", "");
        AddLangRow(cz, "PDF_Invoice_Title", "Faktura", "");
        AddLangRow(cz, "PDF_Invoice_Transport", "Doprava", "");
        AddLangRow(cz, "PDF_Invoice_TotalToPay", "Celkem k úhradě", "");
        AddLangRow(cz, "PDF_Bill_Title", "Dodací list", "");

        // The server is given the data directory beside the test binaries.
        s_Server = new StandInServer(Url, Path.Combine(AppContext.BaseDirectory, "data"));
        s_Server.Start();
    }

    public static void AddLangRow(Guid langId, string key, string value, string extended)
    {
        using IDbConnection conn = Db.Provider.CreateConnection();
        conn.ConnectionString = Environment.GetEnvironmentVariable("SYSANIA_LANG_DB");
        conn.Open();
        IDbCommand cmd = conn.CreateCommand();
        cmd.CommandText = "INSERT INTO [language_data] ([project_id], [lang_id], [record_id], [record_directory], [string_key], [value], [extended]) VALUES (@pId, @lId, @rId, @dir, @key, @val, @ext)";
        Db.SetParam(cmd, "@pId", Translate.ProjectId);
        Db.SetParam(cmd, "@lId", langId);
        // Each row gets a new record id, while the project id and the interface directory are the
        // same for every row.
        Db.SetParam(cmd, "@rId", Guid.NewGuid());
        Db.SetParam(cmd, "@dir", Translate.DirInterface);
        Db.SetParam(cmd, "@key", key);
        Db.SetParam(cmd, "@val", value);
        Db.SetParam(cmd, "@ext", extended);
        cmd.ExecuteNonQuery();
    }
}
