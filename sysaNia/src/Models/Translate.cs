/*
 * Caches interface translations fetched from a remote language service and serves them by language
 * id and string key. UpdateLangData reloads the language list and each language's project items
 * into a per-language dictionary, at most once every 60 seconds. Every lookup calls it first, so
 * the first read after that interval pays for the remote calls. Lookups go through GetProjectItem
 * under CacheLock; Get and GetExtendedData return a TT_ placeholder for missing keys, and the
 * product and unit helpers then strip leading markers. AddLangItem writes new keys straight into a
 * SQL table on its own connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using sysaNia.Models;
using LanguageServiceReference;
using Microsoft.Data.SqlClient;

namespace sysaNia.Models;

public static class Translate
{
    /// <summary>
    /// Cesky projekt
    /// </summary>
    public readonly static Guid ProjectId = new Guid("aab3d5be-56b8-41bd-96eb-cc32e9640135");

    /// <summary>
    /// Anglicky jazyk
    /// </summary>
    public readonly static Guid EnLangId = new Guid("C20AC947-934D-4EAC-86B2-C9483D0B7FA3");

    /// <summary>
    /// Cesky jazyk
    /// </summary>
    public readonly static Guid CzLangId = new Guid("9601FA51-4DCD-488E-9896-FA10D15FAA0F");

    /// <summary>
    /// Rusky jazyk
    /// </summary>
    public readonly static Guid RuLangId = new Guid("A4FC4B91-8AAE-43FF-8152-19FDAEAF192D");
    
    /// <summary>
    /// Slovensky jazyk
    /// </summary>
    public readonly static Guid SkLangId = new Guid("C47B73C5-EB14-4838-8452-CADA037B9CE1");

    /// <summary>
    /// Polsky jazyk
    /// </summary>
    public readonly static Guid PlLangId = new Guid("75DCD0AB-92F6-4681-B61B-A2B51FA8FB97");

    /// <summary>
    /// Výchozí jazyk
    /// </summary>
    public readonly static Guid DefLangId = CzLangId;

    /// <summary>
    /// Seznam jazyků
    /// </summary>
    public readonly static IList<Language> LangList = new List<Language>();

    /// <summary>
    /// Cache pro jazyk
    /// </summary>
    static object CacheLock = new object();
    /// <summary>
    /// Maps a language id to that language's items keyed by string key. Every read and write of it
    /// happens under CacheLock.
    /// </summary>
    static IDictionary<Guid, IDictionary<string, ProjectItem>> Cache = new Dictionary<Guid, IDictionary<string, ProjectItem>>();
    /// <summary>
    /// Starts at DateTime.MinValue, so the first UpdateLangData call always loads. It is set only
    /// after a complete refresh.
    /// </summary>
    static DateTime CacheTime;

    /// <summary>
    /// Aktualizuje data ze serveru
    /// </summary>
    public static void UpdateLangData()
    {
        // A call within 60 seconds of the last completed refresh returns at once; for example, a
        // call 45 s after a refresh does nothing, while one at 61 s reloads everything.
        if ((DateTime.Now - CacheTime).TotalSeconds < 60)
            return;

        InfoServiceClient client = new InfoServiceClient();

        // LangList is cleared and refilled in place, so anyone holding the list sees the new
        // contents. It is refilled under CacheLock, as GetLang reads it, and the loop below goes
        // over this refresh's own list, so neither another refresh nor a reader meets it half done.
        var langs = client.GetSoftwareLanguageList("prirolia");
        lock (CacheLock)
        {
            LangList.Clear();
            foreach (var l in langs)
                LangList.Add(l);
        }

        foreach (var l in langs)
        {
            var data = client.GetLanguage(ProjectId, l.Id);
            // A language for which the service returns null keeps whatever dictionary it had
            // cached before. Only languages that return data are replaced.
            if (data != null)
            {
                // ToDictionary throws on a duplicate key in the returned data. That aborts the
                // refresh before CacheTime is set, so the next call tries again.
                var dict = data.Data.ToDictionary(x => x.Key, x => x);
                lock (CacheLock)
                {
                    // Removing the old entry first lets Add replace it without a duplicate-key
                    // exception.
                    if (Cache.ContainsKey(l.Id))
                        Cache.Remove(l.Id);

                    Cache.Add(l.Id, dict);
                }
            }
        }

        CacheTime = DateTime.Now;        
    }

    /// <summary>
    /// Ziska polozku z projektu
    /// </summary>
    /// <param name="langId">Jazyk</param>
    /// <param name="key">Klic</param>
    /// <returns></returns>
    public static ProjectItem GetProjectItem(Guid langId, string key)
    {
        // The refresh runs outside the lock; only the dictionary lookups are locked. The result is
        // null when either the language or the key is absent.
        UpdateLangData();

        lock (CacheLock)
        {
            if (Cache.ContainsKey(langId) == false)
                return null;

            if (Cache[langId].ContainsKey(key) == false)
                return null;

            return Cache[langId][key];
        }
    }
        

    /// <summary>
    /// Vrati celkova data o jazyku
    /// </summary>
    /// <param name="langId"></param>
    /// <returns></returns>
    public static Language GetLang(Guid langId)
    {
        UpdateLangData();
        // Returns the first LangList entry with the given id, or null when the current list has
        // none.
        lock (CacheLock)
        {
            if (LangList.Where(x => x.Id == langId).Any() == false)
                return null;
            return LangList.Where(x => x.Id == langId).First();
        }
    }

    /// <summary>
    /// Existuje prekladova hodnota
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool Exist(Guid langId, string key)
    {
        // The inner GetProjectItem call refreshes again, but within the 60-second window that
        // second call returns immediately.
        UpdateLangData();
        return GetProjectItem(langId, key) != null;
    }

    /// <summary>
    /// Vrati preklad retezce
    /// </summary>
    /// <param name="langId"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string Get(Guid langId, string key)
    {
        UpdateLangData();
        // Placeholder for missing keys: key product_5 with no entry yields TT_product_5, so
        // untranslated text stays visible.
        string dummy = $"TT_{key}";

        var item = GetProjectItem(langId, key);
        if (item == null)
            return dummy;

        return item.Value;
    }

    /// <summary>
    /// Vrati preklad pro extendovanou hodnotu
    /// </summary>
    /// <param name="langId"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string GetExtendedData(Guid langId, string key)
    {
        UpdateLangData();
        string dummy = $"TT_{key}";

        var item = GetProjectItem(langId, key);
        if (item == null)
            return dummy;

        // Returns the item's ExtendedData rather than its Value. The same TT_ placeholder covers a
        // missing key.
        return item.ExtendedData;
    }

    /// <summary>
    /// Vrati preklad pro extendovanou hodnotu jako list jmen
    /// </summary>
    /// <param name="langId"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string[] GetExtendedDataSplited(Guid langId, string key)
    {
        UpdateLangData();
        var item = GetProjectItem(langId, key);
        // Unlike Get, a missing key gives an empty array rather than a placeholder.
        if (item == null)
            return new string[] { };
        // Splits on CR and LF and drops blank pieces after trimming; for example, "A\r\n B
        // \r\n\r\nC" becomes A, B, C.
        return item.ExtendedData.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    /// <summary>
    /// Odstrani specialni znaky
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string RemoveSpacialChars(string text)
    {
        // Strips only leading * and # characters, in any mix; for example, "*#*Zinc" becomes Zinc,
        // while "Zinc*" stays as it is.
        while (text.StartsWith("*") || text.StartsWith("#"))
            text = text.Remove(0, 1);
        return text;
    }

    /// <summary>
    /// Najde jazyk pro danou zemi
    /// </summary>
    /// <param name="countryId">ID zeme</param>
    /// <returns></returns>
    public static Guid GetLangByCountry(int countryId)
    {
        Guid langId = DefLangId;
        // Loads the whole country list on every call and indexes it by Id. ToDictionary throws if
        // two countries share an Id.
        IDictionary<int, Country> countries = Country.GetList().ToDictionary(x => x.Id, x => x);
        // An unknown country id falls back to DefLangId, which equals CzLangId.
        if (countries.ContainsKey(countryId))
            langId = countries[countryId].LangId;
        return langId;
    }

    /// <summary>
    /// Ziska nazev produktu
    /// </summary>
    /// <param name="langId"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetProductName(Guid langId, int id)
    {
        // Looks up key product_{id}. A missing translation comes back as TT_product_{id}, since
        // the placeholder has no leading marker to strip.
        return RemoveSpacialChars(Get(langId, $"product_{id}"));
    }

    /// <summary>
    /// Vrati symbol jednotky
    /// </summary>
    /// <param name="langId"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetUnitsSymbol(Guid langId, int id)
    {
        return RemoveSpacialChars(Get(langId, $"unit_{id}"));
    }

    /// <summary>
    /// Vrati nazev jednotky
    /// </summary>
    /// <param name="langId"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string GetUnitsName(Guid langId, int id)
    {
        // Uses the same unit_{id} key as GetUnitsSymbol, but reads the name from ExtendedData,
        // whereas the symbol comes from Value.
        return RemoveSpacialChars(GetExtendedData(langId, $"unit_{id}"));
    }

    /// <summary>
    /// Registruje novou polozku
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool AddLangItem(Guid dir, string key, string val, string ext)
    {
        // ID pro ceske projekty
        Guid recordId = Guid.NewGuid();
        Guid csLang = new Guid("095D0793-B4AC-4BB0-A31C-8C01C2ED5418");

        // Pozadovana data
        SqlConnectionStringBuilder conSettings;

        // Priprava hodnot
        conSettings = new SqlConnectionStringBuilder();
        conSettings.DataSource = "lang-db.example";
        conSettings.UserID = "lang_user";
        conSettings.Password = "<lang-db-password>";
        conSettings.InitialCatalog = "project_languages";
        conSettings.TrustServerCertificate = false;

        // Pripojeni
        using (System.Data.Common.DbConnection conn = Db.Provider.CreateConnection())
        {
            // Uses its own connection to the language database, from the SYSANIA_LANG_DB setting
            // or else the settings above, made by Db.Provider. The using block closes it on every
            // exit, including the early return.
            conn.ConnectionString = Environment.GetEnvironmentVariable("SYSANIA_LANG_DB") ?? conSettings.ConnectionString;
            conn.Open();
            var scom = conn.CreateCommand();

            // Parametry
            Db.SetParam(scom, "@pId", ProjectId);
            // A single record id is bound here, so both rows inserted below carry the same
            // record_id.
            Db.SetParam(scom, "@rId", recordId);
            Db.SetParam(scom, "@lUn", csLang);           
            Db.SetParam(scom, "@lRu", RuLangId);
            // dir goes into record_directory of both rows.
            Db.SetParam(scom, "@dir", dir); 
            Db.SetParam(scom, "@key", key);
            Db.SetParam(scom, "@val", val); 
            Db.SetParam(scom, "@ext", ext);

            // Existuje?
            scom.CommandText = "SELECT COUNT(*) FROM [language_data] WHERE [project_id]=@pId AND [string_key]=@key";
            // The check matches the key within the project in any language, and dir plays no part
            // in it. An existing key returns false without writing anything.
            int count = (int)scom.ExecuteScalar();
            if (count > 0)
                return false;

            // Zapis
            scom.CommandText = "INSERT INTO [language_data] ([project_id], [lang_id], [record_id], [record_directory], [string_key], [value], [extended]) VALUES (@pId, @lUn, @rId, @dir, @key, @key, '')";
            // The row under csLang stores the key itself as its value, with an empty extended
            // text. val and ext go only into the RuLangId row.
            scom.ExecuteNonQuery();

            scom.CommandText = "INSERT INTO [language_data] ([project_id], [lang_id], [record_id], [record_directory], [string_key], [value], [extended]) VALUES (@pId, @lRu, @rId, @dir, @key, @val, @ext)";
            // The two inserts run as separate statements outside any transaction, so if this one
            // throws, the csLang row already written stays.
            scom.ExecuteNonQuery();

            // Konec
            return true;
        }
    }

    /// <summary>
    /// Zaznam pro rozhrani
    /// </summary>
    public readonly static Guid DirInterface = new Guid("0E38C6AC-808D-41C4-B921-DA22B822F950");

    /// <summary>
    /// Zaznam pro produkty
    /// </summary>
    public readonly static Guid DirProducts = new Guid("fa993b40-c8ac-4bce-bf07-6bc1c0c4ecbd");

    /// <summary>
    /// Zaznam pro hlavni slozky
    /// </summary>
    public readonly static Guid DirIngredient = new Guid("32a204f8-047a-4e8f-951b-d0bc1d0bc3e4");

    /// <summary>
    /// Zaznam pro podslozky
    /// </summary>
    public readonly static Guid DirSubIngredient = new Guid("EF4A7A76-1EA1-4F3A-908B-E51F41FEBA7F");

    /// <summary>
    /// DoporuÄenĂ¨ dennĂ­ dĂĄvky (mug)
    /// </summary>
    public readonly static Guid DirDayRecomendation = new Guid("94fa36a9-d368-48f6-b6b6-e28072636db6");

    /// <summary>
    /// Zaznam pro upozorneni
    /// </summary>
    public readonly static Guid DirAttention = new Guid("a7619250-ae66-429c-bf6a-ec33ecbeac60");

    /// <summary>
    /// Zaznam pro registraci produktu
    /// </summary>
    public readonly static Guid DirPdfRegistration = new Guid("df61e5fd-9634-4fee-9cd9-f1422980ab3b");

    /// <summary>
    /// Zaznam pro proformu
    /// </summary>
    public readonly static Guid DirPdfProform = new Guid("12d81738-7127-49e8-b03e-514e5dc6c294");

    /// <summary>
    /// Zaznam pro fakturu
    /// </summary>
    public readonly static Guid DirPdfInvoice = new Guid("7102AD34-8300-4FD0-8F6F-E1A09B70F338");

    /// <summary>
    /// Zaznam pro uctenku
    /// </summary>
    public readonly static Guid DirPdfBill = new Guid("da21078f-1fb2-41e2-ac72-8a19d5f0ae26");

    /// <summary>
    /// Emailove zpravy
    /// </summary>
    public readonly static Guid DirEmail = new Guid("34b9cf97-2992-446d-bcb3-fb646136c90d");

    /// <summary>
    /// Zaznam pro download pdf
    /// </summary>
    public readonly static Guid DirDownloads = new Guid("F5B41E71-E83A-4325-B7DC-3924B3374BA2");

    /// <summary>
    /// Zaznam pro mnozstvi
    /// </summary>
    public readonly static Guid DirUnits = new Guid("f01096a9-921f-43fc-8872-89b3093b948a");
}
