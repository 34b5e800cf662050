// Stand-in for SQL Server: a TDS listener on 127.0.0.1 that hands each statement to SQLite.
// Tds.cs: the TDS 7.4 wire format - reading request payloads and parameter values, writing
// response tokens (LOGINACK, ENVCHANGE, COLMETADATA, ROW, DONE, ERROR) and packets.
using System.Buffers.Binary;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads a request payload (little-endian, UCS-2 strings).</summary>
class TdsReader
{
    readonly byte[] b;
    public int Pos;
    public TdsReader(byte[] data, int pos = 0) { b = data; Pos = pos; }
    public bool End => Pos >= b.Length;
    public byte Peek() => b[Pos];
    public byte Byte() => b[Pos++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public long Long() { var v = BinaryPrimitives.ReadInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var r = b.AsSpan(Pos, n).ToArray(); Pos += n; return r; }
    public string UString(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => UString(Byte());
    public void SkipAllHeaders() { int total = Int(); Pos += total - 4; }

    /// <summary>Unsigned little-endian integer of n bytes (time parts of date/time types).</summary>
    public long UIntN(int n) { long v = 0; for (int i = 0; i < n; i++) v |= (long)Byte() << (8 * i); return v; }

    /// <summary>Partially length-prefixed value of a (max) type; null for PLP NULL.</summary>
    public byte[] Plp()
    {
        if ((ulong)Long() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int n; (n = Int()) != 0; Pos += n) ms.Write(b, Pos, n);
        return ms.ToArray();
    }

    /// <summary>One RPC parameter value: TYPE_INFO then the value. Returns long, double, decimal,
    /// DateTime, TimeSpan, string, byte[], Guid or null.</summary>
    public object TypedValue()
    {
        byte type = Byte();
        switch (type)
        {
            case 0x1F: return null;                                       // NULLTYPE
            case 0x30: return (long)Byte();                               // INT1
            case 0x32: return (long)(Byte() != 0 ? 1 : 0);                // BIT
            case 0x34: return (long)(short)UShort();                      // INT2
            case 0x38: return (long)Int();                                // INT4
            case 0x7F: return Long();                                     // INT8
            case 0x3B: return (double)BitConverter.Int32BitsToSingle(Int()); // FLT4
            case 0x3E: return BitConverter.Int64BitsToDouble(Long());     // FLT8
            case 0x3C: return FixedValue(0x6E, 8);                        // MONEY
            case 0x7A: return FixedValue(0x6E, 4);                        // SMALLMONEY
            case 0x3D: return FixedValue(0x6F, 8);                        // DATETIME
            case 0x3A: return FixedValue(0x6F, 4);                        // SMALLDATETIME
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    Byte();                                               // max length
                    int len = Byte();
                    return len == 0 ? null : FixedValue(type, len);
                }
            case 0x6A: case 0x6C:                                         // DECIMALN, NUMERICN
                {
                    Byte(); Byte(); byte scale = Byte();
                    int len = Byte();
                    if (len == 0) return null;
                    bool positive = Byte() == 1;
                    var ints = new int[4];
                    for (int i = 0; i < len - 1; i++) ints[i / 4] |= Byte() << (8 * (i % 4));
                    if (ints[3] != 0) throw new OverflowException("decimal parameter too large");
                    return new decimal(ints[0], ints[1], ints[2], !positive, scale);
                }
            case 0x28:                                                    // DATE
                {
                    int len = Byte();
                    return len == 0 ? null : new DateTime(1, 1, 1).AddDays(UIntN(3));
                }
            case 0x29: case 0x2A: case 0x2B:                              // TIME, DATETIME2, DATETIMEOFFSET
                {
                    int scale = Byte();
                    int len = Byte();
                    if (len == 0) return null;
                    int timeLen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    long ticks = UIntN(timeLen) * (long)Math.Pow(10, 7 - scale);
                    if (type == 0x29) return new TimeSpan(ticks);
                    var value = new DateTime(1, 1, 1).AddDays(UIntN(3)).AddTicks(ticks);
                    if (type == 0x2B) value = value.AddMinutes((short)UShort()); // UTC -> offset's local time
                    return value;
                }
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD: // (N)VAR(CHAR), (VAR)BINARY
                {
                    int max = UShort();
                    bool binary = type == 0xA5 || type == 0xAD;
                    if (!binary) Bytes(5);                                // collation
                    byte[] data;
                    if (max == 0xFFFF) data = Plp();
                    else { int len = UShort(); data = len == 0xFFFF ? null : Bytes(len); }
                    return data == null ? null : binary ? data : Decode(type, data);
                }
            case 0x23: case 0x63: case 0x22:                              // TEXT, NTEXT, IMAGE
                {
                    Int();
                    if (type != 0x22) Bytes(5);
                    int len = Int();
                    if (len == -1) return null;
                    byte[] data = Bytes(len);
                    return type == 0x22 ? data : Decode(type, data);
                }
            default:
                throw new NotSupportedException($"parameter type 0x{type:X2} is not supported");
        }
    }

    /// <summary>
    /// The five collation bytes of a parameter are skipped, and this decodes every VARCHAR, CHAR
    /// and TEXT parameter as code page 1252. SQL Server instead uses the code page of the collation
    /// the client sent.
    /// </summary>
    static string Decode(byte type, byte[] data) =>
        (type == 0xE7 || type == 0xEF || type == 0x63 ? Encoding.Unicode : Tds.Ansi).GetString(data);

    object FixedValue(byte type, int len)
    {
        switch (type)
        {
            case 0x26: return len == 1 ? Byte() : len == 2 ? (short)UShort() : len == 4 ? Int() : Long();
            case 0x68: return (long)(Byte() != 0 ? 1 : 0);
            case 0x6D: return len == 4 ? BitConverter.Int32BitsToSingle(Int()) : BitConverter.Int64BitsToDouble(Long());
            case 0x6E:
                if (len == 4) return Int() / 10000m;
                long hi = Int(), lo = (uint)Int();
                return ((hi << 32) | lo) / 10000m;
            case 0x6F:
                if (len == 4) { int days = UShort(), mins = UShort(); return Tds.Epoch1900.AddDays(days).AddMinutes(mins); }
                int d = Int(); uint t = (uint)Int();
                return Tds.Epoch1900.AddDays(d).AddMilliseconds(Math.Round(t * 10 / 3.0));
            case 0x24: return new Guid(Bytes(16));
        }
        throw new NotSupportedException();
    }
}

/// <summary>The TDS type a result column is sent as.</summary>
enum Kind { Int, Bit, Float, Decimal, Money, DateTime, SmallDateTime, Date, DateTime2, Time, NVarChar, VarBinary, Guid }

class Column
{
    public string Name;
    public Kind Kind;
    public int Size;            // bytes: Int 1/2/4/8, Float 4/8, Money 4/8, NVarChar/VarBinary max length
    public byte Precision = 18, Scale;
    public bool Plp => (Kind == Kind.NVarChar || Kind == Kind.VarBinary) && (Size <= 0 || Size > 8000);
}

/// <summary>Builds a response token stream and sends it as packets of type 4.</summary>
class TdsWriter
{
    readonly MemoryStream ms = new();
    int lastDoneStatus = -1;

    public void Byte(int v) => ms.WriteByte((byte)v);
    public void UShort(int v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, (ushort)v); ms.Write(s); }
    public void Int(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); ms.Write(s); }
    public void Long(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); ms.Write(s); }
    public void Bytes(byte[] b) => ms.Write(b);
    public void UIntN(long v, int n) { for (int i = 0; i < n; i++) Byte((int)(v >> (8 * i))); }
    public void BVarChar(string s) { Byte(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void USVarChar(string s) { UShort(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public bool Empty => ms.Length == 0;

    public void LoginAck(string progName, byte major, byte minor, int build)
    {
        Byte(0xAD);
        UShort(1 + 4 + 1 + progName.Length * 2 + 4);
        Byte(1);                                   // interface: T-SQL
        Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
        BVarChar(progName);
        Byte(major); Byte(minor); Byte(build >> 8); Byte(build & 0xFF);
    }

    public void EnvChange(int type, string newValue, string oldValue)
    {
        Byte(0xE3);
        UShort(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2);
        Byte(type); BVarChar(newValue); BVarChar(oldValue);
    }

    public void EnvChangeBytes(int type, byte[] newValue, byte[] oldValue)
    {
        Byte(0xE3);
        UShort(1 + 1 + newValue.Length + 1 + oldValue.Length);
        Byte(type); Byte(newValue.Length); Bytes(newValue); Byte(oldValue.Length); Bytes(oldValue);
    }

    /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
    public void Done(int token, int status, int curCmd, long rows)
    {
        Byte(token);
        lastDoneStatus = (int)ms.Position;
        UShort(status); UShort(curCmd); Long(rows);
    }

    /// <summary>Clears DONE_MORE on the last DONE written, which ends the response.</summary>
    public void EndResponse()
    {
        if (lastDoneStatus < 0) { Done(0xFD, 0, 0, 0); return; }
        var buf = ms.GetBuffer();
        buf[lastDoneStatus] &= 0xFE;
    }

    public void Error(int number, string message, int severity = 16)
    {
        Byte(0xAA);
        string server = Tds.ServerName;
        UShort(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
        Int(number); Byte(1); Byte(severity);
        // The procedure name is always empty and the line number is always 1. SQL Server reports
        // the procedure and the line within the batch where the error occurred.
        USVarChar(message); BVarChar(server); BVarChar(""); Int(1);
    }

    public void ReturnStatus(int value) { Byte(0x79); Int(value); }

    public void ColMetadata(IList<Column> cols)
    {
        Byte(0x81);
        UShort(cols.Count);
        foreach (var c in cols)
        {
            Int(0);          // user type
            // Every column is flagged nullable and given user type 0. SQL Server sends each
            // column's actual nullability.
            UShort(0x0001);  // flags: nullable
            switch (c.Kind)
            {
                case Kind.Int: Byte(0x26); Byte(c.Size); break;
                case Kind.Bit: Byte(0x68); Byte(1); break;
                case Kind.Float: Byte(0x6D); Byte(c.Size); break;
                // Decimals are always declared and sent with length 17. SQL Server picks 5, 9, 13
                // or 17 bytes according to the column's precision.
                case Kind.Decimal: Byte(0x6A); Byte(17); Byte(c.Precision); Byte(c.Scale); break;
                case Kind.Money: Byte(0x6E); Byte(c.Size); break;
                case Kind.DateTime: Byte(0x6F); Byte(8); break;
                case Kind.SmallDateTime: Byte(0x6F); Byte(4); break;
                case Kind.Date: Byte(0x28); break;
                // DATETIME2 and TIME always carry scale 7. Datetimeoffset columns arrive here as
                // DATETIME2 without their offset (see FromDeclared). SQL Server sends the declared
                // scale, and a DATETIMEOFFSET type for those columns.
                case Kind.DateTime2: Byte(0x2A); Byte(7); break;
                case Kind.Time: Byte(0x29); Byte(7); break;
                case Kind.Guid: Byte(0x24); Byte(16); break;
                case Kind.NVarChar: Byte(0xE7); UShort(c.Plp ? 0xFFFF : c.Size); Bytes(Tds.Collation); break;
                case Kind.VarBinary: Byte(0xA5); UShort(c.Plp ? 0xFFFF : c.Size); break;
            }
            BVarChar(c.Name);
        }
    }

    /// <summary>ROW token; values were already converted by Tds.ToColumn.</summary>
    public void Row(IList<Column> cols, object[] values)
    {
        Byte(0xD1);
        for (int i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
    }

    void Value(Column c, object v)
    {
        if (v == null)
        {
            if (c.Plp) Long(-1);
            else if (c.Kind == Kind.NVarChar || c.Kind == Kind.VarBinary) UShort(0xFFFF);
            else Byte(0);
            return;
        }
        switch (c.Kind)
        {
            case Kind.Int: Byte(c.Size); UIntN((long)v, c.Size); break;
            case Kind.Bit: Byte(1); Byte((long)v != 0 ? 1 : 0); break;
            case Kind.Float:
                Byte(c.Size);
                if (c.Size == 4) Int(BitConverter.SingleToInt32Bits((float)(double)v)); else Long(BitConverter.DoubleToInt64Bits((double)v));
                break;
            case Kind.Decimal:
                {
                    decimal d = (decimal)v;
                    int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * Tds.Pow10(c.Scale)));
                    Byte(17); Byte(d < 0 ? 0 : 1); Int(bits[0]); Int(bits[1]); Int(bits[2]); Int(0);
                    break;
                }
            case Kind.Money:
                {
                    long m = (long)Math.Round((decimal)v * 10000m);
                    Byte(c.Size);
                    if (c.Size == 4) Int((int)m); else { Int((int)(m >> 32)); Int((int)m); }
                    break;
                }
            case Kind.DateTime:
                {
                    var d = (DateTime)v;
                    Byte(8); Int((int)(d.Date - Tds.Epoch1900).TotalDays);
                    Int((int)Math.Round(d.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)));
                    break;
                }
            case Kind.SmallDateTime:
                {
                    var d = (DateTime)v;
                    Byte(4); UShort((int)(d.Date - Tds.Epoch1900).TotalDays); UShort((int)d.TimeOfDay.TotalMinutes);
                    break;
                }
            case Kind.Date: Byte(3); UIntN((long)((DateTime)v - DateTime.MinValue).TotalDays, 3); break;
            case Kind.DateTime2:
                {
                    var d = (DateTime)v;
                    Byte(8); UIntN(d.TimeOfDay.Ticks, 5); UIntN((long)(d.Date - DateTime.MinValue).TotalDays, 3);
                    break;
                }
            case Kind.Time: Byte(5); UIntN(((TimeSpan)v).Ticks, 5); break;
            case Kind.Guid: Byte(16); Bytes(((Guid)v).ToByteArray()); break;
            case Kind.NVarChar:
            case Kind.VarBinary:
                {
                    byte[] data = v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                    if (!c.Plp) { UShort(data.Length); Bytes(data); break; }
                    Long(data.Length);
                    if (data.Length > 0) { Int(data.Length); Bytes(data); }
                    Int(0);
                    break;
                }
        }
    }

    /// <summary>Sends the token stream as packets of at most packetSize bytes.</summary>
    public void Send(Stream net, int packetSize, byte type = 0x04)
    {
        var data = ms.GetBuffer();
        int len = (int)ms.Length, pos = 0, id = 1;
        var packet = new byte[packetSize];
        do
        {
            int n = Math.Min(packetSize - 8, len - pos);
            packet[0] = type;
            packet[1] = (byte)(pos + n == len ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(n + 8));
            // Bytes 4 and 5 hold the same fixed session id for every connection. SQL Server writes
            // the SPID of the session there.
            packet[4] = 0; packet[5] = 0x33; packet[6] = (byte)id++; packet[7] = 0;
            Buffer.BlockCopy(data, pos, packet, 8, n);
            net.Write(packet, 0, n + 8);
            pos += n;
        } while (pos < len);
        net.Flush();
        ms.SetLength(0);
        lastDoneStatus = -1;
    }
}

static class Tds
{
    public const string ServerName = "SQLSTANDIN";
    public static readonly DateTime Epoch1900 = new(1900, 1, 1);
    /// <summary>SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, flags, sort id 52.</summary>
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    public static readonly Encoding Ansi;
    static Tds()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Ansi = Encoding.GetEncoding(1252);
    }

    static readonly System.Text.RegularExpressions.Regex DateLike = new(@"^\d{4}-\d{2}-\d{2}( \d{2}:\d{2}:\d{2}(\.\d{1,7})?)?$");

    public static decimal Pow10(int n) { decimal p = 1; while (n-- > 0) p *= 10; return p; }

    /// <summary>Column type from a declared SQLite column type (the T-SQL type name kept in the
    /// schema); null when there is none or it names no T-SQL type.</summary>
    public static Column FromDeclared(string decl)
    {
        if (string.IsNullOrWhiteSpace(decl)) return null;
        var (name, args) = TSql.ParseType(decl);
        int n = args.Length > 0 ? args[0] : 0;
        var c = new Column();
        switch (name)
        {
            case "int": case "integer": c.Kind = Kind.Int; c.Size = 4; break;
            case "bigint": c.Kind = Kind.Int; c.Size = 8; break;
            case "smallint": c.Kind = Kind.Int; c.Size = 2; break;
            case "tinyint": c.Kind = Kind.Int; c.Size = 1; break;
            case "bit": case "boolean": c.Kind = Kind.Bit; break;
            case "float": case "double": c.Kind = Kind.Float; c.Size = 8; break;
            case "real": c.Kind = Kind.Float; c.Size = 4; break;
            case "decimal": case "numeric": case "dec":
                c.Kind = Kind.Decimal; c.Precision = (byte)(args.Length > 0 ? n : 18); c.Scale = (byte)(args.Length > 1 ? args[1] : 0);
                break;
            case "money": c.Kind = Kind.Money; c.Size = 8; break;
            case "smallmoney": c.Kind = Kind.Money; c.Size = 4; break;
            case "datetime": c.Kind = Kind.DateTime; break;
            case "smalldatetime": c.Kind = Kind.SmallDateTime; break;
            case "date": c.Kind = Kind.Date; break;
            case "datetime2": case "datetimeoffset": c.Kind = Kind.DateTime2; break;
            case "time": c.Kind = Kind.Time; break;
            case "uniqueidentifier": c.Kind = Kind.Guid; break;
            case "char": case "varchar": case "nchar": case "nvarchar": case "character": case "varying":
                // Char, varchar and nchar columns are all sent as NVARCHAR with twice the declared
                // length in bytes, or as nvarchar(max) beyond 4000. On the next line, text, ntext
                // and xml also become nvarchar(max). SQL Server sends VARCHAR, TEXT, NTEXT and XML
                // types for these.
                c.Kind = Kind.NVarChar; c.Size = n > 0 && n <= 4000 ? n * 2 : -1; break;
            case "text": case "ntext": case "xml": case "sysname": c.Kind = Kind.NVarChar; c.Size = -1; break;
            case "binary": case "varbinary": c.Kind = Kind.VarBinary; c.Size = n > 0 && n <= 8000 ? n : -1; break;
            case "image": case "blob": c.Kind = Kind.VarBinary; c.Size = -1; break;
            case "timestamp": case "rowversion": c.Kind = Kind.VarBinary; c.Size = 8; break;
            default: return null;
        }
        return c;
    }

    /// <summary>Column type for an expression (no declared type), from the values SQLite computed.</summary>
    public static Column Infer(List<object[]> rows, int i)
    {
        // The type of an expression column comes only from the values in the returned rows. For
        // example, an empty or all-NULL result becomes NVARCHAR, and strings shaped like dates
        // become DATETIME. SQL Server types an expression from its operands, whatever the rows
        // hold.
        bool anyInt = false, anyReal = false, anyText = false, anyBlob = false, big = false;
        int longest = 0;
        foreach (var r in rows)
        {
            switch (r[i])
            {
                case long l: anyInt = true; big |= l < int.MinValue || l > int.MaxValue; break;
                case double: anyReal = true; break;
                case string s: anyText = true; longest = Math.Max(longest, s.Length); break;
                case byte[] b: anyBlob = true; longest = Math.Max(longest, b.Length); break;
            }
        }
        if (anyBlob && !anyText && !anyInt && !anyReal) return new Column { Kind = Kind.VarBinary, Size = longest > 8000 ? -1 : 8000 };
        if (anyText && !anyInt && !anyReal && !anyBlob && rows.All(r => r[i] == null || DateLike.IsMatch((string)r[i])))
            return new Column { Kind = Kind.DateTime };        // GETDATE(), DATEADD(..), MAX(date column) ...
        if (anyText || anyBlob || !(anyInt || anyReal)) return new Column { Kind = Kind.NVarChar, Size = longest > 4000 ? -1 : 8000 };
        if (anyReal) return new Column { Kind = Kind.Float, Size = 8 };
        return new Column { Kind = Kind.Int, Size = big ? 8 : 4 };
    }

    /// <summary>Converts a value SQLite returned to the .NET value the column kind is written from.</summary>
    public static object ToColumn(Column c, object v)
    {
        if (v == null) return null;
        var inv = CultureInfo.InvariantCulture;
        switch (c.Kind)
        {
            case Kind.Int:
                {
                    long l = v is long x ? x : v is double d ? (long)Math.Truncate(d) : TSql.ToLong(v, "int");
                    long max = c.Size == 1 ? 255 : c.Size == 2 ? short.MaxValue : c.Size == 4 ? int.MaxValue : long.MaxValue;
                    long min = c.Size == 1 ? 0 : -max - 1;
                    if (l < min || l > max) throw new OverflowException($"Arithmetic overflow error converting {l} to a column of size {c.Size}.");
                    return l;
                }
            case Kind.Bit:
                if (v is string s && bool.TryParse(s, out var bo)) return bo ? 1L : 0L;
                return TSql.ToDouble(v) != 0 ? 1L : 0L;
            case Kind.Float: return TSql.ToDouble(v);
            case Kind.Decimal: return Math.Round(TSql.ToDecimal(v), c.Scale, MidpointRounding.AwayFromZero);
            case Kind.Money: return TSql.ToMoney(v);
            case Kind.DateTime: case Kind.SmallDateTime: case Kind.DateTime2: return TSql.ToDate(v);
            case Kind.Date: return TSql.ToDate(v).Date;
            case Kind.Time: return v is string ts && TimeSpan.TryParse(ts, inv, out var t) ? t : TSql.ToDate(v).TimeOfDay;
            case Kind.Guid: return v is byte[] g && g.Length == 16 ? new Guid(g) : Guid.Parse(TSql.ToText(v));
            case Kind.NVarChar: return TSql.ToText(v);
            case Kind.VarBinary: return v as byte[] ?? Encoding.UTF8.GetBytes(TSql.ToText(v));
        }
        return v;
    }
}
