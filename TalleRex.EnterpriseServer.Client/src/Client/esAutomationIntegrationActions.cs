/*
 * Client-side wrapper that forwards each call to an enterprise server route under
 * "esAutomationIntegrationActions/", posting through the inherited SendPostRequestAsync with a URI
 * built by EnviromentHelper.GetUri. Every operation comes as a blocking method and an Async twin;
 * the blocking one runs the same async post through AsyncHelpers.RunSync. On success the
 * response's Data is returned, and otherwise the exception from GetException is thrown, so
 * failures reach callers only as exceptions. Three methods submit user requests (create, update,
 * disable) and get back a Result<int>. The remaining methods fetch lookup lists: most are scoped
 * by an organization id, one by a country id, and two take no argument.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.AutomationIntegration;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
	/// <summary>
	/// Each public method maps to the route named after it, with the Async suffix dropped. A route
	/// string appears twice, in the blocking method and its twin, so renaming a route means editing
	/// both. The first generic argument of SendPostRequestAsync is the type that Data is read as.
	/// </summary>
	public class esAutomationIntegrationActions : ServiceProxy
	{

		/// <summary>
		/// Blocking form: RunSync waits on the async post, so the calling thread is held until the
		/// server answers or the request fails.
		/// </summary>
		public Result<int> AddCreateUserRequest(CreateActiveUserRequestData data)
		{
			// The request object is passed as object, the second generic argument, so it goes out
			// as the whole post body with no client-side checks; a null data is forwarded as is.
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<Result<int>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/AddCreateUserRequest"), data));
			// Only the proxy-level outcome is checked here. The Result<int> inside Data is handed
			// back without inspection, so callers must examine it themselves.
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			// The only exit other than returning Data, so no failed response is ever returned to
			// the caller.
			throw apiResponse.GetException();
		}

		/// <summary>
		/// Same route and body as the blocking form. A failure throws when the returned task is
		/// awaited rather than at the call site.
		/// </summary>
		public async Task<Result<int>> AddCreateUserRequestAsync(CreateActiveUserRequestData data)
		{
			var apiResponse = await base.SendPostRequestAsync<Result<int>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/AddCreateUserRequest"), data);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Same flow as the create request, but with UpdateActiveUserRequestData posted to its own
		/// route.
		/// </summary>
		public Result<int> AddUpdateUserRequest(UpdateActiveUserRequestData data)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<Result<int>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/AddUpdateUserRequest"), data));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the update request; its route string must stay identical to the blocking
		/// form's.
		/// </summary>
		public async Task<Result<int>> AddUpdateUserRequestAsync(UpdateActiveUserRequestData data)
		{
			var apiResponse = await base.SendPostRequestAsync<Result<int>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/AddUpdateUserRequest"), data);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Disable request: same post-and-unwrap pattern, with DisableActiveUserRequestData as the
		/// body.
		/// </summary>
		public Result<int> AddDisableUserRequest(DisableActiveUserRequestData data)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<Result<int>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/AddDisableUserRequest"), data));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the disable request.
		/// </summary>
		public async Task<Result<int>> AddDisableUserRequestAsync(DisableActiveUserRequestData data)
		{
			var apiResponse = await base.SendPostRequestAsync<Result<int>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/AddDisableUserRequest"), data);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// With no argument to send, an empty anonymous object is posted so the call keeps the same
		/// POST shape as the other lookups.
		/// </summary>
		public IEnumerable<LookupItem<int>> GetOrganizationsLookup()
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetOrganizationsLookup"), new { }));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin; it also posts new { } as the body.
		/// </summary>
		public async Task<IEnumerable<LookupItem<int>>> GetOrganizationsLookupAsync()
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetOrganizationsLookup"), new { });
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// orgId is posted as the entire body, a bare integer rather than a named field. No range
		/// check is made, so zero or negative ids are sent unchanged. The id has the same int type
		/// as the keys returned by GetOrganizationsLookup.
		/// </summary>
		public IEnumerable<LookupItem<int>> GetLocationsLookup(int orgId)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetLocationsLookup"), orgId));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the locations lookup, with the same bare-integer body.
		/// </summary>
		public async Task<IEnumerable<LookupItem<int>>> GetLocationsLookupAsync(int orgId)
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetLocationsLookup"), orgId);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Org-scoped lookup with the same body shape as GetLocationsLookup; only the route
		/// differs.
		/// </summary>
		public IEnumerable<LookupItem<int>> GetServiceLevelsLookup(int orgId)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetServiceLevelsLookup"), orgId));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the service levels lookup.
		/// </summary>
		public async Task<IEnumerable<LookupItem<int>>> GetServiceLevelsLookupAsync(int orgId)
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetServiceLevelsLookup"), orgId);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Org-scoped lookup of disclaimers, returning int-keyed items.
		/// </summary>
		public IEnumerable<LookupItem<int>> GetDisclaimersLookup(int orgId)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetDisclaimersLookup"), orgId));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the disclaimers lookup.
		/// </summary>
		public async Task<IEnumerable<LookupItem<int>>> GetDisclaimersLookupAsync(int orgId)
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetDisclaimersLookup"), orgId);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Org-scoped lookup of email signatures, returning int-keyed items.
		/// </summary>
		public IEnumerable<LookupItem<int>> GetEmailSignaturesLookup(int orgId)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetEmailSignaturesLookup"), orgId));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the email signatures lookup.
		/// </summary>
		public async Task<IEnumerable<LookupItem<int>>> GetEmailSignaturesLookupAsync(int orgId)
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetEmailSignaturesLookup"), orgId);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Org-scoped lookup of device profiles, returning int-keyed items.
		/// </summary>
		public IEnumerable<LookupItem<int>> GetDeviceProfilesLookup(int orgId)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetDeviceProfilesLookup"), orgId));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the device profiles lookup.
		/// </summary>
		public async Task<IEnumerable<LookupItem<int>>> GetDeviceProfilesLookupAsync(int orgId)
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetDeviceProfilesLookup"), orgId);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Org-scoped lookup of users, with int keys.
		/// </summary>
		public IEnumerable<LookupItem<int>> GetOrgUsersLookup(int orgId)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetOrgUsersLookup"), orgId));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the users lookup.
		/// </summary>
		public async Task<IEnumerable<LookupItem<int>>> GetOrgUsersLookupAsync(int orgId)
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetOrgUsersLookup"), orgId);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Unlike the lookups above, this one returns LookupItem&lt;string&gt;. Data is read as
		/// string-keyed items, and callers must not treat these keys as int ids.
		/// </summary>
		public IEnumerable<LookupItem<string>> GetOrgDomainsLookup(int orgId)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<string>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetOrgDomainsLookup"), orgId));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin; its generic argument must stay LookupItem&lt;string&gt; to match the
		/// blocking form.
		/// </summary>
		public async Task<IEnumerable<LookupItem<string>>> GetOrgDomainsLookupAsync(int orgId)
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<string>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetOrgDomainsLookup"), orgId);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Org-scoped but string-keyed like the domains lookup, so the two share a return type
		/// while the int-keyed lookups do not.
		/// </summary>
		public IEnumerable<LookupItem<string>> GetQuotedOffersLookup(int orgId)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<string>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetQuotedOffersLookup"), orgId));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the quoted offers lookup.
		/// </summary>
		public async Task<IEnumerable<LookupItem<string>>> GetQuotedOffersLookupAsync(int orgId)
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<string>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetQuotedOffersLookup"), orgId);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Unscoped like GetOrganizationsLookup, so it also posts an empty anonymous object.
		/// </summary>
		public IEnumerable<LookupItem<int>> GetCountriesLookup()
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetCountriesLookup"), new { }));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the countries lookup, with the same empty body.
		/// </summary>
		public async Task<IEnumerable<LookupItem<int>>> GetCountriesLookupAsync()
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<int>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetCountriesLookup"), new { });
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Scoped by a country id, which has the same int type as the keys from GetCountriesLookup.
		/// The items come back string-keyed, and the id is posted as a bare integer body.
		/// </summary>
		public IEnumerable<LookupItem<string>> GetStatesLookup(int countryId)
		{
			var apiResponse = AsyncHelpers.RunSync(async () => await base.SendPostRequestAsync<IEnumerable<LookupItem<string>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetStatesLookup"), countryId));
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}

		/// <summary>
		/// Async twin of the states lookup; any server failure is thrown when the task is awaited.
		/// </summary>
		public async Task<IEnumerable<LookupItem<string>>> GetStatesLookupAsync(int countryId)
		{
			var apiResponse = await base.SendPostRequestAsync<IEnumerable<LookupItem<string>>, object>(EnviromentHelper.GetUri("esAutomationIntegrationActions/GetStatesLookup"), countryId);
			if (apiResponse.IsSuccess)
			{
				return apiResponse.Data;
			}

			throw apiResponse.GetException();
		}


	}
}
