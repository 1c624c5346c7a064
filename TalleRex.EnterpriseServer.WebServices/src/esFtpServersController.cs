using System.Web;
using System.Web.Http;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using TalleRex.Providers.FTP;
using TalleRex.EnterpriseServer;

using TalleRex.Core.Web;


namespace TalleRex.EnterpriseServer.WebServices
{
	/// <summary>
	/// Summary description for esFtpServers
	/// </summary>
	[RoutePrefix("esFtpServers")]
	[ToolboxItem(false)]
	[SecurityPolicy("ServerPolicy")]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("")]
	public class esFtpServersController : ApiController
	{
        private esFtpServers _service = new esFtpServers();

        [Route("GetFtpSites/{serviceId}")]
        [HttpGet]
        public TalleRex.Providers.FTP.FtpSite[] GetFtpSites(int serviceId)
        {
            return this._service.GetFtpSites(
                serviceId
            );
        }

        [Route("GetRawFtpAccountsPaged")]
        [HttpPost]
        public System.Data.DataSet GetRawFtpAccountsPaged([FromBody] GetRawFtpAccountsPagedArgs body)
        {
            return this._service.GetRawFtpAccountsPaged(
                body.packageId,
                body.filterColumn,
                body.filterValue,
                body.sortColumn,
                body.startRow,
                body.maximumRows
            );
        }

        [Route("GetFtpAccounts/{packageId}/{recursive}")]
        [HttpGet]
        public System.Collections.Generic.List<TalleRex.Providers.FTP.FtpAccount> GetFtpAccounts(int packageId, bool recursive)
        {
            return this._service.GetFtpAccounts(
                packageId,
                recursive
            );
        }

        [Route("GetFtpAccount/{itemId}")]
        [HttpGet]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFtpAccounts", TalleRex.EnterpriseServer.RoleAccessType.Read)]
        public TalleRex.Providers.FTP.FtpAccount GetFtpAccount(int itemId)
        {
            return this._service.GetFtpAccount(
                itemId
            );
        }

        [Route("AddFtpAccount")]
        [HttpPost]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFtpAccounts", TalleRex.EnterpriseServer.RoleAccessType.Add)]
        public int AddFtpAccount([FromBody] TalleRex.Providers.FTP.FtpAccount item)
        {
            return this._service.AddFtpAccount(
                item
            );
        }

        [Route("UpdateFtpAccount")]
        [HttpPatch]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFtpAccounts", TalleRex.EnterpriseServer.RoleAccessType.Write)]
        public int UpdateFtpAccount([FromBody] TalleRex.Providers.FTP.FtpAccount item)
        {
            return this._service.UpdateFtpAccount(
                item
            );
        }

        [Route("DeleteFtpAccount/{itemId}")]
        [HttpDelete]
        [TalleRex.EnterpriseServer.MethodAccessAttribute("SpaceFtpAccounts", TalleRex.EnterpriseServer.RoleAccessType.Delete)]
        public int DeleteFtpAccount(int itemId)
        {
            return this._service.DeleteFtpAccount(
                itemId
            );
        }

        [FromBody]
        public class GetRawFtpAccountsPagedArgs
        {
            public int packageId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }
	}

}
