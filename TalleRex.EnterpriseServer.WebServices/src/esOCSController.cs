namespace TalleRex.EnterpriseServer.WebServices
{
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Web;
    using System.Web.Services;
    using System.Web.Http;
    using TalleRex.Providers.Common;
    using TalleRex.Web.Services;
    using TalleRex.EnterpriseServer;
    using TalleRex.Providers.ResultObjects;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Core.Web;

    [RoutePrefix("esOCS")]
    [SecurityPolicy("ServerPolicy")]
    [ToolboxItem(false)]
    [DesignerCategory("")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DebuggerStepThroughAttribute()]
    public class esOCSController : ApiController
    {
        esOCS _service = new esOCS();

        [HttpPost]
        [Route("CreateOCSUser/{itemId}/{accountId}")]
        [MethodAccess(ServerController = "SpaceExchangeServer", ResourceGroup = "ocs_users", UserAccess = RoleAccessType.Add)]
        public  OCSUserResult CreateOCSUser(int itemId, int accountId)
        {
          return _service.CreateOCSUser(itemId, accountId);
        }

        [HttpDelete]
        [Route("DeleteOCSUser/{itemId}/{instanceId}")]
        [MethodAccess(ServerController = "SpaceExchangeServer", ResourceGroup = "ocs_users", UserAccess = RoleAccessType.Delete)]
        public  ResultObject DeleteOCSUser(int itemId, string instanceId)
        {
          return _service.DeleteOCSUser(itemId, instanceId);
        }

        [FromBody]
        public class GetOCSUsersPagedArgs
        {
          public int itemId;
          public string sortColumn {get;set;}
          public string sortDirection {get;set;}
          public string name {get;set;}
          public string email {get;set;}
          public int startRow;
          public int maximumRows;
        }

        [HttpPost]
        [Route("GetOCSUsersPaged")]
        [MethodAccess(ServerController = "SpaceExchangeServer", ResourceGroup = "ocs_users", UserAccess = RoleAccessType.Read)]
        public  OCSUsersPagedResult GetOCSUsersPaged([FromBody] GetOCSUsersPagedArgs body)
        {
          return _service.GetOCSUsersPaged(
            itemId:body.itemId, 
            sortColumn:body.sortColumn, 
            sortDirection:body.sortDirection, 
            name:body.name, 
            email:body.email, 
            startRow:body.startRow, 
            maximumRows:body.maximumRows
          );
        }

        [HttpPost]
        [Route("GetOCSUserCount/{itemId}/{name}")]
        [MethodAccess(ServerController = "SpaceExchangeServer", ResourceGroup = "ocs_users", UserAccess = RoleAccessType.Read)]
        public  IntResult GetOCSUserCount(int itemId, string name, [FromBody]string email)
        {
          return _service.GetOCSUserCount(itemId, name, email);
        }

        [HttpGet]
        [Route("GetUserGeneralSettings/{itemId}/{instanceId}")]
        [MethodAccess(ServerController = "SpaceExchangeServer", ResourceGroup = "ocs_users", UserAccess = RoleAccessType.Read)]
        public  OCSUser GetUserGeneralSettings(int itemId, string instanceId)
        {
          return _service.GetUserGeneralSettings(itemId, instanceId);
        }

        [FromBody]
        public class SetUserGeneralSettingsArgs
        {
          public int itemId;
          public string instanceId {get;set;}
          public bool enabledForFederation;
          public bool enabledForPublicIMConnectivity;
          public bool archiveInternalCommunications;
          public bool archiveFederatedCommunications;
          public bool enabledForEnhancedPresence;
        }

        [HttpPost]
        [Route("SetUserGeneralSettings")]
        [MethodAccess(ServerController = "SpaceExchangeServer", ResourceGroup = "ocs_users", UserAccess = RoleAccessType.Write)]
        public  void SetUserGeneralSettings([FromBody] SetUserGeneralSettingsArgs body)
        {
           _service.SetUserGeneralSettings(
            itemId:body.itemId, 
            instanceId:body.instanceId, 
            enabledForFederation:body.enabledForFederation, 
            enabledForPublicIMConnectivity:body.enabledForPublicIMConnectivity, 
            archiveInternalCommunications:body.archiveInternalCommunications, 
            archiveFederatedCommunications:body.archiveFederatedCommunications, 
            enabledForEnhancedPresence:body.enabledForEnhancedPresence
          );
        }
    }
}
