using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.Web;

using System.Web.Http;
using TalleRex.Providers.Common;
using TalleRex.Web.Services;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.OS;
using TalleRex.Core.Web;

namespace TalleRex.EnterpriseServer.WebServices
{
    [RoutePrefix("esOperatingSystems")]
    [SecurityPolicy("ServerPolicy")]
    [ToolboxItem(false)]
    [DesignerCategory("")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DebuggerStepThroughAttribute()]
    public class esOperatingSystemsController : ApiController
    {
      esOperatingSystems _service = new esOperatingSystems();

      [FromBody]
      public class GetRawOdbcSourcesPagedArgs
      {
        public int packageId;
        public int startRow;
        public int maximumRows;
        public string filterColumn {get;set;}
        public string filterValue {get;set;}
        public string sortColumn {get;set;}
      }

      [HttpPost]
      [Route("GetRawOdbcSourcesPaged")]
      public  System.Data.DataSet GetRawOdbcSourcesPaged([FromBody] GetRawOdbcSourcesPagedArgs body)
      {
        return _service.GetRawOdbcSourcesPaged(
          packageId:body.packageId, 
          filterColumn:body.filterColumn, 
          filterValue:body.filterValue, 
          sortColumn:body.sortColumn, 
          startRow:body.startRow, 
          maximumRows:body.maximumRows
        );
      }

      [HttpGet]
      [Route("GetInstalledOdbcDrivers/{packageId}")]
      public  string[] GetInstalledOdbcDrivers(int packageId)
      {
        return _service.GetInstalledOdbcDrivers(packageId);
      }

      [HttpGet]
      [Route("GetOdbcSources/{packageId}/{recursive}")]
      public  List<SystemDSN> GetOdbcSources(int packageId, bool recursive)
      {
        return _service.GetOdbcSources(packageId, recursive);
      }

      [HttpGet]
      [Route("GetOdbcSource/{itemId}")]
      [MethodAccess(ServerController = "SpaceOdbc", ResourceGroup = null, UserAccess = RoleAccessType.Read)]
      public  SystemDSN GetOdbcSource(int itemId)
      {
        return _service.GetOdbcSource(itemId);
      }

      [HttpPost]
      [Route("AddOdbcSource")]
      [MethodAccess(ServerController = "SpaceOdbc", ResourceGroup = null, UserAccess = RoleAccessType.Write)]
      public  int AddOdbcSource([FromBody]SystemDSN item)
      {
        return _service.AddOdbcSource(item);
      }

      [HttpPatch]
      [Route("UpdateOdbcSource")]
      [MethodAccess(ServerController = "SpaceOdbc", ResourceGroup = null, UserAccess = RoleAccessType.Write)]
      public  int UpdateOdbcSource([FromBody]SystemDSN item)
      {
        return _service.UpdateOdbcSource(item);
      }

      [HttpDelete]
      [Route("DeleteOdbcSource/{itemId}")]
      [MethodAccess(ServerController = "SpaceOdbc", ResourceGroup = null, UserAccess = RoleAccessType.Delete)]
      public  int DeleteOdbcSource(int itemId)
      {
        return _service.DeleteOdbcSource(itemId);
      }

      [HttpGet]
      [Route("CheckFileServicesInstallation/{serviceId}")]
      public  bool CheckFileServicesInstallation(int serviceId)
      {
        return _service.CheckFileServicesInstallation(serviceId);
      }
    }
}
