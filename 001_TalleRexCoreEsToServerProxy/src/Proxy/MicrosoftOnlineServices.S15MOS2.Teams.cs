using System;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using BoolResult = TalleRex.Providers.Base.ResultObjects.BoolResult;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// The Teams calls the enterprise server's TeamsController makes (the provider contract ITeamsService names none of
    /// them): each posts its arguments under the caller's parameter names and throws when the server agent reports failure.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public BoolResult SetTeamsUserPlan(string tenantId, string userPrincipalName, string azureObjectId, TeamsUserPlan plan)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BoolResult, object>(EnviromentHelper.SetTeamsUserPlan, new { tenantId, userPrincipalName, azureObjectId, plan }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public BoolResult SetTeamsUserPlanForUsers(string tenantId, string[] userPrincipalNames, TeamsUserPlan plan, bool notChangeOrgWidePolicies)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BoolResult, object>(EnviromentHelper.SetTeamsUserPlanForUsers, new { tenantId, userPrincipalNames, plan, notChangeOrgWidePolicies }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public TeamsUser[] GetTeamsUsers(string tenantId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TeamsUser[], object>(EnviromentHelper.GetTeamsUsers, new { tenantId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public TeamsUser[] GetTeamsUser(string tenantId, string userPrincipalName, string azureObjectId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TeamsUser[], object>(EnviromentHelper.GetTeamsUser, new { tenantId, userPrincipalName, azureObjectId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public TeamsUser GetTeamsUserGeneralSettings(string tenantId, string userPrincipalName, string azureObjectId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TeamsUser, object>(EnviromentHelper.GetTeamsUserGeneralSettings, new { tenantId, userPrincipalName, azureObjectId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public TeamsUserPlan GeTeamsUserPlanWithGlobalSettings(string tenantId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<TeamsUserPlan, object>(EnviromentHelper.GeTeamsUserPlanWithGlobalSettings, new { tenantId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public BoolResult CreateOrUpdateTeamsPolicies(string tenantId, TeamsUserPlan plan)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BoolResult, object>(EnviromentHelper.CreateOrUpdateTeamsPolicies, new { tenantId, plan }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }
    }
}
