/*
 * Declares the operations a Belnetia server provider exposes: checking its settings, and reading,
 * creating, editing and deactivating GSM sites with their admins, groups, policies, agents and
 * machine status. Apart from the settings check and the all-sites listing, each call is scoped by
 * a site id string.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.DirectoryServices;

namespace TalleRex.Providers.Belnetia
{
    public interface IBelnetiaServer
    {
        void TestSettings(BelnetiaSettings settings);

        //List Console
        GsmSite GetGSMSite(string siteId);
        GsmSite[] GetGSMSites();
        GsmAdmin[] GetGSMSiteAdmins(string siteId);
        void ChangeSiteAdminAccessLevel(string siteId, GsmSiteAdminEditEntry[] admins);
        string CreateGSMSite(GsmSite site);
        void EditGSMSite(GsmSite site);
        void DeactivateGSMSite(string siteId);

        SiteGroupsList GetSiteGroups(string siteId);
        void CreateSiteGroup(SiteGroup group, string siteId);
        void EditSiteGroup(string siteId, SiteGroup group, int inheritance);
        void DeleteSiteGroup(string siteId, string groupId);
        /// <summary>
        /// Looking up a single group id still returns the list type used for all of a site's
        /// groups.
        /// </summary>
        SiteGroupsList GetSiteGroup(string siteId, string groupId);

        SitePoliciesList GetGSMSitePolicies(string siteId);

        void DeactivateEndpoints(string siteId, string[] endpointsIDs);
        AgentsList GetAgentsList(int pageSize, int pageNr, int noContactDays, string siteId, bool dispayNoContact,
                                 bool displayDeactivated, string filterValue);

        /// <summary>
        /// One agent's detail comes back in the same list type as the paged listing.
        /// </summary>
        AgentsList GetGSMSiteAgentDetail(string siteId, string agentId);
        MachineStatus GetMachineStatus(string siteId, string machineId);
    }

}
