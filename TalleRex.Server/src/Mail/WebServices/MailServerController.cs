using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Http;

using System.CodeDom.Compiler;

using TalleRex.Core.Web;
using TalleRex.Providers.Mail;

namespace TalleRex.Providers.Mail.WebServices
{
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("MailServer")]
	[ToolboxItem(false)]
	[GeneratedCode("TalleRex", "2.0.0.2586")]
	[DebuggerStepThrough]
	[DesignerCategory("")]
	public class MailServerController : ApiController
	{
		private MailServer _service = new MailServer();

		[HttpGet]
		[Route("DomainExists/{domainName}")]
		public Boolean DomainExists(String domainName)
		{
			return _service.DomainExists(domainName);
		}
		
		[HttpGet]
		[Route("GetDomain/{domainName}")]
		public MailDomain GetDomain(String domainName)
		{
			return _service.GetDomain(domainName);
		}
		
		[HttpGet]
		[Route("GetDomains")]
		public String[] GetDomains()
		{
			return _service.GetDomains();
		}
		
		[HttpPost]
		[Route("CreateDomain")]
		public void CreateDomain([FromBody]MailDomain domain)
		{
			_service.CreateDomain(domain);
		}
		
		[HttpPost]
		[Route("UpdateDomain")]
		public void UpdateDomain([FromBody]MailDomain domain)
		{
			_service.UpdateDomain(domain);
		}
		
		[HttpDelete]
		[Route("DeleteDomain/{domainName}")]
		public void DeleteDomain(String domainName)
		{
			_service.DeleteDomain(domainName);
		}
		
		[HttpGet]
		[Route("GetDKIMCert/{domainName}")]
		public String GetDKIMCert(String domainName)
		{
			return _service.GetDKIMCert(domainName);
		}
		
		[HttpGet]
		[Route("GenerateDKIMCert/{domainName}")]
		public String GenerateDKIMCert(String domainName)
		{
			return _service.GenerateDKIMCert(domainName);
		}
		
		[HttpPatch]
		[Route("setEnableDKIMSigning/{domainName}")]
		public Boolean setEnableDKIMSigning(String domainName)
		{
			return _service.setEnableDKIMSigning(domainName);
		}
		
		[HttpGet]
		[Route("DomainAliasExists/{domainName}/{aliasName}")]
		public Boolean DomainAliasExists(String domainName, String aliasName)
		{
			return _service.DomainAliasExists(domainName, aliasName);
		}
		
		[HttpGet]
		[Route("GetDomainAliases/{domainName}")]
		public String[] GetDomainAliases(String domainName)
		{
			return _service.GetDomainAliases(domainName);
		}
		
		[HttpPost]
		[Route("AddDomainAlias/{domainName}/{aliasName}")]
		public void AddDomainAlias(String domainName, String aliasName)
		{
			_service.AddDomainAlias(domainName, aliasName);
		}
		
		[HttpDelete]
		[Route("DeleteDomainAlias/{domainName}/{aliasName}")]
		public void DeleteDomainAlias(String domainName, String aliasName)
		{
			_service.DeleteDomainAlias(domainName, aliasName);
		}
		
		[HttpGet]
		[Route("AccountExists/{accountName}")]
		public Boolean AccountExists(String accountName)
		{
			return _service.AccountExists(accountName);
		}
		
		[HttpGet]
		[Route("GetAccounts/{domainName}")]
		public MailAccount[] GetAccounts(String domainName)
		{
			return _service.GetAccounts(domainName);
		}
		
		[HttpGet]
		[Route("GetAccount/{accountName}")]
		public MailAccount GetAccount(String accountName)
		{
			return _service.GetAccount(accountName);
		}
		
		[HttpPost]
		[Route("CreateAccount")]
		public void CreateAccount([FromBody]MailAccount account)
		{
			_service.CreateAccount(account);
		}
		
		[HttpPost]
		[Route("UpdateAccount")]
		public void UpdateAccount([FromBody]MailAccount account)
		{
			_service.UpdateAccount(account);
		}
		
		[HttpDelete]
		[Route("DeleteAccount/{accountName}")]
		public void DeleteAccount(String accountName)
		{
			_service.DeleteAccount(accountName);
		}
		
		[HttpGet]
		[Route("MailAliasExists/{mailAliasName}")]
		public Boolean MailAliasExists(String mailAliasName)
		{
			return _service.MailAliasExists(mailAliasName);
		}
		
		[HttpGet]
		[Route("GetMailAliases/{domainName}")]
		public MailAlias[] GetMailAliases(String domainName)
		{
			return _service.GetMailAliases(domainName);
		}
		
		[HttpGet]
		[Route("GetMailAlias/{mailAliasName}")]
		public MailAlias GetMailAlias(String mailAliasName)
		{
			return _service.GetMailAlias(mailAliasName);
		}
		
		[HttpPost]
		[Route("CreateMailAlias")]
		public void CreateMailAlias([FromBody]MailAlias mailAlias)
		{
			_service.CreateMailAlias(mailAlias);
		}
		
		[HttpPost]
		[Route("UpdateMailAlias")]
		public void UpdateMailAlias([FromBody]MailAlias mailAlias)
		{
			_service.UpdateMailAlias(mailAlias);
		}
		
		[HttpDelete]
		[Route("DeleteMailAlias/{mailAliasName}")]
		public void DeleteMailAlias(String mailAliasName)
		{
			_service.DeleteMailAlias(mailAliasName);
		}
		
		[HttpGet]
		[Route("GroupExists/{groupName}")]
		public Boolean GroupExists(String groupName)
		{
			return _service.GroupExists(groupName);
		}
		
		[HttpGet]
		[Route("GetGroups/{domainName}")]
		public MailGroup[] GetGroups(String domainName)
		{
			return _service.GetGroups(domainName);
		}
		
		[HttpGet]
		[Route("GetGroup/{groupName}")]
		public MailGroup GetGroup(String groupName)
		{
			return _service.GetGroup(groupName);
		}
		
		[HttpPost]
		[Route("CreateGroup")]
		public void CreateGroup([FromBody]MailGroup group)
		{
			_service.CreateGroup(group);
		}
		
		[HttpPost]
		[Route("UpdateGroup")]
		public void UpdateGroup([FromBody]MailGroup group)
		{
			_service.UpdateGroup(group);
		}
		
		[HttpDelete]
		[Route("DeleteGroup/{groupName}")]
		public void DeleteGroup(String groupName)
		{
			_service.DeleteGroup(groupName);
		}
		
		[HttpGet]
		[Route("ListExists/{listName}")]
		public Boolean ListExists(String listName)
		{
			return _service.ListExists(listName);
		}
		
		[HttpGet]
		[Route("GetLists/{domainName}")]
		public MailList[] GetLists(String domainName)
		{
			return _service.GetLists(domainName);
		}
		
		[HttpGet]
		[Route("GetList/{listName}")]
		public MailList GetList(String listName)
		{
			return _service.GetList(listName);
		}
		
		[HttpPost]
		[Route("CreateList")]
		public void CreateList([FromBody]MailList list)
		{
			_service.CreateList(list);
		}
		
		[HttpPost]
		[Route("UpdateList")]
		public void UpdateList([FromBody]MailList list)
		{
			_service.UpdateList(list);
		}
		
		[HttpDelete]
		[Route("DeleteList/{listName}")]
		public void DeleteList(String listName)
		{
			_service.DeleteList(listName);
		}
	}
}
