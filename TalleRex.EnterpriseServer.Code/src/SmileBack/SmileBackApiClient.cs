/*
 * Fetches reviews from a remote reviews REST API over HTTP, optionally through a proxy. A caller
 * first awaits SetToken, which posts the client and user credentials to the token endpoint and
 * stores the returned access token. GetHttpClient then puts that token in a Bearer header on each
 * new client, so a request made before SetToken sends whatever _token holds at that point.
 * GetSmileBackReviews pages through the reviews endpoint via GetSmileBackData, which builds the
 * query, deserializes JSON on success and throws the response body otherwise; company filtering
 * happens locally after each page arrives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.SmileBack;
using TalleRex.Providers.Base.Common;
using Newtonsoft.Json;
using ProxySettings = TalleRex.Providers.Base.Common.ProxySettings;

namespace TalleRex.EnterpriseServer.Code.SmileBack
{
    public class SmilebackApiClient
    {
        private const string BaseUrl = "https://app.smileback.io/api/v3/";
        private const string TokenUrl = "https://app.smileback.io/api/token/";
        private readonly SmileBackPoliceSettingsModel _smileBackPolicySettings;
        private readonly ProxySettings? _proxySettings;
        /// <summary>
        /// Stays null until SetToken completes, and each later SetToken call replaces it.
        /// </summary>
        private string _token;

        /// <summary>
        /// Only ClientId and ClientSecret are checked here; a null UserName or Password is sent as
        /// an empty string by GetToken.
        /// </summary>
        public SmilebackApiClient(SmileBackPoliceSettingsModel smileBackPolicySettings, ProxySettings? proxySettings)
        {
            ArgumentNullException.ThrowIfNull(smileBackPolicySettings.ClientId);
            ArgumentNullException.ThrowIfNull(smileBackPolicySettings.ClientSecret);
            _smileBackPolicySettings = smileBackPolicySettings;
            this._proxySettings = proxySettings;
        }

        public async Task SetToken()
        {
            _token = await GetToken();
        }

        /// <summary>
        /// Reads pages of 1000 at offsets 0, 1000, 2000 and so on. Completed is true only when a
        /// page comes back null or short. It is false when any exception occurs or the page cap is
        /// passed, and the reviews gathered so far are still returned.
        /// </summary>
        public async Task<(SmileBackReview[] Reviews, bool completed)> GetSmileBackReviews(string company)
        {
            var page = 0;
            
            var result = new List<SmileBackReview>();
            var httpClient = GetHttpClient();
            while (true)
            {
                try
                {
                    var smileBackReviews = await GetSmileBackData<SmileBackReviews>(
                        httpClient, "reviews",
                        $"&limit={1000}&offset={1000 * (page)}");
                    page++;
                    if (smileBackReviews.Reviews != null)
                    {
                        var reviewsList = smileBackReviews.Reviews.AsQueryable();
                        // A null or empty company turns filtering off, and then reviews with a
                        // null Company are kept.
                        if (!string.IsNullOrEmpty(company))
                        {
                            reviewsList = reviewsList.Where(x =>
                                x.Company != null && x.Company.Name.Equals(company,
                                    StringComparison.InvariantCultureIgnoreCase));
                        }
                        
                        result.AddRange(reviewsList);
                    }

                    // The short-page test uses the unfiltered count, so a page that filtering
                    // empties does not end paging early.
                    if (smileBackReviews.Reviews == null || smileBackReviews.Reviews.Length < 1000)
                    {
                        return (result.ToArray(), true);
                    }

                    // The counter is incremented after each fetch, so the fetch at offset 100000
                    // makes page 101 and stops the loop: at most 101 pages, or 101,000 reviews
                    // before filtering.
                    if (page > 100)
                    {
                        return (result.ToArray(), false);
                    }
                }
                catch (Exception)
                {
                    return (result.ToArray(), false);
                }
            }

        }
        
        /// <summary>
        /// Fetches one page of recordsCount reviews and adds matches to a ConcurrentBag, so several
        /// pages can be fetched in parallel. Reviews with a null Company are dropped even without a
        /// filter, and any failure is rethrown with the page number in its message.
        /// </summary>
        private async Task GetAndProcessPage(int page, string company, int recordsCount, ConcurrentBag<SmileBackReview> result)
        {
            try
            {
                var httpClient = GetHttpClient();
                var smileBackReviews = await GetSmileBackData<SmileBackReviews>(httpClient, "reviews", $"&limit={recordsCount}&offset={recordsCount * (page )}");
                if (smileBackReviews != null)
                {
                    var reviewsList = smileBackReviews.Reviews.Where(x => x.Company != null);
                    if (!string.IsNullOrEmpty(company))
                    {
                        reviewsList = reviewsList.Where(x =>
                            x.Company.Name.Equals(company, StringComparison.InvariantCultureIgnoreCase));
                    }

                    foreach (var review in reviewsList)
                    {
                        result.Add(review);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"An error occurred on page {page}: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Builds a new client with its own handler on every call and copies the current _token
        /// into its Authorization header.
        /// </summary>
        private HttpClient GetHttpClient()
        {
            var httpClient = new HttpClient(new HttpClientHandler()
            {
                Proxy = _proxySettings.GetWebProxy(),
                UseProxy = _proxySettings.Enabled
            });
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            return httpClient;
        }

        private async Task<T> GetSmileBackData<T>(HttpClient httpClient, string endpoint, string conditions)
            where T : class
        {
            // The conditions string must begin with '&' because it is appended after the
            // include_unrated parameter.
            var response = await httpClient.GetAsync(new Uri(BaseUrl+endpoint+"/?include_unrated=true"+conditions));
            var rawResult = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<T>(rawResult);
            }
            // The error body becomes the exception message; GetSmileBackReviews catches it and
            // reports completed as false.
            throw new ArgumentException(rawResult);
        }

        private async Task<string> GetToken()
        {
            // Basic credentials are ClientId and ClientSecret joined by a colon, then UTF-8 bytes
            // encoded as Base64.
            var base64Encode = Base64Encode(_smileBackPolicySettings.ClientId + ":" + _smileBackPolicySettings.ClientSecret) ?? "";
            using var httpClient = new HttpClient(new HttpClientHandler()
            {
                Proxy = _proxySettings.GetWebProxy(),
                UseProxy = _proxySettings.Enabled
            });
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", base64Encode);
            // Password grant as a form-urlencoded body, with each value escaped so characters like
            // '&' or '=' cannot break the fields.
            var postData = @"grant_type=password&username=" + Uri.EscapeDataString(_smileBackPolicySettings.UserName ?? "") + "&password=" +
                           Uri.EscapeDataString(_smileBackPolicySettings.Password ?? "");

            var tokenResponse = await httpClient.PostAsync(new Uri(TokenUrl),
                new StringContent(postData, global::System.Text.Encoding.UTF8,
                    "application/x-www-form-urlencoded"));
            var rawResult = await tokenResponse.Content.ReadAsStringAsync();
            if (tokenResponse.IsSuccessStatusCode)
            {

                var result = JsonConvert.DeserializeObject<SmileBackToken>(rawResult);
                // Only the access token is kept; any other fields in the response are discarded.
                return result.AccessToken;
            }

            throw new ArgumentException(rawResult);
        }

        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }
    }
}
