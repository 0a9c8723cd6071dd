/*
 * Maps rows of the account table to observable Account objects and back, and reads and writes the
 * documents stored in binary columns of each account row. Every full-row reader selects the column
 * list in SelectColumns and builds objects through FromDataReader, which depends on that exact
 * column order; Update writes most of the same columns back, keyed by the id code and id number
 * pair. The list readers are iterators, so their connection opens only when enumeration starts and
 * stays open until enumeration ends or the enumerator is disposed. GetLeaderIdString resolves each
 * account's leader, and GetMyNetwork uses those links to walk the tree in memory over a list that
 * is already loaded.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace sysaNia.Models
{
    public partial class Account : ObservableObject
    {
        public const int RegDocumentRemindDates = 7;

        /// <summary>
        /// The toolkit generator strips the m_ prefix and builds a notifying property, so m_IdCode
        /// becomes IdCode; the rest of the class uses the properties, and writing a field directly
        /// raises no change notification.
        /// </summary>
        [ObservableProperty]
        public string m_IdCode;

        [ObservableProperty]
        public string m_IdNumber;

        [ObservableProperty]
        public string m_IdLeaderCode;

        [ObservableProperty]
        public string m_IdLeaderNumber;

        [ObservableProperty]
        public byte m_PersonState;

        [ObservableProperty]
        public byte m_Level;

        [ObservableProperty]
        public byte m_Sex;

        [ObservableProperty]
        public string m_Family;

        [ObservableProperty]
        public string m_Name;

        [ObservableProperty]
        public string m_Phone;

        [ObservableProperty]
        public string m_Email;

        [ObservableProperty]
        public string m_Pass;

        /// <summary>
        /// Only Update reads this: a new password is hashed and stored only when it equals Pass.
        /// </summary>
        [ObservableProperty]
        public string m_PassRepeat;

        [ObservableProperty]
        public string m_BillZipCode;

        [ObservableProperty]
        public int m_BillCountry;

        [ObservableProperty]
        public string m_BillCity;

        [ObservableProperty]
        public string m_BillAddress;

        [ObservableProperty]
        public string m_BillCompany;

        [ObservableProperty]
        public string m_BillIco;

        [ObservableProperty]
        public string m_BillDic;

        [ObservableProperty]
        public string m_MailZipCode;

        /// <summary>
        /// Nullable, unlike BillCountry: FromDataReader maps a NULL column to null, and Update
        /// writes NULL for null, zero or negative values.
        /// </summary>
        [ObservableProperty]
        public int? m_MailCountry;

        [ObservableProperty]
        public string m_MailCity;

        [ObservableProperty]
        public string m_MailAddress;

        [ObservableProperty]
        public string m_MailCompany;

        [ObservableProperty]
        public string m_MailName;

        [ObservableProperty]
        public bool m_IsRulesAccepted;

        [ObservableProperty]
        public bool m_IsPersonalInfoAccepted;

        [ObservableProperty]
        public bool m_IsNewsAccepted;

        [ObservableProperty]
        public bool m_IsAccountAproved;

        [ObservableProperty]
        public decimal m_BonusBalance;

        /// <summary>
        /// Update never stores a negative value here: -5 is written as 0.
        /// </summary>
        [ObservableProperty]
        public decimal m_TaxRate;

        [ObservableProperty]
        public bool m_IsCompany;

        [ObservableProperty]
        public string m_CompanyName;

        [ObservableProperty]
        public DateTime? m_Created;

        [ObservableProperty]
        public DateTime? m_DocRemindDate;

        [ObservableProperty]
        public bool m_IsStorage;

        [ObservableProperty]
        public bool m_IsDocSubmit;

        [ObservableProperty]
        public bool m_IsSelected;


        /// <summary>
        /// The column order here is the ordinal contract for FromDataReader, so adding, removing or
        /// reordering a column means changing the reader indexes too.
        /// </summary>
        static string SelectColumns = "[id_code],[id_number],[leader_code],[leader_number],[email],[pass],[is_rules],[is_personal_info],[is_news],[is_validated],[status],[level],[family],[name],[sex],[phone],[bill_postcode],[bill_country],[bill_city],[bill_street],[bill_company],[bill_ico],[bill_dic],[post_postcode],[post_country],[post_city],[post_street],[post_company],[post_name],[bonus_balance],[tax_rate],[is_company],[company_name],[created],[doc_remind_date],[is_storage]";

        /// <summary>
        /// Never null, because string concatenation treats null parts as empty: code "cz" and
        /// number "12ab" give "CZ12AB", and null and null give "".
        /// </summary>
        public string IdNumString => GetIdNumString(IdCode, IdNumber);

        public static string GetIdNumString(string code, string num)
        {
            return code?.ToUpper() + num?.ToUpper();
        }

        /// <summary>
        /// The MD5 digest of the UTF-8 bytes as 32 uppercase hex characters; Update computes the
        /// same hash inline, so the two must stay identical for stored hashes to match.
        /// </summary>
        public static string GetPassHash(string pass)
            => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(pass)));

        /// <summary>
        /// Columns are read by position, not by name. Columns 0, 1, 6 to 19, 31 and 35 are read
        /// without a NULL check, so a NULL in any of them throws. With the default clearPass the
        /// stored hash is never put into Pass. A NULL company name becomes an empty string, while
        /// the other nullable text columns become null.
        /// </summary>
        static Account FromDataReader(IDataReader dr, bool clearPass = true)
        {
            return new Account()
            {
                IdCode = dr.GetString(0),
                IdNumber = dr.GetString(1),
                IdLeaderCode = dr.IsDBNull(2) ? null : dr.GetString(2),
                IdLeaderNumber = dr.IsDBNull(3) ? null : dr.GetString(3),
                Email = dr.IsDBNull(4) ? null : dr.GetString(4),
                Pass = dr.IsDBNull(5) || clearPass ? null : dr.GetString(5),
                IsRulesAccepted = dr.GetByte(6) != 0,
                IsPersonalInfoAccepted = dr.GetByte(7) != 0,
                IsNewsAccepted = dr.GetByte(8) != 0,
                IsAccountAproved = dr.GetByte(9) != 0,
                PersonState = dr.GetByte(10),
                Level = dr.GetByte(11),
                Family = dr.GetString(12),
                Name = dr.GetString(13),
                Sex = dr.GetByte(14),
                Phone = dr.GetString(15),
                BillZipCode = dr.GetString(16),
                BillCountry = dr.GetInt32(17),
                BillCity = dr.GetString(18),
                BillAddress = dr.GetString(19),
                BillCompany = dr.IsDBNull(20) ? null : dr.GetString(20),
                BillIco = dr.IsDBNull(21) ? null : dr.GetString(21),
                BillDic = dr.IsDBNull(22) ? null : dr.GetString(22),
                MailZipCode = dr.IsDBNull(23) ? null : dr.GetString(23),
                MailCountry = dr.IsDBNull(24) ? null : dr.GetInt32(24),
                MailCity = dr.IsDBNull(25) ? null : dr.GetString(25),
                MailAddress = dr.IsDBNull(26) ? null : dr.GetString(26),
                MailCompany = dr.IsDBNull(27) ? null : dr.GetString(27),
                MailName = dr.IsDBNull(28) ? null : dr.GetString(28),
                BonusBalance = dr.IsDBNull(29) ? 0 : dr.GetDecimal(29),
                TaxRate = dr.IsDBNull(30) ? 0 : dr.GetDecimal(30),
                IsCompany = dr.GetByte(31) != 0,
                CompanyName = dr.IsDBNull(32) ? string.Empty : dr.GetString(32),
                Created = dr.IsDBNull(33) ? null : dr.GetDateTime(33),
                DocRemindDate = dr.IsDBNull(34) ? null : dr.GetDateTime(34),
                IsStorage = dr.GetByte(35) > 0
            };
        }

        /// <summary>
        /// Each yielded Account is built from the row the reader is on, so the reader must stay
        /// open between items, which is why the connection lives inside the iterator.
        /// </summary>
        public static IEnumerable<Account> GetList()
        {
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL($"SELECT {SelectColumns} FROM [account]");

                using IDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                    yield return FromDataReader(dr);
            }
        }

        /// <summary>
        /// Vraci vsechny klienty ktera nemaji nahranej dokument pro registraci
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Account> GetClientWithDocument()
        {
            // Only the two key columns are loaded; every other property of the yielded objects
            // keeps its default, so these objects are not fit to pass to Update.
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = "SELECT id_code, id_number FROM account WHERE reg_submit_document IS NULL";

                using IDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                    yield return new Account()
                    {
                        IdCode = dr.IsDBNull(0) ? null : dr.GetString(0),
                        IdNumber = dr.IsDBNull(1) ? null : dr.GetString(1)
                    };
            }
        }
        /// <summary>
        /// The address is lowercased before comparison, and Update also lowercases Email when it
        /// saves, so rows written by Update match whatever case the caller uses. A null email
        /// throws before the query runs. If several rows match, only the first is returned.
        /// </summary>
        public static Account GetByEmail(string email)
        {
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL($"SELECT {SelectColumns} FROM [account] WHERE [email]=@email");
                Db.SetParam(cmd, "@email", email.ToLower());

                using IDataReader dr = cmd.ExecuteReader();
                if (!dr.Read())
                    return null;

                return FromDataReader(dr);
            }
        }

        public static Account GetById(string code, string number)
        {
            // Returns null without touching the database when either key part is null or empty;
            // the parts are compared exactly as given and are not uppercased.
            if (string.IsNullOrEmpty(code))
                return null;
            if (string.IsNullOrEmpty(number))
                return null;
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL($"SELECT {SelectColumns} FROM [account] WHERE [id_code]=@code AND [id_number]=@number");
                Db.SetParam(cmd, "@code", code);
                Db.SetParam(cmd, "@number", number);

                using IDataReader dr = cmd.ExecuteReader();
                if (!dr.Read())
                    return null;

                return FromDataReader(dr);
            }
        }

        /// <summary>
        /// The increment happens inside the UPDATE statement, so the stored balance is read and
        /// changed in one statement rather than read into memory first. A negative amount lowers
        /// the balance. If no row matches, nothing changes and no error is raised. Under standard
        /// SQL a NULL stored balance stays NULL after the addition.
        /// </summary>
        public static void AddBonusBalance(string idCode, string idNumber, decimal newBonus)
        {
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = "UPDATE [account] SET [bonus_balance] = [bonus_balance] + @Newbonus WHERE [id_code] = @idCode AND [id_number] = @idNumber";

                Db.SetParam(cmd, "@Newbonus", newBonus);
                Db.SetParam(cmd, "@idCode", idCode);
                Db.SetParam(cmd, "@idNumber", idNumber);

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes the in-memory state over the row with the same id code and id number; the key
        /// itself is never changed.
        /// </summary>
        public void Update()
        {
            string pass = string.Empty;
            // A password change needs both fields filled and equal: Pass "abc" with PassRepeat
            // "abd" produces no hash, so the statement without [pass] runs and the stored hash is
            // kept.
            if (!string.IsNullOrEmpty(Pass) && !string.IsNullOrEmpty(PassRepeat) && Pass == PassRepeat)
                pass = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Pass)));

            // The leader code and leader number are kept as a pair: if either is missing, both are
            // cleared. The empty values then become DBNull below, so the row never ends up with
            // only one half of a leader id.
            if (string.IsNullOrEmpty(IdLeaderCode) || string.IsNullOrEmpty(IdLeaderNumber))
            {
                IdLeaderCode = string.Empty;
                IdLeaderNumber = string.Empty;
            }

            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();

                // pokud je pass prozdne, neupdatujeme
                cmd.CommandText = Db.SQL(String.IsNullOrEmpty(pass)
                    ? "UPDATE [account] SET [leader_code]=@leaderCode, [leader_number]=@leaderNumber, [is_news]=@isNews, [is_validated]=@isValidated, [status]=@status, [level]=@level, [family]=@family, [name]=@name, [sex]=@sex, [phone]=@phone, [bill_postcode]=@billPostcode, [bill_country]=@billCountry, [bill_city]=@billCity, [bill_street]=@billStreet, [bill_company]=@billCompany, [bill_ico]=@billIco, [bill_dic]=@billDic, [post_postcode]=@postPostcode, [post_country]=@postCountry, [post_city]=@postCity, [post_street]=@postStreet, [post_company]=@postCompany, [post_name]=@postName, [bonus_balance]=@bonusBalance, [tax_rate]=@taxRate, [is_company]=@isCompany, [email]=@email, [doc_remind_date]=@doc_remind_date, [is_storage]=@isStorage WHERE [id_code]=@idCode AND [id_number]=@idNumber"
                    : "UPDATE [account] SET [pass]=@pass, [leader_code]=@leaderCode, [leader_number]=@leaderNumber, [is_news]=@isNews, [is_validated]=@isValidated, [status]=@status, [level]=@level, [family]=@family, [name]=@name, [sex]=@sex, [phone]=@phone, [bill_postcode]=@billPostcode, [bill_country]=@billCountry, [bill_city]=@billCity, [bill_street]=@billStreet, [bill_company]=@billCompany, [bill_ico]=@billIco, [bill_dic]=@billDic, [post_postcode]=@postPostcode, [post_country]=@postCountry, [post_city]=@postCity, [post_street]=@postStreet, [post_company]=@postCompany, [post_name]=@postName, [bonus_balance]=@bonusBalance, [tax_rate]=@taxRate, [is_company]=@isCompany, [email]=@email,[doc_remind_date]=@doc_remind_date, [is_storage]=@isStorage WHERE [id_code]=@idCode AND [id_number]=@idNumber");

                // @pass is bound only when the statement that contains it was chosen.
                if (!string.IsNullOrEmpty(pass)) Db.SetParam(cmd, "@pass", pass);

                Db.SetParam(cmd, "@idCode", IdCode);
                Db.SetParam(cmd, "@idNumber", IdNumber);
                Db.SetParam(cmd, "@leaderCode", !string.IsNullOrEmpty(IdLeaderCode) ? IdLeaderCode : (object)DBNull.Value);
                Db.SetParam(cmd, "@leaderNumber", !string.IsNullOrEmpty(IdLeaderNumber) ? IdLeaderNumber : (object)DBNull.Value);
                // Email must not be null here, or ToLower throws before anything is written.
                Db.SetParam(cmd, "@email", Email.ToLower());
                Db.SetParam(cmd, "@isRules", IsRulesAccepted ? 1 : 0);
                Db.SetParam(cmd, "@isPersonalInfo", IsPersonalInfoAccepted ? 1 : 0);
                Db.SetParam(cmd, "@isNews", IsNewsAccepted ? 1 : 0);
                Db.SetParam(cmd, "@isValidated", IsAccountAproved ? 1 : 0);
                Db.SetParam(cmd, "@status", PersonState);
                Db.SetParam(cmd, "@level", Level);
                Db.SetParam(cmd, "@family", Family);
                Db.SetParam(cmd, "@name", Name);
                Db.SetParam(cmd, "@sex", Sex);
                Db.SetParam(cmd, "@phone", Phone);
                Db.SetParam(cmd, "@billPostcode", BillZipCode);
                Db.SetParam(cmd, "@billCountry", BillCountry);
                Db.SetParam(cmd, "@billCity", BillCity);
                Db.SetParam(cmd, "@billStreet", BillAddress);
                Db.SetParam(cmd, "@billCompany", !string.IsNullOrEmpty(BillCompany) ? BillCompany : (object)DBNull.Value);
                Db.SetParam(cmd, "@billIco", !string.IsNullOrEmpty(BillIco) ? BillIco : (object)DBNull.Value);
                Db.SetParam(cmd, "@billDic", !string.IsNullOrEmpty(BillDic) ? BillDic : (object)DBNull.Value);
                Db.SetParam(cmd, "@postPostcode", !string.IsNullOrEmpty(MailZipCode) ? MailZipCode : (object)DBNull.Value);
                // A null MailCountry compares as false, so null, 0 and negatives are all stored as
                // NULL.
                Db.SetParam(cmd, "@postCountry", MailCountry > 0 ? MailCountry : (object)DBNull.Value);
                Db.SetParam(cmd, "@postCity", !string.IsNullOrEmpty(MailCity) ? MailCity : (object)DBNull.Value);
                Db.SetParam(cmd, "@postStreet", !string.IsNullOrEmpty(MailAddress) ? MailAddress : (object)DBNull.Value);
                Db.SetParam(cmd, "@postCompany", !string.IsNullOrEmpty(MailCompany) ? MailCompany : (object)DBNull.Value);
                Db.SetParam(cmd, "@postName", !string.IsNullOrEmpty(MailName) ? MailName : (object)DBNull.Value);
                Db.SetParam(cmd, "@bonusBalance", BonusBalance);
                Db.SetParam(cmd, "@taxRate", TaxRate > 0 ? TaxRate : 0);
                Db.SetParam(cmd, "@isCompany", IsCompany ? 1 : 0);

                // A null reminder date clears the column; a value overwrites it.
                Db.SetParam(cmd, "@doc_remind_date", DocRemindDate != null ? DocRemindDate : (object)DBNull.Value);

                Db.SetParam(cmd, "@isStorage", IsStorage ? 1 : 0);

                cmd.ExecuteNonQuery();


            }
        }

        /// <summary>
        /// Zjistuje nadrazeny usek. Pokud se vraci null, tak je uzivatel zarovnan k root, tj. 26000245
        /// </summary>
        /// <returns></returns>
        public string GetLeaderIdString()
        {
            // pokud jde o poradce, pak uz jej nevracime
            if (Level >= 18)
                return null;

            // pokud ma vyplnene vlastni leadery, pak to pouzijem
            if (!string.IsNullOrEmpty(IdLeaderCode) && !string.IsNullOrEmpty(IdLeaderNumber))
                return GetIdNumString(IdLeaderCode, IdLeaderNumber);

            // pokud nema, pak to srovname na root
            if (BillCountry == 1 || BillCountry == 2)
                return "CZ26000245";

            // Leader resolution: accounts at level 18 or above get null. Otherwise the account's
            // own leader pair is used, uppercased, so "cz" and "99" give "CZ99". With no leader
            // pair, BillCountry 1 or 2 gives the root id, and any other country, for example 3,
            // falls through to null. GetMyNetwork never matches a null leader, because IdNumString
            // is never null.
            return null;
            
        }
        

        /// <summary>
        /// Writes the array as given; unlike SetRegSubmitDocument, it does not turn an empty array
        /// into NULL.
        /// </summary>
        public static void AddDocumentSubmit(string idCode, string idNumber, byte[] document)
        {
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = "UPDATE [account] SET [reg_submit_document] = @document WHERE [id_code] = @idCode AND [id_number]=@idNumber";
                Db.SetParam(cmd, "@document", document);
                Db.SetParam(cmd, "@idCode", idCode);
                Db.SetParam(cmd, "@idNumber", idNumber);

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The result is a byte[] typed as IEnumerable&lt;byte&gt;, or null both when no row
        /// matches and when the column is NULL.
        /// </summary>
        public static IEnumerable<byte> GetDocumentSubmit(string idCode, string idNumber)
        {
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT [reg_submit_document] FROM [account] WHERE [id_code]=@idCode AND [id_number]=@idNumber");
                Db.SetParam(cmd, "@idCode", idCode);
                Db.SetParam(cmd, "@idNumber", idNumber);

                var o = cmd.ExecuteScalar();
                // ExecuteScalar gives null when the query returns no row, and DBNull when the row
                // exists but the column is NULL.
                if (o == null || o == DBNull.Value)
                {
                    return null;
                }

                return (byte[])o;
                
            }
        }


        /// <summary>
        /// fieldName is pasted into the SQL text, not bound as a parameter, so it must be a plain
        /// column name; the public wrappers below pass only the two fixed names. A null or
        /// zero-length document stores NULL, so IsDocument then reports false for that account.
        /// </summary>
        static void SetDocument(string idCode, string idNumber, byte[] doc, string fieldName)
        {
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                if (doc != null && doc.Length > 0)
                {
                    cmd.CommandText = Db.SQL("UPDATE [account] SET [" + fieldName + "]=@doc WHERE [id_code]=@idCode AND [id_number]=@idNumber");
                    Db.SetParam(cmd, "@idCode", idCode);
                    Db.SetParam(cmd, "@idNumber", idNumber);
                    Db.SetParam(cmd, "@doc", doc);
                }
                else
                {
                    cmd.CommandText = Db.SQL("UPDATE [account] SET [" + fieldName + "]=NULL WHERE [id_code]=@idCode AND [id_number]=@idNumber");
                    Db.SetParam(cmd, "@idCode", idCode);
                    Db.SetParam(cmd, "@idNumber", idNumber);
                }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Counts matching rows with a non-NULL document, so it is true only if the account exists
        /// and the column is set; the unboxing cast expects the provider to return COUNT(*) as
        /// Int32.
        /// </summary>
        static bool IsDocument(string idCode, string idNumber, string fieldName)
        {
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT COUNT(*) FROM [account] WHERE [id_code]=@idCode AND [id_number]=@idNumber AND [" + fieldName + "] IS NOT NULL");
                Db.SetParam(cmd, "@idCode", idCode);
                Db.SetParam(cmd, "@idNumber", idNumber);
                return (int)cmd.ExecuteScalar() > 0;
            }
        }

        /// <summary>
        /// Same null rules as GetDocumentSubmit: a missing row and a NULL column both give null.
        /// </summary>
        static byte[] GetDocument(string idCode, string idNumber, string fieldName)
        {
            using (IDbConnection db = Db.Get())
            {
                IDbCommand cmd = db.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT [" + fieldName + "] FROM [account] WHERE [id_code]=@idCode AND [id_number]=@idNumber");
                Db.SetParam(cmd, "@idCode", idCode);
                Db.SetParam(cmd, "@idNumber", idNumber);
                var o = cmd.ExecuteScalar();
                if (o == null || o == DBNull.Value)
                    return null;
                return (byte[])o;
            }
        }

        public static void SetRegDocument(string idCode, string idNumber, byte[] doc)
        {
            SetDocument(idCode, idNumber, doc, "reg_document");
        }

        /// <summary>
        /// Clearing this column with null or an empty array puts the account back into the results
        /// of GetClientWithDocument, which selects rows where reg_submit_document is NULL.
        /// </summary>
        public static void SetRegSubmitDocument(string idCode, string idNumber, byte[] doc)
        {
            SetDocument(idCode, idNumber, doc, "reg_submit_document");
        }

        /// <summary>
        /// Checks existence with COUNT instead of loading the binary column the way GetRegDocument
        /// does.
        /// </summary>
        public static bool IsRegDocument(string idCode, string idNumber)
        {
            return IsDocument(idCode, idNumber, "reg_document");
        }

        public static bool IsRegSubmitDocument(string idCode, string idNumber)
        {
            return IsDocument(idCode, idNumber, "reg_submit_document");
        }

        public static byte[] GetRegDocument(string idCode, string idNumber)
        {
            return GetDocument(idCode, idNumber, "reg_document");
        }

        public static byte[] GetRegSubmitDocument(string idCode, string idNumber)
        {
            return GetDocument(idCode, idNumber, "reg_submit_document");
        }

        /// <summary>
        /// Recursively collects every account below acc. The result lists the direct reports first,
        /// then the full subtree of each report in turn. Every call scans the whole list, and a
        /// leader chain that loops back on itself would recurse without end, so the links in list
        /// must form a tree.
        /// </summary>
        public static IEnumerable<Account> GetMyNetwork(Account acc, IEnumerable<Account> list)
        {
            List<Account> ret = new List<Account>();

            var id = acc.IdNumString;

            // A match uses the subordinate's resolved leader, so an account with no leader pair
            // and BillCountry 1 or 2 counts as a direct report of the root account. Accounts at
            // level 18 or above never match anyone.
            List<Account> p = list.Where(x => x.GetLeaderIdString() == id).ToList();

            if (p.Any())
            {
                // na prvni patro sahnout
                ret.AddRange(p);

                // na dalsi patro sahnout
                foreach (var item in p)
                    ret.AddRange(GetMyNetwork(item, list));
            }

            return ret;
        }


        /// <summary>
        /// The root id number selects every account regardless of id_code; any other number selects
        /// only direct reports whose leader pair matches exactly. Both parameters are bound in
        /// either case, even though the first query does not reference them.
        /// </summary>
        public static IEnumerable<Account> GetListLetters(string id_code, string id_number)
        {
            using (IDbConnection db = Db.Get())
            {
                
                IDbCommand cmd = db.CreateCommand();
                if (id_number == "26000245")
                {
                    cmd.CommandText = Db.SQL($"SELECT {SelectColumns} FROM [account]");
                }
                else
                {
                    cmd.CommandText = Db.SQL($"SELECT {SelectColumns} FROM [account] Where leader_code = @idcode AND leader_number = @idnumber");
                }
                Db.SetParam(cmd, "@idcode", id_code);
                Db.SetParam(cmd, "@idnumber", id_number);
                
                using IDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                    yield return FromDataReader(dr);
            }
        }
    }
}
