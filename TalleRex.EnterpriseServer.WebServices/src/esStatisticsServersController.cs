using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using TalleRex.EnterpriseServer.WebServices;
using TalleRex.Providers.Statistics;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Core.Web;


namespace TalleRex.EnterpriseServer.WebServices
{
  /// <summary>
  /// Summary description for Other services: esStatisticsServers
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
  [DebuggerStepThrough()]
  [DesignerCategoryAttribute("")]
  [ToolboxItem(false)]
  [RoutePrefix("esStatisticsServers")]
  [SecurityPolicy("ServerPolicy")]
  public class esStatisticsServersController : ApiController
  {

    private esStatisticsServers _service = new esStatisticsServers();

    [FromBody]
    public class GetRawStatisticsSitesPagedArgs
    {
      public int packageId;
      public string filterColumn {get; set;}
      public string filterValue {get; set;}
      public string sortColumn {get; set;}
      public int startRow;
      public int maximumRows;
    }

    [Route("GetRawStatisticsSitesPaged")]
    [HttpPost]
    public DataSet GetRawStatisticsSitesPaged([FromBody] GetRawStatisticsSitesPagedArgs body)
    {
      return _service.GetRawStatisticsSitesPaged(body.packageId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
    }

    [Route("GetStatisticsSites/{packageId}/{recursive}")]
    [HttpGet]
    public List<StatsSite> GetStatisticsSites(int packageId, bool recursive)
    {
      return _service.GetStatisticsSites(packageId, recursive);
    }

    [Route("GetServers/{serviceId}")]
    [HttpGet]
    public StatsServer[] GetServers(int serviceId)
    {
      return _service.GetServers(serviceId);
    }

    [Route("GetSite/{itemId}")]
    [HttpGet]
    public StatsSite GetSite(int itemId)
    {
      return _service.GetSite(itemId);
    }

    [Route("AddSite")]
    [HttpPost]
    public int AddSite([FromBody] StatsSite item)
    {
      return _service.AddSite(item);
    }

    [Route("UpdateSite")]
    [HttpPatch]
    public int UpdateSite([FromBody] StatsSite item)
    {
      return _service.UpdateSite(item);
    }

    [Route("DeleteSite/{itemId}")]
    [HttpDelete]
    public int DeleteSite(int itemId)
    {
      return _service.DeleteSite(itemId);
    }
  }  
}
