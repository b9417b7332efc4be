// Stand-in for SQL Server (not the real product): reads the client's TDS request messages and
// decodes the typed parameter values of RPC requests.
using System;
using System.Data;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A little-endian reader over one request message.</summary>
    internal sealed class TdsReader
    {
        private readonly byte[] data;
        public int Position;

        public TdsReader(byte[] data, int position)
        {
            this.data = data;
            Position = position;
        }

        public int Length { get { return data.Length; } }

        public bool AtEnd { get { return Position >= data.Length; } }

        public byte Byte() { return data[Position++]; }

        public byte Peek() { return data[Position]; }

        public ushort UShort()
        {
            ushort v = (ushort)(data[Position] | (data[Position + 1] << 8));
            Position += 2;
            return v;
        }

        public int Int()
        {
            int v = BitConverter.ToInt32(data, Position);
            Position += 4;
            return v;
        }

        public long Long()
        {
            long v = BitConverter.ToInt64(data, Position);
            Position += 8;
            return v;
        }

        public byte[] Bytes(int count)
        {
            byte[] v = new byte[count];
            Array.Copy(data, Position, v, 0, count);
            Position += count;
            return v;
        }

        public string Unicode(int chars)
        {
            string v = Encoding.Unicode.GetString(data, Position, chars * 2);
            Position += chars * 2;
            return v;
        }

        public string BVarChar() { return Unicode(Byte()); }

        /// <summary>Skips ALL_HEADERS (transaction descriptor, notifications): the stand-in takes them as sent.</summary>
        public void SkipAllHeaders()
        {
            if (data.Length - Position < 4) return;
            int total = BitConverter.ToInt32(data, Position);
            if (total >= 4 && total <= data.Length - Position) Position += total;
        }

        /// <summary>Reads TYPE_INFO then the value of an RPC parameter.</summary>
        public void TypedValue(out SqlType type, out object value)
        {
            byte code = Byte();
            type = new SqlType();
            value = DBNull.Value;
            switch (code)
            {
                case 0x30: type.DbType = SqlDbType.TinyInt; value = Fixed(code, 1); return;   // INT1
                case 0x32: type.DbType = SqlDbType.Bit; value = Fixed(code, 1); return;       // BIT
                case 0x34: type.DbType = SqlDbType.SmallInt; value = Fixed(code, 2); return;  // INT2
                case 0x38: type.DbType = SqlDbType.Int; value = Fixed(code, 4); return;       // INT4
                case 0x7F: type.DbType = SqlDbType.BigInt; value = Fixed(code, 8); return;    // INT8
                case 0x3B: type.DbType = SqlDbType.Real; value = Fixed(code, 4); return;      // FLT4
                case 0x3E: type.DbType = SqlDbType.Float; value = Fixed(code, 8); return;     // FLT8
                case 0x3C: type.DbType = SqlDbType.Money; value = Fixed(code, 8); return;     // MONEY
                case 0x7A: type.DbType = SqlDbType.SmallMoney; value = Fixed(code, 4); return; // MONEY4
                case 0x3D: type.DbType = SqlDbType.DateTime; value = Fixed(code, 8); return;  // DATETIME
                case 0x3A: type.DbType = SqlDbType.SmallDateTime; value = Fixed(code, 4); return; // DATETIM4
                case TdsType.IntN:
                case TdsType.BitN:
                case TdsType.FltN:
                case TdsType.MoneyN:
                case TdsType.DateTimeN:
                case TdsType.Guid:
                {
                    int max = Byte();
                    type.Size = max;
                    type.DbType = NullableType(code, max);
                    int len = Byte();
                    if (len > 0) value = Fixed(code, len);
                    return;
                }
                case TdsType.DecimalN:
                case TdsType.NumericN:
                {
                    Byte();
                    type.DbType = SqlDbType.Decimal;
                    type.Precision = Byte();
                    type.Scale = Byte();
                    int len = Byte();
                    if (len > 0) value = DecimalValue(len, type.Scale);
                    return;
                }
                case TdsType.DateN:
                {
                    type.DbType = SqlDbType.Date;
                    int len = Byte();
                    if (len > 0) value = DateValue();
                    return;
                }
                case TdsType.TimeN:
                case TdsType.DateTime2N:
                case 0x2B: // DATETIMEOFFSETN
                {
                    type.Scale = Byte();
                    type.DbType = code == TdsType.TimeN ? SqlDbType.Time
                        : code == TdsType.DateTime2N ? SqlDbType.DateTime2 : SqlDbType.DateTimeOffset;
                    int len = Byte();
                    if (len == 0) return;
                    int timeLen = type.Scale <= 2 ? 3 : type.Scale <= 4 ? 4 : 5;
                    long units = 0;
                    for (int i = 0; i < timeLen; i++) units |= (long)Byte() << (8 * i);
                    for (int i = type.Scale; i < 7; i++) units *= 10;
                    if (code == TdsType.TimeN)
                    {
                        value = new TimeSpan(units);
                        return;
                    }
                    DateTime dt = DateValue().AddTicks(units);
                    if (code == 0x2B)
                    {
                        short offset = (short)UShort();
                        value = new DateTimeOffset(dt, TimeSpan.Zero).ToOffset(TimeSpan.FromMinutes(offset));
                        return;
                    }
                    value = dt;
                    return;
                }
                case TdsType.BigVarChar:
                case TdsType.BigChar:
                case TdsType.NVarChar:
                case TdsType.NChar:
                case TdsType.BigVarBinary:
                case TdsType.BigBinary:
                case 0xF1: // XML: schema info instead of a length
                {
                    bool unicode = code == TdsType.NVarChar || code == TdsType.NChar || code == 0xF1;
                    bool text = unicode || code == TdsType.BigVarChar || code == TdsType.BigChar;
                    int max;
                    if (code == 0xF1)
                    {
                        // The schema collection names are read and dropped, so nothing checks the
                        // value against them, unlike typed XML in SQL Server.
                        if (Byte() != 0)
                        {
                            BVarChar();
                            BVarChar();
                            Unicode(UShort());
                        }
                        max = 0xFFFF;
                        type.DbType = SqlDbType.Xml;
                    }
                    else
                    {
                        max = UShort();
                        // The collation is skipped, so VARCHAR and CHAR text is always decoded
                        // with TdsType.Ansi rather than with the collation's code page as SQL
                        // Server does.
                        if (text && code != 0xF1) Position += 5; // collation
                        type.DbType = code == TdsType.BigVarChar ? SqlDbType.VarChar
                            : code == TdsType.BigChar ? SqlDbType.Char
                            : code == TdsType.NVarChar ? SqlDbType.NVarChar
                            : code == TdsType.NChar ? SqlDbType.NChar
                            : code == TdsType.BigVarBinary ? SqlDbType.VarBinary : SqlDbType.Binary;
                    }
                    type.Size = max == 0xFFFF ? -1 : unicode ? max / 2 : max;
                    byte[] bytes;
                    if (max == 0xFFFF)
                    {
                        bytes = Plp();
                    }
                    else
                    {
                        int len = UShort();
                        bytes = len == 0xFFFF ? null : Bytes(len);
                    }
                    if (bytes != null) value = !text ? (object)bytes : unicode ? Encoding.Unicode.GetString(bytes) : TdsType.Ansi.GetString(bytes);
                    return;
                }
                case TdsType.Text:
                case TdsType.NText:
                case TdsType.Image:
                {
                    Int();
                    if (code != TdsType.Image) Position += 5; // collation
                    type.DbType = code == TdsType.Text ? SqlDbType.Text : code == TdsType.NText ? SqlDbType.NText : SqlDbType.Image;
                    type.Size = -1;
                    int len = Int();
                    if (len == -1) return;
                    byte[] bytes = Bytes(len);
                    value = code == TdsType.Image ? (object)bytes
                        : code == TdsType.NText ? Encoding.Unicode.GetString(bytes) : TdsType.Ansi.GetString(bytes);
                    return;
                }
                default:
                    // SQL_VARIANT, UDT and table-valued parameters, which SQL Server accepts, end
                    // here with an exception.
                    throw new NotSupportedException("parameter type 0x" + code.ToString("X2") + " is not supported by the stand-in");
            }
        }

        private static SqlDbType NullableType(byte code, int max)
        {
            switch (code)
            {
                case TdsType.IntN:
                    return max == 1 ? SqlDbType.TinyInt : max == 2 ? SqlDbType.SmallInt : max == 4 ? SqlDbType.Int : SqlDbType.BigInt;
                case TdsType.BitN: return SqlDbType.Bit;
                case TdsType.FltN: return max == 4 ? SqlDbType.Real : SqlDbType.Float;
                case TdsType.MoneyN: return max == 4 ? SqlDbType.SmallMoney : SqlDbType.Money;
                case TdsType.DateTimeN: return max == 4 ? SqlDbType.SmallDateTime : SqlDbType.DateTime;
                default: return SqlDbType.UniqueIdentifier;
            }
        }

        /// <summary>A fixed-length value of len bytes, for either the fixed or the nullable type code.</summary>
        private object Fixed(byte code, int len)
        {
            switch (code)
            {
                case 0x30: case 0x34: case 0x38: case 0x7F: case TdsType.IntN:
                    if (len == 1) return Byte();
                    if (len == 2) return (short)UShort();
                    if (len == 4) return Int();
                    return Long();
                case 0x32: case TdsType.BitN:
                    return Byte() != 0;
                case 0x3B: case 0x3E: case TdsType.FltN:
                    if (len == 4)
                    {
                        float f = BitConverter.ToSingle(data, Position);
                        Position += 4;
                        return f;
                    }
                    double d = BitConverter.ToDouble(data, Position);
                    Position += 8;
                    return d;
                case 0x3C: case 0x7A: case TdsType.MoneyN:
                    if (len == 4) return Int() / 10000m;
                    long high = Int();
                    long low = (uint)Int();
                    return ((high << 32) | low) / 10000m;
                case 0x3D: case 0x3A: case TdsType.DateTimeN:
                    if (len == 4)
                    {
                        int days4 = UShort();
                        int minutes = UShort();
                        return new DateTime(1900, 1, 1).AddDays(days4).AddMinutes(minutes);
                    }
                    int days = Int();
                    uint ticks = (uint)Int();
                    return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * 10000000.0 / 300));
                default:
                    return new Guid(Bytes(16));
            }
        }

        private decimal DecimalValue(int len, byte scale)
        {
            bool positive = Byte() != 0;
            byte[] magnitude = Bytes(len - 1);
            BigInteger m = new BigInteger(magnitude, true, false);
            if (scale <= 28 && m < (BigInteger.One << 96))
            {
                byte[] b = new byte[12];
                byte[] mb = m.ToByteArray(true, false);
                Array.Copy(mb, b, Math.Min(12, mb.Length));
                return new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), !positive, scale);
            }
            // Beyond decimal's 96-bit, scale-28 range, integer division drops the fraction and
            // larger magnitudes throw. SQL Server keeps up to 38 digits exactly.
            decimal v = (decimal)(m / BigInteger.Pow(10, scale));
            return positive ? v : -v;
        }

        private DateTime DateValue()
        {
            int days = Byte() | (Byte() << 8) | (Byte() << 16);
            return new DateTime(1, 1, 1).AddDays(days);
        }

        /// <summary>PLP data: total length, then chunks up to a zero-length terminator; null for PLP_NULL.</summary>
        private byte[] Plp()
        {
            long total = Long();
            if (total == -1) return null;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            while (true)
            {
                int chunk = Int();
                if (chunk == 0) break;
                ms.Write(data, Position, chunk);
                Position += chunk;
            }
            return ms.ToArray();
        }
    }
}
