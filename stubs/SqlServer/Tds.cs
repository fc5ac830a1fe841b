// Stand-in for SQL Server, handing on to MariaDB: TDS types, and reading and writing TDS values.
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A TDS TYPE_INFO: the type byte, its lengths and the raw bytes (echoed for RETURNVALUE).</summary>
    class TypeInfo
    {
        public const byte IntN = 0x26, BitN = 0x68, FltN = 0x6D, MoneyN = 0x6E, DateTimN = 0x6F, Guid = 0x24,
            DecimalN = 0x6A, NumericN = 0x6C, Date = 0x28, Time = 0x29, DateTime2 = 0x2A, Dto = 0x2B,
            BigVarBin = 0xA5, BigBinary = 0xAD, BigVarChar = 0xA7, BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF,
            Xml = 0xF1, Text = 0x23, NText = 0x63, Image = 0x22, Null = 0x1F;
        // SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, flags 0xD0, SortId 52 (code page 1252).
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public static readonly Encoding Ansi = Encoding.GetEncoding(1252);

        public byte Type;
        public int MaxLen;
        public byte Precision, Scale;
        public byte[] Raw;
        public bool Plp => MaxLen == 0xFFFF && (Type == BigVarBin || Type == BigVarChar || Type == NVarChar) || Type == Xml;
        public bool IsString => Type == BigVarChar || Type == BigChar || Type == NVarChar || Type == NChar || Type == Xml || Type == Text || Type == NText;

        /// <summary>A type for a result column (always a nullable TDS type).</summary>
        public static TypeInfo Make(byte type, int maxLen, byte precision = 0, byte scale = 0)
        {
            var w = new TdsWriter();
            w.U8(type);
            if (type == BigVarBin || type == NVarChar) { w.U16(maxLen); if (type == NVarChar) w.Bytes(Collation); }
            else if (type != Date) w.U8(maxLen);
            if (type == DecimalN || type == NumericN) { w.U8(precision); w.U8(scale); }
            return new TypeInfo { Type = type, MaxLen = maxLen, Precision = precision, Scale = scale, Raw = w.ToArray() };
        }

        // Fixed-length types, seen as the nullable type with its length.
        public static bool Fixed(byte type, out byte nullable, out int len)
        {
            (nullable, len) = type switch
            {
                0x30 => (IntN, 1), 0x34 => (IntN, 2), 0x38 => (IntN, 4), 0x7F => (IntN, 8), 0x32 => (BitN, 1),
                0x3B => (FltN, 4), 0x3E => (FltN, 8), 0x3A => (DateTimN, 4), 0x3D => (DateTimN, 8),
                0x3C => (MoneyN, 8), 0x7A => (MoneyN, 4), _ => ((byte)0, 0)
            };
            return nullable != 0;
        }
    }

    /// <summary>Reads little-endian TDS data out of one message.</summary>
    class TdsReader
    {
        readonly byte[] b;
        public int Pos;
        public TdsReader(byte[] data, int pos = 0) { b = data; Pos = pos; }
        public int Length => b.Length;
        public byte U8() => b[Pos++];
        public int U16() { Pos += 2; return b[Pos - 2] | b[Pos - 1] << 8; }
        public int I32() { Pos += 4; return BitConverter.ToInt32(b, Pos - 4); }
        public long I64() { Pos += 8; return BitConverter.ToInt64(b, Pos - 8); }
        public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, Pos, r, 0, n); Pos += n; return r; }
        public string Ucs(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
        public string BVarChar() => Ucs(U8());

        public TypeInfo ReadTypeInfo()
        {
            int start = Pos;
            var t = new TypeInfo { Type = U8() };
            if (TypeInfo.Fixed(t.Type, out _, out int flen)) t.MaxLen = flen;
            else switch (t.Type)
            {
                case TypeInfo.Null: case TypeInfo.Date: break;
                case TypeInfo.Time: case TypeInfo.DateTime2: case TypeInfo.Dto: t.Scale = U8(); break;
                case TypeInfo.DecimalN: case TypeInfo.NumericN: t.MaxLen = U8(); t.Precision = U8(); t.Scale = U8(); break;
                case TypeInfo.BigVarBin: case TypeInfo.BigBinary: t.MaxLen = U16(); break;
                case TypeInfo.BigVarChar: case TypeInfo.BigChar: case TypeInfo.NVarChar: case TypeInfo.NChar:
                    // The five collation bytes are skipped, and Decode reads every char, varchar
                    // and text value as code page 1252. SQL Server decodes each value by the
                    // collation sent with it.
                    t.MaxLen = U16(); Pos += 5; break;
                case TypeInfo.Text: case TypeInfo.NText: t.MaxLen = I32(); Pos += 5; break;
                case TypeInfo.Image: t.MaxLen = I32(); break;
                case TypeInfo.Xml: if (U8() != 0) { BVarChar(); BVarChar(); Ucs(U16()); } break;
                case TypeInfo.IntN: case TypeInfo.BitN: case TypeInfo.FltN: case TypeInfo.MoneyN:
                case TypeInfo.DateTimN: case TypeInfo.Guid: t.MaxLen = U8(); break;
                // Types not listed here, such as sql_variant, user-defined types and table-valued
                // parameters, are refused. SQL Server accepts them as RPC parameters.
                default: throw new NotSupportedException($"TDS parameter type 0x{t.Type:X2} is not supported");
            }
            t.Raw = new byte[Pos - start];
            Array.Copy(b, start, t.Raw, 0, t.Raw.Length);
            return t;
        }

        /// <summary>Reads one parameter value; DBNull for NULL.</summary>
        public object ReadValue(TypeInfo t)
        {
            if (TypeInfo.Fixed(t.Type, out byte nt, out int flen)) return Scalar(nt, flen, t);
            switch (t.Type)
            {
                case TypeInfo.Null: return DBNull.Value;
                case TypeInfo.Text: case TypeInfo.NText: case TypeInfo.Image:
                    int n = I32();
                    return n < 0 ? DBNull.Value : Decode(t, Bytes(n));
                case TypeInfo.BigVarBin: case TypeInfo.BigBinary: case TypeInfo.BigVarChar: case TypeInfo.BigChar:
                case TypeInfo.NVarChar: case TypeInfo.NChar: case TypeInfo.Xml:
                    if (t.Plp) return ReadPlp(t);
                    int len = U16();
                    return len == 0xFFFF ? DBNull.Value : Decode(t, Bytes(len));
                default:
                    int l = U8();
                    return l == 0 ? DBNull.Value : Scalar(t.Type, l, t);
            }
        }

        object ReadPlp(TypeInfo t)
        {
            if ((ulong)I64() == ulong.MaxValue) return DBNull.Value;
            var ms = new MemoryStream();
            for (int chunk = I32(); chunk != 0; chunk = I32()) ms.Write(Bytes(chunk), 0, chunk);
            return Decode(t, ms.ToArray());
        }

        static object Decode(TypeInfo t, byte[] data)
        {
            switch (t.Type)
            {
                case TypeInfo.BigVarChar: case TypeInfo.BigChar: case TypeInfo.Text: return TypeInfo.Ansi.GetString(data);
                case TypeInfo.NVarChar: case TypeInfo.NChar: case TypeInfo.NText: return Encoding.Unicode.GetString(data);
                case TypeInfo.Xml: return Encoding.Unicode.GetString(data).TrimStart('\uFEFF');
                default: return data;
            }
        }

        // A value of a fixed-size type, len bytes long.
        object Scalar(byte type, int len, TypeInfo t)
        {
            int start = Pos;
            switch (type)
            {
                case TypeInfo.IntN:
                    return len switch { 1 => (object)(int)U8(), 2 => (object)(short)U16(), 4 => (object)I32(), _ => (object)I64() };
                case TypeInfo.BitN: return U8() != 0;
                case TypeInfo.FltN:
                    Pos += len;
                    return len == 4 ? (object)BitConverter.ToSingle(b, start) : (object)BitConverter.ToDouble(b, start);
                case TypeInfo.MoneyN:
                    if (len == 4) return I32() / 10000m;
                    long hi = I32(), lo = (uint)I32();
                    return (hi << 32 | lo) / 10000m;
                case TypeInfo.DateTimN:
                    if (len == 4) { int days = U16(), mins = U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
                    int d = I32(); long ticks = (uint)I32();
                    return new DateTime(1900, 1, 1).AddDays(d).AddMilliseconds((int)(ticks * 1000.0 / 300 + 0.5));
                case TypeInfo.Guid: return new System.Guid(Bytes(16));
                case TypeInfo.DecimalN: case TypeInfo.NumericN:
                    bool positive = U8() == 1;
                    var mag = new BigInteger(Bytes(len - 1), isUnsigned: true);
                    decimal dv = (decimal)mag / (decimal)BigInteger.Pow(10, t.Scale);
                    return positive ? dv : -dv;
                case TypeInfo.Date: return new DateTime(1, 1, 1).AddDays(Int3());
                case TypeInfo.Time: case TypeInfo.DateTime2: case TypeInfo.Dto:
                    int tlen = type == TypeInfo.Time ? len : len - (type == TypeInfo.Dto ? 5 : 3);
                    var tb = new byte[8];
                    Array.Copy(Bytes(tlen), tb, tlen);
                    var time = TimeSpan.FromTicks(BitConverter.ToInt64(tb, 0) * (long)Math.Pow(10, 7 - t.Scale));
                    if (type == TypeInfo.Time) return time;
                    var dt = new DateTime(1, 1, 1).AddDays(Int3()).Add(time);
                    if (type == TypeInfo.DateTime2) return dt;
                    var offset = TimeSpan.FromMinutes((short)U16());
                    return new DateTimeOffset(dt + offset, offset);
                default: throw new NotSupportedException($"TDS type 0x{type:X2}");
            }
        }
        int Int3() { Pos += 3; return b[Pos - 3] | b[Pos - 2] << 8 | b[Pos - 1] << 16; }
    }

    /// <summary>Builds a TDS response (tokens) in memory.</summary>
    class TdsWriter
    {
        readonly MemoryStream ms = new MemoryStream();
        public int Length => (int)ms.Length;
        public void Truncate(int len) => ms.SetLength(len);
        public byte[] ToArray() => ms.ToArray();
        public void U8(int v) => ms.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void I32(int v) => Bytes(BitConverter.GetBytes(v));
        public void I64(long v) => Bytes(BitConverter.GetBytes(v));
        public void Bytes(byte[] v) => ms.Write(v, 0, v.Length);
        public void BVarChar(string s) { s ??= ""; if (s.Length > 255) s = s.Substring(0, 255); U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { s ??= ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        /// <summary>A token with a US length in front of its body.</summary>
        public void Token(byte token, Action<TdsWriter> body)
        {
            var inner = new TdsWriter();
            body(inner);
            U8(token); U16(inner.Length); Bytes(inner.ToArray());
        }

        public void Done(byte token, int status, int curCmd, long count) { U8(token); U16(status); U16(curCmd); I64(count); }

        public void EnvChange(byte type, string newValue, string oldValue) =>
            Token(0xE3, w => { w.U8(type); w.BVarChar(newValue); w.BVarChar(oldValue); });

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue) =>
            Token(0xE3, w => { w.U8(type); w.U8(newValue.Length); w.Bytes(newValue); w.U8(oldValue.Length); w.Bytes(oldValue); });

        public void Error(int number, byte cls, string message, string proc) => Token(0xAA, w =>
        {
            // The state is always 1, the server name is fixed and the line number is always 1. SQL
            // Server sends its own server name and the line in the batch where the error arose.
            w.I32(number); w.U8(1); w.U8(cls); w.UsVarChar(message); w.BVarChar("SqlServerStandIn"); w.BVarChar(proc); w.I32(1);
        });

        /// <summary>Writes a value in the form of the given type (NULL for DBNull or values the type cannot carry).</summary>
        public void Value(TypeInfo t, object v)
        {
            if (v is DBNull || v == null) { Null(t); return; }
            switch (t.Type)
            {
                case TypeInfo.IntN:
                    long l = v is string si ? long.Parse(si, CultureInfo.InvariantCulture) : Convert.ToInt64(v);
                    U8(t.MaxLen);
                    for (int i = 0; i < t.MaxLen; i++) U8((int)(l >> (8 * i)));
                    return;
                case TypeInfo.BitN:
                    bool bit = v is string sb ? sb == "1" || sb.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToDouble(v) != 0;
                    U8(1); U8(bit ? 1 : 0);
                    return;
                case TypeInfo.FltN:
                    double dbl = Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    U8(t.MaxLen);
                    Bytes(t.MaxLen == 4 ? BitConverter.GetBytes((float)dbl) : BitConverter.GetBytes(dbl));
                    return;
                case TypeInfo.MoneyN:
                    long money = (long)Math.Round(Convert.ToDecimal(v, CultureInfo.InvariantCulture) * 10000m);
                    U8(t.MaxLen);
                    if (t.MaxLen == 4) I32((int)money); else { I32((int)(money >> 32)); I32((int)money); }
                    return;
                case TypeInfo.DateTimN:
                    var dt = ToDateTime(v);
                    // A value before 1753 goes out as NULL. SQL Server's datetime type cannot hold
                    // such a date, so SQL Server never has one to send.
                    if (dt == null || dt.Value.Year < 1753) { Null(t); return; }
                    int days = (dt.Value.Date - new DateTime(1900, 1, 1)).Days;
                    if (t.MaxLen == 4) { U8(4); U16(days); U16((int)dt.Value.TimeOfDay.TotalMinutes); return; }
                    long ticks = (long)Math.Round(dt.Value.TimeOfDay.Ticks / 10000.0 * 0.3);
                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                    U8(8); I32(days); I32((int)ticks);
                    return;
                case TypeInfo.DecimalN: case TypeInfo.NumericN:
                    decimal dec = Math.Round(Convert.ToDecimal(v, CultureInfo.InvariantCulture), Math.Min((int)t.Scale, 28));
                    int[] bits = decimal.GetBits(dec);
                    var mag = new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[0]);
                    mag *= BigInteger.Pow(10, t.Scale - ((bits[3] >> 16) & 0xFF));
                    var mb = mag.ToByteArray(isUnsigned: true);
                    U8(t.MaxLen); U8(dec < 0 ? 0 : 1);
                    for (int i = 0; i < t.MaxLen - 1; i++) U8(i < mb.Length ? mb[i] : 0);
                    return;
                case TypeInfo.Guid:
                    U8(16); Bytes((v is System.Guid g ? g : System.Guid.Parse(Text(v))).ToByteArray());
                    return;
                case TypeInfo.Date: case TypeInfo.DateTime2:
                    var d2 = ToDateTime(v);
                    if (d2 == null) { Null(t); return; }
                    int tl = t.Type == TypeInfo.Date ? 0 : t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5;
                    U8(tl + 3);
                    long units = d2.Value.TimeOfDay.Ticks / (long)Math.Pow(10, 7 - t.Scale);
                    for (int i = 0; i < tl; i++) U8((int)(units >> (8 * i)));
                    int dd = (d2.Value.Date - DateTime.MinValue).Days;
                    U8(dd); U8(dd >> 8); U8(dd >> 16);
                    return;
                case TypeInfo.BigVarBin: case TypeInfo.BigBinary:
                    Var(t, v as byte[] ?? Encoding.UTF8.GetBytes(Text(v)));
                    return;
                case TypeInfo.BigVarChar: case TypeInfo.BigChar:
                    Var(t, TypeInfo.Ansi.GetBytes(Text(v)));
                    return;
                case TypeInfo.NVarChar: case TypeInfo.NChar: case TypeInfo.Xml:
                    Var(t, Encoding.Unicode.GetBytes(Text(v)));
                    return;
                default: Null(t); return; // TEXT/NTEXT/IMAGE/TIME/DATETIMEOFFSET are not sent back
            }
        }

        void Var(TypeInfo t, byte[] data)
        {
            if (!t.Plp) { U16(data.Length); Bytes(data); return; }
            I64(data.Length);
            if (data.Length > 0) { I32(data.Length); Bytes(data); }
            I32(0);
        }

        void Null(TypeInfo t)
        {
            if (t.Plp) I64(-1);
            else if (t.Type == TypeInfo.BigVarBin || t.Type == TypeInfo.BigBinary || t.Type == TypeInfo.BigVarChar ||
                     t.Type == TypeInfo.BigChar || t.Type == TypeInfo.NVarChar || t.Type == TypeInfo.NChar) U16(0xFFFF);
            else if (TypeInfo.Fixed(t.Type, out _, out int len)) Bytes(new byte[len]);
            else U8(0);
        }

        static DateTime? ToDateTime(object v) => v switch
        {
            DateTime d => d,
            DateTimeOffset o => o.DateTime,
            string s when DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var p) => p,
            _ => null
        };

        /// <summary>A value as text, the way SQL Server would convert it to nvarchar.</summary>
        public static string Text(object v) => v switch
        {
            string s => s,
            DateTime d => d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
            TimeSpan ts => ts.ToString("c", CultureInfo.InvariantCulture),
            bool bl => bl ? "1" : "0",
            byte[] bytes => Encoding.UTF8.GetString(bytes),
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => v.ToString()
        };
    }
}
