/*
 * Reads a user's primary or archive mailbox through Microsoft Graph's Exchange admin routes.
 * GetMailboxAsync resolves the mailbox id. GetAllFoldersAsync walks the folder tree depth-first,
 * and each folder it returns carries the MailboxUrl that later id-paging and export calls for that
 * folder go to. ExportItemsAsync posts batches of ids and follows moved-folder errors to the URL
 * they name. Every request goes through SendAsync, which fetches a token per attempt. It retries
 * dropped connections, non-JSON success bodies, and 429 or 5xx replies, and it raises
 * TimeoutException or GraphMailboxExportException once retrying stops. The client owns its
 * HttpClient until Dispose.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.Identity.Client;
using TalleRex.EnterpriseServer.Base.o365;
using TalleRex.EnterpriseServer.Code;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.ApiClients
{
    /// <summary>
    /// The real <see cref="IGraphMailboxExportClient"/>, reading mailboxes through the
    /// Exchange admin routes of Microsoft Graph.
    /// <list type="bullet">
    /// <item>Mailbox reads are <b>app-only</b>: the token is acquired with the client credentials flow.</item>
    /// <item>Listing a folder is a plain Graph <c>$select=id</c> call.</item>
    /// <item><c>ExportItems</c> fetches the items; a folder that lives elsewhere answers with an
    ///   error whose message carries the real URL, which is followed.</item>
    /// </list>
    /// </summary>
    public sealed class GraphMailboxExportClient : IGraphMailboxExportClient, IDisposable
    {
        /// <summary>
        /// The .default scope asks for the application permissions already granted to the app,
        /// which is what the client credentials flow requires.
        /// </summary>
        static readonly string[] Scopes = ["https://graph.microsoft.com/.default"];

        /// <summary>
        /// Takes the first https URL up to whitespace; trailing periods or quotes that the error
        /// text puts after it are trimmed where the match is used.
        /// </summary>
        static readonly Regex UrlRegex = new Regex(@"https://\S+", RegexOptions.Compiled);

        /// <summary>
        /// Archive mailboxes are served from the beta root and primary mailboxes from v1.0; Folder
        /// rewrites archive folder URLs to beta for the same reason.
        /// </summary>
        const string Beta = "https://graph.microsoft.com/beta";
        const string V1 = "https://graph.microsoft.com/v1.0";

        /// <summary>
        /// Counts the first try, so at most five waits; with the default backoff these are 2, 4, 8,
        /// 16 and 32 seconds, 62 seconds in all.
        /// </summary>
        const int MaxAttempts = 6;

        /// <summary>
        /// Messages per <c>ExportItems</c> call.
        /// </summary>
        public const int ExportBatchSize = 20;

        /// <summary>
        /// Called on every attempt, so a token that expires during a long export is replaced on the
        /// next request.
        /// </summary>
        readonly Func<CancellationToken, Task<string>> _getToken;
        readonly HttpClient _http;
        readonly Func<int, TimeSpan> _backoff;

        public GraphMailboxExportClient(string clientId, string clientSecret, string tenantId)
        {
            // AcquireTokenForClient on this MSAL app serves a cached app token until it nears
            // expiry, so fetching per request does not mean a sign-in per request.
            var app = ConfidentialClientApplicationBuilder.Create(clientId)
                .WithTenantId(tenantId)
                .WithClientSecret(clientSecret)
                .Build();

            _getToken = async ct => (await app.AcquireTokenForClient(Scopes).ExecuteAsync(ct)).AccessToken;
            // The ten-minute limit covers the whole request including the body read; its expiry
            // reaches SendAsync as a TaskCanceledException while ct is still live.
            _http = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
            _backoff = DefaultBackoff;
        }

        /// <summary>For tests: a canned <see cref="HttpMessageHandler"/> and a token delegate.</summary>
        internal GraphMailboxExportClient(HttpMessageHandler handler,
            Func<CancellationToken, Task<string>> getToken, Func<int, TimeSpan> backoff = null)
        {
            _getToken = getToken;
            _http = new HttpClient(handler) { Timeout = TimeSpan.FromMinutes(10) };
            _backoff = backoff ?? DefaultBackoff;
        }

        /// <summary>
        /// Doubles per attempt: attempt 1 waits 2 s, attempt 3 waits 8 s.
        /// </summary>
        static TimeSpan DefaultBackoff(int attempt) => TimeSpan.FromSeconds(Math.Pow(2, attempt));

        public async Task<GraphMailbox> GetMailboxAsync(string userPrincipalName, ExchangeOnlineMailboxType type,
            CancellationToken ct = default)
        {
            var isArchive = type == ExchangeOnlineMailboxType.ArchiveMailbox;
            var apiRoot = isArchive ? Beta : V1;

            // The UPN is escaped because it is placed in the path, and an @ or + must not change
            // the route.
            var settings = await SendAsync(HttpMethod.Get,
                $"{apiRoot}/users/{Uri.EscapeDataString(userPrincipalName)}/settings/exchange", body: null, ct);

            // A missing property or a JSON null gives a null id, so an unprovisioned archive
            // returns null instead of throwing.
            var id = settings[isArchive ? "inPlaceArchiveMailboxId" : "primaryMailboxId"]?.GetValue<string>();
            return string.IsNullOrEmpty(id) ? null : new GraphMailbox(id, apiRoot, isArchive);
        }

        public async Task<List<GraphMailboxFolder>> GetAllFoldersAsync(GraphMailbox mailbox,
            CancellationToken ct = default)
        {
            // Folders end up in pre-order: each parent sits before all of its descendants.
            var result = new List<GraphMailboxFolder>();
            // The tree comes from the exchange/mailboxes route rather than from {user}/
            // so the archive mailbox's folders are walked too.
            var roots = await GetAllPagesAsync(
                $"{mailbox.ApiRoot}/admin/exchange/mailboxes/{mailbox.Id}/folders?$top=250", ct);

            // All pages of top-level folders are read before any recursion starts, so the later
            // calls go strictly one folder at a time.
            foreach (var folder in roots.Select(f => Folder(f, mailbox)))
                await AddWithChildrenAsync(mailbox, folder, result, ct);

            return result;
        }

        async Task AddWithChildrenAsync(GraphMailbox mailbox, GraphMailboxFolder folder,
            List<GraphMailboxFolder> result, CancellationToken ct)
        {
            result.Add(folder);
            // A folder reporting zero children, or no count at all, costs no extra request.
            if (folder.ChildFolderCount <= 0) return;

            // Uses the folder's own MailboxUrl, not the mailbox route, so children of a folder
            // held elsewhere are read from where Graph says it lives.
            var children = await GetAllPagesAsync(
                $"{folder.MailboxUrl}/folders/{Uri.EscapeDataString(folder.Id)}/childFolders?$top=250", ct);

            foreach (var child in children.Select(f => Folder(f, mailbox)))
                await AddWithChildrenAsync(mailbox, child, result, ct);
        }

        public async Task<(List<string> ItemIds, string NextLink)> GetItemIdsPageAsync(GraphMailboxFolder folder,
            string nextLink, int pageSize, CancellationToken ct = default)
        {
            // When a next link is given it is used verbatim, and pageSize is ignored because the
            // link already carries its own paging.
            var url = nextLink
                ?? $"{folder.MailboxUrl}/folders/{Uri.EscapeDataString(folder.Id)}/items?$select=id&$top={pageSize}";

            var page = await SendAsync(HttpMethod.Get, url, body: null, ct);
            // A page without value, or an item without id, throws here instead of yielding a
            // partial list.
            var ids = page["value"].AsArray().Select(n => n["id"].GetValue<string>()).ToList();
            // A null second element means this was the last page.
            return (ids, page["@odata.nextLink"]?.GetValue<string>());
        }

        public async Task<List<GraphExportedItem>> ExportItemsAsync(GraphMailboxFolder folder,
            IReadOnlyCollection<string> itemIds, CancellationToken ct = default)
        {
            var results = new List<GraphExportedItem>();
            var url = $"{folder.MailboxUrl}/exportItems";
            // Copied so the caller's collection is never modified as ids move between passes.
            var pending = itemIds.ToList();

            // At most three passes: the first request plus two redirects. For example, 20 ids are
            // sent and 5 come back as moved; those 5 go to the new URL, and any still moved after
            // the third pass are reported below.
            for (var hop = 0; pending.Count > 0 && hop < 3; hop++)
            {
                // The request body is {"itemIds":[...]} holding only the ids still pending on this
                // pass.
                var body = new JsonObject { ["itemIds"] = new JsonArray([.. pending.Select(id => (JsonNode)id)]) };

                var response = await SendAsync(HttpMethod.Post, url, body, ParseExportedItems, ct);

                var retry = new List<string>();
                foreach (var item in response)
                {
                    if (item.Error is { } message)
                    {
                        // A redirect needs both the marker text and a URL in the message; any
                        // other item error stays in the results as returned.
                        var moved = UrlRegex.Match(message);
                        if (message.Contains("ArchiveFolderMovedPermanently", StringComparison.OrdinalIgnoreCase)
                            && moved.Success)
                        {
                            // The error names the authoritative URL for this folder; the
                            // item is sent there on the next pass.
                            url = moved.Value.TrimEnd('.', '"', '\'');
                            retry.Add(item.ItemId);
                            continue;
                        }
                    }

                    results.Add(item);
                }

                // Only the redirected ids go on; successes and ordinary errors are already in
                // results.
                pending = retry;
            }

            // Anything still redirected after the last hop is reported rather than dropped.
            results.AddRange(pending.Select(id => new GraphExportedItem(id, null, "auxiliary archive redirect not resolved")));
            // Results come back grouped by pass, not in the order of the input ids.
            return results;
        }

        async Task<List<JsonObject>> GetAllPagesAsync(string url, CancellationToken ct)
        {
            var items = new List<JsonObject>();
            // Follows @odata.nextLink until a page has none, gathering every page in memory.
            while (url != null)
            {
                var page = await SendAsync(HttpMethod.Get, url, body: null, ct);
                items.AddRange(page["value"].AsArray().Select(n => n.AsObject()));
                url = page["@odata.nextLink"]?.GetValue<string>();
            }
            return items;
        }

        /// <summary>
        /// A parentMailboxUrl, when present and non-empty, wins over the mailbox route; for an
        /// archive its v1.0 prefix becomes beta. Missing counts default to zero, and a missing id
        /// throws.
        /// </summary>
        static GraphMailboxFolder Folder(JsonObject f, GraphMailbox mailbox) => new(
            MailboxUrl: f["parentMailboxUrl"]?.GetValue<string>() is { Length: > 0 } parent
                ? mailbox.IsArchive
                    ? parent.Replace("https://graph.microsoft.com/v1.0/", "https://graph.microsoft.com/beta/",
                        StringComparison.OrdinalIgnoreCase)
                    : parent
                : $"{mailbox.ApiRoot}/admin/exchange/mailboxes/{mailbox.Id}",
            Id: f["id"].GetValue<string>(),
            ParentFolderId: f["parentFolderId"]?.GetValue<string>(),
            DisplayName: f["displayName"]?.GetValue<string>() ?? "",
            FolderClass: f["type"]?.GetValue<string>(),
            WellKnownName: f["wellKnownName"]?.GetValue<string>(),
            TotalItemCount: f["totalItemCount"]?.GetValue<int>() ?? 0,
            ChildFolderCount: f["childFolderCount"]?.GetValue<int>() ?? 0);

        #region Transport

        /// <summary>
        /// Whether a failure is worth retrying later -- <see cref="TimeoutException"/> included.
        /// A cancellation is the job being stopped, never a transport fault to retry.
        /// </summary>
        public static bool IsTransient(Exception exception) =>
            exception switch
            {
                OperationCanceledException => false,
                GraphMailboxExportException e => IsRetryableStatus(e.Status),
                HttpRequestException or IOException or TimeoutException => true,

                // AggregateException is transient when any inner cause is.
                AggregateException { InnerExceptions: { } inner } => inner.Any(IsTransient),
                _ => false,
            };

        /// <summary>
        /// 429 plus the whole 5xx range.
        /// </summary>
        static bool IsRetryableStatus(HttpStatusCode status) =>
            status == HttpStatusCode.TooManyRequests || (int)status >= 500;

        /// <summary>
        /// Each entry becomes either an error text of the form "code: message" or the decoded data
        /// bytes.
        /// </summary>
        static List<GraphExportedItem> ParseExportedItems(byte[] utf8Json)
        {
            // Disposed on return; GetBytesFromBase64 returns fresh arrays, so the results do not
            // depend on the document.
            using var document = JsonDocument.Parse(utf8Json);
            var results = new List<GraphExportedItem>();

            // Only a JsonException here makes SendAsync retry; a missing value, itemId or data
            // throws the exception GetProperty raises and is not retried.
            foreach (var entry in document.RootElement.GetProperty("value").EnumerateArray())
            {
                var itemId = entry.GetProperty("itemId").GetString();

                // An error that is present but not an object, such as null, is treated as success
                // and its data is decoded.
                if (entry.TryGetProperty("error", out var error) && error.ValueKind == JsonValueKind.Object)
                {
                    results.Add(new GraphExportedItem(itemId, null,
                        $"{StringOrNull(error, "code")}: {StringOrNull(error, "message")}"));
                }
                else
                {
                    results.Add(new GraphExportedItem(itemId, entry.GetProperty("data").GetBytesFromBase64(), null));
                }
            }

            return results;
        }

        /// <summary>
        /// Absent or non-string values give null, so an error lacking a code reads ": message".
        /// </summary>
        static string StringOrNull(JsonElement element, string name) =>
            element.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.String ? p.GetString() : null;

        /// <inheritdoc cref="SendAsync{T}"/>
        Task<JsonObject> SendAsync(HttpMethod method, string url, JsonObject body, CancellationToken ct) =>
            SendAsync(method, url, body, utf8Json => JsonNode.Parse(utf8Json).AsObject(), ct);

        /// <summary>
        /// Every call: bearer token fetched fresh (it expires and has to be able to renew
        /// mid-backup), 429 and 5xx retried up to <see cref="MaxAttempts"/> times -- honoring
        /// the server's <c>Retry-After</c> where given, else the backoff -- and JSON read as UTF-8.
        /// </summary>
        async Task<T> SendAsync<T>(HttpMethod method, string url, JsonObject body,
            Func<byte[], T> parse, CancellationToken ct)
        {
            // Attempts run from 1 to MaxAttempts; each branch either returns, throws, or waits and
            // continues.
            for (var attempt = 1; ; attempt++)
            {
                HttpStatusCode status;
                TimeSpan? retryAfter;
                byte[] content;

                try
                {
                    // The token is fetched inside the try, so an HttpRequestException raised by
                    // the token call is retried as a connection failure too.
                    var token = await _getToken(ct);
                    using var request = new HttpRequestMessage(method, url);
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    if (body != null)
                        request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");

                    using var response = await _http.SendAsync(request, ct);
                    content = await response.Content.ReadAsByteArrayAsync(ct);
                    status = response.StatusCode;
                    // Only the delta form of Retry-After is read; a date form leaves this null and
                    // the backoff is used.
                    retryAfter = response.Headers.RetryAfter?.Delta;
                }
                catch (Exception exception) when (attempt < MaxAttempts && IsConnectionFailure(exception, ct))
                {
                    // A connection that dies before any response arrives is the same class
                    // of transient fault as Graph's own 500s, and gets the same backoff.
                    await Task.Delay(_backoff(attempt), ct);
                    // On the last attempt the filter fails: an HttpClient timeout becomes the
                    // TimeoutException below, and an HttpRequestException or IOException
                    // propagates unchanged.
                    continue;
                }
                catch (TaskCanceledException exception) when (!ct.IsCancellationRequested)
                {
                    // IsTransient counts TimeoutException as transient, so callers may retry the
                    // whole operation later.
                    throw new TimeoutException(
                        $"{method} {url}: no response within {_http.Timeout.TotalMinutes:N0} minutes.", exception);
                }

                if ((int)status is >= 200 and <= 299)
                {
                    try
                    {
                        // Parse exceptions other than JsonException propagate at once with no
                        // retry.
                        return parse(content);
                    }
                    catch (JsonException) when (attempt < MaxAttempts)
                    {
                        // 2xx with a body that is not JSON: retried with the backoff.
                        await Task.Delay(_backoff(attempt), ct);
                    }
                    catch (JsonException exception)
                    {
                        // The message carries the status, the body size and about 200 bytes around
                        // the failure point so the bad payload can be seen.
                        throw new GraphMailboxExportException(status,
                            $"{method} {url}: invalid JSON in a {(int)status} response of {content.Length:N0} " +
                            $"bytes ({exception.Message}) near: {Excerpt(content, exception.BytePositionInLine)}");
                    }
                    // Reached only after the retry delay; the same request is sent again with a
                    // fresh token.
                    continue;
                }

                if (IsRetryableStatus(status) && attempt < MaxAttempts)
                {
                    // The server's Retry-After wins over the local backoff when it is given.
                    await Task.Delay(retryAfter ?? _backoff(attempt), ct);
                    continue;
                }

                // Raised for non-retryable statuses such as 404, and for 429 or 5xx on the sixth
                // attempt, with the raw body decoded as UTF-8.
                throw new GraphMailboxExportException(status,
                    $"{method} {url}: {(int)status} {Encoding.UTF8.GetString(content)}");
            }
        }

        /// <summary>
        /// The connection dying before any response came back.
        /// </summary>
        static bool IsConnectionFailure(Exception exception, CancellationToken ct) =>
            exception is HttpRequestException or IOException
            || (exception is TaskCanceledException && !ct.IsCancellationRequested);

        static string Excerpt(byte[] content, long? position)
        {
            // Centers a 200-byte window on the position. For position 350 in 1,000 bytes the start
            // is 250 and bytes 250–449 are shown; position 50 starts at 0.
            var start = Math.Max((int)Math.Clamp(position ?? 0, 0, Math.Max(content.Length - 1, 0)) - 100, 0);
            // An empty body gives start 0 and length 0, so an empty excerpt rather than an
            // exception.
            return Encoding.UTF8.GetString(content, start, Math.Min(200, content.Length - start));
        }

        /// <summary>
        /// Disposes the HttpClient, and with it the handler passed to the test constructor.
        /// </summary>
        public void Dispose() => _http.Dispose();
        #endregion
    }
}
