/*
 * Talks to an IpBan server over HTTP with basic authentication to read, add and remove whitelisted
 * IP addresses, caching the parsed whitelist in memory for five minutes. The constructor reads the
 * IpBan settings of the security context's user; when the feature is disabled it returns without
 * creating an HTTP client, and when enabled with any empty credential or server address it throws.
 * Every request goes through SendRequest, which logs, sends a GET, turns non-success statuses into
 * exceptions through CheckResponseStatusCode and converts any exception into an empty string.
 * GetIpWhitelist fills the cache, UnbanIpAddress appends to a cached list, and CleanUpCache drops
 * it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.IpBan;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.IpBanApi.Policies;
using Newtonsoft.Json;
using Microsoft.Extensions.Caching.Memory;

namespace TalleRex.EnterpriseServer.Code.IpBanApi
{
    public class IpBanClient : IIpBanClient
    {
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Stays null when IpBan is disabled; it is assigned only after the credentials pass the
        /// emptiness check.
        /// </summary>
        private readonly HttpClient _client;
        private readonly IMemoryCache _memoryCache;

        private const string CacheName = "IpBanGetIpWhitelist";
        /// <summary>
        /// Absolute expiry used by SaveToCache; each save restarts the five minutes.
        /// </summary>
        private const int CacheLifetimeMinutes = 5;

        public IpBanClient(ITaskManager taskManager, IUserController userController, SecurityContext securityContext, IMemoryCache memoryCache)
        {
            this._taskManager = taskManager;
            this._memoryCache = memoryCache;

            var ipAddressesSyncPolicyParameters = new IpAddressesSyncPolicyParameters(securityContext.User.UserId, userController);
            if (!ipAddressesSyncPolicyParameters.IpBanEnabled)
            {
                return;
            }

            if (string.IsNullOrEmpty(ipAddressesSyncPolicyParameters.IpBanUserName) ||
                string.IsNullOrEmpty(ipAddressesSyncPolicyParameters.IpBanPassword) ||
                string.IsNullOrEmpty(ipAddressesSyncPolicyParameters.IpBanServerAddress))
            {
                throw new Exception("IpBan server credentials not provided");
            }

            _client = new HttpClient { BaseAddress = new Uri(ipAddressesSyncPolicyParameters.IpBanServerAddress) };

            // Basic scheme value is Base64 of UTF-8 "user:password"; e.g. user "a" with password
            // "b" encodes "a:b" as "YTpi".
            var authenticationString =
                Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(ipAddressesSyncPolicyParameters.IpBanUserName + ":" + ipAddressesSyncPolicyParameters.IpBanPassword));
            // Set on the default headers, so every request sent by this client carries it.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authenticationString);
        }

        public async Task<List<IpBanWhitelistItem>> GetIpWhitelist()
        {
            // A cache hit returns the cached list instance itself and sends no request.
            if (_memoryCache.TryGetValue(CacheName, out List<IpBanWhitelistItem> addresses))
            {
                return addresses;
            }

            // The task scope is opened only on a cache miss and disposed when the method returns.
            using var _ = _taskManager.StartTask(nameof(IpBanClient), nameof(GetIpWhitelist));

            // On any failure SendRequest yields an empty string, which deserializes to null and
            // leads to the empty result below.
            string response = await SendRequest("/api/whitelist");

            var ipWhitelist = JsonConvert.DeserializeObject<IpBanWhitelistResponse>(response);

            var result = new List<IpBanWhitelistItem>();

            if (ipWhitelist == null || ipWhitelist.Error || ipWhitelist.WhitelistedIpAddresses == null)
            {
                // The empty list is returned without caching, so the next call queries the server
                // again.
                return result;
            }

            foreach (var ipAddress in ipWhitelist.WhitelistedIpAddresses)
            {
                try
                {
                    // Each entry is read as "address|date|note"; an entry with fewer than three
                    // parts throws on indexing and is skipped by the empty catch, parts after the
                    // third are ignored, and an unparsable date becomes the current local time.
                    var arr = ipAddress.Split('|', StringSplitOptions.None);
                    result.Add(new IpBanWhitelistItem {
                        IpAddress = arr[0],
                        CreationDate = DateTime.TryParse(arr[1], out DateTime date) ? date : DateTime.Now,
                        Note = arr[2]
                    });
                }
                catch (Exception)
                {
                }
            }

            // Only a response that deserialized without an error flag is cached, even when it
            // yields an empty list.
            SaveToCache(result);

            return result;
        }

        public async Task UnbanIpAddress(string ipAddress, string note, int whitelistDurationDays)
        {
            using var _ = _taskManager.StartTask(nameof(IpBanClient), nameof(UnbanIpAddress));
            // Only the note is URL-escaped; the address and the day count go into the query as
            // given, together with whitelist=true.
            var url = $"/api/unbanipaddresses?ipAddresses={ipAddress}&whitelist=true&whitelistDurationDays={whitelistDurationDays}&notes={Uri.EscapeDataString(note ?? string.Empty)}";
            await SendRequest(url);

            // Appends to the cached list in place and re-saves it, which restarts its expiry; when
            // nothing is cached, the next GetIpWhitelist fetches fresh data.
            if (_memoryCache.TryGetValue(CacheName, out List<IpBanWhitelistItem> addresses))
            {
                addresses.Add(new IpBanWhitelistItem
                {
                    CreationDate = DateTime.Now,
                    IpAddress = ipAddress,
                    Note = note,
                });
                SaveToCache(addresses);
            }
        }

        public async Task DeleteIpWhitelist(string ipAddress)
        {
            // Null or empty addresses send no request.
            if (string.IsNullOrEmpty(ipAddress))
            {
                return;
            }

            using var _ = _taskManager.StartTask(nameof(IpBanClient), nameof(DeleteIpWhitelist));
            // The cached whitelist is not touched here, so a cached list keeps the address until
            // it expires or CleanUpCache runs.
            var url = $"/api/removewhitelistedipaddresses?ipAddresses=" + ipAddress;
            await SendRequest(url);
        }

        public void CleanUpCache()
        {
            _memoryCache.Remove(CacheName);
        }

        private void SaveToCache(List<IpBanWhitelistItem> addresses)
        {
            _memoryCache.Set(CacheName, addresses, TimeSpan.FromMinutes(CacheLifetimeMinutes));
        }

        private async Task<string> SendRequest(string url)
        {
            try
            {
                _taskManager.Write("Send IpBan request to " + url);
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                // The relative URL is resolved against the server address set as BaseAddress.
                var response = await _client.SendAsync(request);
                CheckResponseStatusCode(response);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
                // Every failure, including a non-success status, is logged and becomes an empty
                // string, so no exception reaches the callers.
                return string.Empty;
            }
        }

        private void CheckResponseStatusCode(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // The message carries the status code, the request message and the reason phrase
                // for the error log.
                throw new InvalidOperationException(
                    $"Invalid api response. Status code: {response.StatusCode}. ResponseRequestMessage: {response.RequestMessage}. ReasonPhrase:{response.ReasonPhrase}.");
            }
        }
    }
}
