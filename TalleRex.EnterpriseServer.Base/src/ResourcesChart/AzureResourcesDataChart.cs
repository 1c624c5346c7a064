/*
 * Builds up to three doughnut datasets from Items for a drill-down view: totals per category, then
 * per resource group inside the selected category, then per resource. Each level groups Items by
 * one key, sums Value, and takes colors from the base palette through one shared colorNumber, so
 * rings drawn together get distinct palette entries. The second level appears only when a category
 * is selected and some item has a resource group. The third appears when a category is selected
 * and either a group is selected or no item has a group.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.ResourcesChart
{
    /// <summary>
    /// Resources chart data for Azure resources
    /// </summary>
    public class AzureResourcesDataChart : ResourcesDataChartBase
    {
        #region Public methods

        /// <summary>
        /// Returns the list of datasets to be loaded in the doughnut
        /// </summary>
        /// <param name="isBlazor"></param>
        /// <returns>List containing the datasets and chart types</returns>
        public override List<ResourcesDatasetChart> GetDatasets(bool isBlazor = false)
        {
            var results = new List<ResourcesDatasetChart>();
            // Passed by ref so GetNextColorsList advances it across levels. For example, 3
            // categories take palette entries 0 to 2 and the next ring starts at 3. Once the
            // palette's 15 entries are used up, colors are random.
            var colorNumber = 0;

            // No category selected -> show first level of data (e.g. products)
            var categories =
                Items
                    .GroupBy(item => item.ResourceCategory)
                    .Select(grouping => new
                    {
                        Value = grouping.Sum(item => item.Value),
                        Label = grouping.Key
                    }).ToArray();

            // Data values are rounded to two decimals, while titles format the unrounded sum with
            // N2. Null category labels become empty strings in Labels.
            var mainData = new ResourcesDatasetChart
            {
                data = categories.Select(v => Math.Round(v.Value, 2)).ToArray(),
                backgroundColor = GetNextColorsList(ref colorNumber, categories.Length, isBlazor).ToArray(),
                Labels = categories.Select(v => v.Label ?? "").ToArray(),
                Titles = categories.Select(v => $"{v.Label} <b>{v.Value:N2}</b> {Dimension}").ToArray()
            };
            results.Add(mainData);

            // If no item has a resource group, the middle level is skipped and the chart goes
            // straight from category to resources.
            var resourceGroupExists = Items.Any(i => !string.IsNullOrEmpty(i.ResourceGroup));

            // Category selected and resource groups exists -> show data by selected category
            if (resourceGroupExists && !string.IsNullOrEmpty(SelectedResourceCategory))
            {
                var selectedResourceGroups =
                    Items
                        .Where(item => item.ResourceCategory == SelectedResourceCategory)
                        .GroupBy(item => item.ResourceGroup)
                        .Select(grouping => new
                        {
                            Value = grouping.Sum(item => item.Value),
                            Label = grouping.Key
                        }).ToArray();

                mainData = new ResourcesDatasetChart
                {
                    data = selectedResourceGroups.Select(v => Math.Round(v.Value, 2)).ToArray(),
                    backgroundColor = GetNextColorsList(ref colorNumber, selectedResourceGroups.Length, isBlazor).ToArray(),
                    Labels = selectedResourceGroups.Select(v => v.Label ?? "").ToArray(),
                    Titles = selectedResourceGroups.Select(v => $"{v.Label} <b>{v.Value:N2}</b> {Dimension}").ToArray(),
                    ParentLabel = SelectedResourceCategory
                };
                results.Add(mainData);
            }

            // Category and resource group selected or no resource group
            if (!string.IsNullOrEmpty(SelectedResourceCategory) &&
                (!string.IsNullOrEmpty(SelectedResourceGroup) ||
                 !resourceGroupExists))
            {
                // Without resource groups the group filter is bypassed, so every resource in the
                // category counts. Otherwise only exact group matches count, and a selected group
                // with no matching items yields an empty dataset.
                var selectedResources = Items
                    .Where(item =>
                        item.ResourceCategory == SelectedResourceCategory &&
                        (!resourceGroupExists ||
                         item.ResourceGroup == SelectedResourceGroup))
                    .GroupBy(item => item.Resource)
                    .Select(grouping => new
                    {
                        Value = grouping.Sum(item => item.Value),
                        Label = grouping.Key
                    }).ToArray();

                // ParentLabel names the level this ring was drilled from: the group when groups
                // exist, otherwise the category.
                mainData = new ResourcesDatasetChart
                {
                    data = selectedResources.Select(v => Math.Round(v.Value, 2)).ToArray(),
                    backgroundColor = GetNextColorsList(ref colorNumber, selectedResources.Length, isBlazor).ToArray(),
                    Labels = selectedResources.Select(v => v.Label ?? "").ToArray(),
                    Titles = selectedResources.Select(v => $"{v.Label} <b>{v.Value:N2}</b> {Dimension}").ToArray(),
                    ParentLabel = resourceGroupExists ? SelectedResourceGroup : SelectedResourceCategory
                };
                results.Add(mainData);
            }

            // The result holds one to three datasets, ordered from category level down to resource
            // level.
            return results;
        }

        #endregion

    }
}
