/*
 * Exposes deferred account on/off scheduling, pending active-user request handling, role-template
 * organization lookups and token-based user verification as client calls on the esOrganizations
 * proxy. Every member takes the same path: EnviromentHelper.GetUri turns an "esOrganizations/..."
 * route into a URI, and the inherited SendPostRequestAsync posts the arguments there. A response
 * whose IsSuccess is false is never handed back; the exception from GetException is thrown
 * instead. Most operations come as a pair: the async form awaits the request, and the sync form
 * blocks on the same call through AsyncHelpers.RunSync. This part of the class declares no fields,
 * so each call carries everything it needs in its arguments.
 */
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.HostedSolution.UserRoles;
using TalleRex.EnterpriseServer.Base.PendingActiveUserRequests;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.Providers.Base.HostedSolution.AutomationIntegration;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;


namespace TalleRex.EnterpriseServer.Client
{
	public partial class esOrganizations : ServiceProxy
	{
		/// <summary>
		/// Packs userId and templateId into one anonymous object, so both travel in a single body
		/// under those property names. Renaming a property changes the shape of what is posted.
		/// </summary>
		public UserRoleTemplateOrganization[] GetUserRoleTemplateOrganizations(int userId, int templateId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleTemplateOrganization[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplateOrganizations"), new { userId = userId, templateId = templateId }));
			// Callers see a failed call only as the thrown exception. On success, Data is returned
			// as received, with no null check.
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Uses the same route and payload as the blocking form above, so a change to either the
		/// route string or the property names must be made in both.
		/// </summary>
		public async Task<UserRoleTemplateOrganization[]> GetUserRoleTemplateOrganizationsAsync(int userId, int templateId)
		{
			var response = await SendPostRequestAsync<UserRoleTemplateOrganization[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplateOrganizations"), new { userId = userId, templateId = templateId });
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Unlike the template-organizations call, userId is posted on its own rather than wrapped
		/// under a named property.
		/// </summary>
		public UserRoleTemplateTargetOrganization[] GetUserRoleTemplateTargetOrganizations(int userId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<UserRoleTemplateTargetOrganization[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplateTargetOrganizations"), userId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<UserRoleTemplateTargetOrganization[]> GetUserRoleTemplateTargetOrganizationsAsync(int userId)
		{
			var response = await SendPostRequestAsync<UserRoleTemplateTargetOrganization[], object>(EnviromentHelper.GetUri("esOrganizations/GetUserRoleTemplateTargetOrganizations"), userId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// All four arguments go out in one object. scheduleDate is sent exactly as given, with no
		/// time-zone conversion here. The int result is taken straight from the response.
		/// </summary>
		public int ScheduleOrgUserDeferredOnOff(int orgItemId, int accountId, DateTime scheduleDate, bool activate)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/ScheduleOrgUserDeferredOnOff"), new { orgItemId = orgItemId, accountId = accountId, scheduleDate = scheduleDate, activate = activate }));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Awaitable form of the scheduling call. The payload must stay identical to the blocking
		/// form's so both reach the endpoint with the same shape.
		/// </summary>
		public async Task<int> ScheduleOrgUserDeferredOnOffAsync(int orgItemId, int accountId, DateTime scheduleDate, bool activate)
		{
			var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esOrganizations/ScheduleOrgUserDeferredOnOff"), new { orgItemId = orgItemId, accountId = accountId, scheduleDate = scheduleDate, activate = activate });
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Void operations use the non-generic SendPostRequestAsync. Only the success flag is
		/// checked, and nothing is returned when it passes.
		/// </summary>
		public void CancelScheduledOrgUserDeferredOnOff(int accountId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/CancelScheduledOrgUserDeferredOnOff"), accountId));
			if (!response.IsSuccess) throw response.GetException();
		}

		/// <summary>
		/// The returned Task faults with the GetException exception when the response is not
		/// successful, so awaiting it rethrows.
		/// </summary>
		public async Task CancelScheduledOrgUserDeferredOnOffAsync(int accountId)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/CancelScheduledOrgUserDeferredOnOff"), accountId);
			if (!response.IsSuccess) throw response.GetException();
		}

		/// <summary>
		/// Keyed by accountId alone, the same value Cancel posts. The ScheduleInfo comes back
		/// exactly as the response carries it.
		/// </summary>
		public ScheduleInfo GetScheduledOrgUserDeferredOnOff(int accountId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ScheduleInfo, object>(EnviromentHelper.GetUri("esOrganizations/GetScheduledOrgUserDeferredOnOff"), accountId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<ScheduleInfo> GetScheduledOrgUserDeferredOnOffAsync(int accountId)
		{
			var response = await SendPostRequestAsync<ScheduleInfo, object>(EnviromentHelper.GetUri("esOrganizations/GetScheduledOrgUserDeferredOnOff"), accountId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Takes the orgItemId, the same kind of id passed when scheduling, and returns the array
		/// as received without filtering or sorting.
		/// </summary>
		public ScheduleInfo[] GetAllOrgUserDeferredOnOffSchedules(int orgItemId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ScheduleInfo[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrgUserDeferredOnOffSchedules"), orgItemId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<ScheduleInfo[]> GetAllOrgUserDeferredOnOffSchedulesAsync(int orgItemId)
		{
			var response = await SendPostRequestAsync<ScheduleInfo[], object>(EnviromentHelper.GetUri("esOrganizations/GetAllOrgUserDeferredOnOffSchedules"), orgItemId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// orgId and queryOptions are wrapped together. queryOptions is forwarded untouched, so any
		/// paging or filtering it describes is applied outside this method.
		/// </summary>
		public PagedData<PendingActiveUserRequest> GetPendingActiveUserRequests(int orgId, DataQueryOptions queryOptions)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PagedData<PendingActiveUserRequest>, object>(EnviromentHelper.GetUri("esOrganizations/GetPendingActiveUserRequests"), new { orgId = orgId, queryOptions = queryOptions }));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<PagedData<PendingActiveUserRequest>> GetPendingActiveUserRequestsAsync(int orgId, DataQueryOptions queryOptions)
		{
			var response = await SendPostRequestAsync<PagedData<PendingActiveUserRequest>, object>(EnviromentHelper.GetUri("esOrganizations/GetPendingActiveUserRequests"), new { orgId = orgId, queryOptions = queryOptions });
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Has no parameters but still posts an empty anonymous object, so the call fits the same
		/// SendPostRequestAsync overload used by the other typed members.
		/// </summary>
		public bool IsPendingActiveUserRequestsEnabled()
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/IsPendingActiveUserRequestsEnabled"), new { }));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<bool> IsPendingActiveUserRequestsEnabledAsync()
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/IsPendingActiveUserRequestsEnabled"), new { });
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Posts only the bare requestId. Failure surfaces as an exception, never as a return
		/// value.
		/// </summary>
		public void ApproveActiveUserRequest(int requestId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/ApproveActiveUserRequest"), requestId));
			if (!response.IsSuccess) throw response.GetException();
		}

		public async Task ApproveActiveUserRequestAsync(int requestId)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/ApproveActiveUserRequest"), requestId);
			if (!response.IsSuccess) throw response.GetException();
		}

		/// <summary>
		/// rejectionReason is sent as given, null or empty included, because no check happens on
		/// this side.
		/// </summary>
		public void RejectActiveUserRequest(int requestId, string rejectionReason)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RejectActiveUserRequest"), new { requestId = requestId, rejectionReason = rejectionReason }));
			if (!response.IsSuccess) throw response.GetException();
		}

		/// <summary>
		/// Same payload as the blocking reject call, awaited instead of run through RunSync.
		/// </summary>
		public async Task RejectActiveUserRequestAsync(int requestId, string rejectionReason)
		{
			var response = await SendPostRequestAsync(EnviromentHelper.GetUri("esOrganizations/RejectActiveUserRequest"), new { requestId = requestId, rejectionReason = rejectionReason });
			if (!response.IsSuccess) throw response.GetException();
		}

		/// <summary>
		/// Looks up one request by its id and returns the details unexamined.
		/// </summary>
		public ActiveUserRequestDetails GetActiveUserRequestById(int requestId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ActiveUserRequestDetails, object>(EnviromentHelper.GetUri("esOrganizations/GetActiveUserRequestById"), requestId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<ActiveUserRequestDetails> GetActiveUserRequestByIdAsync(int requestId)
		{
			var response = await SendPostRequestAsync<ActiveUserRequestDetails, object>(EnviromentHelper.GetUri("esOrganizations/GetActiveUserRequestById"), requestId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// The whole CreateActiveUserRequestData is posted as the body itself rather than under a
		/// property name. Only response.IsSuccess is checked; the Result&lt;int&gt; payload is
		/// returned unexamined, so the caller must read any outcome it carries.
		/// </summary>
		public Result<int> AddCreateUserRequest(CreateActiveUserRequestData data)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Result<int>, object>(EnviromentHelper.GetUri("esOrganizations/AddCreateUserRequest"), data));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Awaitable twin of the create-request call, with the same caveat that the
		/// Result&lt;int&gt; is not inspected here.
		/// </summary>
		public async Task<Result<int>> AddCreateUserRequestAsync(CreateActiveUserRequestData data)
		{
			var response = await SendPostRequestAsync<Result<int>, object>(EnviromentHelper.GetUri("esOrganizations/AddCreateUserRequest"), data);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Posts the bare orgId and returns the required-field description as received.
		/// </summary>
		public CreateUserAutomationIntegrationRequiredFields GetCreateUserAutomationIntegrationRequiredFields(int orgId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<CreateUserAutomationIntegrationRequiredFields, object>(EnviromentHelper.GetUri("esOrganizations/GetCreateUserAutomationIntegrationRequiredFields"), orgId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<CreateUserAutomationIntegrationRequiredFields> GetCreateUserAutomationIntegrationRequiredFieldsAsync(int orgId)
		{
			var response = await SendPostRequestAsync<CreateUserAutomationIntegrationRequiredFields, object>(EnviromentHelper.GetUri("esOrganizations/GetCreateUserAutomationIntegrationRequiredFields"), orgId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Posts the bare orgId and returns the boolean from the response unchanged.
		/// </summary>
		public bool GetCreateUserAutoApprove(int orgId)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/GetCreateUserAutoApprove"), orgId));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<bool> GetCreateUserAutoApproveAsync(int orgId)
		{
			var response = await SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esOrganizations/GetCreateUserAutoApprove"), orgId);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// The Guid token is the entire body. The user name string is returned as received, with no
		/// null or empty check.
		/// </summary>
		public string GetPasswordResetTokenUserName(Guid token)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetPasswordResetTokenUserName"), token));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<string> GetPasswordResetTokenUserNameAsync(Guid token)
		{
			var response = await SendPostRequestAsync<string, object>(EnviromentHelper.GetUri("esOrganizations/GetPasswordResetTokenUserName"), token);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Posts the bare token and passes back whatever AccessToken the response holds.
		/// </summary>
		public AccessToken GetUserVerificationAccessToken(Guid token)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<AccessToken, object>(EnviromentHelper.GetUri("esOrganizations/GetUserVerificationAccessToken"), token));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		public async Task<AccessToken> GetUserVerificationAccessTokenAsync(Guid token)
		{
			var response = await SendPostRequestAsync<AccessToken, object>(EnviromentHelper.GetUri("esOrganizations/GetUserVerificationAccessToken"), token);
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}

		/// <summary>
		/// Blocks through RunSync like the other sync members. As with AddCreateUserRequest, the
		/// ResultObject is returned without inspection, so only an unsuccessful response raises an
		/// exception here.
		/// </summary>
		public ResultObject SendUserVerificationPinCodeSms(Guid token)
		{
			var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esOrganizations/SendUserVerificationPinCodeSms"), token));
			if (!response.IsSuccess) throw response.GetException();
			return response.Data;
		}
	}
}
