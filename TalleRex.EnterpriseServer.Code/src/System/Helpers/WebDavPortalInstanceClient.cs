/*
 * Sends authenticated maintenance requests for status, upgrade and installation log to WebDAV
 * Portal instances through one shared HttpClient. The public methods call Send<T>, which requires
 * a JSON reply and deserializes it, or the non-generic Send when no body is needed. Send builds
 * the address and Basic header from the instance row and applies the caller's timeout to each
 * attempt. On 401 it waits and re-reads the row through the reload callback, up to four times.
 * Every failure is raised as an Exception whose message names the machine and its address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Security;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using TalleRex.EnterpriseServer.Base.Upgrade;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.Providers.Base.Core;

namespace TalleRex.EnterpriseServer.Code.System.Helpers;

/// <summary>
/// Calls the maintenance endpoints published by a WebDAV Portal instance.
/// </summary>
/// <remarks>
/// The call goes to the instance's <c>INTERNAL_URL</c> and names the account in the Authorization header
/// with the <c>WEBDAV_PORTAL_INSTANCES.ACCESS_TOKEN</c> published in the instance's row.
///
/// A mismatch between the certificate's name and the internal address is tolerated, since the internal
/// address never matches a certificate issued for the customer-facing name; every other certificate error
/// is rejected. The token is the authentication here.
/// </remarks>
internal static class WebDavPortalInstanceClient
{
    /// <summary>
    /// A single static client serves all instances, so its certificate rule and its lack of an
    /// overall timeout apply to every request.
    /// </summary>
    private static readonly HttpClient Client = CreateClient();

    // While an instance finishes registering itself after a restart it answers 401 until its row's
    // ACCESS_TOKEN is current, so on 401 the row is re-read and the request repeated after these delays.
    private static readonly TimeSpan[] RegistrationRetryDelays =
    [
        TimeSpan.FromSeconds(5),
        TimeSpan.FromSeconds(10),
        TimeSpan.FromSeconds(20),
        TimeSpan.FromSeconds(30)
    ];

    /// <summary>
    /// Equal to 5 + 10 + 20 + 30 = 65 seconds; it is used only in the message for a final 401.
    /// </summary>
    private static readonly TimeSpan RegistrationRetryWindow = SumOf(RegistrationRetryDelays);

    public static WebDavPortalInstanceStatus GetStatus(
            WebDavPortalInstancesEntity instance, TimeSpan timeout,
            Func<WebDavPortalInstancesEntity> reload)
    {
        return Send<WebDavPortalInstanceStatus>(instance, HttpMethod.Get, "status", timeout, reload);
    }

    public static void StartUpgrade(WebDavPortalInstancesEntity instance, TimeSpan timeout,
            Func<WebDavPortalInstancesEntity> reload)
    {
        // Uses the non-generic Send, so only a success status is required and the body is not
        // read.
        Send(instance, HttpMethod.Post, "upgrade", timeout, reload);
    }

    public static InstallerLogEntry GetInstallationLog(
            WebDavPortalInstancesEntity instance, TimeSpan timeout,
            Func<WebDavPortalInstancesEntity> reload)
    {
        return Send<InstallerLogEntry>(instance, HttpMethod.Get, "installation-log", timeout, reload);
    }

    private static HttpClient CreateClient()
    {
        // The name-mismatch bit is cleared and the certificate is accepted only if no error
        // remains. A mismatch alone leaves None and is accepted; a mismatch plus a chain error
        // leaves the chain bit and is rejected.
        HttpClient client = new(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (_, _, _, errors) =>
                (errors & ~SslPolicyErrors.RemoteCertificateNameMismatch) ==
                SslPolicyErrors.None
        });

        // Each request is bounded by the timeout its caller passes, so there is no overall deadline here.
        client.Timeout = Timeout.InfiniteTimeSpan;

        return client;
    }

    private static T Send<T>(WebDavPortalInstancesEntity instance, HttpMethod method, string action,
            TimeSpan timeout, Func<WebDavPortalInstancesEntity> reload)
    {
        using HttpResponseMessage response = Send(instance, method, action, timeout, reload);
        // A response without a Content-Type gives null here, fails the JSON check and is reported
        // as "no content type".
        string mediaType = response.Content.Headers.ContentType?.MediaType;

        // Anything other than JSON is a web page of the instance's own, such as the not-found page of a
        // build that has no maintenance endpoints.
        if (!string.Equals(mediaType, "application/json", StringComparison.OrdinalIgnoreCase))
        {
            throw new Exception(
                $"WebDAV Portal on {instance.MachineName} ({instance.InternalUrl}) answered the {action} " +
                $"request with its own web page ({mediaType ?? "no content type"}) rather than a response. " +
                $"The version installed there has no maintenance endpoints, so the Enterprise Server cannot " +
                $"read its version or upgrade it. Install a build that has them and restart its application " +
                $"pool.");
        }

        // The read blocks until the body has been deserialized.
        T result = response.Content.ReadFromJsonAsync<T>().GetAwaiter().GetResult();
        // A body that deserializes to null, such as the JSON literal null, is treated as an error.
        return result ?? throw new Exception($"WebDAV Portal on {instance.MachineName} returned an empty " +
                                             $"{action} response.");
    }

    private static HttpResponseMessage Send(WebDavPortalInstancesEntity instance, HttpMethod method,
            string action, TimeSpan timeout, Func<WebDavPortalInstancesEntity> reload)
    {
        WebDavPortalInstancesEntity current = instance;

        // attempt counts only 401 retries; the loop ends through a return or a throw.
        for (int attempt = 0;; attempt++)
        {
            // Checked on every pass, so a reloaded row that has lost its address or token also
            // stops the retries.
            if (string.IsNullOrWhiteSpace(current.InternalUrl) ||
                string.IsNullOrWhiteSpace(current.AccessToken))
            {
                throw new Exception($"WebDAV Portal on {current.MachineName} has not published an address and " +
                                    $"an access token yet. Restart its application pool so it registers " +
                                    $"itself.");
            }

            string target = current.InternalUrl.TrimEnd('/') + "/instance-maintenance/" + action;
            using HttpRequestMessage request = new(method, target);
            // Basic credentials with an empty user name and the token as the password, that is,
            // the Base64 of ":" followed by the token.
            request.Headers.Authorization =
                new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(":" + current.AccessToken)));

            using CancellationTokenSource deadline = new(timeout);
            HttpResponseMessage response;

            try
            {
                response = Client.Send(request, deadline.Token);
            }
            catch (OperationCanceledException) when (deadline.IsCancellationRequested)
            {
                throw new Exception($"WebDAV Portal on {current.MachineName} ({current.InternalUrl}) did not " +
                                    $"answer within {timeout.TotalSeconds:0} seconds.");
            }
            catch (HttpRequestException exception)
            {
                throw new Exception($"WebDAV Portal on {current.MachineName} ({current.InternalUrl}) could " +
                                    $"not be reached. {Explain(exception)}", exception);
            }

            if (response.IsSuccessStatusCode)
            {
                return response;
            }

            // The status is kept before the failed response is disposed, for the retry decision
            // and the message.
            HttpStatusCode status = response.StatusCode;
            response.Dispose();

            // Only a 401 is retried, and only when a reload callback is given. Attempts 0 to 3
            // wait 5, 10, 20 and 30 seconds, so at most five requests are sent, and a fifth 401
            // falls through to the error below.
            if (status == HttpStatusCode.Unauthorized && reload != null &&
                attempt < RegistrationRetryDelays.Length)
            {
                Thread.Sleep(RegistrationRetryDelays[attempt]);
                // The re-read row can carry a new address or token, and the next attempt uses
                // those.
                current = reload();
                continue;
            }

            throw new Exception(
                $"WebDAV Portal on {current.MachineName} ({current.InternalUrl}) answered {(int)status} " +
                (status == HttpStatusCode.Unauthorized
                    ? $"{status}. It does not recognise the access token published in its own row, even " +
                      $"after retrying for {RegistrationRetryWindow.TotalSeconds:0} seconds while it " +
                      $"finished registering itself since its last restart. If this repeats, restart its " +
                      $"application pool."
                    : $"{status}."));
        }
    }

    /// <summary>
    /// Joins the messages of the whole inner-exception chain with " -&gt; " and adds the
    /// certificate note if an AuthenticationException appears anywhere in that chain.
    /// </summary>
    private static string Explain(Exception exception)
    {
        List<string> messages = [];
        bool certificateRejected = false;

        for (Exception current = exception; current != null; current = current.InnerException)
        {
            messages.Add(current.Message);
            certificateRejected |= current is AuthenticationException;
        }

        string detail = string.Join(" -> ", messages);

        if (certificateRejected)
        {
            detail += " Its certificate was rejected. The internal address never matches the subject of a " +
                      "certificate issued for the customer-facing one, so that mismatch alone is " +
                      "tolerated; anything else - an expired certificate, or a chain the Enterprise " +
                      "Server does not trust - has to be fixed on the instance.";
        }

        return detail;
    }

    /// <summary>
    /// A plain sum of the delays; an empty array gives TimeSpan.Zero.
    /// </summary>
    private static TimeSpan SumOf(TimeSpan[] delays)
    {
        TimeSpan sum = TimeSpan.Zero;

        foreach (TimeSpan delay in delays)
        {
            sum += delay;
        }

        return sum;
    }
}
