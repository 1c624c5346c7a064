/*
 * Builds up to three drill-down pie datasets from Items. The first holds totals per resource
 * category. The second holds totals per resource group inside SelectedResourceCategory. The third
 * holds totals per resource inside the selected group, or inside the selected category when no
 * item carries a group. One colorNumber counter is passed by ref through every GetNextColorsList
 * call, so each later dataset continues the palette instead of reusing the first colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.CoreEnterpriseServer.Base.ResourcesChart
{
    public class AzureResourcesDataChart : ResourcesDataChartBase
    {
        public AzureResourcesDataChart()
        {
        }

        /// <summary>
        /// The list is built in drill order. The category dataset is always added, even when Items
        /// is empty, in which case its arrays are simply empty.
        /// </summary>
        public override List<ResourcesDatasetChart> GetDatasets()
        {
            var datasets = new List<ResourcesDatasetChart>();
            var colorNumber = 0;

            // Example: items (Compute, 1.234), (Compute, 2.0) and (Storage, 0.5) yield Compute
            // 3.234 and Storage 0.5.
            var resourceCategoryItems = Items
                .GroupBy(item => item.ResourceCategory)
                .Select(grouping => new
                {
                    Value = grouping.Sum(item => item.Value),
                    Label = grouping.Key
                }).ToArray();

            var rootDataset = new ResourcesDatasetChart
            {
                data = resourceCategoryItems.Select(v => Math.Round(v.Value, 2)).ToArray(),
                backgroundColor = GetNextColorsList(ref colorNumber, resourceCategoryItems.Length).ToArray(),
                Labels = resourceCategoryItems.Select(v => v.Label + "").ToArray(),
                Titles = resourceCategoryItems.Select(v => $"{v.Label} <b>{v.Value:N2}</b> {Dimension}").ToArray(),
            };
            datasets.Add(rootDataset);

            // If no item has a group, the group level is skipped and the drill goes straight from
            // category to resource.
            var resourceGroupExists = Items.Any(i => !string.IsNullOrEmpty(i.ResourceGroup));
            if (resourceGroupExists && !string.IsNullOrEmpty(SelectedResourceCategory))
            {
                var resourceGroupItems = Items.Where(item => item.ResourceCategory == SelectedResourceCategory)
                .GroupBy(item => item.ResourceGroup)
                .Select(grouping => new
                {
                    Value = grouping.Sum(item => item.Value),
                    Label = grouping.Key
                }).ToArray();

                rootDataset = new ResourcesDatasetChart
                {
                    data = resourceGroupItems.Select(v => Math.Round(v.Value, 2)).ToArray(),
                    backgroundColor = GetNextColorsList(ref colorNumber, resourceGroupItems.Length).ToArray(),
                    Labels = resourceGroupItems.Select(v => v.Label + "").ToArray(),
                    Titles = resourceGroupItems.Select(v => $"{v.Label} <b>{v.Value:N2}</b> {Dimension}").ToArray(),
                    ParentLabel = SelectedResourceCategory,
                };
                datasets.Add(rootDataset);
            }

            if (!string.IsNullOrEmpty(SelectedResourceCategory))
            {
                if (!string.IsNullOrEmpty(SelectedResourceGroup) || !resourceGroupExists)
                {
                    // With groups present an item must match the selected group exactly. Without
                    // groups only the category filter applies.
                    var resourceItems = Items.Where(item => item.ResourceCategory == SelectedResourceCategory && (!resourceGroupExists || item.ResourceGroup == SelectedResourceGroup))
                    .GroupBy(item => item.Resource)
                    .Select(grouping => new
                    {
                        Value = grouping.Sum(item => item.Value),
                        Label = grouping.Key
                    }).ToArray();

                    rootDataset = new ResourcesDatasetChart
                    {
                        data = resourceItems.Select(v => Math.Round(v.Value, 2)).ToArray(),
                        backgroundColor = GetNextColorsList(ref colorNumber, resourceItems.Length).ToArray(),
                        Labels = resourceItems.Select(v => v.Label + "").ToArray(),
                        Titles = resourceItems.Select(v => $"{v.Label} <b>{v.Value:N2}</b> {Dimension}").ToArray(),
                        ParentLabel = resourceGroupExists ? SelectedResourceGroup : SelectedResourceCategory,
                    };
                    datasets.Add(rootDataset);
                }
            }

            return datasets;
        }
    }
}
