namespace TalleRex.EnterpriseServer.WebServices
{
    using Core = TalleRex.EnterpriseServer;
    using System.ComponentModel;
    using System.Web;
    using System.Web.Http;
    using System.Web.Services;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.ResultObjects;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Http.RoutePrefixAttribute("esBlackBerry")]
    [TalleRex.Core.Web.SecurityPolicy("ServerPolicy")]
    public class esBlackBerryController : ApiController
    {

        private esBlackBerry _service = new esBlackBerry();

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("CreateBlackBerryUser/{itemId}/{accountId}")]
        [TalleRex.EnterpriseServer.MethodAccess("SpaceExchangeServer", "blackberry_users", Core.RoleAccessType.Write)]
        public TalleRex.Providers.Common.ResultObject CreateBlackBerryUser(int itemId, int accountId)
        {
            return _service.CreateBlackBerryUser(itemId, accountId);
        }

        [System.Web.Http.HttpDelete()]
        [System.Web.Http.Route("DeleteBlackBerryUser/{itemId}/{accountId}")]
        [TalleRex.EnterpriseServer.MethodAccess("SpaceExchangeServer", "blackberry_users", Core.RoleAccessType.Full)]
        public TalleRex.Providers.Common.ResultObject DeleteBlackBerryUser(int itemId, int accountId)
        {
            return _service.DeleteBlackBerryUser(itemId, accountId);
        }

        [System.Web.Http.FromBody]
        public class GetBlackBerryUsersPagedArgs
        {
            public int itemId;
            public string sortColumn { get; set; }
            public string sortDirection { get; set; }
            public string name { get; set; }
            public string email { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetBlackBerryUsersPaged")]
        public TalleRex.Providers.ResultObjects.OrganizationUsersPagedResult GetBlackBerryUsersPaged([System.Web.Http.FromBody] GetBlackBerryUsersPagedArgs body)
        {
            return _service.GetBlackBerryUsersPaged(body.itemId, body.sortColumn, body.sortDirection, body.name, body.email, body.startRow, body.maximumRows);
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("GetBlackBerryUserCount/{itemId}/{name}")]
        public TalleRex.Providers.ResultObjects.IntResult GetBlackBerryUserCount(int itemId, string name, [System.Web.Http.FromBody] string email)
        {
            return _service.GetBlackBerryUserCount(itemId, name, email);
        }

        [System.Web.Http.HttpGet()]
        [System.Web.Http.Route("GetBlackBerryUserStats/{itemId}/{accountId}")]
        public TalleRex.Providers.ResultObjects.BlackBerryUserStatsResult GetBlackBerryUserStats(int itemId, int accountId)
        {
            return _service.GetBlackBerryUserStats(itemId, accountId);
        }

        [System.Web.Http.HttpDelete()]
        [System.Web.Http.Route("DeleteDataFromBlackBerryDevice/{itemId}/{accountId}")]
        [TalleRex.EnterpriseServer.MethodAccess("SpaceExchangeServer", "blackberry_users", Core.RoleAccessType.Read)]
        public TalleRex.Providers.Common.ResultObject DeleteDataFromBlackBerryDevice(int itemId, int accountId)
        {
            return _service.DeleteDataFromBlackBerryDevice(itemId, accountId);
        }

        [System.Web.Http.HttpPatch()]
        [System.Web.Http.Route("SetEmailActivationPassword/{itemId}/{accountId}")]
        [TalleRex.EnterpriseServer.MethodAccess("SpaceExchangeServer", "blackberry_users", Core.RoleAccessType.Read)]
        public TalleRex.Providers.Common.ResultObject SetEmailActivationPassword(int itemId, int accountId)
        {
            return _service.SetEmailActivationPassword(itemId, accountId);
        }

        [System.Web.Http.FromBody]
        public class SetActivationPasswordWithExpirationTimeArgs
        {
            public int itemId;
            public int accountId;
            public string password { get; set; }
            public int time;
        }

        [System.Web.Http.HttpPost()]
        [System.Web.Http.Route("SetActivationPasswordWithExpirationTime")]
        [TalleRex.EnterpriseServer.MethodAccess("SpaceExchangeServer", "blackberry_users", Core.RoleAccessType.Read)]
        public TalleRex.Providers.Common.ResultObject SetActivationPasswordWithExpirationTime([System.Web.Http.FromBody] SetActivationPasswordWithExpirationTimeArgs body)
        {
            return _service.SetActivationPasswordWithExpirationTime(body.itemId, body.accountId, body.password, body.time);
        }
    }
}
