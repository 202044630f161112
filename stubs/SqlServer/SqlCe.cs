// Stands in for SQL Server (the `conex` database): an ADO.NET provider under the SQL Server Compact
// invariant that LINQ to SQL asks for when the Data Source ends in .sdf; it runs LINQ to SQL's
// T-SQL on SQLite (Mono.Data.Sqlite, the .sdf path is the SQLite file), translating what SQLite lacks.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Transactions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Routes LINQ to SQL's ADO.NET calls to SQLite: the factory hands out SqlCeConnection and
    /// SqlCeCommand, and a connection opens the SQLite file with foreign keys on, its static
    /// constructor having registered the nested Funciones types as SQLite functions. Each command
    /// rewrites its text with Traduce and Concatena, converts parameter values with Valor, and
    /// wraps the SQLite reader in SqlCeDataReader, which turns the stored text and integers back
    /// into the columns' declared types. Within one System.Transactions transaction all opens share
    /// a single SQLite connection, kept in a static map until the scope ends: COMMIT runs in the
    /// enlistment's Prepare, and ROLLBACK runs in its Rollback or InDoubt. Constraint failures are
    /// rethrown as SqlException, and SqlCeEngine builds the file from a T-SQL script beforehand.
    /// </summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();
        public override DbConnection CreateConnection() => new SqlCeConnection();
        public override DbCommand CreateCommand() => new SqlCeCommand();
        /// <summary>
        /// Gives a SqliteParameter, where SQL Server Compact's factory gives a SqlCeParameter.
        /// </summary>
        public override DbParameter CreateParameter() => new SqliteParameter();
    }

    /// <summary>
    /// The real SqlCeEngine is an instance class whose CreateDatabase makes an empty database from
    /// its connection string; this static class instead deletes the file and rebuilds it from a
    /// script.
    /// </summary>
    public static class SqlCeEngine
    {
        // Creates the database file afresh from a T-SQL schema script (CREATE TABLE batches split by GO).
        public static void CreaBaseDatos(string sdfPath, string schemaSqlPath)
        {
            sdfPath = SqlCeConnection.Ruta(sdfPath);
            File.Delete(sdfPath);
            using (var c = SqlCeConnection.Abre(sdfPath))
                foreach (var lote in Regex.Split(File.ReadAllText(schemaSqlPath), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    var s = Regex.Replace(lote, @"\bdbo\.", "", RegexOptions.IgnoreCase);
                    s = Regex.Replace(s, @"\bINT\s+IDENTITY\s*(\(\s*1\s*,\s*1\s*\))?\s+NOT NULL\s+PRIMARY KEY", "INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL", RegexOptions.IgnoreCase);
                    s = Regex.Replace(s, @"\b(N?VARCHAR|N?CHAR)(\s*\((\d+|MAX)\))?", m => (m.Groups[3].Value.ToUpper() == "MAX" ? m.Groups[1].Value : m.Value) + " COLLATE NOCASE", RegexOptions.IgnoreCase);
                    s = Regex.Replace(s, @"DEFAULT\s+(\w+\(\))", "DEFAULT ($1)", RegexOptions.IgnoreCase);
                    if (s.Trim().Length > 0) SqlCeConnection.Ejecuta(c, s);
                }
        }
    }

    public class SqlCeConnection : DbConnection
    {
        static readonly Dictionary<Transaction, SqliteConnection> enCurso = new Dictionary<Transaction, SqliteConnection>();
        internal SqliteConnection Sq;
        bool alistada;
        ConnectionState estado;

        static SqlCeConnection() { foreach (var t in typeof(Funciones).GetNestedTypes()) SqliteFunction.RegisterFunction(t); }
        public SqlCeConnection() { }
        public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }
        public override string ConnectionString { get; set; } = "";
        public override string Database => "";
        public override string DataSource => Ruta((string)new DbConnectionStringBuilder { ConnectionString = ConnectionString }["Data Source"]);

        // |DataDirectory| is the AppDomain's "DataDirectory" (else its base directory), as with SqlClient.
        public static string Ruta(string dataSource) => dataSource.StartsWith("|DataDirectory|", StringComparison.OrdinalIgnoreCase)
            ? Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory, dataSource.Substring(15).TrimStart('/', '\\'))
            : dataSource;
        /// <summary>
        /// A fixed string whatever the file, whereas the real SqlCeConnection reports the version
        /// of the engine in use.
        /// </summary>
        public override string ServerVersion => "3.5.8080.0";
        public override ConnectionState State => estado;
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        internal static SqliteConnection Abre(string ruta)
        {
            var c = new SqliteConnection("Data Source=" + ruta + ";Default Timeout=30;Enlist=N");
            c.Open();
            Ejecuta(c, "PRAGMA foreign_keys=ON");
            return c;
        }

        internal static void Ejecuta(SqliteConnection c, string sql)
        {
            using (var k = new SqliteCommand(sql, c)) k.ExecuteNonQuery();
        }

        // Inside a System.Transactions scope every open shares one SQLite connection and transaction,
        // committed or rolled back with the scope (as SQL Server keeps one connection per transaction).
        public override void Open()
        {
            var t = Transaction.Current;
            if (t == null) Sq = Abre(DataSource);
            else lock (enCurso)
                {
                    if (!enCurso.TryGetValue(t, out Sq))
                    {
                        enCurso[t] = Sq = Abre(DataSource);
                        Ejecuta(Sq, "BEGIN");
                        t.EnlistVolatile(new Alistamiento(t, Sq), EnlistmentOptions.None);
                    }
                    alistada = true;
                }
            estado = ConnectionState.Open;
        }

        public override void Close()
        {
            if (Sq != null && !alistada) Sq.Dispose();
            Sq = null;
            alistada = false;
            estado = ConnectionState.Closed;
        }

        /// <summary>
        /// Empty here: a connection joins a transaction only through Transaction.Current in Open,
        /// unlike SqlCeConnection, which enlists in the transaction passed.
        /// </summary>
        public override void EnlistTransaction(Transaction transaction) { }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new SqlCeTransaction(this, isolationLevel);
        protected override DbCommand CreateDbCommand() => new SqlCeCommand { Connection = this };

        sealed class Alistamiento : IEnlistmentNotification
        {
            readonly Transaction t;
            SqliteConnection c;
            public Alistamiento(Transaction t, SqliteConnection c) { this.t = t; this.c = c; }
            public void Prepare(PreparingEnlistment e)
            {
                try { Fin("COMMIT"); e.Prepared(); }
                catch (Exception ex) { e.ForceRollback(ex); }
            }
            public void Commit(Enlistment e) => e.Done();
            public void Rollback(Enlistment e) { Fin("ROLLBACK"); e.Done(); }
            public void InDoubt(Enlistment e) { Fin("ROLLBACK"); e.Done(); }
            void Fin(string sql)
            {
                if (c == null) return;
                lock (enCurso) enCurso.Remove(t);
                try { Ejecuta(c, sql); }
                finally { c.Dispose(); c = null; }
            }
        }
    }

    public class SqlCeTransaction : DbTransaction
    {
        readonly SqlCeConnection con;
        readonly IsolationLevel nivel;
        /// <summary>
        /// The level is only stored and reported back; the same plain BEGIN runs for every level,
        /// whereas SqlCeConnection applies the requested isolation.
        /// </summary>
        public SqlCeTransaction(SqlCeConnection con, IsolationLevel nivel) { this.con = con; this.nivel = nivel; SqlCeConnection.Ejecuta(con.Sq, "BEGIN"); }
        protected override DbConnection DbConnection => con;
        public override IsolationLevel IsolationLevel => nivel;
        public override void Commit() => SqlCeConnection.Ejecuta(con.Sq, "COMMIT");
        public override void Rollback() => SqlCeConnection.Ejecuta(con.Sq, "ROLLBACK");
    }

    public class SqlCeCommand : DbCommand
    {
        readonly SqliteCommand parametros = new SqliteCommand();
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public override bool DesignTimeVisible { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => parametros.Parameters;
        protected override DbTransaction DbTransaction { get; set; }
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new SqliteParameter();

        SqliteCommand Crea()
        {
            var con = (SqlCeConnection)DbConnection;
            var sql = Concatena(Traduce(CommandText), con);
            if (Environment.GetEnvironmentVariable("SQLCE_LOG") != null) Console.Error.WriteLine(sql);
            var k = new SqliteCommand(sql, con.Sq);
            foreach (SqliteParameter p in parametros.Parameters) k.Parameters.Add(new SqliteParameter(p.ParameterName, Valor(p.Value)));
            return k;
        }

        public override int ExecuteNonQuery()
        {
            using (var k = Crea())
                try { return k.ExecuteNonQuery(); }
                catch (SqliteException e) { throw Error(e, k.Connection); }
        }
        public override object ExecuteScalar() { using (var r = ExecuteReader()) return r.Read() ? r.GetValue(0) : null; }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            try { return new SqlCeDataReader(Crea().ExecuteReader(), (behavior & CommandBehavior.CloseConnection) != 0 ? DbConnection : null); }
            catch (SqliteException e) { throw Error(e, ((SqlCeConnection)DbConnection).Sq); }
        }

        // A broken key comes out as SQL Server reports it: SqlException 547 (foreign key), 2627 (primary/unique key)
        // or 2601 (a unique index made with CREATE UNIQUE INDEX).
        static Exception Error(SqliteException e, SqliteConnection c)
        {
            // SQL Server Compact itself raises SqlCeException for these failures; here a
            // SqlException is built through that class's non-public members, so callers see SQL
            // Server's error numbers.
            int n = e.Message.Contains("FOREIGN KEY") ? 547 : e.Message.Contains("UNIQUE") || e.Message.Contains("PRIMARY KEY") ? 2627 : 0;
            var u = Regex.Match(e.Message, @"UNIQUE constraint failed: (\w+)\.(\w+)");
            if (u.Success)
                using (var k = new SqliteCommand("SELECT count(*) FROM pragma_index_list(@t) l JOIN pragma_index_info(l.name) i WHERE l.origin = 'c' AND i.name = @c", c))
                {
                    k.Parameters.AddWithValue("@t", u.Groups[1].Value);
                    k.Parameters.AddWithValue("@c", u.Groups[2].Value);
                    if (Convert.ToInt64(k.ExecuteScalar()) > 0) n = 2601;
                }
            if (n == 0) return e;
            const BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
            var errores = Activator.CreateInstance(typeof(SqlErrorCollection), true);
            typeof(SqlErrorCollection).GetMethod("Add", f).Invoke(errores, new[] { Activator.CreateInstance(typeof(SqlError), f, null,
                new object[] { n, (byte)0, (byte)16, "", e.Message, "", 0, null }, null) });
            return (Exception)typeof(SqlException).GetMethod("CreateException", f, null, new[] { typeof(SqlErrorCollection), typeof(string) }, null)
                .Invoke(null, new[] { errores, "3.5" });
        }

        // Values are stored as SQLite text/integers in forms that sort and compare like SQL Server's.
        static object Valor(object v)
        {
            switch (v)
            {
                case bool b: return b ? 1L : 0L;
                case char ch: return ch.ToString();
                case DateTime d: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case TimeSpan t: return t.ToString(@"hh\:mm\:ss\.fffffff", CultureInfo.InvariantCulture);
                case Guid g: return g.ToString();
                default: return v ?? DBNull.Value;
            }
        }

        static readonly Dictionary<string, HashSet<string>> columnasTexto = new Dictionary<string, HashSet<string>>();

        // '+' next to a text operand (literal, text parameter, text column; on its left, also one closing a parenthesis) is
        // SQL Server's concatenation: SQLite's '||'.
        string Concatena(string sql, SqlCeConnection con)
        {
            if (!sql.Contains("+")) return sql;
            HashSet<string> cols;
            lock (columnasTexto)
                if (!columnasTexto.TryGetValue(con.DataSource, out cols))
                {
                    columnasTexto[con.DataSource] = cols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    using (var k = new SqliteCommand("SELECT p.name FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND p.type LIKE '%CHAR%'", con.Sq))
                    using (var r = k.ExecuteReader())
                        while (r.Read()) cols.Add(r.GetString(0));
                }
            bool EsTexto(Match m)
            {
                var t = m.Groups[1].Value;
                return m.Success && (t[0] == '\'' || (t[0] == '@' ? parametros.Parameters.Contains(t) && (parametros.Parameters[t].Value is string || parametros.Parameters[t].Value is char)
                    : cols.Contains(t.Substring(t.LastIndexOf('[') + 1).TrimEnd(']'))));
            }
            var sb = new Text.StringBuilder();
            bool literal = false;
            for (int i = 0; i < sql.Length; i++)
            {
                if (sql[i] == '\'') literal = !literal;
                if (sql[i] == '+' && !literal && (EsTexto(Regex.Match(sql.Substring(0, i), @"('[^']*'|@\w+|\[\w+\])[\s)]*$"))
                    || EsTexto(Regex.Match(sql.Substring(i + 1), @"^\s*('|@\w+|(\[\w+\]\.)?\[\w+\])")))) sb.Append("||");
                else sb.Append(sql[i]);
            }
            return sb.ToString();
        }

        internal static string Traduce(string sql)
        {
            sql = Regex.Replace(sql, @"\[dbo\]\.|\bdbo\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"CONVERT\s*\(\s*Int\s*,\s*@@IDENTITY\s*\)|SCOPE_IDENTITY\(\)", "last_insert_rowid()", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b(DATEADD|DATEPART|DATEDIFF|CONVERT)\s*\(\s*(\w+(\s*\(\s*\w+\s*\))?)\s*,", "$1('$2',", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(?<![\w'])N'", "'");
            // TOP (n) becomes LIMIT n at the end of the same SELECT (before its closing parenthesis).
            Match m;
            while ((m = Regex.Match(sql, @"\bTOP\s*\(\s*([^)]+?)\s*\)\s*", RegexOptions.IgnoreCase)).Success)
            {
                int i = Cierre(sql, m.Index + m.Length);
                sql = sql.Substring(0, m.Index) + sql.Substring(m.Index + m.Length, i - m.Index - m.Length) + " LIMIT " + m.Groups[1].Value + sql.Substring(i);
            }
            // OUTER APPLY (of one row) becomes a scalar subquery wherever its columns are used: SQLite has no lateral join.
            while ((m = Regex.Match(sql, @"\s*OUTER\s+APPLY\s*\(", RegexOptions.IgnoreCase)).Success)
            {
                int i = Cierre(sql, m.Index + m.Length);
                var cuerpo = sql.Substring(m.Index + m.Length, i - m.Index - m.Length);
                var alias = Regex.Match(sql.Substring(i + 1), @"^\s*AS\s*(\[\w+\])");
                sql = sql.Substring(0, m.Index) + sql.Substring(i + 1 + alias.Length);
                var a = alias.Groups[1].Value;
                sql = Regex.Replace(sql, Regex.Escape(a) + @"\.\[\w+\]", x => "(SELECT " + x.Value + " FROM (" + cuerpo + ") AS " + a + ")");
            }
            return sql;
        }

        // Position of the parenthesis that closes the one open at 'desde' (or the end of the text).
        static int Cierre(string sql, int desde)
        {
            for (int nivel = 0; desde < sql.Length; desde++)
                if (sql[desde] == '(') nivel++;
                else if (sql[desde] == ')' && nivel-- == 0) break;
            return desde;
        }
    }

    // Its name and module are what LINQ to SQL looks for; values come back as the column's declared type.
    public class SqlCeDataReader : DbDataReader
    {
        readonly SqliteDataReader r;
        readonly DbConnection cerrar;
        internal SqlCeDataReader(SqliteDataReader r, DbConnection cerrar) { this.r = r; this.cerrar = cerrar; }

        static readonly CultureInfo ci = CultureInfo.InvariantCulture;
        public override object GetValue(int i)
        {
            var v = r.GetValue(i);
            var t = (r.GetDataTypeName(i) ?? "").ToUpperInvariant();
            if (v == null || v is DBNull) return DBNull.Value;
            if (t.StartsWith("INT")) return Convert.ToInt32(v, ci);
            if (t == "BIT") return Convert.ToBoolean(v, ci);
            if (t == "TIME") return v is DateTime d ? d.TimeOfDay : TimeSpan.Parse(v.ToString(), ci);
            if (t.StartsWith("DATE")) return Convert.ToDateTime(v, ci);
            // A one-character NCHAR column comes back as a char here, where SqlCeDataReader gives
            // a string.
            if (t == "NCHAR(1)") return v.ToString()[0];
            if (t == "UNIQUEIDENTIFIER") return v is Guid ? v : new Guid(v.ToString());
            return v;
        }
        public override Type GetFieldType(int i)
        {
            var t = (r.GetDataTypeName(i) ?? "").ToUpperInvariant();
            return t.StartsWith("INT") ? typeof(int) : t == "TIME" ? typeof(TimeSpan) : t == "NCHAR(1)" ? typeof(char) : r.GetFieldType(i);
        }
        public override bool GetBoolean(int i) => Convert.ToBoolean(GetValue(i), ci);
        public override byte GetByte(int i) => Convert.ToByte(GetValue(i), ci);
        public override char GetChar(int i) => GetValue(i) is char c ? c : GetString(i)[0];
        public override DateTime GetDateTime(int i) => Convert.ToDateTime(GetValue(i), ci);
        public override decimal GetDecimal(int i) => Convert.ToDecimal(GetValue(i), ci);
        public override double GetDouble(int i) => Convert.ToDouble(GetValue(i), ci);
        public override float GetFloat(int i) => Convert.ToSingle(GetValue(i), ci);
        public override Guid GetGuid(int i) => GetValue(i) is Guid g ? g : new Guid(GetString(i));
        public override short GetInt16(int i) => Convert.ToInt16(GetValue(i), ci);
        public override int GetInt32(int i) => Convert.ToInt32(GetValue(i), ci);
        public override long GetInt64(int i) => Convert.ToInt64(GetValue(i), ci);
        public override string GetString(int i) => Convert.ToString(GetValue(i), ci);
        public override long GetBytes(int i, long o, byte[] b, int bo, int n) => r.GetBytes(i, o, b, bo, n);
        public override long GetChars(int i, long o, char[] b, int bo, int n) => r.GetChars(i, o, b, bo, n);
        public override string GetDataTypeName(int i) => r.GetDataTypeName(i);
        public override string GetName(int i) => r.GetName(i);
        public override int GetOrdinal(string name) => r.GetOrdinal(name);
        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }
        public override bool IsDBNull(int i) => r.IsDBNull(i);
        public override int FieldCount => r.FieldCount;
        public override object this[int i] => GetValue(i);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int Depth => 0;
        public override bool HasRows => r.HasRows;
        public override bool IsClosed => r.IsClosed;
        public override int RecordsAffected => r.RecordsAffected;
        public override bool NextResult() => r.NextResult();
        public override bool Read() => r.Read();
        // LINQ to SQL buffers a reader into a DataTable when another query runs while it is read: the column types
        // follow GetFieldType, char as string (LINQ to SQL reads a char column with GetString).
        public override DataTable GetSchemaTable()
        {
            var s = r.GetSchemaTable();
            s.Columns["DataType"].ReadOnly = false;
            foreach (DataRow f in s.Rows) { var t = GetFieldType(Convert.ToInt32(f["ColumnOrdinal"])); f["DataType"] = t == typeof(char) ? typeof(string) : t; }
            return s;
        }
        public override Collections.IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override void Close()
        {
            r.Close();
            cerrar?.Close();
        }
    }

    // T-SQL functions that SQLite lacks; the date part / type name comes quoted (see Traduce).
    static class Funciones
    {
        static readonly CultureInfo ci = CultureInfo.InvariantCulture;
        static DateTime Fecha(object v) => v is DateTime d ? d : DateTime.Parse(v.ToString(), ci);
        static string Texto(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", ci);
        static string Parte(object p)
        {
            var s = p.ToString().ToLowerInvariant();
            return s == "dd" || s == "d" ? "day" : s == "dy" || s == "y" ? "dayofyear" : s == "mm" || s == "m" ? "month" : s == "yy" || s == "yyyy" ? "year" : s == "hh" ? "hour" : s == "mi" || s == "n" ? "minute" : s == "ss" || s == "s" ? "second" : s == "ms" ? "millisecond" : s == "dw" ? "weekday" : s;
        }

        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (a[1] is DBNull || a[2] is DBNull) return DBNull.Value;
                double n = Convert.ToDouble(a[1], ci);
                var d = Fecha(a[2]);
                switch (Parte(a[0]))
                {
                    case "year": d = d.AddYears((int)n); break;
                    case "month": d = d.AddMonths((int)n); break;
                    case "day": case "dayofyear": d = d.AddDays(n); break;
                    case "hour": d = d.AddHours(n); break;
                    case "minute": d = d.AddMinutes(n); break;
                    case "second": d = d.AddSeconds(n); break;
                    case "millisecond": d = d.AddMilliseconds(n); break;
                    default: throw new NotSupportedException("DATEADD " + a[0]);
                }
                return Texto(d);
            }
        }

        [SqliteFunction(Name = "DATEPART", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class DatePart : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                if (a[1] is DBNull) return DBNull.Value;
                var d = Fecha(a[1]);
                switch (Parte(a[0]))
                {
                    case "year": return d.Year;
                    case "month": return d.Month;
                    case "day": return d.Day;
                    case "dayofyear": return d.DayOfYear;
                    case "hour": return d.Hour;
                    case "minute": return d.Minute;
                    case "second": return d.Second;
                    case "millisecond": return d.Millisecond;
                    case "weekday": return (int)d.DayOfWeek + 1;
                    default: throw new NotSupportedException("DATEPART " + a[0]);
                }
            }
        }

        [SqliteFunction(Name = "CONVERT", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Convierte : SqliteFunction
        {
            public override object Invoke(object[] a)
            {
                var t = a[0].ToString().ToLowerInvariant();
                var v = a[1];
                if (v is DBNull) return v;
                if (t.EndsWith("int")) return Convert.ToInt64(Math.Truncate(Convert.ToDouble(v, ci)));
                if (t == "bit") return Convert.ToDouble(v, ci) != 0 ? 1L : 0L;
                if (t.StartsWith("date")) return Texto(Fecha(v));
                if (t == "time") return (v is DateTime d ? d.TimeOfDay : TimeSpan.Parse(v.ToString(), ci)).ToString(@"hh\:mm\:ss\.fffffff", ci);
                if (t.Contains("char")) return Convert.ToString(v, ci);
                if (t == "float" || t == "real" || t.StartsWith("decimal")) return Convert.ToDouble(v, ci);
                throw new NotSupportedException("CONVERT " + t);
            }
        }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class GetDate : SqliteFunction { public override object Invoke(object[] a) => Texto(DateTime.Now); }

        [SqliteFunction(Name = "NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class NewId : SqliteFunction { public override object Invoke(object[] a) => Guid.NewGuid().ToString(); }
    }
}
