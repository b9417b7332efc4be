// Stand-in for SQL Server (not the real product): builds TDS response tokens in memory and
// encodes values of the supported SQL Server types.
using System;
using System.Data;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>How one value travels on the wire: the TDS type byte and its TYPE_INFO.</summary>
    internal sealed class TdsType
    {
        public byte Code;
        public int MaxLength;     // for the length-prefixed types; 0xFFFF for PLP (max)
        public byte Precision;
        public byte Scale;
        public bool Plp;          // varchar(max) and the like: partially length-prefixed
        public bool Long;         // text, ntext, image
        public bool HasCollation; // char types
        public bool Unicode;
        public bool Fixed;        // a NOT NULL int, bit, float, money or datetime column: no length bytes
        public byte FixedCode;    // its fixed-length type (INT4, BIT, FLT8, ...)
        public SqlDbType DbType;

        public const byte Guid = 0x24;
        public const byte IntN = 0x26;
        public const byte DateN = 0x28;
        public const byte TimeN = 0x29;
        public const byte DateTime2N = 0x2A;
        public const byte BitN = 0x68;
        public const byte DecimalN = 0x6A;
        public const byte NumericN = 0x6C;
        public const byte FltN = 0x6D;
        public const byte MoneyN = 0x6E;
        public const byte DateTimeN = 0x6F;
        public const byte Image = 0x22;
        public const byte Text = 0x23;
        public const byte NText = 0x63;
        public const byte BigVarBinary = 0xA5;
        public const byte BigVarChar = 0xA7;
        public const byte BigBinary = 0xAD;
        public const byte BigChar = 0xAF;
        public const byte NVarChar = 0xE7;
        public const byte NChar = 0xEF;

        /// <summary>SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, ignore case/kana/width, sort id 52 (code page 1252).</summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private static Encoding ansi;

        public static Encoding Ansi
        {
            get
            {
                if (ansi == null)
                {
                    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                    ansi = Encoding.GetEncoding(1252);
                }
                return ansi;
            }
        }

        /// <summary>The wire type of a result column. SqlClient reads the values of a NOT NULL column by the
        /// fixed-length type (INT4 rather than INTN), so such columns must be sent with it.</summary>
        public static TdsType ForColumn(SqlType type, bool nullable)
        {
            TdsType t = For(type, false);
            if (nullable) return t;
            byte code = 0;
            switch (t.Code)
            {
                case IntN: code = t.MaxLength == 1 ? (byte)0x30 : t.MaxLength == 2 ? (byte)0x34 : t.MaxLength == 4 ? (byte)0x38 : (byte)0x7F; break;
                case BitN: code = 0x32; break;
                case FltN: code = t.MaxLength == 4 ? (byte)0x3B : (byte)0x3E; break;
                case MoneyN: code = t.MaxLength == 4 ? (byte)0x7A : (byte)0x3C; break;
                case DateTimeN: code = t.MaxLength == 4 ? (byte)0x3A : (byte)0x3D; break;
            }
            if (code == 0) return t;
            t.Fixed = true;
            t.FixedCode = code;
            return t;
        }

        /// <summary>The nullable wire type for an engine type. forParam: text types become (max) types.</summary>
        public static TdsType For(SqlType type, bool forParam)
        {
            if (type == null) type = new SqlType { DbType = SqlDbType.NVarChar, Size = -1 };
            TdsType t = new TdsType();
            t.DbType = type.DbType;
            int size = type.Size;
            switch (type.DbType)
            {
                case SqlDbType.BigInt: t.Code = IntN; t.MaxLength = 8; break;
                case SqlDbType.Int: t.Code = IntN; t.MaxLength = 4; break;
                case SqlDbType.SmallInt: t.Code = IntN; t.MaxLength = 2; break;
                case SqlDbType.TinyInt: t.Code = IntN; t.MaxLength = 1; break;
                case SqlDbType.Bit: t.Code = BitN; t.MaxLength = 1; break;
                case SqlDbType.Decimal:
                    t.Code = DecimalN;
                    t.MaxLength = 17;
                    t.Precision = type.Precision == 0 ? (byte)18 : type.Precision;
                    t.Scale = type.Scale;
                    break;
                case SqlDbType.Money: t.Code = MoneyN; t.MaxLength = 8; break;
                case SqlDbType.SmallMoney: t.Code = MoneyN; t.MaxLength = 4; break;
                case SqlDbType.Float: t.Code = FltN; t.MaxLength = 8; break;
                case SqlDbType.Real: t.Code = FltN; t.MaxLength = 4; break;
                case SqlDbType.DateTime: t.Code = DateTimeN; t.MaxLength = 8; break;
                case SqlDbType.SmallDateTime: t.Code = DateTimeN; t.MaxLength = 4; break;
                case SqlDbType.Date: t.Code = DateN; break;
                case SqlDbType.DateTime2: t.Code = DateTime2N; t.Scale = 7; break;
                case SqlDbType.Time: t.Code = TimeN; t.Scale = 7; break;
                case SqlDbType.UniqueIdentifier: t.Code = Guid; t.MaxLength = 16; break;
                case SqlDbType.Char:
                case SqlDbType.VarChar:
                    t.Code = type.DbType == SqlDbType.Char ? BigChar : BigVarChar;
                    t.HasCollation = true;
                    SetSize(t, size, 1);
                    break;
                case SqlDbType.NChar:
                case SqlDbType.NVarChar:
                    t.Code = type.DbType == SqlDbType.NChar ? NChar : NVarChar;
                    t.HasCollation = true;
                    t.Unicode = true;
                    SetSize(t, size, 2);
                    break;
                case SqlDbType.Binary:
                case SqlDbType.VarBinary:
                case SqlDbType.Timestamp:
                    t.Code = type.DbType == SqlDbType.VarBinary ? BigVarBinary : BigBinary;
                    SetSize(t, type.DbType == SqlDbType.Timestamp ? 8 : size, 1);
                    break;
                case SqlDbType.Text:
                    if (forParam) return For(new SqlType { DbType = SqlDbType.VarChar, Size = -1 }, true);
                    t.Code = Text; t.Long = true; t.HasCollation = true; t.MaxLength = 0x7FFFFFFF;
                    break;
                case SqlDbType.NText:
                    if (forParam) return For(new SqlType { DbType = SqlDbType.NVarChar, Size = -1 }, true);
                    t.Code = NText; t.Long = true; t.HasCollation = true; t.Unicode = true; t.MaxLength = 0x7FFFFFFE;
                    break;
                case SqlDbType.Image:
                    if (forParam) return For(new SqlType { DbType = SqlDbType.VarBinary, Size = -1 }, true);
                    t.Code = Image; t.Long = true; t.MaxLength = 0x7FFFFFFF;
                    break;
                // SQL Server sends xml and sql_variant columns with their own TDS types rather
                // than as nvarchar(max).
                default:
                    // Anything else (xml, sql_variant, ...) goes out as nvarchar(max) text.
                    return For(new SqlType { DbType = SqlDbType.NVarChar, Size = -1 }, forParam);
            }
            return t;
        }

        private static void SetSize(TdsType t, int size, int bytesPerChar)
        {
            if (size < 0 || size * bytesPerChar > 8000)
            {
                if (t.Code == BigChar || t.Code == NChar || t.Code == BigBinary)
                {
                    t.MaxLength = 8000;
                    return;
                }
                t.Plp = true;
                t.MaxLength = 0xFFFF;
            }
            else
            {
                t.MaxLength = size == 0 ? 8000 : size * bytesPerChar;
            }
        }
    }

    /// <summary>A growable little-endian buffer of TDS tokens.</summary>
    internal sealed class TdsWriter
    {
        private readonly MemoryStream buffer = new MemoryStream();

        public long Position { get { return buffer.Position; } }

        public byte[] ToArray() { return buffer.ToArray(); }

        public void Clear() { buffer.SetLength(0); }

        /// <summary>Drops what was written after position (a result set that failed half-way).</summary>
        public void Truncate(long position) { buffer.SetLength(position); }

        public void Byte(int value) { buffer.WriteByte((byte)value); }

        public void Bytes(byte[] value) { buffer.Write(value, 0, value.Length); }

        public void UShort(int value)
        {
            buffer.WriteByte((byte)value);
            buffer.WriteByte((byte)(value >> 8));
        }

        public void Int(int value)
        {
            UShort(value);
            UShort(value >> 16);
        }

        public void Long(long value)
        {
            Int((int)value);
            Int((int)(value >> 32));
        }

        /// <summary>B_VARCHAR: a byte count of characters, then UTF-16.</summary>
        public void BVarChar(string value)
        {
            value = value ?? "";
            Byte(value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        /// <summary>US_VARCHAR: a ushort count of characters, then UTF-16.</summary>
        public void UsVarChar(string value)
        {
            value = value ?? "";
            UShort(value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        /// <summary>Patches a ushort written earlier (token lengths).</summary>
        public void PatchUShort(long at, int value)
        {
            long end = buffer.Position;
            buffer.Position = at;
            UShort(value);
            buffer.Position = end;
        }

        /// <summary>TYPE_INFO for a column or a returned parameter.</summary>
        public void TypeInfo(TdsType t, string tableName)
        {
            if (t.Fixed)
            {
                Byte(t.FixedCode);
                return;
            }
            Byte(t.Code);
            switch (t.Code)
            {
                case TdsType.DateN:
                    break;
                case TdsType.TimeN:
                case TdsType.DateTime2N:
                    Byte(t.Scale);
                    break;
                case TdsType.DecimalN:
                case TdsType.NumericN:
                    Byte(t.MaxLength);
                    Byte(t.Precision);
                    Byte(t.Scale);
                    break;
                case TdsType.Text:
                case TdsType.NText:
                case TdsType.Image:
                    Int(t.MaxLength);
                    if (t.HasCollation) Bytes(TdsType.Collation);
                    if (string.IsNullOrEmpty(tableName))
                    {
                        Byte(0);
                    }
                    else
                    {
                        string[] parts = tableName.Split('.');
                        Byte(parts.Length);
                        foreach (string part in parts) UsVarChar(part);
                    }
                    break;
                case TdsType.BigVarBinary:
                case TdsType.BigBinary:
                case TdsType.BigVarChar:
                case TdsType.BigChar:
                case TdsType.NVarChar:
                case TdsType.NChar:
                    UShort(t.MaxLength);
                    // Every char column gets the one fixed collation; SQL Server sends each
                    // column's own collation.
                    if (t.HasCollation) Bytes(TdsType.Collation);
                    break;
                default:
                    Byte(t.MaxLength);
                    break;
            }
        }

        /// <summary>One value in the format TYPE_INFO announced.</summary>
        public void Value(TdsType t, object value)
        {
            bool isNull = value == null || value is DBNull;
            if (t.Plp)
            {
                if (isNull)
                {
                    Long(-1);
                    return;
                }
                byte[] data = VariableBytes(t, value);
                Long(data.Length);
                if (data.Length > 0)
                {
                    Int(data.Length);
                    Bytes(data);
                }
                Int(0);
                return;
            }
            if (t.Long)
            {
                if (isNull)
                {
                    Byte(0);
                    return;
                }
                byte[] data = VariableBytes(t, value);
                // The text pointer and timestamp go out as zeros; SQL Server sends real ones with
                // each text, ntext or image value.
                Byte(16);
                Bytes(new byte[16]); // text pointer
                Bytes(new byte[8]);  // timestamp
                Int(data.Length);
                Bytes(data);
                return;
            }
            switch (t.Code)
            {
                case TdsType.BigVarBinary:
                case TdsType.BigBinary:
                case TdsType.BigVarChar:
                case TdsType.BigChar:
                case TdsType.NVarChar:
                case TdsType.NChar:
                    if (isNull)
                    {
                        UShort(0xFFFF);
                        return;
                    }
                    byte[] data = VariableBytes(t, value);
                    if (data.Length > 8000) Array.Resize(ref data, 8000);
                    UShort(data.Length);
                    Bytes(data);
                    return;
            }
            if (t.Fixed)
            {
                // No length byte; a null in a NOT NULL column cannot be sent, so it goes as zero.
                TdsWriter one = new TdsWriter();
                one.Value(TdsType.For(new SqlType { DbType = t.DbType }, false), isNull ? Zero(t.DbType) : value);
                byte[] bytes = one.ToArray();
                buffer.Write(bytes, 1, bytes.Length - 1);
                return;
            }
            if (isNull)
            {
                Byte(0);
                return;
            }
            switch (t.Code)
            {
                case TdsType.IntN:
                    Byte(t.MaxLength);
                    long n = Convert.ToInt64(value);
                    if (t.MaxLength == 1) Byte((byte)n);
                    else if (t.MaxLength == 2) UShort((int)n);
                    else if (t.MaxLength == 4) Int((int)n);
                    else Long(n);
                    break;
                case TdsType.BitN:
                    Byte(1);
                    Byte(Convert.ToBoolean(value) ? 1 : 0);
                    break;
                case TdsType.FltN:
                    Byte(t.MaxLength);
                    if (t.MaxLength == 4) Bytes(BitConverter.GetBytes(Convert.ToSingle(value)));
                    else Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    break;
                case TdsType.MoneyN:
                    long money = (long)decimal.Round(Convert.ToDecimal(value) * 10000m);
                    Byte(t.MaxLength);
                    if (t.MaxLength == 4)
                    {
                        Int((int)money);
                    }
                    else
                    {
                        Int((int)(money >> 32));
                        Int((int)money);
                    }
                    break;
                case TdsType.DecimalN:
                case TdsType.NumericN:
                    Decimal(Convert.ToDecimal(value), t.Scale);
                    break;
                case TdsType.DateTimeN:
                    DateTime(ToDateTime(value), t.MaxLength);
                    break;
                case TdsType.DateN:
                    Byte(3);
                    Date(ToDateTime(value));
                    break;
                case TdsType.TimeN:
                    Byte(5);
                    Time(value is TimeSpan ? (TimeSpan)value : ToDateTime(value).TimeOfDay);
                    break;
                case TdsType.DateTime2N:
                    Byte(8);
                    Time(ToDateTime(value).TimeOfDay);
                    Date(ToDateTime(value));
                    break;
                case TdsType.Guid:
                    Byte(16);
                    if (value is Guid) Bytes(((Guid)value).ToByteArray());
                    else if (value is byte[]) Bytes(new Guid((byte[])value).ToByteArray());
                    else Bytes(new Guid(value.ToString()).ToByteArray());
                    break;
                default:
                    throw new NotSupportedException("type 0x" + t.Code.ToString("X2"));
            }
        }

        private static object Zero(SqlDbType type)
        {
            if (type == SqlDbType.DateTime || type == SqlDbType.SmallDateTime) return Epoch1900;
            return 0;
        }

        private static DateTime ToDateTime(object value)
        {
            if (value is DateTime) return (DateTime)value;
            if (value is DateTimeOffset) return ((DateTimeOffset)value).DateTime;
            return Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private void Decimal(decimal value, byte scale)
        {
            value = Math.Round(value, Math.Min((int)scale, 28), MidpointRounding.AwayFromZero);
            int[] bits = decimal.GetBits(value);
            int currentScale = (bits[3] >> 16) & 0xFF;
            BigInteger mantissa = new BigInteger((uint)bits[0])
                | (new BigInteger((uint)bits[1]) << 32)
                | (new BigInteger((uint)bits[2]) << 64);
            if (scale > currentScale) mantissa *= BigInteger.Pow(10, scale - currentScale);
            byte[] magnitude = mantissa.ToByteArray(true, false);
            byte[] sixteen = new byte[16];
            Array.Copy(magnitude, sixteen, Math.Min(16, magnitude.Length));
            Byte(17);
            Byte(value < 0 ? 0 : 1);
            Bytes(sixteen);
        }

        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

        private void DateTime(DateTime value, int length)
        {
            Byte(length);
            if (length == 4)
            {
                DateTime rounded = value.AddSeconds(30);
                int days = (rounded.Date - Epoch1900).Days;
                UShort(days);
                UShort(rounded.Hour * 60 + rounded.Minute);
                return;
            }
            int day = (int)Math.Floor((value - Epoch1900).TotalDays);
            long ticks = (long)Math.Round((value - Epoch1900.AddDays(day)).Ticks * 300.0 / System.TimeSpan.TicksPerSecond);
            if (ticks >= 300L * 86400)
            {
                day++;
                ticks = 0;
            }
            Int(day);
            Int((int)ticks);
        }

        private void Date(DateTime value)
        {
            int days = (int)(value.Date.Ticks / System.TimeSpan.TicksPerDay);
            Byte(days);
            Byte(days >> 8);
            Byte(days >> 16);
        }

        private void Time(TimeSpan value)
        {
            long units = value.Ticks % System.TimeSpan.TicksPerDay; // scale 7: 100ns units
            for (int i = 0; i < 5; i++) Byte((int)(units >> (8 * i)));
        }

        private static byte[] VariableBytes(TdsType t, object value)
        {
            if (value is byte[])
            {
                byte[] bytes = (byte[])value;
                if (t.HasCollation) return t.Unicode ? Encoding.Unicode.GetBytes(Encoding.UTF8.GetString(bytes)) : bytes;
                return bytes;
            }
            if (value is Guid && !t.HasCollation) return ((Guid)value).ToByteArray();
            string s = value is DateTime
                ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture)
                : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            if (!t.HasCollation) return Encoding.UTF8.GetBytes(s);
            return t.Unicode ? Encoding.Unicode.GetBytes(s) : TdsType.Ansi.GetBytes(s);
        }
    }
}
