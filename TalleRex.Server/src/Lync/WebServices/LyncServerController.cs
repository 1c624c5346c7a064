using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Http;

using System.CodeDom.Compiler;

using TalleRex.Core.Web;
using TalleRex.Providers.Lync;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Skype;

namespace TalleRex.Providers.Lync.WebServices
{
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("LyncServer")]
	[ToolboxItem(false)]
	[GeneratedCode("TalleRex", "2.0.0.2586")]
	[DebuggerStepThrough]
	[DesignerCategory("")]
	public class LyncServerController : ApiController
	{
		private LyncServer _service = new LyncServer();

		[FromBody]
		public class CreateOrganizationArgs
		{
			public String organizationId { get; set; }
			public String sipDomain { get; set; }
			public Boolean enableConferencing;
			public Boolean enableConferencingVideo;
			public Int32 maxConferenceSize;
			public Boolean enabledFederation;
			public Boolean enabledEnterpriseVoice;
		}

		[HttpPost]
		[Route("CreateOrganization")]
		public String CreateOrganization([FromBody]CreateOrganizationArgs body)
		{
			return _service.CreateOrganization(body.organizationId, body.sipDomain, body.enableConferencing, body.enableConferencingVideo, body.maxConferenceSize, body.enabledFederation, body.enabledEnterpriseVoice);
		}
		
		[HttpGet]
		[Route("GetOrganizationTenantId/{organizationId}")]
		public String GetOrganizationTenantId(String organizationId)
		{
			return _service.GetOrganizationTenantId(organizationId);
		}

		[FromBody]
		public class DeleteOrganizationArgs
		{
			public String organizationId { get; set; }
			public String sipDomain { get; set; }
		}

		[HttpPost]
		[Route("DeleteOrganization")]
		public Boolean DeleteOrganization([FromBody]DeleteOrganizationArgs body)
		{
			return _service.DeleteOrganization(body.organizationId, body.sipDomain);
		}

		[FromBody]
		public class CreateUserArgs
		{
			public String organizationId { get; set; }
			public String userUpn { get; set; }
			public LyncUserPlan plan;
		}

		[HttpPost]
		[Route("CreateUser")]
		public Boolean CreateUser([FromBody]CreateUserArgs body)
		{
			return _service.CreateUser(body.organizationId, body.userUpn, body.plan);
		}

		[FromBody]
		public class GetLyncUserGeneralSettingsArgs
		{
			public String organizationId { get; set; }
			public String userUpn { get; set; }
		}

		[HttpPost]
		[Route("GetLyncUserGeneralSettings")]
		public LyncUser GetLyncUserGeneralSettings([FromBody]GetLyncUserGeneralSettingsArgs body)
		{
			return _service.GetLyncUserGeneralSettings(body.organizationId, body.userUpn);
		}

		[FromBody]
		public class SetLyncUserGeneralSettingsArgs
		{
			public String organizationId { get; set; }
			public String userUpn { get; set; }
			public LyncUser lyncUser;
		}

		[HttpPost]
		[Route("SetLyncUserGeneralSettings")]
		public Boolean SetLyncUserGeneralSettings([FromBody]SetLyncUserGeneralSettingsArgs body)
		{
			return _service.SetLyncUserGeneralSettings(body.organizationId, body.userUpn, body.lyncUser);
		}

		[FromBody]
		public class SetLyncUserPlanArgs
		{
			public String organizationId { get; set; }
			public String userUpn { get; set; }
			public LyncUserPlan plan;
		}

		[HttpPost]
		[Route("SetLyncUserPlan")]
		public Boolean SetLyncUserPlan([FromBody]SetLyncUserPlanArgs body)
		{
			return _service.SetLyncUserPlan(body.organizationId, body.userUpn, body.plan);
		}

		[HttpPost]
		[Route("DeleteUser")]
		public Boolean DeleteUser([FromBody]String userUpn)
		{
			return _service.DeleteUser(userUpn);
		}
		
		[HttpGet]
		[Route("GetFederationDomains/{organizationId}")]
		public LyncFederationDomain[] GetFederationDomains(String organizationId)
		{
			return _service.GetFederationDomains(organizationId);
		}

		[FromBody]
		public class AddFederationDomainArgs
		{
			public String organizationId { get; set; }
			public String domainName { get; set; }
			public String proxyFqdn { get; set; }
		}

		[HttpPost]
		[Route("AddFederationDomain")]
		public Boolean AddFederationDomain([FromBody]AddFederationDomainArgs body)
		{
			return _service.AddFederationDomain(body.organizationId, body.domainName, body.proxyFqdn);
		}
		
		[HttpDelete]
		[Route("RemoveFederationDomain/{organizationId}/{domainName}")]
		public Boolean RemoveFederationDomain(String organizationId, String domainName)
		{
			return _service.RemoveFederationDomain(organizationId, domainName);
		}
		
		[HttpGet]
		[Route("ReloadConfiguration")]
		public void ReloadConfiguration()
		{
			_service.ReloadConfiguration();
		}
		
		[HttpGet]
		[Route("GetPolicyList/{type}/{name}")]
		public String[] GetPolicyList(LyncPolicyType type, String name)
		{
			return _service.GetPolicyList(type, name);
		}
		
		[HttpPost]
		[Route("GetUsersForImport")]
		public OrganizationUser[] GetUsersForImport([FromBody]OrganizationUser[] users)
		{
			return _service.GetUsersForImport(users);
		}

		[FromBody]
		public class SetUserGroupingIDArgs
		{
			public OrganizationUser user;
			public Guid groupingId;
		}

		[HttpPost]
		[Route("SetUserGroupingID")]
		public Boolean SetUserGroupingID([FromBody]SetUserGroupingIDArgs body)
		{
			return _service.SetUserGroupingID(body.user, body.groupingId);
		}
		
		[HttpGet]
		[Route("GetRgsAgentGroups/{organizationId}/{namePrefix}")]
		public List<RgsAgentGroup> GetRgsAgentGroups(String organizationId, String namePrefix)
		{
			return _service.GetRgsAgentGroups(organizationId, namePrefix);
		}
		
		[HttpGet]
		[Route("GetRgsAgentGroup/{organizationId}/{name}")]
		public RgsAgentGroup GetRgsAgentGroup(String organizationId, String name)
		{
			return _service.GetRgsAgentGroup(organizationId, name);
		}

		[FromBody]
		public class SetRgsAgentGroupArgs
		{
			public String organizationId { get; set; }
			public RgsAgentGroup group;
		}

		[HttpPost]
		[Route("SetRgsAgentGroup")]
		public Boolean SetRgsAgentGroup([FromBody]SetRgsAgentGroupArgs body)
		{
			return _service.SetRgsAgentGroup(body.organizationId, body.group);
		}
		
		[HttpDelete]
		[Route("RemoveRgsAgentGroup/{organizationId}/{name}")]
		public Boolean RemoveRgsAgentGroup(String organizationId, String name)
		{
			return _service.RemoveRgsAgentGroup(organizationId, name);
		}
		
		[HttpGet]
		[Route("GetRgsQueues/{organizationId}/{namePrefix}")]
		public List<RgsQueue> GetRgsQueues(String organizationId, String namePrefix)
		{
			return _service.GetRgsQueues(organizationId, namePrefix);
		}
		
		[HttpGet]
		[Route("GetRgsQueue/{organizationId}/{name}")]
		public RgsQueue GetRgsQueue(String organizationId, String name)
		{
			return _service.GetRgsQueue(organizationId, name);
		}

		[FromBody]
		public class SetRgsQueueArgs
		{
			public String organizationId { get; set; }
			public RgsQueue queue;
		}

		[HttpPost]
		[Route("SetRgsQueue")]
		public Boolean SetRgsQueue([FromBody]SetRgsQueueArgs body)
		{
			return _service.SetRgsQueue(body.organizationId, body.queue);
		}
		
		[HttpDelete]
		[Route("RemoveRgsQueue/{organizationId}/{name}")]
		public Boolean RemoveRgsQueue(String organizationId, String name)
		{
			return _service.RemoveRgsQueue(organizationId, name);
		}
		
		[HttpGet]
		[Route("GetRgsHolidaySets/{organizationId}")]
		public List<RgsHolidaySet> GetRgsHolidaySets(String organizationId)
		{
			return _service.GetRgsHolidaySets(organizationId);
		}
		
		[HttpGet]
		[Route("GetRgsWorkflows/{organizationId}/{namePrefix}")]
		public List<RgsWorkflow> GetRgsWorkflows(String organizationId, String namePrefix)
		{
			return _service.GetRgsWorkflows(organizationId, namePrefix);
		}
		
		[HttpGet]
		[Route("GetRgsWorkflow/{organizationId}/{name}")]
		public RgsWorkflow GetRgsWorkflow(String organizationId, String name)
		{
			return _service.GetRgsWorkflow(organizationId, name);
		}

		[FromBody]
		public class SetRgsWorkflowArgs
		{
			public String organizationId { get; set; }
			public RgsWorkflow workflow;
		}

		[HttpPost]
		[Route("SetRgsWorkflow")]
		public Boolean SetRgsWorkflow([FromBody]SetRgsWorkflowArgs body)
		{
			return _service.SetRgsWorkflow(body.organizationId, body.workflow);
		}
		
		[HttpDelete]
		[Route("RemoveRgsWorkflow/{organizationId}/{name}")]
		public Boolean RemoveRgsWorkflow(String organizationId, String name)
		{
			return _service.RemoveRgsWorkflow(organizationId, name);
		}
	}
}
