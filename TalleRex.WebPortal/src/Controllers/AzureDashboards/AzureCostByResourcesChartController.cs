/*
 * Returns the data for a cost-by-resources chart for one month. Post asks the enterprise server
 * for per-resource costs filtered by resource groups, category and group. When any items come
 * back, it builds the chart configuration, title table and legend through the ChartBaseController
 * helpers; an empty result yields a null config and a no-consumption message.
 */
using System;
using System.Linq;
using System.Web.Http;
using TalleRex.EnterpriseServer;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.WebPortal.Controllers.Common;
using TalleRex.Portal;
using Newtonsoft.Json;

namespace TalleRex.WebPortal.Controllers.AzureDashboards
{
  public class AzureCostByResourcesChartController : ChartBaseController
  { 
    // POST api/<controller>
    public object Post(int id, string month, string rgroups = "", string category = "", string group = "")
    {
      esMicrosoftOnlineServices esChart = new esMicrosoftOnlineServices();

      // Set credentials to hit EnterpriseServer other way it will fail with access denied.
      PortalUtils.ConfigureEnterpriseServerProxy(esChart);

      DateTime chartDate = string.IsNullOrEmpty(month) ? DateTime.Today : PortalUtils.GetWorkDate(month);
      try
      {
        rgroups = rgroups ?? "";
        // Resource groups are semicolon-separated; empty pieces are dropped and null becomes no
        // groups.
        var resourceGroups = rgroups.Split(new [] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        // This call passes false as the boolean argument, where
        // AzureCostByResourcesTotalChartController passes true.
        AzureResourcesDataChart resourcesChart = esChart.GetAzureCostByResourcesData(id, chartDate.Year, chartDate.Month, chartDate.Day, category, group, false,
          resourceGroups);

        bool needShowChart = resourcesChart.Items.Count > 0;
        var datasets = resourcesChart.GetDatasets();

        object config = null;

        if (needShowChart)
        {
          // The total sums every item's Value and is formatted with N0, without decimals, so a sum
          // of 1234.56 shows as 1,235 under an en-US culture.
          config = GetConfig(datasets, $"Total: {resourcesChart.Items.Sum(i => i.Value):N0} {resourcesChart.Dimension}");
        }

        var water = needShowChart ? "" : "<p>No Consumption Reported during period</p>";
        var chartTitle = needShowChart ? BuildChartTitle(resourcesChart, "TOTAL COST"): "";

        var legend = needShowChart ? BuildChartLegend(datasets) : "";

        return new
        {
          config,
          warningMessage = water,
          chartLegend = legend,
          chartTitle
        };
      }
      catch (Exception ex)
      {
        // Any failure returns the exception message as warningMessage with empty strings for the other
        // members, so the client sees the same member names as on success.
        return new
        {
          config = "",
          warningMessage = ex.Message,
          chartLegend = "" ,
          chartTitle = ""
        };
      }
    }
  }
}
