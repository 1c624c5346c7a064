/*
 * Exposes the Belnetia hosting provider's site, admin, agent, group and policy operations both as
 * an ASMX web service and as a WCF contract with REST bindings. Every operation reads the
 * configured provider through BelnetiaProvider and forwards its arguments unchanged, returning
 * whatever the provider returns. Validation, errors and results therefore all come from the
 * IBelnetiaServer implementation. Each operation also declares a SOAP header bound to a member
 * named Settings that this class does not declare, so it relies on the base
 * HostingServiceProviderWebService for it.
 */
using System.Web;
using System.Web.Services;
using System.ComponentModel;
using TalleRex.Core.Web.WCF;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using Microsoft.Web.Services3;

namespace TalleRex.Providers.Belnetia.WebServices
{
    /// <summary>
    /// The ASMX WebService and the WCF ServiceContract are given the same namespace, so both
    /// endpoints share one XML namespace. The Required compatibility mode below means WCF hosting
    /// must enable ASP.NET compatibility, or the service will not activate.
    /// </summary>
    [WebService(Namespace = "http://services.example/TalleRex/server/")]
    [PolicyAttribute("ServerPolicy")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ServiceContract(Namespace = "http://services.example/TalleRex/server/")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [SoapHeaders()]
    public class Belnetia : TalleRex.Providers.HostingServiceProviderWebService
    {
        /// <summary>
        /// The cast assumes the configured provider implements IBelnetiaServer; any other provider
        /// type throws InvalidCastException on the first call, not at startup.
        /// </summary>
        private IBelnetiaServer BelnetiaProvider
        {
            // The cast runs again on every property read and nothing is cached, so each web method
            // performs its own cast before forwarding.
            get { return (IBelnetiaServer)Provider; }
        }

        /// <summary>
        /// Two SoapHeader attributes name the same Settings member: one unqualified, from the
        /// imported namespaces, and one from System.Web.Services.Protocols. Every operation below
        /// carries this same pair.
        /// </summary>
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebGet]
        [WebMethod]
        [OperationContract]
        public void TestSettings(BelnetiaSettings stgs)
        {
            // The method returns nothing, so a failed settings check can reach the caller only as
            // an exception thrown by the provider.
            BelnetiaProvider.TestSettings(stgs);
        }

        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebGet]
        public GsmSite GetGSMSite(string siteId)
        {
            // siteId is passed through as given; no null or empty check happens here.
            return BelnetiaProvider.GetGSMSite(siteId);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebGet]
        public GsmSite[] GetGSMSites()
        {
            return BelnetiaProvider.GetGSMSites();
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [WebGet]
        [OperationContract]
        public GsmAdmin[] GetGSMSiteAdmins(string siteId)
        {
            return BelnetiaProvider.GetGSMSiteAdmins(siteId);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebGet]
        public void ChangeSiteAdminAccessLevel(string siteId, GsmSiteAdminEditEntry[] admins)
        {
            // The admins array is forwarded as is, so a null or empty array reaches the provider
            // unchanged.
            BelnetiaProvider.ChangeSiteAdminAccessLevel(siteId,admins);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method="POST")]
        public string CreateGSMSite(GsmSite site)
        {
            // Mapped to HTTP POST for REST callers; the string the provider returns is handed back
            // unchanged.
            return BelnetiaProvider.CreateGSMSite(site);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebGet]
        public void EditGSMSite(GsmSite site)
        {
            BelnetiaProvider.EditGSMSite(site);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebGet]
        public void DeactivateGSMSite(string siteId)
        {
            BelnetiaProvider.DeactivateGSMSite(siteId);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebGet]
        [OperationContract]
        [WebMethod]
        public AgentsList GetAgentsList(int pageSize, int pageNr, int noContactDays, string siteId, bool dispayNoContact, bool displayDeactivated, string filterValue)
        {
            // All seven paging and filter arguments pass straight through in the same order. A
            // pageSize or pageNr of zero or below is interpreted, or rejected, only by the
            // provider.
            return BelnetiaProvider.GetAgentsList(pageSize, pageNr, noContactDays, siteId, dispayNoContact, displayDeactivated, filterValue);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [WebGet]
        [OperationContract]
        public void DeactivateEndpoints(string siteId,string[] endpointIDs)
        {
            BelnetiaProvider.DeactivateEndpoints(siteId, endpointIDs);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebGet]
        public AgentsList GetGSMSiteAgentDetail(string siteId,string endpointId)
        {
            // Returns the same AgentsList type as GetAgentsList, so a single agent's detail
            // arrives in the list shape.
            return BelnetiaProvider.GetGSMSiteAgentDetail(siteId, endpointId);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [WebMethod]
        public SiteGroupsList GetSiteGroups(string siteId)
        {
            return BelnetiaProvider.GetSiteGroups(siteId);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebGet]
        public void EditSiteGroup(string siteId,SiteGroup group,int inheritance)
        {
            // The integer inheritance is forwarded without any range check.
            BelnetiaProvider.EditSiteGroup(siteId, group,inheritance);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateSiteGroup(SiteGroup group,string siteId)
        {
            // Unlike the other site-group calls, this one takes the group before siteId and
            // forwards them in that order.
            BelnetiaProvider.CreateSiteGroup(group, siteId);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [WebInvoke(Method = "DELETE")]
        [OperationContract]
        public void DeleteSiteGroup(string siteId, string groupId)
        {
            // Mapped to HTTP DELETE for REST callers; it is the only operation here that uses that
            // verb.
            BelnetiaProvider.DeleteSiteGroup(siteId, groupId);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [WebGet]
        [OperationContract]
        public SiteGroupsList GetSiteGroup(string siteId, string groupId)
        {
            // Returns a SiteGroupsList rather than a single SiteGroup, the same type as
            // GetSiteGroups.
            return BelnetiaProvider.GetSiteGroup(siteId, groupId);
        }
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [WebGet]
        public SitePoliciesList GetGSMSitePolicies(string siteId)
        {
            return BelnetiaProvider.GetGSMSitePolicies(siteId);
        }
    }
}
