// Stand-in for SQL Server (not the real product): the T-SQL engine. One SQLite file per database, all
// ATTACHed to one SqliteConnection; requests from every session run one at a time; a session's transaction
// is a savepoint on that connection. T-SQL is parsed with ScriptDom and run by EngineExec/EngineTranslate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>A column of a table, view or result as the translator sees it.</summary>
    sealed class ColDef
    {
        public string Name; public SqlType Type; public bool Nullable = true, Identity, Key;
        public long Seed = 1, Step = 1;
        public string BaseTable, BaseColumn;   // for browse mode
        public string DefaultSql;               // the SQLite DEFAULT expression
    }

    /// <summary>A table, view, temp table or system object.</summary>
    sealed class TableDef
    {
        public string Db, Name, Schema, Sql;   // Sql: how SQLite names it ("schema"."name" or a subquery)
        public bool IsView, IsTemp, IsSystem;
        public List<ColDef> Cols = new List<ColDef>();
        public string PkName;
        public ColDef Col(string n) => Cols.FirstOrDefault(c => string.Equals(c.Name, n, StringComparison.OrdinalIgnoreCase));
    }

    public sealed class Engine
    {
        internal readonly object Sync = new object();
        internal readonly SqliteConnection Conn;
        readonly string dir;
        readonly Dictionary<string, string> dbs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); // name -> declared name
        internal readonly Dictionary<string, TableDef> Cache = new Dictionary<string, TableDef>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, long> IdentityNext = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, object> ParsedCache = new Dictionary<string, object>();
        internal readonly List<TxEntry> TxStack = new List<TxEntry>();
        internal TsqlError PendingError;       // an error raised inside a SQLite callback
        internal Runner Current;               // the request being served (for callbacks)
        long nextSession, nextTx, nextSp;
        internal readonly DateTime Started = DateTime.Now;

        public Engine(string dataDir)
        {
            dir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(dir);
            Conn = new SqliteConnection("Data Source=:memory:");
            Conn.Open();
            // sqlite3_limit cannot raise this above the limit SQLite was built with, so at most
            // 125 databases can be attached. SQL Server allows 32,767 per instance.
            SQLitePCL.raw.sqlite3_limit(Conn.Handle, SQLitePCL.raw.SQLITE_LIMIT_ATTACHED, 125);
            Functions.Register(this);
            foreach (var f in Directory.GetFiles(dir, "*.sqlite").OrderBy(f => f))
                Attach(Path.GetFileNameWithoutExtension(f));
        }

        public Session OpenSession(string database)
        {
            lock (Sync)
            {
                var s = new Session(this, ++nextSession);
                s.SetDatabase(EnsureDb(string.IsNullOrEmpty(database) ? "master" : database));
                return s;
            }
        }

        /// <summary>Runs a script file (batches split on lines that are just GO) in the given database, creating it
        /// if needed. Returns the errors, each as "<file> line N: error <number>: <message>"; an empty list when all went well.</summary>
        public IReadOnlyList<string> LoadScript(string path, string database)
        {
            var errors = new List<string>();
            var session = OpenSession(database);
            try
            {
                var sb = new System.Text.StringBuilder(); int line = 0, start = 1;
                void Flush()
                {
                    var text = sb.ToString(); sb.Clear();
                    if (text.Trim().Length == 0) return;
                    var sink = new ErrorSink();
                    session.ExecuteBatch(text, null, sink);
                    foreach (var e in sink.Errors) errors.Add(Path.GetFileName(path) + " line " + start + ": " + e);
                }
                foreach (var l in File.ReadLines(path))
                {
                    line++;
                    // Only a line holding nothing but GO ends a batch. sqlcmd also accepts GO
                    // followed by a count, but such a line is kept here as T-SQL text.
                    if (l.Trim().Equals("GO", StringComparison.OrdinalIgnoreCase)) { Flush(); start = line + 1; continue; }
                    sb.Append(l).Append('\n');
                }
                Flush();
            }
            finally { session.Close(); }
            return errors;
        }

        sealed class ErrorSink : IResultSink
        {
            public readonly List<string> Errors = new List<string>();
            public void ResultSet(IReadOnlyList<ColumnInfo> columns, IEnumerable<object[]> rows, bool browse) { }
            public void RowsAffected(long count) { }
            public void Error(int number, byte severity, string message) => Errors.Add("error " + number + ": " + message);
            public void Info(string message) { }
            public void ReturnStatus(int status) { }
            public void OutputParam(Param p) { }
        }

        // ---------- databases ----------
        internal static string SchemaOf(string db) => "d_" + db.ToLowerInvariant();
        internal static string Q(string ident) => "\"" + ident.Replace("\"", "\"\"") + "\"";

        internal IEnumerable<string> Databases => dbs.Values.OrderBy(n => n, StringComparer.OrdinalIgnoreCase);
        internal bool DbExists(string name) => dbs.ContainsKey(name);
        internal string DbName(string name) => dbs.TryGetValue(name, out var n) ? n : null;

        void Attach(string name)
        {
            using (var cmd = Conn.CreateCommand())
            {
                cmd.CommandText = "ATTACH DATABASE $f AS " + Q(SchemaOf(name));
                cmd.Parameters.AddWithValue("$f", Path.Combine(dir, name + ".sqlite"));
                cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                cmd.CommandText = "CREATE TABLE IF NOT EXISTS " + Q(SchemaOf(name)) + ".__objects (name TEXT COLLATE NOCASE, type TEXT, definition TEXT, PRIMARY KEY (name, type))";
                cmd.ExecuteNonQuery();
            }
            dbs[name] = name;
        }

        /// <summary>The database's declared name, creating and attaching it when it does not exist yet.</summary>
        internal string EnsureDb(string name)
        {
            if (dbs.TryGetValue(name, out var n)) return n;
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Length > 128)
                throw new TsqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            if (TxStack.Count > 0)
                throw new TsqlError(911, "Database '" + name + "' does not exist (the stand-in cannot create a database inside an open transaction).");
            // Because of this, USE, a login, or a three-part name in CREATE creates a database
            // just by naming it. SQL Server instead refuses USE with error 911 and a login with
            // error 4060.
            Attach(name);
            return name;
        }

        // ---------- catalog ----------
        internal void Invalidate() { Cache.Clear(); ParsedCache.Clear(); }

        internal List<object[]> Query(string sql, params object[] args)
        {
            using (var cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("$" + (i + 1), args[i] ?? DBNull.Value);
                var rows = new List<object[]>();
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); rows.Add(row); }
                return rows;
            }
        }

        internal void Exec(string sql, params object[] args)
        {
            using (var cmd = Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("$" + (i + 1), args[i] ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>A user table in a database (tempName: the SQLite name of a #temp table in schema temp).</summary>
        internal TableDef FindTable(string db, string name, string tempName = null)
        {
            string schema = tempName != null ? "temp" : SchemaOf(db);
            string sqliteName = tempName ?? name;
            string key = schema + "|" + sqliteName;
            if (Cache.TryGetValue(key, out var t)) return t;
            var info = Query("SELECT name, type, \"notnull\", pk, dflt_value FROM pragma_table_info($1, $2) ORDER BY cid", sqliteName, schema);
            // A table whose name begins with two underscores is never found here. SQLite also
            // refuses names that begin with sqlite_. SQL Server accepts both.
            if (info.Count == 0 || sqliteName.StartsWith("__")) return null;
            var real = Query("SELECT name FROM " + Q(schema) + ".sqlite_master WHERE type='table' AND name=$1 COLLATE NOCASE", sqliteName);
            t = new TableDef { Db = tempName != null ? "tempdb" : db, Name = tempName != null ? name : (string)real[0][0], Schema = schema, IsTemp = tempName != null };
            t.Sql = Q(schema) + "." + Q(tempName ?? t.Name);
            foreach (var r in info)
            {
                var type = Types.Parse((string)r[1], out bool ident);
                var c = new ColDef { Name = (string)r[0], Type = type, Nullable = (long)r[2] == 0, Key = (long)r[3] > 0, Identity = ident, BaseTable = t.Name, DefaultSql = r[4] as string };
                c.BaseColumn = c.Name;
                if (ident)
                {
                    var m = System.Text.RegularExpressions.Regex.Match((string)r[1], @"identity\s*\(\s*(-?\d+)\s*,\s*(-?\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (m.Success) { c.Seed = long.Parse(m.Groups[1].Value); c.Step = long.Parse(m.Groups[2].Value); }
                    c.Nullable = false;
                }
                t.Cols.Add(c);
            }
            if (!t.IsTemp)
            {
                var pk = Query("SELECT definition FROM " + Q(schema) + ".__objects WHERE type='K' AND name=$1", t.Name);
                // A primary key declared without a name is called PK_<table> here. SQL Server
                // generates a name that ends in a system-made suffix.
                t.PkName = pk.Count > 0 ? (string)pk[0][0] : "PK_" + t.Name;
            }
            else t.PkName = "PK_" + name;
            Cache[key] = t;
            return t;
        }

        internal string GetObject(string db, string name, string type)
        {
            var r = Query("SELECT definition FROM " + Q(SchemaOf(db)) + ".__objects WHERE name=$1 AND type=$2", name, type);
            return r.Count > 0 ? (string)r[0][0] : null;
        }
        internal void SetObject(string db, string name, string type, string definition)
        {
            Exec("DELETE FROM " + Q(SchemaOf(db)) + ".__objects WHERE name=$1 AND type=$2", name, type);
            if (definition != null) Exec("INSERT INTO " + Q(SchemaOf(db)) + ".__objects (name, type, definition) VALUES ($1,$2,$3)", name, type, definition);
            Invalidate();
        }
        internal List<object[]> Objects(string db, string type) =>
            Query("SELECT name, definition FROM " + Q(SchemaOf(db)) + ".__objects WHERE type=$1 ORDER BY name", type);
        internal List<string> TableNames(string db) =>
            Query("SELECT name FROM " + Q(SchemaOf(db)) + ".sqlite_master WHERE type='table' AND name NOT LIKE '\\_\\_%' ESCAPE '\\' AND name NOT LIKE 'sqlite%' ORDER BY name").Select(r => (string)r[0]).ToList();

        // ---------- transactions: one savepoint per open session transaction ----------
        internal long NewTxId() => ++nextTx;
        internal string NewSavepoint() => "sp" + (++nextSp);

        internal sealed class TxEntry { public string Savepoint; public bool Committed; public int LogStart; }

        /// <summary>Writes made while some session's transaction is open: (transaction of the writer or null, SQL, parameters).
        /// When a transaction rolls back, the writes of other sessions made after it began are replayed.</summary>
        internal readonly List<(TxEntry Owner, List<string> Sql, Dictionary<string, object> Params)> WriteLog = new List<(TxEntry, List<string>, Dictionary<string, object>)>();

        internal void LogWrite(TxEntry owner, List<string> sql, Dictionary<string, object> ps)
        {
            if (TxStack.Count > 0) WriteLog.Add((owner, sql, new Dictionary<string, object>(ps)));
        }

        internal TxEntry TxBegin()
        {
            var t = new TxEntry { Savepoint = NewSavepoint(), LogStart = WriteLog.Count };
            Exec("SAVEPOINT " + t.Savepoint);
            TxStack.Add(t);
            return t;
        }

        internal void TxCommit(TxEntry t)
        {
            t.Committed = true;
            ReleaseCommitted();
        }

        /// <summary>A savepoint can be released only when no other session's savepoint is above it.</summary>
        void ReleaseCommitted()
        {
            while (TxStack.Count > 0 && TxStack[TxStack.Count - 1].Committed)
            {
                var top = TxStack[TxStack.Count - 1];
                TxStack.RemoveAt(TxStack.Count - 1);
                Exec("RELEASE " + top.Savepoint);
            }
            if (TxStack.Count == 0) WriteLog.Clear();
        }

        internal void TxRollback(TxEntry t)
        {
            int i = TxStack.IndexOf(t);
            if (i < 0) return;   // already gone with a rollback below it
            Exec("ROLLBACK TO " + t.Savepoint);
            Exec("RELEASE " + t.Savepoint);
            var lost = new HashSet<TxEntry>(TxStack.Skip(i));   // savepoints above it went with it
            TxStack.RemoveRange(i, TxStack.Count - i);
            // other sessions' writes since it began are not part of it: apply them again
            var replay = WriteLog.Skip(t.LogStart).Where(w => w.Owner == null || !lost.Contains(w.Owner)).ToList();
            WriteLog.RemoveRange(t.LogStart, WriteLog.Count - t.LogStart);
            foreach (var w in replay)
                try
                {
                    foreach (var sql in w.Sql)
                        using (var cmd = Conn.CreateCommand())
                        {
                            cmd.CommandText = sql;
                            foreach (var p in w.Params) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                            cmd.ExecuteNonQuery();
                        }
                    WriteLog.Add(w);
                }
                catch (SqliteException) { }
            ReleaseCommitted();
            Invalidate();
        }

        internal string FilePath(string db) => DbExists(db) ? Path.Combine(dir, DbName(db) + ".sqlite") : null;

        /// <summary>Names of the unique indexes (UNIQUE constraints) of a table.</summary>
        internal List<string> UniqueIndexes(TableDef t) =>
            Query("SELECT name FROM pragma_index_list($1, $2) WHERE \"unique\" = 1 AND origin <> 'pk'", t.Name, t.Schema).Select(r => (string)r[0]).ToList();
    }

    public sealed class Session
    {
        internal readonly Engine E;
        internal readonly long Id;
        public string Database { get; private set; }
        public long TransactionId { get; private set; }

        internal int TranCount;
        internal Engine.TxEntry Tx;            // this session's savepoint while a transaction is open
        internal bool NoCount, FmtOnly, Browse;
        internal string DateFormat = "mdy";
        internal long RowCount; internal int LastError; internal object Identity = DBNull.Value; internal int FetchStatus = -1;
        internal readonly HashSet<string> SavePoints = new HashSet<string>();   // SAVE TRANSACTION names
        internal readonly Dictionary<string, Cursor> Cursors = new Dictionary<string, Cursor>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, string> Temps = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        bool closed;

        internal Session(Engine e, long id) { E = e; Id = id; }
        internal void SetDatabase(string db) => Database = db;

        public void ExecuteBatch(string sql, IReadOnlyList<Param> parameters, IResultSink sink)
        {
            lock (E.Sync) new Runner(this, sink).RunBatch(sql, parameters);
        }

        public void ExecuteProc(string name, IReadOnlyList<Param> parameters, IResultSink sink)
        {
            lock (E.Sync) new Runner(this, sink).RunProcRpc(name, parameters);
        }

        public void Begin() { lock (E.Sync) BeginTran(); }
        public void Commit() { lock (E.Sync) if (TranCount > 0) { TranCount = 1; CommitTran(); } }
        public void Rollback() { lock (E.Sync) if (TranCount > 0) RollbackTran(); }

        internal void BeginTran()
        {
            if (TranCount == 0) { Tx = E.TxBegin(); TransactionId = E.NewTxId(); }
            TranCount++;
        }
        internal void CommitTran()
        {
            if (TranCount == 0) throw new TsqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (--TranCount == 0) { E.TxCommit(Tx); Tx = null; TransactionId = 0; SavePoints.Clear(); }
        }
        internal void RollbackTran()
        {
            if (TranCount == 0) throw new TsqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            TranCount = 0; TransactionId = 0; SavePoints.Clear();
            E.TxRollback(Tx); Tx = null;
            foreach (var k in Temps.Keys.ToList())   // temp tables created in the transaction are gone
                if (E.Query("SELECT 1 FROM temp.sqlite_master WHERE name=$1", Temps[k]).Count == 0) Temps.Remove(k);
        }

        public void ChangeDatabase(string database) { lock (E.Sync) Database = E.EnsureDb(database); }

        public void Close()
        {
            lock (E.Sync)
            {
                if (closed) return;
                closed = true;
                try { if (TranCount > 0) RollbackTran(); } catch (Exception) { }
                foreach (var t in Temps.Values) try { E.Exec("DROP TABLE IF EXISTS temp." + Engine.Q(t)); } catch (Exception) { }
                Temps.Clear(); Cursors.Clear();
                E.Invalidate();
            }
        }
    }
}
