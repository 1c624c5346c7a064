/*
 * Builds a category-totals dataset and, when a category is selected and any item has a group, a
 * second dataset with one slice per item in that category. Category totals sum raw values, so a
 * negative item lowers its category's total. In the second dataset the same item is shown as zero,
 * both in data and in its N4 title. Colors continue across the two datasets through the shared
 * colorNumber.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.CoreEnterpriseServer.Base.ResourcesChart
{
	public class CloudFoldersResourcesDataChart : ResourcesDataChartBase
	{
		public CloudFoldersResourcesDataChart()
		{
		}

		public decimal UsedSpaceGb { get; set; }

		public override List<ResourcesDatasetChart> GetDatasets()
		{
            var datasets = new List<ResourcesDatasetChart>();
			var colorNumber = 0;
			var resourceCategoryItems = Items
				.GroupBy(item => item.ResourceCategory)
				.Select(grouping => new
				{
					Value = grouping.Sum(item => Convert.ToDecimal(item.Value)),
					Label = grouping.Key
				})
				.ToArray();

			var baseDataset = new ResourcesDatasetChart
			{
				data = resourceCategoryItems.Select(v => v.Value).ToArray(),
				backgroundColor = GetNextColorsList(ref colorNumber, resourceCategoryItems.Length).ToArray(),
				Labels = resourceCategoryItems.Select(v => v.Label).ToArray(),
				Titles = resourceCategoryItems.Select(v => $"{v.Label} <b>{v.Value:N4}</b> {Dimension}").ToArray(),
			};
            datasets.Add(baseDataset);

			var resourceGroupExists = Items.Any(i => !string.IsNullOrEmpty(i.ResourceGroup));
			if (resourceGroupExists && !string.IsNullOrEmpty(SelectedResourceCategory))
			{
				// Items are not grouped here, so two items with the same group give two slices
				// with the same label.
				var resourceItems = Items.Where(item => item.ResourceCategory == SelectedResourceCategory).ToList();

				baseDataset = new ResourcesDatasetChart
				{
					data = resourceItems.Select(v => v.IsPositiveValue ? v.Value : decimal.Zero).ToArray(),
					backgroundColor = GetNextColorsList(ref colorNumber, resourceItems.Count).ToArray(),
					Labels = resourceItems.Select(v => v.ResourceGroup).ToArray(),
					Titles = resourceItems.Select(v => $"{v.ResourceGroup} - {v.Resource} <b>{v.GetFormattedValue}</b> {Dimension}").ToArray(),
					ParentLabel = SelectedResourceCategory
				};
				datasets.Add(baseDataset);
			}

			return datasets;
		}
	}
}
