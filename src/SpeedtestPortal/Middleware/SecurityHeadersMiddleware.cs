using System.Security.Cryptography;

namespace SpeedtestPortal.Middleware;

/// <summary>Gives each request a fresh script nonce and the headers that rest on it.</summary>
public sealed class SecurityHeadersMiddleware(RequestDelegate next)
{
    public const string NonceKey = "csp-nonce";

    public Task InvokeAsync(HttpContext context)
    {
        var nonce = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
        context.Items[NonceKey] = nonce;
        // The embed widget is framed by other sites; every other page only by this one.
        var embed = context.Request.Path.StartsWithSegments("/embed");
        var headers = context.Response.Headers;
        headers.ContentSecurityPolicy =
            $"default-src 'self'; script-src 'self' 'nonce-{nonce}'; style-src 'self' 'unsafe-inline'; " +
            "img-src 'self' data:; connect-src 'self' https:; object-src 'none'; base-uri 'self'; " +
            "frame-ancestors " + (embed ? "*" : "'self'");
        if (!embed) headers.XFrameOptions = "SAMEORIGIN";
        headers.XContentTypeOptions = "nosniff";
        headers["Referrer-Policy"] = "strict-origin-when-cross-origin";
        return next(context);
    }
}
