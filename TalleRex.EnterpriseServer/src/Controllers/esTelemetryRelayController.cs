using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.Telemetry;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Controllers;

/// <summary>
/// The Enterprise Server end of live telemetry. Portal calls <see cref="StreamDevice"/> and
/// gets the device back as a newline delimited JSON stream.
/// Anonymous clients can reach this endpoint, so it checks the relay token itself.
/// </summary>
[AllowAnonymous]
[Route("[controller]/[action]")]
public class esTelemetryRelayController : ControllerBase
{
    private readonly ITelemetryHubTokenService tokens;
    private readonly ITelemetryRelay relay;
    private readonly ILogger<esTelemetryRelayController> logger;

    /// <summary>How often an idle stream says it is still there.</summary>
    internal static readonly TimeSpan PingEvery = TimeSpan.FromSeconds(15);

    /// <summary>The header a client may send instead of the query string.</summary>
    public const string TokenHeader = "X-Telemetry-Token";

    public esTelemetryRelayController(ITelemetryHubTokenService tokens, ITelemetryRelay relay, ILogger<esTelemetryRelayController> logger)
    {
        this.tokens = tokens;
        this.relay = relay;
        this.logger = logger;
    }

    [AnonymousAccess]
    [HttpPost]
    public async Task StreamDevice(int deviceId)
    {
        // The token is read only from the query string here, whatever the header constant
        // suggests, and must match the requested device.
        var check = tokens.Verify(Request.Query[TaskEndpointTokenService.QueryParameterName], deviceId, out _);
        if (check != TelemetryTokenCheck.Valid)
        {
            var reason = check == TelemetryTokenCheck.Key ? "the key cannot be loaded" : "the token is missing, malformed, expired, or for another device";
            logger.LogWarning("Telemetry for device {DeviceId} refused: {Reason}; check the Enterprise Server audit log for the key cause.", deviceId, reason);
            // A key that cannot be loaded is a server-side fault and gives 503 with code "key";
            // any other failure gives 401 with code "token".
            await RefuseAsync(check == TelemetryTokenCheck.Key ? StatusCodes.Status503ServiceUnavailable : StatusCodes.Status401Unauthorized, check == TelemetryTokenCheck.Key ? "key" : "token", RefusalMessage(check));
            return;
        }

        // A slot is taken per device and remote address; every path after a successful acquire
        // must reach the Release in the finally below.
        if (relay.TrySubscribe(deviceId) is not { } subscription)
        {
            logger.LogWarning("Telemetry for device {DeviceId} refused: no slot free.", deviceId);
            await RefuseAsync(StatusCodes.Status503ServiceUnavailable, "capacity", "This Enterprise Server is shedding telemetry streams right now. Try again in a moment.");
            return;
        }

        try
        {
            var lifetime = HttpContext.RequestServices.GetRequiredService<Microsoft.Extensions.Hosting.IHostApplicationLifetime>();

            // Caching and proxy buffering are turned off so each line reaches the client as soon
            // as it is flushed.
            Response.Headers.CacheControl = "no-store";
            Response.Headers["X-Accel-Buffering"] = "no";
            Response.ContentType = "application/x-ndjson";

            // The client can walk away without the connection noticing until the
            // next write fails, so the stream also ends when the request is
            // aborted or the application is stopping.
            using var failed = CancellationTokenSource.CreateLinkedTokenSource(HttpContext.RequestAborted, lifetime.ApplicationStopping);
            var cancellationToken = failed.Token;

            // Tell a reconnecting client which message comes next.
            var next = subscription.LastSequence + 1;
            if (next > 1)
            {
                await WriteLineAsync(new JObject { ["type"] = "resume", ["fromId"] = next }.ToString(Formatting.None), cancellationToken);
            }

            while (!failed.IsCancellationRequested)
            {
                // Waits up to PingEvery; false means no message arrived in that window, so a ping
                // is written instead.
                if (!await subscription.WaitToReadAsync(PingEvery, cancellationToken))
                {
                    // A heartbeat through an idle tunnel keeps it from timing
                    // out. It is still flushed, so a dead connection fails here.
                    await WriteLineAsync(new JObject { ["type"] = "ping", ["time"] = DateTime.UtcNow.ToString("o") }.ToString(Formatting.None), cancellationToken);
                    continue;
                }

                while (subscription.Reader.TryRead(out var message))
                {
                    // Tracks the next id from the message's own "id" field, or steps by one when a
                    // message has none.
                    next = JObject.Parse(message.Line)["id"]?.Value<int>() ?? next + 1;
                    await WriteLineAsync(message.Line, cancellationToken);
                }
            }
        }
        catch (OperationCanceledException) when (HttpContext.RequestAborted.IsCancellationRequested)
        {
            // The client closed the connection; the finally below releases the slot.
        }
        finally
        {
            subscription.Dispose();
        }
    }

    private async Task WriteLineAsync(string line, CancellationToken cancellationToken, bool flush = true)
    {
        await Response.Body.WriteAsync(System.Text.Encoding.UTF8.GetBytes(line + "\n"), cancellationToken);
        if (flush)
        {
            await Response.Body.FlushAsync(cancellationToken);
        }
    }

    private async Task RefuseAsync(int status, string code, string message)
    {
        Response.StatusCode = status;
        Response.ContentType = "application/json";

        var body = new JObject { ["error"] = code, ["message"] = message };
        await Response.WriteAsync(body.ToString(Formatting.None));
    }

    private static string RefusalMessage(TelemetryTokenCheck check) => check switch
    {
        TelemetryTokenCheck.Key => "The Enterprise Server could not use the key that signs telemetry tokens, so live telemetry cannot start. See the Enterprise Server audit log.",
        TelemetryTokenCheck.Expired => "The telemetry token expired. Reload the page to get a new one.",
        _ => "The telemetry token is not valid for this device.",
    };

    /// <summary>
    /// Release must get the same address string that TryAcquire got; a missing address becomes
    /// "unknown" on both sides.
    /// </summary>
    private string RemoteIp() => HttpContext?.Connection?.RemoteIpAddress?.ToString() ?? "unknown";
}
