/*
 * Declares the Belnetia contract, keyed by packageId in most calls. It covers settings checks and
 * proxy lookup by serviceId, and Gsm site listing, creation, editing, import and deactivation.
 * Under a site it covers groups, admins, policies and agents. Site lists can be exported to a
 * MemoryStream for a report.
 */
using System.Collections.Generic;
using TalleRex.Core.Common.Providers.Base.Belnetia;

namespace TalleRex.EnterpriseServer
{
    public interface IBelnetiaController
    {
        #region Belnetia settings
        bool ImportBelnetiaSitesAllowed(int packageId);
        CoreEsToServerProxy.Proxy.Belnetia GetBelnetiaProxy(int serviceId);
        void BelnetiaTestSettings(int serviceId, Core.Common.Providers.Base.Belnetia.BelnetiaSettings settings);
        #endregion

        #region Gsm Methods
        GsmSite GetBelnetiaGSMSite(int packageId, string siteId);
        GsmSite[] GetAllBelnetiaGSMSites(int packageId);
        GsmAdmin[] GetBelnetiaGSMSiteAdmins(int packageId, string siteId);
        void ChangeSiteAdminAccessLevel(int packageId, string siteId, GsmSiteAdminEditEntry[] admins);
        GsmSite[] GetBelnetiaGSMSitesForImport(int packageId);
        GsmSitesPaged GetBelnetiaGSMSites(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        string CreateBelnetiaGSMSite(int packageId, GsmSite site);
        void EditBelnetiaGSMSite(int packageId, GsmSite site);
        int ImportBelnetiaSites(int packageId, List<GsmSite> sites);
        #endregion

        #region Site groups and agents methods
        void CreateSiteGroup(int packageId, string siteId, SiteGroup group);
        void EditSiteGroup(int packageId, string siteId, SiteGroup group, int inheritance);
        void DeleteSiteGroup(int packageId, string siteId, string groupId);
        int GetBelnetiaSeatsAllowedForCustomer(int packageId);
        /// <summary>
        /// deactivateOnBelnetia defaults to true, so callers pass false to opt out of that part.
        /// </summary>
        void DeactivateBelnetiaGSMSite(int packageId, string siteId, bool deactivateOnBelnetia = true);
        /// <summary>
        /// Paged by startRow and pageSize where the site listing uses maximumRows. The two display
        /// flags are also taken by GetCustomerSites.
        /// </summary>
        AgentsList GetBelnetiaAgentsBySite(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize, bool dispayNoContact, bool displayDeactivated);
        SitePoliciesList GetSitePolicies(int packageId, string siteId);
        SiteGroupsList GetSiteGroup(int packageId, string siteId, string groupId);
        SiteGroupsList GetSiteGroups(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize);
        int GetNoContactDaysValue();
        /// <summary>
        /// Takes a batch of agent id strings and answers with one bool for the whole batch rather
        /// than a result per agent.
        /// </summary>
        bool DeactivateAgents(int packageId, string siteId, string[] agentIDs);

        AgentsList GetGSMSiteAgentDetails(int packageId, string siteId, string agentId);

        System.IO.MemoryStream GenerateBelnetiaReportExcelData(List<GsmSite> sites);
        /// <summary>
        /// isRecursive defaults to false. maximumRows caps the list with no startRow, so this call
        /// has no paging offset.
        /// </summary>
        List<GsmSite> GetCustomerSites(int packageId, int maximumRows, bool dispayNoContact, bool displayDeactivated, bool isRecursive = false);
        #endregion
    }
}
