using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.ResourcesChart
{
    /// <summary>
    /// Resources chart data for basic storage space resources
    /// </summary>
    public class CloudFoldersResourcesDataChart : ResourcesDataChartBase
    {
        /// <summary>
        /// Total usage space (GB)
        /// </summary>
        public decimal UsedSpaceGb { get; set; }

        #region Public methods

        /// <summary>
        /// Returns the list of datasets to be loaded in the doughnut
        /// </summary>
        /// <param name="isBlazor"></param>
        /// <returns>List containing the datasets and chart types</returns>
        public override List<ResourcesDatasetChart> GetDatasets(bool isBlazor = false)
        {
            // The CloudFolders chart has at most two rings and never drills down to single
            // resources.
            var results = new List<ResourcesDatasetChart>();
            var colorNumber = 0;

            // No product selected -> show first level of data (e.g. products)
            var categories =
                Items
                    .GroupBy(item => item.ResourceCategory)
                    .Select(grouping => new
                    {
                        Value = grouping.Sum(item => Convert.ToDecimal(item.Value)),
                        Label = grouping.Key
                    }).ToArray();

            // Category sums are not rounded, and any negative item values reduce them, because the
            // sum includes all items as they are.
            var mainData = new ResourcesDatasetChart
            {
                data = categories.Select(v => v.Value).ToArray(),
                backgroundColor = GetNextColorsList(ref colorNumber, categories.Length, isBlazor).ToArray(),
                Labels = categories.Select(v => v.Label).ToArray(),
                Titles = categories.Select(v => $"{v.Label} <b>{v.Value:N4}</b> {Dimension}").ToArray()
            };
            results.Add(mainData);

            // The second ring only appears when some item has a group; otherwise a selected
            // category adds nothing to the chart.
            var resourceGroupExists = Items.Any(i => !string.IsNullOrEmpty(i.ResourceGroup));

            // Category selected -> show data by selected category
            if (resourceGroupExists && !string.IsNullOrEmpty(SelectedResourceCategory))
            {
                // Items are not grouped here, so each item becomes its own slice, and duplicate
                // group labels can appear.
                var selected =
                    Items
                        .Where(item => item.ResourceCategory == SelectedResourceCategory).ToList();

                mainData = new ResourcesDatasetChart
                {
                    data = selected.Select(v => v.IsPositiveValue ? v.Value : Decimal.Zero).ToArray(),
                    backgroundColor = GetNextColorsList(ref colorNumber, selected.Count, isBlazor).ToArray(),
                    Labels = selected.Select(v => v.ResourceGroup).ToArray(),
                    Titles = selected.Select(v => $"{v.ResourceGroup} - {v.Resource} <b>{v.GetFormattedValue}</b> {Dimension}").ToArray(),
                    ParentLabel = SelectedResourceCategory
                };
                results.Add(mainData);
            }

            return results;
        }

        #endregion
    }
}
