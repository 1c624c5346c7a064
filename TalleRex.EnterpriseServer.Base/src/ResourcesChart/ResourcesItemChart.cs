using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.ResourcesChart
{
    /// <summary>
    /// Resource item to display in a <see cref="ResourcesDataChartBase"/>
    /// </summary>
    public class ResourcesItemChart
    {
        /// <summary>
        /// Child items; they are initialized to an empty list, but the chart classes never read
        /// them.
        /// </summary>
        public IList<ResourcesItemChart> Items { get; set; } = new List<ResourcesItemChart>();
        public ResourcesItemChart()
        {
        }

        public ResourcesItemChart(string category, string group, string resource, decimal value)
        {
            ResourceCategory = category;
            ResourceGroup = group;
            Resource = resource;
            Value = value;
        }

        /// <summary>
        /// A category of resources
        /// </summary>
        public string ResourceCategory { get; set; }

        /// <summary>
        /// A group of resources within a category
        /// </summary>
        public string ResourceGroup { get; set; }

        /// <summary>
        /// A resource within a group
        /// </summary>
        public string Resource { get; set; }

        /// <summary>
        /// Resource value
        /// </summary>
        public decimal Value { get; set; }

        /// <summary>
        /// Zero counts as positive here, so only strictly negative values are clamped.
        /// </summary>
        public bool IsPositiveValue => Value >= decimal.Zero;

        /// <summary>
        /// Negative values are shown as 0.0000 to match the zero slice drawn for them.
        /// </summary>
        public string GetFormattedValue => IsPositiveValue ? $"{Value:N4}" : $"{decimal.Zero:N4}";

    }
}
