/*
 * Calls remote email-security operations over HTTP POST and returns their typed results. Each
 * operation comes as a pair: a blocking method and an async method that build the same route from
 * "esEmailSecurity/" plus the operation name, post the same body through the inherited
 * SendPostRequestAsync, and unwrap the returned ApiResponse. Unwrapping is the same in every
 * method: a failed response is turned into an exception by GetException and thrown, and otherwise
 * Data is returned. The class declares no fields of its own, so any connection or credential state
 * lives in ServiceProxy.
 */
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.Providers.Base.EmailSecurity;

namespace TalleRex.EnterpriseServer.Client
{
	/// <summary>
	/// Keep each sync/async pair in step. Both methods must use the same route string and the same
	/// body shape, or the two call styles would reach different endpoints or send different
	/// payloads.
	/// </summary>
	public class esEmailSecurity:TalleRex.Base.BaseProxy.Base.ServiceProxy
	{
		/// <summary>
		/// Bundles the five connection values and the flag into one anonymous object as the request
		/// body. useExistingPassword defaults to false when the caller omits it.
		/// </summary>
		public bool TestConnection(int serviceId, string schema, string url, string user, string password, bool useExistingPassword = false)
		{
			// RunSync blocks the calling thread until the posted request finishes, so callers
			// without async support use the same request path as TestConnectionAsync. The
			// anonymous object's property names are written out explicitly, so renaming a method
			// parameter leaves the sent field names unchanged.
			ApiResponse<bool> result = AsyncHelpers.RunSync<ApiResponse<bool>>(() => this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEmailSecurity/TestConnection"),new {serviceId = serviceId, schema = schema, url = url, user = user, password = password, useExistingPassword = useExistingPassword}));

			// On failure no value is returned. The exception built from the response reaches the
			// caller in place of a default such as false.
			if (!result.IsSuccess)
				throw result.GetException();

			// Reached only when IsSuccess is true.
			return result.Data;
		}

		/// <summary>
		/// Awaits the same POST as TestConnection without blocking. A failed response surfaces as
		/// the exception thrown from the awaited task.
		/// </summary>
		public async Task<bool> TestConnectionAsync(int serviceId, string schema, string url, string user, string password, bool useExistingPassword = false)
		{
			ApiResponse<bool> result = await this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEmailSecurity/TestConnection"),new {serviceId = serviceId, schema = schema, url = url, user = user, password = password, useExistingPassword = useExistingPassword});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Posts the whole EmailSecurityRoute object as the body without wrapping it, and returns
		/// the int the server sends back.
		/// </summary>
		public int SetEmailSecurityRoute(EmailSecurityRoute emailSecurityRoute)
		{
			ApiResponse<int> result = AsyncHelpers.RunSync<ApiResponse<int>>(() => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esEmailSecurity/SetEmailSecurityRoute"),emailSecurityRoute));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async twin of SetEmailSecurityRoute, with the same route and body.
		/// </summary>
		public async Task<int> SetEmailSecurityRouteAsync(EmailSecurityRoute emailSecurityRoute)
		{
			ApiResponse<int> result = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esEmailSecurity/SetEmailSecurityRoute"),emailSecurityRoute);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Sends the bare id as the body rather than an object with an id field, so the payload is
		/// just the number. Int32 and int are the same type.
		/// </summary>
		public EmailSecurityResult DeleteEmailSecurityRoute(Int32 id)
		{
			ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync<ApiResponse<EmailSecurityResult>>(() => this.SendPostRequestAsync<EmailSecurityResult, object>(EnviromentHelper.GetUri("esEmailSecurity/DeleteEmailSecurityRoute"),id));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async twin of DeleteEmailSecurityRoute.
		/// </summary>
		public async Task<EmailSecurityResult> DeleteEmailSecurityRouteAsync(Int32 id)
		{
			ApiResponse<EmailSecurityResult> result = await this.SendPostRequestAsync<EmailSecurityResult, object>(EnviromentHelper.GetUri("esEmailSecurity/DeleteEmailSecurityRoute"),id);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Uses the same single-id body as DeleteEmailSecurityRoute but a different route. Both
		/// return an EmailSecurityResult whose content comes from the server.
		/// </summary>
		public EmailSecurityResult CheckUseEmailSecurityRoute(Int32 id)
		{
			ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync<ApiResponse<EmailSecurityResult>>(() => this.SendPostRequestAsync<EmailSecurityResult, object>(EnviromentHelper.GetUri("esEmailSecurity/CheckUseEmailSecurityRoute"),id));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<EmailSecurityResult> CheckUseEmailSecurityRouteAsync(Int32 id)
		{
			ApiResponse<EmailSecurityResult> result = await this.SendPostRequestAsync<EmailSecurityResult, object>(EnviromentHelper.GetUri("esEmailSecurity/CheckUseEmailSecurityRoute"),id);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Returns the route object deserialized from the response Data for the given id.
		/// </summary>
		public EmailSecurityRoute GetEmailSecurityRoute(Int32 id)
		{
			ApiResponse<EmailSecurityRoute> result = AsyncHelpers.RunSync<ApiResponse<EmailSecurityRoute>>(() => this.SendPostRequestAsync<EmailSecurityRoute, object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityRoute"),id));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<EmailSecurityRoute> GetEmailSecurityRouteAsync(Int32 id)
		{
			ApiResponse<EmailSecurityRoute> result = await this.SendPostRequestAsync<EmailSecurityRoute, object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityRoute"),id);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// The UserID parameter is posted as the bare body value. Its capitalized name matters only
		/// inside this method.
		/// </summary>
		public EmailSecurityRoute[] GetEmailSecurityRoutes(int UserID)
		{
			ApiResponse<EmailSecurityRoute[]> result = AsyncHelpers.RunSync<ApiResponse<EmailSecurityRoute[]>>(() => this.SendPostRequestAsync<EmailSecurityRoute[], object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityRoutes"),UserID));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<EmailSecurityRoute[]> GetEmailSecurityRoutesAsync(int UserID)
		{
			ApiResponse<EmailSecurityRoute[]> result = await this.SendPostRequestAsync<EmailSecurityRoute[], object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityRoutes"),UserID);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Packs packageId, role and id into one anonymous object. role is an EmailSecurityUserRole
		/// value sent together with the two identifiers.
		/// </summary>
		public EmailSecurityResult GetAuthticket(int packageId, EmailSecurityUserRole role, string id)
		{
			ApiResponse<EmailSecurityResult> result = AsyncHelpers.RunSync<ApiResponse<EmailSecurityResult>>(() => this.SendPostRequestAsync<EmailSecurityResult, object>(EnviromentHelper.GetUri("esEmailSecurity/GetAuthticket"),new {packageId = packageId, role = role, id = id}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<EmailSecurityResult> GetAuthticketAsync(int packageId, EmailSecurityUserRole role, string id)
		{
			ApiResponse<EmailSecurityResult> result = await this.SendPostRequestAsync<EmailSecurityResult, object>(EnviromentHelper.GetUri("esEmailSecurity/GetAuthticket"),new {packageId = packageId, role = role, id = id});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Posts a package id to its own route, whereas GetEmailSecurityRoutes posts a user id.
		/// Both return arrays of routes.
		/// </summary>
		public EmailSecurityRoute[] GetEmailSecurityRoutesByPackageId(int packageId)
		{
			ApiResponse<EmailSecurityRoute[]> result = AsyncHelpers.RunSync<ApiResponse<EmailSecurityRoute[]>>(() => this.SendPostRequestAsync<EmailSecurityRoute[], object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityRoutesByPackageId"),packageId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<EmailSecurityRoute[]> GetEmailSecurityRoutesByPackageIdAsync(int packageId)
		{
			ApiResponse<EmailSecurityRoute[]> result = await this.SendPostRequestAsync<EmailSecurityRoute[], object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityRoutesByPackageId"),packageId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Returns whatever string array the server sends in Data for the package.
		/// </summary>
		public string[] GetEmailSecurityMxHosts(int packageId)
		{
			ApiResponse<string[]> result = AsyncHelpers.RunSync<ApiResponse<string[]>>(() => this.SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityMxHosts"),packageId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<string[]> GetEmailSecurityMxHostsAsync(int packageId)
		{
			ApiResponse<string[]> result = await this.SendPostRequestAsync<string[], object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityMxHosts"),packageId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Posts the package id and returns the int from Data. A failed response throws rather than
		/// returning zero.
		/// </summary>
		public int GetEmailSecurityQuotaUsedValue(int packageId)
		{
			ApiResponse<int> result = AsyncHelpers.RunSync<ApiResponse<int>>(() => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityQuotaUsedValue"),packageId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<int> GetEmailSecurityQuotaUsedValueAsync(int packageId)
		{
			ApiResponse<int> result = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esEmailSecurity/GetEmailSecurityQuotaUsedValue"),packageId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Has the same shape as GetEmailSecurityQuotaUsedValue but posts to a separate route.
		/// </summary>
		public int GetDailyJournalEmailQuotaUsedValue(int packageId)
		{
			ApiResponse<int> result = AsyncHelpers.RunSync<ApiResponse<int>>(() => this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esEmailSecurity/GetDailyJournalEmailQuotaUsedValue"),packageId));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<int> GetDailyJournalEmailQuotaUsedValueAsync(int packageId)
		{
			ApiResponse<int> result = await this.SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esEmailSecurity/GetDailyJournalEmailQuotaUsedValue"),packageId);

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Sends itemId, packageId and emailAddress together in one anonymous object and returns
		/// the server's bool.
		/// </summary>
		public bool MailboxEmailSecurityEnabled(int itemId, int packageId, string emailAddress)
		{
			ApiResponse<bool> result = AsyncHelpers.RunSync<ApiResponse<bool>>(() => this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEmailSecurity/MailboxEmailSecurityEnabled"),new {itemId = itemId, packageId = packageId, emailAddress = emailAddress}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		public async Task<bool> MailboxEmailSecurityEnabledAsync(int itemId, int packageId, string emailAddress)
		{
			ApiResponse<bool> result = await this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEmailSecurity/MailboxEmailSecurityEnabled"),new {itemId = itemId, packageId = packageId, emailAddress = emailAddress});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Takes the same three values as MailboxEmailSecurityEnabled and sends the same body
		/// shape, differing only in the route.
		/// </summary>
		public bool MailboxDailyJournalEmailEnabled(int itemId, int packageId, string emailAddress)
		{
			ApiResponse<bool> result = AsyncHelpers.RunSync<ApiResponse<bool>>(() => this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEmailSecurity/MailboxDailyJournalEmailEnabled"),new {itemId = itemId, packageId = packageId, emailAddress = emailAddress}));

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}

		/// <summary>
		/// Async twin of MailboxDailyJournalEmailEnabled. Awaiting it throws on a failed response.
		/// </summary>
		public async Task<bool> MailboxDailyJournalEmailEnabledAsync(int itemId, int packageId, string emailAddress)
		{
			ApiResponse<bool> result = await this.SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esEmailSecurity/MailboxDailyJournalEmailEnabled"),new {itemId = itemId, packageId = packageId, emailAddress = emailAddress});

			if (!result.IsSuccess)
				throw result.GetException();

			return result.Data;
		}
	}
}
