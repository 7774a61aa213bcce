// Part of the SQL Server stand-in (see Program.cs): one client connection and its TDS conversation.
using System.Buffers.Binary;
using System.Globalization;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServer;

/// <summary>
/// One client connection with its own PostgreSQL connection: reads TDS messages, does their work on
/// PostgreSQL and answers with TDS token streams.
/// </summary>
public sealed partial class Session(TcpClient client, string connectionString, IReadOnlyDictionary<string, string> names)
{
    private const int Batch = 1, Rpc = 3, Reply = 4, Attention = 6, TransactionManager = 14, Login = 16, PreLogin = 18;
    private const int Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    private NetworkStream _stream = null!;
    private int _packetSize = 4096;
    private NpgsqlConnection? _db;
    private NpgsqlTransaction? _transaction;
    private long _transactionId;

    [GeneratedRegex(@"^[\w.\[\]@]+$")]
    private static partial Regex Name();

    public async Task RunAsync()
    {
        using var _ = client;
        _stream = client.GetStream();
        try
        {
            while (await ReadMessageAsync() is var (type, status, data))
            {
                var w = new TdsWriter();
                var packetSize = _packetSize;
                try
                {
                    switch (type)
                    {
                        case PreLogin: WritePreLogin(w); break;
                        case Login: packetSize = await LoginAsync(w, data); break;
                        // Attention is only acknowledged, because each request here finishes
                        // before the next message is read; SQL Server instead cancels the request
                        // in progress.
                        case Attention: w.Done(Done, TdsWriter.DoneAttention, 0, 0); break;
                        case Batch or Rpc or TransactionManager:
                            // RESETCONNECTION: a pooled connection is reused; what it left open is rolled back.
                            if ((status & 0x08) != 0) await ResetAsync(w);
                            await RequestAsync(w, type, data);
                            break;
                        default: throw new NotSupportedException($"TDS message type {type} is not supported by the stand-in.");
                    }
                }
                catch (Exception e) when (e is not (IOException or SocketException))
                {
                    w = new TdsWriter();
                    // Every failure goes out as error 50000, severity 16, with the exception's
                    // message, where SQL Server sends its own error number.
                    w.Error(50000, 16, e.Message);
                    w.Done(Done, TdsWriter.DoneError, 0, 0);
                }
                await SendAsync(w);
                _packetSize = packetSize;
            }
        }
        catch (Exception e) when (e is IOException or SocketException or EndOfStreamException) { }
        finally
        {
            if (_db is not null) await _db.DisposeAsync();
        }
    }

    private async Task<(int Type, int Status, byte[] Data)?> ReadMessageAsync()
    {
        var data = new MemoryStream();
        var header = new byte[8];
        int type = 0, status = 0;
        do
        {
            if (await _stream.ReadAtLeastAsync(header, 8, throwOnEndOfStream: false) < 8) return null;
            if (data.Length == 0) (type, status) = (header[0], header[1]);
            var payload = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            await _stream.ReadExactlyAsync(payload);
            data.Write(payload);
        } while ((header[1] & 0x01) == 0);
        return (type, status, data.ToArray());
    }

    private async Task SendAsync(TdsWriter w)
    {
        var data = w.Buffer.ToArray();
        var size = _packetSize - 8;
        byte id = 1;
        for (var offset = 0; offset == 0 || offset < data.Length; offset += size)
        {
            var length = Math.Min(size, data.Length - offset);
            var packet = new byte[length + 8];
            packet[0] = Reply;
            packet[1] = (byte)(offset + length >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(4), 51);
            packet[6] = id++;
            data.AsSpan(offset, length).CopyTo(packet.AsSpan(8));
            await _stream.WriteAsync(packet);
        }
    }

    private static void WritePreLogin(TdsWriter w)
    {
        // VERSION 16.0.1000, ENCRYPTION 2 (not supported: no TLS), INSTOPT, THREADID, MARS off.
        byte[][] options = [[16, 0, 0x03, 0xE8, 0, 0], [2], [0], [], [0]];
        var offset = options.Length * 5 + 1;
        for (var i = 0; i < options.Length; i++)
        {
            w.U8(i);
            w.U8(offset >> 8); w.U8(offset);
            w.U8(0); w.U8(options[i].Length);
            offset += options[i].Length;
        }
        w.U8(0xFF);
        foreach (var option in options) w.Bytes(option);
    }

    private async Task<int> LoginAsync(TdsWriter w, byte[] data)
    {
        // The user name and password in the login record are never read, so any login succeeds,
        // whereas SQL Server rejects unknown credentials.
        var login = new TdsReader(data, 8);
        var packetSize = Math.Clamp(login.I32(), 512, 32767);
        login.Position = 68; // ibDatabase, cchDatabase
        var (offset, length) = (login.U16(), login.U16());
        var database = length > 0 ? new TdsReader(data, offset).Unicode(length) : "master";
        _db = new NpgsqlConnection(connectionString);
        await _db.OpenAsync();
        // The requested database is only echoed back and all work goes to the one PostgreSQL
        // connection string, so a database that does not exist is not refused as SQL Server would
        // refuse it.
        w.EnvChange(1, database, "master");
        w.EnvChange(7, TdsWriter.Collation, []);
        w.EnvChange(2, "us_english", "");
        w.LoginAck();
        w.EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
        w.Done(Done, 0, 0, 0);
        return packetSize;
    }

    private async Task ResetAsync(TdsWriter w)
    {
        if (_transaction is not null) await EndTransactionAsync(w, commit: false);
        w.EnvChange(18, [], []);
    }

    private async Task RequestAsync(TdsWriter w, int type, byte[] data)
    {
        var r = new TdsReader(data);
        r.Position = r.I32(); // past ALL_HEADERS (its transaction descriptor names this session's only transaction)
        if (type == Batch)
        {
            var ok = await ExecuteAsync(w, r.Unicode((data.Length - r.Position) / 2), true, [], Done);
            w.Done(Done, ok ? 0 : TdsWriter.DoneError, 0, 0);
        }
        else if (type == Rpc) await RpcAsync(w, r);
        else await TransactionAsync(w, r);
    }

    private async Task RpcAsync(TdsWriter w, TdsReader r)
    {
        var nameLength = r.U16();
        var procedure = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "") : r.Unicode(nameLength);
        r.U16(); // option flags
        var parameters = new List<(string Name, object? Value, NpgsqlDbType Type)>();
        while (!r.End)
        {
            var name = r.BVarChar();
            r.U8(); // status flags
            var (value, type) = r.Value();
            parameters.Add((name, value, type));
        }
        bool ok;
        if (procedure == "sp_executesql")
            // @stmt, then @params (the declarations, not needed), then the values by name.
            ok = await ExecuteAsync(w, (string)parameters[0].Value!, true, Bind(parameters.Skip(2)), DoneInProc);
        else if (Name().IsMatch(procedure) && parameters.All(p => Name().IsMatch(p.Name)))
        {
            // A procedure is schema.pg.sql's function of the same name; named arguments p_<name>.
            var arguments = parameters.Select(p => $"p_{p.Name.TrimStart('@').ToLowerInvariant()} => {p.Name}");
            var sql = $"SELECT * FROM {procedure.Replace("[", "").Replace("]", "").ToLowerInvariant()}({string.Join(", ", arguments)})";
            ok = await ExecuteAsync(w, sql, false, Bind(parameters), DoneInProc);
        }
        else throw new NotSupportedException($"RPC {procedure} is not supported by the stand-in.");
        // The return status is always 0, while SQL Server sends the value the procedure returns.
        w.ReturnStatus(0);
        w.Done(DoneProc, ok ? 0 : TdsWriter.DoneError, 0xE0, 0);
    }

    // SqlClient sends a DBNull of no stated type as nvarchar; it goes untyped so PostgreSQL infers it.
    private static List<NpgsqlParameter> Bind(IEnumerable<(string Name, object? Value, NpgsqlDbType Type)> parameters) =>
        parameters.Select(p => p is { Value: null, Type: NpgsqlDbType.Text }
            ? new NpgsqlParameter(p.Name.TrimStart('@'), DBNull.Value)
            : new NpgsqlParameter(p.Name.TrimStart('@'), p.Type) { Value = p.Value ?? DBNull.Value }).ToList();

    private async Task TransactionAsync(TdsWriter w, TdsReader r)
    {
        switch (r.U16())
        {
            case 5: // TM_BEGIN_XACT
                _transaction = await _db!.BeginTransactionAsync();
                w.EnvChange(8, BitConverter.GetBytes(++_transactionId), []);
                break;
            case 7: // TM_COMMIT_XACT
                if (_transaction is not null) await EndTransactionAsync(w, commit: true);
                break;
            case 8: // TM_ROLLBACK_XACT
                if (_transaction is not null) await EndTransactionAsync(w, commit: false);
                break;
            default:
                throw new NotSupportedException("This transaction manager request is not supported by the stand-in.");
        }
        w.Done(Done, 0, 0, 0);
    }

    private async Task EndTransactionAsync(TdsWriter w, bool commit)
    {
        var transaction = _transaction!;
        _transaction = null;
        await using (transaction)
        {
            if (commit) await transaction.CommitAsync();
            else await transaction.RollbackAsync();
        }
        w.EnvChange(commit ? 9 : 10, [], BitConverter.GetBytes(_transactionId));
    }

    /// <summary>
    /// Runs one request's SQL and writes each result set ended by a token of kind done. Inside a
    /// transaction a failed request is rolled back alone, as SQL Server keeps the transaction open
    /// after a statement error. Returns false when it wrote an error.
    /// </summary>
    private async Task<bool> ExecuteAsync(TdsWriter w, string sql, bool translate, List<NpgsqlParameter> parameters, int done)
    {
        var transaction = _transaction;
        if (transaction is not null) await transaction.SaveAsync("request");
        try
        {
            if (translate) sql = TSql.Translate(sql, names, transaction is not null);
            await using (var cmd = new NpgsqlCommand(sql, _db, transaction))
            {
                cmd.Parameters.AddRange(parameters.ToArray());
                await using var reader = await cmd.ExecuteReaderAsync();
                var results = 0;
                do
                {
                    if (reader.FieldCount == 0 || reader.GetDataTypeName(0) == "void") continue;
                    var rows = new List<object?[]>();
                    while (await reader.ReadAsync())
                    {
                        var row = new object?[reader.FieldCount];
                        for (var i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        rows.Add(row);
                    }
                    var columns = Columns(reader, rows);
                    w.ColumnMetadata(columns);
                    foreach (var row in rows) w.Row(columns, row);
                    w.Done(done, TdsWriter.DoneMore | TdsWriter.DoneCount, 0xC1, rows.Count);
                    results++;
                } while (await reader.NextResultAsync());
                // A command with no result set gets one done token carrying the reader's
                // affected-row count, where SQL Server sends one per statement.
                if (results == 0 && reader.RecordsAffected >= 0)
                    w.Done(done, TdsWriter.DoneMore | TdsWriter.DoneCount, 0, reader.RecordsAffected);
            }
            if (transaction is not null) await transaction.ReleaseAsync("request");
            return true;
        }
        catch (Exception e) when (e is PostgresException or not NpgsqlException)
        {
            if (transaction is not null) await transaction.RollbackAsync("request");
            if (e is PostgresException { SqlState: PostgresErrorCodes.UniqueViolation } unique)
                w.Error(2627, 14, $"Violation of UNIQUE KEY constraint '{unique.ConstraintName}'. Cannot insert duplicate key in object 'dbo.{unique.TableName}'.");
            else w.Error(50000, 16, e is PostgresException p ? p.MessageText : e.Message);
            return false;
        }
    }

    /// <summary>
    /// SQL Server types for PostgreSQL's: smallint is bit (schema.pg.sql's convention), varchar(n)
    /// nvarchar(n), numeric(p,s) decimal(p,s). A numeric without a declared size (an aggregate's)
    /// is decimal(38,s) with s the largest scale among its values. Other values are sent as text.
    /// </summary>
    private static List<Column> Columns(NpgsqlDataReader reader, List<object?[]> rows)
    {
        var columns = new List<Column>();
        for (var i = 0; i < reader.FieldCount; i++)
        {
            var name = reader.GetName(i) == "?column?" ? "" : reader.GetName(i);
            var type = reader.GetDataTypeName(i);
            var size = Regex.Match(type, @"\((\d+)(?:,\s*(\d+))?\)");
            var baseType = size.Success ? type[..size.Index] : type;
            columns.Add(baseType switch
            {
                "integer" => new(name, SqlType.Int),
                "bigint" => new(name, SqlType.BigInt),
                "smallint" or "boolean" => new(name, SqlType.Bit),
                "double precision" or "real" => new(name, SqlType.Float),
                "uuid" => new(name, SqlType.Guid),
                "date" => new(name, SqlType.Date),
                "timestamp without time zone" or "timestamp with time zone" => new(name, SqlType.DateTime2),
                "numeric" when size.Success => new(name, SqlType.Decimal, byte.Parse(size.Groups[1].Value), byte.Parse(size.Groups[2].Value)),
                "numeric" => new(name, SqlType.Decimal, 38, (byte)rows.Select(r => r[i] is decimal d ? d.Scale : 0).DefaultIfEmpty().Max()),
                "character varying" or "character" when size.Success && int.Parse(size.Groups[1].Value) <= 4000
                    => new(name, SqlType.NVarChar, Length: int.Parse(size.Groups[1].Value)),
                _ => new(name, SqlType.NVarCharMax)
            });
            if (columns[^1].Type is SqlType.NVarChar or SqlType.NVarCharMax)
                foreach (var row in rows) row[i] = row[i] is null or string ? row[i] : Convert.ToString(row[i], CultureInfo.InvariantCulture);
        }
        return columns;
    }
}
