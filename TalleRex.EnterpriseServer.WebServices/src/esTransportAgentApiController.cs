namespace TalleRex.EnterpriseServer.WebServices {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Http;
    using TalleRex.Core.Web;

    
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DesignerCategoryAttribute("")]
    [ToolboxItemAttribute(false)]
    [DebuggerStepThroughAttribute]
    [System.Web.Http.RoutePrefixAttribute("esTransportAgentApi")]
    [SecurityPolicy("CommonPolicy")]
    public class esTransportAgentApiController : ApiController {
        private esTransportAgentApi _service = new esTransportAgentApi();


        [HttpGetAttribute()]
        [RouteAttribute("GetSbrAddresses")]
        public string[] GetSbrAddresses() {
            return _service.GetSbrAddresses();
        }
    }
}
