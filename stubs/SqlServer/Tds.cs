// Part of the SQL Server stand-in (see Program.cs): TDS packets, parameter values and result tokens.
using System.Buffers.Binary;
using System.Data.SqlTypes;
using System.Text;
using NpgsqlTypes;

namespace SqlServer;

/// <summary>Reads the little-endian fields of one TDS request.</summary>
public sealed class TdsReader(byte[] data, int position = 0)
{
    public int Position = position;
    public bool End => Position >= data.Length;
    public byte U8() => data[Position++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Position)); Position += 2; return v; }
    public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Position)); Position += 4; return v; }
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(Position)); Position += 8; return v; }
    public byte[] Bytes(int n) { var v = data.AsSpan(Position, n).ToArray(); Position += n; return v; }
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Unicode(U8());

    // Unsigned little-endian integer of n bytes.
    public ulong Number(int n) { ulong v = 0; for (var i = 0; i < n; i++) v |= (ulong)U8() << (8 * i); return v; }

    /// <summary>One RPC parameter value after its TYPE_INFO; null for NULL.</summary>
    public (object? Value, NpgsqlDbType Type) Value()
    {
        var type = U8();
        switch (type)
        {
            case 0x26: // INTN
            {
                var size = U8();
                var length = U8();
                var kind = size switch { 8 => NpgsqlDbType.Bigint, 4 => NpgsqlDbType.Integer, _ => NpgsqlDbType.Smallint };
                object? value = length switch
                {
                    0 => null, 1 => (short)U8(), 2 => (short)Number(2), 4 => I32(), _ => (long)U64()
                };
                return (value, kind);
            }
            case 0x68: // BITN, a smallint in schema.pg.sql
                U8();
                return (U8() == 0 ? null : (short)U8(), NpgsqlDbType.Smallint);
            case 0x6A or 0x6C: // DECIMALN, NUMERICN
            {
                U8();
                var precision = U8();
                var scale = U8();
                var length = U8();
                if (length == 0) return (null, NpgsqlDbType.Numeric);
                var positive = U8() == 1;
                var bits = new int[4];
                for (var i = 0; i < (length - 1) / 4; i++) bits[i] = I32();
                return (new SqlDecimal(precision, scale, positive, bits).Value, NpgsqlDbType.Numeric);
            }
            case 0x6D: // FLTN
            {
                U8();
                var length = U8();
                object? value = length switch { 0 => null, 4 => BitConverter.Int32BitsToSingle(I32()), _ => BitConverter.Int64BitsToDouble((long)U64()) };
                return (value, length == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double);
            }
            case 0x24: // GUIDTYPE
                U8();
                return (U8() == 0 ? null : new Guid(Bytes(16)), NpgsqlDbType.Uuid);
            case 0x2A: // DATETIME2N: time in 10^-scale seconds, then days since 0001-01-01
            {
                var scale = U8();
                var length = U8();
                if (length == 0) return (null, NpgsqlDbType.Timestamp);
                var time = (long)Number(length - 3) * (long)Math.Pow(10, 7 - scale);
                var days = (long)Number(3);
                return (new DateTime(days * TimeSpan.TicksPerDay + time), NpgsqlDbType.Timestamp);
            }
            case 0x28: // DATEN
            {
                var length = U8();
                return (length == 0 ? null : DateTime.MinValue.AddDays(Number(3)), NpgsqlDbType.Date);
            }
            case 0x6F: // DATETIMN: days since 1900-01-01 and 1/300 seconds, or smalldatetime's days and minutes
            {
                U8();
                var length = U8();
                if (length == 0) return (null, NpgsqlDbType.Timestamp);
                var date = new DateTime(1900, 1, 1);
                return (length == 8
                    ? date.AddDays(I32()).AddTicks((long)Number(4) * TimeSpan.TicksPerSecond / 300)
                    : date.AddDays(U16()).AddMinutes(U16()), NpgsqlDbType.Timestamp);
            }
            case 0xE7 or 0xA7 or 0xEF or 0xAF: // NVARCHAR, VARCHAR, NCHAR, CHAR
            {
                var unicode = type is 0xE7 or 0xEF;
                var max = U16();
                Bytes(5);
                byte[]? bytes;
                if (max == 0xFFFF) bytes = Plp();
                else { var length = U16(); bytes = length == 0xFFFF ? null : Bytes(length); }
                return (bytes is null ? null : (unicode ? Encoding.Unicode : Ansi).GetString(bytes), NpgsqlDbType.Text);
            }
            case 0x63 or 0x23: // NTEXT, TEXT
            {
                I32();
                Bytes(5);
                var length = I32();
                var bytes = length < 0 ? null : Bytes(length);
                return (bytes is null ? null : (type == 0x63 ? Encoding.Unicode : Ansi).GetString(bytes), NpgsqlDbType.Text);
            }
            // SQL Server accepts many more parameter types, such as varbinary, money, time and
            // datetimeoffset; here any type not handled above throws NotSupportedException.
            default:
                throw new NotSupportedException($"TDS parameter type 0x{type:X2} is not supported by the stand-in.");
        }
    }

    private byte[]? Plp()
    {
        if (U64() == ulong.MaxValue) return null;
        var bytes = new MemoryStream();
        for (var chunk = I32(); chunk > 0; chunk = I32()) bytes.Write(Bytes(chunk));
        return bytes.ToArray();
    }

    // Code page 1252, in which SQL_Latin1_General_CP1_CI_AS keeps varchar.
    public static readonly Encoding Ansi = CodePagesEncodingProvider.Instance.GetEncoding(1252)!;
}

/// <summary>The SQL Server column types the stand-in returns.</summary>
public enum SqlType { Int, BigInt, Bit, Decimal, NVarChar, NVarCharMax, DateTime2, Date, Guid, Float }

public sealed record Column(string Name, SqlType Type, byte Precision = 0, byte Scale = 0, int Length = 0);

/// <summary>Builds the token stream of one TDS response.</summary>
public sealed class TdsWriter
{
    // SQL_Latin1_General_CP1_CI_AS, SQL Server's default collation.
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];

    public readonly MemoryStream Buffer = new();
    public void U8(int v) => Buffer.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(int v) { U16(v); U16(v >> 16); }
    public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
    public void Bytes(byte[] v) => Buffer.Write(v);
    public void Number(long v, int n) { for (var i = 0; i < n; i++) U8((int)(v >> (8 * i))); }
    public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void BVarByte(byte[] v) { U8(v.Length); Bytes(v); }

    public void EnvChange(int type, Action<TdsWriter> values)
    {
        var inner = new TdsWriter();
        inner.U8(type);
        values(inner);
        U8(0xE3);
        U16((int)inner.Buffer.Length);
        Bytes(inner.Buffer.ToArray());
    }

    public void EnvChange(int type, string newValue, string oldValue) =>
        EnvChange(type, w => { w.BVarChar(newValue); w.BVarChar(oldValue); });

    public void EnvChange(int type, byte[] newValue, byte[] oldValue) =>
        EnvChange(type, w => { w.BVarByte(newValue); w.BVarByte(oldValue); });

    public void LoginAck()
    {
        var inner = new TdsWriter();
        inner.U8(1); // SQL_TSQL
        inner.Bytes([0x74, 0x00, 0x00, 0x04]); // TDS 7.4
        inner.BVarChar("Microsoft SQL Server");
        // The program name and version bytes are fixed here, whereas SQL Server reports its own
        // product version in LOGINACK.
        inner.Bytes([16, 0, 0x03, 0xE8]);
        U8(0xAD);
        U16((int)inner.Buffer.Length);
        Bytes(inner.Buffer.ToArray());
    }

    public const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

    /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
    public void Done(int token, int status, int command, long rows)
    {
        U8(token);
        U16(status);
        U16(command);
        I64(rows);
    }

    public void Error(int number, byte severity, string message)
    {
        var inner = new TdsWriter();
        inner.I32(number);
        inner.U8(1);
        inner.U8(severity);
        inner.U16(message.Length);
        inner.Bytes(Encoding.Unicode.GetBytes(message));
        // The server name, the line number of 1 and the state byte of 1 are fixed here, while SQL
        // Server reports its instance name and the real state and batch line of each error.
        inner.BVarChar("sqlserver-stand-in");
        inner.BVarChar("");
        inner.I32(1);
        U8(0xAA);
        U16((int)inner.Buffer.Length);
        Bytes(inner.Buffer.ToArray());
    }

    public void ReturnStatus(int value) { U8(0x79); I32(value); }

    public void ColumnMetadata(IReadOnlyList<Column> columns)
    {
        U8(0x81);
        U16(columns.Count);
        foreach (var c in columns)
        {
            I32(0);
            // Every column is sent with user type 0 and flagged nullable, whereas SQL Server sets
            // the nullable flag from each column's definition.
            U16(0x0001); // nullable
            switch (c.Type)
            {
                case SqlType.Int: U8(0x26); U8(4); break;
                case SqlType.BigInt: U8(0x26); U8(8); break;
                case SqlType.Bit: U8(0x68); U8(1); break;
                case SqlType.Float: U8(0x6D); U8(8); break;
                case SqlType.Decimal: U8(0x6A); U8(DecimalLength(c.Precision)); U8(c.Precision); U8(c.Scale); break;
                case SqlType.NVarChar: U8(0xE7); U16(c.Length * 2); Bytes(Collation); break;
                case SqlType.NVarCharMax: U8(0xE7); U16(0xFFFF); Bytes(Collation); break;
                // The datetime2 scale is always 7 here, so Row always writes 8 bytes, while SQL
                // Server sends each column's declared scale and a length to match.
                case SqlType.DateTime2: U8(0x2A); U8(7); break;
                case SqlType.Date: U8(0x28); break;
                case SqlType.Guid: U8(0x24); U8(16); break;
            }
            BVarChar(c.Name);
        }
    }

    private static int DecimalLength(int precision) => precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17;

    public void Row(IReadOnlyList<Column> columns, object?[] values)
    {
        U8(0xD1);
        for (var i = 0; i < columns.Count; i++)
        {
            var c = columns[i];
            var v = values[i];
            if (v is null)
            {
                if (c.Type == SqlType.NVarChar) U16(0xFFFF);
                else if (c.Type == SqlType.NVarCharMax) I64(-1);
                else U8(0);
                continue;
            }
            switch (c.Type)
            {
                case SqlType.Int: U8(4); I32(Convert.ToInt32(v)); break;
                case SqlType.BigInt: U8(8); I64(Convert.ToInt64(v)); break;
                case SqlType.Bit: U8(1); U8(Convert.ToBoolean(v) ? 1 : 0); break;
                case SqlType.Float: U8(8); I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); break;
                case SqlType.Decimal:
                {
                    var d = new SqlDecimal((decimal)v);
                    d = SqlDecimal.AdjustScale(d, c.Scale - d.Scale, true);
                    var length = DecimalLength(c.Precision);
                    U8(length);
                    U8(d.IsPositive ? 1 : 0);
                    for (var j = 0; j < (length - 1) / 4; j++) I32(d.Data[j]);
                    break;
                }
                case SqlType.NVarChar:
                {
                    var bytes = Encoding.Unicode.GetBytes((string)v);
                    U16(bytes.Length);
                    Bytes(bytes);
                    break;
                }
                case SqlType.NVarCharMax:
                {
                    var bytes = Encoding.Unicode.GetBytes((string)v);
                    I64(bytes.Length);
                    if (bytes.Length > 0) { I32(bytes.Length); Bytes(bytes); }
                    I32(0);
                    break;
                }
                case SqlType.DateTime2:
                {
                    var t = (DateTime)v;
                    U8(8);
                    Number(t.TimeOfDay.Ticks, 5);
                    Number(t.Ticks / TimeSpan.TicksPerDay, 3);
                    break;
                }
                case SqlType.Date: U8(3); Number(((DateTime)v).Ticks / TimeSpan.TicksPerDay, 3); break;
                case SqlType.Guid: U8(16); Bytes(((Guid)v).ToByteArray()); break;
            }
        }
    }
}
