/*
 * Lazily builds a ConnectWise API client and client id from the policy settings and caches both on
 * the instance. GetClient and GetClientId each call Initialize on first use. Initialize loads the
 * settings, throws InvalidOperationException when they are null or the integration is disabled,
 * and otherwise sets both fields together. A throw leaves the fields unset, so the next call tries
 * again.
 */
using System;
using System.Web;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Tasks;

using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using ConnectWiseProxy.Model;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services;

internal class ApiService : Interfaces.IApiService
{
	private readonly Interfaces.IConnectWisePolicy _connectWisePolicy;
	private readonly global::System.Net.Http.IHttpClientFactory _httpClientFactory;
	private CynedexConnectWiseApi? _client;
	private string? _clientId;

	public ApiService(
			TalleRex.Base.Defer.Defer<Interfaces.IConnectWisePolicy> connectWisePolicy,
			global::System.Net.Http.IHttpClientFactory httpClientFactory)
	{
		ArgumentNullException.ThrowIfNull(connectWisePolicy, nameof(connectWisePolicy));
		// The deferred policy is resolved here in the constructor rather than on first use of the
		// client.
		_connectWisePolicy = connectWisePolicy.Value;
		_httpClientFactory = httpClientFactory;
	}

	public CynedexConnectWiseApi GetClient()
	{
		if (_client is null)
			Initialize();
		// Initialize either assigns _client or throws, which is why the null-forgiving operator
		// holds here.
		return _client!;
	}

	public string GetClientId()
	{
		if (_clientId is null)
			Initialize();
		return _clientId!;
	}

	private void Initialize()
	{
		var settings = _connectWisePolicy.GetSettings()
			?? throw new InvalidOperationException(
				"ConnectWise settings could not be loaded — GetSettings() returned null. "
				+ "Check the CONNECT_WISE task log for the underlying error.");

		if (!settings.IntegrationEnabled)
			throw new InvalidOperationException("ConnectWise integration is disabled. Enable it in the ConnectWise policy settings.");

		var credentials = new MemberApiCredentials
		{
			CompanyId = settings.CompanyId,
			PublicKey = settings.PublicKey,
			PrivateKey = settings.PrivateKey,
		};

		_client = new CynedexConnectWiseApi(
				settings.ApiUrl,
				credentials,
				_httpClientFactory);
		_clientId = settings.ClientId;
	}
}
