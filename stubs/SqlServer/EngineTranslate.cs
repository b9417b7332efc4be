// Stand-in for SQL Server (not the real product): turns ScriptDom's T-SQL tree into SQLite SQL. Every
// expression is translated with its SQL Server type, so that + concatenates or adds, dates compare as dates,
// text compares without regard to case (collation CI), and result columns report their declared types.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    sealed class Expr
    {
        public string Sql; public SqlType Type; public ColDef Col;
        public Expr(string sql, SqlType type, ColDef col = null) { Sql = sql; Type = type; Col = col; }
    }

    sealed class Source { public string Alias; public TableDef Table; public List<ColDef> Cols; }

    sealed class Scope
    {
        public readonly List<Source> Sources = new List<Source>();
        public Scope Outer;
        public List<OutCol> Outputs;
    }

    sealed class OutCol
    {
        public string Name, Sql, SqlName; public SqlType Type; public ColDef Src; public bool Hidden;
        public string AssignVar;   // SELECT @v = expr
    }

    sealed class Query { public string Sql; public List<OutCol> Cols; }

    sealed class Translator
    {
        readonly Runner R;
        readonly Engine E;
        readonly Session S;
        public readonly string Db;
        public readonly Dictionary<string, object> Params = new Dictionary<string, object>();
        readonly Dictionary<string, string> varParams = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static long nextParam;

        public Engine R_Engine => E;

        public Translator(Runner r, string db = null) { R = r; E = r.E; S = r.S; Db = db ?? r.F.Db; }

        static string Q(string s) => Engine.Q(s);
        public static string Lit(string s) => "'" + s.Replace("'", "''") + "'";
        static TsqlError NotSupported(TSqlFragment f) => new TsqlError(40000, "The stand-in for SQL Server does not support " + f.GetType().Name.Replace("Expression", "").Replace("Statement", "") + " here.");

        // ---------- names ----------
        public static string NameText(SchemaObjectName n) => string.Join(".", n.Identifiers.Select(i => i.Value));

        public TableDef ResolveTable(SchemaObjectName n)
        {
            string name = n.BaseIdentifier.Value, schema = n.SchemaIdentifier?.Value, db = n.DatabaseIdentifier?.Value;
            if (name.StartsWith("#"))
            {
                if (S.Temps.TryGetValue(name, out var tn)) { var tt = E.FindTable(null, name, tn); if (tt != null) return tt; }
                throw new TsqlError(208, "Invalid object name '" + name + "'.");
            }
            var sys = SystemObjects.Find(this, db ?? Db, schema, name);
            if (sys != null) return sys;
            if (db != null && !E.DbExists(db)) db = E.EnsureDb(db);
            db = db == null ? Db : E.DbName(db);
            var t = E.FindTable(db, name) ?? View(db, name);
            if (t == null) throw new TsqlError(208, "Invalid object name '" + NameText(n) + "'.");
            return t;
        }

        TableDef View(string db, string name)
        {
            string key = "V|" + db + "|" + name;
            if (E.Cache.TryGetValue(key, out var cached)) return cached;
            var body = R.ParsedObject(db, name, "V") as ViewStatementBody;
            if (body == null) return null;
            var translator = new Translator(R, db);
            var q = translator.Select(body.SelectStatement.QueryExpression, null);
            foreach (var p in translator.Params) Params[p.Key] = p.Value;
            var t = new TableDef { Db = db, Name = body.SchemaObjectName.BaseIdentifier.Value, IsView = true, Sql = "(" + q.Sql + ")" };
            for (int i = 0; i < q.Cols.Count; i++)
            {
                string cn = body.Columns.Count > i ? body.Columns[i].Value : q.Cols[i].Name;
                t.Cols.Add(new ColDef { Name = cn, Type = q.Cols[i].Type, BaseTable = t.Name, BaseColumn = cn });
            }
            // the view's columns are named by the view; rename them in its SQL
            if (body.Columns.Count > 0 || q.Cols.Any(c => c.SqlName != c.Name))
                t.Sql = "(SELECT " + string.Join(", ", q.Cols.Select((c, i) => Q(c.SqlName) + " AS " + Q(t.Cols[i].Name))) + " FROM (" + q.Sql + "))";
            if (translator.Params.Count == 0) E.Cache[key] = t;
            return t;
        }

        // ---------- FROM ----------
        string TableRef(TableReference tr, Scope sc)
        {
            switch (tr)
            {
                case NamedTableReference n:
                    {
                        // TABLESAMPLE is rejected here, while SQL Server accepts it on a table in
                        // FROM.
                        if (n.TableSampleClause != null) throw NotSupported(n);
                        var t = ResolveTable(n.SchemaObject);
                        string alias = n.Alias?.Value ?? n.SchemaObject.BaseIdentifier.Value;
                        sc.Sources.Add(new Source { Alias = alias, Table = t, Cols = t.Cols });
                        return t.Sql + " AS " + Q(alias);
                    }
                case VariableTableReference vt:
                    {
                        var t = TableVar(vt.Variable.Name);
                        string alias = vt.Alias?.Value ?? vt.Variable.Name;
                        sc.Sources.Add(new Source { Alias = alias, Table = t, Cols = t.Cols });
                        return t.Sql + " AS " + Q(alias);
                    }
                case QueryDerivedTable d:
                    {
                        var q = Select(d.QueryExpression, sc.Outer);
                        var src = new Source { Alias = d.Alias.Value, Cols = new List<ColDef>() };
                        string sql = q.Sql;
                        if (d.Columns.Count > 0 || q.Cols.Any(c => c.SqlName != c.Name))
                            sql = "SELECT " + string.Join(", ", q.Cols.Select((c, i) => Q(c.SqlName) + " AS " + Q(d.Columns.Count > i ? d.Columns[i].Value : c.Name))) + " FROM (" + q.Sql + ")";
                        for (int i = 0; i < q.Cols.Count; i++)
                        {
                            var c = q.Cols[i];
                            src.Cols.Add(new ColDef { Name = d.Columns.Count > i ? d.Columns[i].Value : c.Name, Type = c.Type, BaseTable = c.Src?.BaseTable, BaseColumn = c.Src?.BaseColumn, Key = c.Src?.Key ?? false, Identity = c.Src?.Identity ?? false });
                        }
                        sc.Sources.Add(src);
                        return "(" + sql + ") AS " + Q(src.Alias);
                    }
                case InlineDerivedTable v:
                    {
                        var src = new Source { Alias = v.Alias.Value, Cols = new List<ColDef>() };
                        var rows = v.RowValues.Select(r => r.ColumnValues.Select(c => Scalar(c, new Scope { Outer = sc.Outer })).ToList()).ToList();
                        int n = rows[0].Count;
                        for (int i = 0; i < n; i++)
                        {
                            SqlType t = null; foreach (var r in rows) t = Types.Common(t, r[i].Type);
                            src.Cols.Add(new ColDef { Name = v.Columns.Count > i ? v.Columns[i].Value : "column" + (i + 1), Type = t });
                        }
                        sc.Sources.Add(src);
                        return "(" + string.Join(" UNION ALL ", rows.Select(r => "SELECT " + string.Join(", ", r.Select((e, i) => e.Sql + " AS " + Q(src.Cols[i].Name))))) + ") AS " + Q(src.Alias);
                    }
                case QualifiedJoin j:
                    {
                        string left = TableRef(j.FirstTableReference, sc);
                        string right = TableRef(j.SecondTableReference, sc);
                        if (j.SecondTableReference is JoinTableReference) right = "(" + right + ")";
                        string kind = j.QualifiedJoinType == QualifiedJoinType.Inner ? " JOIN " : j.QualifiedJoinType == QualifiedJoinType.LeftOuter ? " LEFT JOIN "
                            : j.QualifiedJoinType == QualifiedJoinType.RightOuter ? " RIGHT JOIN " : " FULL JOIN ";
                        return left + kind + right + " ON " + Bool(j.SearchCondition, sc);
                    }
                case UnqualifiedJoin u:
                    {
                        if (u.UnqualifiedJoinType != UnqualifiedJoinType.CrossJoin) throw NotSupported(u);
                        string left = TableRef(u.FirstTableReference, sc), right = TableRef(u.SecondTableReference, sc);
                        if (u.SecondTableReference is JoinTableReference) right = "(" + right + ")";
                        return left + " CROSS JOIN " + right;
                    }
                case JoinParenthesisTableReference p:
                    return "(" + TableRef(p.Join, sc) + ")";
                default:
                    throw NotSupported(tr);
            }
        }

        List<Source> FindSources(Scope sc, string qual) =>
            sc.Sources.Where(s => string.Equals(s.Alias, qual, StringComparison.OrdinalIgnoreCase)
                || s.Table != null && string.Equals(s.Table.Name, qual, StringComparison.OrdinalIgnoreCase)).ToList();

        Expr Column(ColumnReferenceExpression c, Scope sc)
        {
            var ids = c.MultiPartIdentifier.Identifiers;
            string col = ids[ids.Count - 1].Value, qual = ids.Count > 1 ? ids[ids.Count - 2].Value : null;
            bool qualFound = false;
            for (var s = sc; s != null; s = s.Outer)
            {
                var matches = new List<(Source, ColDef)>();
                foreach (var src in qual == null ? s.Sources : FindSources(s, qual))
                {
                    qualFound = true;
                    var cd = src.Cols.FirstOrDefault(x => string.Equals(x.Name, col, StringComparison.OrdinalIgnoreCase));
                    if (cd != null) matches.Add((src, cd));
                }
                if (matches.Count > 1 && qual == null && matches.Select(m => m.Item1).Distinct().Count() > 1)
                    throw new TsqlError(209, "Ambiguous column name '" + col + "'.");
                if (matches.Count > 0) return new Expr(Q(matches[0].Item1.Alias) + "." + Q(matches[0].Item2.Name), matches[0].Item2.Type, matches[0].Item2);
                if (qual != null && qualFound) break;
            }
            if (qual != null && !qualFound)
                throw new TsqlError(4104, "The multi-part identifier \"" + string.Join(".", ids.Select(i => i.Value)) + "\" could not be bound.");
            throw new TsqlError(207, "Invalid column name '" + col + "'.");
        }

        // ---------- queries ----------
        /// <summary>A query. positional: name every output column __c0, __c1… (for INSERT … SELECT).</summary>
        public Query Select(QueryExpression qe, Scope outer, bool positional = false, bool browse = false)
        {
            Query q;
            switch (qe)
            {
                case QuerySpecification spec: q = Spec(spec, outer, positional, browse); break;
                case QueryParenthesisExpression p:
                    q = Select(p.QueryExpression, outer, positional, browse);
                    break;
                case BinaryQueryExpression b:
                    {
                        var l = Select(b.FirstQueryExpression, outer, positional); var r = Select(b.SecondQueryExpression, outer, positional);
                        if (l.Cols.Count != r.Cols.Count) throw new TsqlError(205, "All queries combined using a UNION, INTERSECT or EXCEPT operator must have an equal number of expressions in their target lists.");
                        string op = b.BinaryQueryExpressionType == BinaryQueryExpressionType.Union ? (b.All ? " UNION ALL " : " UNION ")
                            : b.BinaryQueryExpressionType == BinaryQueryExpressionType.Except ? " EXCEPT " : " INTERSECT ";
                        string Side(Query s, QueryExpression e) => e.OrderByClause != null || e is QuerySpecification qs && qs.TopRowFilter != null || e is QueryParenthesisExpression ? "SELECT * FROM (" + s.Sql + ")" : s.Sql;
                        var cols = l.Cols.Select((c, i) => new OutCol { Name = c.Name, SqlName = c.SqlName, Type = Types.Common(c.Type, r.Cols[i].Type), Src = c.Src }).ToList();
                        q = new Query { Sql = Side(l, b.FirstQueryExpression) + op + Side(r, b.SecondQueryExpression), Cols = cols };
                        break;
                    }
                default: throw NotSupported(qe);
            }
            if (qe.OrderByClause != null && !(qe is QuerySpecification))
            {
                var items = qe.OrderByClause.OrderByElements.Select(o =>
                {
                    int pos;
                    if (o.Expression is IntegerLiteral il) pos = int.Parse(il.Value);
                    else if (o.Expression is ColumnReferenceExpression cr)
                    {
                        string n = cr.MultiPartIdentifier.Identifiers.Last().Value;
                        pos = q.Cols.FindIndex(c => string.Equals(c.Name, n, StringComparison.OrdinalIgnoreCase)) + 1;
                        if (pos == 0) throw new TsqlError(207, "Invalid column name '" + n + "'.");
                    }
                    else throw new TsqlError(104, "ORDER BY items must appear in the select list if the statement contains a UNION, INTERSECT or EXCEPT operator.");
                    return pos + (o.SortOrder == SortOrder.Descending ? " DESC" : "");
                });
                q.Sql += " ORDER BY " + string.Join(", ", items);
            }
            if (qe.OffsetClause != null)
                q.Sql += " LIMIT " + Scalar(qe.OffsetClause.FetchExpression, new Scope()).Sql + " OFFSET " + Scalar(qe.OffsetClause.OffsetExpression, new Scope()).Sql;
            return q;
        }

        Query Spec(QuerySpecification q, Scope outer, bool positional, bool browse)
        {
            var sc = new Scope { Outer = outer };
            string from = q.FromClause == null ? "" : " FROM " + string.Join(", ", q.FromClause.TableReferences.Select(t => TableRef(t, sc)));
            var outs = new List<OutCol>();
            foreach (var el in q.SelectElements)
            {
                switch (el)
                {
                    case SelectStarExpression st:
                        {
                            if (sc.Sources.Count == 0) throw new TsqlError(263, "Must specify table to select from.");
                            var srcs = st.Qualifier == null ? sc.Sources : FindSources(sc, st.Qualifier.Identifiers.Last().Value);
                            if (srcs.Count == 0) throw new TsqlError(4104, "The multi-part identifier \"" + string.Join(".", st.Qualifier.Identifiers.Select(i => i.Value)) + "\" could not be bound.");
                            foreach (var s in srcs) foreach (var c in s.Cols)
                                    outs.Add(new OutCol { Name = c.Name, Type = c.Type, Src = c, Sql = Q(s.Alias) + "." + Q(c.Name) });
                            break;
                        }
                    case SelectScalarExpression ss:
                        {
                            var e = Scalar(ss.Expression, sc);
                            string name = ss.ColumnName != null ? ss.ColumnName.Value : e.Col?.Name ?? "";
                            outs.Add(new OutCol { Name = name, Type = e.Type, Src = e.Col, Sql = e.Sql });
                            break;
                        }
                    case SelectSetVariable sv:
                        {
                            var e = Scalar(sv.Expression, sc);
                            if (sv.AssignmentKind != AssignmentKind.Equals) e = Compound(VarExpr(sv.Variable.Name), sv.AssignmentKind, e);
                            outs.Add(new OutCol { Name = "", Type = e.Type, Sql = e.Sql, AssignVar = sv.Variable.Name });
                            break;
                        }
                    default: throw NotSupported(el);
                }
            }
            sc.Outputs = outs;
            string where = q.WhereClause == null ? "" : " WHERE " + Bool(q.WhereClause.SearchCondition, sc);
            string group = "";
            if (q.GroupByClause != null)
                group = " GROUP BY " + string.Join(", ", q.GroupByClause.GroupingSpecifications.Select(g =>
                    g is ExpressionGroupingSpecification eg ? Scalar(eg.Expression, sc).Sql : throw NotSupported(g)));
            string having = q.HavingClause == null ? "" : " HAVING " + Bool(q.HavingClause.SearchCondition, sc);
            if (browse && q.GroupByClause == null && q.UniqueRowFilter != UniqueRowFilter.Distinct)
                foreach (var s in sc.Sources.Where(s => s.Table != null && !s.Table.IsView && !s.Table.IsSystem))
                    foreach (var k in s.Cols.Where(c => c.Key))
                        if (!outs.Any(o => o.Src == k))
                            outs.Add(new OutCol { Name = k.Name, Type = k.Type, Src = k, Sql = Q(s.Alias) + "." + Q(k.Name), Hidden = true });
            var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < outs.Count; i++)
                outs[i].SqlName = !positional && outs[i].Name.Length > 0 && used.Add(outs[i].Name) ? outs[i].Name : "__c" + i;
            string order = "";
            if (q.OrderByClause != null)
                order = " ORDER BY " + string.Join(", ", q.OrderByClause.OrderByElements.Select(o => OrderItem(o, sc, outs)));
            string limit = "";
            if (q.TopRowFilter != null)
            {
                // TOP … PERCENT is rejected here, while SQL Server returns that share of the rows.
                if (q.TopRowFilter.Percent) throw NotSupported(q.TopRowFilter);
                limit = " LIMIT " + Scalar(q.TopRowFilter.Expression, sc).Sql;
            }
            string cols = string.Join(", ", outs.Select(o => o.Sql + " AS " + Q(o.SqlName)));
            return new Query
            {
                Sql = "SELECT " + (q.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + cols + from + where + group + having + order + limit,
                Cols = outs
            };
        }

        string OrderItem(ExpressionWithSortOrder o, Scope sc, List<OutCol> outs)
        {
            string dir = o.SortOrder == SortOrder.Descending ? " DESC" : "";
            if (o.Expression is IntegerLiteral il) return il.Value + dir;
            if (o.Expression is ColumnReferenceExpression cr && cr.MultiPartIdentifier.Identifiers.Count == 1)
            {
                var m = outs.FirstOrDefault(x => !x.Hidden && string.Equals(x.Name, cr.MultiPartIdentifier.Identifiers[0].Value, StringComparison.OrdinalIgnoreCase));
                if (m != null) return Q(m.SqlName) + dir;
            }
            var e = Scalar(o.Expression, sc);
            return e.Sql + (Types.IsString(e.Type) && e.Col == null ? " COLLATE CI" : "") + dir;
        }

        // ---------- predicates ----------
        public string Bool(BooleanExpression b, Scope sc)
        {
            switch (b)
            {
                case BooleanBinaryExpression bb:
                    return "(" + Bool(bb.FirstExpression, sc) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + Bool(bb.SecondExpression, sc) + ")";
                case BooleanNotExpression n: return "NOT (" + Bool(n.Expression, sc) + ")";
                case BooleanParenthesisExpression p: return "(" + Bool(p.Expression, sc) + ")";
                case BooleanComparisonExpression c:
                    {
                        string op;
                        switch (c.ComparisonType)
                        {
                            case BooleanComparisonType.Equals: op = "="; break;
                            case BooleanComparisonType.GreaterThan: op = ">"; break;
                            case BooleanComparisonType.LessThan: op = "<"; break;
                            case BooleanComparisonType.GreaterThanOrEqualTo: case BooleanComparisonType.NotLessThan: op = ">="; break;
                            case BooleanComparisonType.LessThanOrEqualTo: case BooleanComparisonType.NotGreaterThan: op = "<="; break;
                            case BooleanComparisonType.NotEqualToBrackets: case BooleanComparisonType.NotEqualToExclamation: op = "<>"; break;
                            default: throw NotSupported(c);
                        }
                        return Compare(Scalar(c.FirstExpression, sc), op, Scalar(c.SecondExpression, sc));
                    }
                case BooleanIsNullExpression n: return Scalar(n.Expression, sc).Sql + (n.IsNot ? " IS NOT NULL" : " IS NULL");
                case LikePredicate l:
                    {
                        var a = Scalar(l.FirstExpression, sc); var p = Scalar(l.SecondExpression, sc);
                        string s = Text(a) + (l.NotDefined ? " NOT LIKE " : " LIKE ") + Text(p);
                        if (l.EscapeExpression != null) s += " ESCAPE " + Scalar(l.EscapeExpression, sc).Sql;
                        return s;
                    }
                case InPredicate inp:
                    {
                        var a = Scalar(inp.Expression, sc);
                        string not = inp.NotDefined ? " NOT IN " : " IN ";
                        if (inp.Subquery != null)
                        {
                            var q = Select(inp.Subquery.QueryExpression, sc);
                            return Side(a, q.Cols[0].Type) + not + "(" + q.Sql + ")";
                        }
                        var vals = inp.Values.Select(v => Scalar(v, sc)).ToList();
                        return Side(a, vals.Select(v => v.Type).FirstOrDefault(t => t != null)) + not + "(" + string.Join(", ", vals.Select(v => Side(v, a.Type, false))) + ")";
                    }
                case BooleanTernaryExpression t:
                    {
                        var a = Scalar(t.FirstExpression, sc); var lo = Scalar(t.SecondExpression, sc); var hi = Scalar(t.ThirdExpression, sc);
                        string s = "(" + Compare(a, ">=", lo) + " AND " + Compare(a, "<=", hi) + ")";
                        return t.TernaryExpressionType == BooleanTernaryExpressionType.Between ? s : "NOT " + s;
                    }
                case ExistsPredicate ex: return "EXISTS (" + Select(ex.Subquery.QueryExpression, sc).Sql + ")";
                case SubqueryComparisonPredicate sq:
                    {
                        var a = Scalar(sq.Expression, sc); var q = Select(sq.Subquery.QueryExpression, sc, positional: true);
                        string op = sq.ComparisonType == BooleanComparisonType.Equals ? "=" : sq.ComparisonType == BooleanComparisonType.GreaterThan ? ">"
                            : sq.ComparisonType == BooleanComparisonType.LessThan ? "<" : sq.ComparisonType == BooleanComparisonType.GreaterThanOrEqualTo ? ">="
                            : sq.ComparisonType == BooleanComparisonType.LessThanOrEqualTo ? "<=" : "<>";
                        string cmp = Compare(a, op, new Expr("\"__sq\".\"__c0\"", q.Cols[0].Type));
                        return sq.SubqueryComparisonPredicateType == SubqueryComparisonPredicateType.All
                            ? "NOT EXISTS (SELECT 1 FROM (" + q.Sql + ") AS \"__sq\" WHERE NOT (" + cmp + "))"
                            : "EXISTS (SELECT 1 FROM (" + q.Sql + ") AS \"__sq\" WHERE " + cmp + ")";
                    }
                default: throw NotSupported(b);
            }
        }

        /// <summary>a op b with both sides brought to one type as SQL Server does.</summary>
        string Compare(Expr a, string op, Expr b)
        {
            string l = Side(a, b.Type), r = Side(b, a.Type, false);
            return l + " " + op + " " + r;
        }

        /// <summary>One side of a comparison with the other side of type other.</summary>
        string Side(Expr e, SqlType other, bool collate = true)
        {
            if (Types.IsDate(other) && !Types.IsDate(e.Type) && e.Type != null) return "tsql_dt(" + e.Sql + ")";
            if (Types.IsNumeric(other) && Types.IsString(e.Type)) return "CAST(" + e.Sql + " AS NUMERIC)";
            if (Types.IsString(e.Type) && (other == null || Types.IsString(other) || other.DbType == SqlDbType.UniqueIdentifier)) return e.Sql + (collate ? " COLLATE CI" : "");
            return e.Sql;
        }

        /// <summary>An expression as text (dates as SQL Server prints them).</summary>
        string Text(Expr e) => Types.IsDate(e.Type) ? Cast(e, Types.VarChar(30), 0).Sql : e.Sql;

        // ---------- scalars ----------
        public Expr Scalar(ScalarExpression e, Scope sc)
        {
            switch (e)
            {
                case ColumnReferenceExpression c:
                    if (c.ColumnType != ColumnType.Regular) throw NotSupported(c);
                    return Column(c, sc);
                case IntegerLiteral i:
                    {
                        long v = long.Parse(i.Value, CultureInfo.InvariantCulture);
                        return new Expr(i.Value, v >= int.MinValue && v <= int.MaxValue ? Types.Int : Types.Dec(19, 0));
                    }
                case NumericLiteral n:
                    {
                        string v = n.Value; int dot = v.IndexOf('.');
                        int scale = dot < 0 ? 0 : v.Length - dot - 1, prec = v.Replace(".", "").TrimStart('0').Length;
                        return new Expr(v.StartsWith(".") ? "0" + v : v, Types.Dec(Math.Max(prec, scale + 1), scale));
                    }
                case RealLiteral r: return new Expr(r.Value, Types.Float);
                case MoneyLiteral m: return new Expr(m.Value.TrimStart('$'), Types.T(SqlDbType.Money, 8, 19, 4));
                case StringLiteral s: return Str(s.Value, s.IsNational);
                case NullLiteral _: return new Expr("NULL", null);
                case BinaryLiteral bl:
                    {
                        string hex = bl.Value.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? bl.Value.Substring(2) : bl.Value;
                        if (hex.Length % 2 == 1) hex = "0" + hex;
                        return new Expr("X'" + hex + "'", Types.T(SqlDbType.VarBinary, Math.Max(1, hex.Length / 2)));
                    }
                case VariableReference v: return VarExpr(v.Name);
                case GlobalVariableExpression g: return Global(g.Name);
                case ParenthesisExpression p: { var x = Scalar(p.Expression, sc); return new Expr("(" + x.Sql + ")", x.Type); }
                case UnaryExpression u:
                    {
                        var x = Scalar(u.Expression, sc);
                        if (u.UnaryExpressionType == UnaryExpressionType.Positive) return x;   // a no-op in SQL Server: value, type and column name stay
                        return new Expr((u.UnaryExpressionType == UnaryExpressionType.Negative ? "-" : u.UnaryExpressionType == UnaryExpressionType.BitwiseNot ? "~" : "+") + "(" + x.Sql + ")", x.Type);
                    }
                case BinaryExpression b: return Arith(Scalar(b.FirstExpression, sc), b.BinaryExpressionType, Scalar(b.SecondExpression, sc));
                case FunctionCall f: return Function(f, sc);
                case LeftFunctionCall lf: return StrFn("tsql_left", lf.Parameters, sc);
                case RightFunctionCall rf: return StrFn("tsql_right", rf.Parameters, sc);
                case CastCall cc: return Cast(Scalar(cc.Parameter, sc), TypeOf(cc.DataType, 30), 0);
                // TRY_CAST is translated exactly like CAST. SQL Server's TRY_CAST gives NULL where
                // the conversion fails.
                case TryCastCall tc: return Cast(Scalar(tc.Parameter, sc), TypeOf(tc.DataType, 30), 0);
                case ConvertCall cv: return Cast(Scalar(cv.Parameter, sc), TypeOf(cv.DataType, 30), cv.Style == null ? 0 : ConstInt(cv.Style));
                // TRY_CONVERT is translated exactly like CONVERT. SQL Server's TRY_CONVERT gives
                // NULL where the conversion fails.
                case TryConvertCall tv: return Cast(Scalar(tv.Parameter, sc), TypeOf(tv.DataType, 30), tv.Style == null ? 0 : ConstInt(tv.Style));
                case CoalesceExpression co:
                    {
                        var xs = co.Expressions.Select(x => Scalar(x, sc)).ToList();
                        SqlType t = null; foreach (var x in xs) t = Types.Common(t, x.Type);
                        return new Expr("COALESCE(" + string.Join(", ", xs.Select(x => Coerce(x, t))) + ")", t);
                    }
                case NullIfExpression ni:
                    {
                        var a = Scalar(ni.FirstExpression, sc); var b = Scalar(ni.SecondExpression, sc);
                        return new Expr("CASE WHEN " + Compare(a, "=", b) + " THEN NULL ELSE " + a.Sql + " END", a.Type);
                    }
                case IIfCall iif:
                    {
                        var a = Scalar(iif.ThenExpression, sc); var b = Scalar(iif.ElseExpression, sc); var t = Types.Common(a.Type, b.Type);
                        return new Expr("CASE WHEN " + Bool(iif.Predicate, sc) + " THEN " + Coerce(a, t) + " ELSE " + Coerce(b, t) + " END", t);
                    }
                case SearchedCaseExpression sc2:
                    {
                        var whens = sc2.WhenClauses.Select(w => (Bool(w.WhenExpression, sc), Scalar(w.ThenExpression, sc))).ToList();
                        var els = sc2.ElseExpression == null ? null : Scalar(sc2.ElseExpression, sc);
                        SqlType t = els?.Type; foreach (var w in whens) t = Types.Common(t, w.Item2.Type);
                        return new Expr("CASE" + string.Concat(whens.Select(w => " WHEN " + w.Item1 + " THEN " + Coerce(w.Item2, t))) + (els == null ? "" : " ELSE " + Coerce(els, t)) + " END", t);
                    }
                case SimpleCaseExpression sc3:
                    {
                        var input = Scalar(sc3.InputExpression, sc);
                        var whens = sc3.WhenClauses.Select(w => (Compare(input, "=", Scalar(w.WhenExpression, sc)), Scalar(w.ThenExpression, sc))).ToList();
                        var els = sc3.ElseExpression == null ? null : Scalar(sc3.ElseExpression, sc);
                        SqlType t = els?.Type; foreach (var w in whens) t = Types.Common(t, w.Item2.Type);
                        return new Expr("CASE" + string.Concat(whens.Select(w => " WHEN " + w.Item1 + " THEN " + Coerce(w.Item2, t))) + (els == null ? "" : " ELSE " + Coerce(els, t)) + " END", t);
                    }
                case ScalarSubquery sq:
                    {
                        var q = Select(sq.QueryExpression, sc);
                        if (q.Cols.Count != 1) throw new TsqlError(116, "Only one expression can be specified in the select list when the subquery is not introduced with EXISTS.");
                        return new Expr("(" + q.Sql + ")", q.Cols[0].Type);
                    }
                case ParameterlessCall pc:
                    // Every parameterless call other than CURRENT_TIMESTAMP gives 'dbo' here,
                    // including SYSTEM_USER. In SQL Server, SYSTEM_USER gives the login name.
                    if (pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp) return new Expr("tsql_now()", Types.DateTime);
                    return new Expr("'dbo'", Types.NVarChar(128));
                default: throw NotSupported(e);
            }
        }

        public static Expr Str(string v, bool national) =>
            new Expr(Lit(v), national ? Types.NVarChar(Math.Max(1, v.Length)) : Types.VarChar(Math.Max(1, v.Length)));

        public Expr VarExpr(string name)
        {
            var v = R.GetVar(name);
            if (!varParams.TryGetValue(name, out var p)) { p = "$p" + (++nextParam); varParams[name] = p; }
            Params[p] = Types.ToStorage(v.Value);
            return new Expr(p, v.Type);
        }

        Expr Bound(object value, SqlType t)
        {
            string p = "$p" + (++nextParam);
            Params[p] = Types.ToStorage(value);
            return new Expr(p, t);
        }

        Expr Global(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "@@ROWCOUNT": return new Expr(S.RowCount.ToString(CultureInfo.InvariantCulture), Types.Int);
                case "@@IDENTITY": return Bound(S.Identity, Types.Dec(38, 0));
                case "@@TRANCOUNT": return new Expr(S.TranCount.ToString(CultureInfo.InvariantCulture), Types.Int);
                case "@@ERROR": return new Expr(S.LastError.ToString(CultureInfo.InvariantCulture), Types.Int);
                case "@@SPID": return new Expr((50 + S.Id).ToString(CultureInfo.InvariantCulture), Types.T(SqlDbType.SmallInt, 2));
                case "@@FETCH_STATUS": return new Expr(S.FetchStatus.ToString(CultureInfo.InvariantCulture), Types.Int);
                case "@@NESTLEVEL": return new Expr(R.Depth.ToString(CultureInfo.InvariantCulture), Types.Int);
                // This is always 7 here. In SQL Server it follows SET DATEFIRST and the session
                // language.
                case "@@DATEFIRST": return new Expr("7", Types.T(SqlDbType.TinyInt, 1));
                case "@@MAX_PRECISION": return new Expr("38", Types.T(SqlDbType.TinyInt, 1));
                // This is always 0 here. SQL Server gives the object ID of the module that is
                // running.
                case "@@PROCID": return new Expr("0", Types.Int);
                case "@@LANGUAGE": return Str("us_english", true);
                case "@@SERVERNAME": return Str(SystemObjects.ServerName, true);
                case "@@SERVICENAME": return Str("MSSQLSERVER", true);
                case "@@VERSION": return Str(SystemObjects.Version, true);
                default: throw new TsqlError(137, "Must declare the scalar variable \"" + name + "\".");
            }
        }

        /// <summary>The expression converted to type t where SQLite would otherwise keep another form.</summary>
        string Coerce(Expr x, SqlType t)
        {
            if (t == null || x.Type == null) return x.Sql;
            if (Types.IsDate(t) && !Types.IsDate(x.Type)) return "tsql_dt(" + x.Sql + ")";
            if (Types.IsString(t) && (Types.IsDate(x.Type) || Types.IsExact(x.Type))) return Cast(x, Types.NVarChar(4000), 0).Sql;
            if (Types.IsNumeric(t) && Types.IsString(x.Type)) return Cast(x, t, 0).Sql;
            return x.Sql;
        }

        /// <summary>The value x as it is stored in a column of type t (INSERT, UPDATE SET, MERGE).</summary>
        public string Assign(ColDef c, Expr x)
        {
            var t = c.Type;
            if (x.Type == null) return x.Sql;
            if (Types.IsDate(t) && !Types.IsDate(x.Type)) return "tsql_dt(" + x.Sql + ")";
            if (Types.IsNumeric(t) && (Types.IsString(x.Type) || !Types.IsInteger(x.Type) && Types.IsInteger(t))) return Cast(x, t, 0).Sql;
            if (Types.IsString(t) && (Types.IsDate(x.Type) || Types.IsExact(x.Type) || Types.IsFloat(x.Type))) return Cast(x, t, 0).Sql;
            if (t.DbType == SqlDbType.UniqueIdentifier && Types.IsString(x.Type)) return "upper(" + x.Sql + ")";
            if (Types.IsExact(t) && Types.IsExact(x.Type) && Types.ScaleOf(x.Type) > Types.ScaleOf(t)) return "round(" + x.Sql + ", " + Types.ScaleOf(t) + ")";
            return x.Sql;
        }

        public Expr Cast(Expr x, SqlType t, int style)
        {
            if (x.Sql == "NULL") return new Expr("NULL", t);
            return new Expr("tsql_convert(" + Lit(Types.Name(t)) + ", " + style + ", " + x.Sql + ", " + Lit(x.Type == null ? "" : Types.Name(x.Type)) + ")", t);
        }

        int ConstInt(ScalarExpression e)
        {
            var x = Scalar(e, new Scope());
            if (int.TryParse(x.Sql, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return i;
            if (Params.TryGetValue(x.Sql, out var v) && v is long l) return (int)l;
            throw new TsqlError(8116, "Argument data type is invalid for argument 3 of convert function.");
        }

        public static SqlType TypeOf(DataTypeReference d, int defaultLen)
        {
            if (d is SqlDataTypeReference s)
            {
                int a1 = -2, a2 = 0;
                if (s.Parameters.Count > 0) a1 = s.Parameters[0] is MaxLiteral ? -1 : int.Parse(s.Parameters[0].Value, CultureInfo.InvariantCulture);
                if (s.Parameters.Count > 1) a2 = int.Parse(s.Parameters[1].Value, CultureInfo.InvariantCulture);
                return Types.FromName(s.SqlDataTypeOption.ToString(), a1, a2, defaultLen);
            }
            if (d is UserDataTypeReference u) return Types.FromName(u.Name.BaseIdentifier.Value, -2, 0, defaultLen);
            if (d is XmlDataTypeReference) return Types.T(SqlDbType.Xml, -1);
            throw new TsqlError(2715, "Cannot find data type.");
        }

        Expr Arith(Expr a, BinaryExpressionType op, Expr b)
        {
            if (op == BinaryExpressionType.Add)
            {
                bool sa = Types.IsString(a.Type), sb = Types.IsString(b.Type);
                if (sa && sb || sa && b.Type == null || sb && a.Type == null)
                {
                    var t = Types.Common(a.Type, b.Type);
                    int size = a.Type == null || b.Type == null || a.Type.Size < 0 || b.Type.Size < 0 ? -1 : a.Type.Size + b.Type.Size;
                    return new Expr("(" + a.Sql + " || " + b.Sql + ")", t.DbType == SqlDbType.NVarChar || t.DbType == SqlDbType.NChar || t.DbType == SqlDbType.NText ? Types.NVarChar(size < 0 ? 4000 : size) : Types.VarChar(size < 0 ? 8000 : size));
                }
                if (Types.IsDate(a.Type) && !Types.IsDate(b.Type)) return new Expr("tsql_dateadd('days', " + b.Sql + ", " + a.Sql + ")", a.Type);
                if (Types.IsDate(b.Type) && !Types.IsDate(a.Type)) return new Expr("tsql_dateadd('days', " + a.Sql + ", " + b.Sql + ")", b.Type);
            }
            if (op == BinaryExpressionType.Subtract)
            {
                if (Types.IsDate(a.Type) && !Types.IsDate(b.Type)) return new Expr("tsql_dateadd('days', -(" + b.Sql + "), " + a.Sql + ")", a.Type);
                if (Types.IsDate(a.Type) && Types.IsDate(b.Type)) return new Expr("tsql_dateadd('days', julianday(" + a.Sql + ") - julianday(" + b.Sql + "), '1900-01-01 00:00:00.000')", a.Type);
            }
            string A = Types.IsString(a.Type) ? "CAST(" + a.Sql + " AS NUMERIC)" : a.Sql, B = Types.IsString(b.Type) ? "CAST(" + b.Sql + " AS NUMERIC)" : b.Sql;
            // a string operand converts to the other operand's (numeric) type
            var ta = Types.IsString(a.Type) ? (Types.IsNumeric(b.Type) ? b.Type : Types.Dec(38, 10)) : a.Type;
            var tb = Types.IsString(b.Type) ? (Types.IsNumeric(a.Type) ? a.Type : Types.Dec(38, 10)) : b.Type;
            SqlType rt = Types.Common(ta, tb);
            int s1 = Types.ScaleOf(ta), s2 = Types.ScaleOf(tb);
            switch (op)
            {
                case BinaryExpressionType.Add: case BinaryExpressionType.Subtract:
                    if (Types.IsExact(rt)) rt = Types.Dec(38, Math.Max(s1, s2));
                    return new Expr("(" + A + (op == BinaryExpressionType.Add ? " + " : " - ") + B + ")", rt);
                case BinaryExpressionType.Multiply:
                    if (Types.IsExact(rt)) rt = Types.Dec(38, Math.Min(18, s1 + s2));
                    return new Expr("(" + A + " * " + B + ")", rt);
                case BinaryExpressionType.Divide:
                    {
                        string div = Types.IsInteger(ta) && Types.IsInteger(tb) || ta == null && Types.IsInteger(tb) || tb == null && Types.IsInteger(ta) ? A : "CAST(" + A + " AS REAL)";
                        if (Types.IsExact(rt) && div != A) rt = Types.Dec(38, Math.Min(18, Math.Max(6, s1 + Types.PrecOf(tb) + 1)));
                        return new Expr("(CASE WHEN " + B + " = 0 THEN tsql_divzero() ELSE " + div + " / " + B + " END)", rt);
                    }
                case BinaryExpressionType.Modulo: return new Expr("(" + A + " % " + B + ")", rt);
                case BinaryExpressionType.BitwiseAnd: return new Expr("(" + A + " & " + B + ")", rt);
                case BinaryExpressionType.BitwiseOr: return new Expr("(" + A + " | " + B + ")", rt);
                case BinaryExpressionType.BitwiseXor: return new Expr("((" + A + " | " + B + ") - (" + A + " & " + B + "))", rt);
                default: throw new TsqlError(40000, "Operator not supported by the stand-in.");
            }
        }

        public Expr Compound(Expr target, AssignmentKind kind, Expr value)
        {
            switch (kind)
            {
                case AssignmentKind.AddEquals: return Arith(target, BinaryExpressionType.Add, value);
                case AssignmentKind.SubtractEquals: return Arith(target, BinaryExpressionType.Subtract, value);
                case AssignmentKind.MultiplyEquals: return Arith(target, BinaryExpressionType.Multiply, value);
                case AssignmentKind.DivideEquals: return Arith(target, BinaryExpressionType.Divide, value);
                case AssignmentKind.ModEquals: return Arith(target, BinaryExpressionType.Modulo, value);
                case AssignmentKind.BitwiseAndEquals: return Arith(target, BinaryExpressionType.BitwiseAnd, value);
                case AssignmentKind.BitwiseOrEquals: return Arith(target, BinaryExpressionType.BitwiseOr, value);
                case AssignmentKind.BitwiseXorEquals: return Arith(target, BinaryExpressionType.BitwiseXor, value);
                default: return value;
            }
        }

        Expr StrFn(string fn, IList<ScalarExpression> ps, Scope sc)
        {
            var args = ps.Select(p => Scalar(p, sc)).ToList();
            var t = Types.IsString(args[0].Type) ? args[0].Type : Types.VarChar(30);
            return new Expr(fn + "(" + string.Join(", ", args.Select((a, i) => i == 0 ? Text(a) : a.Sql)) + ")", t.DbType == SqlDbType.NText || t.DbType == SqlDbType.Text ? Types.NVarChar(-1) : t);
        }

        string DateArg(Expr x) => Types.IsDate(x.Type) ? x.Sql : "tsql_dt(" + x.Sql + ")";

        static string PartName(ScalarExpression e) =>
            e is ColumnReferenceExpression c ? c.MultiPartIdentifier.Identifiers.Last().Value : e is StringLiteral s ? s.Value : e is IdentifierLiteral i ? i.Value
            : throw new TsqlError(155, "Invalid datepart " + e.GetType().Name + ".");

        Expr Function(FunctionCall f, Scope sc)
        {
            string name = f.FunctionName.Value.ToUpperInvariant();
            var ps = f.Parameters;
            if (f.CallTarget != null)
            {
                if (!(f.CallTarget is MultiPartIdentifierCallTarget mt)) throw NotSupported(f);
                var parts = mt.MultiPartIdentifier.Identifiers;
                string db = parts.Count > 1 ? E.DbName(parts[parts.Count - 2].Value) ?? parts[parts.Count - 2].Value : Db;
                var fn = R.ParsedObject(db, f.FunctionName.Value, "FN") as FunctionStatementBody;
                if (fn == null || !(fn.ReturnType is ScalarFunctionReturnType rt))
                    throw new TsqlError(4121, "Cannot find either column \"" + parts.Last().Value + "\" or the user-defined function or aggregate \"" + string.Join(".", parts.Select(p => p.Value)) + "." + f.FunctionName.Value + "\", or the name is ambiguous.");
                var args = ps.Select(p => Scalar(p, sc)).ToList();
                return new Expr("tsql_udf(" + Lit(db) + ", " + Lit(fn.Name.BaseIdentifier.Value) + string.Concat(args.Select(a => ", " + a.Sql)) + ")", TypeOf(rt.DataType, 1));
            }
            string over = "";
            if (f.OverClause != null)
            {
                var parts = new List<string>();
                if (f.OverClause.Partitions.Count > 0) parts.Add("PARTITION BY " + string.Join(", ", f.OverClause.Partitions.Select(p => Scalar(p, sc).Sql)));
                if (f.OverClause.OrderByClause != null) parts.Add("ORDER BY " + string.Join(", ", f.OverClause.OrderByClause.OrderByElements.Select(o => OrderItem(o, sc, new List<OutCol>()))));
                over = " OVER (" + string.Join(" ", parts) + ")";
            }
            Expr A(int i) => Scalar(ps[i], sc);
            Expr Fn(string sql, SqlType t) => new Expr(sql + over, t);
            string distinct = f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
            switch (name)
            {
                case "COUNT": case "COUNT_BIG":
                    {
                        var t = name == "COUNT" ? Types.Int : Types.BigInt;
                        if (ps[0] is ColumnReferenceExpression w && w.ColumnType == ColumnType.Wildcard) return Fn("COUNT(*)", t);
                        return Fn("COUNT(" + distinct + A(0).Sql + ")", t);
                    }
                case "SUM": case "AVG":
                    {
                        var x = A(0); var t = x.Type;
                        if (Types.IsExact(t)) t = name == "SUM" ? (t.DbType == SqlDbType.Decimal ? Types.Dec(38, t.Scale) : Types.T(SqlDbType.Money, 8, 19, 4)) : Types.Dec(38, Math.Max(6, Types.ScaleOf(t)));
                        else if (t != null && (t.DbType == SqlDbType.SmallInt || t.DbType == SqlDbType.TinyInt || t.DbType == SqlDbType.Bit)) t = Types.Int;
                        else if (Types.IsString(t) || t == null) t = Types.Dec(38, 10);
                        return Fn(name + "(" + distinct + x.Sql + ")", t);
                    }
                case "MIN": case "MAX": { var x = A(0); return Fn(name + "(" + distinct + x.Sql + ")", x.Type); }
                case "ROW_NUMBER": return Fn("ROW_NUMBER()", Types.BigInt);
                case "RANK": case "DENSE_RANK": return Fn(name + "()", Types.BigInt);
                case "CHECKSUM_AGG": return Fn("tsql_checksum_agg(" + distinct + A(0).Sql + ")", Types.Int);
                case "BINARY_CHECKSUM": case "CHECKSUM":
                    {
                        IEnumerable<string> args;
                        if (ps.Count == 1 && ps[0] is ColumnReferenceExpression w && w.ColumnType == ColumnType.Wildcard)
                            args = sc.Sources.SelectMany(s => s.Cols.Where(c => !Types.IsBinary(c.Type) || c.Type.Size != -1).Select(c => Q(s.Alias) + "." + Q(c.Name)));
                        else args = ps.Select(p => Scalar(p, sc).Sql);
                        return new Expr("tsql_binary_checksum(" + string.Join(", ", args) + ")", Types.Int);
                    }
                case "ISNULL":
                    {
                        var a = A(0); var b = A(1); var t = a.Type ?? b.Type;
                        return new Expr("IFNULL(" + a.Sql + ", " + Coerce(b, t) + ")", t);
                    }
                // SYSDATETIME and SYSDATETIMEOFFSET report datetime here. SQL Server returns
                // datetime2(7) and datetimeoffset(7).
                case "GETDATE": case "SYSDATETIME": case "CURRENT_TIMESTAMP": case "SYSDATETIMEOFFSET": return new Expr("tsql_now()", Types.DateTime);
                case "GETUTCDATE": case "SYSUTCDATETIME": return new Expr("tsql_convert('datetime', 0, strftime('%Y-%m-%d %H:%M:%f', 'now'), 'varchar(30)')", Types.DateTime);
                case "YEAR": case "MONTH": case "DAY":
                    return new Expr("tsql_datepart(" + Lit(name.ToLowerInvariant()) + ", " + DateArg(A(0)) + ")", Types.Int);
                case "DATEPART": return new Expr("tsql_datepart(" + Lit(Functions.Part(PartName(ps[0]))) + ", " + DateArg(A(1)) + ")", Types.Int);
                case "DATENAME": return new Expr("tsql_datename(" + Lit(Functions.Part(PartName(ps[0]))) + ", " + DateArg(A(1)) + ")", Types.NVarChar(30));
                case "DATEDIFF": return new Expr("tsql_datediff(" + Lit(Functions.Part(PartName(ps[0]))) + ", " + DateArg(A(1)) + ", " + DateArg(A(2)) + ")", Types.Int);
                case "DATEADD":
                    {
                        var d = A(2);
                        return new Expr("tsql_dateadd(" + Lit(Functions.Part(PartName(ps[0]))) + ", " + A(1).Sql + ", " + DateArg(d) + ")", Types.IsDate(d.Type) ? d.Type : Types.DateTime);
                    }
                case "EOMONTH":
                    return new Expr("tsql_dateadd('day', -1, tsql_dateadd('month', 1, tsql_dateadd('day', 1 - tsql_datepart('day', " + DateArg(A(0)) + "), tsql_convert('date', 0, " + DateArg(A(0)) + ", 'datetime'))))", Types.T(SqlDbType.Date, 3));
                case "LTRIM": case "RTRIM": case "TRIM": case "UPPER": case "LOWER":
                    {
                        string fn = name == "TRIM" ? "trim" : name.ToLowerInvariant();
                        return StrFn(fn, ps, sc);
                    }
                case "LEFT": return StrFn("tsql_left", ps, sc);
                case "RIGHT": return StrFn("tsql_right", ps, sc);
                case "SUBSTRING": return StrFn("tsql_substring", ps, sc);
                case "REPLACE": { var e = StrFn("tsql_replace", ps, sc); return new Expr(e.Sql, Types.NVarChar(4000)); }
                case "REPLICATE": return new Expr("tsql_replicate(" + Text(A(0)) + ", " + A(1).Sql + ")", Types.NVarChar(4000));
                case "REVERSE": return StrFn("tsql_reverse", ps, sc);
                case "LEN": return new Expr("tsql_len(" + Text(A(0)) + ")", Types.Int);
                case "DATALENGTH": { var x = A(0); return new Expr((Types.IsString(x.Type) && (x.Type.DbType == SqlDbType.NVarChar || x.Type.DbType == SqlDbType.NChar || x.Type.DbType == SqlDbType.NText) ? "2 * " : "") + "length(" + x.Sql + ")", Types.Int); }
                case "CHARINDEX": return new Expr("tsql_charindex(" + Text(A(0)) + ", " + Text(A(1)) + (ps.Count > 2 ? ", " + A(2).Sql : "") + ")", Types.Int);
                case "STR": return new Expr("tsql_str(" + string.Join(", ", ps.Select(p => Scalar(p, sc).Sql)) + ")", Types.VarChar(ps.Count > 1 && ps[1] is IntegerLiteral il ? int.Parse(il.Value) : 10));
                case "SPACE": return new Expr("tsql_space(" + A(0).Sql + ")", Types.VarChar(ps[0] is IntegerLiteral sl ? Math.Max(1, int.Parse(sl.Value)) : 8000));
                case "CONCAT": return new Expr("(" + string.Join(" || ", ps.Select(p => "IFNULL(" + Text(Scalar(p, sc)) + ", '')")) + ")", Types.NVarChar(4000));
                case "ASCII": case "UNICODE": return new Expr("unicode(" + A(0).Sql + ")", Types.Int);
                // Both are typed nvarchar(1) here. In SQL Server, CHAR returns char(1) and NCHAR
                // returns nchar(1).
                case "CHAR": case "NCHAR": return new Expr("char(" + A(0).Sql + ")", Types.NVarChar(1));
                case "ABS": { var x = A(0); return new Expr("abs(" + x.Sql + ")", x.Type); }
                case "ROUND": { var x = A(0); return new Expr("tsql_round(" + x.Sql + ", " + A(1).Sql + (ps.Count > 2 ? ", " + A(2).Sql : "") + ")", x.Type); }
                case "CEILING": case "FLOOR": { var x = A(0); return new Expr("tsql_" + name.ToLowerInvariant() + "(" + x.Sql + ")", Types.IsExact(x.Type) ? Types.Dec(38, 0) : x.Type); }
                case "POWER": { var x = A(0); return new Expr("tsql_power(" + x.Sql + ", " + A(1).Sql + ")", Types.IsInteger(x.Type) ? x.Type : Types.Float); }
                case "SQRT": return new Expr("tsql_sqrt(" + A(0).Sql + ")", Types.Float);
                case "SIGN": { var x = A(0); return new Expr("tsql_sign(" + x.Sql + ")", x.Type); }
                case "ISNUMERIC": return new Expr("tsql_isnumeric(" + A(0).Sql + ")", Types.Int);
                case "ISDATE": return new Expr("tsql_isdate(" + A(0).Sql + ")", Types.Int);
                case "NEWID": return new Expr("tsql_newid()", Types.T(SqlDbType.UniqueIdentifier, 16));
                // This gives the same value as @@IDENTITY here. SQL Server limits SCOPE_IDENTITY
                // to the current scope, so inserts made by triggers or called procedures are not
                // counted.
                case "SCOPE_IDENTITY": return Bound(S.Identity, Types.Dec(38, 0));
                // The table-name argument is never read here, and the session's last identity is
                // returned. SQL Server returns the last identity generated for the named table in
                // any session.
                case "IDENT_CURRENT": return Bound(S.Identity, Types.Dec(38, 0));
                case "DB_NAME": return ps.Count == 0 ? Str(Db, true) : new Expr("tsql_dbname(" + A(0).Sql + ")", Types.NVarChar(128));
                case "DB_ID": return ps.Count == 0 ? new Expr("tsql_dbid(" + Lit(Db) + ")", Types.T(SqlDbType.SmallInt, 2)) : new Expr("tsql_dbid(" + A(0).Sql + ")", Types.T(SqlDbType.SmallInt, 2));
                case "OBJECT_ID": return new Expr("tsql_objectid(" + A(0).Sql + (ps.Count > 1 ? ", " + A(1).Sql : "") + ")", Types.Int);
                case "OBJECT_NAME": return new Expr("(SELECT name FROM " + SystemObjects.Find(this, Db, "sys", "objects").Sql + " WHERE object_id = " + A(0).Sql + ")", Types.NVarChar(128));
                case "QUOTENAME": return new Expr("tsql_quotename(" + A(0).Sql + (ps.Count > 1 ? ", " + A(1).Sql : "") + ")", Types.NVarChar(258));
                case "PARSENAME": return new Expr("tsql_parsename(" + A(0).Sql + ", " + A(1).Sql + ")", Types.NVarChar(128));
                case "SERVERPROPERTY": return new Expr("tsql_serverproperty(" + A(0).Sql + ")", Types.NVarChar(128));
                case "DATABASEPROPERTYEX": return new Expr("tsql_databasepropertyex(" + A(0).Sql + ", " + A(1).Sql + ")", Types.NVarChar(128));
                case "SUSER_SNAME": case "SUSER_NAME": case "USER_NAME": case "CURRENT_USER": case "SESSION_USER": case "SYSTEM_USER": case "ORIGINAL_LOGIN":
                    // The names are fixed here. SQL Server reports the actual login and the actual
                    // database user.
                    return Str(name.StartsWith("SUSER") || name == "SYSTEM_USER" || name == "ORIGINAL_LOGIN" ? "sa" : "dbo", true);
                case "HOST_NAME": return Str(Environment.MachineName, true);
                // This is always an empty string here. SQL Server returns the application name
                // that the client connection set.
                case "APP_NAME": return Str("", true);
                case "ERROR_MESSAGE": return R.Caught == null ? new Expr("NULL", Types.NVarChar(4000)) : Str(R.Caught.Message, true);
                case "ERROR_NUMBER": return new Expr(R.Caught == null ? "NULL" : R.Caught.Number.ToString(CultureInfo.InvariantCulture), Types.Int);
                case "ERROR_SEVERITY": return new Expr(R.Caught == null ? "NULL" : R.Caught.Severity.ToString(CultureInfo.InvariantCulture), Types.Int);
                case "ERROR_STATE": return new Expr(R.Caught == null ? "NULL" : R.Caught.State.ToString(CultureInfo.InvariantCulture), Types.Int);
                // When an error has been caught, this is always 1 here. SQL Server gives the line
                // on which the error occurred.
                case "ERROR_LINE": return new Expr(R.Caught == null ? "NULL" : "1", Types.Int);
                // This is always NULL here. SQL Server names the procedure or trigger that raised
                // the error.
                case "ERROR_PROCEDURE": return new Expr("NULL", Types.NVarChar(128));
                // This only ever gives 1 or 0 here. SQL Server also returns -1 when the
                // transaction cannot be committed.
                case "XACT_STATE": return new Expr(S.TranCount > 0 ? "1" : "0", Types.T(SqlDbType.SmallInt, 2));
                // Any seed argument is never evaluated here, so RAND(seed) does not repeat its
                // sequence as it does in SQL Server.
                case "RAND": return new Expr("((random() & 9007199254740991) / 9007199254740992.0)", Types.Float);
                default: throw new TsqlError(195, "'" + f.FunctionName.Value + "' is not a recognized built-in function name.");
            }
        }

        // ---------- DML ----------
        TableDef TableVar(string name)
        {
            if (R.F.TableVars.TryGetValue(name, out var sn)) { var t = E.FindTable(null, name, sn); if (t != null) return t; }
            throw new TsqlError(1087, "Must declare the table variable \"" + name + "\".");
        }

        TableDef Target(TableReference tr)
        {
            if (tr is VariableTableReference vt) return TableVar(vt.Variable.Name);
            if (!(tr is NamedTableReference n)) throw NotSupported(tr);
            var t = ResolveTable(n.SchemaObject);
            if (t.IsView || t.IsSystem) throw new TsqlError(4406, "Update or insert of view or function '" + NameText(n.SchemaObject) + "' failed because it contains a derived or constant field.");
            return t;
        }

        string IdentityValue(TableDef t, ColDef c) =>
            "tsql_nextid(" + Lit(t.Sql) + ", " + c.Seed + ", " + c.Step + ", (SELECT MAX(" + Q(c.Name) + ") FROM " + t.Sql + "))";

        public string Insert(InsertSpecification ins, out TableDef t)
        {
            t = Target(ins.Target);
            var tt = t;
            var cols = ins.Columns.Count > 0
                ? ins.Columns.Select(c => tt.Col(c.MultiPartIdentifier.Identifiers.Last().Value) ?? throw new TsqlError(207, "Invalid column name '" + c.MultiPartIdentifier.Identifiers.Last().Value + "'.")).ToList()
                : t.Cols.Where(c => !c.Identity).ToList();
            var ident = t.Cols.FirstOrDefault(c => c.Identity);
            bool addIdent = ident != null && !cols.Contains(ident);
            string head = "INSERT INTO " + t.Sql + " (" + string.Join(", ", (addIdent ? new[] { ident } : new ColDef[0]).Concat(cols).Select(c => Q(c.Name))) + ")";
            string identSql = addIdent ? IdentityValue(t, ident) + ", " : "";
            switch (ins.InsertSource)
            {
                case ValuesInsertSource v:
                    {
                        if (v.IsDefaultValues) return "INSERT INTO " + t.Sql + (addIdent ? " (" + Q(ident.Name) + ") VALUES (" + IdentityValue(t, ident) + ")" : " DEFAULT VALUES");
                        var rows = new List<string>();
                        foreach (var row in v.RowValues)
                        {
                            if (row.ColumnValues.Count != cols.Count)
                                throw new TsqlError(row.ColumnValues.Count > cols.Count ? 110 : 109, row.ColumnValues.Count > cols.Count
                                    ? "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement."
                                    : "There are more columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.");
                            rows.Add("SELECT " + identSql + string.Join(", ", row.ColumnValues.Select((x, i) => x is DefaultLiteral ? (cols[i].DefaultSql ?? "NULL") : Assign(cols[i], Scalar(x, new Scope())))));
                        }
                        return head + " " + string.Join(" UNION ALL ", rows);
                    }
                case SelectInsertSource s:
                    {
                        var q = Select(s.Select, null, positional: true);
                        if (q.Cols.Count != cols.Count)
                            throw new TsqlError(q.Cols.Count > cols.Count ? 121 : 120, "The select list for the INSERT statement contains " + (q.Cols.Count > cols.Count ? "more" : "fewer") + " items than the insert list. The number of SELECT values must match the number of INSERT columns.");
                        return head + " SELECT " + identSql + string.Join(", ", cols.Select((c, i) => Assign(c, new Expr("\"__s\"." + Q(q.Cols[i].SqlName), q.Cols[i].Type)))) + " FROM (" + q.Sql + ") AS \"__s\"";
                    }
                default: throw NotSupported(ins.InsertSource);
            }
        }

        /// <summary>The rows to insert from INSERT … EXEC, given as a VALUES list of already-known values.</summary>
        public string InsertRows(InsertSpecification ins, List<object[]> rows, List<SqlType> types, out TableDef t)
        {
            t = Target(ins.Target);
            var tt = t;
            var cols = ins.Columns.Count > 0 ? ins.Columns.Select(c => tt.Col(c.MultiPartIdentifier.Identifiers.Last().Value) ?? throw new TsqlError(207, "Invalid column name '" + c.MultiPartIdentifier.Identifiers.Last().Value + "'.")).ToList()
                : t.Cols.Where(c => !c.Identity).ToList();
            if (types.Count != cols.Count) throw new TsqlError(213, "Column name or number of supplied values does not match table definition.");
            var ident = t.Cols.FirstOrDefault(c => c.Identity);
            bool addIdent = ident != null && !cols.Contains(ident);
            string head = "INSERT INTO " + t.Sql + " (" + string.Join(", ", (addIdent ? new[] { ident } : new ColDef[0]).Concat(cols).Select(c => Q(c.Name))) + ")";
            string identSql = addIdent ? IdentityValue(t, ident) + ", " : "";
            var sel = rows.Select(r => "SELECT " + identSql + string.Join(", ", cols.Select((c, i) => Assign(c, Bound(r[i], types[i])))));
            return head + " " + string.Join(" UNION ALL ", sel);
        }

        public string Update(UpdateSpecification u, out TableDef t)
        {
            var sc = new Scope();
            var target = u.Target as NamedTableReference;
            string tname = target?.SchemaObject.BaseIdentifier.Value ?? ((VariableTableReference)u.Target).Variable.Name;
            string from = "", join = "";
            Source tsrc = null;
            if (u.FromClause != null)
            {
                from = " FROM " + string.Join(", ", u.FromClause.TableReferences.Select(r => TableRef(r, sc)));
                if (target == null || target.SchemaObject.SchemaIdentifier == null && target.SchemaObject.DatabaseIdentifier == null)
                    tsrc = sc.Sources.FirstOrDefault(s => string.Equals(s.Alias, tname, StringComparison.OrdinalIgnoreCase))
                        ?? sc.Sources.FirstOrDefault(s => s.Table != null && string.Equals(s.Table.Name, tname, StringComparison.OrdinalIgnoreCase));
            }
            string head;
            if (tsrc != null)
            {
                t = tsrc.Table;
                if (t == null || t.IsView || t.IsSystem) throw new TsqlError(4406, "Update or insert of view or function '" + tname + "' failed because it contains a derived or constant field.");
                head = "UPDATE " + t.Sql + " AS \"__t\"";
                join = "\"__t\".rowid = " + Q(tsrc.Alias) + ".rowid";
            }
            else
            {
                t = Target(u.Target);
                string alias = target?.Alias?.Value ?? tname;
                sc.Sources.Insert(0, new Source { Alias = alias, Table = t, Cols = t.Cols });
                head = "UPDATE " + t.Sql + " AS " + Q(alias);
            }
            var tt = t;
            var sets = new List<string>();
            foreach (var sclause in u.SetClauses)
            {
                if (!(sclause is AssignmentSetClause a) || a.Column == null) throw NotSupported(sclause);
                string cn = a.Column.MultiPartIdentifier.Identifiers.Last().Value;
                var c = tt.Col(cn) ?? throw new TsqlError(207, "Invalid column name '" + cn + "'.");
                var v = Scalar(a.NewValue, sc);
                if (a.AssignmentKind != AssignmentKind.Equals) v = Compound(Column(a.Column, sc), a.AssignmentKind, v);
                sets.Add(Q(c.Name) + " = " + Assign(c, v));
            }
            string where = u.WhereClause == null ? "" : Bool(u.WhereClause.SearchCondition, sc);
            if (join.Length > 0) where = where.Length == 0 ? join : join + " AND (" + where + ")";
            return head + " SET " + string.Join(", ", sets) + from + (where.Length == 0 ? "" : " WHERE " + where);
        }

        public string Delete(DeleteSpecification d, out TableDef t)
        {
            var sc = new Scope();
            var target = d.Target as NamedTableReference;
            string tname = target?.SchemaObject.BaseIdentifier.Value ?? ((VariableTableReference)d.Target).Variable.Name;
            if (d.FromClause == null)
            {
                t = Target(d.Target);
                string alias = target?.Alias?.Value ?? tname;
                sc.Sources.Add(new Source { Alias = alias, Table = t, Cols = t.Cols });
                return "DELETE FROM " + t.Sql + " AS " + Q(alias) + (d.WhereClause == null ? "" : " WHERE " + Bool(d.WhereClause.SearchCondition, sc));
            }
            string from = string.Join(", ", d.FromClause.TableReferences.Select(r => TableRef(r, sc)));
            var tsrc = sc.Sources.FirstOrDefault(s => string.Equals(s.Alias, tname, StringComparison.OrdinalIgnoreCase))
                ?? sc.Sources.FirstOrDefault(s => s.Table != null && string.Equals(s.Table.Name, tname, StringComparison.OrdinalIgnoreCase));
            if (tsrc == null)
            {
                t = Target(d.Target);
                tsrc = new Source { Alias = tname, Table = t, Cols = t.Cols };
                sc.Sources.Insert(0, tsrc);
                from = t.Sql + " AS " + Q(tname) + ", " + from;
            }
            t = tsrc.Table;
            if (t == null || t.IsView || t.IsSystem) throw new TsqlError(4405, "View or function '" + tname + "' is not updatable because the modification affects multiple base tables.");
            return "DELETE FROM " + t.Sql + " WHERE rowid IN (SELECT " + Q(tsrc.Alias) + ".rowid FROM " + from + (d.WhereClause == null ? "" : " WHERE " + Bool(d.WhereClause.SearchCondition, sc)) + ")";
        }

        /// <summary>MERGE as DELETE/UPDATE/INSERT statements, run in this order.</summary>
        public List<string> Merge(MergeSpecification m, out TableDef t)
        {
            t = Target(m.Target);
            string talias = m.TableAlias?.Value ?? ((NamedTableReference)m.Target).Alias?.Value ?? t.Name;
            var sc = new Scope();
            string source = TableRef(m.TableReference, sc);
            var ssrc = sc.Sources.ToList();
            var tsrc = new Source { Alias = talias, Table = t, Cols = t.Cols };
            sc.Sources.Add(tsrc);
            string on = Bool(m.SearchCondition, sc);
            var sqls = new List<string>();
            var tt = t;
            foreach (var clause in m.ActionClauses.OrderBy(a => a.Condition == MergeCondition.NotMatchedBySource ? 0 : a.Condition == MergeCondition.Matched ? 1 : 2))
            {
                string cond = clause.SearchCondition == null ? "" : " AND " + Bool(clause.SearchCondition, sc);
                switch (clause.Condition)
                {
                    case MergeCondition.Matched:
                        if (clause.Action is UpdateMergeAction um)
                        {
                            var sets = um.SetClauses.Cast<AssignmentSetClause>().Select(a =>
                            {
                                var c = tt.Col(a.Column.MultiPartIdentifier.Identifiers.Last().Value) ?? throw new TsqlError(207, "Invalid column name '" + a.Column.MultiPartIdentifier.Identifiers.Last().Value + "'.");
                                return Q(c.Name) + " = " + Assign(c, Scalar(a.NewValue, sc));
                            });
                            sqls.Add("UPDATE " + t.Sql + " AS " + Q(talias) + " SET " + string.Join(", ", sets) + " FROM " + source + " WHERE " + on + cond);
                        }
                        else sqls.Add("DELETE FROM " + t.Sql + " AS " + Q(talias) + " WHERE EXISTS (SELECT 1 FROM " + source + " WHERE " + on + cond + ")");
                        break;
                    case MergeCondition.NotMatched: case MergeCondition.NotMatchedByTarget:
                        {
                            var ia = (InsertMergeAction)clause.Action;
                            var cols = ia.Columns.Count > 0 ? ia.Columns.Select(c => tt.Col(c.MultiPartIdentifier.Identifiers.Last().Value) ?? throw new TsqlError(207, "Invalid column name '" + c.MultiPartIdentifier.Identifiers.Last().Value + "'.")).ToList()
                                : t.Cols.Where(c => !c.Identity).ToList();
                            var ssc = new Scope(); ssc.Sources.AddRange(ssrc);
                            var vals = ia.Source.RowValues[0].ColumnValues.Select((x, i) => Assign(cols[i], Scalar(x, ssc))).ToList();
                            var ident = t.Cols.FirstOrDefault(c => c.Identity);
                            bool addIdent = ident != null && !cols.Contains(ident);
                            sqls.Add("INSERT INTO " + t.Sql + " (" + string.Join(", ", (addIdent ? new[] { ident } : new ColDef[0]).Concat(cols).Select(c => Q(c.Name))) + ") SELECT "
                                + (addIdent ? IdentityValue(t, ident) + ", " : "") + string.Join(", ", vals) + " FROM " + source
                                + " WHERE NOT EXISTS (SELECT 1 FROM " + t.Sql + " AS " + Q(talias) + " WHERE " + on + ")" + cond);
                            break;
                        }
                    case MergeCondition.NotMatchedBySource:
                        if (clause.Action is DeleteMergeAction)
                            sqls.Add("DELETE FROM " + t.Sql + " AS " + Q(talias) + " WHERE NOT EXISTS (SELECT 1 FROM " + source + " WHERE " + on + ")" + cond);
                        else throw NotSupported(clause.Action);
                        break;
                }
            }
            return sqls;
        }

        // ---------- DDL ----------
        /// <summary>The column definition in SQLite (declared type = the SQL Server type).</summary>
        public string ColumnSql(ColumnDefinition cd, bool forceNotNull, out bool isPk, out bool isUnique)
        {
            isPk = isUnique = false;
            if (cd.ComputedColumnExpression != null) throw NotSupported(cd.ComputedColumnExpression);
            var type = TypeOf(cd.DataType, 1);
            string s = Q(cd.ColumnIdentifier.Value) + " " + Types.DeclName(type);
            bool notNull = forceNotNull;
            if (cd.IdentityOptions != null)
            {
                s += " identity(" + (cd.IdentityOptions.IdentitySeed == null ? "1" : Scalar(cd.IdentityOptions.IdentitySeed, new Scope()).Sql) + ","
                    + (cd.IdentityOptions.IdentityIncrement == null ? "1" : Scalar(cd.IdentityOptions.IdentityIncrement, new Scope()).Sql) + ")";
                notNull = true;
            }
            foreach (var c in cd.Constraints)
            {
                if (c is NullableConstraintDefinition n) notNull |= !n.Nullable;
                else if (c is UniqueConstraintDefinition u) { if (u.IsPrimaryKey) { isPk = true; notNull = true; } else isUnique = true; }
            }
            if (Types.IsString(type)) s += " COLLATE CI";
            if (notNull) s += " NOT NULL";
            if (cd.DefaultConstraint != null)
                s += " DEFAULT (" + Assign(new ColDef { Type = type }, Scalar(cd.DefaultConstraint.Expression, new Scope())) + ")";
            if (Params.Count > 0) throw new TsqlError(128, "Variables are not allowed in a column default.");
            return s;
        }
    }
}
