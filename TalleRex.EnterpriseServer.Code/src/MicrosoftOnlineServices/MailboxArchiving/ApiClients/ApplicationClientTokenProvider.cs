/*
 * Supplies Kiota request adapters with bearer tokens from the MSAL client-credentials flow, so
 * Graph calls run as the application itself.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Authentication;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients;

public class ApplicationClientTokenProvider(IConfidentialClientApplication confidentialClientApplication, string[] scopes) : IAccessTokenProvider
{
    private readonly IConfidentialClientApplication _confidentialClientApplication = confidentialClientApplication;
    private readonly string[] _scopes = scopes;

    public async Task<string> GetAuthorizationTokenAsync(Uri uri, Dictionary<string, object>? additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
    {
        // Every call asks MSAL for an app token with the fixed scopes; the uri and extra context
        // are ignored, and reuse of unexpired tokens rests on MSAL's cache.
        var result = await _confidentialClientApplication
            .AcquireTokenForClient(_scopes)
            .ExecuteAsync(cancellationToken);
        return result.AccessToken;
    }

    /// <summary>
    /// An empty validator sets no host restriction, so a token is supplied for any request uri.
    /// </summary>
    public AllowedHostsValidator AllowedHostsValidator { get; } = new();
}
