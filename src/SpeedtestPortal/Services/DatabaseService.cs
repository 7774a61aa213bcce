/*
 * Stores and reads speed test results and their per-phase speed samples in SQL Server, and manages
 * server nodes, host registrations, the host auto-approval setting, per-IP rate limits, per-ISP
 * analytics and an audit log. Each public method opens its own connection from the configured
 * connection string and disposes it on return, so calls share no connection or transaction state.
 * Result and sample writes share InsertSamplesAsync inside one transaction, and result rows become
 * objects through MapResult and the name-based null helpers at the end. Several writes go through
 * stored procedures whose returned row or scalar becomes the method's return value.
 */
using Microsoft.Data.SqlClient;
using SpeedtestPortal.Models;
using System.Data;

namespace SpeedtestPortal.Services;

public class DatabaseService
{
    /// <summary>
    /// The only state besides the logger; every method builds a fresh connection from it.
    /// </summary>
    private readonly string _connectionString;
    private readonly ILogger<DatabaseService> _logger;
    public DatabaseService(IConfiguration config, ILogger<DatabaseService> logger)
    {
        // A missing "SpeedtestDb" connection string throws here, when the service is constructed,
        // instead of on the first query.
        _connectionString = config.GetConnectionString("SpeedtestDb") ?? throw new InvalidOperationException("Missing SpeedtestDb connection string.");
        _logger = logger;
    }
    /// <summary>
    /// Returns an unopened connection; each caller opens it and owns its disposal through await
    /// using.
    /// </summary>
    private SqlConnection CreateConnection() => new(_connectionString);

    /// <summary>
    /// Writes the result row and its samples in one transaction and returns the caller-supplied
    /// ResultId; no id is generated here. Either both the row and all samples are stored or neither
    /// is.
    /// </summary>
    public async Task<Guid> SaveResultAsync(SpeedTestResult result, IReadOnlyList<SampleDto> samples)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        // The cast is needed because BeginTransactionAsync returns a DbTransaction, while
        // SqlCommand takes a SqlTransaction; the uncommitted transaction rolls back when disposed.
        await using var tx = (SqlTransaction)await conn.BeginTransactionAsync();
        try
        {
            await using (var cmd = new SqlCommand(@"INSERT INTO dbo.SpeedTestResults (
            ResultId, TestToken, IdempotencyKey, ClientIp, ClientIpv6, Isp, Asn, City, Country,
            ConnectionType, UserAgent, ServerId, ServerName, SponsorName, SponsorUrl, TestMode, ConnectionCount,
            PingMinMs, PingMedianMs, PingMaxMs, JitterMs, PacketLossPercent,
            DownloadSpeedMbps, DownloadSpeedMegabytesPerSecond, UploadSpeedMbps, UploadSpeedMegabytesPerSecond,
            LoadedLatencyMs, UploadLatencyMs, TestStartedAt, TestCompletedAt, DurationMs
        ) VALUES (
            @ResultId, @TestToken, @IdempotencyKey, @ClientIp, @ClientIpv6, @Isp, @Asn, @City, @Country,
            @ConnectionType, @UserAgent, @ServerId, @ServerName, @SponsorName, @SponsorUrl, @TestMode, @ConnectionCount,
            @PingMinMs, @PingMedianMs, @PingMaxMs, @JitterMs, @PacketLossPercent,
            @DownloadSpeedMbps, @DownloadSpeedMegabytesPerSecond, @UploadSpeedMbps, @UploadSpeedMegabytesPerSecond,
            @LoadedLatencyMs, @UploadLatencyMs, @TestStartedAt, @TestCompletedAt, @DurationMs
        )", conn, tx))
            {
                cmd.Parameters.AddWithValue("@ResultId", result.ResultId);
                cmd.Parameters.AddWithValue("@TestToken", result.TestToken);
                cmd.Parameters.AddWithValue("@IdempotencyKey", result.IdempotencyKey);
                cmd.Parameters.AddWithValue("@ClientIp", result.ClientIp);
                // Nullable values are swapped for DBNull.Value because ADO.NET does not send a
                // parameter whose Value is null, and the INSERT would then fail for a missing
                // parameter.
                cmd.Parameters.AddWithValue("@ClientIpv6", (object?)result.ClientIpv6 ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@Isp", (object?)result.Isp ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@Asn", (object?)result.Asn ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@City", (object?)result.City ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@Country", (object?)result.Country ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ConnectionType", (object?)result.ConnectionType ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@UserAgent", (object?)result.UserAgent ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ServerId", (object?)result.ServerId ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@ServerName", (object?)result.ServerName ?? DBNull.Value);
                // Sponsor fields get explicit NVarChar sizes, the same 200 and 500 that
                // AddNodeDetails uses for node sponsors.
                cmd.Parameters.Add("@SponsorName", SqlDbType.NVarChar, 200).Value = (object?)result.SponsorName ?? DBNull.Value;
                cmd.Parameters.Add("@SponsorUrl", SqlDbType.NVarChar, 500).Value = (object?)result.SponsorUrl ?? DBNull.Value;
                cmd.Parameters.AddWithValue("@TestMode", result.TestMode);
                cmd.Parameters.AddWithValue("@ConnectionCount", (object?)result.ConnectionCount ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@PingMinMs", (object?)result.PingMinMs ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@PingMedianMs", (object?)result.PingMedianMs ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@PingMaxMs", (object?)result.PingMaxMs ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@JitterMs", (object?)result.JitterMs ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@PacketLossPercent", (object?)result.PacketLossPercent ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@DownloadSpeedMbps", (object?)result.DownloadSpeedMbps ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@DownloadSpeedMegabytesPerSecond", (object?)result.DownloadSpeedMegabytesPerSecond ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@UploadSpeedMbps", (object?)result.UploadSpeedMbps ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@UploadSpeedMegabytesPerSecond", (object?)result.UploadSpeedMegabytesPerSecond ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@LoadedLatencyMs", (object?)result.LoadedLatencyMs ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@UploadLatencyMs", (object?)result.UploadLatencyMs ?? DBNull.Value);
                // Typed as DateTime2 because AddWithValue would infer the older DateTime type and
                // lose sub-millisecond precision.
                cmd.Parameters.Add("@TestStartedAt", SqlDbType.DateTime2).Value = result.TestStartedAt;
                cmd.Parameters.Add("@TestCompletedAt", SqlDbType.DateTime2).Value = result.TestCompletedAt;
                cmd.Parameters.AddWithValue("@DurationMs", (object?)result.DurationMs ?? DBNull.Value);
                await cmd.ExecuteNonQueryAsync();
            }
            // Samples go through the same connection and transaction, so a failure here also
            // discards the result row; an empty list inserts nothing.
            await InsertSamplesAsync(conn, tx, result.ResultId, samples);
            await tx.CommitAsync();
            return result.ResultId;
        }
        catch (SqlException ex) when (ex.Number == 2627 || ex.Number == 2601)
        {
            // Only the two listed error numbers are translated; every other exception propagates
            // unchanged. In both cases leaving the method disposes the uncommitted transaction, so
            // no row or sample remains.
            throw new DuplicateIdempotencyException("Duplicate result.");
        }
    }
    /// <summary>
    /// Finds an earlier submission only when both the idempotency key and the token hash match; the
    /// same key with another token is not found.
    /// </summary>
    public async Task<Guid?> FindSubmissionAsync(string key, string tokenHash)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("SELECT ResultId FROM dbo.SpeedTestResults WHERE IdempotencyKey=@Key AND TestToken=@Token", conn);
        cmd.Parameters.Add("@Key", SqlDbType.NVarChar, 128).Value = key;
        cmd.Parameters.Add("@Token", SqlDbType.NVarChar, 128).Value = tokenHash;
        // The as-cast yields null both when no row matches and when ResultId is NULL.
        return await cmd.ExecuteScalarAsync() as Guid?;
    }
    /// <summary>
    /// Attaches samples to an existing result after checking ownership: the row must have this
    /// ResultId and client IP and its TestToken must equal tokenHash, otherwise false. Samples are
    /// written at most once per result; later calls find existing samples, skip the insert and
    /// still return true.
    /// </summary>
    public async Task<bool> SaveSamplesAsync(Guid resultId, string tokenHash, string clientIp, IReadOnlyList<SampleDto> samples)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var tx = (SqlTransaction)await conn.BeginTransactionAsync();
        await using (var check = new SqlCommand("SELECT TestToken FROM dbo.SpeedTestResults WHERE ResultId=@Id AND ClientIp=@Ip", conn, tx))
        {
            check.Parameters.AddWithValue("@Id", resultId);
            check.Parameters.Add("@Ip", SqlDbType.VarChar, 45).Value = clientIp;
            // A missing row gives null, which differs from any non-null tokenHash, so it also
            // returns false; the comparison is ordinal and case-sensitive. Nothing has been
            // written, and disposal rolls the transaction back.
            if (await check.ExecuteScalarAsync() as string != tokenHash) return false;
        }
        // UPDLOCK with HOLDLOCK keeps the checked key range locked until commit, so two concurrent
        // calls cannot both see no samples and both insert.
        await using (var exists = new SqlCommand("SELECT TOP(1) 1 FROM dbo.SpeedSamples WITH (UPDLOCK, HOLDLOCK) WHERE ResultId=@Id", conn, tx))
        {
            exists.Parameters.AddWithValue("@Id", resultId);
            // Only an empty sample set for this result triggers the insert.
            if (await exists.ExecuteScalarAsync() is null) await InsertSamplesAsync(conn, tx, resultId, samples);
        }
        await tx.CommitAsync();
        return true;
    }
    /// <summary>
    /// Reuses one command for every sample and only reassigns parameter values, so each sample
    /// costs one round trip but no new command or parameter objects. Returns before building the
    /// command when the list is empty.
    /// </summary>
    private static async Task InsertSamplesAsync(SqlConnection conn, SqlTransaction transaction, Guid resultId, IReadOnlyList<SampleDto> samples)
    {
        if (samples.Count == 0) return;
        await using var cmd = new SqlCommand("INSERT INTO dbo.SpeedSamples (ResultId,Phase,TimestampMs,SpeedMbps) VALUES(@R,@P,@T,@S)", conn, transaction);
        cmd.Parameters.Add("@R", SqlDbType.UniqueIdentifier).Value = resultId;
        var phase = cmd.Parameters.Add("@P", SqlDbType.VarChar, 20);
        var timestamp = cmd.Parameters.Add("@T", SqlDbType.Int);
        var speed = cmd.Parameters.Add("@S", SqlDbType.Decimal);
        // Decimal(12,3) leaves 9 digits before the point, so the largest speed that fits is
        // 999999999.999.
        speed.Precision = 12; speed.Scale = 3;
        foreach (var sample in samples)
        {
            phase.Value = sample.Phase; timestamp.Value = sample.TimestampMs; speed.Value = sample.SpeedMbps;
            await cmd.ExecuteNonQueryAsync();
        }
    }

    /// <summary>
    /// Returns samples oldest first; equal timestamps are ordered by Id so the order is stable. An
    /// unknown ResultId gives an empty list.
    /// </summary>
    public async Task<List<SpeedSample>> GetSamplesAsync(Guid resultId)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("SELECT Phase, TimestampMs, SpeedMbps FROM dbo.SpeedSamples WHERE ResultId=@Id ORDER BY TimestampMs, Id", conn);
        cmd.Parameters.AddWithValue("@Id", resultId);
        await using var reader = await cmd.ExecuteReaderAsync();
        var samples = new List<SpeedSample>();
        while (await reader.ReadAsync()) samples.Add(new() { ResultId = resultId, Phase = reader.GetString(0), TimestampMs = reader.GetInt32(1), SpeedMbps = reader.GetDecimal(2) });
        return samples;
    }

    /// <summary>
    /// Reads every column and maps it by name through MapResult; returns null when no row has this
    /// ResultId.
    /// </summary>
    public async Task<SpeedTestResult?> GetResultByIdAsync(Guid resultId)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();

        await using var cmd = new SqlCommand(
            "SELECT * FROM dbo.SpeedTestResults WHERE ResultId=@Id", conn);
        cmd.Parameters.AddWithValue("@Id", resultId);
        await using var reader = await cmd.ExecuteReaderAsync();
        // Only the first row is read.
        if (await reader.ReadAsync()) return MapResult(reader);
        return null;
    }

    /// <summary>
    /// Builds a parameterised WHERE clause from the filter fields that are set, runs a COUNT for
    /// the total and then fetches one page with ROW_NUMBER. Only fixed condition text and a
    /// whitelisted sort column enter the SQL string; every filter value travels as a parameter.
    /// </summary>
    public async Task<PagedResult<SpeedTestResult>> GetHistoryAsync(HistoryFilter filter)
    {
        // The "1=1" seed keeps the joined clause valid when no filter is set.
        var conditions = new List<string> { "1=1" };
        var parameters = new List<(string, object?)>();
        if (filter.FromDate is { } from) { conditions.Add("CreatedAt >= @From"); parameters.Add(("@From", from)); }
        // A date-only ToDate is widened to the last tick of that day, so results created on that
        // day are included.
        if (filter.ToDate is { } to) { conditions.Add("CreatedAt <= @To"); parameters.Add(("@To", EndOfDayIfDateOnly(to))); }
        if (!string.IsNullOrEmpty(filter.Isp)) { conditions.Add("Isp = @Isp"); parameters.Add(("@Isp", filter.Isp)); }
        if (!string.IsNullOrEmpty(filter.ClientIp)) { conditions.Add("ClientIp = @Ip"); parameters.Add(("@Ip", filter.ClientIp)); }
        if (filter.ServerId is { } serverId) { conditions.Add("ServerId = @Sid"); parameters.Add(("@Sid", serverId)); }

        var whereClause = string.Join(" AND ", conditions);
        var sortColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ResultId", "CreatedAt", "ClientIp", "Isp", "ServerName", "TestMode",
            "DownloadSpeedMbps", "UploadSpeedMbps", "PingMedianMs", "JitterMs", "PacketLossPercent"
        };
        // Any sort name outside the set falls back to CreatedAt; the match ignores case.
        var sortColumn = sortColumns.Contains(filter.SortBy) ? filter.SortBy : "CreatedAt";
        // Only "asc" in any case sorts ascending; every other value sorts descending.
        var sortDirection = filter.SortDir.Equals("asc", StringComparison.OrdinalIgnoreCase) ? "ASC" : "DESC";

        await using var conn = CreateConnection();
        await conn.OpenAsync();

        await using var countCmd = new SqlCommand("SELECT COUNT(*) FROM dbo.SpeedTestResults WHERE " + whereClause, conn);
        // Each command gets its own parameter objects because one SqlParameter can belong to only
        // one parameter collection.
        foreach (var (name, value) in parameters) AddFilterParameter(countCmd, name, value);
        // The total comes from this separate query, not from the page rows.
        var total = (int)await countCmd.ExecuteScalarAsync();

        // Id in the same direction breaks ties between equal sort values, so row numbers are
        // deterministic and pages neither overlap nor skip rows. For page 3 with size 20, @Off is
        // 40 and rows 41 to 60 are returned.
        var sql = $@"WITH Ranked AS (
    SELECT *, ROW_NUMBER() OVER (ORDER BY {sortColumn} {sortDirection}, Id {sortDirection}) AS RowNum
    FROM dbo.SpeedTestResults WHERE {whereClause}
)
SELECT * FROM Ranked WHERE RowNum > @Off AND RowNum <= @Off + @Ps ORDER BY RowNum";

        await using var dataCmd = new SqlCommand(sql, conn);
        foreach (var (name, value) in parameters) AddFilterParameter(dataCmd, name, value);
        // Page minus 1L is computed as long so a large page number cannot overflow int before
        // multiplying. Page 0 with size 20 gives offset -20, which selects row numbers up to 0, so
        // no rows.
        dataCmd.Parameters.AddWithValue("@Off", (filter.Page - 1L) * filter.PageSize);
        dataCmd.Parameters.AddWithValue("@Ps", filter.PageSize);

        var items = new List<SpeedTestResult>();
        await using var reader = await dataCmd.ExecuteReaderAsync();
        while (await reader.ReadAsync()) items.Add(MapResult(reader)); // RowNum column beyond map is ignored

        // Page and PageSize are echoed from the filter as given.
        return new PagedResult<SpeedTestResult>
        {
            Items = items,
            TotalCount = total,
            Page = filter.Page,
            PageSize = filter.PageSize
        };
    }

    public async Task<List<ServerNode>> GetServerNodesAsync(bool includeInactive = false)
    {
        var nodes = new List<ServerNode>();
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        // The first nine columns are read by position and must keep this SELECT order; the sponsor
        // fields are read by name.
        await using var cmd = new SqlCommand("SELECT Id, Name, City, Country, Url, Latitude, Longitude, IsActive, SortOrder, SponsorName, SponsorUrl FROM dbo.ServerNodes WHERE IsDeleted=0 AND (IsActive=1 OR @All=1) ORDER BY SortOrder,Name,Id", conn);
        cmd.Parameters.Add("@All", SqlDbType.Bit).Value = includeInactive;
        await using var reader = await cmd.ExecuteReaderAsync();
        while (await reader.ReadAsync()) nodes.Add(new()
        {
            Id = reader.GetInt32(0),
            Name = reader.GetString(1),
            City = reader.GetString(2),
            Country = reader.GetString(3),
            Url = reader.GetString(4),
            Lat = reader.IsDBNull(5) ? null : reader.GetDecimal(5),
            Lng = reader.IsDBNull(6) ? null : reader.GetDecimal(6),
            IsActive = reader.GetBoolean(7),
            SortOrder = reader.GetInt32(8),
            SponsorName = NullStr(reader, "SponsorName"),
            SponsorUrl = NullStr(reader, "SponsorUrl")
        });
        return nodes;
    }

    /// <summary>
    /// Returns the node name and nullable sponsor fields; for an unknown id it returns the default
    /// tuple, whose Name is null despite its non-nullable type.
    /// </summary>
    public async Task<(string Name, string? Sponsor, string? SponsorUrl)> GetNodeIdentityAsync(int id)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("SELECT Name,SponsorName,SponsorUrl FROM dbo.ServerNodes WHERE Id=@Id", conn);
        cmd.Parameters.Add("@Id", SqlDbType.Int).Value = id;
        await using var reader = await cmd.ExecuteReaderAsync();
        return await reader.ReadAsync() ? (reader.GetString(0), NullStr(reader, "SponsorName"), NullStr(reader, "SponsorUrl")) : default;
    }

    /// <summary>
    /// Submits a registration through a stored procedure and returns the first row it produces as
    /// (id, status); a procedure that returns no row makes this throw.
    /// </summary>
    public async Task<(int Id, string Status)> RegisterNodeAsync(NodeRegistration node, bool verified)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("dbo.SubmitNodeRegistration", conn) { CommandType = CommandType.StoredProcedure };
        cmd.Parameters.Add("@Contact", SqlDbType.NVarChar, 254).Value = node.Contact;
        cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 200).Value = node.Name;
        cmd.Parameters.Add("@City", SqlDbType.NVarChar, 100).Value = node.City;
        cmd.Parameters.Add("@Country", SqlDbType.NVarChar, 100).Value = node.Country;
        cmd.Parameters.Add("@Endpoint", SqlDbType.NVarChar, 500).Value = node.Endpoint;
        AddNodeDetails(cmd, node.Latitude, node.Longitude, node.SponsorName, node.SponsorUrl);
        cmd.Parameters.Add("@Verified", SqlDbType.Bit).Value = verified;
        await using var reader = await cmd.ExecuteReaderAsync();
        if (!await reader.ReadAsync()) throw new InvalidOperationException("Missing registration result.");
        return (reader.GetInt32(0), reader.GetString(1));
    }

    /// <summary>
    /// Reads the single settings row with Id 1; a missing row, a NULL value or a non-bit value all
    /// count as false.
    /// </summary>
    public async Task<bool> AutoApproveHostsAsync()
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("SELECT AutoApprove FROM dbo.CyriVikHostSettings WHERE Id=1", conn);
        return await cmd.ExecuteScalarAsync() is bool value && value;
    }

    /// <summary>
    /// Writes the setting through a stored procedure; nothing is returned or checked.
    /// </summary>
    public async Task SetHostApprovalAsync(bool autoApprove)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("dbo.SetCyriVikHostApproval", conn) { CommandType = CommandType.StoredProcedure };
        cmd.Parameters.Add("@AutoApprove", SqlDbType.Bit).Value = autoApprove;
        await cmd.ExecuteNonQueryAsync();
    }

    /// <summary>
    /// Builds one entry per non-deleted node, keyed by node Id: the creation time of its chosen
    /// registration, or the node's own when it has none, plus that registration's review time and
    /// status and the node's total number of results.
    /// </summary>
    public async Task<IReadOnlyDictionary<int, HostActivity>> GetHostDirectoryActivityAsync()
    {
        var rows = new Dictionary<int, HostActivity>();
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        // SQL Server sorts NULL lowest, so ReviewedAt DESC picks the most recently reviewed
        // registration and uses an unreviewed one only when none has been reviewed; Id DESC breaks
        // ties.
        await using var cmd = new SqlCommand("""
            SELECT n.Id, COALESCE(r.CreatedAt,n.CreatedAt), r.ReviewedAt, r.Status,
                (SELECT COUNT_BIG(*) FROM dbo.SpeedTestResults s WHERE s.ServerId=n.Id)
            FROM dbo.ServerNodes n
            OUTER APPLY (SELECT TOP(1) CreatedAt, ReviewedAt, Status FROM dbo.NodeRegistrations
                WHERE NodeId=n.Id ORDER BY ReviewedAt DESC, Id DESC) r
            WHERE n.IsDeleted=0
            """, conn);
        await using var reader = await cmd.ExecuteReaderAsync();
        // OUTER APPLY with TOP(1) yields one row per node, so the dictionary never receives a
        // duplicate key.
        while (await reader.ReadAsync())
            rows.Add(reader.GetInt32(0),
                new(DateTime.SpecifyKind(reader.GetDateTime(1), DateTimeKind.Utc),
                    reader.IsDBNull(2) ? null : DateTime.SpecifyKind(reader.GetDateTime(2), DateTimeKind.Utc),
                    reader.IsDBNull(3) ? null : reader.GetString(3), reader.GetInt64(4)));
        return rows;
    }

    /// <summary>
    /// Aggregates results by place, for one host or for all hosts when hostId is null, and returns
    /// an object with the total test count and up to 100 places ordered by test count.
    /// </summary>
    public async Task<object> GetHostStatisticsAsync(int? hostId)
    {
        var places = new List<object>();
        long total = 0;
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        // Country and City are trimmed and blank values turned into NULL, so "", "  " and NULL
        // fall into one group. SUM(...) OVER () is evaluated before TOP, so Total counts all
        // matching tests, not just the 100 returned places.
        await using var cmd = new SqlCommand("""
            WITH Places AS
            (
                SELECT NULLIF(LTRIM(RTRIM(Country)),'') AS Country, NULLIF(LTRIM(RTRIM(City)),'') AS City,
                    COUNT_BIG(*) AS Tests, AVG(DownloadSpeedMbps) AS AvgDown, AVG(UploadSpeedMbps) AS AvgUp
                FROM dbo.SpeedTestResults
                WHERE @HostId IS NULL OR ServerId=@HostId
                GROUP BY NULLIF(LTRIM(RTRIM(Country)),''), NULLIF(LTRIM(RTRIM(City)),'')
            )
            SELECT TOP(100) Country, City, Tests, AvgDown, AvgUp, SUM(Tests) OVER () AS Total
            FROM Places ORDER BY Tests DESC, Country, City
            """, conn);
        cmd.Parameters.Add("@HostId", SqlDbType.Int).Value = (object?)hostId ?? DBNull.Value;
        await using var reader = await cmd.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            var tests = reader.GetInt64(2);
            // Every row carries the same Total; with no rows total stays 0 and no division
            // happens.
            total = reader.GetInt64(5);
            // Share is a percentage of all tests: 25 tests out of 200 gives 12.5.
            places.Add(new
            {
                country = NullStr(reader, "Country"), city = NullStr(reader, "City"), tests,
                share = 100 * (decimal)tests / total,
                avgDownload = reader.IsDBNull(3) ? null : (decimal?)reader.GetDecimal(3),
                avgUpload = reader.IsDBNull(4) ? null : (decimal?)reader.GetDecimal(4)
            });
        }
        return new { total, places };
    }

    /// <summary>
    /// Pages through pending registrations newest first, 100 at a time, by keyset: passing the
    /// smallest Id of the previous page returns the next page, and a value larger than every Id,
    /// such as int.MaxValue, returns the first.
    /// </summary>
    public async Task<List<NodeRegistration>> GetRegistrationsAsync(int before)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("""
            SELECT TOP(100) Id,SponsorName,SponsorUrl,Contact,Name,City,Country,Latitude,Longitude,Endpoint,Status,CreatedAt
            FROM dbo.NodeRegistrations WHERE Status='Pending' AND Id<@Before ORDER BY Id DESC
            """, conn);
        cmd.Parameters.Add("@Before", SqlDbType.Int).Value = before;
        await using var reader = await cmd.ExecuteReaderAsync();
        var registrations = new List<NodeRegistration>();
        // Every column, including sponsor and coordinates, is read as non-null.
        while (await reader.ReadAsync()) registrations.Add(new(reader.GetInt32(0), reader.GetString(1),
            reader.GetString(2), reader.GetString(3), reader.GetString(4), reader.GetString(5), reader.GetString(6),
            reader.GetDecimal(7), reader.GetDecimal(8), reader.GetString(9), reader.GetString(10), reader.GetDateTime(11)));
        return registrations;
    }

    /// <summary>
    /// The review procedure reports its outcome as a single int; only 1 counts as success, and a
    /// null scalar makes the cast throw.
    /// </summary>
    public async Task<bool> ReviewRegistrationAsync(int id, bool approve)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("dbo.ReviewNodeRegistration", conn) { CommandType = CommandType.StoredProcedure };
        cmd.Parameters.Add("@Id", SqlDbType.Int).Value = id;
        cmd.Parameters.Add("@Approve", SqlDbType.Bit).Value = approve;
        return (int)await cmd.ExecuteScalarAsync()! == 1;
    }

    /// <summary>
    /// Shared by registration and node saving so both send coordinates and sponsor fields with the
    /// same types. Decimal(10,6) allows 4 digits before the point, so -123.456789 fits.
    /// </summary>
    private static void AddNodeDetails(SqlCommand cmd, decimal? latitude, decimal? longitude, string? sponsor,
        string? url)
    {
        foreach (var coordinate in new[] { (Name: "@Latitude", Value: latitude), (Name: "@Longitude", Value: longitude) })
        {
            var parameter = cmd.Parameters.Add(coordinate.Name, SqlDbType.Decimal);
            parameter.Precision = 10; parameter.Scale = 6;
            parameter.Value = coordinate.Value is decimal value ? value : DBNull.Value;
        }
        cmd.Parameters.Add("@SponsorName", SqlDbType.NVarChar, 200).Value = (object?)sponsor ?? DBNull.Value;
        cmd.Parameters.Add("@SponsorUrl", SqlDbType.NVarChar, 500).Value = (object?)url ?? DBNull.Value;
    }

    /// <summary>
    /// Saves a node through a stored procedure and returns the int scalar it selects, or null when
    /// the scalar is missing or not an int.
    /// </summary>
    public async Task<int?> SaveNodeAsync(ServerNode node)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("dbo.SaveSpeedtestNode", conn) { CommandType = CommandType.StoredProcedure };
        cmd.Parameters.AddWithValue("@Id", node.Id);
        cmd.Parameters.Add("@Name", SqlDbType.NVarChar, 200).Value = node.Name;
        cmd.Parameters.Add("@City", SqlDbType.NVarChar, 100).Value = node.City;
        cmd.Parameters.Add("@Country", SqlDbType.NVarChar, 100).Value = node.Country;
        cmd.Parameters.Add("@Url", SqlDbType.NVarChar, 500).Value = node.Url;
        cmd.Parameters.AddWithValue("@IsActive", node.IsActive);
        cmd.Parameters.AddWithValue("@SortOrder", node.SortOrder);
        AddNodeDetails(cmd, node.Lat, node.Lng, node.SponsorName, node.SponsorUrl);
        return await cmd.ExecuteScalarAsync() as int?;
    }

    /// <summary>
    /// Returns true only when the procedure selects the int 1.
    /// </summary>
    public async Task<bool> SetNodeStateAsync(int id, bool active, bool delete)
    {
        await using var conn = CreateConnection(); await conn.OpenAsync();
        await using var cmd = new SqlCommand("dbo.SetSpeedtestNodeState", conn) { CommandType = CommandType.StoredProcedure };
        cmd.Parameters.AddWithValue("@Id", id); cmd.Parameters.AddWithValue("@IsActive", active); cmd.Parameters.AddWithValue("@Delete", delete);
        return await cmd.ExecuteScalarAsync() is int n && n == 1;
    }

    /// <summary>
    /// Returns the int count that the rate-limit procedure selects for this IP; a null scalar makes
    /// the cast throw.
    /// </summary>
    public async Task<int> GetAndIncrementRateLimitAsync(string ip)
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("dbo.TakeSpeedtestRateLimit", conn) { CommandType = CommandType.StoredProcedure };
        cmd.Parameters.Add("@Ip", SqlDbType.VarChar, 45).Value = ip;
        return (int)await cmd.ExecuteScalarAsync()!;
    }

    /// <summary>
    /// Runs the cleanup procedure; any outcome beyond an exception is ignored.
    /// </summary>
    public async Task CleanupRateLimitsAsync()
    {
        await using var conn = CreateConnection();
        await conn.OpenAsync();
        await using var cmd = new SqlCommand("dbo.CleanupSpeedtestRateLimits", conn) { CommandType = CommandType.StoredProcedure };
        await cmd.ExecuteNonQueryAsync();
    }

    /// <summary>
    /// Summarises results per ISP, with a missing ISP grouped as "Unknown", ordered by test count
    /// and then ISP name.
    /// </summary>
    public async Task<List<AnalyticsSummary>> GetAnalyticsAsync(DateTime? from, DateTime? to)
    {
        var results = new List<AnalyticsSummary>();
        await using var conn = CreateConnection();
        await conn.OpenAsync();

        // Without a start date the window begins at midnight, 29 days before the current date on a
        // clock shifted forward 7 hours, shifted back by 7 hours. At 20:00 UTC on day D the
        // shifted clock reads D+1 03:00, so the start is day D-29 at 17:00 UTC. BETWEEN includes
        // both ends, and the end defaults to now in UTC.
        await using var cmd = new SqlCommand(@"SELECT ISNULL(Isp,'Unknown') AS Isp, COUNT(*) AS C, AVG(DownloadSpeedMbps), MAX(DownloadSpeedMbps), AVG(UploadSpeedMbps), MAX(UploadSpeedMbps), AVG(PingMedianMs), AVG(JitterMs), AVG(PacketLossPercent) FROM dbo.SpeedTestResults WHERE CreatedAt BETWEEN COALESCE(@F,DATEADD(HOUR,-7,DATEADD(DAY,-29,CONVERT(datetime2,CONVERT(date,DATEADD(HOUR,7,GETUTCDATE())))))) AND COALESCE(@T,SYSUTCDATETIME()) GROUP BY ISNULL(Isp,'Unknown') ORDER BY C DESC, Isp", conn);
        cmd.Parameters.Add("@F", SqlDbType.DateTime2).Value = (object?)from ?? DBNull.Value;
        // A date-only end is widened to the last tick of that day, as in GetHistoryAsync.
        cmd.Parameters.Add("@T", SqlDbType.DateTime2).Value = to.HasValue ? EndOfDayIfDateOnly(to.Value) : DBNull.Value;
        await using var reader = await cmd.ExecuteReaderAsync();
        // COUNT(*) returns int, which GetInt32 expects.
        while (await reader.ReadAsync())
            results.Add(new AnalyticsSummary
            {
                Isp = reader.IsDBNull(0) ? "Unknown" : reader.GetString(0),
                TestCount = reader.GetInt32(1),
                AvgDownloadMbps = reader.IsDBNull(2) ? null : reader.GetDecimal(2),
                MaxDownloadMbps = reader.IsDBNull(3) ? null : reader.GetDecimal(3),
                AvgUploadMbps = reader.IsDBNull(4) ? null : reader.GetDecimal(4),
                MaxUploadMbps = reader.IsDBNull(5) ? null : reader.GetDecimal(5),
                AvgPingMs = reader.IsDBNull(6) ? null : reader.GetDecimal(6),
                AvgJitterMs = reader.IsDBNull(7) ? null : reader.GetDecimal(7),
                AvgPacketLoss = reader.IsDBNull(8) ? null : reader.GetDecimal(8)
            });
        return results;
    }

    /// <summary>
    /// Writes one audit row on a best-effort basis: any failure, including a failed connection, is
    /// logged and swallowed, so the calling operation continues.
    /// </summary>
    public async Task LogAuditAsync(string eventType, string clientIp, string? details)
    {
        try
        {
            await using var conn = CreateConnection();
            await conn.OpenAsync();
            await using var cmd = new SqlCommand("INSERT INTO dbo.AuditLog (EventType,ClientIp,Details) VALUES(@E,@I,@D)", conn);
            cmd.Parameters.AddWithValue("@E", eventType);
            cmd.Parameters.AddWithValue("@I", clientIp);
            cmd.Parameters.AddWithValue("@D", (object?)details ?? DBNull.Value);
            await cmd.ExecuteNonQueryAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Audit log failed");
        }
    }

    /// <summary>
    /// DateTime values are sent as DateTime2 because AddWithValue would infer DateTime, which
    /// rounds 23:59:59.9999999 up to the next midnight and would widen a day filter. Other values
    /// keep the type AddWithValue infers from them.
    /// </summary>
    private static void AddFilterParameter(SqlCommand command, string name, object? value)
    {
        if (value is DateTime date)
        {
            command.Parameters.Add(name, SqlDbType.DateTime2).Value = date;
            return;
        }
        command.Parameters.AddWithValue(name, value);
    }

    /// <summary>
    /// Exact midnight counts as a date without a time: 00:00:00 becomes 23:59:59.9999999 of the
    /// same day, while 00:00:01 is unchanged. A genuine midnight timestamp is widened too.
    /// </summary>
    private static DateTime EndOfDayIfDateOnly(DateTime value) =>
        value.TimeOfDay == TimeSpan.Zero
            ? value.AddTicks(TimeSpan.TicksPerDay - 1)
            : value;

    /// <summary>
    /// Columns are looked up by name, so the column order of SELECT * does not matter and extra
    /// columns such as RowNum are ignored. Stored server names "Portal" and "MiviNia" are shown as
    /// "CyriVik.net"; any other name, null included, passes through.
    /// </summary>
    private static SpeedTestResult MapResult(SqlDataReader r) => new()
    {
        Id = r.GetInt64(r.GetOrdinal("Id")),
        ResultId = r.GetGuid(r.GetOrdinal("ResultId")),
        TestToken = SafeStr(r, "TestToken"),
        IdempotencyKey = SafeStr(r, "IdempotencyKey"),
        ClientIp = SafeStr(r, "ClientIp"),
        ClientIpv6 = NullStr(r, "ClientIpv6"),
        Isp = NullStr(r, "Isp"),
        Asn = NullStr(r, "Asn"),
        City = NullStr(r, "City"),
        Country = NullStr(r, "Country"),
        ConnectionType = NullStr(r, "ConnectionType"),
        UserAgent = NullStr(r, "UserAgent"),
        ServerId = NullInt(r, "ServerId"),
        ServerName = NullStr(r, "ServerName") is "Portal" or "MiviNia"
            ? "CyriVik.net" : NullStr(r, "ServerName"),
        SponsorName = NullStr(r, "SponsorName"),
        SponsorUrl = NullStr(r, "SponsorUrl"),
        TestMode = SafeStr(r, "TestMode"),
        ConnectionCount = NullInt(r, "ConnectionCount"),
        PingMinMs = NullDec(r, "PingMinMs"),
        PingMedianMs = NullDec(r, "PingMedianMs"),
        PingMaxMs = NullDec(r, "PingMaxMs"),
        JitterMs = NullDec(r, "JitterMs"),
        PacketLossPercent = NullDec(r, "PacketLossPercent"),
        DownloadSpeedMbps = NullDec(r, "DownloadSpeedMbps"),
        DownloadSpeedMegabytesPerSecond = NullDec(r, "DownloadSpeedMegabytesPerSecond"),
        UploadSpeedMbps = NullDec(r, "UploadSpeedMbps"),
        UploadSpeedMegabytesPerSecond = NullDec(r, "UploadSpeedMegabytesPerSecond"),
        LoadedLatencyMs = NullDec(r, "LoadedLatencyMs"),
        UploadLatencyMs = NullDec(r, "UploadLatencyMs"),
        TestStartedAt = r.GetDateTime(r.GetOrdinal("TestStartedAt")),
        TestCompletedAt = r.GetDateTime(r.GetOrdinal("TestCompletedAt")),
        DurationMs = NullInt(r, "DurationMs"),
        CreatedAt = r.GetDateTime(r.GetOrdinal("CreatedAt"))
    };
    /// <summary>
    /// Each helper finds the column by name, so a missing column throws. SafeStr turns NULL into an
    /// empty string for non-nullable model fields.
    /// </summary>
    private static string SafeStr(SqlDataReader r, string c) { var o = r.GetOrdinal(c); return r.IsDBNull(o) ? "" : r.GetString(o); }
    /// <summary>
    /// NullStr, NullInt and NullDec keep NULL as null instead.
    /// </summary>
    private static string? NullStr(SqlDataReader r, string c) { var o = r.GetOrdinal(c); return r.IsDBNull(o) ? null : r.GetString(o); }
    private static int? NullInt(SqlDataReader r, string c) { var o = r.GetOrdinal(c); return r.IsDBNull(o) ? null : r.GetInt32(o); }
    private static decimal? NullDec(SqlDataReader r, string c) { var o = r.GetOrdinal(c); return r.IsDBNull(o) ? null : r.GetDecimal(o); }
}
