using System.Net.Http;
using System.Web.Http;
using TalleRex.EnterpriseServer;

namespace TalleRex.EnterpriseServer.WebServices
{
[TalleRex.Core.Web.SecurityPolicy("CommonPolicy")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
[System.ComponentModel.DesignerCategoryAttribute("")]
[System.ComponentModel.ToolboxItem(false)]
[RoutePrefix("esPasswordFilter")]
public class esPasswordFilterController : ApiController
{

    [FromBody]
    public class PasswordChangeNotifyArgs
    {
        public string username { get; set; }
        public string password { get; set; }
        public string key { get; set; }
    }

    [FromBody]
    public class PasswordFilterArgs
    {
        public string username { get; set; }
        public string password { get; set; }
        public string key { get; set; }
    }

    private esPasswordFilter _service = new esPasswordFilter();

    [HttpPost]
    [Route("PasswordChangeNotify")]
    public bool PasswordChangeNotify([FromBody]PasswordChangeNotifyArgs body)
    {
        return _service.PasswordChangeNotify(body.username, body.password, body.key);
    }

    [HttpPost]
    [Route("PasswordFilter")]
    public bool PasswordFilter([FromBody]PasswordFilterArgs body)
    {
        return _service.PasswordFilter(body.username, body.password, body.key);
    }
}
}
