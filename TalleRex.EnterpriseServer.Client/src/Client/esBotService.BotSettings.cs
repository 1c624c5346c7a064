/*
 * Wraps operations of the remote bot service as client methods on the esBotService proxy. Each
 * method builds an endpoint address from "esBotService/" plus the operation name with
 * EnviromentHelper.GetUri, posts a payload through SendPostRequestAsync, and returns the
 * response's Data. A response whose IsSuccess is false is turned into an exception by GetException
 * and thrown, so callers get either a value or an exception, never a failed response.
 * Parameterless calls post an empty anonymous object, single-argument calls post the bare value,
 * and multi-argument calls bundle their arguments into one anonymous object. Most operations come
 * in pairs: an awaitable version and a blocking one that sends the same request through
 * AsyncHelpers.RunSync.
 */
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Bot;
using TalleRex.EnterpriseServer.Base.Bot.Policy;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.AgentModel;
using TalleRex.EnterpriseServer.Base.TicketBoardRouting;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esBotService : ServiceProxy
    {

		#region Async methods

		/// <summary>
		/// Only an awaitable form appears here, so callers must await it. The operation takes no
		/// arguments, so an empty anonymous object is posted to keep the same request shape as the
		/// other calls.
		/// </summary>
		public async Task<CustomerOrganizationInfo[]> GetCustomersWithOrganizationsAsync()
		{
			var response = await this.SendPostRequestAsync<CustomerOrganizationInfo[]>(EnviromentHelper.GetUri("esBotService/GetCustomersWithOrganizations"), new { });
			// The failure check runs before Data is read. Without it, a failed call would hand
			// callers whatever Data holds instead of raising the server's error.
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		#endregion

		#region Sync methods

		/// <summary>
		/// Blocking twin of IsBotEnabledForTenantAsync. Both post the tenant Guid as the whole body
		/// to the same path, so a change to the endpoint name or argument has to be made in both.
		/// </summary>
		public bool IsBotEnabledForTenant(Guid tenantId)
		{
			// RunSync waits for the async request on the calling thread, so that thread is held
			// until the response arrives. The success check and returned value then behave exactly
			// as in the async form.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esBotService/IsBotEnabledForTenant"), tenantId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		/// <summary>
		/// A server-side failure throws rather than returning false. A false result therefore means
		/// the request succeeded and the answer was no.
		/// </summary>
		public async Task<bool> IsBotEnabledForTenantAsync(Guid tenantId)
		{
			var response = await this.SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esBotService/IsBotEnabledForTenant"), tenantId);
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// No argument is sent, only an empty anonymous object, so nothing in this request ties the
		/// returned options to a particular user or tenant.
		/// </summary>
		public BotPolicyOptions GetBotPolicyOptions()
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<BotPolicyOptions>(EnviromentHelper.GetUri("esBotService/GetBotPolicyOptions"), new { }));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<BotPolicyOptions> GetBotPolicyOptionsAsync()
		{
			var response = await this.SendPostRequestAsync<BotPolicyOptions>(EnviromentHelper.GetUri("esBotService/GetBotPolicyOptions"), new { });
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Posts the bare userId integer as the body. The async variant below uses the identical
		/// path and payload.
		/// </summary>
		public CheckInTelriVanSettings GetCheckInTelriVanSettings(int userId)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<CheckInTelriVanSettings>(EnviromentHelper.GetUri("esBotService/GetCheckInTelriVanSettings"), userId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<CheckInTelriVanSettings> GetCheckInTelriVanSettingsAsync(int userId)
		{
			var response = await this.SendPostRequestAsync<CheckInTelriVanSettings>(EnviromentHelper.GetUri("esBotService/GetCheckInTelriVanSettings"), userId);
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Posts userId alone and returns the response Data as an array of routing rules.
		/// GetBoardRoutingSettingsAsync sends the same request.
		/// </summary>
		public RoutingRuleExt[] GetBoardRoutingSettings(int userId)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<RoutingRuleExt[]>(EnviromentHelper.GetUri("esBotService/GetBoardRoutingSettings"), userId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<RoutingRuleExt[]> GetBoardRoutingSettingsAsync(int userId)
		{
			var response = await this.SendPostRequestAsync<RoutingRuleExt[]>(EnviromentHelper.GetUri("esBotService/GetBoardRoutingSettings"), userId);
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// The AgentModelType value is the entire body, so the filtering by model type is decided
		/// by the endpoint, not by this client.
		/// </summary>
		public AgentModelSettingsExt[] GetAgentEndpoints(AgentModelType modelType)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<AgentModelSettingsExt[]>(EnviromentHelper.GetUri("esBotService/GetAgentEndpoints"), modelType));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<AgentModelSettingsExt[]> GetAgentEndpointsAsync(AgentModelType modelType)
		{
			var response = await this.SendPostRequestAsync<AgentModelSettingsExt[]>(EnviromentHelper.GetUri("esBotService/GetAgentEndpoints"), modelType);
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Parameterless yes/no query, like IsAzureTicketSearchConfigured. A failed request throws
		/// instead of reading as "not configured".
		/// </summary>
		public bool IsDocumentIndexingConfigured()
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esBotService/IsDocumentIndexingConfigured"), new { }));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<bool> IsDocumentIndexingConfiguredAsync()
		{
			var response = await this.SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esBotService/IsDocumentIndexingConfigured"), new { });
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Posts the raw email string as the body, and the username comes back as the response's
		/// string Data.
		/// </summary>
		public string GetConnectwiseMemberUsernameByEmail(string email)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<string>(EnviromentHelper.GetUri("esBotService/GetConnectwiseMemberUsernameByEmail"), email));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<string> GetConnectwiseMemberUsernameByEmailAsync(string email)
		{
			var response = await this.SendPostRequestAsync<string>(EnviromentHelper.GetUri("esBotService/GetConnectwiseMemberUsernameByEmail"), email);
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		public IDictionary<string, int> GetConnectwiseMembersOpenedTicketsCount(string[] memberIds, int schedulingGroupId)
		{
			// Both arguments travel in one anonymous object with properties memberIds and
			// schedulingGroupId. The property names, not the parameter order, shape the payload,
			// so renaming either one changes what is sent.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<IDictionary<string, int>>(EnviromentHelper.GetUri("esBotService/GetConnectwiseMembersOpenedTicketsCount"), new { memberIds = memberIds, schedulingGroupId = schedulingGroupId }));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<IDictionary<string, int>> GetConnectwiseMembersOpenedTicketsCountAsync(string[] memberIds, int schedulingGroupId)
		{
			var response = await this.SendPostRequestAsync<IDictionary<string, int>>(EnviromentHelper.GetUri("esBotService/GetConnectwiseMembersOpenedTicketsCount"), new { memberIds = memberIds, schedulingGroupId = schedulingGroupId });
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Uses the same two-property payload pattern as the opened-tickets count, but the second
		/// property is contactEmail instead of schedulingGroupId. The result maps string keys to
		/// integer counts.
		/// </summary>
		public IDictionary<string, int> GetTicketCountsForMembersByContactEmail(string[] memberIds, string contactEmail)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<IDictionary<string, int>>(EnviromentHelper.GetUri("esBotService/GetTicketCountsForMembersByContactEmail"), new { memberIds = memberIds, contactEmail = contactEmail }));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<IDictionary<string, int>> GetTicketCountsForMembersByContactEmailAsync(string[] memberIds, string contactEmail)
		{
			var response = await this.SendPostRequestAsync<IDictionary<string, int>>(EnviromentHelper.GetUri("esBotService/GetTicketCountsForMembersByContactEmail"), new { memberIds = memberIds, contactEmail = contactEmail });
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Sends a single memberId rather than an array, paired with contactEmail. The result is a
		/// list of ConnectWiseApiTicket objects.
		/// </summary>
		public IList<ConnectWiseApiTicket> GetOpenedTicketsForMemberByContactEmail(string memberId, string contactEmail)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<IList<ConnectWiseApiTicket>>(EnviromentHelper.GetUri("esBotService/GetOpenedTicketsForMemberByContactEmail"), new { memberId = memberId, contactEmail = contactEmail }));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<IList<ConnectWiseApiTicket>> GetOpenedTicketsForMemberByContactEmailAsync(string memberId, string contactEmail)
		{
			var response = await this.SendPostRequestAsync<IList<ConnectWiseApiTicket>>(EnviromentHelper.GetUri("esBotService/GetOpenedTicketsForMemberByContactEmail"), new { memberId = memberId, contactEmail = contactEmail });
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Posts the identifier string alone and returns a single ConnectWiseSystemMember.
		/// </summary>
		public ConnectWiseSystemMember GetSystemMemberByIdentifier(string identifier)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<ConnectWiseSystemMember>(EnviromentHelper.GetUri("esBotService/GetSystemMemberByIdentifier"), identifier));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<ConnectWiseSystemMember> GetSystemMemberByIdentifierAsync(string identifier)
		{
			var response = await this.SendPostRequestAsync<ConnectWiseSystemMember>(EnviromentHelper.GetUri("esBotService/GetSystemMemberByIdentifier"), identifier);
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Posts organizationUserId alone. GetMcpServerPolicyOptionsWithSecrets takes the same
		/// argument and returns the same type from a different path, so the two differ only by
		/// which endpoint is called.
		/// </summary>
		public McpServerPolicyOptions GetMcpServerPolicyOptions(int organizationUserId)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<McpServerPolicyOptions>(EnviromentHelper.GetUri("esBotService/GetMcpServerPolicyOptions"), organizationUserId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<McpServerPolicyOptions> GetMcpServerPolicyOptionsAsync(int organizationUserId)
		{
			var response = await this.SendPostRequestAsync<McpServerPolicyOptions>(EnviromentHelper.GetUri("esBotService/GetMcpServerPolicyOptions"), organizationUserId);
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Differs from GetMcpServerPolicyOptions only in the endpoint name; the payload and return
		/// type are identical.
		/// </summary>
		public McpServerPolicyOptions GetMcpServerPolicyOptionsWithSecrets(int organizationUserId)
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<McpServerPolicyOptions>(EnviromentHelper.GetUri("esBotService/GetMcpServerPolicyOptionsWithSecrets"), organizationUserId));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<McpServerPolicyOptions> GetMcpServerPolicyOptionsWithSecretsAsync(int organizationUserId)
		{
			var response = await this.SendPostRequestAsync<McpServerPolicyOptions>(EnviromentHelper.GetUri("esBotService/GetMcpServerPolicyOptionsWithSecrets"), organizationUserId);
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		public McpServerPolicyOptions SaveMcpServerPolicyOptions(int userId, McpServerPolicyOptions options)
		{
			// userId and options are sent together in one anonymous object. The method returns the
			// McpServerPolicyOptions carried back in the response, not the options argument that
			// was passed in.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<McpServerPolicyOptions>(EnviromentHelper.GetUri("esBotService/SaveMcpServerPolicyOptions"), new { userId = userId, options = options }));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<McpServerPolicyOptions> SaveMcpServerPolicyOptionsAsync(int userId, McpServerPolicyOptions options)
		{
			var response = await this.SendPostRequestAsync<McpServerPolicyOptions>(EnviromentHelper.GetUri("esBotService/SaveMcpServerPolicyOptions"), new { userId = userId, options = options });
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Parameterless yes/no check posted with an empty anonymous object. As with the other
		/// checks, a failure throws instead of returning false.
		/// </summary>
		public bool IsAzureTicketSearchConfigured()
		{
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esBotService/IsAzureTicketSearchConfigured"), new { }));
			if (!result.IsSuccess) { throw result.GetException(); }
			return result.Data;
		}

		public async Task<bool> IsAzureTicketSearchConfiguredAsync()
		{
			var response = await this.SendPostRequestAsync<bool>(EnviromentHelper.GetUri("esBotService/IsAzureTicketSearchConfigured"), new { });
			if (!response.IsSuccess) { throw response.GetException(); }
			return response.Data;
		}

		/// <summary>
		/// Only a blocking form appears here. subject and description are nullable and go into the
		/// payload unchanged, with no local check. The three contact fields are non-nullable by
		/// annotation only, which does not stop a null at run time.
		/// </summary>
		public int CreateTicket(string contactFirstName, string contactLastName, string contactEmail, string? subject, string? description)
		{
			// All five arguments are bundled into one anonymous object, keyed by property name as
			// in the other multi-argument calls.
			var result = AsyncHelpers.RunSync(async () => await SendPostRequestAsync<int>(EnviromentHelper.GetUri("esBotService/CreateTicket"), new { contactFirstName = contactFirstName, contactLastName = contactLastName, contactEmail = contactEmail, subject = subject, description = description }));
			if (!result.IsSuccess) { throw result.GetException(); }
			// The integer returned is the response Data after the success check; this client does
			// no further validation of it.
			return result.Data;
		}


        #endregion

    }
}
