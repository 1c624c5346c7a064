/*
 * Turns failed or missing Defender API responses into exceptions that CallerFacingError.Mark tags
 * with the HTTP status the caller should see. EnsureSuccess returns quietly on success; otherwise
 * it pulls Microsoft's reason with MicrosoftMessage and picks an exception by upstream status. 400
 * and 404 become 400. A 401 or 403 whose reason reads like a licensing problem becomes a 403
 * not-licensed error, and any other 403 becomes a permissions error. 429 keeps its status and
 * retry delay, and everything else, including a 401 about credentials, becomes 500.
 */
using TalleRex.Base.MvcWebApi;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DefenderTriage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.DefenderTriage;

/// <summary>The triage tools' upstream failures, phrased for the engineer, each naming Microsoft's own
/// reason where it gave one.</summary>
public static class DefenderTriageErrors
{
    /// <summary>Long enough to carry Microsoft's whole permission and licence sentences, short enough that
    /// a dumped HTML error page (or an endless detail trail) can't reach the engineer verbatim.</summary>
    private const int MaxMicrosoftMessageLength = 500;

    /// <summary>
    /// The what argument names the thing being read and opens every message; permission appears
    /// only in the 403 message.
    /// </summary>
    public static void EnsureSuccess(DefenderApiResponse? response, string what, string permission)
    {
        if (response == null)
        {
            // A null response is an upstream failure (500), not a caller error.
            throw Upstream(new InvalidOperationException($"{what} could not be read: the Managed Server returned no response."));
        }
        if (response.IsSuccess) { return; }

        // The reason is read once, then serves both as the message suffix and as the text the
        // licence checks search.
        string? detail = MicrosoftMessage(response.Content);
        string suffix = string.IsNullOrEmpty(detail) ? string.Empty : " Microsoft said: " + detail;
        switch (response.StatusCode)
        {
            case 400:
                throw Invalid($"Microsoft rejected the request for {what}.{suffix}", null);
            case 401:
                // The licence check runs before the credential message, so a 401 whose reason
                // mentions licensing or onboarding is reported as 403 not-licensed rather than
                // 500.
                if (IsLicenceError(detail)) { throw NotLicensed(what, suffix); }
                throw Upstream(new InvalidOperationException(
                    $"{what} could not be read: Microsoft rejected the tenant app's credentials (401). The tenant app may need its certificate or secret renewed.{suffix}"));
            case 403:
                if (IsLicenceError(detail)) { throw NotLicensed(what, suffix); }
                throw CallerFacingError.Mark(new InsufficientTenantApiPermissionsException(
                    $"{what} is not available for this organization: the tenant app has not been granted {permission} (403). A newly added permission is granted by the nightly tenant app update; a tenant whose GDAP relationship denies consent needs a Global Administrator to consent to the app.{suffix}"),
                    403, null);
            case 404:
                // Reported as a caller error (400).
                throw CallerFacingError.Mark(new KeyNotFoundException($"{what} was not found.{suffix}"), 400, null);
            // The retry delay, when present, goes both into the message and to Mark; without it
            // the message suggests a minute.
            case 429:
                throw CallerFacingError.Mark(new InvalidOperationException(
                    $"{what} could not be read: Microsoft is throttling this tenant (429; Defender for Endpoint allows 100 calls a minute and 1,500 an hour)." +
                    (response.RetryAfterSeconds.HasValue
                        ? $" Try again in {response.RetryAfterSeconds.Value.ToString(CultureInfo.InvariantCulture)} seconds."
                        : " Try again in a minute.")), 429, response.RetryAfterSeconds);
        }
        // Every status not matched above, such as 500, 502 or an unlisted 4xx, falls through to a
        // 500.
        throw Upstream(new InvalidOperationException($"{what} could not be read: Microsoft returned HTTP {response.StatusCode.ToString(CultureInfo.InvariantCulture)}.{suffix}"));
    }

    /// <summary>
    /// Rejects a verb that needs a read-write permission when the organization's tenant app is read-only.
    /// </summary>
    public static void EnsureFullAccessTenantApp(bool appPermissionsReadOnly, string what, string permission)
    {
        if (appPermissionsReadOnly)
        {
            throw CallerFacingError.Mark(new InsufficientTenantApiPermissionsException(
                    $"{what} is not available: this organization's tenant app is read-only. Microsoft offers this read only with {permission}, a read-write permission that read-only tenant apps are never granted."),
                403, null);
        }
    }

    /// <summary>
    /// Also used by DefenderHuntingCatalog.CanonicalTable to reject table names outside the catalog
    /// as 400.
    /// </summary>
    public static ArgumentException Invalid(string message, string? parameter = null) => CallerFacingError.Mark(new ArgumentException(message, parameter), 400, null);

    /// <summary>
    /// The error for an organization with no Microsoft 365 tenant configured, reported as 403.
    /// </summary>
    public static InvalidOperationException NoTenant(string what, int itemId)
        => CallerFacingError.Mark(new InvalidOperationException($"{what} is unavailable for organization {itemId.ToString(CultureInfo.InvariantCulture)}: no Microsoft 365 tenant is configured."),
            403, null);

    /// <summary>
    /// Microsoft's reason from an error body: <c>error.message</c>, <c>message</c> or <c>error.code</c>,
    /// or the body itself when it isn't JSON; trimmed and capped in length.
    /// </summary>
    public static string? MicrosoftMessage(string? content)
    {
        if (string.IsNullOrWhiteSpace(content)) { return null; }

        string? message;
        try
        {
            // Non-JSON bodies such as an HTML error page make Parse throw a JsonException, which
            // the catch turns into using the raw body as the reason.
            JToken document = JToken.Parse(content);
            // error.message is preferred, then a top-level message, then error.code, so a body
            // with only a code still yields something.
            message = (string?)document.SelectToken("error.message") ?? (string?)document.SelectToken("message")
                      ?? (string?)document.SelectToken("error.code");
        }
        catch (JsonException)
        {
            message = content;
        }

        if (string.IsNullOrWhiteSpace(message)) { return null; }
        message = message.Trim();
        // For example, a 600-character body keeps its first 500 characters plus "...", giving 503.
        return message.Length <= MaxMicrosoftMessageLength
            ? message
            : message[..MaxMicrosoftMessageLength] + "...";
    }

    private static InvalidOperationException Upstream(InvalidOperationException exception)
        => CallerFacingError.Mark(exception, 500, null);

    /// <summary>
    /// Plain case-insensitive substring matching, so both spellings of licence and phrases like
    /// "not onboarded" anywhere in the reason count.
    /// </summary>
    private static bool IsLicenceError(string? message)
        => message != null
           && (message.IndexOf("license", StringComparison.OrdinalIgnoreCase) >= 0
               || message.IndexOf("licence", StringComparison.OrdinalIgnoreCase) >= 0
               || message.IndexOf("not provisioned", StringComparison.OrdinalIgnoreCase) >= 0
               || message.IndexOf("not onboarded", StringComparison.OrdinalIgnoreCase) >= 0);

    private static InvalidOperationException NotLicensed(string what, string detail)
        => CallerFacingError.Mark(new InvalidOperationException($"{what} is not available: the tenant is not licensed or not onboarded for it (Microsoft Defender XDR, Defender for Endpoint P2 or Defender for Business).{detail}"),
            403, null);
}
