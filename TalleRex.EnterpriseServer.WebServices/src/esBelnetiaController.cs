namespace TalleRex.EnterpriseServer.WebServices
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using System.Xml.Serialization;
    using TalleRex.EnterpriseServer;
    using TalleRex.Providers.ResultObjects;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.Belnetia;
    using System.Web.Http;

    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DesignerCategory("")]
    [Core.Web.SecurityPolicy("ServerPolicy")]
    [DebuggerStepThrough]
    [RoutePrefix("esBelnetia")]
    [ToolboxItem(false)]
    public class esBelnetiaController : ApiController
    {
        private esBelnetia _service = new esBelnetia();
        [HttpGet, Route("ImportBelnetiaSitesAllowed/{packageId}")]
        public bool ImportBelnetiaSitesAllowed(int packageId)
         {
            return _service.ImportBelnetiaSitesAllowed(packageId);
        }
        [HttpPost, Route("BelnetiaTestSettings/{serviceId}")]
        public void BelnetiaTestSettings(int serviceId, [FromBody] BelnetiaSettings settings)
         {
            _service.BelnetiaTestSettings(serviceId, settings);
        }
        [HttpGet, Route("GetBelnetiaGSMSite/{packageId}/{siteId}")]
        public GsmSite GetBelnetiaGSMSite(int packageId, string siteId)
         {
            return _service.GetBelnetiaGSMSite(packageId, siteId);
        }
        [HttpGet, Route("GetAllBelnetiaGSMSites/{packageId}")]
        public GsmSite[] GetAllBelnetiaGSMSites(int packageId)
         {
            return _service.GetAllBelnetiaGSMSites(packageId);
        }
        [HttpGet, Route("GetBelnetiaGSMSitesForImport/{packageId}")]
        public GsmSite[] GetBelnetiaGSMSitesForImport(int packageId)
         {
            return _service.GetBelnetiaGSMSitesForImport(packageId);
        }

        [FromBody]
        public class GetBelnetiaGSMSitesArgs
        {
            public int packageId;
            public int startRow;
            public int maximumRows;

            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
        }

        [HttpPost, Route("GetBelnetiaGSMSites")]
        public GsmSitesPaged GetBelnetiaGSMSites([FromBody] GetBelnetiaGSMSitesArgs body)
         {
            return _service.GetBelnetiaGSMSites(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }
        [HttpGet, Route("GetBelnetiaGSMSiteAdmins/{packageId}/{siteId}")]
        public GsmAdmin[] GetBelnetiaGSMSiteAdmins(int packageId, string siteId)
         {
            return _service.GetBelnetiaGSMSiteAdmins(packageId, siteId);
        }
        [HttpPatch, Route("ChangeSiteAdminAccessLevel/{packageId}/{siteId}")]
        public void ChangeSiteAdminAccessLevel(int packageId, string siteId, [FromBody] GsmSiteAdminEditEntry[] admins)
         {
            _service.ChangeSiteAdminAccessLevel(packageId, siteId, admins);
        }
        [HttpPost, Route("CreateBelnetiaGSMSite/{packageId}")]
        public string CreateBelnetiaGSMSite(int packageId, [FromBody] GsmSite site)
         {
            return _service.CreateBelnetiaGSMSite(packageId, site);
        }
        [HttpPost, Route("EditBelnetiaGSMSite/{packageId}")]
        public void EditBelnetiaGSMSite(int packageId, [FromBody] GsmSite site)
         {
            _service.EditBelnetiaGSMSite(packageId, site);
        }
        [HttpGet, Route("DeactivateBelnetiaGSMSite/{packageId}/{siteId}/{deactivateOnBelnetia}")]
        public void DeactivateBelnetiaGSMSite(int packageId, string siteId, bool deactivateOnBelnetia)
         {
            _service.DeactivateBelnetiaGSMSite(packageId, siteId, deactivateOnBelnetia);
        }
        [HttpPost, Route("ImportBelnetiaSites/{packageId}")]
        public int ImportBelnetiaSites(int packageId, [FromBody] List<GsmSite> sites)
         {
            return _service.ImportBelnetiaSites(packageId, sites);
        }
        [HttpGet, Route("GetBelnetiaSeatsAllowedForCustomer/{packageId}")]
        public int GetBelnetiaSeatsAllowedForCustomer(int packageId)
         {
            return _service.GetBelnetiaSeatsAllowedForCustomer(packageId);
        }

        [FromBody]
        public class GetBelnetiaAgentsBySiteArgs
        {
            public int packageId;
            public int startRow;
            public int pageSize;
            public bool dispayNoContact;
            public bool displayDeactivated;

            public string siteId { get; set; }
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
        }

        [HttpPost, Route("GetBelnetiaAgentsBySite")]
        public AgentsList GetBelnetiaAgentsBySite([FromBody] GetBelnetiaAgentsBySiteArgs body)
         {
            return _service.GetBelnetiaAgentsBySite(body.packageId, body.siteId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.pageSize, body.dispayNoContact, body.displayDeactivated);
        }
        [HttpPost, Route("DeactivateAgents/{packageId}/{siteId}")]
        public bool DeactivateAgents(int packageId, string siteId, [FromBody] string[] agentIDs)
         {
            return _service.DeactivateAgents(packageId, siteId, agentIDs);
        }
        [HttpGet, Route("GetNoContactDaysValue")]
        public int GetNoContactDaysValue()
         {
            return _service.GetNoContactDaysValue();
        }
        [HttpGet, Route("GetGSMSiteAgentDetails/{packageId}/{siteId}/{agentId}")]
        public AgentsList GetGSMSiteAgentDetails(int packageId, string siteId, string agentId)
         {
            return _service.GetGSMSiteAgentDetails(packageId, siteId, agentId);
        }

        [FromBody]
        public class GetSiteGroupsArgs
        {
            public int packageId;
            public int startRow;
            public int pageSize;

            public string siteId { get; set; }
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
        }

        [HttpPost, Route("GetSiteGroups")]
        public SiteGroupsList GetSiteGroups([FromBody] GetSiteGroupsArgs body)
         {
            return _service.GetSiteGroups(body.packageId, body.siteId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.pageSize);
        }
        [HttpGet, Route("GetSiteGroup/{packageId}/{siteId}/{groupId}")]
        public SiteGroupsList GetSiteGroup(int packageId, string siteId, string groupId)
         {
            return _service.GetSiteGroup(packageId, siteId, groupId);
        }

        [FromBody]
        public class EditSiteGroupArgs
        {
            public int packageId;
            public SiteGroup group;
            public int inheritance;

            public string siteId { get; set; }
        }

        [HttpPost, Route("EditSiteGroup")]
        public void EditSiteGroup([FromBody] EditSiteGroupArgs body)
         {
            _service.EditSiteGroup(body.packageId, body.siteId, body.group, body.inheritance);
        }
        [HttpPost, Route("CreateSiteGroup/{packageId}/{siteId}")]
        public void CreateSiteGroup(int packageId, string siteId, [FromBody] SiteGroup group)
         {
            _service.CreateSiteGroup(packageId, siteId, group);
        }
        [HttpDelete, Route("DeleteSiteGroup/{packageId}/{siteId}/{groupId}")]
        public void DeleteSiteGroup(int packageId, string siteId, string groupId)
         {
            _service.DeleteSiteGroup(packageId, siteId, groupId);
        }
        [HttpGet, Route("GetSitePolicies/{packageId}/{siteId}")]
        public SitePoliciesList GetSitePolicies(int packageId, string siteId)
         {
            return _service.GetSitePolicies(packageId, siteId);
        }
    }
}
