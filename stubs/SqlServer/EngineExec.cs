// Stand-in for SQL Server (not the real product): runs T-SQL batches, stored procedures and scalar functions.
// Procedural statements (DECLARE, SET, IF, WHILE, TRY/CATCH, EXEC, RAISERROR…) are interpreted here over the
// ScriptDom tree; each query or DML statement is translated to SQLite (EngineTranslate) with @variables bound.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    sealed class Var { public SqlType Type; public object Value = DBNull.Value; }

    sealed class Frame
    {
        public readonly Dictionary<string, Var> Vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        public string Db;
        public readonly List<string> Temps = new List<string>();   // #temp tables created by this procedure
        public readonly Dictionary<string, string> TableVars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); // @t -> SQLite temp name
    }

    sealed class Cursor { public SelectStatement Select; public List<object[]> Rows; public List<OutCol> Cols; public int Pos; }

    sealed class ReturnSignal : Exception { public object Value; public SqlType Type; }
    sealed class BreakSignal : Exception { }
    sealed class ContinueSignal : Exception { }
    sealed class AbortBatch : Exception { }

    sealed class Runner
    {
        public readonly Session S;
        public readonly Engine E;
        IResultSink sink;
        public Frame F;
        public int Depth;
        public TsqlError Caught;      // the error a CATCH block is handling
        int tryDepth;

        public Runner(Session s, IResultSink sink) { S = s; E = s.E; this.sink = sink; }

        // ---------- entry points ----------
        public void RunBatch(string sql, IReadOnlyList<Param> ps)
        {
            var prev = E.Current; E.Current = this;
            try
            {
                F = new Frame { Db = S.Database };
                if (ps != null) foreach (var p in ps) F.Vars[p.Name] = new Var { Type = p.Type, Value = p.Value ?? DBNull.Value };
                var statements = Parse(sql);
                if (statements == null) return;
                try { RunList(statements); }
                catch (AbortBatch) { }
                catch (ReturnSignal) { }
                finally { DropTableVars(F); }
                if (ps != null)
                    foreach (var p in ps.Where(p => p.IsOutput))
                        sink.OutputParam(new Param { Name = p.Name, Type = p.Type, Value = F.Vars[p.Name].Value, IsOutput = true });
            }
            finally { E.Current = prev; }
        }

        public void RunProcRpc(string name, IReadOnlyList<Param> ps)
        {
            var prev = E.Current; E.Current = this;
            try
            {
                F = new Frame { Db = S.Database };
                ps = ps ?? new Param[0];
                SchemaObjectName n;
                try { n = ProcName(name); }
                catch (TsqlError e) { sink.Error(e.Number, e.Severity, e.Message); return; }
                string bn = n.BaseIdentifier.Value;
                if (bn.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    if (ps.Count == 0) { sink.Error(201, 16, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied."); return; }
                    RunBatch(Convert.ToString(ps[0].Value), ps.Skip(ps.Count > 1 ? 2 : 1).ToList());
                    return;
                }
                try
                {
                    if (SystemObjects.RunProc(this, bn, n.DatabaseIdentifier?.Value, ps, sink)) return;
                    string db = n.DatabaseIdentifier == null ? F.Db : E.DbName(n.DatabaseIdentifier.Value) ?? throw new TsqlError(911, "Database '" + n.DatabaseIdentifier.Value + "' does not exist.");
                    var args = ps.Select(p => new Arg { Name = string.IsNullOrEmpty(p.Name) ? null : p.Name, Value = p.Value ?? DBNull.Value, Type = p.Type, Output = p.IsOutput }).ToList();
                    int status = CallProc(db, bn, args);
                    sink.ReturnStatus(status);
                    for (int i = 0; i < ps.Count; i++)
                        if (ps[i].IsOutput)
                            sink.OutputParam(new Param { Name = ps[i].Name, Type = ps[i].Type, IsOutput = true, Value = Functions.ConvertValue(args[i].Value, args[i].Type, ps[i].Type, 0, S.DateFormat) });
                }
                catch (TsqlError e) { S.LastError = e.Number; sink.Error(e.Number, e.Severity, e.Message); }
                catch (AbortBatch) { }
            }
            finally { E.Current = prev; }
        }

        SchemaObjectName ProcName(string name)
        {
            var sts = Parse("EXEC " + name, report: false);
            if (sts != null && sts.Count == 1 && sts[0] is ExecuteStatement es && es.ExecuteSpecification.ExecutableEntity is ExecutableProcedureReference pr && pr.ProcedureReference.ProcedureReference != null)
                return pr.ProcedureReference.ProcedureReference.Name;
            throw new TsqlError(2812, "Could not find stored procedure '" + name + "'.");
        }

        /// <summary>Parses T-SQL; syntax errors go to the sink (error 102) and give null.</summary>
        public IList<TSqlStatement> Parse(string sql, bool report = true)
        {
            // Quoted identifiers are always on, so a double-quoted text is always read as a name.
            // In SQL Server, after SET QUOTED_IDENTIFIER OFF, it is a string.
            var parser = new TSql160Parser(true);
            var script = parser.Parse(new StringReader(sql), out IList<ParseError> errors) as TSqlScript;
            if (errors.Count > 0)
            {
                // Every syntax error is reported as number 102, severity 15. SQL Server also uses
                // other numbers, such as 156 for a keyword in the wrong place.
                if (report) foreach (var e in errors) sink.Error(102, 15, e.Message);
                return null;
            }
            // The statements of all ScriptDom batches run as one list, so text split by GO shares
            // one scope and its variables. SQL Server itself treats GO as a syntax error.
            return script.Batches.SelectMany(b => b.Statements).ToList();
        }

        // ---------- statements ----------
        void RunList(IEnumerable<TSqlStatement> list) { foreach (var st in list) Run(st); }

        void Run(TSqlStatement st)
        {
            try { Exec(st); }
            catch (TsqlError e) { Fail(e); }
            catch (SqliteException x) { Fail(Map(x, null)); }
        }

        void Fail(TsqlError e)
        {
            S.LastError = e.Number;
            // Inside TRY, every error above severity 10 reaches CATCH. That includes 208 for a
            // missing table, which SQL Server does not catch at the same level.
            if (tryDepth > 0 && e.Severity > 10) throw e;
            sink.Error(e.Number, e.Severity, e.Message);
            // Severity 20 and above only ends the batch here. SQL Server closes the connection.
            if (e.Number == 207 || e.Number == 208 || e.Number == 209 || e.Number == 4104 || e.Number == 2812 || e.Number == 137 || e.Number == 195
                || e.Number == 4121 || e.Number == 102 || e.Number == 40000 || e.Severity >= 20)
                throw new AbortBatch();
        }

        TsqlError Map(SqliteException x, TableDef t)
        {
            var pending = E.PendingError; E.PendingError = null;
            if (pending != null) return pending;
            var m = Regex.Match(x.Message, @"UNIQUE constraint failed: ([^']+)");
            if (m.Success)
            {
                var cols = m.Groups[1].Value.Split(',').Select(c => c.Trim().Substring(c.Trim().IndexOf('.') + 1)).ToList();
                string tn = m.Groups[1].Value.Trim(); tn = tn.Substring(0, tn.IndexOf('.'));
                bool pk = t != null && t.Cols.Where(c => c.Key).Select(c => c.Name).OrderBy(c => c, StringComparer.OrdinalIgnoreCase).SequenceEqual(cols.OrderBy(c => c, StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase);
                string name = t?.Name ?? tn;
                return pk ? new TsqlError(2627, "Violation of PRIMARY KEY constraint '" + t.PkName + "'. Cannot insert duplicate key in object 'dbo." + name + "'.", 14)
                          : new TsqlError(2627, "Violation of UNIQUE KEY constraint 'UQ_" + name + "'. Cannot insert duplicate key in object 'dbo." + name + "'.", 14);
            }
            m = Regex.Match(x.Message, @"NOT NULL constraint failed: ([^.]+)\.([^']+)");
            if (m.Success)
                return new TsqlError(515, "Cannot insert the value NULL into column '" + m.Groups[2].Value + "', table '" + (t != null ? t.Db + ".dbo." + t.Name : m.Groups[1].Value) + "'; column does not allow nulls. INSERT fails.");
            m = Regex.Match(x.Message, @"no such (table|column): ([^']+)");
            if (m.Success) return m.Groups[1].Value == "table" ? new TsqlError(208, "Invalid object name '" + m.Groups[2].Value + "'.") : new TsqlError(207, "Invalid column name '" + m.Groups[2].Value + "'.");
            return new TsqlError(40000, "The stand-in for SQL Server failed: " + x.Message);
        }

        void Exec(TSqlStatement st)
        {
            switch (st)
            {
                case SelectStatement s: RunSelect(s); break;
                case InsertStatement ins:
                    if (ins.InsertSpecification.InsertSource is ExecuteInsertSource ex) InsertExec(ins.InsertSpecification, ex);
                    else Dml(translator => { var sql = translator.Insert(ins.InsertSpecification, out var t); return (new List<string> { sql }, t); });
                    break;
                case UpdateStatement u: Dml(translator => { var sql = translator.Update(u.UpdateSpecification, out var t); return (new List<string> { sql }, t); }); break;
                case DeleteStatement d: Dml(translator => { var sql = translator.Delete(d.DeleteSpecification, out var t); return (new List<string> { sql }, t); }); break;
                case MergeStatement m: Dml(translator => { var sqls = translator.Merge(m.MergeSpecification, out var t); return (sqls, t); }); break;
                case DeclareVariableStatement dv:
                    foreach (var d in dv.Declarations)
                    {
                        var v = new Var { Type = Translator.TypeOf(d.DataType, 1) };
                        // Running a DECLARE again, as in a WHILE body, resets the variable to NULL
                        // here. In SQL Server, a declaration without a value leaves the variable
                        // as it was.
                        F.Vars[d.VariableName.Value] = v;
                        if (d.Value != null) Assign(v, d.Value);
                    }
                    break;
                case SetVariableStatement sv:
                    {
                        if (sv.Variable == null || sv.Expression == null) throw NotSupported(sv);
                        var v = GetVar(sv.Variable.Name);
                        if (sv.AssignmentKind == AssignmentKind.Equals) Assign(v, sv.Expression);
                        else
                        {
                            var translator = new Translator(this);
                            var x = translator.Compound(translator.VarExpr(sv.Variable.Name), sv.AssignmentKind, translator.Scalar(sv.Expression, new Scope()));
                            var r = Rows("SELECT " + x.Sql, translator.Params);
                            Store(v, r[0][0], x.Type);
                        }
                        break;
                    }
                case IfStatement i:
                    if (Test(i.Predicate)) Run(i.ThenStatement);
                    else if (i.ElseStatement != null) Run(i.ElseStatement);
                    break;
                case WhileStatement w:
                    while (Test(w.Predicate))
                    {
                        try { Run(w.Statement); }
                        catch (BreakSignal) { break; }
                        catch (ContinueSignal) { }
                    }
                    break;
                case BeginEndBlockStatement b: RunList(b.StatementList.Statements); break;
                case BreakStatement _: throw new BreakSignal();
                case ContinueStatement _: throw new ContinueSignal();
                case ReturnStatement r:
                    {
                        var sig = new ReturnSignal();
                        if (r.Expression != null) { var (v, t) = Eval(r.Expression); sig.Value = v; sig.Type = t; }
                        throw sig;
                    }
                case RaiseErrorStatement re: RaiseError(re); break;
                case ThrowStatement th:
                    if (th.ErrorNumber == null) throw Caught ?? new TsqlError(10704, "To rethrow an error, a THROW statement must be used inside a CATCH block.");
                    throw new TsqlError(Convert.ToInt32(EvalClr(th.ErrorNumber, Types.Int)), Convert.ToString(EvalClr(th.Message, Types.NVarChar(2048))), 16, Convert.ToByte(EvalClr(th.State, Types.Int)));
                case PrintStatement p: sink.Info(Convert.ToString(EvalClr(p.Expression, Types.NVarChar(8000)))); break;
                case TryCatchStatement tc:
                    {
                        tryDepth++;
                        TsqlError caught = null;
                        try { RunList(tc.TryStatements.Statements); }
                        catch (TsqlError e) { caught = e; }
                        finally { tryDepth--; }
                        if (caught != null)
                        {
                            var saved = Caught; Caught = caught;
                            try { RunList(tc.CatchStatements.Statements); } finally { Caught = saved; }
                        }
                        break;
                    }
                case ExecuteStatement es: RunExecute(es); break;
                case BeginTransactionStatement _: S.BeginTran(); break;
                case CommitTransactionStatement _: S.CommitTran(); break;
                case RollbackTransactionStatement rb:
                    {
                        string sp = rb.Name == null ? null : "save_" + S.Id + "_" + (rb.Name.Identifier?.Value ?? Convert.ToString(EvalClr(rb.Name.ValueExpression, Types.NVarChar(32)))).ToLowerInvariant();
                        if (sp != null && S.SavePoints.Contains(sp)) { E.Exec("ROLLBACK TO " + Engine.Q(sp)); E.Invalidate(); break; }
                        // A name that is neither a savepoint nor known rolls back the whole
                        // transaction here. SQL Server raises error 6401 and rolls back nothing.
                        S.RollbackTran(); break;
                    }
                case SaveTransactionStatement sv:
                    {
                        if (S.TranCount == 0) throw new TsqlError(628, "Cannot issue SAVE TRANSACTION when there is no active transaction.");
                        string sp = "save_" + S.Id + "_" + (sv.Name.Identifier?.Value ?? Convert.ToString(EvalClr(sv.Name.ValueExpression, Types.NVarChar(32)))).ToLowerInvariant();
                        E.Exec("SAVEPOINT " + Engine.Q(sp)); S.SavePoints.Add(sp);
                        break;
                    }
                case UseStatement us: S.SetDatabase(E.EnsureDb(us.DatabaseName.Value)); F.Db = S.Database; break;
                case PredicateSetStatement ps:
                    if ((ps.Options & SetOptions.NoCount) != 0) S.NoCount = ps.IsOn;
                    if ((ps.Options & SetOptions.FmtOnly) != 0) S.FmtOnly = ps.IsOn;
                    if ((ps.Options & SetOptions.NoBrowsetable) != 0) S.Browse = ps.IsOn;
                    break;
                case SetCommandStatement sc:
                    foreach (var c in sc.Commands)
                        if (c is GeneralSetCommand g && g.CommandType == GeneralSetCommandType.DateFormat)
                        {
                            string f = (g.Parameter is StringLiteral sl ? sl.Value : g.Parameter is IdentifierLiteral il ? il.Value : Convert.ToString(EvalClr(g.Parameter, Types.NVarChar(10)))).ToLowerInvariant();
                            // dym is read as dmy, ydm as ymd, and an unknown format as mdy. SQL
                            // Server keeps all six orders apart and rejects an unknown one.
                            S.DateFormat = f == "dmy" || f == "dym" ? "dmy" : f == "ymd" || f == "ydm" ? "ymd" : "mdy";
                        }
                    break;
                // These are accepted and do nothing. SET ROWCOUNT limits no rows, IDENTITY_INSERT
                // has no effect and WAITFOR does not wait, unlike in SQL Server.
                case SetTransactionIsolationLevelStatement _: case SetIdentityInsertStatement _: case SetRowCountStatement _: case SetTextSizeStatement _:
                case SetStatisticsStatement _: case SetErrorLevelStatement _: case WaitForStatement _: case SetOffsetsStatement _:
                    break;
                case AlterIndexStatement ai: new Translator(this).ResolveTable(ai.OnName); break;   // SQLite keeps no index pages or statistics to tend
                case UpdateStatisticsStatement us: new Translator(this).ResolveTable(us.SchemaObjectName); break;
                case CreateTableStatement ct: CreateTable(ct); break;
                case AlterTableAddTableElementStatement at: AlterTableAdd(at); break;
                case AlterTableAlterColumnStatement _: case AlterTableDropTableElementStatement _: AlterTable(st); break;
                case AlterTableConstraintModificationStatement _: case AlterTableSetStatement _: break;   // CHECK/NOCHECK CONSTRAINT, SET (LOCK_ESCALATION…)
                case DropTableStatement dt: DropTable(dt); break;
                case TruncateTableStatement tt: Dml(translator => { var t = translator.ResolveTable(tt.TableName); return (new List<string> { "DELETE FROM " + t.Sql }, t); }, count: false); break;
                case ViewStatementBody vb: CreateView(vb); break;
                case ProcedureStatementBody pb: CreateRoutine(pb, pb.ProcedureReference.Name, "P", pb is CreateProcedureStatement, pb is AlterProcedureStatement); break;
                case FunctionStatementBody fb: CreateRoutine(fb, fb.Name, "FN", fb is CreateFunctionStatement, fb is AlterFunctionStatement); break;
                case DropObjectsStatement dobj: DropObjects(dobj); break;
                case CreateIndexStatement ci: CreateIndex(ci); break;
                case DropIndexStatement di:
                    foreach (var c in di.DropIndexClauses.OfType<DropIndexClause>())
                    {
                        var t = new Translator(this).ResolveTable(c.Object);
                        // Dropping an index that does not exist gives no error here, even without
                        // IF EXISTS. SQL Server raises error 3701.
                        E.Exec("DROP INDEX IF EXISTS " + Engine.Q(t.Schema) + "." + Engine.Q(t.Name + "$" + c.Index.Value));
                    }
                    E.Invalidate();
                    break;
                case CreateDatabaseStatement cd:
                    if (E.DbExists(cd.DatabaseName.Value)) throw new TsqlError(1801, "Database '" + cd.DatabaseName.Value + "' already exists. Choose a different database name.");
                    E.EnsureDb(cd.DatabaseName.Value);
                    break;
                case DbccStatement db: SystemObjects.Dbcc(this, db, sink); break;
                case DeclareTableVariableStatement dtv: DeclareTableVar(dtv); break;
                case DeclareCursorStatement _: case OpenCursorStatement _: case FetchCursorStatement _: case CloseCursorStatement _: case DeallocateCursorStatement _:
                    Cursors(st); break;
                default: throw NotSupported(st);
            }
        }

        void DropTableVars(Frame f)
        {
            foreach (var t in f.TableVars.Values) E.Exec("DROP TABLE IF EXISTS temp." + Engine.Q(t));
            if (f.TableVars.Count > 0) E.Invalidate();
            f.TableVars.Clear();
        }

        void DeclareTableVar(DeclareTableVariableStatement d)
        {
            string name = d.Body.VariableName.Value, sqlite = "v" + S.Id + "_" + Depth + "_" + name.TrimStart('@');
            E.Exec("DROP TABLE IF EXISTS temp." + Engine.Q(sqlite));
            // A table variable is a SQLite temp table, so a rollback undoes its rows. In SQL
            // Server, a table variable keeps its rows through a rollback.
            E.Exec("CREATE TABLE temp." + Engine.Q(sqlite) + " (" + string.Join(", ", TableParts(d.Body.Definition, name, out _, out _)) + ")");
            F.TableVars[name] = sqlite;
            E.Invalidate();
        }

        void Cursors(TSqlStatement st)
        {
            switch (st)
            {
                case DeclareCursorStatement dc:
                    // Cursor options such as SCROLL, STATIC or FORWARD_ONLY are not read. Every
                    // cursor is a snapshot taken at OPEN, so later changes to the table are not
                    // seen.
                    S.Cursors[dc.Name.Value] = new Cursor { Select = dc.CursorDefinition.Select };
                    break;
                case OpenCursorStatement oc:
                    {
                        var c = Cur(oc.Cursor.Name.Value);
                        var translator = new Translator(this);
                        var q = translator.Select(c.Select.QueryExpression, null);
                        c.Cols = q.Cols; c.Rows = Rows(q.Sql, translator.Params); c.Pos = 0;
                        break;
                    }
                case FetchCursorStatement fc:
                    {
                        var c = Cur(fc.Cursor.Name.Value);
                        if (c.Rows == null) throw new TsqlError(16917, "Cursor is not open.");
                        // Every FETCH moves forward one row. PRIOR, FIRST, LAST, ABSOLUTE and
                        // RELATIVE act as NEXT here.
                        if (c.Pos >= c.Rows.Count) { S.FetchStatus = -1; break; }
                        var row = c.Rows[c.Pos++];
                        S.FetchStatus = 0;
                        for (int i = 0; i < fc.IntoVariables.Count; i++) Store(GetVar(fc.IntoVariables[i].Name), row[i], c.Cols[i].Type);
                        break;
                    }
                case CloseCursorStatement cc: Cur(cc.Cursor.Name.Value).Rows = null; break;
                case DeallocateCursorStatement dc2: S.Cursors.Remove(dc2.Cursor.Name.Value); break;
            }
        }

        Cursor Cur(string name) => S.Cursors.TryGetValue(name, out var c) ? c : throw new TsqlError(16916, "A cursor with the name '" + name + "' does not exist.");

        static TsqlError NotSupported(TSqlFragment f) => new TsqlError(40000, "The stand-in for SQL Server does not support " + f.GetType().Name.Replace("Statement", "") + ".");

        // ---------- variables and expressions ----------
        public Var GetVar(string name)
        {
            if (F.Vars.TryGetValue(name, out var v)) return v;
            throw new TsqlError(137, "Must declare the scalar variable \"" + name + "\".");
        }

        /// <summary>Evaluates an expression: its SQLite value and SQL Server type.</summary>
        public (object, SqlType) Eval(ScalarExpression e)
        {
            if (e is VariableReference vr) { var v = GetVar(vr.Name); return (Types.ToStorage(v.Value), v.Type); }
            var translator = new Translator(this);
            var x = translator.Scalar(e, new Scope());
            if (x.Sql == "NULL") return (DBNull.Value, x.Type);
            var r = Rows("SELECT " + x.Sql, translator.Params);
            return (r[0][0], x.Type);
        }

        public object EvalClr(ScalarExpression e, SqlType t)
        {
            var (v, st) = Eval(e);
            return Functions.ConvertValue(Types.FromStorage(v, st ?? t, S.DateFormat), st, t, 0, S.DateFormat);
        }

        void Assign(Var v, ScalarExpression e) { var (val, t) = Eval(e); Store(v, val, t); }

        /// <summary>Stores a SQLite value of type t into a variable, converted to the variable's type.</summary>
        public void Store(Var v, object storage, SqlType t) =>
            v.Value = Functions.ConvertValue(Types.FromStorage(storage, t ?? v.Type, S.DateFormat), t ?? v.Type, v.Type, 0, S.DateFormat);

        bool Test(BooleanExpression b)
        {
            var translator = new Translator(this);
            var r = Rows("SELECT CASE WHEN " + translator.Bool(b, new Scope()) + " THEN 1 ELSE 0 END", translator.Params);
            return Convert.ToInt64(r[0][0]) == 1;
        }

        // ---------- SQLite access ----------
        public List<object[]> Rows(string sql, Dictionary<string, object> ps, TableDef t = null)
        {
            using (var cmd = E.Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (var p in ps) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                var rows = new List<object[]>();
                try
                {
                    using (var r = cmd.ExecuteReader())
                        while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); rows.Add(row); }
                }
                catch (SqliteException x) { throw Map(x, t); }
                return rows;
            }
        }

        long NonQuery(string sql, Dictionary<string, object> ps, TableDef t)
        {
            using (var cmd = E.Conn.CreateCommand())
            {
                cmd.CommandText = sql;
                foreach (var p in ps) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                try { return cmd.ExecuteNonQuery(); }
                catch (SqliteException x) { throw Map(x, t); }
            }
        }

        /// <summary>Runs DML statements atomically (a savepoint per statement) and reports the rows affected.</summary>
        void Dml(Func<Translator, (List<string>, TableDef)> build, bool count = true)
        {
            var translator = new Translator(this);
            var (sqls, t) = build(translator);
            if (S.FmtOnly) return;
            string sp = E.NewSavepoint();
            E.Exec("SAVEPOINT " + sp);
            long n = 0;
            try
            {
                foreach (var sql in sqls) n += NonQuery(sql, translator.Params, t);
                E.Exec("RELEASE " + sp);
                E.LogWrite(S.Tx, sqls, translator.Params);
            }
            catch { E.Exec("ROLLBACK TO " + sp); E.Exec("RELEASE " + sp); throw; }
            S.RowCount = n;
            if (count && !S.NoCount) sink.RowsAffected(n);
        }

        // ---------- SELECT ----------
        void RunSelect(SelectStatement ss)
        {
            var translator = new Translator(this);
            if (ss.Into != null) { SelectInto(ss, translator); return; }
            var q = translator.Select(ss.QueryExpression, null, browse: S.Browse);
            if (q.Cols.Any(c => c.AssignVar != null))
            {
                if (S.FmtOnly) return;
                var rows = Rows(q.Sql, translator.Params);
                if (rows.Count > 0)
                    for (int i = 0; i < q.Cols.Count; i++)
                        if (q.Cols[i].AssignVar != null) Store(GetVar(q.Cols[i].AssignVar), rows[rows.Count - 1][i], q.Cols[i].Type);
                S.RowCount = rows.Count;
                return;
            }
            var raw = S.FmtOnly ? new List<object[]>() : Rows(q.Sql, translator.Params);
            SendRows(q.Cols, raw);
        }

        /// <summary>Converts SQLite rows to the columns' SQL Server types and sends them as one result set.</summary>
        void SendRows(List<OutCol> cols, List<object[]> raw)
        {
            var infos = new List<ColumnInfo>();
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i];
                var t = c.Type == null ? null : new SqlType { DbType = c.Type.DbType, Size = c.Type.Size, Precision = c.Type.Precision, Scale = c.Type.Scale };
                if (t == null) t = raw.Select(r => r[i]).Where(v => !(v is DBNull)).Select(Types.OfValue).FirstOrDefault() ?? Types.Int;
                // An int column holding a value outside int's range is sent as bigint. SQL Server
                // would fail with arithmetic overflow (error 8115).
                if (t.DbType == SqlDbType.Int && raw.Any(r => r[i] is long l && (l > int.MaxValue || l < int.MinValue))) t = Types.BigInt;
                if ((Types.IsString(t) || Types.IsBinary(t)) && t.Size > 0)
                {
                    int max = raw.Select(r => r[i] is string s ? s.Length : r[i] is byte[] b ? b.Length : 0).DefaultIfEmpty(0).Max();
                    // Values are not held to their declared length, so a longer one widens the
                    // column that is sent, past 4000 or 8000 up to max. In SQL Server, a value
                    // never exceeds its column's type.
                    if (max > t.Size) t.Size = max > (t.DbType == SqlDbType.NVarChar || t.DbType == SqlDbType.NChar ? 4000 : 8000) ? -1 : max;
                }
                if (t.DbType == SqlDbType.Char && t.Size == -1) t.DbType = SqlDbType.VarChar;
                if (t.DbType == SqlDbType.NChar && t.Size == -1) t.DbType = SqlDbType.NVarChar;
                infos.Add(new ColumnInfo
                {
                    Name = c.Name, Type = t, Nullable = c.Src?.Nullable ?? true, IsIdentity = c.Src?.Identity ?? false, IsKey = c.Src?.Key ?? false,
                    Hidden = c.Hidden, BaseTable = c.Src?.BaseTable, BaseColumn = c.Src?.BaseColumn
                });
            }
            var rows = raw.Select(r =>
            {
                var row = new object[r.Length];
                for (int i = 0; i < r.Length; i++) row[i] = Types.FromStorage(r[i], infos[i].Type, S.DateFormat);
                return row;
            }).ToList();
            sink.ResultSet(infos, rows, S.Browse);
            S.RowCount = rows.Count;
        }

        void SelectInto(SelectStatement ss, Translator translator)
        {
            var q = translator.Select(ss.QueryExpression, null);
            string name = ss.Into.BaseIdentifier.Value;
            foreach (var c in q.Cols)
                if (c.Name.Length == 0) throw new TsqlError(1038, "An object or column name is missing or empty. For SELECT INTO statements, verify each column has a name.");
            if (q.Cols.GroupBy(c => c.Name, StringComparer.OrdinalIgnoreCase).Any(g => g.Count() > 1))
                throw new TsqlError(2705, "Column names in each table must be unique.");
            if (S.FmtOnly) return;
            string table = CreateTarget(ss.Into, out string db, out bool temp);
            // The new table takes only names and types. Nullability and the IDENTITY property are
            // not carried over as SQL Server carries them.
            var defs = q.Cols.Select(c => Engine.Q(c.Name) + " " + Types.DeclName(c.Type ?? Types.Int) + (Types.IsString(c.Type) ? " COLLATE CI" : ""));
            E.Exec("CREATE TABLE " + table + " (" + string.Join(", ", defs) + ")");
            Registered(ss.Into, temp, table);
            long n = NonQuery("INSERT INTO " + table + " " + q.Sql, translator.Params, null);
            S.RowCount = n;
            if (!S.NoCount) sink.RowsAffected(n);
        }

        /// <summary>The SQLite name for a new table; error 2714 when it exists.</summary>
        string CreateTarget(SchemaObjectName n, out string db, out bool temp)
        {
            string name = n.BaseIdentifier.Value;
            // ##name is treated like #name and maps to the same per-session table. SQL Server
            // makes a ## table visible to every session.
            temp = name.StartsWith("#");
            if (temp)
            {
                db = "tempdb";
                if (S.Temps.TryGetValue(name, out var existing) && E.FindTable(null, name, existing) != null)
                    throw new TsqlError(2714, "There is already an object named '" + name + "' in the database.");
                return "temp." + Engine.Q("t" + S.Id + "_" + name.TrimStart('#'));
            }
            db = n.DatabaseIdentifier == null ? F.Db : E.EnsureDb(n.DatabaseIdentifier.Value);
            if (E.FindTable(db, name) != null || E.GetObject(db, name, "V") != null)
                throw new TsqlError(2714, "There is already an object named '" + name + "' in the database.");
            return Engine.Q(Engine.SchemaOf(db)) + "." + Engine.Q(name);
        }

        void Registered(SchemaObjectName n, bool temp, string table)
        {
            if (temp)
            {
                string name = n.BaseIdentifier.Value;
                S.Temps[name] = "t" + S.Id + "_" + name.TrimStart('#');
                if (Depth > 0) F.Temps.Add(name);
            }
            E.Invalidate();
        }

        // ---------- DDL ----------
        void CreateTable(CreateTableStatement ct)
        {
            string table = CreateTarget(ct.SchemaObjectName, out string db, out bool temp);
            string tname = ct.SchemaObjectName.BaseIdentifier.Value;
            var parts = TableParts(ct.Definition, tname, out var pkCols, out string pkName);
            E.Exec("CREATE TABLE " + table + " (" + string.Join(", ", parts) + ")");
            if (!temp && pkName != null) E.SetObject(db, tname, "K", pkName);
            Registered(ct.SchemaObjectName, temp, table);
        }

        /// <summary>The SQLite column and constraint definitions of a T-SQL table definition.</summary>
        List<string> TableParts(TableDefinition def, string tname, out List<string> pkCols, out string pkName)
        {
            var translator = new Translator(this);
            pkCols = new List<string>(); pkName = null;
            var uniques = new List<List<string>>();
            // Only PRIMARY KEY and UNIQUE table constraints are kept. FOREIGN KEY and CHECK table
            // constraints are dropped and never enforced.
            foreach (var c in def.TableConstraints.OfType<UniqueConstraintDefinition>())
            {
                var cols = c.Columns.Select(x => x.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
                if (c.IsPrimaryKey) { pkCols = cols; pkName = c.ConstraintIdentifier?.Value; } else uniques.Add(cols);
            }
            var parts = new List<string>();
            foreach (var cd in def.ColumnDefinitions)
            {
                parts.Add(translator.ColumnSql(cd, pkCols.Contains(cd.ColumnIdentifier.Value, StringComparer.OrdinalIgnoreCase), out bool isPk, out bool isUnique));
                if (isPk)
                {
                    pkCols = new List<string> { cd.ColumnIdentifier.Value };
                    pkName = cd.Constraints.OfType<UniqueConstraintDefinition>().First(u => u.IsPrimaryKey).ConstraintIdentifier?.Value;
                }
                if (isUnique) uniques.Add(new List<string> { cd.ColumnIdentifier.Value });
            }
            if (pkCols.Count > 0) parts.Add("CONSTRAINT " + Engine.Q(pkName ?? "PK_" + tname) + " PRIMARY KEY (" + string.Join(", ", pkCols.Select(Engine.Q)) + ")");
            foreach (var u in uniques) parts.Add("UNIQUE (" + string.Join(", ", u.Select(Engine.Q)) + ")");
            return parts;
        }

        void AlterTableAdd(AlterTableAddTableElementStatement at)
        {
            var translator = new Translator(this);
            var t = translator.ResolveTable(at.SchemaObjectName);
            if (t.IsView || t.IsSystem) throw new TsqlError(4902, "Cannot find the object \"" + t.Name + "\" because it does not exist or you do not have permissions.");
            foreach (var cd in at.Definition.ColumnDefinitions)
            {
                string col = translator.ColumnSql(cd, false, out bool isPk, out bool isUnique);
                try { E.Exec("ALTER TABLE " + t.Sql + " ADD COLUMN " + col); }
                catch (SqliteException x) when (x.Message.Contains("non-constant default"))
                {
                    // SQLite adds such a column only by rebuilding the table
                    Rebuild(t, add: col);
                }
                if (isUnique || isPk) E.Exec("CREATE UNIQUE INDEX " + Engine.Q(t.Schema) + "." + Engine.Q(t.Name + "$" + cd.ColumnIdentifier.Value) + " ON " + Engine.Q(t.IsTemp ? t.Sql.Split('.')[1].Trim('"') : t.Name) + " (" + Engine.Q(cd.ColumnIdentifier.Value) + ")");
                E.Invalidate();
                t = translator.ResolveTable(at.SchemaObjectName);
            }
            foreach (var c in at.Definition.TableConstraints)
            {
                if (c is UniqueConstraintDefinition u)
                {
                    var cols = u.Columns.Select(x => Engine.Q(x.Column.MultiPartIdentifier.Identifiers.Last().Value));
                    string name = u.ConstraintIdentifier?.Value ?? (u.IsPrimaryKey ? "PK_" : "UQ_") + t.Name;
                    E.Exec("CREATE UNIQUE INDEX " + Engine.Q(t.Schema) + "." + Engine.Q(t.Name + "$" + name) + " ON " + Engine.Q(t.Name) + " (" + string.Join(", ", cols) + ")");
                    if (u.IsPrimaryKey && !t.IsTemp) E.SetObject(t.Db, t.Name, "K", name);
                }
                else if (c is DefaultConstraintDefinition dc)
                {
                    var col = t.Col(dc.Column.Value) ?? throw new TsqlError(207, "Invalid column name '" + dc.Column.Value + "'.");
                    string dflt = translator.Assign(col, translator.Scalar(dc.Expression, new Scope()));
                    Rebuild(t, change: col.Name, changeDefault: dflt);
                    t = translator.ResolveTable(at.SchemaObjectName);
                }
                else if (!(c is ForeignKeyConstraintDefinition || c is CheckConstraintDefinition)) throw NotSupported(c);
            }
            E.Invalidate();
        }

        /// <summary>Recreates a table from its catalog with a column added, dropped or changed (SQLite cannot alter
        /// a column or add one with a non-constant default in place).</summary>
        void Rebuild(TableDef t, string add = null, string drop = null, string change = null, string changeType = null, bool? changeNotNull = null, string changeDefault = null)
        {
            string name = t.IsTemp ? t.Sql.Split('.')[1].Trim('"') : t.Name, schema = Engine.Q(t.Schema);
            var info = E.Query("SELECT name, type, \"notnull\", dflt_value, pk FROM pragma_table_info($1, $2) ORDER BY cid", name, t.Schema);
            var defs = new List<string>(); var keep = new List<string>();
            foreach (var r in info)
            {
                string cn = (string)r[0], type = (string)r[1], dflt = r[3] as string; bool nn = (long)r[2] != 0;
                if (string.Equals(cn, drop, StringComparison.OrdinalIgnoreCase)) continue;
                if (string.Equals(cn, change, StringComparison.OrdinalIgnoreCase)) { type = changeType ?? type; nn = changeNotNull ?? nn; dflt = changeDefault ?? dflt; }
                defs.Add(Engine.Q(cn) + " " + type + (Types.IsString(Types.Parse(type, out _)) ? " COLLATE CI" : "") + (nn ? " NOT NULL" : "") + (dflt != null ? " DEFAULT (" + dflt + ")" : ""));
                keep.Add(Engine.Q(cn));
            }
            if (add != null) defs.Add(add);
            var pk = info.Where(r => (long)r[4] > 0).OrderBy(r => (long)r[4]).Select(r => (string)r[0]).Where(c => !string.Equals(c, drop, StringComparison.OrdinalIgnoreCase)).ToList();
            if (pk.Count > 0) defs.Add("CONSTRAINT " + Engine.Q(t.PkName) + " PRIMARY KEY (" + string.Join(", ", pk.Select(Engine.Q)) + ")");
            foreach (var u in E.Query("SELECT name FROM pragma_index_list($1, $2) WHERE origin = 'u'", name, t.Schema))
                defs.Add("UNIQUE (" + string.Join(", ", E.Query("SELECT name FROM pragma_index_info($1, $2) ORDER BY seqno", (string)u[0], t.Schema).Select(c => Engine.Q((string)c[0]))) + ")");
            var indexes = E.Query("SELECT sql FROM " + schema + ".sqlite_master WHERE type = 'index' AND tbl_name = $1 AND sql IS NOT NULL", name).Select(r => (string)r[0]).ToList();
            string tmp = Engine.Q("__rebuild");
            E.Exec("CREATE TABLE " + schema + "." + tmp + " (" + string.Join(", ", defs) + ")");
            E.Exec("INSERT INTO " + schema + "." + tmp + " (" + string.Join(", ", keep) + ") SELECT " + string.Join(", ", keep) + " FROM " + t.Sql);
            E.Exec("DROP TABLE " + t.Sql);
            E.Exec("ALTER TABLE " + schema + "." + tmp + " RENAME TO " + Engine.Q(name));
            foreach (var ix in indexes) try { E.Exec(ix.Replace("CREATE INDEX ", "CREATE INDEX " + schema + ".").Replace("CREATE UNIQUE INDEX ", "CREATE UNIQUE INDEX " + schema + ".")); } catch (SqliteException) { }
            E.Invalidate();
        }

        void AlterTable(TSqlStatement st)
        {
            var translator = new Translator(this);
            switch (st)
            {
                case AlterTableAlterColumnStatement ac:
                    {
                        var t = translator.ResolveTable(ac.SchemaObjectName);
                        var c = t.Col(ac.ColumnIdentifier.Value) ?? throw new TsqlError(4924, "ALTER TABLE ALTER COLUMN failed because column '" + ac.ColumnIdentifier.Value + "' does not exist in table '" + t.Name + "'.");
                        if (ac.DataType == null) break;   // ADD/DROP ROWGUIDCOL and the like
                        string type = Types.DeclName(Translator.TypeOf(ac.DataType, 1)) + (c.Identity ? " identity(" + c.Seed + "," + c.Step + ")" : "");
                        bool? nn = ac.AlterTableAlterColumnOption == AlterTableAlterColumnOption.NotNull ? true : ac.AlterTableAlterColumnOption == AlterTableAlterColumnOption.Null ? false : (bool?)(c.Key || c.Identity ? true : false);
                        Rebuild(t, change: c.Name, changeType: type, changeNotNull: nn);
                        break;
                    }
                case AlterTableDropTableElementStatement ad:
                    {
                        var t = translator.ResolveTable(ad.SchemaObjectName);
                        foreach (var el in ad.AlterTableDropTableElements)
                            if (el.TableElementType == TableElementType.Column)
                            {
                                if (t.Col(el.Name.Value) == null) { if (el.IsIfExists) continue; throw new TsqlError(4924, "ALTER TABLE DROP COLUMN failed because column '" + el.Name.Value + "' does not exist in table '" + t.Name + "'."); }
                                Rebuild(t, drop: el.Name.Value);
                                t = translator.ResolveTable(ad.SchemaObjectName);
                            }
                            else if (el.TableElementType == TableElementType.Constraint || el.TableElementType == TableElementType.NotSpecified)
                            {
                                // a default constraint goes with its default; other constraints stay enforced by SQLite
                                var idx = E.Query("SELECT name FROM " + Engine.Q(t.Schema) + ".sqlite_master WHERE type='index' AND name=$1", t.Name + "$" + el.Name.Value);
                                if (idx.Count > 0) E.Exec("DROP INDEX " + Engine.Q(t.Schema) + "." + Engine.Q((string)idx[0][0]));
                            }
                        E.Invalidate();
                        break;
                    }
            }
        }

        void DropTable(DropTableStatement dt)
        {
            foreach (var n in dt.Objects)
            {
                TableDef t = null;
                try { t = new Translator(this).ResolveTable(n); } catch (TsqlError) { }
                if (t == null || t.IsView || t.IsSystem)
                {
                    if (dt.IsIfExists) continue;
                    throw new TsqlError(3701, "Cannot drop the table '" + Translator.NameText(n) + "', because it does not exist or you do not have permission.");
                }
                E.Exec("DROP TABLE " + t.Sql);
                if (t.IsTemp) S.Temps.Remove(n.BaseIdentifier.Value);
                else E.SetObject(t.Db, t.Name, "K", null);
                E.IdentityNext.Remove(t.Sql);
                E.Invalidate();
            }
        }

        void CreateView(ViewStatementBody vb)
        {
            var n = vb.SchemaObjectName;
            string db = n.DatabaseIdentifier == null ? F.Db : E.EnsureDb(n.DatabaseIdentifier.Value), name = n.BaseIdentifier.Value;
            bool exists = E.GetObject(db, name, "V") != null;
            if (vb is CreateViewStatement && (exists || E.FindTable(db, name) != null)) throw new TsqlError(2714, "There is already an object named '" + name + "' in the database.");
            if (vb is AlterViewStatement && !exists) throw new TsqlError(208, "Invalid object name '" + name + "'.");
            new Translator(this, db).Select(vb.SelectStatement.QueryExpression, null);   // checks the body as SQL Server does
            E.SetObject(db, name, "V", TextOf(vb));
        }

        void CreateRoutine(TSqlStatement st, SchemaObjectName n, string type, bool create, bool alter)
        {
            string db = n.DatabaseIdentifier == null ? F.Db : E.EnsureDb(n.DatabaseIdentifier.Value), name = n.BaseIdentifier.Value;
            bool exists = E.GetObject(db, name, type) != null;
            if (create && exists) throw new TsqlError(2714, "There is already an object named '" + name + "' in the database.");
            if (alter && !exists) throw new TsqlError(208, "Invalid object name '" + name + "'.");
            E.SetObject(db, name, type, TextOf(st));
        }

        void DropObjects(DropObjectsStatement d)
        {
            string type = d is DropProcedureStatement ? "P" : d is DropFunctionStatement ? "FN" : d is DropViewStatement ? "V" : null;
            if (type == null) throw NotSupported(d);
            foreach (var n in d.Objects)
            {
                string db = n.DatabaseIdentifier == null ? F.Db : E.DbName(n.DatabaseIdentifier.Value) ?? F.Db;
                if (E.GetObject(db, n.BaseIdentifier.Value, type) == null)
                {
                    if (d.IsIfExists) continue;
                    throw new TsqlError(3701, "Cannot drop the " + (type == "P" ? "procedure" : type == "V" ? "view" : "function") + " '" + Translator.NameText(n) + "', because it does not exist or you do not have permission.");
                }
                E.SetObject(db, n.BaseIdentifier.Value, type, null);
            }
        }

        void CreateIndex(CreateIndexStatement ci)
        {
            var t = new Translator(this).ResolveTable(ci.OnName);
            if (t.IsView || t.IsSystem) throw NotSupported(ci);
            string tbl = t.IsTemp ? t.Sql.Split('.')[1].Trim('"') : t.Name;
            // A WHERE filter and INCLUDE columns are ignored. A filtered UNIQUE index therefore
            // forbids duplicates among all rows, not only among the rows the filter selects.
            E.Exec("CREATE " + (ci.Unique ? "UNIQUE " : "") + "INDEX " + Engine.Q(t.Schema) + "." + Engine.Q(t.Name + "$" + ci.Name.Value) + " ON " + Engine.Q(tbl)
                + " (" + string.Join(", ", ci.Columns.Select(c => Engine.Q(c.Column.MultiPartIdentifier.Identifiers.Last().Value) + (c.SortOrder == SortOrder.Descending ? " DESC" : ""))) + ")");
            E.Invalidate();
        }

        static string TextOf(TSqlFragment f)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex; i++) sb.Append(f.ScriptTokenStream[i].Text);
            return sb.ToString();
        }

        /// <summary>A stored view, procedure or function, parsed (cached until the catalog changes).</summary>
        public TSqlStatement ParsedObject(string db, string name, string type)
        {
            string key = type + "|" + db + "|" + name;
            if (E.ParsedCache.TryGetValue(key, out var o)) return (TSqlStatement)o;
            if (!E.DbExists(db)) return null;
            var def = E.GetObject(db, name, type);
            if (def == null) return null;
            var parser = new TSql160Parser(true);
            var script = parser.Parse(new StringReader(def), out IList<ParseError> errors) as TSqlScript;
            if (errors.Count > 0) throw new TsqlError(102, errors[0].Message);
            var st = script.Batches[0].Statements[0];
            E.ParsedCache[key] = st;
            return st;
        }

        // ---------- RAISERROR ----------
        void RaiseError(RaiseErrorStatement re)
        {
            var first = EvalClr(re.FirstParameter, Types.NVarChar(4000));
            int sev = Convert.ToInt32(EvalClr(re.SecondParameter, Types.Int)), state = Convert.ToInt32(EvalClr(re.ThirdParameter, Types.Int));
            int number = 50000; string msg;
            // A numeric message id gives "Error N." here. SQL Server looks it up in sys.messages
            // and raises error 18054 when it is not there.
            if (re.FirstParameter is IntegerLiteral || first is int) { number = Convert.ToInt32(first); msg = "Error " + number + "."; }
            else msg = Convert.ToString(first);
            var args = re.OptionalParameters.Select(p => EvalClr(p, Types.NVarChar(4000))).ToList();
            int ai = 0;
            // Flags, width and precision are matched but not applied, and %x and %o print decimal.
            // SQL Server formats them as printf does.
            msg = Regex.Replace(msg, @"%[-+ 0#]*\d*(\.\d+)?(I64|h|l)?([sdiuoxX%])", m =>
            {
                if (m.Groups[3].Value == "%") return "%";
                return ai < args.Count ? (args[ai++] is DBNull ? "(null)" : Convert.ToString(args[ai - 1], System.Globalization.CultureInfo.InvariantCulture)) : "(null)";
            });
            if (sev <= 10) { sink.Info(msg); return; }
            throw new TsqlError(number, msg, (byte)Math.Min(sev, 25), (byte)Math.Max(0, Math.Min(state, 255)));
        }

        // ---------- EXEC, procedures and functions ----------
        sealed class Arg { public string Name; public object Value; public SqlType Type; public bool Output; public bool Default; }

        void RunExecute(ExecuteStatement es)
        {
            var spec = es.ExecuteSpecification;
            switch (spec.ExecutableEntity)
            {
                case ExecutableProcedureReference pr:
                    {
                        string name; SchemaObjectName n = pr.ProcedureReference.ProcedureReference?.Name;
                        if (n != null) name = n.BaseIdentifier.Value;
                        else { name = Convert.ToString(EvalClr(pr.ProcedureReference.ProcedureVariable, Types.NVarChar(776))); n = ProcName(name); name = n.BaseIdentifier.Value; }
                        var args = pr.Parameters.Select(p =>
                        {
                            var a = new Arg { Name = p.Variable?.Name, Output = p.IsOutput };
                            if (p.ParameterValue is DefaultLiteral) a.Default = true;
                            else { var (v, t) = Eval(p.ParameterValue); a.Type = t; a.Value = Types.FromStorage(v, t, S.DateFormat); }
                            return a;
                        }).ToList();
                        int status;
                        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) status = ExecSql(args);
                        else
                        {
                            var ps = args.Select(a => new Param { Name = a.Name, Value = a.Value, Type = a.Type, IsOutput = a.Output }).ToList();
                            if (SystemObjects.RunProc(this, name, n.DatabaseIdentifier?.Value, ps, sink)) status = 0;
                            else
                            {
                                string db = n.DatabaseIdentifier == null ? F.Db : E.DbName(n.DatabaseIdentifier.Value) ?? throw new TsqlError(911, "Database '" + n.DatabaseIdentifier.Value + "' does not exist.");
                                status = CallProc(db, name, args);
                            }
                        }
                        for (int i = 0; i < args.Count; i++)
                            if (args[i].Output && pr.Parameters[i].ParameterValue is VariableReference vr)
                            {
                                var v = GetVar(vr.Name);
                                v.Value = Functions.ConvertValue(args[i].Value, args[i].Type, v.Type, 0, S.DateFormat);
                            }
                        if (spec.Variable != null) GetVar(spec.Variable.Name).Value = status;
                        break;
                    }
                case ExecutableStringList sl:
                    {
                        string sql = string.Concat(sl.Strings.Select(s => Convert.ToString(EvalClr(s, Types.NVarChar(-1)))));
                        Nested(sql, new List<Arg>(), new List<(string, SqlType)>());
                        break;
                    }
                default: throw NotSupported(spec.ExecutableEntity);
            }
        }

        /// <summary>EXEC sp_executesql @stmt, N'@a int, @b nvarchar(10) OUTPUT', @a = 1, @b = @x OUTPUT.</summary>
        int ExecSql(List<Arg> args)
        {
            if (args.Count == 0 || args[0].Value is DBNull) return 0;
            string sql = Convert.ToString(args[0].Value);
            var decls = new List<(string, SqlType)>();
            if (args.Count > 1 && !(args[1].Value is DBNull) && Convert.ToString(args[1].Value).Trim().Length > 0)
            {
                string d = Regex.Replace(Convert.ToString(args[1].Value), @"\b(OUTPUT|OUT|READONLY)\b", "", RegexOptions.IgnoreCase);
                var sts = Parse("DECLARE " + d, report: false);
                if (sts == null || !(sts[0] is DeclareVariableStatement dv)) throw new TsqlError(102, "Incorrect syntax near '" + d + "'.");
                decls = dv.Declarations.Select(x => (x.VariableName.Value, Translator.TypeOf(x.DataType, 1))).ToList();
            }
            Nested(sql, args.Skip(2).ToList(), decls);
            return 0;
        }

        void Nested(string sql, List<Arg> args, List<(string Name, SqlType Type)> decls)
        {
            var saved = F;
            var frame = new Frame { Db = F.Db };
            for (int i = 0; i < decls.Count; i++)
            {
                var a = args.FirstOrDefault(x => string.Equals(x.Name, decls[i].Name, StringComparison.OrdinalIgnoreCase)) ?? (i < args.Count && args[i].Name == null ? args[i] : null);
                var v = new Var { Type = decls[i].Type };
                if (a != null && !a.Default) v.Value = Functions.ConvertValue(a.Value, a.Type, v.Type, 0, S.DateFormat);
                frame.Vars[decls[i].Name] = v;
            }
            var sts = Parse(sql);
            if (sts == null) return;
            // #temp tables and table variables created in this nested frame are never dropped
            // here. In SQL Server, they end with the EXEC or sp_executesql that made them.
            Depth++; F = frame;
            try { RunList(sts); }
            catch (ReturnSignal) { }
            finally { F = saved; Depth--; }
            for (int i = 0; i < decls.Count; i++)
            {
                var a = args.FirstOrDefault(x => string.Equals(x.Name, decls[i].Name, StringComparison.OrdinalIgnoreCase)) ?? (i < args.Count && args[i].Name == null ? args[i] : null);
                if (a != null && a.Output) { a.Value = frame.Vars[decls[i].Name].Value; a.Type = decls[i].Type; }
            }
        }

        int CallProc(string db, string name, List<Arg> args)
        {
            var body = ParsedObject(db, name, "P") as ProcedureStatementBody ?? throw new TsqlError(2812, "Could not find stored procedure '" + name + "'.");
            string pname = body.ProcedureReference.Name.BaseIdentifier.Value;
            var frame = new Frame { Db = db };
            var bound = new Dictionary<int, Arg>();
            for (int i = 0; i < args.Count; i++)
            {
                int idx = args[i].Name == null ? i : body.Parameters.ToList().FindIndex(p => string.Equals(p.VariableName.Value, args[i].Name, StringComparison.OrdinalIgnoreCase));
                if (idx < 0 || idx >= body.Parameters.Count)
                    throw new TsqlError(8145, (args[i].Name ?? "Parameter " + (i + 1)) + " is not a parameter for procedure " + pname + ".");
                bound[idx] = args[i];
            }
            if (Depth >= 32) throw new TsqlError(217, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).");
            var saved = F; F = frame; Depth++;
            int status = 0;
            try
            {
                for (int i = 0; i < body.Parameters.Count; i++)
                {
                    var p = body.Parameters[i];
                    var v = new Var { Type = Translator.TypeOf(p.DataType, 1) };
                    frame.Vars[p.VariableName.Value] = v;
                    if (bound.TryGetValue(i, out var a) && !a.Default) v.Value = Functions.ConvertValue(a.Value, a.Type, v.Type, 0, S.DateFormat);
                    else if (p.Value != null) Assign(v, p.Value);
                    else if (!(bound.ContainsKey(i) && p.Modifier == ParameterModifier.Output))
                        throw new TsqlError(201, "Procedure or function '" + pname + "' expects parameter '" + p.VariableName.Value + "', which was not supplied.");
                }
                try { RunList(body.StatementList?.Statements ?? new List<TSqlStatement>()); }
                catch (ReturnSignal r) { status = r.Value == null || r.Value is DBNull ? 0 : Convert.ToInt32(Types.FromStorage(r.Value, Types.Int)); }
                foreach (var kv in bound)
                    if (kv.Value.Output) { var v = frame.Vars[body.Parameters[kv.Key].VariableName.Value]; kv.Value.Value = v.Value; kv.Value.Type = v.Type; }
            }
            finally
            {
                DropTableVars(frame);
                foreach (var t in frame.Temps)
                    if (S.Temps.TryGetValue(t, out var sn)) { E.Exec("DROP TABLE IF EXISTS temp." + Engine.Q(sn)); S.Temps.Remove(t); E.Invalidate(); }
                F = saved; Depth--;
            }
            return status;
        }

        /// <summary>A scalar user function called from SQLite: arguments and result are SQLite values.</summary>
        public object CallFunction(string db, string name, object[] args)
        {
            var fn = ParsedObject(db, name, "FN") as FunctionStatementBody ?? throw new TsqlError(4121, "Cannot find the user-defined function '" + name + "'.");
            var rt = Translator.TypeOf(((ScalarFunctionReturnType)fn.ReturnType).DataType, 1);
            if (args.Length != fn.Parameters.Count)
                throw new TsqlError(args.Length > fn.Parameters.Count ? 8144 : 313, "An insufficient number of arguments were supplied for the procedure or function dbo." + name + ".");
            var frame = new Frame { Db = db };
            for (int i = 0; i < args.Length; i++)
            {
                var t = Translator.TypeOf(fn.Parameters[i].DataType, 1);
                frame.Vars[fn.Parameters[i].VariableName.Value] = new Var { Type = t, Value = Types.FromStorage(args[i], t, S.DateFormat) };
            }
            if (Depth >= 32) throw new TsqlError(217, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).");
            var saved = F; var savedRows = S.RowCount; F = frame; Depth++;
            var savedSink = sink; sink = new CaptureSink();
            int savedTry = tryDepth; tryDepth = 1;   // an error ends the function
            try
            {
                RunList(fn.StatementList.Statements);
                return DBNull.Value;
            }
            catch (ReturnSignal r)
            {
                if (r.Value == null || r.Value is DBNull) return DBNull.Value;
                return Types.ToStorage(Functions.ConvertValue(Types.FromStorage(r.Value, r.Type ?? rt, S.DateFormat), r.Type ?? rt, rt, 0, S.DateFormat));
            }
            finally { F = saved; Depth--; sink = savedSink; tryDepth = savedTry; S.RowCount = savedRows; }
        }

        /// <summary>INSERT … EXEC: the procedure's result sets become rows.</summary>
        void InsertExec(InsertSpecification ins, ExecuteInsertSource ex)
        {
            var capture = new CaptureSink();
            var saved = sink; sink = capture;
            try { RunExecute(new ExecuteStatement { ExecuteSpecification = ex.Execute }); }
            finally { sink = saved; }
            var rows = capture.Rows; if (capture.Types == null) return;
            Dml(translator => { var sql = translator.InsertRows(ins, rows, capture.Types, out var t); return (new List<string> { sql }, t); });
        }

        sealed class CaptureSink : IResultSink
        {
            public List<object[]> Rows = new List<object[]>(); public List<SqlType> Types;
            public void ResultSet(IReadOnlyList<ColumnInfo> columns, IEnumerable<object[]> rows, bool browse)
            {
                Types = Types ?? columns.Where(c => !c.Hidden).Select(c => c.Type).ToList();
                // Result sets after the first are cut or padded to its column count. SQL Server
                // fails when any result set does not match the target.
                Rows.AddRange(rows.Select(r => r.Take(Types.Count).ToArray()));
            }
            public void RowsAffected(long count) { }
            public void Error(int number, byte severity, string message) => throw new TsqlError(number, message, severity);
            public void Info(string message) { }
            public void ReturnStatus(int status) { }
            public void OutputParam(Param p) { }
        }

        /// <summary>OBJECT_ID: an id for a table, view, procedure or function that exists, else NULL.</summary>
        public object ObjectId(string name, string type)
        {
            var parts = Functions.SplitName(name);
            if (parts == null) return DBNull.Value;
            // The schema part is ignored, so OBJECT_ID('s.t') finds t in any schema. SQL Server
            // matches the schema.
            string bn = parts[parts.Length - 1], db = parts.Length >= 3 && parts[parts.Length - 3].Length > 0 ? parts[parts.Length - 3] : F.Db;
            if (bn.StartsWith("#"))
                return S.Temps.TryGetValue(bn, out var tn) && E.FindTable(null, bn, tn) != null ? (object)SystemObjects.Id("tempdb", tn) : DBNull.Value;
            if (!E.DbExists(db)) return DBNull.Value;
            db = E.DbName(db);
            string found = null;
            if ((type == null || type.Trim().Equals("U", StringComparison.OrdinalIgnoreCase)) && E.FindTable(db, bn) != null) found = E.FindTable(db, bn).Name;
            foreach (var k in new[] { "V", "P", "FN" })
                if (found == null && (type == null || type.Trim().Equals(k, StringComparison.OrdinalIgnoreCase)) && E.GetObject(db, bn, k) != null) found = bn;
            if (found == null && (type == null || type.Trim().Equals("PK", StringComparison.OrdinalIgnoreCase)))
                foreach (var r in E.Objects(db, "K")) if (string.Equals((string)r[1], bn, StringComparison.OrdinalIgnoreCase)) found = bn;
            return found == null ? DBNull.Value : (object)SystemObjects.Id(db, found);
        }
    }
}
