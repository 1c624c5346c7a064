/*
 * Fetches country and state data and the default country from the esRegionalData server routes.
 * Every lookup comes as a blocking method built on AsyncHelpers.RunSync and as an awaitable Async
 * version. Each posts to its route, throws the exception from an unsuccessful ApiResponse, and
 * returns Data on success. States can be fetched either by numeric country id or by country code,
 * through two separate routes.
 */
using System;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.EnterpriseServer.Base.RegionalData;
using TalleRex.EnterpriseServer.Base.Reports;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.Providers.Base.ResultObjects;
namespace TalleRex.EnterpriseServer.Client
{
	// regional data
	public class esRegionalData : ServiceProxy
	{
		public Country[] GetAllCountries()
		{
			// GetAllCountries takes no input, so an empty anonymous object is posted. The class
			// holds no cache, so every call makes a new request.
			ApiResponse<Country[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Country[], object>(EnviromentHelper.GetUri("esRegionalData/GetAllCountries"), new {}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<Country[]> GetAllCountriesAsync()
		{
			ApiResponse<Country[]> response = await SendPostRequestAsync<Country[], object>(EnviromentHelper.GetUri("esRegionalData/GetAllCountries"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public State[] GetStatesByCountryId(int countryId)
		{
			// countryId is posted as the bare int body, not inside a named field. Nothing here
			// checks the value, so the route alone decides what an unknown or zero id returns.
			ApiResponse<State[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<State[], object>(EnviromentHelper.GetUri("esRegionalData/GetStatesByCountryId"), countryId));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<State[]> GetStatesByCountryIdAsync(int countryId)
		{
			ApiResponse<State[]> response = await SendPostRequestAsync<State[], object>(EnviromentHelper.GetUri("esRegionalData/GetStatesByCountryId"), countryId);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public State[] GetStatesByCountryCode(string countryCode)
		{
			// The code variant posts countryCode as a raw string. There is no trimming, case
			// change or null check, so whatever the caller passes is sent unchanged.
			ApiResponse<State[]> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<State[], object>(EnviromentHelper.GetUri("esRegionalData/GetStatesByCountryCode"), countryCode));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<State[]> GetStatesByCountryCodeAsync(string countryCode)
		{
			ApiResponse<State[]> response = await SendPostRequestAsync<State[], object>(EnviromentHelper.GetUri("esRegionalData/GetStatesByCountryCode"), countryCode);
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public string GetDefaultCountry()
		{
			// The default country comes back as a plain string taken from Data, not as a Country
			// object.
			ApiResponse<string> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esRegionalData/GetDefaultCountry"), new {}));
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async Task<string> GetDefaultCountryAsync()
		{
			ApiResponse<string> response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esRegionalData/GetDefaultCountry"), new {});
			if (!response.IsSuccess)
			{
				throw response.GetException();
			}
			return response.Data;
		}

	}
}
