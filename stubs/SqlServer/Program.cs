// A stand-in for Microsoft SQL Server, used on machines that can't have it. It speaks as much TDS 7.4
// as Microsoft.Data.SqlClient uses with Encrypt=False (no TLS, any login accepted) and runs the
// portal's T-SQL on PostgreSQL through Npgsql: statements are rewritten by TSql, procedures are the
// functions of schema.pg.sql. On start it drops and recreates that schema, so each run starts empty.
// Arguments: --port N (default 14330, on 127.0.0.1) and --postgres "Npgsql connection string".
using System.Net;
using System.Net.Sockets;
using Npgsql;
using SqlServer;

var port = 14330;
var postgres = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=speedtest";
for (var i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = int.Parse(args[i + 1]);
    else if (args[i] == "--postgres") postgres = args[i + 1];
}

var settings = new NpgsqlConnectionStringBuilder(postgres) { SearchPath = "dbo,pg_catalog" };
await ResetDatabaseAsync(settings);
var names = await LoadNamesAsync(settings.ConnectionString);

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, PostgreSQL database {settings.Database}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new Session(client, settings.ConnectionString, names).RunAsync());
}

static async Task ResetDatabaseAsync(NpgsqlConnectionStringBuilder settings)
{
    var admin = new NpgsqlConnectionStringBuilder(settings.ConnectionString) { Database = "postgres", Pooling = false };
    await using (var conn = new NpgsqlConnection(admin.ConnectionString))
    {
        await conn.OpenAsync();
        await using var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @name", conn);
        exists.Parameters.AddWithValue("name", settings.Database!);
        if (await exists.ExecuteScalarAsync() is null)
        {
            await using var create = new NpgsqlCommand($"CREATE DATABASE \"{settings.Database!.Replace("\"", "\"\"")}\"", conn);
            await create.ExecuteNonQueryAsync();
        }
    }
    await using var db = new NpgsqlConnection(settings.ConnectionString);
    await db.OpenAsync();
    var schema = await File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "schema.pg.sql"));
    await using var reset = new NpgsqlCommand("DROP SCHEMA IF EXISTS dbo CASCADE;\n" + schema, db);
    await reset.ExecuteNonQueryAsync();
}

// Table and column names as schema.pg.sql spells them, by lower case, for quoting T-SQL names.
static async Task<Dictionary<string, string>> LoadNamesAsync(string connectionString)
{
    var names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    await using var conn = new NpgsqlConnection(connectionString);
    await conn.OpenAsync();
    await using var cmd = new NpgsqlCommand("""
        SELECT table_name FROM information_schema.tables WHERE table_schema = 'dbo'
        UNION SELECT column_name FROM information_schema.columns WHERE table_schema = 'dbo'
        """, conn);
    await using var reader = await cmd.ExecuteReaderAsync();
    while (await reader.ReadAsync()) names[reader.GetString(0)] = reader.GetString(0);
    return names;
}
