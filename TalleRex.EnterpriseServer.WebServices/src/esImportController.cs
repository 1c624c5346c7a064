using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

using System.Web.Services;

using SecurityPolicy = TalleRex.Core.Web.SecurityPolicyAttribute;

using System.Web.Http;

using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.WebServices;

namespace TalleRex.EnterpriseServer.WebServices
{
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("")]
    [ToolboxItem(false)]
    [RoutePrefix("esImport")]
    [SecurityPolicy("ServerPolicy")]
    public class esImportController : ApiController
    {
    esImport _service = new esImport();
        [Route("GetImportableItemTypes/{packageId}")]
        [HttpGet()]
        public List<TalleRex.Providers.ServiceProviderItemType> GetImportableItemTypes(int packageId)
        {
            return _service.GetImportableItemTypes(packageId);
        }

        [Route("GetImportableItems/{packageId}/{itemTypeId}")]
        [HttpGet()]
        public List<string> GetImportableItems(int packageId, int itemTypeId)
        {
            return _service.GetImportableItems(packageId, itemTypeId);
        }
        [FromBody()]
        public class ImportItemsArgs
        {
            public bool async;
            
            public string taskId { get; set; }
            
            public int packageId;
            
            public string[] items { get; set; }
        }

        [Route("ImportItems")]
        [HttpPost()]
        [MethodAccess("SpaceHome", RoleAccessType.Full)]
        public int ImportItems([FromBody]ImportItemsArgs body)
        {
            return _service.ImportItems(body.async, body.taskId, body.packageId, body.items);
        }
    }
}
