// Stand-in for SQL Server (not the real product): SQL Server types, how their values are stored in SQLite
// (datetime as 'yyyy-MM-dd HH:mm:ss.fff' text, decimal/money as REAL, bit as 0/1, uniqueidentifier as text)
// and the conversions between T-SQL values, SQLite values and .NET values.
using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A T-SQL error: its number, severity and message as SQL Server reports them.</summary>
    sealed class TsqlError : Exception
    {
        public readonly int Number; public readonly byte Severity; public readonly byte State;
        public TsqlError(int number, string message, byte severity = 16, byte state = 1) : base(message)
        { Number = number; Severity = severity; State = state; }
    }

    static class Types
    {
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";

        public static SqlType T(SqlDbType t, int size = 0, byte prec = 0, byte scale = 0) => new SqlType { DbType = t, Size = size, Precision = prec, Scale = scale };
        public static SqlType Int => T(SqlDbType.Int, 4);
        public static SqlType BigInt => T(SqlDbType.BigInt, 8);
        public static SqlType Bit => T(SqlDbType.Bit, 1);
        public static SqlType Float => T(SqlDbType.Float, 8);
        public static SqlType DateTime => T(SqlDbType.DateTime, 8);
        /// <summary>
        /// Out-of-range precision or scale is clamped here. SQL Server rejects a precision above 38
        /// and a scale above the precision.
        /// </summary>
        public static SqlType Dec(int p, int s) => T(SqlDbType.Decimal, 17, (byte)Math.Min(38, Math.Max(1, p)), (byte)Math.Min(38, Math.Max(0, s)));
        public static SqlType NVarChar(int n) => T(SqlDbType.NVarChar, n > 4000 ? -1 : n);
        public static SqlType VarChar(int n) => T(SqlDbType.VarChar, n > 8000 ? -1 : n);

        public static bool IsString(SqlType t) => t != null && (t.DbType == SqlDbType.Char || t.DbType == SqlDbType.VarChar || t.DbType == SqlDbType.NChar
            || t.DbType == SqlDbType.NVarChar || t.DbType == SqlDbType.Text || t.DbType == SqlDbType.NText || t.DbType == SqlDbType.Xml);
        public static bool IsDate(SqlType t) => t != null && (t.DbType == SqlDbType.DateTime || t.DbType == SqlDbType.SmallDateTime || t.DbType == SqlDbType.Date
            || t.DbType == SqlDbType.DateTime2 || t.DbType == SqlDbType.DateTimeOffset);
        public static bool IsInteger(SqlType t) => t != null && (t.DbType == SqlDbType.Int || t.DbType == SqlDbType.BigInt || t.DbType == SqlDbType.SmallInt
            || t.DbType == SqlDbType.TinyInt || t.DbType == SqlDbType.Bit);
        public static bool IsExact(SqlType t) => t != null && (t.DbType == SqlDbType.Decimal || t.DbType == SqlDbType.Money || t.DbType == SqlDbType.SmallMoney);
        public static bool IsFloat(SqlType t) => t != null && (t.DbType == SqlDbType.Float || t.DbType == SqlDbType.Real);
        public static bool IsNumeric(SqlType t) => IsInteger(t) || IsExact(t) || IsFloat(t);
        public static bool IsBinary(SqlType t) => t != null && (t.DbType == SqlDbType.Binary || t.DbType == SqlDbType.VarBinary || t.DbType == SqlDbType.Image || t.DbType == SqlDbType.Timestamp);

        /// <summary>SQL Server's data type precedence (higher wins in an expression).</summary>
        public static int Precedence(SqlType t)
        {
            if (t == null) return -1;
            switch (t.DbType)
            {
                case SqlDbType.DateTimeOffset: return 30; case SqlDbType.DateTime2: return 29; case SqlDbType.DateTime: return 28;
                case SqlDbType.SmallDateTime: return 27; case SqlDbType.Date: return 26; case SqlDbType.Time: return 25;
                case SqlDbType.Float: return 24; case SqlDbType.Real: return 23; case SqlDbType.Decimal: return 22;
                case SqlDbType.Money: return 21; case SqlDbType.SmallMoney: return 20; case SqlDbType.BigInt: return 19;
                case SqlDbType.Int: return 18; case SqlDbType.SmallInt: return 17; case SqlDbType.TinyInt: return 16;
                case SqlDbType.Bit: return 15; case SqlDbType.NText: return 14; case SqlDbType.Text: return 13; case SqlDbType.Image: return 12;
                case SqlDbType.Timestamp: return 11; case SqlDbType.UniqueIdentifier: return 10; case SqlDbType.NVarChar: return 9;
                case SqlDbType.NChar: return 8; case SqlDbType.VarChar: return 7; case SqlDbType.Char: return 6;
                case SqlDbType.VarBinary: return 5; case SqlDbType.Binary: return 4; default: return 0;
            }
        }

        /// <summary>The type of an expression that mixes a and b (CASE branches, UNION columns, arithmetic).</summary>
        public static SqlType Common(SqlType a, SqlType b)
        {
            if (a == null) return b; if (b == null) return a;
            if (IsString(a) && IsString(b))
            {
                bool n = a.DbType == SqlDbType.NVarChar || a.DbType == SqlDbType.NChar || a.DbType == SqlDbType.NText || b.DbType == SqlDbType.NVarChar || b.DbType == SqlDbType.NChar || b.DbType == SqlDbType.NText;
                int size = a.Size == -1 || b.Size == -1 ? -1 : Math.Max(a.Size, b.Size);
                return n ? NVarChar(size) : VarChar(size);
            }
            if (IsExact(a) && IsExact(b) || IsExact(a) && IsInteger(b) || IsInteger(a) && IsExact(b))
            {
                int s = Math.Max(ScaleOf(a), ScaleOf(b)), ip = Math.Max(PrecOf(a) - ScaleOf(a), PrecOf(b) - ScaleOf(b));
                // Past 38 digits this keeps the scale and drops integer digits, whereas SQL Server
                // reduces the scale instead. Addition also gets no extra digit of precision here,
                // unlike in SQL Server.
                return Dec(Math.Min(38, ip + s), s);
            }
            return Precedence(a) >= Precedence(b) ? a : b;
        }
        public static int ScaleOf(SqlType t) => IsExact(t) ? (t.DbType == SqlDbType.Decimal ? t.Scale : 4) : 0;
        public static int PrecOf(SqlType t)
        {
            if (t == null) return 10;
            switch (t.DbType)
            {
                case SqlDbType.Decimal: return t.Precision; case SqlDbType.Money: return 19; case SqlDbType.SmallMoney: return 10;
                case SqlDbType.BigInt: return 19; case SqlDbType.Int: return 10; case SqlDbType.SmallInt: return 5; case SqlDbType.TinyInt: return 3; case SqlDbType.Bit: return 1;
                default: return 18;
            }
        }

        /// <summary>Parses a declared type such as "nvarchar(50)", "decimal(18, 2)", "int identity(1,1)".</summary>
        public static SqlType Parse(string text, out bool identity)
        {
            identity = false;
            string s = (text ?? "").Trim().ToLowerInvariant();
            int ii = s.IndexOf("identity", StringComparison.Ordinal);
            if (ii >= 0) { identity = true; s = s.Substring(0, ii).Trim(); }
            string name = s, args = null;
            int p = s.IndexOf('(');
            if (p >= 0) { name = s.Substring(0, p).Trim(); int q = s.IndexOf(')', p); args = s.Substring(p + 1, (q < 0 ? s.Length : q) - p - 1); }
            int a1 = -2, a2 = 0;
            if (args != null)
            {
                var parts = args.Split(',');
                a1 = parts[0].Trim() == "max" ? -1 : int.Parse(parts[0].Trim(), Inv);
                if (parts.Length > 1) a2 = int.Parse(parts[1].Trim(), Inv);
            }
            return FromName(name, a1, a2);
        }

        /// <summary>A type from its name and arguments (a1 = -2 when none given, -1 for max).</summary>
        public static SqlType FromName(string name, int a1, int a2, int defaultLen = 1)
        {
            int len = a1 == -2 ? defaultLen : a1;
            switch (name.ToLowerInvariant())
            {
                case "bigint": return BigInt;
                case "int": case "integer": return Int;
                case "smallint": return T(SqlDbType.SmallInt, 2);
                case "tinyint": return T(SqlDbType.TinyInt, 1);
                case "bit": return Bit;
                case "decimal": case "numeric": case "dec": return Dec(a1 == -2 ? 18 : a1, a1 == -2 ? 0 : a2);
                case "money": return T(SqlDbType.Money, 8, 19, 4);
                case "smallmoney": return T(SqlDbType.SmallMoney, 4, 10, 4);
                case "float": return Float;
                case "real": return T(SqlDbType.Real, 4);
                case "datetime": return DateTime;
                case "smalldatetime": return T(SqlDbType.SmallDateTime, 4);
                case "date": return T(SqlDbType.Date, 3);
                case "datetime2": return T(SqlDbType.DateTime2, 8, 27, (byte)(a1 == -2 ? 7 : a1));
                case "datetimeoffset": return T(SqlDbType.DateTimeOffset, 10, 34, (byte)(a1 == -2 ? 7 : a1));
                case "time": return T(SqlDbType.Time, 5, 16, (byte)(a1 == -2 ? 7 : a1));
                case "char": case "character": return T(SqlDbType.Char, len);
                case "varchar": return T(SqlDbType.VarChar, len);
                case "nchar": return T(SqlDbType.NChar, len);
                // Any length is accepted here. SQL Server rejects nvarchar above 4000 and varchar
                // above 8000 unless they are given as max.
                case "nvarchar": return T(SqlDbType.NVarChar, len);
                case "sysname": return T(SqlDbType.NVarChar, 128);
                case "text": return T(SqlDbType.Text, -1);
                case "ntext": return T(SqlDbType.NText, -1);
                case "xml": return T(SqlDbType.Xml, -1);
                case "binary": return T(SqlDbType.Binary, len);
                case "varbinary": return T(SqlDbType.VarBinary, len);
                case "image": return T(SqlDbType.Image, -1);
                case "timestamp": case "rowversion": return T(SqlDbType.Timestamp, 8);
                case "uniqueidentifier": return T(SqlDbType.UniqueIdentifier, 16);
                // sql_variant becomes nvarchar(4000), which loses the base type that SQL Server
                // keeps with each value.
                case "sql_variant": return NVarChar(4000);
                default: throw new TsqlError(2715, "Column, parameter, or variable: Cannot find data type " + name + ".");
            }
        }

        /// <summary>The type as a SQLite declared column type ("max" is not a number there).</summary>
        public static string DeclName(SqlType t) => Name(t).Replace("(max)", "(-1)");

        /// <summary>The T-SQL spelling of a type.</summary>
        public static string Name(SqlType t)
        {
            string n = t.DbType.ToString().ToLowerInvariant();
            switch (t.DbType)
            {
                case SqlDbType.Decimal: return "decimal(" + t.Precision + "," + t.Scale + ")";
                case SqlDbType.Char: case SqlDbType.VarChar: case SqlDbType.NChar: case SqlDbType.NVarChar: case SqlDbType.Binary: case SqlDbType.VarBinary:
                    return n + "(" + (t.Size == -1 ? "max" : t.Size.ToString(Inv)) + ")";
                case SqlDbType.DateTime2: case SqlDbType.Time: case SqlDbType.DateTimeOffset: return n + "(" + t.Scale + ")";
                default: return n;
            }
        }

        // ---------- dates ----------
        public static string FormatDate(DateTime d) => d.ToString(DateFormat, Inv);

        static readonly string[] TimeParts = { "", " HH:mm", " HH:mm:ss", " HH:mm:ss.FFFFFFF", " h:mm tt", " h:mm:ss tt", " hh:mm tt", " hh:mm:ss tt", " h:mmtt", " h:mm:sstt", "THH:mm:ss", "THH:mm:ss.FFFFFFF", " H:mm", " H:mm:ss" };
        static readonly string[] Iso = { "yyyy-MM-dd", "yyyy/MM/dd", "yyyy.MM.dd", "yyyyMMdd", "yyyy-M-d", "yyyy/M/d" };
        static readonly string[] Named = { "dd-MMM-yyyy", "d-MMM-yyyy", "dd MMM yyyy", "d MMM yyyy", "MMM dd yyyy", "MMM d yyyy", "MMM  d yyyy", "dd-MMM-yy", "dd MMMM yyyy", "MMMM dd, yyyy" };

        /// <summary>Parses date text the way SQL Server accepts it; dmy/mdy/ymd order comes from SET DATEFORMAT.</summary>
        public static bool TryParseDate(string s, string dateFormat, out DateTime d) => TryParseDate(s, dateFormat, out d, true);

        static bool TryParseDate(string s, string dateFormat, out DateTime d, bool swap)
        {
            d = default;
            if (s == null) return false;
            s = s.Trim();
            if (s.Length == 0) { d = new DateTime(1900, 1, 1); return true; }
            if (s.Length == 23 && System.DateTime.TryParseExact(s, DateFormat, Inv, DateTimeStyles.None, out d)) return true;   // the stored form
            string[] order = dateFormat == "dmy" ? new[] { "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy", "d-M-yyyy", "dd.MM.yyyy", "d.M.yyyy", "dd/MM/yy", "d/M/yy" }
                : dateFormat == "ymd" ? new string[0]
                : new[] { "MM/dd/yyyy", "M/d/yyyy", "MM-dd-yyyy", "M-d-yyyy", "MM.dd.yyyy", "M.d.yyyy", "MM/dd/yy", "M/d/yy" };
            foreach (var group in new[] { Iso, order, Named })
                foreach (var f in group)
                    foreach (var t in TimeParts)
                        if (System.DateTime.TryParseExact(s, f + t, Inv, DateTimeStyles.AllowWhiteSpaces, out d)) return true;
            if (System.DateTime.TryParseExact(s, new[] { "HH:mm", "HH:mm:ss", "HH:mm:ss.FFFFFFF", "h:mm tt" }, Inv, DateTimeStyles.None, out d)) { d = new System.DateTime(1900, 1, 1) + d.TimeOfDay; return true; }
            // lenient: a date impossible in the session's day/month order is read in the other order
            if (swap && (dateFormat == "mdy" || dateFormat == "dmy")) return TryParseDate(s, dateFormat == "mdy" ? "dmy" : "mdy", out d, false);
            return false;
        }

        public static DateTime ParseDate(string s, string dateFormat)
        {
            if (TryParseDate(s, dateFormat, out var d)) return d;
            throw new TsqlError(241, "Conversion failed when converting date and/or time from character string.");
        }

        // ---------- values ----------
        /// <summary>A .NET value as it is stored in / bound to SQLite.</summary>
        public static object ToStorage(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case DBNull _: return DBNull.Value;
                case DateTime d: return FormatDate(d);
                case DateTimeOffset o: return FormatDate(o.DateTime);
                // Values are stored as REAL, so decimal and money keep only about 15 significant
                // digits here, while SQL Server keeps up to 38 digits exactly.
                case decimal m: return (double)m;
                case bool b: return b ? 1L : 0L;
                case Guid g: return g.ToString().ToUpperInvariant();
                case float f: return (double)f;
                case int i: return (long)i;
                case short sh: return (long)sh;
                case byte by: return (long)by;
                case TimeSpan ts: return ts.ToString();
                case char c: return c.ToString();
                default: return v;
            }
        }

        /// <summary>A SQLite (or .NET) value converted to the .NET value of SQL Server type t, as CONVERT would.</summary>
        public static object FromStorage(object v, SqlType t, string dateFormat = "mdy")
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (t == null) return v;
            try
            {
                switch (t.DbType)
                {
                    case SqlDbType.BigInt: return ToLong(v, t);
                    case SqlDbType.Int: return checked((int)ToLong(v, t));
                    case SqlDbType.SmallInt: return checked((short)ToLong(v, t));
                    case SqlDbType.TinyInt: return checked((byte)ToLong(v, t));
                    case SqlDbType.Bit:
                        if (v is string bs) { if (bs.Equals("true", StringComparison.OrdinalIgnoreCase)) return true; if (bs.Equals("false", StringComparison.OrdinalIgnoreCase)) return false; }
                        return ToDecimal(v, t) != 0m;
                    case SqlDbType.Decimal: case SqlDbType.Money: case SqlDbType.SmallMoney:
                        {
                            int sc = ScaleOf(t);
                            return decimal.Parse(Math.Round(ToDecimal(v, t), sc, MidpointRounding.AwayFromZero).ToString("F" + sc, Inv), Inv);
                        }
                    case SqlDbType.Float: return ToDouble(v, t);
                    case SqlDbType.Real: return (float)ToDouble(v, t);
                    case SqlDbType.DateTime: case SqlDbType.SmallDateTime: case SqlDbType.Date: case SqlDbType.DateTime2: case SqlDbType.DateTimeOffset:
                        {
                            DateTime d;
                            if (v is DateTime dt) d = dt;
                            else if (v is string s) d = ParseDate(s, dateFormat);
                            else if (v is long || v is double || v is int || v is decimal) d = new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v, Inv));
                            else throw Conv(v, t);
                            // No rounding happens here. SQL Server rounds datetime to 1/300 second
                            // and smalldatetime to the minute.
                            return t.DbType == SqlDbType.Date ? d.Date : d;
                        }
                    case SqlDbType.Time:
                        return v is string ts && TimeSpan.TryParse(ts, Inv, out var span) ? span : (object)((DateTime)FromStorage(v, DateTime, dateFormat)).TimeOfDay;
                    case SqlDbType.UniqueIdentifier:
                        if (v is Guid) return v;
                        if (v is byte[] gb && gb.Length == 16) return new Guid(gb);
                        if (Guid.TryParse(v.ToString(), out var g)) return g;
                        throw new TsqlError(8169, "Conversion failed when converting from a character string to uniqueidentifier.");
                    case SqlDbType.Binary: case SqlDbType.VarBinary: case SqlDbType.Image: case SqlDbType.Timestamp:
                        if (v is byte[]) return v;
                        // Every string gives UTF-16 bytes, whereas SQL Server converts a varchar
                        // using the bytes of its code page.
                        if (v is string bstr) return Encoding.Unicode.GetBytes(bstr);
                        // This gives eight little-endian bytes, whereas SQL Server converts an int
                        // to four bytes, most significant first.
                        if (v is long bl) return BitConverter.GetBytes(bl);
                        throw Conv(v, t);
                    default:
                        return ToText(v, t);
                }
            }
            catch (OverflowException) { throw new TsqlError(8115, "Arithmetic overflow error converting expression to data type " + Name(t) + "."); }
        }

        static TsqlError Conv(object v, SqlType t)
        {
            string src = v is string ? "varchar" : v is double ? "float" : v is long ? "int" : "expression";
            return new TsqlError(245, "Conversion failed when converting the " + src + " value '" + v + "' to data type " + Name(t) + ".");
        }

        static long ToLong(object v, SqlType t)
        {
            switch (v)
            {
                case long l: return l;
                case int i: return i;
                case short sh: return sh;
                case byte b: return b;
                case bool bo: return bo ? 1 : 0;
                case double d: return checked((long)Math.Truncate(d));
                case float f: return checked((long)Math.Truncate(f));
                case decimal m: return (long)decimal.Truncate(m);
                case string s:
                    if (long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out var r)) return r;
                    throw Conv(v, t);
                default: return Convert.ToInt64(v, Inv);
            }
        }

        static decimal ToDecimal(object v, SqlType t)
        {
            switch (v)
            {
                case double d: return (decimal)d;
                case float f: return (decimal)f;
                case long l: return l;
                case decimal m: return m;
                case bool b: return b ? 1 : 0;
                case string s:
                    if (decimal.TryParse(s.Trim(), NumberStyles.Float, Inv, out var r)) return r;
                    throw Conv(v, t);
                default: return Convert.ToDecimal(v, Inv);
            }
        }

        static double ToDouble(object v, SqlType t)
        {
            if (v is string s) { if (double.TryParse(s.Trim(), NumberStyles.Float, Inv, out var r)) return r; throw Conv(v, t); }
            if (v is bool b) return b ? 1 : 0;
            return Convert.ToDouble(v, Inv);
        }

        /// <summary>A value as text, the way CONVERT(varchar, value) prints it by default.</summary>
        public static string ToText(object v, SqlType t = null)
        {
            string s;
            switch (v)
            {
                case string str: s = str; break;
                // This prints up to 15 digits before switching to an exponent. SQL Server's
                // default style shows at most six digits and uses scientific notation when needed.
                case double d: s = Math.Abs(d) >= 1e15 || (d != 0 && Math.Abs(d) < 1e-4) ? d.ToString("0.#####e+0", Inv) : ((decimal)d).ToString(Inv); break;
                case float f: s = ((decimal)f).ToString(Inv); break;
                case decimal m: s = m.ToString(Inv); break;
                case DateTime dt: s = dt.ToString("MMM dd yyyy hh:mmtt", Inv).Replace(" 0", "  "); break;
                case bool b: s = b ? "1" : "0"; break;
                case byte[] bytes: s = "0x" + BitConverter.ToString(bytes).Replace("-", ""); break;
                case Guid g: s = g.ToString().ToUpperInvariant(); break;
                default: s = Convert.ToString(v, Inv); break;
            }
            if (t != null && t.Size > 0 && (t.DbType == SqlDbType.Char || t.DbType == SqlDbType.NChar))
                s = s.Length > t.Size ? s.Substring(0, t.Size) : s.PadRight(t.Size);
            else if (t != null && t.Size > 0 && s.Length > t.Size && IsString(t)) s = s.Substring(0, t.Size);
            return s;
        }

        /// <summary>The type of a value when nothing better is known (computed columns of unknown type).</summary>
        public static SqlType OfValue(object v)
        {
            switch (v)
            {
                case long l: return l >= int.MinValue && l <= int.MaxValue ? Int : BigInt;
                case int _: return Int;
                case double _: return Dec(38, 10);
                case decimal _: return Dec(38, 10);
                case byte[] _: return T(SqlDbType.VarBinary, -1);
                case DateTime _: return DateTime;
                case bool _: return Bit;
                case Guid _: return T(SqlDbType.UniqueIdentifier, 16);
                default: return NVarChar(4000);
            }
        }

        // ---------- CONVERT styles ----------
        /// <summary>CONVERT(string type, datetime, style).</summary>
        public static string DateToText(DateTime d, int style)
        {
            switch (style)
            {
                case 1: return d.ToString("MM/dd/yy", Inv);
                case 101: return d.ToString("MM/dd/yyyy", Inv);
                case 2: return d.ToString("yy.MM.dd", Inv);
                case 102: return d.ToString("yyyy.MM.dd", Inv);
                case 3: return d.ToString("dd/MM/yy", Inv);
                case 103: return d.ToString("dd/MM/yyyy", Inv);
                case 4: return d.ToString("dd.MM.yy", Inv);
                case 104: return d.ToString("dd.MM.yyyy", Inv);
                case 5: return d.ToString("dd-MM-yy", Inv);
                case 105: return d.ToString("dd-MM-yyyy", Inv);
                case 6: return d.ToString("dd MMM yy", Inv);
                case 106: return d.ToString("dd MMM yyyy", Inv);
                case 7: return d.ToString("MMM dd, yy", Inv);
                case 107: return d.ToString("MMM dd, yyyy", Inv);
                case 8: case 108: return d.ToString("HH:mm:ss", Inv);
                case 10: return d.ToString("MM-dd-yy", Inv);
                case 110: return d.ToString("MM-dd-yyyy", Inv);
                case 11: return d.ToString("yy/MM/dd", Inv);
                case 111: return d.ToString("yyyy/MM/dd", Inv);
                case 12: return d.ToString("yyMMdd", Inv);
                case 112: return d.ToString("yyyyMMdd", Inv);
                case 20: case 120: return d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
                case 21: case 121: case 25: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
                case 23: return d.ToString("yyyy-MM-dd", Inv);
                case 126: case 127: return d.ToString(d.Millisecond == 0 ? "yyyy-MM-ddTHH:mm:ss" : "yyyy-MM-ddTHH:mm:ss.fff", Inv);
                case 9: case 109: return d.ToString("MMM dd yyyy hh:mm:ss:ffftt", Inv).Replace(" 0", "  ");
                case 13: case 113: return d.ToString("dd MMM yyyy HH:mm:ss:fff", Inv);
                case 14: case 114: return d.ToString("HH:mm:ss:fff", Inv);
                // An unknown style falls back to the default text, whereas SQL Server raises an
                // error for it.
                default: return ToText(d);
            }
        }

        /// <summary>CONVERT(datetime, string, style): the style fixes the day/month order.</summary>
        public static DateTime TextToDate(string s, int style, string dateFormat)
        {
            switch (style)
            {
                case 103: case 3: case 104: case 4: case 105: case 5: case 106: case 6: case 113: case 13: return ParseDate(s, "dmy");
                case 101: case 1: case 110: case 10: case 107: case 7: return ParseDate(s, "mdy");
                case 111: case 11: case 112: case 12: case 120: case 20: case 121: case 21: case 23: case 126: case 127: case 102: case 2: return ParseDate(s, "ymd");
                default: return ParseDate(s, dateFormat);
            }
        }
    }
}
