/*
 * Creates a Microsoft Graph client that signs in as an application using a client ID, secret and
 * tenant, and sets up a retry policy for throttled responses. The public constructor builds the
 * client and stores the retry option in RequestOptions. The protected parameterless constructor
 * sets neither, so a derived class must assign both itself. The file also declares a record for
 * one exported item and an exception that carries an HTTP status.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Graph;
using System.Net;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Authentication;
using Microsoft.Kiota.Http.HttpClientLibrary.Middleware.Options;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients;

public class MicrosoftGraphApiClientBase {

    private const int MaxRetry = 5;

    /// <summary>
    /// The ".default" scope asks for the permissions already granted to the app registration.
    /// </summary>
    private readonly string[] _scopes = [ "https://graph.microsoft.com/.default" ];

    protected readonly RetryHandlerOption RetryHandlerOption = new() {
        MaxRetry    = MaxRetry,
        ShouldRetry = (_, attempt, httpResponse) => {
            // Only HTTP 429 is retried; any other status, such as 503, is returned on the first
            // attempt.
            if (httpResponse.StatusCode == HttpStatusCode.TooManyRequests) return true;
            return false;
        }
    };

    public GraphServiceClient Client { get; protected set; }

    protected IList<IRequestOption> RequestOptions;

    protected MicrosoftGraphApiClientBase() { }

    // ReSharper disable once ClassNeverInstantiated.Global
    public MicrosoftGraphApiClientBase(string clientId, string clientSecret, string tenantId) {
        Client         = InitializeApplicationClient(clientId, clientSecret, tenantId);
        RequestOptions = [RetryHandlerOption];
    }

    GraphServiceClient InitializeApplicationClient(string clientId, string clientSecret, string tenantId) {
        var clientApplication = Microsoft.Identity.Client.ConfidentialClientApplicationBuilder
                                         .Create(clientId)
                                         .WithTenantId(tenantId)
                                         .WithClientSecret(clientSecret)
                                         .Build();

        // The token provider gets tokens from the confidential client for the Graph scope.
        ApplicationClientTokenProvider tokenProvider = new(clientApplication, _scopes);

        BaseBearerTokenAuthenticationProvider authProvider = new(tokenProvider);

        GraphServiceClient graphClient = new(authProvider);

        return graphClient;
    }
}

public sealed record GraphExportedItem(string ItemId, byte[]? Data, string? Error);

public sealed class GraphMailboxExportException(HttpStatusCode status, string message) : Exception(message) {
    public HttpStatusCode Status { get; } = status;
}
