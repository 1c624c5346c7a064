/*
 * Works like AzureCostByResourcesChartController but requests the data with the boolean argument
 * set to true and shows the total with two decimals. When items exist, it builds the chart
 * configuration, title table and legend from the same ChartBaseController helpers; otherwise
 * config stays null and a no-consumption message is returned.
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
  public class AzureCostByResourcesTotalChartController : ChartBaseController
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
        // A null rgroups becomes an empty string first, so Split yields an empty array instead of
        // throwing.
        var resourceGroups = rgroups.Split(new [] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        AzureResourcesDataChart resourcesChart = esChart.GetAzureCostByResourcesData(id, chartDate.Year, chartDate.Month, chartDate.Day, category, group, true,
          resourceGroups);

        // Datasets are built even when there are no items, but they are used for the config and
        // legend only when items exist.
        bool needShowChart = resourcesChart.Items.Count > 0;
        var datasets = resourcesChart.GetDatasets();

        object config = null;

        if (needShowChart)
        {
          // N2 keeps two decimals, so a sum of 1234.5 shows as 1,234.50 under an en-US culture,
          // followed by the Dimension text.
          config = GetConfig(datasets, $"Total: {resourcesChart.Items.Sum(i => i.Value):N2} {resourcesChart.Dimension}");
        }

        var water = needShowChart ? "" : "<p>No Consumption Reported during period</p>";
        var chartTitle =  needShowChart ? BuildChartTitle(resourcesChart, "TOTAL COST") : "";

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
        // On failure the exception message goes to the client as the warningMessage text; this result has
        // no config member at all.
        return new
        {
          chartLegend = "",
          warningMessage = ex.Message,
          chartTitle = ""
        };
      }
    }
  }
}
