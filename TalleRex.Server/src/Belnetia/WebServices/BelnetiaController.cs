namespace TalleRex.Providers.Belnetia.WebServices {
	using System.Web;
	using System.Diagnostics;
	using TalleRex.Core.Web;
	using TalleRex.Providers.Base;
	using TalleRex.Providers.Belnetia;
	using System.CodeDom.Compiler;
	using System.Net.Http;
	using System.ComponentModel;
	using System.Web.Http;

	/// <remarks/>
	[RoutePrefix("Belnetia")]
	[SecurityPolicy("ServerPolicy")]
	[DesignerCategory("")]
	[ToolboxItem(false)]
	[GeneratedCode("TalleRex", "2.0.0.2586")]
	[DebuggerStepThrough()]
	public class BelnetiaController : ApiController {

		[HttpPost()]
		[Route("TestSettings")]
		public void TestSettings([FromBody]TalleRex.Providers.Belnetia.BelnetiaSettings stgs) {
			_service.TestSettings(stgs);
		}

		[HttpGet()]
		[Route("GetGSMSite/{siteId}")]
		public TalleRex.Providers.Belnetia.GsmSite GetGSMSite(string siteId) {
			return _service.GetGSMSite(siteId);
		}

		[HttpGet()]
		[Route("GetGSMSites")]
		public TalleRex.Providers.Belnetia.GsmSite[] GetGSMSites() {
			return _service.GetGSMSites();
		}

		[HttpGet()]
		[Route("GetGSMSiteAdmins/{siteId}")]
		public TalleRex.Providers.Belnetia.GsmAdmin[] GetGSMSiteAdmins(string siteId) {
			return _service.GetGSMSiteAdmins(siteId);
		}

		[FromBody()]
		public class ChangeSiteAdminAccessLevelArgs {
			public string siteId { get; set; }
			public TalleRex.Providers.Belnetia.GsmSiteAdminEditEntry[] admins { get; set; }
		}
		[HttpPost()]
		[Route("ChangeSiteAdminAccessLevel")]
		public void ChangeSiteAdminAccessLevel([FromBody()]ChangeSiteAdminAccessLevelArgs body) {
			_service.ChangeSiteAdminAccessLevel(body.siteId, body.admins);
		}

		[HttpPost()]
		[Route("CreateGSMSite")]
		public string CreateGSMSite([FromBody()]TalleRex.Providers.Belnetia.GsmSite site) {
			return _service.CreateGSMSite(site);
		}

		[HttpPost()]
		[Route("EditGSMSite")]
		public void EditGSMSite([FromBody()]TalleRex.Providers.Belnetia.GsmSite site) {
			_service.EditGSMSite(site);
		}

		[HttpGet()]
		[Route("DeactivateGSMSite/{siteId}")]
		public void DeactivateGSMSite(string siteId) {
			_service.DeactivateGSMSite(siteId);
		}

		[FromBody()]
		public class GetAgentsListArgs {
			public string siteId { get; set; }
			public int pageSize;
			public int pageNr;
			public int noContactDays;
			public bool dispayNoContact;
			public bool displayDeactivated;
			public string filterValue { get; set; }
		}
		[HttpPost()]
		[Route("GetAgentsList")]
		public TalleRex.Providers.Belnetia.AgentsList GetAgentsList([FromBody()]GetAgentsListArgs body) {
			return _service.GetAgentsList(body.pageSize, body.pageNr, body.noContactDays, body.siteId, body.dispayNoContact, body.displayDeactivated, body.filterValue);
		}

		[FromBody()]
		public class DeactivateEndpointsArgs {
			public string siteId { get; set; }
			public string[] endpointIDs { get; set; }
		}
		[HttpPost()]
		[Route("DeactivateEndpoints")]
		public void DeactivateEndpoints([FromBody()]DeactivateEndpointsArgs body) {
			_service.DeactivateEndpoints(body.siteId, body.endpointIDs);
		}

		[HttpGet()]
		[Route("GetGSMSiteAgentDetail/{siteId}/{endpointId}")]
		public TalleRex.Providers.Belnetia.AgentsList GetGSMSiteAgentDetail(string siteId, string endpointId) {
			return _service.GetGSMSiteAgentDetail(siteId, endpointId);
		}

		[HttpGet()]
		[Route("GetSiteGroups/{siteId}")]
		public TalleRex.Providers.Belnetia.SiteGroupsList GetSiteGroups(string siteId) {
			return _service.GetSiteGroups(siteId);
		}

		[FromBody()]
		public class EditSiteGroupArgs {
			public string siteId { get; set; }
			public TalleRex.Providers.Belnetia.SiteGroup group;
			public int inheritance;
		}
		[HttpPost()]
		[Route("EditSiteGroup")]
		public void EditSiteGroup([FromBody()]EditSiteGroupArgs body) {
			_service.EditSiteGroup(body.siteId, body.group, body.inheritance);
		}

		[FromBody()]
		public class CreateSiteGroupArgs {
			public string siteId { get; set; }
			public TalleRex.Providers.Belnetia.SiteGroup group;
		}
		[HttpPost()]
		[Route("CreateSiteGroup")]
		public void CreateSiteGroup([FromBody()]CreateSiteGroupArgs body) {
			_service.CreateSiteGroup(body.group, body.siteId);
		}

		[HttpDelete()]
		[Route("DeleteSiteGroup/{siteId}/{groupId}")]
		public void DeleteSiteGroup(string siteId, string groupId) {
			_service.DeleteSiteGroup(siteId, groupId);
		}

		[HttpGet()]
		[Route("GetSiteGroup/{siteId}/{groupId}")]
		public TalleRex.Providers.Belnetia.SiteGroupsList GetSiteGroup(string siteId, string groupId) {
			return _service.GetSiteGroup(siteId, groupId);
		}

		[HttpGet()]
		[Route("GetGSMSitePolicies/{siteId}")]
		public TalleRex.Providers.Belnetia.SitePoliciesList GetGSMSitePolicies(string siteId) {
			return _service.GetGSMSitePolicies(siteId);
		}

		private Belnetia _service = new Belnetia();
	}
}
