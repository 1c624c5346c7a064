/*
 * Exposes the enterprise server's organization-domain and account-migration operations as client
 * calls. Each one is a POST to an "esOrganizations/..." route built by EnviromentHelper.GetUri.
 * Every operation comes as a pair: a synchronous method that wraps the request in a delegate and
 * runs it to completion through AsyncHelpers.RunSync, and an async method that awaits the same
 * request directly. Both members of a pair send the same route and payload. Both turn an
 * unsuccessful ApiResponse into the exception from GetException, so callers get either Data or an
 * exception, never a failed response. None of these methods keeps state between calls, and each
 * call is one independent request.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Threading.Tasks;

using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.HostedSolution;



namespace TalleRex.EnterpriseServer.Client
{
	public partial class esOrganizations : ServiceProxy
	{
		/// <summary>
		/// Synchronous twin of AddOrganizationDomainAsync. Both post itemId and domainName together
		/// as one anonymous object, and the int the server returns is passed back unchanged.
		/// </summary>
		public int AddOrganizationDomain(int itemId, string domainName)
		{
			// The request sits inside a lambda, so nothing is sent until RunSync invokes it.
			// Calling SendPostRequestAsync directly here would start the request before RunSync
			// took over.
			Func<Task<ApiResponse<int>>> task = () => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/AddOrganizationDomain"), new { itemId = itemId, domainName = domainName }, true);

            // RunSync hands back the response only after the request has finished, so the calling
            // thread waits here for the server's reply.
            var result = AsyncHelpers.RunSync(task);
            // A failed response is never returned to the caller: this check turns it into the
            // exception GetException builds, and only successful Data reaches the return.
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            // In SendPostRequestAsync<int, object>, the first type argument matches the
            // ApiResponse<int> the delegate yields, so Data is already an int here.
            return result.Data;
		}

		public async Task<int> AddOrganizationDomainAsync(int itemId, string domainName)
		{
			// This call is awaited directly instead of going through RunSync, so the caller's
			// thread is not held while the request is in flight. The route and payload match the
			// synchronous version exactly.
			var data = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/AddOrganizationDomain"), new { itemId = itemId, domainName = domainName }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}
		/// <summary>
		/// newDomainType is an ExchangeAcceptedDomainType enum placed in the payload as is; how it
		/// is encoded on the wire is left to SendPostRequestAsync.
		/// </summary>
		public int ChangeOrganizationDomainType(int itemId, int domainId, ExchangeAcceptedDomainType newDomainType)
		{
			Func<Task<ApiResponse<int>>> task = () => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/ChangeOrganizationDomainType"), new { itemId = itemId, domainId = domainId, newDomainType = newDomainType }, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

		public async Task<int> ChangeOrganizationDomainTypeAsync(int itemId, int domainId, ExchangeAcceptedDomainType newDomainType)
		{
			// This payload must stay identical to the one in ChangeOrganizationDomainType. Both
			// methods hit the same route, so a property added to only one would make the pair send
			// different requests.
			var data = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/ChangeOrganizationDomainType"), new { itemId = itemId, domainId = domainId, newDomainType = newDomainType }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

        /// <summary>
        /// Unlike the calls that wrap their arguments in an anonymous object, this one sends the
        /// bare itemId as the whole payload.
        /// </summary>
        public OrganizationDomainName[] GetOrganizationDomains(int itemId)
		{
			// Data is an array and is returned as deserialized, with no filtering or checks on its
			// contents in this method.
			Func<Task<ApiResponse<OrganizationDomainName[]>>> task = () => this.SendPostRequestAsync<OrganizationDomainName[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDomains"), itemId, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

        public async Task<OrganizationDomainName[]> GetOrganizationDomainsAsync(int itemId)
		{
			var data = await this.SendPostRequestAsync<OrganizationDomainName[], object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDomains"), itemId, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

        /// <summary>
        /// Same shape as GetOrganizationDomains: the bare itemId is the payload, but Data is a
        /// single OrganizationDomainName instead of an array.
        /// </summary>
        public OrganizationDomainName GetOrganizationOnMicrosoftComDomain(int itemId)
		{
			Func<Task<ApiResponse<OrganizationDomainName>>> task = () => this.SendPostRequestAsync<OrganizationDomainName, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationOnMicrosoftComDomain"), itemId, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

        public async Task<OrganizationDomainName> GetOrganizationOnMicrosoftComDomainAsync(int itemId)
		{
			var data = await this.SendPostRequestAsync<OrganizationDomainName, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationOnMicrosoftComDomain"), itemId, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

        /// <summary>
        /// Sends both itemId and domainId in one object and returns the single
        /// OrganizationDomainName the server sends back.
        /// </summary>
        public OrganizationDomainName GetOrganizationDomain(int itemId, int domainId)
		{
			Func<Task<ApiResponse<OrganizationDomainName>>> task = () => this.SendPostRequestAsync<OrganizationDomainName, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDomain"), new { itemId = itemId, domainId = domainId }, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

        public async Task<OrganizationDomainName> GetOrganizationDomainAsync(int itemId, int domainId)
		{
			var data = await this.SendPostRequestAsync<OrganizationDomainName, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDomain"), new { itemId = itemId, domainId = domainId }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

        /// <summary>
        /// Same payload and return type as GetOrganizationDomain, with only the route differing.
        /// Any difference between the two records comes from the server, not from this client.
        /// </summary>
        public OrganizationDomainName GetOrganizationDomainWithComparing(int itemId, int domainId)
		{
			Func<Task<ApiResponse<OrganizationDomainName>>> task = () => this.SendPostRequestAsync<OrganizationDomainName, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDomainWithComparing"), new { itemId = itemId, domainId = domainId }, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

        public async Task<OrganizationDomainName> GetOrganizationDomainWithComparingAsync(int itemId, int domainId)
		{
			var data = await this.SendPostRequestAsync<OrganizationDomainName, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationDomainWithComparing"), new { itemId = itemId, domainId = domainId }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

		/// <summary>
		/// The client gives the returned int no meaning of its own. Only a response flagged
		/// unsuccessful raises an exception, whatever number comes back.
		/// </summary>
		public int DeleteOrganizationDomain(int itemId, int domainId)
		{
			Func<Task<ApiResponse<int>>> task = () => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteOrganizationDomain"), new { itemId = itemId, domainId = domainId }, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

		public async Task<int> DeleteOrganizationDomainAsync(int itemId, int domainId)
		{
			// Awaited twin of DeleteOrganizationDomain; a failure surfaces as the GetException
			// exception when the returned Task is awaited.
			var data = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/DeleteOrganizationDomain"), new { itemId = itemId, domainId = domainId }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}
		/// <summary>
		/// Same payload shape as DeleteOrganizationDomain, itemId and domainId, posted to the
		/// default-domain route instead.
		/// </summary>
		public int SetOrganizationDefaultDomain(int itemId, int domainId)
		{
			Func<Task<ApiResponse<int>>> task = () => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetOrganizationDefaultDomain"), new { itemId = itemId, domainId = domainId }, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

		public async Task<int> SetOrganizationDefaultDomainAsync(int itemId, int domainId)
		{
			var data = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/SetOrganizationDefaultDomain"), new { itemId = itemId, domainId = domainId }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

        /// <summary>
        /// Data is a System.Data.DataSet rebuilt from the response. Its tables and columns are
        /// whatever the server returned, so callers must read them by the server's names.
        /// </summary>
        public DataSet GetOrganizationObjectsByDomain(int itemId, string domainName)
		{
			Func<Task<ApiResponse<DataSet>>> task = () => this.SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationObjectsByDomain"), new { itemId = itemId, domainName = domainName }, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

        public async Task<DataSet> GetOrganizationObjectsByDomainAsync(int itemId, string domainName)
		{
			// Posts domainName as a string rather than a domain id, unlike the neighbouring domain
			// calls.
			var data = await this.SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esOrganizations/GetOrganizationObjectsByDomain"), new { itemId = itemId, domainName = domainName }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

		/// <summary>
		/// A false Data is a normal successful answer and is distinct from a failed request, which
		/// throws instead of returning false.
		/// </summary>
		public bool CheckDomainUsedByHostedOrganization(int itemId, int domainId)
		{
			Func<Task<ApiResponse<bool>>> task = () => this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CheckDomainUsedByHostedOrganization"), new { itemId = itemId, domainId = domainId }, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

		public async Task<bool> CheckDomainUsedByHostedOrganizationAsync(int itemId, int domainId)
		{
			var data = await this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/CheckDomainUsedByHostedOrganization"), new { itemId = itemId, domainId = domainId }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}
		/// <summary>
		/// Handles many names in one request: domainNames goes into the payload as an array, and a
		/// string array comes back as Data. Nothing here checks domainNames for null or empty
		/// before posting.
		/// </summary>
		public string[] CheckDomainsUsedByHostedOrganization(int itemId, string[] domainNames)
		{
			Func<Task<ApiResponse<string[]>>> task = () => this.SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esOrganizations/CheckDomainsUsedByHostedOrganization"), new { itemId = itemId, domainNames = domainNames }, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

		public async Task<string[]> CheckDomainsUsedByHostedOrganizationAsync(int itemId, string[] domainNames)
		{
			var data = await this.SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esOrganizations/CheckDomainsUsedByHostedOrganization"), new { itemId = itemId, domainNames = domainNames }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

		/// <summary>
		/// All thirteen parameters are posted as one anonymous object whose property names copy the
		/// parameter names. A new parameter has to be added to that object in both CreateUser and
		/// CreateUserAsync, or the server never receives it.
		/// </summary>
		public int CreateUser(int itemId, string displayName, string name, string domain, string password, string alternateEmail, string subscriberNumber, bool enabled, bool sendNotification, string to, bool isO365Account, string twoFactorProvider, int? deviceProfileOverride)
		{
			// deviceProfileOverride is an int? and is included in the payload even when null. The
			// password travels in the same body as the other fields.
			Func<Task<ApiResponse<int>>> task = () => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/CreateUser"), new { itemId = itemId, displayName = displayName, name = name, domain = domain, password = password, alternateEmail = alternateEmail, subscriberNumber = subscriberNumber, enabled = enabled, sendNotification = sendNotification, to = to, isO365Account = isO365Account, twoFactorProvider = twoFactorProvider, deviceProfileOverride = deviceProfileOverride }, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

		public async Task<int> CreateUserAsync(int itemId, string displayName, string name, string domain, string password, string alternateEmail, string subscriberNumber, bool enabled, bool sendNotification, string to, bool isO365Account, string twoFactorProvider, int? deviceProfileOverride)
		{
			// Any change to this property list has to match the one in CreateUser, since both post
			// to the same route.
			var data = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/CreateUser"), new { itemId = itemId, displayName = displayName, name = name, domain = domain, password = password, alternateEmail = alternateEmail, subscriberNumber = subscriberNumber, enabled = enabled, sendNotification = sendNotification, to = to, isO365Account = isO365Account, twoFactorProvider = twoFactorProvider, deviceProfileOverride = deviceProfileOverride }, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

		/// <summary>
		/// No result body is read here. The non-generic SendPostRequestAsync yields a plain
		/// ApiResponse, so the method only checks success and returns nothing.
		/// </summary>
		public void SetAccountBlockingExcluding(int accountId, bool exclude)
		{
            // This payload is keyed on accountId rather than itemId, unlike the domain calls
            // above.
            Func<Task<ApiResponse>> task = () => this.SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetAccountBlockingExcluding"), new { accountId = accountId, exclude = exclude}, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
		}

		public async Task SetAccountBlockingExcludingAsync(int accountId, bool exclude)
		{
			// The returned Task completes only after the success check, so awaiting it is how a
			// caller learns that the call failed.
			var data = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetAccountBlockingExcluding"), new { accountId = accountId, exclude = exclude }, true);
			if (!data.IsSuccess) 
			{
				throw data.GetException();
			}
		}

		/// <summary>
		/// accountId alone is the payload, and the bool Data is returned only after the success
		/// check passes.
		/// </summary>
		public bool GetAccountBlockingExcluding(int accountId)
		{
			Func<Task<ApiResponse<bool>>> task = () => this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/GetAccountBlockingExcluding"), accountId, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

		public async Task<bool> GetAccountBlockingExcludingAsync(int accountId)
		{
			var data = await this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/GetAccountBlockingExcluding"), accountId, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}
		/// <summary>
		/// destinationAccountId is int?, so null can be posted. What the server does with a null
		/// value is not decided in this client.
		/// </summary>
		public void SetMigrationDestinationAccountId(int accountId, int? destinationAccountId)
		{
            Func<Task<ApiResponse>> task = () => this.SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetMigrationDestinationAccountId"), new { accountId = accountId, destinationAccountId = destinationAccountId}, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
		}

		public async Task SetMigrationDestinationAccountIdAsync(int accountId, int? destinationAccountId)
		{
			var data = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetMigrationDestinationAccountId"), new { accountId = accountId, destinationAccountId = destinationAccountId }, true);
			if (!data.IsSuccess) 
			{
				throw data.GetException();
			}
		}

		/// <summary>
		/// The int? result lets a successful response carry no value: null Data reaches the caller
		/// as null, not as an exception.
		/// </summary>
		public int? GetMigrationDestinationAccountId(int accountId)
		{
			Func<Task<ApiResponse<int?>>> task = () => this.SendPostRequestAsync<int?, object>(EnviromentHelper.GetUri("esOrganizations/GetMigrationDestinationAccountId"), accountId, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

		public async Task<int?> GetMigrationDestinationAccountIdAsync(int accountId)
		{
			var data = await this.SendPostRequestAsync<int?, object>(EnviromentHelper.GetUri("esOrganizations/GetMigrationDestinationAccountId"), accountId, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}
		/// <summary>
		/// The string Data is returned unchanged. A successful response with null Data therefore
		/// yields null, so callers should check before use.
		/// </summary>
		public string GetMigrationDestinationUpn(int accountId)
		{
			Func<Task<ApiResponse<string>>> task = () => this.SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetMigrationDestinationUpn"), accountId, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
            return result.Data;
		}

		public async Task<string> GetMigrationDestinationUpnAsync(int accountId)
		{
			var data = await this.SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetMigrationDestinationUpn"), accountId, true);
			if (!data.IsSuccess)
			{
				throw data.GetException();
			}
			return data.Data;
		}

		/// <summary>
		/// Argument order here is accountId then itemId, the reverse of most methods in this class.
		/// Both are ints, so swapping them still compiles and sends the two ids in each other's
		/// places.
		/// </summary>
		public void RenewPasswordForUser(int accountId, int itemId)
		{
            Func<Task<ApiResponse>> task = () => this.SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RenewPasswordForUser"), new { accountId = accountId, itemId = itemId}, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
		}

		public async Task RenewPasswordForUserAsync(int accountId, int itemId)
		{
			var data = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RenewPasswordForUser"), new { accountId = accountId, itemId = itemId }, true);
			if (!data.IsSuccess) 
			{
				throw data.GetException();
			}
		}

		/// <summary>
		/// itemId, upn and password are posted together in one object; nothing in this method
		/// checks upn or password before sending.
		/// </summary>
		public void SetUserPasswordAutorenewed(int itemId, string upn, string password)
		{
            Func<Task<ApiResponse>> task = () => this.SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetUserPasswordAutorenewed"), new { itemId = itemId, upn = upn, password = password}, true);

            var result = AsyncHelpers.RunSync(task);
            if (!result.IsSuccess)
            {
                throw result.GetException();
            }
		}

		/// <summary>
		/// Async twin of SetUserPasswordAutorenewed with the same route and payload. Its Task
		/// carries no result and faults with the GetException exception on failure.
		/// </summary>
		public async Task SetUserPasswordAutorenewedAsync(int itemId, string upn, string password)
		{
			var data = await this.SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/SetUserPasswordAutorenewed"), new { itemId = itemId, upn = upn, password = password }, true);
			if (!data.IsSuccess) 
			{
				throw data.GetException();
			}
		}
	}
}
