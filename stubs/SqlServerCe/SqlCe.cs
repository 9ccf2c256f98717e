// Stand-in for Microsoft SQL Server Compact 4.0's ADO.NET provider (System.Data.SqlServerCe), the
// one LINQ to SQL asks DbProviderFactories for under "System.Data.SqlServerCe.3.5". It hands the
// storage to SQLite through Mono.Data.Sqlite and rewrites only the SQL CE syntax SQLite refuses.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Only connections, commands and parameters are created, so CreateCommandBuilder,
    /// CreateDataAdapter and CreateConnectionStringBuilder return the base class's null, unlike SQL
    /// CE's factory, which returns its own types.
    /// </summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();
        public override DbConnection CreateConnection() => new SqlCeConnection();
        public override DbCommand CreateCommand() => new SqlCeCommand();
        /// <summary>
        /// Gives a SqliteParameter, whereas SQL CE's factory gives a SqlCeParameter.
        /// </summary>
        public override DbParameter CreateParameter() => new SqliteParameter();
    }

    public sealed class SqlCeConnection : DbConnection
    {
        private string connectionString;

        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }

        internal SqliteConnection Inner { get; private set; }

        /// <summary>The database file named by "Data Source".</summary>
        internal static string FileOf(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            return (string)builder["Data Source"];
        }

        public override string ConnectionString
        {
            get => connectionString;
            set
            {
                connectionString = value;
                // Only Data Source is read, so keywords such as Password or Max Database Size are
                // dropped, while SQL CE applies them to the file it opens.
                Inner = new SqliteConnection("Data Source=" + FileOf(value) + ";Version=3");
            }
        }

        public override string Database => string.Empty;
        public override string DataSource => FileOf(connectionString);
        /// <summary>
        /// A fixed string, whereas SQL CE reports the version of the engine it has loaded.
        /// </summary>
        public override string ServerVersion => "4.0.8876.1";
        public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();
        public override void Open() => Inner.Open();
        public override void Close() => Inner.Close();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            new SqlCeTransaction(this, Inner.BeginTransaction());

        protected override DbCommand CreateDbCommand() => new SqlCeCommand { Connection = this };
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection connection;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        internal SqliteTransaction Inner { get; }
        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();
    }

    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }
        public override CommandType CommandType { get => inner.CommandType; set => inner.CommandType = value; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => inner.UpdatedRowSource; set => inner.UpdatedRowSource = value; }

        protected override DbConnection DbConnection
        {
            get => connection;
            set
            {
                connection = (SqlCeConnection)value;
                inner.Connection = connection?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => inner.Parameters;

        protected override DbTransaction DbTransaction
        {
            get => transaction;
            set
            {
                transaction = (SqlCeTransaction)value;
                inner.Transaction = transaction?.Inner;
            }
        }

        public override void Cancel() => inner.Cancel();
        /// <summary>
        /// Does nothing, whereas SQL CE's Prepare compiles the command on the open connection.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new SqliteParameter();

        /// <summary>SQL CE's dialect, as LINQ to SQL writes it, in SQLite's; null for a statement SQLite has no use for.</summary>
        private string Sqlite()
        {
            var sql = CommandText;
            if (Regex.IsMatch(sql, @"^\s*ALTER TABLE .* ADD CONSTRAINT .* FOREIGN KEY", RegexOptions.Singleline))
            {
                return null;
            }
            // INTEGER with the table's PRIMARY KEY makes the column SQLite's own row id, numbered on insert.
            sql = Regex.Replace(sql, @"\bInt NOT NULL IDENTITY\b", "INTEGER NOT NULL", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"SELECT CONVERT\(Int,\s*@@IDENTITY\)", "SELECT last_insert_rowid()", RegexOptions.IgnoreCase);
            var top = Regex.Match(sql, @"^\s*SELECT TOP \((\d+)\)");
            if (top.Success)
            {
                sql = "SELECT" + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value;
            }
            return sql;
        }

        private SqliteCommand Prepared()
        {
            inner.CommandText = Sqlite();
            return inner;
        }

        /// <summary>
        /// A foreign-key ALTER TABLE reports 0 rows and is never run, so the file has no such
        /// constraint, unlike SQL CE, which adds it.
        /// </summary>
        public override int ExecuteNonQuery() => Sqlite() == null ? 0 : Prepared().ExecuteNonQuery();
        public override object ExecuteScalar() => Prepared().ExecuteScalar();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new SqlCeDataReader(Prepared().ExecuteReader(behavior));
    }

    /// <summary>Reads SQLite's stored values back as the types SQL CE would give.</summary>
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader inner;

        internal SqlCeDataReader(SqliteDataReader inner) { this.inner = inner; }

        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override bool Read() => inner.Read();
        public override bool NextResult() => inner.NextResult();
        public override void Close() => inner.Close();
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override Type GetFieldType(int ordinal) => inner.GetFieldType(ordinal);
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override object GetValue(int ordinal) => inner.GetValue(ordinal);
        public override int GetValues(object[] values) => inner.GetValues(values);
        public override Collections.IEnumerator GetEnumerator() => ((Collections.IEnumerable)inner).GetEnumerator();

        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal), Globalization.CultureInfo.InvariantCulture);
        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal), Globalization.CultureInfo.InvariantCulture);
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal), Globalization.CultureInfo.InvariantCulture);

        public override Guid GetGuid(int ordinal)
        {
            var value = GetValue(ordinal);
            return value is byte[] bytes ? new Guid(bytes) : value is Guid guid ? guid : Guid.Parse((string)value);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) =>
            inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) =>
            inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
    }

    /// <summary>Creates the database file LINQ to SQL then fills with its tables.</summary>
    public sealed class SqlCeEngine
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString) { this.connectionString = connectionString; }

        public void CreateDatabase()
        {
            var file = SqlCeConnection.FileOf(connectionString);
            if (File.Exists(file))
            {
                // Throws an IOException, whereas SQL CE's engine throws a SqlCeException when the
                // file already exists.
                throw new IOException("The database file already exists: " + file);
            }
            SqliteConnection.CreateFile(file);
        }
    }
}
