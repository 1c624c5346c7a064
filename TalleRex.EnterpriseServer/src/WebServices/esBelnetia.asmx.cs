using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.ServiceModel;
using System.ServiceModel.Web;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Belnetia;


namespace TalleRex.EnterpriseServer.WebServices
{
    /// <summary>
    /// Exposed both as an ASMX web service and as a WCF contract. Each method carries both
    /// [WebMethod] and [OperationContract], so adding a method with only one of them publishes it
    /// on that stack alone. The two namespace strings are kept identical so clients of either stack
    /// see the same contract namespace.
    /// </summary>
    [System.ServiceModel.ServiceContract(Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode = System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Required)]
    [WebService(Namespace = "http://elvilio/TalleRex/enterpriseserver/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [Microsoft.Web.Services3.Policy("ServerPolicy")]
    [ToolboxItem(false)]
    public class esBelnetia : WebService, IBelnetiaController
    {
        #region CustomerControl Methods
        
        /// <summary>
        /// Checks package sttings and determines if import of sites is allowed or not
        /// </summary>
        /// <param name="packageId">Pachage identifier</param>
        /// <returns>True if import of customer sites allowed for package</returns>
        [WebMethod]
        [OperationContract, WebGet]
        public bool ImportBelnetiaSitesAllowed(int packageId)
        {
            // Every member only forwards to the shared BelnetiaController instance and holds no
            // state of its own. Checks, quota rules and provider calls all live in the controller,
            // so changes of behaviour belong there and not here.
            return Singleton<BelnetiaController>.Inst.ImportBelnetiaSitesAllowed(packageId);
        }

        /// <summary>
        /// Tests the settings.
        /// </summary>
        /// <param name="serviceId">The service id.</param>
        /// <param name="settings">The settings.</param>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public void BelnetiaTestSettings(int serviceId, BelnetiaSettings settings)
        {
            // Bound to POST over the WCF web binding, so the complex BelnetiaSettings object
            // travels in the body. Nothing is returned, so a caller
            // learns that the test failed only through whatever the controller throws.
            Singleton<BelnetiaController>.Inst.BelnetiaTestSettings(serviceId, settings);
        }

        /// <summary>
        /// Gets the GSM site.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebGet]
        public GsmSite GetBelnetiaGSMSite(int packageId, string siteId)
        {
            return Singleton<BelnetiaController>.Inst.GetBelnetiaGSMSite(packageId, siteId);
        }

        /// <summary>
        /// Gets all GSM sites.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebGet]
        public GsmSite[] GetAllBelnetiaGSMSites(int  packageId)
        {
            return Singleton<BelnetiaController>.Inst.GetAllBelnetiaGSMSites(packageId);
        }

        /// <summary>
        /// Gets the belnetia GSM sites for import.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebGet]
        public GsmSite[] GetBelnetiaGSMSitesForImport(int packageId)
        {
            return Singleton<BelnetiaController>.Inst.GetBelnetiaGSMSitesForImport(packageId);
        }

        /// <summary>
        /// Gets the GSM sites paged.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="filterColumn">The filter column.</param>
        /// <param name="filterValue">The filter value.</param>
        /// <param name="sortColumn">The sort column.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="maximumRows">The maximum rows.</param>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebGet]
        public GsmSitesPaged GetBelnetiaGSMSites(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            // The filter, sort and paging arguments are passed through unchanged; this layer
            // neither validates startRow and maximumRows nor limits them. Empty or out-of-range
            // values get whatever handling the controller gives them.
            return Singleton<BelnetiaController>.Inst.GetBelnetiaGSMSites(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        }

        /// <summary>
        /// Gets the GSM site Account Managers.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebGet]
        public GsmAdmin[] GetBelnetiaGSMSiteAdmins(int packageId, string siteId)
        {
            return Singleton<BelnetiaController>.Inst.GetBelnetiaGSMSiteAdmins(packageId, siteId);
        }

        /// <summary>
        /// Modify site admin access level
        /// </summary>
        /// <param name="packageId">Package ID of User Account Space</param>
        /// <param name="siteId">Site Identifier</param>
        /// <param name="admins">The list of selected Site Administrators</param>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public void ChangeSiteAdminAccessLevel(int packageId, string siteId, GsmSiteAdminEditEntry[] admins)
        {
            // Changes the access level of site administrators, so under WCF it is bound to POST,
            // with the admins array in the body.
            Singleton<BelnetiaController>.Inst.ChangeSiteAdminAccessLevel(packageId, siteId, admins);
        }

        /// <summary>
        /// Creates the belnetia GSM site.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="site">The site.</param>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public string CreateBelnetiaGSMSite(int packageId, GsmSite site)
        {
            // One of the few operations bound to POST under WCF. The returned string comes
            // straight from the controller and is passed back to the caller unchanged.
            return Singleton<BelnetiaController>.Inst.CreateBelnetiaGSMSite(packageId, site);
        }

        /// <summary>
        /// Edits the belnetia GSM site.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="site">The site.</param>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public void EditBelnetiaGSMSite(int packageId, GsmSite site)
        {
            // Modifies an existing site, and is bound to POST like CreateBelnetiaGSMSite.
            Singleton<BelnetiaController>.Inst.EditBelnetiaGSMSite(packageId, site);
        }

        /// <summary>
        /// Deactivates the belnetia GSM site.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="deactivateOnBelnetia">if set to <c>true</c> [deactivate on belnetia].</param>
        [WebMethod]
        [OperationContract, WebGet]
        public void DeactivateBelnetiaGSMSite(int packageId, string siteId, bool deactivateOnBelnetia)
        {
            // deactivateOnBelnetia is passed through untouched; whether the site is also
            // deactivated at the provider or only locally is decided by the controller.
            Singleton<BelnetiaController>.Inst.DeactivateBelnetiaGSMSite(packageId, siteId, deactivateOnBelnetia);
        }

        /// <summary>
        /// Import selected sites from web portal
        /// </summary>
        /// <param name="packageId">Parent package identifier</param>
        /// <param name="sites">Sites available from web portal</param>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public int ImportBelnetiaSites(int packageId, List<GsmSite> sites)
        {
            // Returns the controller's integer result as is. This method does not check
            // ImportBelnetiaSitesAllowed itself, so any permission or quota gate for imports has to
            // happen in the controller or before the call.
            return Singleton<BelnetiaController>.Inst.ImportBelnetiaSites(packageId, sites);
        }

        /// <summary>
        /// Gets  the number of seats allowed for customer by checking users parent packages
        /// </summary>
        /// <param name="packageId">User famespace package id</param>
        /// <returns>Number of seats allowed</returns>
        [WebMethod]
        [OperationContract, WebGet]
        public int GetBelnetiaSeatsAllowedForCustomer(int packageId)
        {
            // The package id is handed over as given; working out the allowed seat count from
            // parent packages is done entirely in the controller.
            return Singleton<BelnetiaController>.Inst.GetBelnetiaSeatsAllowedForCustomer(packageId);
        }

        /// <summary>
        /// Returns list of agents from currently selected site
        /// </summary>
        /// <param name="packageId">User package identifier</param>
        /// <param name="siteId">Site identifier</param>
        /// <param name="filterColumn">Filter column name</param>
        /// <param name="filterValue">Filter value</param>
        /// <param name="sortColumn">Sort column</param>
        /// <param name="startRow">Start row number for paged display</param>
        /// <param name="pageSize">Number of rows to retrieve</param>
        /// <param name="dispayNoContact">indicates whether to display agents not reported in X days</param>
        /// <param name="displayDeactivated">indicates whether to display deactivated agents</param>
        /// <returns>The paged list of agents</returns>
        [WebMethod]
        [OperationContract, WebGet]
        public AgentsList GetBelnetiaAgentsBySite(int packageId, string siteId, string filterColumn,
            string filterValue, string sortColumn, int startRow, int pageSize, bool dispayNoContact, bool displayDeactivated)
        {
            // The parameter name dispayNoContact is part of the public signature for both stacks.
            // Renaming it changes the SOAP element and query parameter name and breaks existing
            // callers.
            return Singleton<BelnetiaController>.Inst.GetBelnetiaAgentsBySite(packageId, siteId, filterColumn,
                filterValue, sortColumn, startRow, pageSize, dispayNoContact, displayDeactivated);
        }

        /// <summary>
        /// Deactivates the agents.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="agentIDs">The agent i ds.</param>
        /// <returns>Returns true when function success</returns>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public bool DeactivateAgents(int packageId, string siteId, string[] agentIDs)
        {
            // Bound to POST, as it deactivates agents. The agent id array is forwarded
            // without checks for null, empty or duplicate entries.
            return Singleton<BelnetiaController>.Inst.DeactivateAgents(packageId, siteId, agentIDs);
        }

        /// <summary>
        /// Gets the no contact days value.
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebGet]
        public int GetNoContactDaysValue()
        {
            // Takes no package or site, so the value is the same for every caller; it is the
            // threshold behind the dispayNoContact option of GetBelnetiaAgentsBySite.
            return Singleton<BelnetiaController>.Inst.GetNoContactDaysValue();
        }

        /// <summary>
        /// Gets the agent details by id.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="agentId">The agent id.</param>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebGet]
        public AgentsList GetGSMSiteAgentDetails(int packageId, string siteId, string agentId)
        {
            return Singleton<BelnetiaController>.Inst.GetGSMSiteAgentDetails(packageId, siteId, agentId);
        }

        /// <summary>
        /// Gets the belnetia site groups.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="filterColumn">The filter column.</param>
        /// <param name="filterValue">The filter value.</param>
        /// <param name="sortColumn">The sort column.</param>
        /// <param name="startRow">The start row.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <returns>Returns the site groups</returns>
        [WebMethod]
        [OperationContract, WebGet]
        public SiteGroupsList GetSiteGroups(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize)
        {
            return Singleton<BelnetiaController>.Inst.GetSiteGroups(packageId, siteId, filterColumn, filterValue, sortColumn, startRow, pageSize);
        }

        /// <summary>
        /// Gets the site group.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns></returns>
        [WebMethod]
        [OperationContract, WebGet]
        public SiteGroupsList GetSiteGroup(int packageId, string siteId, string groupId)
        {
            // Returns a SiteGroupsList rather than a single SiteGroup, so callers must read the
            // group out of the list.
            return Singleton<BelnetiaController>.Inst.GetSiteGroup(packageId, siteId, groupId);
        }

        /// <summary>
        /// Edits the site group.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="group">The group.</param>
        /// <param name="inheritance">The inheritance.</param>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public void EditSiteGroup(int packageId, string siteId, SiteGroup group, int inheritance)
        {
            // The inheritance argument is a plain int forwarded unchanged; its meaning and range
            // are defined by the controller. Bound to POST like CreateSiteGroup, as it modifies a group.
            Singleton<BelnetiaController>.Inst.EditSiteGroup(packageId, siteId, group, inheritance);
        }

        /// <summary>
        /// Creates the site group.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="group">The group.</param>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "POST")]
        public void CreateSiteGroup(int packageId, string siteId, SiteGroup group)
        {
            Singleton<BelnetiaController>.Inst.CreateSiteGroup(packageId, siteId, group);
        }

        /// <summary>
        /// Deletes the site group.
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="groupId">The group id.</param>
        [WebMethod]
        [OperationContract, WebInvoke(Method = "DELETE")]
        public void DeleteSiteGroup(int packageId, string siteId, string groupId)
        {
            // The only operation bound to the DELETE verb under WCF; the ASMX endpoint still takes
            // it as an ordinary SOAP call.
            Singleton<BelnetiaController>.Inst.DeleteSiteGroup(packageId, siteId, groupId);
        }


        /// <summary>
        /// Fill dropdown with list of provisining scenarios from BelneTia
        /// </summary>
        /// <param name="packageId">The package id.</param>
        /// <param name="siteId">The site id.</param>
        /// <returns>Returns the site pilicies</returns>
        [WebMethod]
        [OperationContract, WebGet]
        public SitePoliciesList GetSitePolicies(int packageId, string siteId)
        {
            // Unlike the other list methods this one takes no filter or paging arguments, and the
            // whole policy list is returned in one call.
            return Singleton<BelnetiaController>.Inst.GetSitePolicies(packageId, siteId);
        }
        
        #endregion



    }
}
