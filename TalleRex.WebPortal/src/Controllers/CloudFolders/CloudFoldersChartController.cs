/*
 * Builds pie-chart data for the cloud-folder storage of an id. The result is a chart config, an
 * HTML legend and an HTML title, returned as one anonymous object. Post fetches the resource data
 * and hands it to the ChartBaseController helpers. This controller replaces the base legend with a
 * two-level version whose second level has no links. It also replaces the base title with one that
 * shows allocated and used space side by side. When no items come back, Post returns a warning
 * message with empty chart parts.
 */
using TalleRex.EnterpriseServer;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using TalleRex.EnterpriseServer.Base.ResourcesChart;
using TalleRex.Portal;
using System;
using TalleRex.WebPortal.Controllers.Common;

namespace TalleRex.WebPortal.Controllers.CloudFolders
{
    public class CloudFoldersChartController : ChartBaseController
    {
        /// <summary>
        /// This is the swatch color beside the used-space figure in the title; the inherited
        /// TotalBackgroundColor marks the allocated total.
        /// </summary>
        protected const string UsedBackgroundColor = "rgba(72, 12, 143, 0.4)";
        public object Post(int id, string month = "", string category = "", string group = "")
        {
            var esCloudFolders = new esEnterpriseStorage();
            PortalUtils.ConfigureEnterpriseServerProxy(esCloudFolders);

            // The fetch runs before the try, so its exceptions propagate instead of becoming
            // warningMessage.
            var chartData = esCloudFolders.GetResourcesData(id, category, group, false);
            try
            {
                var cloudFoldersChartData = chartData;
                // With no items, config stays null and the empty-period message is returned.
                bool isSuccess = cloudFoldersChartData.Items.Count > 0;
                List<ResourcesDatasetChart> datasetsConfig = cloudFoldersChartData.GetDatasets();

                object config = null;
                if (isSuccess)
                    config = this.GetConfig(datasetsConfig, $"Total: {cloudFoldersChartData.Items.Sum(i => i.Value):N0} {cloudFoldersChartData.Dimension}");
               
                string serviceMessage;
                string legend;
                string chartTitle;
                if (isSuccess)
                {
                    serviceMessage = "";
                    chartTitle = this.BuildChartTitle(cloudFoldersChartData, new[] { "Total Space Allocated", "Total Used Space" });
                    legend = this.BuildChartLegend(datasetsConfig);
                }
                else
                {
                    serviceMessage = "<p>No Consumption Reported during period</p>";
                    chartTitle = "";
                    legend = "";
                }

                // Both this return and the catch return the same four property names, config,
                // warningMessage, chartLegend and chartTitle, so the client always receives the
                // same JSON shape.
                return new {config, warningMessage = serviceMessage, chartLegend = legend, chartTitle };
            }
            catch (Exception ex)
            {
                return new {config="", warningMessage=ex.Message, chartLegend="", chartTitle=""};
            }
        }
        /// <summary>
        /// Level-0 rows link to "?Category=&lt;label&gt;&amp;Group=", while the base version uses
        /// "&amp;Category=". Level-1 rows are plain text, and no third level is emitted.
        /// datasets[0] must exist, and its backgroundColor and Titles arrays must be at least as
        /// long as Labels.
        /// </summary>
        protected override string BuildChartLegend(List<ResourcesDatasetChart> datasets)
        {
            var strBuild = @"<table>";

            var level0Dataset = datasets[0];
            
            for (var i0 = 0; i0 < level0Dataset.Labels.Length; i0++)
            {
                strBuild += base.GetLevel0LegendRow(level0Dataset.backgroundColor[i0], level0Dataset.Titles[i0], $"?Category={level0Dataset.Labels[i0]}&Group=");

                if (datasets.Count > 1)
                {
                    var level1Dataset = datasets[1];
                    // Level-1 rows follow only the level-0 row whose label equals
                    // datasets[1].ParentLabel.
                    if (level0Dataset.Labels[i0] == level1Dataset.ParentLabel)
                        for (var i1 = 0; i1 < level1Dataset.Labels.Length; i1++)
                        {
                            strBuild += base.GetLevel1LegendRow(level1Dataset.backgroundColor[i1], level1Dataset.Titles[i1], level1Dataset.Titles[i1], false);                            
                        }
                }
            }

            strBuild += @"</table>";
            return strBuild;
        }
        protected override string BuildChartTitle(ResourcesDataChartBase chartData, params string[] titles)
        {
            // The cast requires a CloudFoldersResourcesDataChart; any other type throws
            // InvalidCastException. titles needs at least two entries. The left column shows the
            // sum of item values and the right column shows UsedSpaceGb, both formatted N2 with
            // Dimension.
            var cloudFoldersChartData = (CloudFoldersResourcesDataChart)chartData;

            var strBuild = "<table>" +
                "    <tr>" +
                "        <td rowspan = '2' style = 'background-color: " + TotalBackgroundColor + "; width: 5px;' />" +
                "        <td style = 'padding-right: 15px; padding-left: 5px;' > " + titles[0] + " </td>" +
                "        <td rowspan = '2' style = 'background-color: " + UsedBackgroundColor + "; width: 5px;' />" +
                "        <td style = 'padding-right: 15px; padding-left: 5px;' > " + titles[1] + " </td>" +
                "    </tr>" +
                "    <tr> " +
                "        <td style = 'padding-right: 15px; padding-left: 5px;'>" +
                string.Format(
                "             <span style = 'font-size: 2em'> {0:N2} </span>", cloudFoldersChartData.Items.Sum(i => i.Value)) +
                "             <span style = 'font-size: 1em'> " + cloudFoldersChartData.Dimension + " </span>" +
                "         </td>" +
                "         <td style = 'padding-right: 15px; padding-left: 5px;'>" +
                string.Format(
                "             <span style = 'font-size: 2em'> {0:N2} </span>", cloudFoldersChartData.UsedSpaceGb) +
                "             <span style = 'font-size: 1em'> " + cloudFoldersChartData.Dimension + " </span>" +
                "         </td>" +
                "     </tr>" +
                "</table>";

            return strBuild;
        }
    }
}
