/*
 * Wraps the ECom licenses and orders endpoints as async methods, each taking a request model and
 * returning a typed response. Every public method follows the same sequence: validate the request
 * with the shared ModelValidator, await an access token from the owning UnityAPISDKClient, build a
 * path under one of two base segments with a StringBuilder, then pass that path, the token and the
 * cancellation token to a GET, POST, PUT or DELETE call on the lazily created HTTP client. Only
 * the create, add-trial and update calls send the request object as a body; reads and deletes
 * carry their identifiers in the path alone. The HTTP client is built once, on first use, from the
 * base URI and the SDK client's user agent string.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Belnetia.UnityAPI.SDK.Client.ECom.Model;
using Belnetia.UnityAPI.SDK.Client.HttpClient;
using Belnetia.UnityAPI.SDK.ModelValidation;

namespace Belnetia.UnityAPI.SDK.Client.ECom
{
	public class EComClient : IEComClient
	{
		#region Fields

		/// <summary>
		/// Root path segments; every method's path starts with one of these two constants, followed
		/// by "/" in all but CreateLicensesAsync.
		/// </summary>
		private const string EXTENSIONURI_LICENSES = "api/ecom/licenses";
		private const string EXTENSIONURI_ORDERS = "api/ecom/orders";

		/// <summary>
		/// Owner object that supplies both the access token for each call and the user agent used
		/// when the HTTP client is built.
		/// </summary>
		private readonly UnityAPISDKClient _sdkClient;
		/// <summary>
		/// Read only once, when the lazy HTTP client is first created.
		/// </summary>
		private string _apiServerBaseUri;
		private ModelValidator _modelValidator;
		/// <summary>
		/// Lazy&lt;T&gt; in its default thread-safe mode runs the factory at most once, so
		/// concurrent first calls share one HTTP client instance.
		/// </summary>
		private Lazy<IUnityAPIHttpClient> _lazyUnityHttpClient;

		#endregion Fields
		
		#region Properties

		/// <summary>
		/// The first read of Value runs InitializeUnityHttpClient; later reads return that same
		/// instance.
		/// </summary>
		private IUnityAPIHttpClient UnityHttpClient { get { return _lazyUnityHttpClient.Value; } }

		#endregion Properties

		#region Constructors and Destructor

		/// <summary>
		/// Stores its inputs but creates no HTTP client, so a bad base URI only shows up on the
		/// first request.
		/// </summary>
		internal EComClient(string apiServerBaseUri, UnityAPISDKClient sdkClient)
		{
			_apiServerBaseUri = apiServerBaseUri;
			_sdkClient = sdkClient;
			_modelValidator = new ModelValidator();
			// The lambda defers construction until UnityHttpClient is first read.
			_lazyUnityHttpClient = new Lazy<IUnityAPIHttpClient>(() => { return InitializeUnityHttpClient(); });
		}

		#endregion Constructors and Destructor

	#region Public Methods

		/// <summary>
		/// POSTs the request as the body to "api/ecom/licenses" with no further segment.
		/// </summary>
		public async Task<CreateLicensesResponse> CreateLicensesAsync(CreateLicensesRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Validation comes first, before any token is requested or any path is built.
			_modelValidator.Validate(request);

			// A token is requested on every call; whatever caching or refresh exists lives in the
			// SDK client.
			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES);

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.PostAsync<CreateLicensesRequest, CreateLicensesResponse>
				(
					requestUri.ToString(),
					request,
					accessToken,
					false,
					cancellationToken
				);
		}

		/// <summary>
		/// POSTs to "api/ecom/licenses/createTrial" with the request as the body.
		/// </summary>
		public async Task<CreateTrialLicensesResponse> CreateTrialLicensesAsync(CreateTrialLicensesRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			uriBuilder.Append("createTrial");

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.PostAsync<CreateTrialLicensesRequest, CreateTrialLicensesResponse>
				(
					requestUri.ToString(),
					request,
					accessToken,
					false,
					cancellationToken
				);
		}

		/// <summary>
		/// The id is always written, so the path always has an id segment; for LicenseId 42 the
		/// DELETE goes to "api/ecom/licenses/42".
		/// </summary>
		public async Task<DeleteLicenseByLicenseIdResponse> DeleteLicenseByLicenseIdAsync(DeleteLicenseByLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			uriBuilder.Append(request.LicenseId.ToString());

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.DeleteAsync<DeleteLicenseByLicenseIdResponse>
				(
					requestUri.ToString(),
					accessToken,
					cancellationToken
				);
		}

		/// <summary>
		/// When Keycode is null or whitespace only the trailing slash is added, giving
		/// "api/ecom/licenses/"; otherwise the keycode follows it as given.
		/// </summary>
		public async Task<DeleteLicenseByKeycodeResponse> DeleteLicenseByKeycodeAsync(DeleteLicenseByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			if (!string.IsNullOrWhiteSpace(request.Keycode))
			{
				uriBuilder.Append(request.Keycode);
			}

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.DeleteAsync<DeleteLicenseByKeycodeResponse>
				(
					requestUri.ToString(),
					accessToken,
					cancellationToken
				);
		}

		/// <summary>
		/// For keycode "K1" the GET goes to "api/ecom/licenses/K1/childLicenses"; a blank keycode
		/// skips both segments, leaving "api/ecom/licenses/".
		/// </summary>
		public async Task<GetChildLicensesByKeycodeResponse> GetChildLicensesByKeycodeAsync(GetChildLicensesByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			if (!string.IsNullOrWhiteSpace(request.Keycode))
			{
				uriBuilder.Append(request.Keycode);
				uriBuilder.Append("/childLicenses");
			}

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.GetAsync<GetChildLicensesByKeycodeResponse>
				(
					requestUri.ToString(),
					accessToken,
					cancellationToken
				);
		}

		/// <summary>
		/// GET by id; LicenseId 42 gives "api/ecom/licenses/42", the same path the id-based delete
		/// and update use.
		/// </summary>
		public async Task<GetLicenseByLicenseIdResponse> GetLicenseByLicenseIdAsync(GetLicenseByLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			uriBuilder.Append(request.LicenseId.ToString());

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.GetAsync<GetLicenseByLicenseIdResponse>
				(
					requestUri.ToString(),
					accessToken,
					cancellationToken
				);
		}

		/// <summary>
		/// GET by keycode, with the same blank-keycode rule as the keycode delete.
		/// </summary>
		public async Task<GetLicenseByKeycodeResponse> GetLicenseByKeycodeAsync(GetLicenseByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			if (!string.IsNullOrWhiteSpace(request.Keycode))
			{
				uriBuilder.Append(request.Keycode);
			}

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.GetAsync<GetLicenseByKeycodeResponse>
				(
					requestUri.ToString(),
					accessToken,
					cancellationToken
				);
		}
		
		/// <summary>
		/// Uses the orders root: VendorOrderCode "V9" gives "api/ecom/orders/V9", and a blank code
		/// gives "api/ecom/orders/".
		/// </summary>
		public async Task<GetOrdersByVendorCodeResponse> GetOrdersByVendorCodeAsync(GetOrdersByVendorCodeRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_ORDERS).Append("/");

			if (!string.IsNullOrWhiteSpace(request.VendorOrderCode))
			{
				uriBuilder.Append(request.VendorOrderCode);
			}

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.GetAsync<GetOrdersByVendorCodeResponse>
				(
					requestUri.ToString(),
					accessToken,
					cancellationToken
				);
		}

		/// <summary>
		/// PUTs the whole request as the body; its LicenseId also forms the last path segment.
		/// </summary>
		public async Task<UpdateLicenseByLicenseIdResponse> UpdateLicenseByLicenseIdAsync(UpdateLicenseByLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			uriBuilder.Append(request.LicenseId.ToString());

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.PutAsync<UpdateLicenseByLicenseIdRequest, UpdateLicenseByLicenseIdResponse>
				(
					requestUri.ToString(),
					request,
					accessToken,
					cancellationToken
				);
		}

		/// <summary>
		/// PUTs the request as the body to the keycode path, with the same blank-keycode rule as
		/// the keycode lookup.
		/// </summary>
		public async Task<UpdateLicenseByKeycodeResponse> UpdateLicenseByKeycodeAsync(UpdateLicenseByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			if (!string.IsNullOrWhiteSpace(request.Keycode))
			{
				uriBuilder.Append(request.Keycode);
			}

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.PutAsync<UpdateLicenseByKeycodeRequest, UpdateLicenseByKeycodeResponse>
				(
					requestUri.ToString(),
					request,
					accessToken,
					cancellationToken
				);
		}

		/// <summary>
		/// Keycode "ABC" gives "api/ecom/licenses/ABC/addTrialModule"; this path has no blank
		/// check, and StringBuilder.Append adds nothing for a null string.
		/// </summary>
		public async Task<AddTrialModuleResponse> AddTrialModuleForKeycodeAsync(AddTrialModuleForKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			uriBuilder.Append(request.Keycode).Append("/addTrialModule");

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.PostAsync<AddTrialModuleForKeycodeRequest, AddTrialModuleResponse>
				(
					requestUri.ToString(),
					request,
					accessToken,
					false,
					cancellationToken
				);
		}

		/// <summary>
		/// StringBuilder.Append(int) writes the id as decimal text, so LicenseId 7 gives
		/// "api/ecom/licenses/7/addTrialModule".
		/// </summary>
		public async Task<AddTrialModuleResponse> AddTrialModuleForLicenseIdAsync(AddTrialModuleForLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			uriBuilder.Append(request.LicenseId).Append("/addTrialModule");

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.PostAsync<AddTrialModuleForLicenseIdRequest, AddTrialModuleResponse>
				(
					requestUri.ToString(),
					request,
					accessToken,
					false,
					cancellationToken
				);
		}

		/// <summary>
		/// Keycode "ABC" and module code "M1" give a DELETE to "api/ecom/licenses/ABC/M1".
		/// </summary>
		public async Task<DeleteModuleResponse> DeleteModuleByKeycodeAsync(DeleteModuleByKeycodeRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			uriBuilder.Append(request.Keycode).Append("/").Append(request.Modulecode);

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.DeleteAsync<DeleteModuleResponse>
				(
					requestUri.ToString(),
					accessToken,
					cancellationToken
				);
		}

		/// <summary>
		/// LicenseId 7 and module code "M1" give "api/ecom/licenses/7/M1".
		/// </summary>
		public async Task<DeleteModuleResponse> DeleteModuleByLicenseIdAsync(DeleteModuleByLicenseIdRequest request, CancellationToken cancellationToken = default(CancellationToken))
		{
			_modelValidator.Validate(request);

			string accessToken = await _sdkClient.GetAccessTokenAsync();
			var requestUri = new UnityAPIRequestUri();

			var uriBuilder = new StringBuilder();
			uriBuilder.Append(EXTENSIONURI_LICENSES).Append("/");
			uriBuilder.Append(request.LicenseId).Append("/").Append(request.Modulecode);

			requestUri.BaseUri = uriBuilder.ToString();

			return await UnityHttpClient.DeleteAsync<DeleteModuleResponse>
				(
					requestUri.ToString(),
					accessToken,
					cancellationToken
				);
		}
		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Called once by the Lazy factory; the user agent string is read at that moment, so later
		/// changes to it do not reach this client.
		/// </summary>
		private IUnityAPIHttpClient InitializeUnityHttpClient()
		{ 
			return new UnityAPIHttpClient(_apiServerBaseUri, _sdkClient.UserAgentString); 
		}

		private string UrlEncode<T>(T value)
		{
			if (value == null) { return WebUtility.UrlEncode(value as string); }

			if (value is Nullable<DateTime>)
			{
				var dateValue = (value as Nullable<DateTime>);
				var universalDateValue = dateValue.Value.ToUniversalTime();
				return WebUtility.UrlEncode(universalDateValue.ToString("O"));
			}
			return WebUtility.UrlEncode(value.ToString());
		}

		#endregion Private Methods
	}
}
