// Stand-in for SQL Server (not the real product): the system objects, properties, procedures and DBCC
// commands the DAL uses, answered from the engine's own state (its databases, tables, keys and routines).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    static class SystemObjects
    {
        public const string Version = "Microsoft SQL Server 2019 (RTM) - 15.0.2000.5 (X64) — stand-in for SQL Server over SQLite";
        public static string ServerName => Environment.MachineName;
        static readonly string[] SystemDbs = { "master", "tempdb", "model", "msdb" };

        static SqlType Name => Types.NVarChar(128);
        static SqlType SmallInt => Types.T(SqlDbType.SmallInt, 2);
        static SqlType TinyInt => Types.T(SqlDbType.TinyInt, 1);

        /// <summary>All databases with their ids: the four system ones first, then the engine's others by name.</summary>
        static List<(string Name, int Id)> Dbs(Engine e)
        {
            // Database ids follow each database's position in the engine's list, so an id can
            // shift when another database is added or dropped. In SQL Server a database keeps its
            // id for as long as it exists.
            var list = SystemDbs.Select((n, i) => (e.DbName(n) ?? n, i + 1)).ToList();
            int id = 5;
            foreach (var d in e.Databases.Where(d => !SystemDbs.Contains(d, StringComparer.OrdinalIgnoreCase))) list.Add((d, id++));
            return list;
        }
        public static string DbNameOf(Engine e, long id) => Dbs(e).Where(d => d.Id == id).Select(d => d.Name).FirstOrDefault();
        public static object DbIdOf(Engine e, string name) => Dbs(e).Where(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)).Select(d => (object)(long)d.Id).FirstOrDefault();

        /// <summary>A stable object id from the database and object name.</summary>
        public static long Id(string db, string name)
        {
            // Ids come from a hash of the database and object name, so two different names can get
            // the same id. SQL Server's object_id is unique within a database.
            uint h = 2166136261;
            foreach (char c in (db + "|" + name).ToLowerInvariant()) { h ^= c; h *= 16777619; }
            return 1000 + h % 2000000000;
        }

        public static object ServerProperty(Engine e, string p)
        {
            switch (p.ToLowerInvariant())
            {
                case "productversion": return "15.0.2000.5";
                case "productlevel": return "RTM";
                case "productmajorversion": return "15";
                case "edition": return "Developer Edition (64-bit)";
                case "engineedition": return 3L;
                case "servername": case "machinename": return ServerName;
                case "instancename": return DBNull.Value;
                case "collation": return "SQL_Latin1_General_CP1_CI_AS";
                case "isintegratedsecurityonly": case "isclustered": case "issingleuser": case "isfulltextinstalled": return 0L;
                default: return DBNull.Value;
            }
        }

        public static object DatabaseProperty(Engine e, string db, string p)
        {
            if (!e.DbExists(db) && !SystemDbs.Contains(db, StringComparer.OrdinalIgnoreCase)) return DBNull.Value;
            // Every existing database reports ONLINE, SIMPLE recovery and read-write, whatever its
            // actual settings. SQL Server returns each database's own values.
            switch (p.ToLowerInvariant())
            {
                case "status": return "ONLINE";
                case "collation": return "SQL_Latin1_General_CP1_CI_AS";
                case "recovery": return "SIMPLE";
                case "updateability": return "READ_WRITE";
                case "useraccess": return "MULTI_USER";
                case "version": return 904L;
                case "isautoclose": case "isautoshrink": case "isreadonly": case "isinstandby": return 0L;
                default: return DBNull.Value;
            }
        }

        static string Literal(object v)
        {
            switch (v)
            {
                case null: return "NULL";
                case DBNull _: return "NULL";
                case string s: return Translator.Lit(s);
                case DateTime d: return Translator.Lit(Types.FormatDate(d));
                case bool b: return b ? "1" : "0";
                case double x: return x.ToString("R", CultureInfo.InvariantCulture);
                default: return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        static TableDef Virtual(string name, (string Name, SqlType Type)[] cols, List<object[]> rows)
        {
            var t = new TableDef { Name = name, IsSystem = true };
            foreach (var c in cols) t.Cols.Add(new ColDef { Name = c.Name, Type = c.Type });
            t.Sql = rows.Count == 0
                ? "(SELECT " + string.Join(", ", cols.Select(c => "NULL AS " + Engine.Q(c.Name))) + " WHERE 0)"
                : "(SELECT " + string.Join(", ", cols.Select((c, i) => "column" + (i + 1) + " AS " + Engine.Q(c.Name))) + " FROM (VALUES "
                    + string.Join(", ", rows.Select(r => "(" + string.Join(", ", r.Select(Literal)) + ")")) + "))";
            return t;
        }

        static int TypeId(SqlType t)
        {
            switch (t.DbType)
            {
                case SqlDbType.BigInt: return 127; case SqlDbType.Int: return 56; case SqlDbType.SmallInt: return 52; case SqlDbType.TinyInt: return 48;
                case SqlDbType.Bit: return 104; case SqlDbType.Decimal: return 106; case SqlDbType.Money: return 60; case SqlDbType.SmallMoney: return 122;
                case SqlDbType.Float: return 62; case SqlDbType.Real: return 59; case SqlDbType.DateTime: return 61; case SqlDbType.SmallDateTime: return 58;
                case SqlDbType.Date: return 40; case SqlDbType.Time: return 41; case SqlDbType.DateTime2: return 42; case SqlDbType.DateTimeOffset: return 43;
                case SqlDbType.Char: return 175; case SqlDbType.VarChar: return 167; case SqlDbType.NChar: return 239; case SqlDbType.NVarChar: return 231;
                case SqlDbType.Text: return 35; case SqlDbType.NText: return 99; case SqlDbType.Binary: return 173; case SqlDbType.VarBinary: return 165;
                case SqlDbType.Image: return 34; case SqlDbType.UniqueIdentifier: return 36; case SqlDbType.Xml: return 241; case SqlDbType.Timestamp: return 189;
                default: return 231;
            }
        }

        static int ByteLength(SqlType t)
        {
            if (t.Size == -1) return -1;
            if (t.DbType == SqlDbType.NVarChar || t.DbType == SqlDbType.NChar) return t.Size * 2;
            if (t.DbType == SqlDbType.Decimal) return t.Precision <= 9 ? 5 : t.Precision <= 19 ? 9 : t.Precision <= 28 ? 13 : 17;
            return t.Size;
        }

        static string TypeName(SqlType t) => t.DbType == SqlDbType.Decimal ? "decimal" : t.DbType.ToString().ToLowerInvariant();

        static object CharLen(SqlType t) => Types.IsString(t) || Types.IsBinary(t) ? (object)(long)t.Size : DBNull.Value;

        static readonly HashSet<string> resolving = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Tables (U) and views (V) of a database with their columns.</summary>
        static IEnumerable<(TableDef Table, string Kind)> Objects(Translator translator, Engine e, string db)
        {
            if (!e.DbExists(db)) yield break;
            foreach (var n in e.TableNames(db)) { var t = e.FindTable(db, n); if (t != null) yield return (t, "U"); }
            foreach (var v in e.Objects(db, "V"))
            {
                string key = db + "|" + (string)v[0];
                if (!resolving.Add(key)) continue;   // a view over the catalog does not list itself while it is being read
                TableDef t = null;
                try { t = translator.ResolveTable(new SchemaObjectName { Identifiers = { new Identifier { Value = db }, new Identifier { Value = "dbo" }, new Identifier { Value = (string)v[0] } } }); }
                catch (TsqlError) { }
                finally { resolving.Remove(key); }
                if (t != null) yield return (t, "V");
            }
        }

        /// <summary>A system table or view, or null when the name is not one.</summary>
        public static TableDef Find(Translator translator, string db, string schema, string name)
        {
            var e = translator.R_Engine;
            string s = schema?.ToLowerInvariant(), n = name.ToLowerInvariant();
            if (db.Equals("msdb", StringComparison.OrdinalIgnoreCase) && (s == null || s == "dbo"))
            {
                // This history is always empty, unlike SQL Server, which adds a row here for each
                // backup taken.
                if (n == "backupset")
                    return Virtual(name, new[] { ("backup_set_id", Types.Int), ("database_name", Name), ("type", Types.T(SqlDbType.Char, 1)), ("backup_start_date", Types.DateTime),
                        ("backup_finish_date", Types.DateTime), ("backup_size", Types.Dec(20, 0)), ("name", Name) }, new List<object[]>());
                if (n == "restorehistory")
                    return Virtual(name, new[] { ("restore_history_id", Types.Int), ("restore_date", Types.DateTime), ("destination_database_name", Name),
                        ("user_name", Name), ("backup_set_id", Types.Int), ("restore_type", Types.T(SqlDbType.Char, 1)), ("replace", Types.Bit), ("recovery", Types.Bit) }, new List<object[]>());
            }
            if (s == "sys" && n == "databases" || (s == null || s == "dbo") && n == "sysdatabases")
            {
                // Every database, system ones included, shows compatibility level 150, state
                // ONLINE and SIMPLE recovery.
                var rows = Dbs(e).Select(d => new object[] { d.Name, (long)d.Id, Created(e, d.Name), 150L, "SQL_Latin1_General_CP1_CI_AS", 0L, "ONLINE", "SIMPLE", 0L }).ToList();
                return Virtual(name, new[] { ("name", Name), ("database_id", Types.Int), ("create_date", Types.DateTime), ("compatibility_level", TinyInt), ("collation_name", Name),
                    ("state", TinyInt), ("state_desc", Types.NVarChar(60)), ("recovery_model_desc", Types.NVarChar(60)), ("is_read_only", Types.Bit) }, rows);
            }
            if (s == "sys" && n == "extended_properties")   // descriptions are not kept (sp_addextendedproperty does nothing)
                return Virtual(name, new[] { ("class", TinyInt), ("class_desc", Types.NVarChar(60)), ("major_id", Types.Int), ("minor_id", Types.Int),
                    ("name", Name), ("value", Types.NVarChar(4000)) }, new List<object[]>());
            if (s == "sys" && n == "master_files")
            {
                var rows = new List<object[]>();
                foreach (var d in Dbs(e))
                {
                    string file = e.FilePath(d.Name);
                    long data = file != null && File.Exists(file) ? new FileInfo(file).Length : 0, log = file != null && File.Exists(file + "-journal") ? new FileInfo(file + "-journal").Length : 0;
                    // The size is the file length in 8 KB pages, rounded up: 8193 bytes gives 2
                    // pages. max_size is always -1.
                    rows.Add(new object[] { (long)d.Id, 1L, 0L, "ROWS", d.Name, file ?? "", (data + 8191) / 8192, -1L, "ONLINE" });
                    rows.Add(new object[] { (long)d.Id, 2L, 1L, "LOG", d.Name + "_log", file == null ? "" : file + "-journal", (log + 8191) / 8192, -1L, "ONLINE" });
                }
                return Virtual(name, new[] { ("database_id", Types.Int), ("file_id", Types.Int), ("type", TinyInt), ("type_desc", Types.NVarChar(60)), ("name", Name),
                    ("physical_name", Types.NVarChar(260)), ("size", Types.Int), ("max_size", Types.Int), ("state_desc", Types.NVarChar(60)) }, rows);
            }
            bool sysobj = (s == null || s == "dbo" || s == "sys") && n == "sysobjects" || s == "sys" && (n == "objects" || n == "tables" || n == "views" || n == "procedures");
            if (sysobj)
            {
                var rows = new List<object[]>();
                string[] kinds = n == "tables" ? new[] { "U" } : n == "views" ? new[] { "V" } : n == "procedures" ? new[] { "P" } : new[] { "U", "V", "P", "FN", "PK" };
                if (e.DbExists(db))
                {
                    db = e.DbName(db);
                    foreach (var (t, k) in Objects(translator, e, db))
                    {
                        if (!kinds.Contains(k)) continue;
                        rows.Add(new object[] { t.Name, Id(db, t.Name), k.PadRight(2), 0L, k.PadRight(2), k == "U" ? "USER_TABLE" : "VIEW" });
                        if (k == "U" && t.Cols.Any(c => c.Key) && kinds.Contains("PK"))
                            rows.Add(new object[] { t.PkName, Id(db, t.PkName), "PK", Id(db, t.Name), "PK", "PRIMARY_KEY_CONSTRAINT" });
                    }
                    foreach (var k in new[] { "P", "FN" })
                        if (kinds.Contains(k))
                            foreach (var r in e.Objects(db, k)) rows.Add(new object[] { (string)r[0], Id(db, (string)r[0]), k.PadRight(2), 0L, k.PadRight(2), k == "P" ? "SQL_STORED_PROCEDURE" : "SQL_SCALAR_FUNCTION" });
                }
                var view = Virtual(name, new[] { ("name", Name), ("id", Types.Int), ("xtype", Types.T(SqlDbType.Char, 2)), ("parent_obj", Types.Int), ("type", Types.T(SqlDbType.Char, 2)), ("type_desc", Types.NVarChar(60)) },
                    rows.Select(r => new object[] { r[0], r[1], r[2], r[3], r[4], r[5] }).ToList());
                if (s == "sys")
                {   // sys.objects names its columns object_id / parent_object_id
                    view.Cols[1].Name = "object_id"; view.Cols[3].Name = "parent_object_id";
                    view.Sql = "(SELECT name, id AS object_id, xtype, parent_obj AS parent_object_id, type, type_desc, 1 AS schema_id FROM " + view.Sql + ")";
                    view.Cols.Add(new ColDef { Name = "schema_id", Type = Types.Int });
                }
                return view;
            }
            if ((s == null || s == "dbo" || s == "sys") && n == "syscolumns" || s == "sys" && n == "columns")
            {
                var rows = new List<object[]>();
                if (e.DbExists(db))
                {
                    db = e.DbName(db);
                    foreach (var (t, k) in Objects(translator, e, db))
                        for (int i = 0; i < t.Cols.Count; i++)
                        {
                            var c = t.Cols[i];
                            rows.Add(new object[] { Id(db, t.Name), c.Name, (long)TypeId(c.Type), (long)ByteLength(c.Type), (long)(i + 1), c.Nullable ? 1L : 0L, (long)Types.PrecOf(c.Type), (long)Types.ScaleOf(c.Type), c.Identity ? 1L : 0L });
                        }
                }
                var view = Virtual(name, new[] { ("id", Types.Int), ("name", Name), ("xtype", TinyInt), ("length", SmallInt), ("colid", SmallInt), ("isnullable", Types.Int), ("prec", SmallInt), ("scale", Types.Int), ("is_identity", Types.Bit) }, rows);
                if (s == "sys")
                {
                    view.Sql = "(SELECT id AS object_id, name, colid AS column_id, xtype AS system_type_id, length AS max_length, prec AS precision, scale, isnullable AS is_nullable, is_identity FROM " + view.Sql + ")";
                    view.Cols = new List<ColDef> { new ColDef { Name = "object_id", Type = Types.Int }, new ColDef { Name = "name", Type = Name }, new ColDef { Name = "column_id", Type = Types.Int },
                        new ColDef { Name = "system_type_id", Type = TinyInt }, new ColDef { Name = "max_length", Type = SmallInt }, new ColDef { Name = "precision", Type = TinyInt },
                        new ColDef { Name = "scale", Type = TinyInt }, new ColDef { Name = "is_nullable", Type = Types.Bit }, new ColDef { Name = "is_identity", Type = Types.Bit } };
                }
                return view;
            }
            if (s == "information_schema")
            {
                string dbn = e.DbName(db) ?? db;
                var objs = Objects(translator, e, db).ToList();
                switch (n)
                {
                    case "tables":
                        return Virtual(name, new[] { ("TABLE_CATALOG", Name), ("TABLE_SCHEMA", Name), ("TABLE_NAME", Name), ("TABLE_TYPE", Types.VarChar(10)) },
                            objs.Select(o => new object[] { dbn, "dbo", o.Table.Name, o.Kind == "U" ? "BASE TABLE" : "VIEW" }).ToList());
                    case "columns":
                        return Virtual(name, new[] { ("TABLE_CATALOG", Name), ("TABLE_SCHEMA", Name), ("TABLE_NAME", Name), ("COLUMN_NAME", Name), ("ORDINAL_POSITION", Types.Int),
                            ("COLUMN_DEFAULT", Types.NVarChar(4000)), ("IS_NULLABLE", Types.VarChar(3)), ("DATA_TYPE", Name), ("CHARACTER_MAXIMUM_LENGTH", Types.Int),
                            ("NUMERIC_PRECISION", TinyInt), ("NUMERIC_SCALE", Types.Int) },
                            objs.SelectMany(o => o.Table.Cols.Select((c, i) => new object[] { dbn, "dbo", o.Table.Name, c.Name, (long)(i + 1), c.DefaultSql == null ? null : "(" + c.DefaultSql + ")",
                                c.Nullable ? "YES" : "NO", TypeName(c.Type), CharLen(c.Type), Types.IsNumeric(c.Type) ? (object)(long)Types.PrecOf(c.Type) : null,
                                Types.IsNumeric(c.Type) ? (object)(long)Types.ScaleOf(c.Type) : null })).ToList());
                    case "table_constraints":
                        {
                            var rows = new List<object[]>();
                            foreach (var o in objs.Where(o => o.Kind == "U"))
                            {
                                if (o.Table.Cols.Any(c => c.Key)) rows.Add(new object[] { dbn, "dbo", o.Table.PkName, dbn, "dbo", o.Table.Name, "PRIMARY KEY", "NO", "NO" });
                                foreach (var u in e.UniqueIndexes(o.Table)) rows.Add(new object[] { dbn, "dbo", u, dbn, "dbo", o.Table.Name, "UNIQUE", "NO", "NO" });
                            }
                            return Virtual(name, new[] { ("CONSTRAINT_CATALOG", Name), ("CONSTRAINT_SCHEMA", Name), ("CONSTRAINT_NAME", Name), ("TABLE_CATALOG", Name), ("TABLE_SCHEMA", Name),
                                ("TABLE_NAME", Name), ("CONSTRAINT_TYPE", Types.VarChar(11)), ("IS_DEFERRABLE", Types.VarChar(2)), ("INITIALLY_DEFERRED", Types.VarChar(2)) }, rows);
                        }
                    case "routines":
                        {
                            var rows = new List<object[]>();
                            if (e.DbExists(db))
                                foreach (var k in new[] { "P", "FN" })
                                    foreach (var r in e.Objects(e.DbName(db), k)) rows.Add(new object[] { dbn, "dbo", (string)r[0], dbn, "dbo", (string)r[0], k == "P" ? "PROCEDURE" : "FUNCTION", (string)r[1] });
                            return Virtual(name, new[] { ("SPECIFIC_CATALOG", Name), ("SPECIFIC_SCHEMA", Name), ("SPECIFIC_NAME", Name), ("ROUTINE_CATALOG", Name), ("ROUTINE_SCHEMA", Name),
                                ("ROUTINE_NAME", Name), ("ROUTINE_TYPE", Types.NVarChar(20)), ("ROUTINE_DEFINITION", Types.NVarChar(4000)) }, rows);
                        }
                }
            }
            return null;
        }

        static object Created(Engine e, string db)
        {
            string f = e.FilePath(db);
            return f != null && File.Exists(f) ? File.GetCreationTime(f) : e.Started;
        }

        // ---------- system procedures ----------
        static ColumnInfo Col(string name, SqlType t) => new ColumnInfo { Name = name, Type = t };

        /// <summary>Runs a system procedure; false when the name is not one.</summary>
        public static bool RunProc(Runner r, string name, string db, IReadOnlyList<Param> ps, IResultSink sink)
        {
            string n = name.ToLowerInvariant();
            object P(string pn, int pos) => (ps.FirstOrDefault(p => string.Equals(p.Name, pn, StringComparison.OrdinalIgnoreCase)) ?? (ps.Count > pos && string.IsNullOrEmpty(ps[pos].Name) ? ps[pos] : null))?.Value;
            switch (n)
            {
                case "sp_reset_connection":
                    r.S.NoCount = r.S.FmtOnly = r.S.Browse = false; r.S.DateFormat = "mdy";
                    foreach (var t in r.S.Temps.Values) r.E.Exec("DROP TABLE IF EXISTS temp." + Engine.Q(t));
                    r.S.Temps.Clear(); r.E.Invalidate();
                    return true;
                case "sp_procedure_params_100_managed": case "sp_procedure_params_managed": case "sp_procedure_params_rowset":
                    {
                        string proc = Convert.ToString(P("@procedure_name", 0));
                        string dbn = db != null ? r.E.DbName(db) ?? db : r.F.Db;
                        var body = proc.Length == 0 ? null : r.ParsedObject(dbn, proc, "P") as ProcedureStatementBody;
                        var pars = new List<(string Name, SqlType Type, short Dir, bool HasDefault)> { ("@RETURN_VALUE", Types.Int, 4, false) };
                        if (body != null)
                            foreach (var p in body.Parameters)
                                pars.Add((p.VariableName.Value, Translator.TypeOf(p.DataType, 1), (short)(p.Modifier == ParameterModifier.Output ? 2 : 1), p.Value != null));
                        else pars.Clear();
                        if (n == "sp_procedure_params_rowset")
                        {
                            var cols = new[] { Col("PROCEDURE_CATALOG", Name), Col("PROCEDURE_SCHEMA", Name), Col("PROCEDURE_NAME", Types.NVarChar(134)), Col("PARAMETER_NAME", Name),
                                Col("ORDINAL_POSITION", SmallInt), Col("PARAMETER_TYPE", SmallInt), Col("PARAMETER_HASDEFAULT", Types.Bit), Col("PARAMETER_DEFAULT", Types.NVarChar(255)),
                                Col("IS_NULLABLE", Types.Bit), Col("DATA_TYPE", SmallInt), Col("CHARACTER_MAXIMUM_LENGTH", Types.Int), Col("CHARACTER_OCTET_LENGTH", Types.Int),
                                Col("NUMERIC_PRECISION", SmallInt), Col("NUMERIC_SCALE", SmallInt), Col("DESCRIPTION", Types.NVarChar(1)), Col("TYPE_NAME", Name), Col("LOCAL_TYPE_NAME", Name) };
                            var rows = pars.Select((p, i) => new object[] { dbn, "dbo", proc + ";1", p.Name, (short)i, p.Dir, p.HasDefault, DBNull.Value, true, OleDbType(p.Type),
                                Types.IsString(p.Type) || Types.IsBinary(p.Type) ? (object)(p.Type.Size == -1 ? 0 : p.Type.Size) : DBNull.Value,
                                Types.IsString(p.Type) || Types.IsBinary(p.Type) ? (object)(p.Type.Size == -1 ? 0 : ByteLength(p.Type)) : DBNull.Value,
                                Types.IsNumeric(p.Type) ? (object)(short)Types.PrecOf(p.Type) : DBNull.Value, Types.IsNumeric(p.Type) ? (object)(short)Types.ScaleOf(p.Type) : DBNull.Value,
                                DBNull.Value, TypeName(p.Type), TypeName(p.Type) }).ToList();
                            sink.ResultSet(cols, rows, false);
                        }
                        else
                        {
                            var cols = new[] { Col("PARAMETER_NAME", Name), Col("PARAMETER_TYPE", SmallInt), Col("DATA_TYPE", SmallInt), Col("MANAGED_DATA_TYPE", SmallInt),
                                Col("CHARACTER_MAXIMUM_LENGTH", Types.Int), Col("NUMERIC_PRECISION", SmallInt), Col("NUMERIC_SCALE", SmallInt), Col("TYPE_CATALOG_NAME", Name),
                                Col("TYPE_SCHEMA_NAME", Name), Col("TYPE_NAME", Name), Col("XML_CATALOGNAME", Name), Col("XML_SCHEMANAME", Name), Col("XML_SCHEMACOLLECTIONNAME", Name),
                                Col("UDT_NAME", Name), Col("SS_DATETIME_PRECISION", Types.Int) };
                            var rows = pars.Select(p => new object[] { p.Name, p.Dir, OleDbType(p.Type), (short)p.Type.DbType,
                                Types.IsString(p.Type) || Types.IsBinary(p.Type) ? (object)(p.Type.Size == -1 ? 0 : p.Type.Size) : DBNull.Value,
                                (short)Types.PrecOf(p.Type), (short)Types.ScaleOf(p.Type), DBNull.Value, DBNull.Value, TypeName(p.Type),
                                DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, Types.IsDate(p.Type) ? (object)(p.Type.DbType == SqlDbType.DateTime ? 3 : 0) : DBNull.Value }).ToList();
                            sink.ResultSet(cols, rows, false);
                        }
                        sink.ReturnStatus(0);
                        return true;
                    }
                case "sp_addextendedproperty": case "sp_updateextendedproperty": case "sp_dropextendedproperty":
                    return true;   // descriptions only: nothing the stand-in keeps
                default: return false;
            }
        }

        static short OleDbType(SqlType t)
        {
            switch (t.DbType)
            {
                case SqlDbType.Int: return 3; case SqlDbType.SmallInt: return 2; case SqlDbType.TinyInt: return 17; case SqlDbType.BigInt: return 20;
                case SqlDbType.Bit: return 11; case SqlDbType.Decimal: return 131; case SqlDbType.Money: case SqlDbType.SmallMoney: return 6;
                case SqlDbType.Float: return 5; case SqlDbType.Real: return 4; case SqlDbType.DateTime: case SqlDbType.SmallDateTime: return 135;
                case SqlDbType.Char: case SqlDbType.VarChar: case SqlDbType.Text: return 129; case SqlDbType.UniqueIdentifier: return 72;
                case SqlDbType.Binary: case SqlDbType.VarBinary: case SqlDbType.Image: case SqlDbType.Timestamp: return 128;
                default: return 130;
            }
        }

        // ---------- DBCC ----------
        public static void Dbcc(Runner r, DbccStatement d, IResultSink sink)
        {
            bool quiet = d.Options.Any(o => o.OptionKind == DbccOptionKind.NoInfoMessages);
            if (d.Command == DbccCommand.CheckDB)
            {
                string db = r.F.Db;
                if (d.Literals.Count > 0)
                {
                    var v = d.Literals[0].Value;
                    db = v is StringLiteral sl ? sl.Value : v is IdentifierLiteral il ? il.Value : v is ColumnReferenceExpression c ? c.MultiPartIdentifier.Identifiers.Last().Value : Convert.ToString(r.EvalClr(v, Types.NVarChar(128)));
                }
                if (!r.E.DbExists(db)) throw new TsqlError(2520, "Could not find database '" + db + "'. The database either does not exist, or was dropped before a statement tried to use it. Verify if the database exists by querying the sys.databases catalog view.");
                var res = r.E.Query("PRAGMA " + Engine.Q(Engine.SchemaOf(db)) + ".integrity_check");
                int errors = res.Count(x => !"ok".Equals(x[0] as string));
                if (errors > 0) foreach (var x in res) sink.Error(8939, 16, "Table error: " + x[0]);
                // The allocation error count is always 0. Only the integrity_check lines that are
                // not "ok" are counted as consistency errors.
                if (!quiet) sink.Info("CHECKDB found 0 allocation errors and " + errors + " consistency errors in database '" + r.E.DbName(db) + "'.");
            }
            if (!quiet) sink.Info("DBCC execution completed. If DBCC printed error messages, contact your system administrator.");
        }
    }
}
