using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Http;

using System.CodeDom.Compiler;

using TalleRex.Core.Web;
using TalleRex.Providers.FTP;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers;

namespace TalleRex.Providers.FTP.WebServices
{
	[SecurityPolicy("ServerPolicy")]
	[RoutePrefix("FTPServer")]
	[ToolboxItem(false)]
	[GeneratedCode("TalleRex", "2.0.0.2586")]
	[DebuggerStepThrough]
	[DesignerCategory("")]
	public class FTPServerController : ApiController
	{
		private FTPServer _service = new FTPServer();

		[HttpPatch]
		[Route("ChangeSiteState/{siteId}/{state}")]
		public void ChangeSiteState(String siteId, ServerState state)
		{
			_service.ChangeSiteState(siteId, state);
		}
		
		[HttpGet]
		[Route("GetSiteState/{siteId}")]
		public ServerState GetSiteState(String siteId)
		{
			return _service.GetSiteState(siteId);
		}
		
		[HttpGet]
		[Route("SiteExists/{siteId}")]
		public Boolean SiteExists(String siteId)
		{
			return _service.SiteExists(siteId);
		}
		
		[HttpGet]
		[Route("GetSites")]
		public FtpSite[] GetSites()
		{
			return _service.GetSites();
		}
		
		[HttpGet]
		[Route("GetSite/{siteId}")]
		public FtpSite GetSite(String siteId)
		{
			return _service.GetSite(siteId);
		}
		
		[HttpPost]
		[Route("CreateSite")]
		public String CreateSite([FromBody]FtpSite site)
		{
			return _service.CreateSite(site);
		}
		
		[HttpPost]
		[Route("UpdateSite")]
		public void UpdateSite([FromBody]FtpSite site)
		{
			_service.UpdateSite(site);
		}
		
		[HttpDelete]
		[Route("DeleteSite/{siteId}")]
		public void DeleteSite(String siteId)
		{
			_service.DeleteSite(siteId);
		}
		
		[HttpGet]
		[Route("AccountExists/{accountName}")]
		public Boolean AccountExists(String accountName)
		{
			return _service.AccountExists(accountName);
		}
		
		[HttpGet]
		[Route("GetAccounts")]
		public FtpAccount[] GetAccounts()
		{
			return _service.GetAccounts();
		}
		
		[HttpGet]
		[Route("GetAccount/{accountName}")]
		public FtpAccount GetAccount(String accountName)
		{
			return _service.GetAccount(accountName);
		}
		
		[HttpPost]
		[Route("CreateAccount")]
		public void CreateAccount([FromBody]FtpAccount account)
		{
			_service.CreateAccount(account);
		}
		
		[HttpPost]
		[Route("UpdateAccount")]
		public void UpdateAccount([FromBody]FtpAccount account)
		{
			_service.UpdateAccount(account);
		}
		
		[HttpDelete]
		[Route("DeleteAccount/{accountName}")]
		public void DeleteAccount(String accountName)
		{
			_service.DeleteAccount(accountName);
		}
	}
}
