/*
 * Wraps the console operations of a remote REST API as one asynchronous method per operation, each
 * taking a typed request and returning a typed response. Every public method runs the same steps
 * in the same order: validate the request model, fetch an access token from the owning SDK client,
 * build a relative path from identifiers on the request, optionally add query parameters, then
 * pass path, token and cancellation token to one shared HTTP client. That HTTP client is created
 * lazily on first use from the base address and the SDK client's user agent, and every method
 * reuses it. Date query values go through a private helper that turns them into URL-encoded UTC
 * round-trip text.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client.Console.Model;
using Belnetia.UnityAPI.SDK.Client.HttpClient;
using Belnetia.UnityAPI.SDK.ModelValidation;

namespace Belnetia.UnityAPI.SDK.Client.Console
{
    /// <summary>
    /// Each instance is bound to one SDK client and one API base address given at construction; the
    /// constructor is internal, so instances are made by code inside this assembly. No per-request
    /// state lives in fields: every method builds its own UnityAPIRequestUri and StringBuilder
    /// locally, so calls share only the validator, the SDK client and the lazily created HTTP
    /// client.
    /// </summary>
    public class ConsoleClient : IConsoleClient
    {
        /// <summary>
        /// Route prefix for every operation except AddAdminAsync and AddAdminStatusAsync. It has no
        /// leading slash, so every path built here is relative; the server base address is given
        /// separately to the HTTP client when that client is created. With GsmKey "abc" most paths
        /// start "api/console/gsm/abc".
        /// </summary>
        const string EXTENSIONURI = @"api/console/gsm";
        /// <summary>
        /// Route prefix used only by AddAdminAsync and AddAdminStatusAsync; for a GsmKey of "abc"
        /// they produce "api/console/access/gsm/abc/addadminrequest" and
        /// "api/console/access/gsm/abc/addadminstatus".
        /// </summary>
        const string CONSOLEACCESSEXTENSIONURI = @"api/console/access/gsm";
        /// <summary>
        /// Owning SDK client, fixed for the object's lifetime. Every operation asks it for an
        /// access token, and the HTTP client factory reads its user agent string once, when the
        /// HTTP client is first built.
        /// </summary>
        private readonly UnityAPISDKClient _sdkClient;
        /// <summary>
        /// Base address of the API server, read only inside InitializeUnityHttpClient. Because the
        /// Lazy wrapper builds the HTTP client once, the value held at the first request is the one
        /// every later request uses.
        /// </summary>
        private string _apiServerBaseUri;
        /// <summary>
        /// Called on the request as the very first statement of every public method, ahead of the
        /// token fetch and the HTTP call, so validation never waits on the network.
        /// </summary>
        private ModelValidator _modelValidator;

        /// <summary>
        /// Defers creating the HTTP client until an operation actually sends a request. A
        /// Lazy&lt;T&gt; built from just a factory uses the thread-safe execution-and-publication
        /// mode, so parallel first calls still get a single client instance; in that mode an
        /// exception thrown by the factory is cached and rethrown on every later access.
        /// </summary>
        private System.Lazy<IUnityAPIHttpClient> _lazyUnityHttpClient;
        /// <summary>
        /// Every public method reaches the HTTP client only through this property: the first read
        /// runs InitializeUnityHttpClient, and each later read returns that same instance.
        /// </summary>
        private IUnityAPIHttpClient UnityHttpClient
        {
            get { return _lazyUnityHttpClient.Value; }
        }

        /// <summary>
        /// Stores the base address and SDK client and creates the validator, but performs no I/O.
        /// The HTTP client factory is only registered here, so anything that fails inside the
        /// UnityAPIHttpClient constructor surfaces on the first request rather than at
        /// construction.
        /// </summary>
        internal ConsoleClient(string apiServerBaseUri, UnityAPISDKClient sdkClient)
        {
            _apiServerBaseUri = apiServerBaseUri;
            _sdkClient = sdkClient;
            _modelValidator = new ModelValidator();
            // The lambda captures this instance, so the factory reads _apiServerBaseUri and
            // _sdkClient at the moment of first use, not at the time this line runs.
            _lazyUnityHttpClient = new Lazy<IUnityAPIHttpClient>(() => InitializeUnityHttpClient());
        }

        /// <summary>
        /// Update GSM Site Admins
        /// </summary>
        /// <param name="request">SetGSMSiteAdminsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>SetGSMSiteAdminsResponse</returns>
        public async Task<SetGSMSiteAdminsResponse> SetGSMSiteAdminsAsync(SetGSMSiteAdminsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation comes before the token fetch and the HTTP call; every public method below
            // keeps this same order.
            _modelValidator.Validate(request);

            // A token is requested on every call. The cancellation token is not passed to
            // GetAccessTokenAsync, so cancelling affects only the HTTP request further down, not a
            // token fetch already under way.
            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // Here the path pieces are appended without any blank check. StringBuilder.Append with
            // a null string appends nothing, so a null GsmKey gives "api/console/gsm//sites/..."
            // with an empty segment. With GsmKey "abc" and SiteId "42" the path is
            // "api/console/gsm/abc/sites/42/admins".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/admins");

            // Only the path is set; this operation adds no query parameters, so all other data
            // travels in the PUT body.
            requestUri.BaseUri = requestUriBuilder.ToString();
            // PUT with the whole request object as body; the two type arguments fix the body type
            // and the type the result is read into.
            return await UnityHttpClient.PutAsync<SetGSMSiteAdminsRequest, SetGSMSiteAdminsResponse>(requestUri.ToString(), request, accessToken, cancellationToken);
        }
        /// <summary>
        /// Converts an existing Trial GSM Site to Paid 
        /// </summary>
        /// <param name="request">ConvertTrialGSMSiteRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>ConvertTrialGSMSiteResponse</returns>
        public async Task<ConvertTrialGSMSiteResponse> ConvertTrialGSMSiteAsync(ConvertTrialGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation runs before any path building, so the blank checks below only see
            // requests that got past the validator.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // The path grows only as far as its identifiers allow. A blank GsmKey leaves
                // "api/console/gsm/"; GsmKey "abc" with a blank SiteId stops at
                // "api/console/gsm/abc"; only with both set, e.g. "abc" and "42", does it reach
                // "api/console/gsm/abc/sites/42/converttrial". IsNullOrWhiteSpace treats null,
                // empty and spaces-only strings alike.
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    if (!string.IsNullOrWhiteSpace(request.SiteId))
                    {
                        requestUriBuilder.Append(@"/sites/");
                        requestUriBuilder.Append(request.SiteId);
                        requestUriBuilder.Append(@"/converttrial");
                    }
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the request as body. The fourth argument is false here, as it is in every
            // POST this class makes.
            return await UnityHttpClient.PostAsync<ConvertTrialGSMSiteRequest, ConvertTrialGSMSiteResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Create a new site under the GSM referenced by the GSM key in the url
        /// </summary>
        /// <param name="request">CreateGSMSiteRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>CreateGSMSiteResponse</returns>
        public async Task<CreateGSMSiteResponse> CreateGSMSiteAsync(CreateGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same validate-then-token order as every other operation.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // With GsmKey "abc" the POST target is "api/console/gsm/abc/sites"; a blank key
                // leaves only the prefix and its trailing slash, and the request is still sent to
                // that shorter path.
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // The site details travel in the POST body; the path names only the parent GSM.
            return await UnityHttpClient.PostAsync<CreateGSMSiteRequest, CreateGSMSiteResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Create a new site group under the site referenced by the IDs in the url
        /// </summary>
        /// <param name="request">CreateGSMSiteGroupRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>CreateGSMSiteGroupResponse</returns>
        public async Task<CreateGSMSiteGroupResponse> CreateGSMSiteGroupAsync(CreateGSMSiteGroupRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation precedes both the token request and the path building.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is tested; SiteId is appended whatever it holds, so a null SiteId
                // gives "api/console/gsm/abc/sites//groups/". The finished path ends in a slash:
                // GsmKey "abc" and SiteId "42" give "api/console/gsm/abc/sites/42/groups/".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append("/groups/");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the new group's details in the body and the owning site in the path.
            return await UnityHttpClient.PostAsync<CreateGSMSiteGroupRequest, CreateGSMSiteGroupResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Deactivates a GSM Site
        /// </summary>
        /// <param name="request">DeactivateGSMSiteRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>DeactivateGSMSiteResponse</returns>
        public async Task<DeactivateGSMSiteResponse> DeactivateGSMSiteAsync(DeactivateGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation runs first; the nested blank checks below then decide how much of the
            // path is built.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Nested checks as in ConvertTrialGSMSiteAsync: GsmKey "abc" and SiteId "42" give
                // "api/console/gsm/abc/sites/42/deactivate", while a blank SiteId stops the path
                // at "api/console/gsm/abc".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    if (!string.IsNullOrWhiteSpace(request.SiteId))
                    {
                        requestUriBuilder.Append(@"/sites/");
                        requestUriBuilder.Append(request.SiteId);
                        requestUriBuilder.Append(@"/deactivate");
                    }
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the request as body, even though the site is already named in the path.
            return await UnityHttpClient.PostAsync<DeactivateGSMSiteRequest, DeactivateGSMSiteResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Deletes a site group by id
        /// </summary>
        /// <param name="request">DeleteGSMSiteGroupRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>DeleteGSMSiteGroupResponse</returns>
        public async Task<DeleteGSMSiteGroupResponse> DeleteGSMSiteGroupAsync(DeleteGSMSiteGroupRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token; the DELETE below sends no body, so every input the
            // server needs must end up in the path or query.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // GsmKey decides whether SiteId and GroupId are appended at all; inside that block
                // neither is checked, so a null one becomes an empty segment. GsmKey "abc", SiteId
                // "42" and GroupId "5" give "api/console/gsm/abc/sites/42/groups/5".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/groups/");
                    requestUriBuilder.Append(request.GroupId);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // The replacement group id can only travel as a query parameter, because DeleteAsync
            // takes no body; it is left out when blank. With NewGroupId "7" the URI gets a
            // newGroupId parameter of "7" on top of the path built above.
            if (!string.IsNullOrWhiteSpace(request.NewGroupId))
            {
                requestUri.AddParameter("newGroupId", request.NewGroupId);
            }
            // The request object is not passed, so any field not placed in the path or query above
            // never reaches the server.
            return await UnityHttpClient.DeleteAsync<DeleteGSMSiteGroupResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Edit GSM Site
        /// </summary>
        /// <param name="request">EditGSMSiteRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>EditGSMSiteResponse</returns>
        public async Task<EditGSMSiteResponse> EditGSMSiteAsync(EditGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Same validate-then-token order as the other operations.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // If SiteId is blank the PUT goes to the bare GSM path "api/console/gsm/abc"
                // instead of "api/console/gsm/abc/sites/42"; if GsmKey is blank it goes to
                // "api/console/gsm/".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    if (!string.IsNullOrWhiteSpace(request.SiteId))
                    {
                        requestUriBuilder.Append(@"/sites/");
                        requestUriBuilder.Append(request.SiteId);
                    }
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // PUT with the edited site fields in the body.
            return await UnityHttpClient.PutAsync<EditGSMSiteRequest, EditGSMSiteResponse>(requestUri.ToString(), request, accessToken, cancellationToken);
        }
        /// <summary>
        /// Modifies a site group
        /// </summary>
        /// <param name="request">EditGSMSiteGroupRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>EditGSMSiteGroupResponse</returns>
        public async Task<EditGSMSiteGroupResponse> EditGSMSiteGroupAsync(EditGSMSiteGroupRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the path below is then built from three identifiers.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked; SiteId and GroupId are appended as they are. GsmKey
                // "abc", SiteId "42" and GroupId "5" give "api/console/gsm/abc/sites/42/groups/5",
                // the same path GetGSMSiteGroupAsync and DeleteGSMSiteGroupAsync use with other
                // HTTP verbs.
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/groups/");
                    requestUriBuilder.Append(request.GroupId);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // PUT with the request as body; the path identifies the group being changed.
            return await UnityHttpClient.PutAsync<EditGSMSiteGroupRequest, EditGSMSiteGroupResponse>(requestUri.ToString(), request, accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a single GSM Admin
        /// </summary>
        /// <param name="request">GetGSMAdminRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMAdminResponse</returns>
        public async Task<GetGSMAdminResponse> GetGSMAdminAsync(GetGSMAdminRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then a fresh token for this call.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append("/");
                // For GsmKey "abc" and UserId "u1" the path is "api/console/gsm/abc/admins/u1".
                // UserId is not checked, so a null one leaves the path ending in "admins/".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append("/admins/");
                    requestUriBuilder.Append(request.UserId);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // GET without a body: every input the server sees is in the path built above.
            return await UnityHttpClient.GetAsync<GetGSMAdminResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of GSM Admins
        /// </summary>
        /// <param name="request">GetGSMAdminsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMAdminsResponse</returns>
        public async Task<GetGSMAdminsResponse> GetGSMAdminsAsync(GetGSMAdminsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; this operation has no query parameters.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // GsmKey "abc" gives "api/console/gsm/abc/admins"; a blank key sends the GET to
                // the bare prefix "api/console/gsm/".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/admins");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMAdminsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a site group's endpoints
        /// </summary>
        /// <param name="request">GetGSMGroupEndpointsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMGroupEndpointsResponse</returns>
        public async Task<GetGSMGroupEndpointsResponse> GetGSMGroupEndpointsAsync(GetGSMGroupEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the paging and sorting options then become query parameters.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked before SiteId and GroupId are appended. GsmKey "abc",
                // SiteId "42", GroupId "5" give "api/console/gsm/abc/sites/42/groups/5/endpoints".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/groups/");
                    requestUriBuilder.Append(request.GroupId);
                    requestUriBuilder.Append(@"/endpoints");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // Each query parameter is added only when supplied: strings must be non-blank and the
            // nullable paging numbers must have a value. For Order "name", PageSize 50 and PageNr
            // 2, the parameters order, pageSize and pageNr are added and orderDirection is left
            // out.
            if (!string.IsNullOrWhiteSpace(request.Order))
            {
                requestUri.AddParameter("order", request.Order);
            }
            if (!string.IsNullOrWhiteSpace(request.OrderDirection))
            {
                requestUri.AddParameter("orderDirection", request.OrderDirection);
            }
            if (request.PageSize != null)
            {
                requestUri.AddParameter("pageSize", request.PageSize.Value.ToString());
            }
            if (request.PageNr != null)
            {
                requestUri.AddParameter("pageNr", request.PageNr.Value.ToString());
            }
            // GET with the path and whatever query parameters were added; no body is sent.
            return await UnityHttpClient.GetAsync<GetGSMGroupEndpointsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of GSM policies
        /// </summary>
        /// <param name="request">GetGSMPoliciesRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMPoliciesResponse</returns>
        public async Task<GetGSMPoliciesResponse> GetGSMPoliciesAsync(GetGSMPoliciesRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // GsmKey "abc" gives "api/console/gsm/abc/policies"; a blank key leaves just the
                // prefix.
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/policies");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMPoliciesResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a single GSM policy
        /// </summary>
        /// <param name="request">GetGSMPolicyRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMPolicyResponse</returns>
        public async Task<GetGSMPolicyResponse> GetGSMPolicyAsync(GetGSMPolicyRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the path then names one policy.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // GsmKey "abc" and PolicyId "p1" give "api/console/gsm/abc/policies/p1". PolicyId
                // is appended without a check, so a null one leaves a trailing "policies/".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/policies/");
                    requestUriBuilder.Append(request.PolicyId);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMPolicyResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a single GSM site admin
        /// </summary>
        /// <param name="request">GetGSMSiteAdminRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSiteAdminResponse</returns>
        public async Task<GetGSMSiteAdminResponse> GetGSMSiteAdminAsync(GetGSMSiteAdminRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", UserId "u1" give
                // "api/console/gsm/abc/sites/42/admins/u1".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/admins/");
                    requestUriBuilder.Append(request.UserId);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMSiteAdminResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of GSM site admins
        /// </summary>
        /// <param name="request">GetGSMSiteAdminsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSiteAdminsResponse</returns>
        public async Task<GetGSMSiteAdminsResponse> GetGSMSiteAdminsAsync(GetGSMSiteAdminsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the nested checks below then shape the path.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    // With both keys set the path is "api/console/gsm/abc/sites/42/admins". With a
                    // blank SiteId it stops at "api/console/gsm/abc", the same path
                    // GetGSMDetailsAsync requests, and the reply is still read as
                    // GetGSMSiteAdminsResponse.
                    if (!string.IsNullOrWhiteSpace(request.SiteId))
                    {
                        requestUriBuilder.Append(@"/sites/");
                        requestUriBuilder.Append(request.SiteId);
                        requestUriBuilder.Append(@"/admins");
                    }
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMSiteAdminsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns the SiteId referenced by a SiteKey
        /// </summary>
        /// <param name="request">LookupGSMSiteRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>LookupGSMSiteResponse</returns>
        public async Task<LookupGSMSiteResponse> LookupGSMSiteAsync(LookupGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append("/");
                // GsmKey "abc" and SiteKeycode "K" give "api/console/gsm/abc/lookupsite/K". The
                // key code goes into the path as it is; nothing here URL-encodes it.
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append("/lookupsite/");
                    requestUriBuilder.Append(request.SiteKeycode);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<LookupGSMSiteResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a single GSM site
        /// </summary>
        /// <param name="request">GetGSMSiteRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSiteResponse</returns>
        public async Task<GetGSMSiteResponse> GetGSMSiteAsync(GetGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the path then names one site.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // GsmKey "abc" and SiteId "42" give "api/console/gsm/abc/sites/42". SiteId is not
                // checked, so a null one leaves the path ending in "sites/".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMSiteResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a single site endpoint
        /// </summary>
        /// <param name="request">GetGSMSiteEndpointRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSiteEndpointResponse</returns>
        public async Task<GetGSMSiteEndpointResponse> GetGSMSiteEndpointAsync(GetGSMSiteEndpointRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // GsmKey "abc", SiteId "42", EndpointId "e1" give
                // "api/console/gsm/abc/sites/42/endpoints/e1"; only GsmKey is checked.
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(request.EndpointId);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMSiteEndpointResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of site endpoints
        /// </summary>
        /// <param name="request">GetGSMSiteEndpointsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSiteEndpointsResponse</returns>
        public async Task<GetGSMSiteEndpointsResponse> GetGSMSiteEndpointsAsync(GetGSMSiteEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the optional filters below then become query parameters.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // The path is appended without blank checks, so null identifiers become empty
            // segments. GsmKey "abc" and SiteId "42" give
            // "api/console/gsm/abc/sites/42/endpoints", the same path SetGroupEndpointsAsync uses
            // with PUT.
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/endpoints");

            requestUri.BaseUri = requestUriBuilder.ToString();
            // Filters follow the same rule as elsewhere: non-blank strings and nullable numbers
            // with a value are added, all others omitted. With only Type "x" and PageNr 1 set, the
            // query carries type and pageNr alone.
            if (!string.IsNullOrWhiteSpace(request.Type))
            {
                requestUri.AddParameter("type", request.Type);
            }
            if (!string.IsNullOrWhiteSpace(request.HostName))
            {
                requestUri.AddParameter("hostName", request.HostName);
            }
            if (!string.IsNullOrWhiteSpace(request.MachineId))
            {
                requestUri.AddParameter("machineId", request.MachineId);
            }
            if (!string.IsNullOrWhiteSpace(request.Order))
            {
                requestUri.AddParameter("order", request.Order);
            }
            if (!string.IsNullOrWhiteSpace(request.OrderDirection))
            {
                requestUri.AddParameter("orderDirection", request.OrderDirection);
            }
            if (request.PageSize != null)
            {
                requestUri.AddParameter("pageSize", request.PageSize.Value.ToString());
            }
            if (request.PageNr != null)
            {
                // Once the null check has passed, PageNr.ToString() on the nullable gives the same
                // text as PageNr.Value.ToString().
                requestUri.AddParameter("pageNr", request.PageNr.ToString());
            }
            return await UnityHttpClient.GetAsync<GetGSMSiteEndpointsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a single site group
        /// </summary>
        /// <param name="request">GetGSMSiteGroupRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSiteGroupResponse</returns>
        public async Task<GetGSMSiteGroupResponse> GetGSMSiteGroupAsync(GetGSMSiteGroupRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", GroupId "5" give
                // "api/console/gsm/abc/sites/42/groups/5".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/groups/");
                    requestUriBuilder.Append(request.GroupId);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMSiteGroupResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a site's groups
        /// </summary>
        /// <param name="request">GetGSMSiteGroupsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSiteGroupsResponse</returns>
        public async Task<GetGSMSiteGroupsResponse> GetGSMSiteGroupsAsync(GetGSMSiteGroupsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; no query parameters follow.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // Appended without blank checks: GsmKey "abc" and SiteId "42" give
            // "api/console/gsm/abc/sites/42/groups", and a null identifier becomes an empty
            // segment.
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/groups");

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMSiteGroupsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of site policies
        /// </summary>
        /// <param name="request">GetGSMSitePoliciesRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSitePoliciesResponse</returns>
        public async Task<GetGSMSitePoliciesResponse> GetGSMSitePoliciesAsync(GetGSMSitePoliciesRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // Appended without blank checks: GsmKey "abc" and SiteId "42" give
            // "api/console/gsm/abc/sites/42/policies".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/policies");

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMSitePoliciesResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns specified site policy, if belonging to site
        /// </summary>
        /// <param name="request">GetGSMSitePolicyRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSitePolicyResponse</returns>
        public async Task<GetGSMSitePolicyResponse> GetGSMSitePolicyAsync(GetGSMSitePolicyRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the path then names one policy of one site.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", PolicyId "p1" give
                // "api/console/gsm/abc/sites/42/policies/p1".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/policies/");
                    requestUriBuilder.Append(request.PolicyId);
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMSitePolicyResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of GSM child sites
        /// </summary>
        /// <param name="request">GetGSMSitesRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSitesResponse</returns>
        public async Task<GetGSMSitesResponse> GetGSMSitesAsync(GetGSMSitesRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // GsmKey "abc" gives "api/console/gsm/abc/sites", the same path CreateGSMSiteAsync
                // posts to; only the HTTP verb tells them apart.
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetGSMSitesResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Move endpoints between groups and policies
        /// </summary>
        /// <param name="request">SetGroupEndpointsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>SetGroupEndpointsResponse</returns>
        public async Task<SetGroupEndpointsResponse> SetGroupEndpointsAsync(SetGroupEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the endpoint moves themselves travel in the PUT body.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // GsmKey "abc" and SiteId "42" give "api/console/gsm/abc/sites/42/endpoints";
                // SiteId is not checked.
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/endpoints");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // PUT with the request as body; the group and policy targets are read from that body,
            // since the path names only the site.
            return await UnityHttpClient.PutAsync<SetGroupEndpointsRequest, SetGroupEndpointsResponse>(requestUri.ToString(), request, accessToken, cancellationToken);
        }
        /// <summary>
        /// Changes policy for endpoints
        /// </summary>
        /// <param name="request">SetPolicyEndpointsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>SetPolicyEndpointsResponse</returns>
        public async Task<SetPolicyEndpointsResponse> SetPolicyEndpointsAsync(SetPolicyEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // The two appends join to "/endpoints/policy", so GsmKey "abc" and SiteId "42"
                // give "api/console/gsm/abc/sites/42/endpoints/policy".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(@"policy");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // PUT with the request as body; which endpoints change is carried there, not in the
            // path.
            return await UnityHttpClient.PutAsync<SetPolicyEndpointsRequest, SetPolicyEndpointsResponse>(requestUri.ToString(), request, accessToken, cancellationToken);
        }
        /// <summary>
        /// Changes policy for all group endpoints
        /// </summary>
        /// <param name="request">SetPolicyGroupEndpointsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>SetPolicyGroupEndpointsResponse</returns>
        public async Task<SetPolicyGroupEndpointsResponse> SetPolicyGroupEndpointsAsync(SetPolicyGroupEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the path then names a site and a group.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", GroupId "5" give
                // "api/console/gsm/abc/sites/42/groups/5/endpoints/policy".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/groups/");
                    requestUriBuilder.Append(request.GroupId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(@"policy");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // PUT with the request as body, applied to the group named in the path.
            return await UnityHttpClient.PutAsync<SetPolicyGroupEndpointsRequest, SetPolicyGroupEndpointsResponse>(requestUri.ToString(), request, accessToken, cancellationToken);
        }
        /// <summary>
        /// Suspends a GSM Site
        /// </summary>
        /// <param name="request">SuspendGSMSiteRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>SuspendGSMSiteResponse</returns>
        public async Task<SuspendGSMSiteResponse> SuspendGSMSiteAsync(SuspendGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Nested checks as in DeactivateGSMSiteAsync: both keys give
                // "api/console/gsm/abc/sites/42/suspend", while a blank SiteId leaves the POST
                // aimed at "api/console/gsm/abc".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    if (!string.IsNullOrWhiteSpace(request.SiteId))
                    {
                        requestUriBuilder.Append(@"/sites/");
                        requestUriBuilder.Append(request.SiteId);
                        requestUriBuilder.Append(@"/suspend");
                    }
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the request as body and the same false flag used by every POST here.
            return await UnityHttpClient.PostAsync<SuspendGSMSiteRequest, SuspendGSMSiteResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Reactivates a deactivated or suspended GSM Site
        /// </summary>
        /// <param name="request">ResumeGSMSiteRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>ResumeGSMSiteResponse</returns>
        public async Task<ResumeGSMSiteResponse> ResumeGSMSiteAsync(ResumeGSMSiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Nested checks again: both keys give "api/console/gsm/abc/sites/42/resume"; a
                // blank GsmKey leaves "api/console/gsm/".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    if (!string.IsNullOrWhiteSpace(request.SiteId))
                    {
                        requestUriBuilder.Append(@"/sites/");
                        requestUriBuilder.Append(request.SiteId);
                        requestUriBuilder.Append(@"/resume");
                    }
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the request as body.
            return await UnityHttpClient.PostAsync<ResumeGSMSiteRequest, ResumeGSMSiteResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Returns a list of commands
        /// </summary>
        /// <param name="request">GetCommandsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetCommandsResponse</returns>
        public async Task<GetCommandsResponse> GetCommandsAsync(GetCommandsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; a long list of optional filters follows.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc" and SiteId "42" give
                // "api/console/gsm/abc/sites/42/commands".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/commands");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // The endpoint filter is a query parameter here, unlike GetEndpointCommandsAsync where
            // the endpoint id sits in the path. Parameter names in this method are all lower case,
            // such as "endpointid" and "pagesize".
            if (!string.IsNullOrWhiteSpace(request.EndpointId))
            {
                requestUri.AddParameter("endpointid", request.EndpointId);
            }
            if (!string.IsNullOrWhiteSpace(request.Command))
            {
                requestUri.AddParameter("command", request.Command);
            }
            if (!string.IsNullOrWhiteSpace(request.CommandState))
            {
                requestUri.AddParameter("commandstate", request.CommandState);
            }
            // Dates go through UrlEncode before being added; for a DateTime value that yields
            // encoded UTC round-trip text, so the server receives a time independent of the
            // caller's zone.
            if (request.StartDate != null)
            {
                requestUri.AddParameter("startdate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("enddate", UrlEncode(request.EndDate));
            }
            if (!string.IsNullOrWhiteSpace(request.Order))
            {
                requestUri.AddParameter("order", request.Order);
            }
            if (!string.IsNullOrWhiteSpace(request.OrderDirection))
            {
                requestUri.AddParameter("orderdirection", request.OrderDirection);
            }
            // Paging values are added only when they have a value; e.g. PageSize 25 gives pagesize
            // "25", and a null PageNr leaves pagenr out.
            if (request.PageSize != null)
            {
                requestUri.AddParameter("pagesize", request.PageSize.Value.ToString());
            }
            if (request.PageNr != null)
            {
                requestUri.AddParameter("pagenr", request.PageNr.Value.ToString());
            }
            // GET with the path and the collected filters; no body.
            return await UnityHttpClient.GetAsync<GetCommandsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of commands for the specified endpoint
        /// </summary>
        /// <param name="request">GetEndpointCommandsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetEndpointCommandsResponse</returns>
        public async Task<GetEndpointCommandsResponse> GetEndpointCommandsAsync(GetEndpointCommandsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", EndpointId "e1" give
                // "api/console/gsm/abc/sites/42/endpoints/e1/commands".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(request.EndpointId);
                    requestUriBuilder.Append(@"/commands");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // Same filters as GetCommandsAsync minus the endpoint id, which is already in the
            // path; names stay lower case.
            if (!string.IsNullOrWhiteSpace(request.Command))
            {
                requestUri.AddParameter("command", request.Command);
            }
            if (!string.IsNullOrWhiteSpace(request.CommandState))
            {
                requestUri.AddParameter("commandstate", request.CommandState);
            }
            // Start and end dates are encoded by UrlEncode only when present, so either bound can
            // be left open.
            if (request.StartDate != null)
            {
                requestUri.AddParameter("startdate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("enddate", UrlEncode(request.EndDate));
            }
            if (!string.IsNullOrWhiteSpace(request.Order))
            {
                requestUri.AddParameter("order", request.Order);
            }
            if (!string.IsNullOrWhiteSpace(request.OrderDirection))
            {
                requestUri.AddParameter("orderdirection", request.OrderDirection);
            }
            if (request.PageSize != null)
            {
                requestUri.AddParameter("pagesize", request.PageSize.Value.ToString());
            }
            if (request.PageNr != null)
            {
                requestUri.AddParameter("pagenr", request.PageNr.Value.ToString());
            }
            // GET with path and filters; no body.
            return await UnityHttpClient.GetAsync<GetEndpointCommandsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of commands for all endpoints in the group
        /// </summary>
        /// <param name="request">GetGroupCommandsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGroupCommandsResponse</returns>
        public async Task<GetGroupCommandsResponse> GetGroupCommandsAsync(GetGroupCommandsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", GroupId "5" give
                // "api/console/gsm/abc/sites/42/groups/5/commands".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/groups/");
                    requestUriBuilder.Append(request.GroupId);
                    requestUriBuilder.Append(@"/commands");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // Same lower-case filter set as GetEndpointCommandsAsync; each is added only when
            // non-blank or, for dates and paging numbers, non-null.
            if (!string.IsNullOrWhiteSpace(request.Command))
            {
                requestUri.AddParameter("command", request.Command);
            }
            if (!string.IsNullOrWhiteSpace(request.CommandState))
            {
                requestUri.AddParameter("commandstate", request.CommandState);
            }
            if (request.StartDate != null)
            {
                requestUri.AddParameter("startdate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("enddate", UrlEncode(request.EndDate));
            }
            if (!string.IsNullOrWhiteSpace(request.Order))
            {
                requestUri.AddParameter("order", request.Order);
            }
            if (!string.IsNullOrWhiteSpace(request.OrderDirection))
            {
                requestUri.AddParameter("orderdirection", request.OrderDirection);
            }
            if (request.PageSize != null)
            {
                requestUri.AddParameter("pagesize", request.PageSize.Value.ToString());
            }
            if (request.PageNr != null)
            {
                requestUri.AddParameter("pagenr", request.PageNr.Value.ToString());
            }
            // GET with path and filters; no body.
            return await UnityHttpClient.GetAsync<GetGroupCommandsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Send an new endpoint command
        /// </summary>
        /// <param name="request">SendEndpointCommandRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>SendEndpointCommandResponse</returns>
        public async Task<SendEndpointCommandResponse> SendEndpointCommandAsync(SendEndpointCommandRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the command and its target endpoints travel in the POST body.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // The appends join to "/endpoints/commands": GsmKey "abc" and SiteId "42" give
                // "api/console/gsm/abc/sites/42/endpoints/commands".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(@"commands");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the request as body; the path names only the site.
            return await UnityHttpClient.PostAsync<SendEndpointCommandRequest, SendEndpointCommandResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Send an endpoint command to all of a group's endpoints
        /// </summary>
        /// <param name="request">SendGroupEndpointsCommandRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>SendGroupEndpointsCommandResponse</returns>
        public async Task<SendGroupEndpointsCommandResponse> SendGroupEndpointsCommandAsync(SendGroupEndpointsCommandRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", GroupId "5" give
                // "api/console/gsm/abc/sites/42/groups/5/endpoints/commands".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/groups/");
                    requestUriBuilder.Append(request.GroupId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(@"commands");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the request as body, sent to the group named in the path.
            return await UnityHttpClient.PostAsync<SendGroupEndpointsCommandRequest, SendGroupEndpointsCommandResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Deactivate endpoint(s)
        /// </summary>
        /// <param name="request">DeactivateEndpointsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>DeactivateEndpointsResponse</returns>
        public async Task<DeactivateEndpointsResponse> DeactivateEndpointsAsync(DeactivateEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // The appends join to "/endpoints/deactivate": GsmKey "abc" and SiteId "42" give
                // "api/console/gsm/abc/sites/42/endpoints/deactivate".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(@"deactivate");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // The first type argument is ReOrDeactivateEndpointsRequest while the parameter is a
            // DeactivateEndpointsRequest, so this call compiles only because the latter converts
            // implicitly to the former; ReactivateEndpointsAsync posts through the same body type.
            return await UnityHttpClient.PostAsync<ReOrDeactivateEndpointsRequest, DeactivateEndpointsResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Reactivate endpoint(s)
        /// </summary>
        /// <param name="request">ReactivateEndpointsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>ReactivateEndpointsResponse</returns>
        public async Task<ReactivateEndpointsResponse> ReactivateEndpointsAsync(ReactivateEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Same shape as the deactivate path, ending in "/endpoints/reactivate": GsmKey
                // "abc" and SiteId "42" give "api/console/gsm/abc/sites/42/endpoints/reactivate".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(@"reactivate");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST typed with the same ReOrDeactivateEndpointsRequest body type as
            // DeactivateEndpointsAsync; only the path and response type differ.
            return await UnityHttpClient.PostAsync<ReOrDeactivateEndpointsRequest, ReactivateEndpointsResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Mass deactivate endpoint(s)
        /// </summary>
        /// <param name="request">DeactivateGroupEndpointsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>DeactivateGroupEndpointsResponse</returns>
        public async Task<DeactivateGroupEndpointsResponse> DeactivateGroupEndpointsAsync(DeactivateGroupEndpointsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", GroupId "5" give
                // "api/console/gsm/abc/sites/42/groups/5/endpoints/deactivate".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/groups/");
                    requestUriBuilder.Append(request.GroupId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(@"deactivate");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the request as body, acting on the group named in the path.
            return await UnityHttpClient.PostAsync<DeactivateGroupEndpointsRequest, DeactivateGroupEndpointsResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// GSM Admin Request
        /// </summary>
        /// <param name="request">AddAdminRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>AddAdminResponse</returns>
        public async Task<AddAdminResponse> AddAdminAsync(AddAdminRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
            // Uses the access prefix instead of EXTENSIONURI. A blank GsmKey leaves
            // "api/console/access/gsm/", and the POST is still sent there.
            requestUriBuilder.Append(CONSOLEACCESSEXTENSIONURI);
            requestUriBuilder.Append(@"/");
            if (!string.IsNullOrWhiteSpace(request.GsmKey))
            {
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/addadminrequest");
            }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the request as body; the details of the admin being requested are carried
            // there.
            return await UnityHttpClient.PostAsync<AddAdminRequest, AddAdminResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Get admin request status
        /// </summary>
        /// <param name="request">AddAdminStatusRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>AddAdminStatusResponse</returns>
        public async Task<AddAdminStatusResponse> AddAdminStatusAsync(AddAdminStatusRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the two email filters become query parameters.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
            // Access prefix again: GsmKey "abc" gives "api/console/access/gsm/abc/addadminstatus".
            requestUriBuilder.Append(CONSOLEACCESSEXTENSIONURI);
            requestUriBuilder.Append(@"/");
            if (!string.IsNullOrWhiteSpace(request.GsmKey))
            {
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/addadminstatus");
            }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // Each email is added only when non-blank, under the names "UserEmail" and
            // "ConfirmEmail" exactly as written; neither is passed through UrlEncode here.
            if (!string.IsNullOrWhiteSpace(request.UserEmail))
            {
                requestUri.AddParameter("UserEmail", request.UserEmail);
            }
            if (!string.IsNullOrWhiteSpace(request.ConfirmEmail))
            {
                requestUri.AddParameter("ConfirmEmail", request.ConfirmEmail);
            }
            // GET with the path and any email parameters; no body.
            return await UnityHttpClient.GetAsync<AddAdminStatusResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// List threats over a specified time period
        /// </summary>
        /// <param name="request">GetThreatHistorySiteRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetThreatHistorySiteResponse</returns>
        public async Task<GetThreatHistorySiteResponse> GetThreatHistorySiteAsync(GetThreatHistorySiteRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc" and SiteId "42" give
                // "api/console/gsm/abc/sites/42/threathistory".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/threathistory");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // The threat history methods use capitalised parameter names ("StartDate",
            // "PageSize"), unlike the lower-case names of the command methods. Dates pass through
            // UrlEncode, which for a DateTime value sends encoded UTC round-trip text.
            if (request.StartDate != null)
            {
                requestUri.AddParameter("StartDate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("EndDate", UrlEncode(request.EndDate));
            }
            // ReturnedInfo is forwarded as given when non-blank; paging numbers are added only
            // when they have a value.
            if (!string.IsNullOrWhiteSpace(request.ReturnedInfo))
            {
                requestUri.AddParameter("ReturnedInfo", request.ReturnedInfo);
            }
            if (request.PageSize != null)
            {
                requestUri.AddParameter("PageSize", request.PageSize.Value.ToString());
            }
            if (request.PageNr != null)
            {
                requestUri.AddParameter("PageNr", request.PageNr.Value.ToString());
            }
            // GET with path and parameters; no body.
            return await UnityHttpClient.GetAsync<GetThreatHistorySiteResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// List group threats over a specified time period
        /// </summary>
        /// <param name="request">GetThreatHistoryGroupRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetThreatHistoryGroupResponse</returns>
        public async Task<GetThreatHistoryGroupResponse> GetThreatHistoryGroupAsync(GetThreatHistoryGroupRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", GroupId "5" give
                // "api/console/gsm/abc/sites/42/groups/5/threathistory".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/groups/");
                    requestUriBuilder.Append(request.GroupId);
                    requestUriBuilder.Append(@"/threathistory");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // Same parameter set and capitalised names as GetThreatHistorySiteAsync; each is
            // skipped when null or blank.
            if (request.StartDate != null)
            {
                requestUri.AddParameter("StartDate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("EndDate", UrlEncode(request.EndDate));
            }
            if (!string.IsNullOrWhiteSpace(request.ReturnedInfo))
            {
                requestUri.AddParameter("ReturnedInfo", request.ReturnedInfo);
            }
            if (request.PageSize != null)
            {
                requestUri.AddParameter("PageSize", request.PageSize.Value.ToString());
            }
            if (request.PageNr != null)
            {
                requestUri.AddParameter("PageNr", request.PageNr.Value.ToString());
            }
            // GET with path and parameters; no body.
            return await UnityHttpClient.GetAsync<GetThreatHistoryGroupResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// List single endpoint threats over a specified time period
        /// </summary>
        /// <param name="request">GetThreatHistoryEndpointRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetThreatHistoryEndpointResponse</returns>
        public async Task<GetThreatHistoryEndpointResponse> GetThreatHistoryEndpointAsync(GetThreatHistoryEndpointRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
                // Only GsmKey is checked. GsmKey "abc", SiteId "42", EndpointId "e1" give
                // "api/console/gsm/abc/sites/42/endpoints/e1/threathistory".
                if (!string.IsNullOrWhiteSpace(request.GsmKey))
                {
                    requestUriBuilder.Append(request.GsmKey);
                    requestUriBuilder.Append(@"/sites/");
                    requestUriBuilder.Append(request.SiteId);
                    requestUriBuilder.Append(@"/endpoints/");
                    requestUriBuilder.Append(request.EndpointId);
                    requestUriBuilder.Append(@"/threathistory");
                }

            requestUri.BaseUri = requestUriBuilder.ToString();
            // Same optional date, ReturnedInfo and paging parameters as the site and group
            // variants, under the same capitalised names.
            if (request.StartDate != null)
            {
                requestUri.AddParameter("StartDate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("EndDate", UrlEncode(request.EndDate));
            }
            if (!string.IsNullOrWhiteSpace(request.ReturnedInfo))
            {
                requestUri.AddParameter("ReturnedInfo", request.ReturnedInfo);
            }
            if (request.PageSize != null)
            {
                requestUri.AddParameter("PageSize", request.PageSize.Value.ToString());
            }
            if (request.PageNr != null)
            {
                requestUri.AddParameter("PageNr", request.PageNr.Value.ToString());
            }
            // GET with path and parameters; no body.
            return await UnityHttpClient.GetAsync<GetThreatHistoryEndpointResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns GSM details such as total license count
        /// </summary>
        /// <param name="request">GetGSMDetailsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMDetailsResponse</returns>
        public async Task<GetGSMDetailsResponse> GetGSMDetailsAsync(GetGSMDetailsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // The key is appended with no blank check, giving "api/console/gsm/abc" for GsmKey
            // "abc"; a null key appends nothing and leaves "api/console/gsm/".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // GET on the bare GSM path; no query and no body.
            return await UnityHttpClient.GetAsync<GetGSMDetailsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// GSM SSO Token request
        /// </summary>
        /// <param name="request">GetGSMSSOTokenRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSSOTokenResponse</returns>
        public async Task<GetGSMSSOTokenResponse> GetGSMSSOTokenAsync(GetGSMSSOTokenRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank check: GsmKey "abc" gives "api/console/gsm/abc/webconsoleurl", and a null
            // key yields "api/console/gsm//webconsoleurl".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append("/webconsoleurl");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // GET; the reply is read as GetGSMSSOTokenResponse.
            return await UnityHttpClient.GetAsync<GetGSMSSOTokenResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Site SSO Token request
        /// </summary>
        /// <param name="request">GetGSMSiteSSOTokenRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetGSMSiteSSOTokenResponse</returns>
        public async Task<GetGSMSiteSSOTokenResponse> GetGSMSiteSSOTokenAsync(GetGSMSiteSSOTokenRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank checks: GsmKey "abc" and SiteId "42" give
            // "api/console/gsm/abc/sites/42/webconsoleurl".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append("/webconsoleurl");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // GET; the reply is read as GetGSMSiteSSOTokenResponse.
            return await UnityHttpClient.GetAsync<GetGSMSiteSSOTokenResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of DNS Protection Categories
        /// </summary>
        /// <param name="request">GetDNSPCategoriesRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPCategoriesResponse</returns>
        public async Task<GetDNSPCategoriesResponse> GetDNSPCategoriesAsync(GetDNSPCategoriesRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank check: GsmKey "abc" gives "api/console/gsm/abc/dnsp/categories".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/dnsp/categories");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetDNSPCategoriesResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of GSM DNS protection policies
        /// </summary>
        /// <param name="request">GetDNSPGlobalPoliciesRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPGlobalPoliciesResponse</returns>
        public async Task<GetDNSPGlobalPoliciesResponse> GetDNSPGlobalPoliciesAsync(GetDNSPGlobalPoliciesRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank check: GsmKey "abc" gives "api/console/gsm/abc/dnsp/policies".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/dnsp/policies");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetDNSPGlobalPoliciesResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of GSM DNS protection policies
        /// </summary>
        /// <param name="request">GetDNSPGlobalPolicyRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPGlobalPoliciesResponse</returns>
        public async Task<GetDNSPGlobalPoliciesResponse> GetDNSPGlobalPolicyAsync(GetDNSPGlobalPolicyRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank checks: GsmKey "abc" and DNSPolicyId "d1" give
            // "api/console/gsm/abc/dnsp/policies/d1".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/dnsp/policies/");
                requestUriBuilder.Append(request.DNSPolicyId);
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // The reply is read into GetDNSPGlobalPoliciesResponse, the same type
            // GetDNSPGlobalPoliciesAsync returns, and that is the type this method hands to its
            // caller.
            return await UnityHttpClient.GetAsync<GetDNSPGlobalPoliciesResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of DNS Protection Policy Mappings for a site
        /// </summary>
        /// <param name="request">GetDNSPPolicyMappingsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPPolicyMappingsResponse</returns>
        public async Task<GetDNSPPolicyMappingsResponse> GetDNSPPolicyMappingsAsync(GetDNSPPolicyMappingsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank checks: GsmKey "abc" and SiteId "42" give
            // "api/console/gsm/abc/sites/42/dnsp/mappings".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/dnsp/mappings");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetDNSPPolicyMappingsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Returns a list of DNS Protection Policy Mappings for a site
        /// </summary>
        /// <param name="request">GetDNSPPolicyMappingRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPPolicyMappingsResponse</returns>
        public async Task<GetDNSPPolicyMappingsResponse> GetDNSPPolicyMappingAsync(GetDNSPPolicyMappingRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank checks: GsmKey "abc", SiteId "42", MappingId "m1" give
            // "api/console/gsm/abc/sites/42/dnsp/mappings/m1", the path also used by the edit and
            // delete mapping methods.
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/dnsp/mappings/");
                requestUriBuilder.Append(request.MappingId);
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // The reply is read into GetDNSPPolicyMappingsResponse, the same type the list variant
            // returns.
            return await UnityHttpClient.GetAsync<GetDNSPPolicyMappingsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Creates a new DNS site mapping
        /// </summary>
        /// <param name="request">CreateDNSPPolicyMappingRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>CreateDNSPPolicyMappingResponse</returns>
        public async Task<CreateDNSPPolicyMappingResponse> CreateDNSPPolicyMappingAsync(CreateDNSPPolicyMappingRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank checks; the path ends in a slash: GsmKey "abc" and SiteId "42" give
            // "api/console/gsm/abc/sites/42/dnsp/mappings/".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/dnsp/mappings/");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // POST with the new mapping in the body and the same false flag as the other POSTs.
            return await UnityHttpClient.PostAsync<CreateDNSPPolicyMappingRequest, CreateDNSPPolicyMappingResponse>(requestUri.ToString(), request, accessToken, false, cancellationToken);
        }
        /// <summary>
        /// Edits an existing site DNS mapping
        /// </summary>
        /// <param name="request">EditDNSPPolicyMappingRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>EditDNSPPolicyMappingResponse</returns>
        public async Task<EditDNSPPolicyMappingResponse> EditDNSPPolicyMappingAsync(EditDNSPPolicyMappingRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // Same path as GetDNSPPolicyMappingAsync and DeleteDNSPPolicyMappingAsync; here it is
            // sent as PUT.
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/dnsp/mappings/");
                requestUriBuilder.Append(request.MappingId);
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // PUT with the edited mapping as body.
            return await UnityHttpClient.PutAsync<EditDNSPPolicyMappingRequest, EditDNSPPolicyMappingResponse>(requestUri.ToString(), request, accessToken, cancellationToken);
        }
        /// <summary>
        /// Deletes a site DNS mapping
        /// </summary>
        /// <param name="request">DeleteDNSPPolicyMappingRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>DeleteDNSPPolicyMappingResponse</returns>
        public async Task<DeleteDNSPPolicyMappingResponse> DeleteDNSPPolicyMappingAsync(DeleteDNSPPolicyMappingRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // Same path as the get and edit mapping methods; the DELETE verb alone makes this a
            // removal.
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/dnsp/mappings/");
                requestUriBuilder.Append(request.MappingId);
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // DELETE without a body; MappingId in the path is the only thing naming what to
            // remove.
            return await UnityHttpClient.DeleteAsync<DeleteDNSPPolicyMappingResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Factory for the Lazy field, so under its thread-safe mode it runs once per instance. It
        /// reads the SDK client's user agent at that moment, so the string in effect at the first
        /// request is used for the life of this object.
        /// </summary>
        private IUnityAPIHttpClient InitializeUnityHttpClient()
        {
            return new UnityAPIHttpClient(_apiServerBaseUri, _sdkClient.UserAgentString);
        }
        /// <summary>
        /// Turns a query value into URL-encoded text; being generic, it serves DateTime values and
        /// any other type through one helper. Every caller in this class checks the value against
        /// null before calling it.
        /// </summary>
        private string UrlEncode<T>(T value)
        {
            // A null value is cast to string, still null, and passed to WebUtility.UrlEncode; no
            // caller in this class reaches this branch, since each guards with a null check first.
            if (value == null)
            {
                return WebUtility.UrlEncode(value as string);
            }
            else if (value is DateTime?)
            {
                // The null case was handled above, so this nullable is known to hold a value and
                // .Value below cannot throw.
                var convertDate = value as DateTime?;
                // ToUniversalTime converts Local and Unspecified kinds from the machine's local
                // time zone and leaves Utc values unchanged, so an Unspecified value that already
                // means UTC gets shifted by the local offset.
                var utcDate = convertDate.Value.ToUniversalTime();
                // The "O" pattern is the round-trip format: for a Utc value it writes date, 'T',
                // time with seven fractional digits and a trailing 'Z'. WebUtility.UrlEncode then
                // turns each colon into %3A so the text stays one query value.
                return WebUtility.UrlEncode(utcDate.ToString("O"));
            }
            // Any other non-null value, such as a date already held as a string, is encoded from
            // its ToString text; WebUtility.UrlEncode turns spaces into '+'.
            return WebUtility.UrlEncode(value.ToString());
        }
        /// <summary>
        /// Get Block Reasons
        /// </summary>
        /// <param name="request">GetDNSPBlockReasonsRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPBlockReasonsResponse</returns>
        public async Task<GetDNSPBlockReasonsResponse> GetDNSPBlockReasonsAsync(GetDNSPBlockReasonsRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank check: GsmKey "abc" gives "api/console/gsm/abc/dnsp/blockreasons".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/dnsp/blockreasons");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            return await UnityHttpClient.GetAsync<GetDNSPBlockReasonsResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Get GSM DNS protection traffic summary
        /// </summary>
        /// <param name="request">GetDNSPGSMTrafficSummaryRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPGSMTrafficSummaryResponse</returns>
        public async Task<GetDNSPGSMTrafficSummaryResponse> GetDNSPGSMTrafficSummaryAsync(GetDNSPGSMTrafficSummaryRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first; the optional date range becomes query parameters.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank check: GsmKey "abc" gives "api/console/gsm/abc/dnsp/trafficsummary", the
            // GSM-wide counterpart of the site summary below.
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/dnsp/trafficsummary");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // Either date may be omitted; a present one is sent as UrlEncode text under
            // "StartDate" or "EndDate".
            if (request.StartDate != null)
            {
                requestUri.AddParameter("StartDate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("EndDate", UrlEncode(request.EndDate));
            }
            return await UnityHttpClient.GetAsync<GetDNSPGSMTrafficSummaryResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Get GSM sites DNS protection traffic summary
        /// </summary>
        /// <param name="request">GetDNSPGSMSiteTrafficSummaryRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPGSMSiteTrafficSummaryResponse</returns>
        public async Task<GetDNSPGSMSiteTrafficSummaryResponse> GetDNSPGSMSiteTrafficSummaryAsync(GetDNSPGSMSiteTrafficSummaryRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank checks: GsmKey "abc" and SiteId "42" give
            // "api/console/gsm/abc/sites/42/dnsp/trafficsummary".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/dnsp/trafficsummary");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // Same optional date pair as the GSM-wide summary, each added only when non-null.
            if (request.StartDate != null)
            {
                requestUri.AddParameter("StartDate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("EndDate", UrlEncode(request.EndDate));
            }
            return await UnityHttpClient.GetAsync<GetDNSPGSMSiteTrafficSummaryResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Get GSM site DNS protection blocked traffic
        /// </summary>
        /// <param name="request">GetDNSPGSMSiteBlockedTrafficRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPGSMSiteBlockedTrafficResponse</returns>
        public async Task<GetDNSPGSMSiteBlockedTrafficResponse> GetDNSPGSMSiteBlockedTrafficAsync(GetDNSPGSMSiteBlockedTrafficRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank checks: GsmKey "abc" and SiteId "42" give
            // "api/console/gsm/abc/sites/42/dnsp/blockedtraffic".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/dnsp/blockedtraffic");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            if (request.StartDate != null)
            {
                requestUri.AddParameter("StartDate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("EndDate", UrlEncode(request.EndDate));
            }
            // Paging numbers use lower-camel names here; the nullable's ToString gives the same
            // digits as .Value.ToString() once the null check passes, e.g. PageSize 100 sends
            // "100".
            if (request.PageSize != null)
            {
                requestUri.AddParameter("pageSize", request.PageSize.ToString());
            }
            if (request.PageNr != null)
            {
                requestUri.AddParameter("pageNr", request.PageNr.ToString());
            }
            return await UnityHttpClient.GetAsync<GetDNSPGSMSiteBlockedTrafficResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
        /// <summary>
        /// Get GSM site DNS protection traffic filtered by category
        /// </summary>
        /// <param name="request">GetDNSPGSMSiteTrafficByCategoryRequest</param>
        /// <param name="cancellationToken">Token for canceling task</param>
        /// <returns>GetDNSPGSMSiteTrafficByCategoryResponse</returns>
        public async Task<GetDNSPGSMSiteTrafficByCategoryResponse> GetDNSPGSMSiteTrafficByCategoryAsync(GetDNSPGSMSiteTrafficByCategoryRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Validation first, then the token.
            _modelValidator.Validate(request);

            var accessToken = await _sdkClient.GetAccessTokenAsync();
            var requestUri = new UnityAPIRequestUri();

            // No blank checks: GsmKey "abc" and SiteId "42" give
            // "api/console/gsm/abc/sites/42/dnsp/trafficbycategory".
            var requestUriBuilder = new StringBuilder();
                requestUriBuilder.Append(EXTENSIONURI);
                requestUriBuilder.Append(@"/");
            
                requestUriBuilder.Append(request.GsmKey);
                requestUriBuilder.Append(@"/sites/");
                requestUriBuilder.Append(request.SiteId);
                requestUriBuilder.Append(@"/dnsp/trafficbycategory");
            
            requestUri.BaseUri = requestUriBuilder.ToString();
            // Categories is the one parameter added without a null or blank check, so whatever it
            // holds is passed straight to AddParameter; the dates and paging numbers after it stay
            // optional.
            requestUri.AddParameter("categories", request.Categories);
            if (request.StartDate != null)
            {
                requestUri.AddParameter("StartDate", UrlEncode(request.StartDate));
            }
            if (request.EndDate != null)
            {
                requestUri.AddParameter("EndDate", UrlEncode(request.EndDate));
            }
            if (request.PageSize != null)
            {
                requestUri.AddParameter("pageSize", request.PageSize.ToString());
            }
            if (request.PageNr != null)
            {
                requestUri.AddParameter("pageNr", request.PageNr.ToString());
            }
            // GET with path and parameters; no body.
            return await UnityHttpClient.GetAsync<GetDNSPGSMSiteTrafficByCategoryResponse>(requestUri.ToString(), accessToken, cancellationToken);
        }
    }
}
