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
        public BoolResult SetTeamsUserPlan(string tenantId, string userPrincipalName, string azureObjectId, TeamsUserPlan plan) =>
            Post<BoolResult>(EnviromentHelper.SetTeamsUserPlan, new { tenantId, userPrincipalName, azureObjectId, plan });

        public BoolResult SetTeamsUserPlanForUsers(string tenantId, string[] userPrincipalNames, TeamsUserPlan plan, bool notChangeOrgWidePolicies) =>
            Post<BoolResult>(EnviromentHelper.SetTeamsUserPlanForUsers, new { tenantId, userPrincipalNames, plan, notChangeOrgWidePolicies });

        public TeamsUser[] GetTeamsUsers(string tenantId) =>
            Post<TeamsUser[]>(EnviromentHelper.GetTeamsUsers, new { tenantId });

        public TeamsUser[] GetTeamsUser(string tenantId, string userPrincipalName, string azureObjectId) =>
            Post<TeamsUser[]>(EnviromentHelper.GetTeamsUser, new { tenantId, userPrincipalName, azureObjectId });

        public TeamsUser GetTeamsUserGeneralSettings(string tenantId, string userPrincipalName, string azureObjectId) =>
            Post<TeamsUser>(EnviromentHelper.GetTeamsUserGeneralSettings, new { tenantId, userPrincipalName, azureObjectId });

        public TeamsUserPlan GeTeamsUserPlanWithGlobalSettings(string tenantId) =>
            Post<TeamsUserPlan>(EnviromentHelper.GeTeamsUserPlanWithGlobalSettings, new { tenantId });

        public BoolResult CreateOrUpdateTeamsPolicies(string tenantId, TeamsUserPlan plan) =>
            Post<BoolResult>(EnviromentHelper.CreateOrUpdateTeamsPolicies, new { tenantId, plan });
    }
}
