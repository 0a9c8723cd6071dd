/*
 * Stand-in for SQL Server: a DbProviderFactory whose connections run the project's T-SQL on
 * SQLite (Microsoft.Data.Sqlite). The connection string is SQLite's ("Data Source=<file>") with an
 * optional "Schema=<file.sql>": a database that has no tables yet is made from that T-SQL schema.
 * Only the T-SQL forms that the project's SQL and schema use are rewritten (TOP n, OUTPUT
 * INSERTED.col, identity columns, (MAX) type sizes); parameters of any provider are taken (the
 * SqlParameter objects that Bank adds, too) and matched by name without regard to case; and
 * ExecuteScalar gives the CLR type SQL Server gives: int for COUNT(*) and int columns, long for
 * bigint, byte for tinyint.
 */
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class SqlServerStandInFactory : DbProviderFactory
    {
        public static readonly SqlServerStandInFactory Instance = new();

        public override DbConnection CreateConnection() => new StandInConnection();

        public override DbCommand CreateCommand() => new StandInCommand();

        public override DbParameter CreateParameter() => new SqliteParameter();
    }

    public static class TSql
    {
        /// <summary>Rewrites the T-SQL forms that SQLite does not take.</summary>
        public static string ToSqlite(string sql)
        {
            sql = Regex.Replace(sql, @"\bINT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\(\s*MAX\s*\)", "", RegexOptions.IgnoreCase);

            // Only the first SELECT TOP and the first OUTPUT INSERTED are rewritten, and the LIMIT
            // or RETURNING is put after the whole text, so a second such form in the same text
            // stays T-SQL. For one statement, SELECT TOP 5 [id] FROM [t] ORDER BY [id]; becomes
            // SELECT [id] FROM [t] ORDER BY [id] LIMIT 5.
            string tail = "";
            Match output = Regex.Match(sql, @"\s+OUTPUT\s+INSERTED\.(\[?\w+\]?)", RegexOptions.IgnoreCase);
            if (output.Success)
            {
                sql = sql.Remove(output.Index, output.Length);
                tail += " RETURNING " + output.Groups[1].Value;
            }
            Match top = Regex.Match(sql, @"\bSELECT\s+TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                sql = sql.Remove(top.Index, top.Length).Insert(top.Index, "SELECT ");
                tail += " LIMIT " + top.Groups[1].Value;
            }
            return tail.Length == 0 ? sql : sql.TrimEnd().TrimEnd(';') + tail;
        }
    }

    public sealed class StandInConnection : DbConnection
    {
        readonly SqliteConnection m_Inner = new();
        string m_ConnectionString = "";
        string m_Schema;

        internal SqliteConnection Inner => m_Inner;

        public override string ConnectionString
        {
            get => m_ConnectionString;
            set
            {
                m_ConnectionString = value ?? "";
                var builder = new DbConnectionStringBuilder { ConnectionString = m_ConnectionString };
                m_Schema = builder.TryGetValue("Schema", out object schema) ? (string)schema : null;
                builder.Remove("Schema");
                m_Inner.ConnectionString = builder.ConnectionString;
            }
        }

        public override string Database => m_Inner.Database;
        public override string DataSource => m_Inner.DataSource;
        public override string ServerVersion => m_Inner.ServerVersion;
        public override ConnectionState State => m_Inner.State;

        public override void ChangeDatabase(string databaseName) => m_Inner.ChangeDatabase(databaseName);

        public override void Close() => m_Inner.Close();

        /// <summary>
        /// Unlike SqlConnection, opening can also make the database. The connection string may
        /// carry a Schema key, which the ConnectionString setter takes out before SQLite sees it.
        /// When that key names a file and SQLite holds no table yet, the file is rewritten by
        /// TSql.ToSqlite and run, with WAL journaling switched on first.
        /// </summary>
        public override void Open()
        {
            m_Inner.Open();
            if (m_Schema == null)
                return;

            using var count = m_Inner.CreateCommand();
            count.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table'";
            if ((long)count.ExecuteScalar() > 0)
                return;

            using var create = m_Inner.CreateCommand();
            create.CommandText = "PRAGMA journal_mode=WAL;" + TSql.ToSqlite(File.ReadAllText(m_Schema));
            create.ExecuteNonQuery();
        }

        /// <summary>
        /// The isolation level asked for is ignored here, unlike SqlConnection, which starts the
        /// transaction at that level.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => m_Inner.BeginTransaction();

        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        readonly StandInParameterCollection m_Parameters = new();

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => m_Parameters;

        /// <summary>
        /// Does nothing here, unlike SqlCommand.Cancel, which asks the server to stop the running
        /// command.
        /// </summary>
        public override void Cancel()
        {
        }

        /// <summary>
        /// Does nothing here, unlike SqlCommand.Prepare, which readies the command on the server.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter() => new SqliteParameter();

        /// <summary>
        /// The SQLite command to run: the rewritten text, the transaction, and the value of each
        /// parameter that the text names, whatever its provider type. Names are matched without
        /// regard to case, as SQL Server does.
        /// </summary>
        SqliteCommand Build()
        {
            SqliteCommand cmd = ((StandInConnection)Connection).Inner.CreateCommand();
            cmd.CommandText = TSql.ToSqlite(CommandText);
            cmd.CommandTimeout = CommandTimeout;
            cmd.Transaction = (SqliteTransaction)Transaction;
            // Only the parameters the text names are passed on. A parameter whose Value is null
            // goes to SQLite as NULL, whereas SqlClient refuses it as a parameter that was not
            // supplied.
            foreach (string name in Regex.Matches(cmd.CommandText, @"@\w+").Select(x => x.Value).Distinct())
            {
                DbParameter p = m_Parameters.Cast<DbParameter>().FirstOrDefault(x => string.Equals(x.ParameterName.TrimStart('@'), name[1..], StringComparison.OrdinalIgnoreCase));
                if (p != null)
                    cmd.Parameters.AddWithValue(name, p.Value ?? DBNull.Value);
            }
            return cmd;
        }

        public override int ExecuteNonQuery() => Build().ExecuteNonQuery();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Build().ExecuteReader(behavior);

        public override object ExecuteScalar()
        {
            using SqliteDataReader dr = Build().ExecuteReader();
            if (!dr.Read())
                return null;

            object value = dr.GetValue(0);
            if (value is not long number)
                return value;

            string type = dr.GetDataTypeName(0);
            // An aggregate of one column has no declared type in SQLite: take the column's.
            Match aggregate = Regex.Match(CommandText, @"^\s*SELECT\s+(?:MAX|MIN)\s*\(\s*\[?(\w+)\]?\s*\)\s+FROM\s+\[?(\w+)\]?", RegexOptions.IgnoreCase);
            if (aggregate.Success)
                type = DeclaredType(aggregate.Groups[2].Value, aggregate.Groups[1].Value) ?? type;

            // Every other integer comes back as int, so a smallint column, a bit column or a SUM
            // over bigint gives an int here, where SQL Server gives short, bool or long. Only a
            // statement that starts with SELECT MAX or MIN of one column takes that column's
            // declared type.
            return type.ToUpperInvariant() switch
            {
                "BIGINT" => number,
                "TINYINT" => (object)(byte)number,
                _ => (int)number
            };
        }

        string DeclaredType(string table, string column)
        {
            using SqliteCommand cmd = ((StandInConnection)Connection).Inner.CreateCommand();
            cmd.CommandText = $"SELECT type FROM pragma_table_info(@table) WHERE name = @column COLLATE NOCASE";
            cmd.Transaction = (SqliteTransaction)Transaction;
            cmd.Parameters.AddWithValue("@table", table);
            cmd.Parameters.AddWithValue("@column", column);
            return cmd.ExecuteScalar() as string;
        }
    }

    /// <summary>Takes the parameters of any provider (the SqlParameter objects that the code adds, too).</summary>
    public sealed class StandInParameterCollection : DbParameterCollection
    {
        readonly List<DbParameter> m_Items = new();

        public override int Count => m_Items.Count;
        public override object SyncRoot => m_Items;

        public override int Add(object value)
        {
            m_Items.Add((DbParameter)value);
            return m_Items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
                Add(value);
        }

        public override void Clear() => m_Items.Clear();
        public override bool Contains(object value) => m_Items.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)m_Items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => m_Items.GetEnumerator();
        public override int IndexOf(object value) => m_Items.IndexOf((DbParameter)value);
        public override int IndexOf(string parameterName) => m_Items.FindIndex(x => x.ParameterName == parameterName);
        public override void Insert(int index, object value) => m_Items.Insert(index, (DbParameter)value);
        public override void Remove(object value) => m_Items.Remove((DbParameter)value);
        public override void RemoveAt(int index) => m_Items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => m_Items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => m_Items[index];
        protected override DbParameter GetParameter(string parameterName) => m_Items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => m_Items[index] = value;
        protected override void SetParameter(string parameterName, DbParameter value) => m_Items[IndexOf(parameterName)] = value;
    }
}
