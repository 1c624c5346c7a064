using System.Web;
using System.Web.Http;
using System.ComponentModel;
using System.Data;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using TalleRex.Core.Web;
using TalleRex.Providers.Mail;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.WebServices
{
	[ToolboxItem(false)]
	[DesignerCategory("")]
	[RoutePrefix("esMailServers")]
	[SecurityPolicy("ServerPolicy")]
	[GeneratedCode("TalleRex", "2.0.0.2586")]
	[System.Diagnostics.DebuggerStepThrough()]
	public class esMailServersController : ApiController
	{
		private esMailServers _service = new esMailServers();

		[FromBody()]
		public class GetRawMailAccountsPagedArgs
		{
			public int packageId;
			public string filterColumn {get; set;}
			public string filterValue {get; set;}
			public string sortColumn {get; set;}
			public int startRow;
			public int maximumRows;
		}
		[Route("GetRawMailAccountsPaged")]
		[HttpPost()]
		public DataSet GetRawMailAccountsPaged([FromBody()] GetRawMailAccountsPagedArgs body)
		{
			return _service.GetRawMailAccountsPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
		}

		[Route("GetMailAccounts/{packageId}/{recursive}")]
		[HttpGet()]
		public List<MailAccount> GetMailAccounts(int packageId, bool recursive)
		{
			return _service.GetMailAccounts(packageId, recursive);
		}

		[Route("GetMailAccount/{itemId}")]
		[MethodAccess("SpaceMailAccounts", RoleAccessType.READ)]
		[HttpGet()]
		public MailAccount GetMailAccount(int itemId)
		{
			return _service.GetMailAccount(itemId);
		}

		[Route("AddMailAccount")]
		[MethodAccess("SpaceMailAccounts", RoleAccessType.WRITE)]
		[HttpPost()]
		public int AddMailAccount([FromBody()] MailAccount item)
		{
			return _service.AddMailAccount(item);
		}

		[Route("UpdateMailAccount")]
		[MethodAccess("SpaceMailAccounts", RoleAccessType.MODIFY)]
		[HttpPatch()]
		public int UpdateMailAccount([FromBody()] MailAccount item)
		{
			return _service.UpdateMailAccount(item);
		}

		[Route("DeleteMailAccount/{itemId}")]
		[MethodAccess("SpaceMailAccounts", RoleAccessType.DELETE)]
		[HttpDelete()]
		public int DeleteMailAccount(int itemId)
		{
			return _service.DeleteMailAccount(itemId);
		}

		[FromBody()]
		public class GetRawMailForwardingsPagedArgs
		{
			public int packageId;
			public string filterColumn {get; set;}
			public string filterValue {get; set;}
			public string sortColumn {get; set;}
			public int startRow;
			public int maximumRows;
		}
		[Route("GetRawMailForwardingsPaged")]
		[HttpPost()]
		public DataSet GetRawMailForwardingsPaged([FromBody()] GetRawMailForwardingsPagedArgs body)
		{
			return _service.GetRawMailForwardingsPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
		}

		[Route("GetMailForwardings/{packageId}/{recursive}")]
		[HttpGet()]
		public List<MailAlias> GetMailForwardings(int packageId, bool recursive)
		{
			return _service.GetMailForwardings(packageId, recursive);
		}

		[Route("GetMailForwarding/{itemId}")]
		[MethodAccess("SpaceMailForwardings", RoleAccessType.READ)]
		[HttpGet()]
		public MailAlias GetMailForwarding(int itemId)
		{
			return _service.GetMailForwarding(itemId);
		}

		[Route("AddMailForwarding")]
		[MethodAccess("SpaceMailForwardings", RoleAccessType.WRITE)]
		[HttpPost()]
		public int AddMailForwarding([FromBody()] MailAlias item)
		{
			return _service.AddMailForwarding(item);
		}

		[Route("UpdateMailForwarding")]
		[MethodAccess("SpaceMailForwardings", RoleAccessType.MODIFY)]
		[HttpPatch()]
		public int UpdateMailForwarding([FromBody()] MailAlias item)
		{
			return _service.UpdateMailForwarding(item);
		}

		[Route("DeleteMailForwarding/{itemId}")]
		[MethodAccess("SpaceMailForwardings", RoleAccessType.DELETE)]
		[HttpDelete()]
		public int DeleteMailForwarding(int itemId)
		{
			return _service.DeleteMailForwarding(itemId);
		}

		[FromBody()]
		public class GetRawMailGroupsPagedArgs
		{
			public int packageId;
			public string filterColumn {get; set;}
			public string filterValue {get; set;}
			public string sortColumn {get; set;}
			public int startRow;
			public int maximumRows;
		}
		[Route("GetRawMailGroupsPaged")]
		[HttpPost()]
		public DataSet GetRawMailGroupsPaged([FromBody()] GetRawMailGroupsPagedArgs body)
		{
			return _service.GetRawMailGroupsPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
		}

		[Route("GetMailGroups/{packageId}/{recursive}")]
		[HttpGet()]
		public List<MailGroup> GetMailGroups(int packageId, bool recursive)
		{
			return _service.GetMailGroups(packageId, recursive);
		}

		[Route("GetMailGroup/{itemId}")]
		[MethodAccess("SpaceMailGroups", RoleAccessType.READ)]
		[HttpGet()]
		public MailGroup GetMailGroup(int itemId)
		{
			return _service.GetMailGroup(itemId);
		}

		[Route("AddMailGroup")]
		[MethodAccess("SpaceMailGroups", RoleAccessType.WRITE)]
		[HttpPost()]
		public int AddMailGroup([FromBody()] MailGroup item)
		{
			return _service.AddMailGroup(item);
		}

		[Route("UpdateMailGroup")]
		[MethodAccess("SpaceMailGroups", RoleAccessType.MODIFY)]
		[HttpPatch()]
		public int UpdateMailGroup([FromBody()] MailGroup item)
		{
			return _service.UpdateMailGroup(item);
		}

		[Route("DeleteMailGroup/{itemId}")]
		[MethodAccess("SpaceMailGroups", RoleAccessType.DELETE)]
		[HttpDelete()]
		public int DeleteMailGroup(int itemId)
		{
			return _service.DeleteMailGroup(itemId);
		}

		[FromBody()]
		public class GetRawMailListsPagedArgs
		{
			public int packageId;
			public string filterColumn {get; set;}
			public string filterValue {get; set;}
			public string sortColumn {get; set;}
			public int startRow;
			public int maximumRows;
		}
		[Route("GetRawMailListsPaged")]
		[HttpPost()]
		public DataSet GetRawMailListsPaged([FromBody()] GetRawMailListsPagedArgs body)
		{
			return _service.GetRawMailListsPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
		}

		[Route("GetMailLists/{packageId}/{recursive}")]
		[HttpGet()]
		public List<MailList> GetMailLists(int packageId, bool recursive)
		{
			return _service.GetMailLists(packageId, recursive);
		}

		[Route("GetMailList/{itemId}")]
		[MethodAccess("SpaceMailLists", RoleAccessType.READ)]
		[HttpGet()]
		public MailList GetMailList(int itemId)
		{
			return _service.GetMailList(itemId);
		}

		[Route("AddMailList")]
		[MethodAccess("SpaceMailLists", RoleAccessType.WRITE)]
		[HttpPost()]
		public int AddMailList([FromBody()] MailList item)
		{
			return _service.AddMailList(item);
		}

		[Route("UpdateMailList")]
		[MethodAccess("SpaceMailLists", RoleAccessType.MODIFY)]
		[HttpPatch()]
		public int UpdateMailList([FromBody()] MailList item)
		{
			return _service.UpdateMailList(item);
		}

		[Route("DeleteMailList/{itemId}")]
		[MethodAccess("SpaceMailLists", RoleAccessType.DELETE)]
		[HttpDelete()]
		public int DeleteMailList(int itemId)
		{
			return _service.DeleteMailList(itemId);
		}

		[FromBody()]
		public class GetRawMailDomainsPagedArgs
		{
			public int packageId;
			public string filterColumn {get; set;}
			public string filterValue {get; set;}
			public string sortColumn {get; set;}
			public int startRow;
			public int maximumRows;
		}
		[Route("GetRawMailDomainsPaged")]
		[HttpPost()]
		public DataSet GetRawMailDomainsPaged([FromBody()] GetRawMailDomainsPagedArgs body)
		{
			return _service.GetRawMailDomainsPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
		}

		[Route("GetMailDomains/{packageId}/{recursive}")]
		[HttpGet()]
		public List<MailDomain> GetMailDomains(int packageId, bool recursive)
		{
			return _service.GetMailDomains(packageId, recursive);
		}

		[Route("GetMailDomainPointers/{itemId}")]
		[HttpGet()]
		public List<DomainInfo> GetMailDomainPointers(int itemId)
		{
			return _service.GetMailDomainPointers(itemId);
		}

		[Route("GetMailDomain/{itemId}")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.READ)]
		[HttpGet()]
		public MailDomain GetMailDomain(int itemId)
		{
			return _service.GetMailDomain(itemId);
		}

		[Route("AddMailDomain")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.WRITE)]
		[HttpPost()]
		public int AddMailDomain([FromBody()] MailDomain item)
		{
			return _service.AddMailDomain(item);
		}

		[Route("UpdateMailDomain")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.MODIFY)]
		[HttpPatch()]
		public int UpdateMailDomain([FromBody()] MailDomain item)
		{
			return _service.UpdateMailDomain(item);
		}

		[Route("DeleteMailDomain/{itemId}")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.DELETE)]
		[HttpDelete()]
		public int DeleteMailDomain(int itemId)
		{
			return _service.DeleteMailDomain(itemId);
		}

		[Route("GetDKIMCert")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.MODIFY)]
		[HttpPost()]
		public string GetDKIMCert([FromBody()] MailDomain item)
		{
			return _service.GetDKIMCert(item);
		}

		[Route("GenerateDKIMCert")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.MODIFY)]
		[HttpPost()]
		public string GenerateDKIMCert([FromBody()] MailDomain item)
		{
			return _service.GenerateDKIMCert(item);
		}

		[Route("EnableDKIMSigning")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.MODIFY)]
		[HttpPost()]
		public bool EnableDKIMSigning([FromBody()] MailDomain item)
		{
			return _service.EnableDKIMSigning(item);
		}

		[Route("AddMailDomainPointer/{itemId}/{domainId}")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.MODIFY)]
		[HttpPost()]
		public int AddMailDomainPointer(int itemId, int domainId)
		{
			return _service.AddMailDomainPointer(itemId, domainId);
		}

		[Route("DeleteMailDomainPointer/{itemId}/{domainId}")]
		[MethodAccess("SpaceMailDomains", RoleAccessType.MODIFY)]
		[HttpDelete()]
		public int DeleteMailDomainPointer(int itemId, int domainId)
		{
			return _service.DeleteMailDomainPointer(itemId, domainId);
		}
	} // class esMailServersController
} // namespace
