using System.Web;
using System.ComponentModel;
using System.Xml.XPath;
using System.Web.Http;
using System.Xml.Serialization;

using TalleRex.Core.Web;
using TalleRex.Providers;
using TalleRex.Server;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.Providers.OCS.WebServices
{
    [ToolboxItem(false)]
    [SecurityPolicy("ServerPolicy")]
    [RoutePrefix("OCSServer")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("")]
    public class OCSServerController : ApiController
    {
        OCSServer _service = new OCSServer();
        public OCSServerController()
		: base()
        {

        }

        [HttpPost]
        [Route("CreateUser")]
        public string CreateUser([FromBody]CreateUserArgs body)
        {
            return this._service.CreateUser(body.userUpn, body.userDistinguishedName);
        }


        [HttpGet]
        [Route("GetUserGeneralSettings/{instanceId}")]
        public TalleRex.Providers.HostedSolution.OCSUser GetUserGeneralSettings(string instanceId)
        {
            return this._service.GetUserGeneralSettings(instanceId);
          
        }


        [HttpPost]
        [Route("SetUserGeneralSettings")]
        public void SetUserGeneralSettings([FromBody]SetUserGeneralSettingsArgs body)
        {
            this._service.SetUserGeneralSettings(body.instanceId, body.enabledForFederation, body.enabledForPublicIMConectivity, body.archiveInternalCommunications, body.archiveFederatedCommunications, body.enabledForEnhancedPresence);

        }

        [Route("DeleteUser/{instanceId}")]
        [HttpDelete]
        public void DeleteUser(string instanceId)
        {
            this._service.DeleteUser(instanceId);
        }

        [Route("SetUserPrimaryUri")]
        [HttpPost]
        public void SetUserPrimaryUri([FromBody]SetUserPrimaryUriArgs body)
        {
            this._service.SetUserPrimaryUri(body.instanceId, body.userUpn);
        }
        [FromBodyAttribute]
        public class CreateUserArgs { public string userUpn { get; set; } public string userDistinguishedName { get; set; } }
        [FromBodyAttribute]
        public class SetUserGeneralSettingsArgs { public string instanceId { get; set; } public bool enabledForFederation; public bool enabledForPublicIMConectivity; public bool archiveInternalCommunications; public bool archiveFederatedCommunications; public bool enabledForEnhancedPresence; }
        [FromBodyAttribute]
        public class SetUserPrimaryUriArgs { public string instanceId { get; set; } public string userUpn { get; set; } }

    }
}
