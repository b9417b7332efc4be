// Stand-in for SQL Server (not the real product): T-SQL built-in functions that SQLite lacks, registered as
// SQLite functions on the engine's connection, plus the case-insensitive collation CI.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    static class Functions
    {
        static Engine E;
        static string DateFormat => E.Current?.S.DateFormat ?? "mdy";

        static object Wrap(Func<object> f)
        {
            try { return f(); }
            catch (TsqlError e) { E.PendingError = e; throw; }
        }
        static bool Null(object v) => v == null || v is DBNull;
        static DateTime D(object v) => (DateTime)Types.FromStorage(v, Types.DateTime, DateFormat);
        static long L(object v) => System.Convert.ToInt64(Types.FromStorage(v, Types.BigInt));
        static string S(object v) => v is string s ? s : Types.ToText(v);

        public static void Register(Engine engine)
        {
            E = engine;
            var c = engine.Conn;
            c.CreateCollation("CI", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
            void F(string name, Func<object[], object> f, bool det = true) => c.CreateFunction<object>(name, a => Wrap(() => f(a)), det);

            F("tsql_now", a => Types.FormatDate(DateTime.Now), false);
            F("tsql_dt", a => Null(a[0]) ? DBNull.Value : (object)Types.FormatDate(D(a[0])));
            F("tsql_dateadd", a => Null(a[1]) || Null(a[2]) ? DBNull.Value : (object)Types.FormatDate(DateAdd((string)a[0], System.Convert.ToDouble(a[1], CultureInfo.InvariantCulture), D(a[2]))));
            F("tsql_datediff", a => Null(a[1]) || Null(a[2]) ? DBNull.Value : (object)DateDiff((string)a[0], D(a[1]), D(a[2])));
            F("tsql_datepart", a => Null(a[1]) ? DBNull.Value : (object)DatePart((string)a[0], D(a[1])));
            F("tsql_datename", a => Null(a[1]) ? DBNull.Value : (object)DateName((string)a[0], D(a[1])));
            F("tsql_convert", a => Types.ToStorage(ConvertText((string)a[0], (int)(long)a[1], a[2], (string)a[3], DateFormat)));
            F("tsql_len", a => Null(a[0]) ? DBNull.Value : (object)(long)S(a[0]).TrimEnd(' ').Length);
            F("tsql_substring", a =>
            {
                if (Null(a[0]) || Null(a[1]) || Null(a[2])) return DBNull.Value;
                string s = S(a[0]); long start = L(a[1]), len = L(a[2]);
                if (len < 0) throw new TsqlError(537, "Invalid length parameter passed to the LEFT or SUBSTRING function.");
                long from = Math.Max(1, start), to = Math.Min(s.Length + 1, start + len);
                return to <= from ? "" : s.Substring((int)from - 1, (int)(to - from));
            });
            // A negative length gives an empty string here, both in LEFT and in RIGHT below, while
            // SQL Server raises an invalid length error for both.
            F("tsql_left", a => Null(a[0]) || Null(a[1]) ? DBNull.Value : (object)S(a[0]).Substring(0, (int)Math.Min(Math.Max(0, L(a[1])), S(a[0]).Length)));
            F("tsql_right", a =>
            {
                if (Null(a[0]) || Null(a[1])) return DBNull.Value;
                string s = S(a[0]); int n = (int)Math.Min(Math.Max(0, L(a[1])), s.Length);
                return s.Substring(s.Length - n);
            });
            // Matching always ignores case here, whatever the collation, while SQL Server follows
            // the collation of the input; CHARINDEX below does the same.
            F("tsql_replace", a => Null(a[0]) || Null(a[1]) || Null(a[2]) ? DBNull.Value
                : (object)(S(a[1]).Length == 0 ? S(a[0]) : S(a[0]).Replace(S(a[1]), S(a[2]), StringComparison.OrdinalIgnoreCase)));
            F("tsql_charindex", a =>
            {
                if (Null(a[0]) || Null(a[1])) return DBNull.Value;
                string find = S(a[0]), s = S(a[1]); int start = a.Length > 2 && !Null(a[2]) ? (int)Math.Max(1, L(a[2])) : 1;
                if (find.Length == 0 || start > s.Length) return 0L;
                return (long)(s.IndexOf(find, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
            });
            F("tsql_str", a =>
            {
                if (Null(a[0])) return DBNull.Value;
                int len = a.Length > 1 && !Null(a[1]) ? (int)L(a[1]) : 10, dec = a.Length > 2 && !Null(a[2]) ? (int)L(a[2]) : 0;
                decimal v = Math.Round((decimal)System.Convert.ToDouble(a[0], CultureInfo.InvariantCulture), Math.Min(dec, 16), MidpointRounding.AwayFromZero);
                string s = v.ToString("F" + Math.Min(dec, 16), CultureInfo.InvariantCulture);
                return s.Length > len ? new string('*', len) : s.PadLeft(len);
            });
            F("tsql_space", a => Null(a[0]) ? DBNull.Value : (object)new string(' ', (int)Math.Max(0, L(a[0]))));
            F("tsql_reverse", a => Null(a[0]) ? DBNull.Value : (object)new string(S(a[0]).Reverse().ToArray()));
            // A negative count gives an empty string here, unlike SQL Server, which returns NULL.
            F("tsql_replicate", a => Null(a[0]) || Null(a[1]) ? DBNull.Value : (object)string.Concat(Enumerable.Repeat(S(a[0]), (int)Math.Max(0, L(a[1])))));
            F("tsql_round", a =>
            {
                if (Null(a[0]) || Null(a[1])) return DBNull.Value;
                int n = (int)L(a[1]); bool trunc = a.Length > 2 && !Null(a[2]) && L(a[2]) != 0;
                if (a[0] is long l && n >= 0) return l;
                decimal v = (decimal)System.Convert.ToDouble(a[0], CultureInfo.InvariantCulture), p = (decimal)Math.Pow(10, Math.Abs(n));
                decimal r = n >= 0 ? (trunc ? decimal.Truncate(v * p) / p : Math.Round(v, Math.Min(n, 28), MidpointRounding.AwayFromZero))
                                   : (trunc ? decimal.Truncate(v / p) * p : Math.Round(v / p, MidpointRounding.AwayFromZero) * p);
                return a[0] is long ? (object)(long)r : (double)r;
            });
            F("tsql_ceiling", a => Null(a[0]) ? DBNull.Value : a[0] is long ? a[0] : Math.Ceiling(System.Convert.ToDouble(a[0], CultureInfo.InvariantCulture)));
            F("tsql_floor", a => Null(a[0]) ? DBNull.Value : a[0] is long ? a[0] : Math.Floor(System.Convert.ToDouble(a[0], CultureInfo.InvariantCulture)));
            F("tsql_power", a => Null(a[0]) || Null(a[1]) ? DBNull.Value : (object)Math.Pow(System.Convert.ToDouble(a[0], CultureInfo.InvariantCulture), System.Convert.ToDouble(a[1], CultureInfo.InvariantCulture)));
            F("tsql_sqrt", a => Null(a[0]) ? DBNull.Value : (object)Math.Sqrt(System.Convert.ToDouble(a[0], CultureInfo.InvariantCulture)));
            F("tsql_sign", a => Null(a[0]) ? DBNull.Value : (object)(long)Math.Sign(System.Convert.ToDouble(a[0], CultureInfo.InvariantCulture)));
            F("tsql_isnumeric", a => Null(a[0]) ? 0L : a[0] is long || a[0] is double ? 1L
                : decimal.TryParse(S(a[0]).Trim(), NumberStyles.Float | NumberStyles.AllowCurrencySymbol, CultureInfo.InvariantCulture, out _) ? 1L : 0L);
            F("tsql_isdate", a => !Null(a[0]) && a[0] is string s && s.Trim().Length > 0 && Types.TryParseDate(s, DateFormat, out _) ? 1L : 0L);
            F("tsql_quotename", a =>
            {
                if (Null(a[0])) return DBNull.Value;
                string s = S(a[0]), q = a.Length > 1 && !Null(a[1]) ? S(a[1]) : "[";
                if (s.Length > 128) return DBNull.Value;
                // Only brackets and quotes are accepted; SQL Server also accepts parentheses,
                // angle brackets, braces and the backtick, for which this stub gives NULL.
                if (q == "[" || q == "]") return "[" + s.Replace("]", "]]") + "]";
                if (q == "\"") return "\"" + s.Replace("\"", "\"\"") + "\"";
                if (q == "'") return "'" + s.Replace("'", "''") + "'";
                return DBNull.Value;
            });
            F("tsql_parsename", a =>
            {
                if (Null(a[0]) || Null(a[1])) return DBNull.Value;
                var parts = SplitName(S(a[0]));
                long n = L(a[1]);
                if (parts == null || n < 1 || n > 4 || n > parts.Length) return DBNull.Value;
                var p = parts[parts.Length - (int)n];
                return p.Length == 0 ? DBNull.Value : (object)p;
            });
            F("tsql_divzero", a => throw new TsqlError(8134, "Divide by zero error encountered."), false);
            F("tsql_newid", a => Guid.NewGuid().ToString().ToUpperInvariant(), false);
            F("tsql_nextid", a =>
            {
                string key = (string)a[0]; long seed = (long)a[1], step = (long)a[2];
                long next = Null(a[3]) ? seed : (long)a[3] + step;
                if (E.IdentityNext.TryGetValue(key, out var n) && (step > 0 ? n > next : n < next)) next = n;
                E.IdentityNext[key] = next + step;
                if (E.Current != null) E.Current.S.Identity = next;
                return next;
            }, false);
            F("tsql_udf", a => E.Current.CallFunction((string)a[0], (string)a[1], a.Skip(2).ToArray()), false);
            F("tsql_objectid", a => Null(a[0]) ? DBNull.Value : E.Current.ObjectId(S(a[0]), a.Length > 1 && !Null(a[1]) ? S(a[1]) : null), false);
            F("tsql_dbname", a => Null(a[0]) ? DBNull.Value : (object)SystemObjects.DbNameOf(E, L(a[0])) ?? DBNull.Value, false);
            F("tsql_dbid", a => Null(a[0]) ? DBNull.Value : (object)SystemObjects.DbIdOf(E, S(a[0])) ?? DBNull.Value, false);
            F("tsql_serverproperty", a => SystemObjects.ServerProperty(E, S(a[0])), false);
            F("tsql_databasepropertyex", a => SystemObjects.DatabaseProperty(E, S(a[0]), S(a[1])), false);
            F("tsql_binary_checksum", a => (long)BinaryChecksum(a));
            c.CreateAggregate<object, long, long>("tsql_checksum_agg", 0L,
                (acc, v) => Null(v) ? acc : (long)((int)acc ^ (int)System.Convert.ToInt64(v, CultureInfo.InvariantCulture)), acc => acc, true);
        }

        /// <summary>PARSENAME's split of "a.b.c" with [ ] and " " quoting; null when not a valid name.</summary>
        internal static string[] SplitName(string s)
        {
            var parts = new System.Collections.Generic.List<string>(); var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '[' || ch == '"')
                {
                    char close = ch == '[' ? ']' : '"'; i++;
                    for (; i < s.Length; i++)
                    {
                        if (s[i] == close) { if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i++; } else break; }
                        else sb.Append(s[i]);
                    }
                }
                else if (ch == '.') { parts.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(ch);
            }
            parts.Add(sb.ToString());
            return parts.Count > 4 ? null : parts.ToArray();
        }

        static int BinaryChecksum(object[] a)
        {
            int h = 0;
            foreach (var v in a)
            {
                byte[] bytes = Null(v) ? new byte[0] : v is byte[] b ? b : Encoding.UTF8.GetBytes(Types.ToText(v));
                foreach (var x in bytes) h = (h << 4 | (int)((uint)h >> 28)) ^ x;
                h = (h << 4 | (int)((uint)h >> 28)) ^ 0x5A;
            }
            return h;
        }

        // ---------- dates ----------
        internal static string Part(string p)
        {
            switch (p.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return "year";
                case "quarter": case "qq": case "q": return "quarter";
                case "month": case "mm": case "m": return "month";
                case "dayofyear": case "dy": case "y": return "dayofyear";
                case "day": case "dd": case "d": return "day";
                case "week": case "wk": case "ww": return "week";
                case "weekday": case "dw": case "w": return "weekday";
                case "hour": case "hh": return "hour";
                case "minute": case "mi": case "n": return "minute";
                case "second": case "ss": case "s": return "second";
                case "millisecond": case "ms": return "millisecond";
                default: throw new TsqlError(155, "'" + p + "' is not a recognized datepart option.");
            }
        }

        static DateTime DateAdd(string part, double n, DateTime d)
        {
            if (part == "days") return d.AddDays(n);   // datetime + number
            int i = (int)Math.Truncate(n);
            switch (Part(part))
            {
                case "year": return d.AddYears(i);
                case "quarter": return d.AddMonths(3 * i);
                case "month": return d.AddMonths(i);
                case "dayofyear": case "day": case "weekday": return d.AddDays(i);
                case "week": return d.AddDays(7 * i);
                case "hour": return d.AddHours(i);
                case "minute": return d.AddMinutes(i);
                case "second": return d.AddSeconds(i);
                default: return d.AddMilliseconds(i);
            }
        }

        static long DateDiff(string part, DateTime a, DateTime b)
        {
            switch (Part(part))
            {
                case "year": return b.Year - a.Year;
                case "quarter": return (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3;
                case "month": return (b.Year - a.Year) * 12 + b.Month - a.Month;
                case "dayofyear": case "day": return (long)(b.Date - a.Date).TotalDays;
                case "week": return ((long)(b.Date - a.Date).TotalDays + (int)a.DayOfWeek - (int)b.DayOfWeek) / 7;
                case "weekday": return (long)(b.Date - a.Date).TotalDays;
                case "hour": return (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                case "minute": return (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                case "second": return (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                default: return (long)(b - a).TotalMilliseconds;
            }
        }
        static long Trunc(DateTime d, long unit) => d.Ticks / unit * unit;

        static long DatePart(string part, DateTime d)
        {
            switch (Part(part))
            {
                case "year": return d.Year;
                case "quarter": return (d.Month - 1) / 3 + 1;
                case "month": return d.Month;
                case "dayofyear": return d.DayOfYear;
                case "day": return d.Day;
                // Weeks and weekdays always start on Sunday here, whereas SQL Server follows SET
                // DATEFIRST for these parts.
                case "week": return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
                case "weekday": return (int)d.DayOfWeek + 1;
                case "hour": return d.Hour;
                case "minute": return d.Minute;
                case "second": return d.Second;
                default: return d.Millisecond;
            }
        }

        static string DateName(string part, DateTime d)
        {
            switch (Part(part))
            {
                // Month and weekday names are always English here; SQL Server uses the session
                // language.
                case "month": return d.ToString("MMMM", CultureInfo.InvariantCulture);
                case "weekday": return d.DayOfWeek.ToString();
                default: return DatePart(part, d).ToString(CultureInfo.InvariantCulture);
            }
        }

        // ---------- CONVERT / CAST ----------
        /// <summary>CONVERT(dst, value, style) where value is a SQLite value of SQL Server type src; returns a .NET value.</summary>
        internal static object ConvertText(string dstName, int style, object value, string srcName, string dateFormat)
        {
            if (Null(value)) return DBNull.Value;
            var dst = Types.Parse(dstName, out _);
            var src = srcName.Length == 0 ? null : Types.Parse(srcName, out _);
            return ConvertValue(src == null ? value : Types.FromStorage(value, src, dateFormat), src, dst, style, dateFormat);
        }

        /// <summary>A .NET value of type src converted to type dst as T-SQL's CONVERT does.</summary>
        internal static object ConvertValue(object v, SqlType src, SqlType dst, int style, string dateFormat)
        {
            if (Null(v)) return DBNull.Value;
            if (Types.IsString(dst))
            {
                string s;
                if (v is DateTime d) s = Types.DateToText(d, style);
                else if (v is decimal m && src != null) s = m.ToString("F" + Types.ScaleOf(src), CultureInfo.InvariantCulture);
                else if (v is double dbl && src != null && src.DbType == SqlDbType.Float) s = style == 0 ? dbl.ToString("0.#####", CultureInfo.InvariantCulture) : Types.ToText(dbl);
                else s = Types.ToText(v);
                return Types.ToText(s, dst);
            }
            if (Types.IsDate(dst))
            {
                if (v is string s) { var d = Types.TextToDate(s, style, dateFormat); return dst.DbType == SqlDbType.Date ? d.Date : d; }
                return Types.FromStorage(Types.ToStorage(v), dst, dateFormat);
            }
            if (v is string str && Types.IsNumeric(dst)) v = str.Trim();
            return Types.FromStorage(Types.ToStorage(v), dst, dateFormat);
        }
    }
}
