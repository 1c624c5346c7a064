// The Lync server contract that the server agent's "LyncServer" service (TalleRex.Providers.WebServices) casts its provider to; its members are
// the calls of TalleRex.Server's LyncServerController. The response-group types are TalleRex.Providers.Base's Base.HostedSolution.Skype classes;
// LyncUserPlan and LyncFederationDomain carry no members here.
using System;
using System.Collections.Generic;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Skype;

namespace TalleRex.Providers.Lync
{
    public interface ILyncServer
    {
        String CreateOrganization(String organizationId, String sipDomain, Boolean enableConferencing, Boolean enableConferencingVideo, Int32 maxConferenceSize, Boolean enabledFederation, Boolean enabledEnterpriseVoice);
        String GetOrganizationTenantId(String organizationId);
        Boolean DeleteOrganization(String organizationId, String sipDomain);
        Boolean CreateUser(String organizationId, String userUpn, LyncUserPlan plan);
        LyncUser GetLyncUserGeneralSettings(String organizationId, String userUpn);
        Boolean SetLyncUserGeneralSettings(String organizationId, String userUpn, LyncUser lyncUser);
        Boolean SetLyncUserPlan(String organizationId, String userUpn, LyncUserPlan plan);
        Boolean DeleteUser(String userUpn);
        LyncFederationDomain[] GetFederationDomains(String organizationId);
        Boolean AddFederationDomain(String organizationId, String domainName, String proxyFqdn);
        Boolean RemoveFederationDomain(String organizationId, String domainName);
        void ReloadConfiguration();
        String[] GetPolicyList(LyncPolicyType type, String name);
        OrganizationUser[] GetUsersForImport(OrganizationUser[] users);
        Boolean SetUserGroupingID(OrganizationUser user, Guid groupingId);
        List<RgsAgentGroup> GetRgsAgentGroups(String organizationId, String namePrefix);
        RgsAgentGroup GetRgsAgentGroup(String organizationId, String name);
        Boolean SetRgsAgentGroup(String organizationId, RgsAgentGroup group);
        Boolean RemoveRgsAgentGroup(String organizationId, String name);
        List<RgsQueue> GetRgsQueues(String organizationId, String namePrefix);
        RgsQueue GetRgsQueue(String organizationId, String name);
        Boolean SetRgsQueue(String organizationId, RgsQueue queue);
        Boolean RemoveRgsQueue(String organizationId, String name);
        List<RgsHolidaySet> GetRgsHolidaySets(String organizationId);
        List<RgsWorkflow> GetRgsWorkflows(String organizationId, String namePrefix);
        RgsWorkflow GetRgsWorkflow(String organizationId, String name);
        Boolean SetRgsWorkflow(String organizationId, RgsWorkflow workflow);
        Boolean RemoveRgsWorkflow(String organizationId, String name);
    }
}

namespace TalleRex.Providers.HostedSolution
{
    [Serializable]
    public class LyncUserPlan
    {
        // TalleRex.EnterpriseServer.DataBase's LyncUserPlans columns, the ones the portal's plans grid reads.
        public int LyncUserPlanId { get; set; }
        public string LyncUserPlanName { get; set; }
        public int LyncUserPlanType { get; set; }
        public bool IsDefault { get; set; }
    }

    [Serializable]
    public class LyncFederationDomain
    {
        public string DomainName { get; set; }
    }
}
