using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;

namespace sysaNia
{
    /// <summary>
    /// Connections to the main database. The connection string comes from the SYSANIA_DB setting;
    /// the connection is made by Provider, SQL Server's factory unless the host sets another.
    /// </summary>
    public static class Db
    {
        public static DbProviderFactory Provider = SqlClientFactory.Instance;

        static string ConnectionString
            => Environment.GetEnvironmentVariable("SYSANIA_DB") ?? "Data Source=localhost;Initial Catalog=sysania;Integrated Security=True;TrustServerCertificate=True";

        public static IDbConnection Get()
        {
            DbConnection conn = Provider.CreateConnection();
            conn.ConnectionString = ConnectionString;
            conn.Open();
            return conn;
        }

        public static string SQL(string sql) => sql;

        public static void SetParam(IDbCommand cmd, string name, object value)
        {
            if (!name.StartsWith("@"))
                name = "@" + name;

            IDbDataParameter p;
            if (cmd.Parameters.Contains(name))
                p = (IDbDataParameter)cmd.Parameters[name];
            else
            {
                p = cmd.CreateParameter();
                p.ParameterName = name;
                cmd.Parameters.Add(p);
            }
            p.Value = value ?? DBNull.Value;
        }
    }
}
