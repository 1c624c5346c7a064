using System.ComponentModel;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer.WebServices
{
[DesignerCategory("")]
[TalleRex.Core.Web.SecurityPolicyAttribute("CommonPolicy")]
[ToolboxItem(false)]
[RoutePrefix("esBotService")]
[DebuggerStepThrough]
[GeneratedCode("TalleRex", "2.0.0.2586")]
public class esBotServiceController : ApiController
{
    private TalleRex.EnterpriseServer.esBotService _service = new TalleRex.EnterpriseServer.esBotService();

    [MethodAccess("SpaceExchangeServer", "bot_settings", RoleAccessType.User)]
    [Route("GetUserByEmail")]
    [HttpPost]
	public TalleRex.EnterpriseServer.UserInfo GetUserByEmail([FromBody]GetUserByEmailArgs body)
	{
        return _service.GetUserByEmail(body.email, body.key);
	}

    [MethodAccess("SpaceExchangeServer", "bot_settings", RoleAccessType.User)]
    [Route("GetOrganizationUserByEmail")]
    [HttpPost]
	public TalleRex.Providers.HostedSolution.ExchangeAccount GetOrganizationUserByEmail([FromBody]GetOrganizationUserByEmailArgs body)
	{
        return _service.GetOrganizationUserByEmail(body.email, body.key);
	}

    [MethodAccess("SpaceExchangeServer", "bot_settings", RoleAccessType.User)]
    [Route("GetBotUserRoleByEmail")]
    [HttpPost]
	public TalleRex.EnterpriseServer.Base.Bot.BotUserRole GetBotUserRoleByEmail([FromBody]GetBotUserRoleByEmailArgs body)
	{
        return _service.GetBotUserRoleByEmail(body.email, body.key);
	}

    [MethodAccess("SpaceExchangeServer", "bot_settings", RoleAccessType.User)]
    [Route("UpdateBotUserAdminRole/{itemId}/{accountId}/{isAdmin}")]
    [HttpPatch]
	public bool UpdateBotUserAdminRole(int itemId, int accountId, bool isAdmin)
	{
        return _service.UpdateBotUserAdminRole(itemId, accountId, isAdmin);
	}

    [FromBody]
    public class GetUserByEmailArgs
    {
        public string email { get; set; }
        public string key { get; set; }
    }

    [FromBody]
    public class GetOrganizationUserByEmailArgs
    {
        public string email { get; set; }
        public string key { get; set; }
    }

    [FromBody]
    public class GetBotUserRoleByEmailArgs
    {
        public string email { get; set; }
        public string key { get; set; }
    }}
}
