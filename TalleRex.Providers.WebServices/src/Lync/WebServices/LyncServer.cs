// The "LyncServer" service that TalleRex.Server's LyncServerController creates with `new LyncServer()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Collections.Generic;
using TalleRex.Core.Web;
using TalleRex.Providers.Lync;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Skype;

namespace TalleRex.Providers.Lync.WebServices
{
    public class LyncServer : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.Lync.ILyncServer LyncServerProvider
        {
            get { return (TalleRex.Providers.Lync.ILyncServer)Provider; }
        }

        public String CreateOrganization(String organizationId, String sipDomain, Boolean enableConferencing, Boolean enableConferencingVideo, Int32 maxConferenceSize, Boolean enabledFederation, Boolean enabledEnterpriseVoice)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateOrganization", ProviderSettings.ProviderName);
                var result = LyncServerProvider.CreateOrganization(organizationId, sipDomain, enableConferencing, enableConferencingVideo, maxConferenceSize, enabledFederation, enabledEnterpriseVoice);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateOrganization", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateOrganization", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String GetOrganizationTenantId(String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetOrganizationTenantId", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetOrganizationTenantId(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetOrganizationTenantId", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetOrganizationTenantId", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean DeleteOrganization(String organizationId, String sipDomain)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteOrganization", ProviderSettings.ProviderName);
                var result = LyncServerProvider.DeleteOrganization(organizationId, sipDomain);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteOrganization", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteOrganization", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean CreateUser(String organizationId, String userUpn, LyncUserPlan plan)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateUser", ProviderSettings.ProviderName);
                var result = LyncServerProvider.CreateUser(organizationId, userUpn, plan);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public LyncUser GetLyncUserGeneralSettings(String organizationId, String userUpn)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetLyncUserGeneralSettings", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetLyncUserGeneralSettings(organizationId, userUpn);
                TalleRex.Core.Log.WriteEnd("'{0}' GetLyncUserGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetLyncUserGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean SetLyncUserGeneralSettings(String organizationId, String userUpn, LyncUser lyncUser)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetLyncUserGeneralSettings", ProviderSettings.ProviderName);
                var result = LyncServerProvider.SetLyncUserGeneralSettings(organizationId, userUpn, lyncUser);
                TalleRex.Core.Log.WriteEnd("'{0}' SetLyncUserGeneralSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetLyncUserGeneralSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean SetLyncUserPlan(String organizationId, String userUpn, LyncUserPlan plan)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetLyncUserPlan", ProviderSettings.ProviderName);
                var result = LyncServerProvider.SetLyncUserPlan(organizationId, userUpn, plan);
                TalleRex.Core.Log.WriteEnd("'{0}' SetLyncUserPlan", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetLyncUserPlan", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean DeleteUser(String userUpn)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteUser", ProviderSettings.ProviderName);
                var result = LyncServerProvider.DeleteUser(userUpn);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public LyncFederationDomain[] GetFederationDomains(String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetFederationDomains", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetFederationDomains(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetFederationDomains", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetFederationDomains", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean AddFederationDomain(String organizationId, String domainName, String proxyFqdn)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddFederationDomain", ProviderSettings.ProviderName);
                var result = LyncServerProvider.AddFederationDomain(organizationId, domainName, proxyFqdn);
                TalleRex.Core.Log.WriteEnd("'{0}' AddFederationDomain", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddFederationDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean RemoveFederationDomain(String organizationId, String domainName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveFederationDomain", ProviderSettings.ProviderName);
                var result = LyncServerProvider.RemoveFederationDomain(organizationId, domainName);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveFederationDomain", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveFederationDomain", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ReloadConfiguration()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ReloadConfiguration", ProviderSettings.ProviderName);
                LyncServerProvider.ReloadConfiguration();
                TalleRex.Core.Log.WriteEnd("'{0}' ReloadConfiguration", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ReloadConfiguration", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public String[] GetPolicyList(LyncPolicyType type, String name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPolicyList", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetPolicyList(type, name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetPolicyList", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPolicyList", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public OrganizationUser[] GetUsersForImport(OrganizationUser[] users)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUsersForImport", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetUsersForImport(users);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUsersForImport", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUsersForImport", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean SetUserGroupingID(OrganizationUser user, Guid groupingId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetUserGroupingID", ProviderSettings.ProviderName);
                var result = LyncServerProvider.SetUserGroupingID(user, groupingId);
                TalleRex.Core.Log.WriteEnd("'{0}' SetUserGroupingID", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetUserGroupingID", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<RgsAgentGroup> GetRgsAgentGroups(String organizationId, String namePrefix)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRgsAgentGroups", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetRgsAgentGroups(organizationId, namePrefix);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRgsAgentGroups", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRgsAgentGroups", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public RgsAgentGroup GetRgsAgentGroup(String organizationId, String name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRgsAgentGroup", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetRgsAgentGroup(organizationId, name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRgsAgentGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRgsAgentGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean SetRgsAgentGroup(String organizationId, RgsAgentGroup group)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetRgsAgentGroup", ProviderSettings.ProviderName);
                var result = LyncServerProvider.SetRgsAgentGroup(organizationId, group);
                TalleRex.Core.Log.WriteEnd("'{0}' SetRgsAgentGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetRgsAgentGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean RemoveRgsAgentGroup(String organizationId, String name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveRgsAgentGroup", ProviderSettings.ProviderName);
                var result = LyncServerProvider.RemoveRgsAgentGroup(organizationId, name);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveRgsAgentGroup", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveRgsAgentGroup", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<RgsQueue> GetRgsQueues(String organizationId, String namePrefix)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRgsQueues", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetRgsQueues(organizationId, namePrefix);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRgsQueues", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRgsQueues", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public RgsQueue GetRgsQueue(String organizationId, String name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRgsQueue", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetRgsQueue(organizationId, name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRgsQueue", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRgsQueue", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean SetRgsQueue(String organizationId, RgsQueue queue)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetRgsQueue", ProviderSettings.ProviderName);
                var result = LyncServerProvider.SetRgsQueue(organizationId, queue);
                TalleRex.Core.Log.WriteEnd("'{0}' SetRgsQueue", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetRgsQueue", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean RemoveRgsQueue(String organizationId, String name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveRgsQueue", ProviderSettings.ProviderName);
                var result = LyncServerProvider.RemoveRgsQueue(organizationId, name);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveRgsQueue", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveRgsQueue", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<RgsHolidaySet> GetRgsHolidaySets(String organizationId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRgsHolidaySets", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetRgsHolidaySets(organizationId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRgsHolidaySets", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRgsHolidaySets", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<RgsWorkflow> GetRgsWorkflows(String organizationId, String namePrefix)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRgsWorkflows", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetRgsWorkflows(organizationId, namePrefix);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRgsWorkflows", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRgsWorkflows", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public RgsWorkflow GetRgsWorkflow(String organizationId, String name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetRgsWorkflow", ProviderSettings.ProviderName);
                var result = LyncServerProvider.GetRgsWorkflow(organizationId, name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetRgsWorkflow", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetRgsWorkflow", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean SetRgsWorkflow(String organizationId, RgsWorkflow workflow)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetRgsWorkflow", ProviderSettings.ProviderName);
                var result = LyncServerProvider.SetRgsWorkflow(organizationId, workflow);
                TalleRex.Core.Log.WriteEnd("'{0}' SetRgsWorkflow", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetRgsWorkflow", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public Boolean RemoveRgsWorkflow(String organizationId, String name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveRgsWorkflow", ProviderSettings.ProviderName);
                var result = LyncServerProvider.RemoveRgsWorkflow(organizationId, name);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveRgsWorkflow", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveRgsWorkflow", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
