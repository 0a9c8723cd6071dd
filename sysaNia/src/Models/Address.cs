/*
 * Reads and writes rows of the address table for an account identified by code and number. GetList
 * and GetById map rows through FromDataReader, and Create inserts a row. Remove only clears
 * is_active, so removed addresses still appear in GetList unless loadInactive is false, and
 * GetById returns them regardless.
 */
using System.Data;

using CommunityToolkit.Mvvm.ComponentModel;

namespace sysaNia.Models
{
    public partial class Address : ObservableObject
    {
        [ObservableProperty] public int m_Id;
        [ObservableProperty] public string m_AccountCode;
        [ObservableProperty] public string m_AccountNumber;
        [ObservableProperty] public string m_Street;
        [ObservableProperty] public string m_City;
        [ObservableProperty] public string m_Postcode;
        [ObservableProperty] public Country m_Country;
        [ObservableProperty] public string m_Fio;
        [ObservableProperty] public string m_Company;
        [ObservableProperty] public bool m_IsActive;

        /// <summary>
        /// Ordinals match the explicit column lists in GetList and GetById. Country is resolved
        /// from country_id through Country.Get. A NULL fio or company becomes an empty string, and
        /// any nonzero is_active byte counts as active.
        /// </summary>
        static Address FromDataReader(IDataReader dr) => new()
        {
            Id = dr.GetInt32(0),
            AccountCode = dr.GetString(1),
            AccountNumber = dr.GetString(2),
            Street = dr.GetString(3),
            City = dr.GetString(4),
            Postcode = dr.GetString(5),
            Country = Country.Get(dr.GetInt32(6)),
            Fio = dr.IsDBNull(7) ? string.Empty : dr.GetString(7),
            Company = dr.IsDBNull(8) ? string.Empty : dr.GetString(8),
            IsActive = dr.GetByte(9) > 0
        };

        /// <summary>
        /// This is an iterator, so the query runs only when the result is enumerated. The
        /// connection and reader stay open until enumeration finishes or the enumerator is
        /// disposed.
        /// </summary>
        public static IEnumerable<Address> GetList(string accCode, string accNumber, bool loadInactive = true)
        {
            using var db = Db.Get();

            using var cmd = db.CreateCommand();

            // The code argument is upper-cased in SQL while the number is compared as given; for
            // example "cz" matches a stored "CZ", but a code stored in lower case is never found.
            cmd.CommandText = loadInactive
                ? Db.SQL("SELECT [id], [account_code], [account_number], [street], [city], [postcode], [country_id], [fio], [company], [is_active] FROM [address] WHERE [account_code]=UPPER(@accCode) AND [account_number]=@accNumber")
                : Db.SQL("SELECT [id], [account_code], [account_number], [street], [city], [postcode], [country_id], [fio], [company], [is_active] FROM [address] WHERE [account_code]=UPPER(@accCode) AND [account_number]=@accNumber AND [is_active]>0");

            Db.SetParam(cmd, "@accCode", accCode);
            Db.SetParam(cmd, "@accNumber", accNumber);

            using var dr = cmd.ExecuteReader();

            while (dr.Read())
                yield return FromDataReader(dr);
        }

        public static Address GetById(int id)
        {
            using var db = Db.Get();

            using var cmd = db.CreateCommand();

            cmd.CommandText = Db.SQL("SELECT [id], [account_code], [account_number], [street], [city], [postcode], [country_id], [fio], [company], [is_active] FROM [address] WHERE [id]=@id");
            Db.SetParam(cmd, "@id", id);

            using var dr = cmd.ExecuteReader();

            // Returns null when no row has that id.
            return dr.Read() ? FromDataReader(dr) : null;
        }

        public static void Create(string accCode, string accNumber, string fio, string company, string street, string city, string postcode, int countryId)
        {
            using var db = Db.Get();

            using var cmd = db.CreateCommand();

            cmd.CommandText = Db.SQL("INSERT INTO [address] ([account_code], [account_number], [street], [city], [postcode], [country_id], [fio], [company]) VALUES (@accCode, @accNumber, @street, @city, @postcode, @countryId, @fio, @company)");

            // The code is stored exactly as passed, so it must already be upper case for GetList
            // to find it; Create returns nothing, so callers reload the list to see the new row.
            Db.SetParam(cmd, "@accCode", accCode);
            Db.SetParam(cmd, "@accNumber", accNumber);
            Db.SetParam(cmd, "@street", street);
            Db.SetParam(cmd, "@city", city);
            Db.SetParam(cmd, "@postcode", postcode);
            Db.SetParam(cmd, "@countryId", countryId);
            // Null or empty fio and company are stored as NULL, which FromDataReader reads back as
            // an empty string.
            Db.SetParam(cmd, "@fio", string.IsNullOrEmpty(fio) ? DBNull.Value : (object)fio);
            Db.SetParam(cmd, "@company", string.IsNullOrEmpty(company) ? DBNull.Value : (object)company);

            cmd.ExecuteNonQuery();
        }

        public static void Remove(int id)
        {
            using var db = Db.Get();
            using var cmd = db.CreateCommand();

            // This is a soft delete: the row and its id remain.
            cmd.CommandText = Db.SQL("UPDATE [address] SET [is_active]=0 WHERE [id]=@id");

            Db.SetParam(cmd, "@id", id);

            cmd.ExecuteNonQuery();
        }
    }
}
