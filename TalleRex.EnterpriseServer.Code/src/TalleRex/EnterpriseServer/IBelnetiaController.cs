/*
 * Declares Belnetia GSM site operations: testing service settings, then listing, paging, creating,
 * editing, deactivating and importing sites, and reading or changing their agents, site groups and
 * policies. Every member except BelnetiaTestSettings takes a packageId first; BelnetiaTestSettings
 * takes a serviceId. Site-level members add a string siteId.
 */
using System.Collections.Generic;
using TalleRex.Providers;
using TalleRex.Providers.Belnetia;

namespace TalleRex.EnterpriseServer
{
    public interface IBelnetiaController
	{
        //GSM Part
        bool ImportBelnetiaSitesAllowed(int packageId);

        void BelnetiaTestSettings(int serviceId, BelnetiaSettings settings);

        GsmSite GetBelnetiaGSMSite(int packageId, string siteId);

        GsmSite[] GetAllBelnetiaGSMSites(int packageId);

        GsmSite[] GetBelnetiaGSMSitesForImport(int packageId);

        /// <summary>
        /// Returns a page of sites. filterColumn and filterValue narrow the list, sortColumn orders
        /// it, and startRow and maximumRows set the window.
        /// </summary>
        GsmSitesPaged GetBelnetiaGSMSites(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        string CreateBelnetiaGSMSite(int packageId, GsmSite site);

        void EditBelnetiaGSMSite(int packageId, GsmSite site);

        /// <summary>
        /// The flag controls whether the site is also deactivated on the Belnetia side, not only in
        /// the panel.
        /// </summary>
        void DeactivateBelnetiaGSMSite(int packageId, string siteId, bool deactivateOnBelnetia);

        /// <summary>
        /// Takes the sites as a List, while the site lookups above return arrays.
        /// </summary>
        int ImportBelnetiaSites(int packageId, List<GsmSite> sites);

        int GetBelnetiaSeatsAllowedForCustomer(int packageId);
        
        // agents
        AgentsList GetBelnetiaAgentsBySite(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize, bool dispayNoContact, bool displayDeactivated);

        // site groups
        SiteGroupsList GetSiteGroups(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize);

        /// <summary>
        /// Returns a SiteGroupsList even though it is asked for a single groupId.
        /// </summary>
        SiteGroupsList GetSiteGroup(int packageId, string siteId, string groupId);

        void EditSiteGroup(int packageId, string siteId, SiteGroup group, int inheritance);

        void CreateSiteGroup(int packageId, string siteId, SiteGroup group);

        void DeleteSiteGroup(int packageId, string siteId, string groupId);

        // agents		
        bool DeactivateAgents(int packageId, string siteId, string[] agentIDs);

        AgentsList GetGSMSiteAgentDetails(int packageId, string siteId, string agentId);

        // policies
        SitePoliciesList GetSitePolicies(int packageId, string siteId);
    }
}
