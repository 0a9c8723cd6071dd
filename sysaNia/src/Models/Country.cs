/*
 * Reads countries from the country table. Get returns the one row with the given id, or null where
 * none matches, and GetList yields every row. Each opens its own connection through Db.Get and
 * turns rows into Country objects with FromDataReader, which reads the columns by position in the
 * order of the SELECT lists.
 */
using System.Data;

namespace sysaNia.Models
{
    public class Country
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsEU { get; set; }
        public Guid LangId { get; set; }

        /// <summary>
        /// Any is_eu byte above 0 counts as true. No column is checked for NULL here, unlike in
        /// Currency.
        /// </summary>
        static Country FromDataReader(IDataReader dr) => new Country
        {
            Id = dr.GetInt32(0),
            Name = dr.GetString(1),
            Code = dr.GetString(2),
            IsEU = dr.GetByte(3) > 0,
            LangId = dr.GetGuid(4)
        };

        public static Country Get(int id)
        {
            using IDbConnection db = Db.Get();
            IDbCommand cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL("SELECT [id], [name], [code], [is_eu], [lang_id] FROM [country] WHERE [id]=@id");
            Db.SetParam(cmd, "@id", id);
            using IDataReader dr = cmd.ExecuteReader();
            return dr.Read() ? FromDataReader(dr) : null;
        }

        /// <summary>
        /// This is an iterator, so the connection opens only when enumeration starts, and it stays
        /// open until enumeration ends or the enumerator is disposed.
        /// </summary>
        public static IEnumerable<Country> GetList()
        {
            using IDbConnection db = Db.Get();
            IDbCommand cmd = db.CreateCommand();
            cmd.CommandText = Db.SQL("SELECT [id], [name], [code], [is_eu], [lang_id] FROM [country]");
            using IDataReader dr = cmd.ExecuteReader();
            while (dr.Read())
                yield return FromDataReader(dr);
        }
    }
}
