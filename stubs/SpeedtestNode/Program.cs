// A stand-in for a speed-test node (the partner servers the browser measures against), used on
// machines that can't have one. It serves the node protocol (GET /ping, GET /download?bytes=N,
// POST /upload, CORS for any origin) over HTTPS on 127.0.0.1 with a self-signed certificate made
// at start. Address: --urls https://127.0.0.1:PORT, or a bare port or URL as the first argument.
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

const long MaxDownloadBytes = 256L * 1024 * 1024;

var builder = WebApplication.CreateBuilder(args);
var url = builder.Configuration["urls"]?.Split(';')[0]
    ?? args.FirstOrDefault(a => !a.StartsWith('-'))
    ?? "https://127.0.0.1:9443";
var port = int.TryParse(url, out var bare) ? bare : new Uri(url).Port;
var certificate = CreateCertificate();
// The explicit Listen replaces any --urls binding, so the certificate applies to the only endpoint.
builder.WebHost.ConfigureKestrel(kestrel =>
{
    kestrel.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(certificate));
    kestrel.Limits.MaxRequestBodySize = null;
});

var app = builder.Build();

app.Use(async (context, next) =>
{
    var headers = context.Response.Headers;
    headers.AccessControlAllowOrigin = "*";
    headers.CacheControl = "no-store";
    if (HttpMethods.IsOptions(context.Request.Method))
    {
        headers.AccessControlAllowMethods = "GET, POST, OPTIONS";
        headers.AccessControlAllowHeaders = context.Request.Headers.AccessControlRequestHeaders.Count > 0
            ? context.Request.Headers.AccessControlRequestHeaders.ToString()
            : "*";
        headers.AccessControlMaxAge = "600";
        context.Response.StatusCode = StatusCodes.Status204NoContent;
        return;
    }
    await next();
});

app.MapGet("/ping", () => Results.Ok());

app.MapGet("/download", async (HttpContext context, long? bytes) =>
{
    var remaining = Math.Clamp(bytes ?? 0, 0, MaxDownloadBytes);
    context.Response.ContentType = "application/octet-stream";
    context.Response.ContentLength = remaining;
    // Random content keeps compressing proxies from shrinking the transfer.
    var chunk = RandomNumberGenerator.GetBytes(64 * 1024);
    while (remaining > 0)
    {
        var size = (int)Math.Min(chunk.Length, remaining);
        await context.Response.Body.WriteAsync(chunk.AsMemory(0, size), context.RequestAborted);
        remaining -= size;
    }
});

app.MapPost("/upload", async (HttpContext context) =>
{
    var buffer = new byte[64 * 1024];
    while (await context.Request.Body.ReadAsync(buffer, context.RequestAborted) > 0) { }
    return Results.Ok();
});

app.Run();

static X509Certificate2 CreateCertificate()
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    names.AddDnsName("localhost");
    names.AddIpAddress(IPAddress.Loopback);
    request.CertificateExtensions.Add(names.Build());
    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
    request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension([new Oid("1.3.6.1.5.5.7.3.1")], false));
    var now = DateTimeOffset.UtcNow;
    using var created = request.CreateSelfSigned(now.AddDays(-1), now.AddYears(1));
    // Round-tripping through PKCS#12 gives a certificate whose key SslStream can use on every platform.
    return X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null);
}
