/*
 * Sends one GET to the endpoint plus "/ping" with a five-second limit and returns true only for a
 * success status; network errors, timeouts and caller cancellation give false, and any other
 * exception propagates.
 */
namespace SpeedtestPortal.Services;

/// <summary>Probes a node's ping address before a registration proof is issued.</summary>
public sealed class PublicHostVerifier(IHttpClientFactory clients)
{
    public async Task<bool> VerifyAsync(string endpoint, CancellationToken cancellationToken)
    {
        using var client = clients.CreateClient();
        client.Timeout = TimeSpan.FromSeconds(5);
        try
        {
            using var response = await client.GetAsync(endpoint + "/ping", cancellationToken);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            return false;
        }
    }
}
