/*
 * Turns request models into relative REST paths and query strings for endpoint status, license
 * usage and usage-report queries, then sends each one as an authenticated GET whose reply is typed
 * as the matching response class. Every public method follows the same order: validate the model,
 * get an access token from the owning UnityAPISDKClient, build a path from a route constant plus
 * keys taken from the request, add URL-encoded query parameters, and pass the string and token to
 * the shared HTTP client. That client is created lazily on the first request and reused by every
 * later call on the same instance. Query values go through UrlEncode, which turns dates into UTC
 * round-trip text. Path keys are appended without encoding.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.ModelValidation;
using Belnetia.UnityAPI.SDK.Client.HttpClient;
using Belnetia.UnityAPI.SDK.Client.SkyStatus.Model;


namespace Belnetia.UnityAPI.SDK.Client.SkyStatus
{
    public class SkyStatusClient: ISkyStatusClient
    {
        /// <summary>
        /// The route prefixes are relative. Each is followed by "/" and request keys, and the HTTP
        /// client is built with _apiServerBaseUri, so only the relative part is assembled here.
        /// </summary>
        private const string EXTENSIONURI = "api/status/site";
        private const string EXTENSIONGSMURI = "api/status/gsm";
        private const string EXTENSIONUSAGEURI = "api/usage/site";
        private const string EXTENSIONGSMUSAGEURI = "api/usage/gsm";
        /// <summary>
        /// Every usage-report method shares this prefix. They differ only in the suffix added after
        /// the GSMKey segment.
        /// </summary>
        private const string EXTENSIONUSAGEREPORTING = "api/status/reporting/gsm";

        /// <summary>
        /// The owning SDK client. It supplies an access token for each call and the user agent
        /// string used when the HTTP client is built.
        /// </summary>
        private readonly UnityAPISDKClient _sdkClient;
        private string _apiServerBaseUri;
        private ModelValidator _modelValidator;
        /// <summary>
        /// A Lazy&lt;T&gt; built with the default constructor is thread-safe, so concurrent first
        /// calls still create a single HTTP client.
        /// </summary>
        private Lazy<IUnityAPIHttpClient> _lazyUnityHttpClient;

        /// <summary>
        /// The first read of Value runs InitializeUnityHttpClient. Every later read returns that
        /// same instance.
        /// </summary>
        private IUnityAPIHttpClient UnityHttpClient
        {
            get
            {
                return _lazyUnityHttpClient.Value;
            }
        }

        /// <summary>
        /// Nothing is created or connected here apart from the validator. The HTTP client and the
        /// values it reads are bound only when the first request touches UnityHttpClient.
        /// </summary>
        internal SkyStatusClient(string apiServerBaseUri, UnityAPISDKClient sdkClient)
        {
            _apiServerBaseUri = apiServerBaseUri;
            _sdkClient = sdkClient;
            _modelValidator = new ModelValidator();
            _lazyUnityHttpClient = new Lazy<IUnityAPIHttpClient>(() =>
            {
                return InitializeUnityHttpClient();
            });
        }

        /// <summary>
        /// The path is "api/status/site/{KeyCode}" when KeyCode has non-whitespace text, otherwise
        /// "api/status/site/endpoints". For example, KeyCode "K1" gives "api/status/site/K1", and a
        /// null or blank KeyCode gives the endpoints listing path.
        /// </summary>
        public async Task<GetEndpointStatusResponse> GetEndpointStatusAsync(GetEndpointStatusRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation runs before the token is fetched and before any URI text is built.
            _modelValidator.Validate(request);
            // The token fetch gets default(CancellationToken). Only the final GET observes the
            // caller's cancellationToken.
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONURI).Append("/");
            // KeyCode is placed in the path as-is, not URL-encoded, unlike the query values below.
            if (!String.IsNullOrWhiteSpace(request.KeyCode))
            {
                b.Append(request.KeyCode);
            }
            else
            {
                b.Append("endpoints");
            }

            uri.BaseUri = b.ToString();
            // These four parameters are always added, even when the request value is null;
            // UrlEncode then returns null for that entry. A DateTime ModifiedSince takes
            // UrlEncode's date branch and is sent as UTC.
            uri.Parameters.Add("machineId", this.UrlEncode(request.MachineId));
            uri.Parameters.Add("returnedInfo", this.UrlEncode(request.ReturnedInfo));
            uri.Parameters.Add("modifiedSince", this.UrlEncode(request.ModifiedSince));
            uri.Parameters.Add("batchSize", this.UrlEncode(request.BatchSize));
            // Continuation is sent only when it is non-blank, under the capitalised key
            // "Continuation", with its value URL-encoded.
            if (!String.IsNullOrWhiteSpace(request.Continuation))
            {
                uri.Parameters.Add("Continuation", this.UrlEncode(request.Continuation));
            }

            return await this.UnityHttpClient.GetAsync<GetEndpointStatusResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// Same as GetEndpointStatusAsync but rooted at "api/status/gsm". A blank KeyCode yields
        /// "api/status/gsm/endpoints", and the reply is typed as GetEndpointStatusGSMResponse.
        /// </summary>
        public async Task<GetEndpointStatusGSMResponse> GetEndpointStatusGSMAsync(GetEndpointStatusGSMRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONGSMURI).Append("/");
            if (!String.IsNullOrWhiteSpace(request.KeyCode))
            {
                b.Append(request.KeyCode);
            }
            else
            {
                b.Append("endpoints");
            }

            uri.BaseUri = b.ToString();
            uri.Parameters.Add("machineId", UrlEncode(request.MachineId));
            uri.Parameters.Add("returnedInfo", this.UrlEncode(request.ReturnedInfo));
            uri.Parameters.Add("modifiedSince", this.UrlEncode(request.ModifiedSince));
            uri.Parameters.Add("batchSize", this.UrlEncode(request.BatchSize));
            if (!String.IsNullOrWhiteSpace(request.Continuation))
            {
                uri.Parameters.Add("Continuation", UrlEncode(request.Continuation));
            }

            return await this.UnityHttpClient.GetAsync<GetEndpointStatusGSMResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// The path is "api/usage/site/{KeyCode}". There is no fallback segment, so a blank KeyCode
        /// leaves a trailing slash: "api/usage/site/".
        /// </summary>
        public async Task<GetLicenseStatusResponse> GetLicenseStatusAsync(GetLicenseStatusRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEURI).Append("/");
            if (!String.IsNullOrWhiteSpace(request.KeyCode))
            {
                b.Append(request.KeyCode);
            }

            uri.BaseUri = b.ToString();

            // billingDate is always added. A null BillingDate gives a null value, and a DateTime
            // one is converted to UTC round-trip text by UrlEncode.
            uri.Parameters.Add("billingDate", this.UrlEncode(request.BillingDate));
            if (!String.IsNullOrWhiteSpace(request.Continuation))
            {
                uri.Parameters.Add("Continuation", this.UrlEncode(request.Continuation));
            }

            return await this.UnityHttpClient.GetAsync<GetLicenseStatusResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// GSM counterpart of GetLicenseStatusAsync, rooted at "api/usage/gsm/". A blank KeyCode
        /// gives the same trailing-slash form as the site call.
        /// </summary>
        public async Task<GetLicenseStatusGSMResponse> GetLicenseStatusGSMAsync(GetLicenseStatusGSMRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONGSMUSAGEURI).Append("/");
            if (!String.IsNullOrWhiteSpace(request.KeyCode))
            {
                b.Append(request.KeyCode);
            }

            uri.BaseUri = b.ToString();

            uri.Parameters.Add("billingDate", this.UrlEncode(request.BillingDate));
            if (!String.IsNullOrWhiteSpace(request.Continuation))
            {
                uri.Parameters.Add("Continuation", this.UrlEncode(request.Continuation));
            }

            return await this.UnityHttpClient.GetAsync<GetLicenseStatusGSMResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// The path is "api/status/reporting/gsm/{GSMKey}". A blank GSMKey leaves just
        /// "api/status/reporting/gsm/", the same bare prefix every reporting method falls back to.
        /// </summary>
        public async Task<GetUsageReportGSMResponse> GetUsageReportGSMAsync(GetUsageReportGSMRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey);
            }

            uri.BaseUri = b.ToString();

            // ReportType is tested with IsNullOrEmpty, while keys use IsNullOrWhiteSpace. So a
            // whitespace-only ReportType is still sent, and WebUtility.UrlEncode turns each space
            // into "+".
            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            // The HasValue guard means UrlEncode always takes its date branch here. An unset date
            // adds no parameter at all.
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }

            return await this.UnityHttpClient.GetAsync<GetUsageReportGSMResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// "/sites" is appended only inside the GSMKey branch. So GSMKey "G1" gives
        /// "api/status/reporting/gsm/G1/sites", while a blank GSMKey gives the bare prefix, not
        /// ".../sites".
        /// </summary>
        public async Task<GetUsageReportGSMSitesResponse> GetUsageReportGSMSitesAsync(GetUsageReportGSMSitesRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey).Append("/sites");
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }

            return await this.UnityHttpClient.GetAsync<GetUsageReportGSMSitesResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// There are three path shapes. GSMKey "G1" with KeyCode "S1" gives ".../G1/sites/S1".
        /// GSMKey alone gives ".../G1", the same path GetUsageReportGSMAsync builds, though the
        /// reply is typed as GetUsageReportGSMSitesResponse. With neither key you get the bare
        /// prefix. A KeyCode without a GSMKey is ignored.
        /// </summary>
        public async Task<GetUsageReportGSMSitesResponse> GetUsageReportGSMSitesBySiteAsync(GetUsageReportGSMSitesBySiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey);
                if (!String.IsNullOrWhiteSpace(request.KeyCode))
                {
                    b.Append("/sites/").Append(request.KeyCode);
                }
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }

            return await this.UnityHttpClient.GetAsync<GetUsageReportGSMSitesResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// GSMKey "G1" gives ".../G1/endpoints". Unlike the status and license calls, paging here
        /// uses the lowercase key "continuationToken", read from request.ContinuationToken.
        /// </summary>
        public async Task<GetUsageReportGSMEndpointsResponse> GetUsageReportGSMEndpointsAsync(GetUsageReportGSMEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey).Append("/endpoints");
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }
            if (!String.IsNullOrWhiteSpace(request.ContinuationToken))
            {
                uri.Parameters.Add("continuationToken", this.UrlEncode(request.ContinuationToken));
            }

            return await this.UnityHttpClient.GetAsync<GetUsageReportGSMEndpointsResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// "/endpoints" is appended after the optional site segment whenever GSMKey is present.
        /// "G1" with "S1" gives ".../G1/sites/S1/endpoints". "G1" alone gives ".../G1/endpoints",
        /// the same path GetUsageReportGSMEndpointsAsync uses.
        /// </summary>
        public async Task<GetUsageReportGSMEndpointsResponse> GetUsageReportGSMEndpointsBySiteAsync(GetUsageReportGSMEndpointsBySiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey);
                if (!String.IsNullOrWhiteSpace(request.KeyCode))
                {
                    b.Append("/sites/").Append(request.KeyCode);
                }
                b.Append("/endpoints");
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }
            // As in the unfiltered endpoints call, the continuation is sent only when non-blank,
            // under "continuationToken".
            if (!String.IsNullOrWhiteSpace(request.ContinuationToken))
            {
                uri.Parameters.Add("continuationToken", this.UrlEncode(request.ContinuationToken));
            }

            return await this.UnityHttpClient.GetAsync<GetUsageReportGSMEndpointsResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// GSMKey "G1" gives ".../G1/dnsp". A blank GSMKey drops the "/dnsp" suffix as well,
        /// because it is appended inside the same branch.
        /// </summary>
        public async Task<GetDNSPUsageReportGSMResponse> GetDNSPUsageReportGSMAsync(GetDNSPUsageReportGSMRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey).Append("/dnsp");
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }

            return await this.UnityHttpClient.GetAsync<GetDNSPUsageReportGSMResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// GSMKey "G1" gives ".../G1/sites/dnsp", a fixed segment with no site key.
        /// </summary>
        public async Task<GetDNSPUsageReportGSMSitesResponse> GetDNSPUsageReportGSMSitesAsync(GetDNSPUsageReportGSMSitesRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey).Append("/sites/dnsp");
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }

            return await this.UnityHttpClient.GetAsync<GetDNSPUsageReportGSMSitesResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// "/dnsp" is added only together with a KeyCode. "G1" with "S1" gives
        /// ".../G1/sites/S1/dnsp", while "G1" alone gives ".../G1", the path GetUsageReportGSMAsync
        /// builds, with the reply typed as GetDNSPUsageReportGSMSitesResponse.
        /// </summary>
        public async Task<GetDNSPUsageReportGSMSitesResponse> GetDNSPUsageReportGSMSitesBySiteAsync(GetDNSPUsageReportGSMSitesBySiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey);
                if (!String.IsNullOrWhiteSpace(request.KeyCode))
                {
                    b.Append("/sites/").Append(request.KeyCode).Append("/dnsp");
                }
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }

            return await this.UnityHttpClient.GetAsync<GetDNSPUsageReportGSMSitesResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// GSMKey "G1" gives ".../G1/wsat". Otherwise this matches the DNSP GSM-level call.
        /// </summary>
        public async Task<GetWSATUsageReportGSMResponse> GetWSATUsageReportGSMAsync(GetWSATUsageReportGSMRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey).Append("/wsat");
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }

            return await this.UnityHttpClient.GetAsync<GetWSATUsageReportGSMResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// GSMKey "G1" gives ".../G1/sites/wsat". Like the DNSP sites call, it has no per-site key.
        /// </summary>
        public async Task<GetWSATUsageReportGSMSitesResponse> GetWSATUsageReportGSMSitesAsync(GetWSATUsageReportGSMSitesRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey).Append("/sites/wsat");
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }

            return await this.UnityHttpClient.GetAsync<GetWSATUsageReportGSMSitesResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /// <summary>
        /// "/wsat" is added only together with a KeyCode. "G1" with "S1" gives
        /// ".../G1/sites/S1/wsat", and "G1" alone gives ".../G1".
        /// </summary>
        public async Task<GetWSATUsageReportGSMSitesResponse> GetWSATUsageReportGSMSitesBySiteAsync(GetWSATUsageReportGSMSitesBySiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            _modelValidator.Validate(request);
            var tokenStr = await _sdkClient.GetAccessTokenAsync(default(CancellationToken));

            var uri = new UnityAPIRequestUri();
            var b = new StringBuilder();
            b.Append(EXTENSIONUSAGEREPORTING).Append("/");
            if (!String.IsNullOrWhiteSpace(request.GSMKey))
            {
                b.Append(request.GSMKey);
                if (!String.IsNullOrWhiteSpace(request.KeyCode))
                {
                    b.Append("/sites/").Append(request.KeyCode).Append("/wsat");
                }
            }

            uri.BaseUri = b.ToString();

            if (!string.IsNullOrEmpty(request.ReportType))
            {
                uri.Parameters.Add("reportType", this.UrlEncode(request.ReportType));
            }
            if (request.EffectiveDate.HasValue)
            {
                uri.Parameters.Add("effectiveDate", this.UrlEncode(request.EffectiveDate));
            }

            return await this.UnityHttpClient.GetAsync<GetWSATUsageReportGSMSitesResponse>(uri.ToString(), tokenStr, cancellationToken);
        }

        /*END OF PUBLIC METHODS ---------------------------------------------------------------------------------*/

        private IUnityAPIHttpClient InitializeUnityHttpClient()
        {
            // This runs once, through the Lazy. _apiServerBaseUri and _sdkClient.UserAgentString
            // are read at the first request, and the values seen then stay fixed for this
            // instance.
            return new UnityAPIHttpClient(_apiServerBaseUri, _sdkClient.UserAgentString);
        }

        private string UrlEncode<T>(T value)
        {
            // For null input, "value as string" is null and WebUtility.UrlEncode returns null for
            // null. A DateTime? without a value boxes to null, so it also ends here.
            if (value == null)
            {
                return WebUtility.UrlEncode(value as string);
            }
            // This test also matches a plain DateTime or a DateTime? with a value, because both
            // box to DateTime. ToUniversalTime treats Unspecified kinds as local. The "O" format
            // then gives ISO 8601 round-trip text ending in "Z", and encoding turns each ":" into
            // "%3A".
            if (value is DateTime?)
            {
                // always UTC
                var tmp = value as DateTime?;
                DateTime toConvert = tmp.Value;
                return WebUtility.UrlEncode(toConvert.ToUniversalTime().ToString("O"));
            }
            // Every other type uses its ToString under the current culture before encoding. For
            // example, an int 100 becomes "100".
            return WebUtility.UrlEncode(value.ToString());
        }

        /// <summary>
        /// Splits the URI on '&amp;' and keeps the last segment that contains "continuation",
        /// ignoring case, then returns the text after that segment's last '='. For example,
        /// "api/x?a=1&amp;Continuation=abc" gives "Continuation=abc", which yields "abc". With no
        /// match it returns "", and a matching segment with no '=' is returned whole.
        /// </summary>
        private string GetContinuationTokenFromURI(string uri)
        {
            string fuzzyparameter = "";
            string[] split = uri.Split('&');
            foreach (string parameter in split)
            {
                if (parameter.IndexOf("continuation", StringComparison.CurrentCultureIgnoreCase) > -1)
                    fuzzyparameter = parameter;
            }
            return fuzzyparameter.Split('=').Last();
        }
    }
}
