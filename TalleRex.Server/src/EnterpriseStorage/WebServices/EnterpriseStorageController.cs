using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using System.Xml.Serialization;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Web;
namespace TalleRex.Providers.EnterpriseStorage.WebServices
{
    [GeneratedCode("TalleRex", "2.0.0.2586"), SecurityPolicy("ServerPolicy")]
    [RoutePrefix("EnterpriseStorage")]
    [DesignerCategory(""), DebuggerStepThrough, ToolboxItem(false)]
    public class EnterpriseStorageController : ApiController
    {
        private EnterpriseStorage _service = new EnterpriseStorage();
        [FromBody]
        public class SetFolderWebDavRulesArgs
        {
            public string organizationId { get; set; }
            public string folder { get; set; }
            public string storageDomain { get; set; }
            public WebDavFolderRule[] rules { get; set; }
        }
        [HttpPost]
        [Route("SetFolderWebDavRules")]
        public bool SetFolderWebDavRules([FromBody]SetFolderWebDavRulesArgs body)
        {
            return _service.SetFolderWebDavRules(body.organizationId, body.folder, body.storageDomain, body.rules);
        }
        [FromBody]
        public class GetFolderWebDavRulesArgs
        {
            public string organizationId { get; set; }
            public string folder { get; set; }
            public string storageDomain { get; set; }
        }
        [HttpPost]
        [Route("GetFolderWebDavRules")]
        public WebDavFolderRule[] GetFolderWebDavRules([FromBody]GetFolderWebDavRulesArgs body)
        {
            return _service.GetFolderWebDavRules(body.organizationId, body.folder, body.storageDomain);
        }
        [HttpGet]
        [Route("CheckFileServicesInstallation")]
        public bool CheckFileServicesInstallation()
        {
            return _service.CheckFileServicesInstallation();
        }
        [FromBody]
        public class MoveFolderArgs
        {
            public string oldPath { get; set; }
            public string newPath { get; set; }
        }
        [HttpPost]
        [Route("MoveFolder")]
        public void MoveFolder([FromBody]MoveFolderArgs body)
        {
            _service.MoveFolder(body.oldPath, body.newPath);
        }
        [HttpGet]
        [Route("SiteExists/{siteId}")]
        public bool SiteExists(string siteId)
        {
            return _service.SiteExists(siteId);
        }
        [FromBody]
        public class VirtualDirectoryExistsArgs
        {
            public string siteId { get; set; }
            public string directory { get; set; }
        }
        [HttpPost]
        [Route("VirtualDirectoryExists")]
        public bool VirtualDirectoryExists([FromBody]VirtualDirectoryExistsArgs body)
        {
            return _service.VirtualDirectoryExists(body.siteId, body.directory);
        }
        [FromBody]
        public class DeleteVirtualDirectoryArgs
        {
            public string siteId { get; set; }
            public string directory { get; set; }
        }
        [HttpPost]
        [Route("DeleteVirtualDirectory")]
        public void DeleteVirtualDirectory([FromBody]DeleteVirtualDirectoryArgs body)
        {
            _service.DeleteVirtualDirectory(body.siteId, body.directory);
        }
    }
}
