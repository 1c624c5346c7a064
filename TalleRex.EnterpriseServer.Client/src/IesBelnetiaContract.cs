#region Using directives
using System.ServiceModel;
using System.CodeDom.Compiler;
using TalleRex.Providers.Belnetia;
#endregion

namespace TalleRex.EnterpriseServer
{
    [ServiceContract(Namespace = "http://smbsaas/TalleRex/enterpriseserver/", Name = "esBelnetia")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    public interface IesBelnetiaContract
    {
        [OperationContract]
        bool ImportBelnetiaSitesAllowed(int packageId);

        [OperationContract]
        void BelnetiaTestSettings(int serviceId, BelnetiaSettings settings);

        [OperationContract]
        GsmSite GetBelnetiaGSMSite(int packageId, string siteId);

        [OperationContract]
        GsmSite[] GetAllBelnetiaGSMSites(int packageId);

        [OperationContract]
        GsmSite[] GetBelnetiaGSMSitesForImport(int packageId);

        [OperationContract]
        GsmSitesPaged GetBelnetiaGSMSites(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [OperationContract]
        GsmAdmin[] GetBelnetiaGSMSiteAdmins(int packageId, string siteId);

        [OperationContract]
        void ChangeSiteAdminAccessLevel(int packageId, string siteId, GsmSiteAdminEditEntry[] admins);

        [OperationContract]
        string CreateBelnetiaGSMSite(int packageId, GsmSite site);

        [OperationContract]
        void EditBelnetiaGSMSite(int packageId, GsmSite site);

        [OperationContract]
        void DeactivateBelnetiaGSMSite(int packageId, string siteId, bool deactivateOnBelnetia);

        [OperationContract]
        int ImportBelnetiaSites(int packageId, GsmSite[] sites);

        [OperationContract]
        int GetBelnetiaSeatsAllowedForCustomer(int packageId);

        [OperationContract]
        AgentsList GetBelnetiaAgentsBySite(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize, bool dispayNoContact, bool displayDeactivated);

        [OperationContract]
        bool DeactivateAgents(int packageId, string siteId, string[] agentIDs);

        [OperationContract]
        int GetNoContactDaysValue();

        [OperationContract]
        AgentsList GetGSMSiteAgentDetails(int packageId, string siteId, string agentId);

        [OperationContract]
        SiteGroupsList GetSiteGroups(int packageId, string siteId, string filterColumn, string filterValue, string sortColumn, int startRow, int pageSize);

        [OperationContract]
        SiteGroupsList GetSiteGroup(int packageId, string siteId, string groupId);

        [OperationContract]
        void EditSiteGroup(int packageId, string siteId, SiteGroup group, int inheritance);

        [OperationContract]
        void CreateSiteGroup(int packageId, string siteId, SiteGroup group);

        [OperationContract]
        void DeleteSiteGroup(int packageId, string siteId, string groupId);

        [OperationContract]
        SitePoliciesList GetSitePolicies(int packageId, string siteId);
    }
}
