/*
 * Shared helpers for chart API controllers. They produce a pie config for the last dataset, an
 * HTML legend table up to three levels deep and an HTML title showing the total. Derived
 * controllers call GetConfig, BuildChartTitle and BuildChartLegend, and may override the last two.
 * The row helpers show nesting depth by the number of empty 10px cells placed before the color
 * swatch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using TalleRex.EnterpriseServer.Base.ResourcesChart;

namespace TalleRex.WebPortal.Controllers.Common
{
    public abstract class ChartBaseController : ApiController
    {
        /// <summary>
        /// This is the swatch color beside the total in titles; derived controllers reuse it.
        /// </summary>
        protected const string TotalBackgroundColor = "rgba(0, 0, 0, 0.2)";
        /// <summary>
        /// The method walks the labels of datasets[0]. After each row it adds level-1 rows only
        /// when that label equals datasets[1].ParentLabel, and under each of those it adds level-2
        /// rows only when the level-1 label equals datasets[2].ParentLabel. Example: level-0 labels
        /// A and B with level-1 parent B give rows A, B, then all level-1 rows. Since ParentLabel
        /// is a single value, only one parent per level gets children.
        /// </summary>
        protected virtual string BuildChartLegend(List<ResourcesDatasetChart> datasets)
        {
            var strBuild = "<table>";

            var level0Dataset = datasets[0];

            for (var i0 = 0; i0 < level0Dataset.Labels.Length; i0++)
            {
                strBuild += this.GetLevel0LegendRow(level0Dataset.backgroundColor[i0], level0Dataset.Titles[i0], $"&Category={level0Dataset.Labels[i0]}&Group=");

                if (datasets.Count > 1)
                {
                    var level1Dataset = datasets[1];
                    if (level0Dataset.Labels[i0] == level1Dataset.ParentLabel)
                        for (var i1 = 0; i1 < level1Dataset.Labels.Length; i1++)
                        {
                            // Level-1 links carry both keys, for example "&Category=X&Group=Y",
                            // while level-0 links leave Group empty.
                            strBuild += this.GetLevel1LegendRow(level1Dataset.backgroundColor[i1], level1Dataset.Titles[i1], $"&Category={level0Dataset.Labels[i0]}&Group={level1Dataset.Labels[i1]}", true);
                            if (datasets.Count > 2)
                            {
                                var level2Dataset = datasets[2];
                                if (level1Dataset.Labels[i1] == level2Dataset.ParentLabel)
                                    for (var i2 = 0; i2 < level2Dataset.Labels.Length; i2++)
                                    {
                                        strBuild += this.GetLevel2LegendRow(level2Dataset.backgroundColor[i2], level2Dataset.Titles[i2]);
                                    }
                            }
                        }
                }
            }

            strBuild += "</table>";
            return strBuild;
        }

        /// <summary>
        /// The title shows titles[0] and the sum of item values in N2 format, which follows the
        /// current culture. For example, 1234.5 becomes "1,234.50" under en-US. titles must have at
        /// least one entry.
        /// </summary>
        protected virtual string BuildChartTitle(ResourcesDataChartBase chartData, params string[] titles)
        {
            string strBuild = "<table>" +
               "    <tr>" +
               "        <td rowspan = '2' style = 'background-color: " + TotalBackgroundColor + "; width: 5px;' />" +
               "        <td style = 'padding-right: 15px; padding-left: 5px;' > " + titles[0] + " </td>" +
               "    </tr>" +
               "    <tr> " +
               "        <td style = 'padding-right: 15px; padding-left: 5px;'>" +
               string.Format(
               "             <span style = 'font-size: 2em'> {0:N2} </span>", chartData.Items.Sum(i => i.Value)) +
               "             <span style = 'font-size: 1em'> " + chartData.Dimension + " </span>" +
               "         </td>" +
               "     </tr>" +
               "</table>";

            return strBuild;
        }

        /// <summary>
        /// Level-0 rows have no leading empty cell, level-1 rows have one and level-2 rows have
        /// two, which is how the legend shows depth.
        /// </summary>
        protected string GetLevel0LegendRow(string color, string title, string label)
        {
            return $"<tr><td style='padding-bottom: 5px;'><div style='display: table-cell; background-color: {color}; width: 10px;'></div><div style='display: table-cell; padding-left: 5px;'><a href='{label}'>{title}</a></div></td></tr>";
        }
        /// <summary>
        /// When isLink is false the title is plain text and label is not used.
        /// </summary>
        protected string GetLevel1LegendRow(string color, string title, string label, bool isLink)
        {
            return $"<tr><td style='padding-bottom: 5px;'><div style='display: table-cell; width: 10px;'></div><div style='display: table-cell; background-color: {color}; width: 10px;'></div>" +
                (
                isLink ?
                $"<div style='display: table-cell; padding-left: 5px;'><a href='{label}'>{title}</a></div>" :
                $"<div style='display: table-cell; padding-left: 5px;'>{title}</div>"
                ) +
                "</td></tr>";
        }
        protected string GetLevel2LegendRow(string color, string title)
        {
            return $"<tr><td style='padding-bottom: 5px;'><div style='display: table-cell; width: 10px;'></div><div style='display: table-cell; width: 10px;'></div><div style='display: table-cell; background-color: {color}; width: 10px;'></div><div style='display: table-cell; padding-left: 5px;'>{title}</div></td></tr>";
        }

        /// <summary>
        /// Only the last dataset is drawn, and its Labels become the pie labels; an empty list
        /// makes Last throw. The chart's own legend and title are turned off with display false,
        /// but titleText is still stored in options.title.text.
        /// </summary>
        protected object GetConfig(List<ResourcesDatasetChart> datasets, string titleText)
        {
            return new
            {
                type = "pie",
                data = new
                {
                    datasets = new[] { datasets.Last() },
                    labels = datasets.Last().Labels
                },
                options = new
                {
                    responsive = true,
                    legend = new { display = false, position = "right" },
                    animation = new { animateScale = true },
                    title = new { display = false, text = titleText, position = "bottom" },
                    pieceLabel = new { showZero = true, overlap = true }
                }
            };
        }
    }
}
