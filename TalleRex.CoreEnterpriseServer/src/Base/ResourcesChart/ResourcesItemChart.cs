/*
 * One value at category, group and resource granularity. The computed properties treat negative
 * values as zero for display, and zero counts as positive.
 */
namespace TalleRex.CoreEnterpriseServer.Base.ResourcesChart
{
	public class ResourcesItemChart
	{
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

		public string ResourceCategory { get; set; }
		public string ResourceGroup { get; set; }
		public string Resource { get; set; }
		public decimal Value { get; set; }

		public bool IsPositiveValue => Value >= decimal.Zero;

		/// <summary>
		/// A negative value prints as zero with four decimals, formatted for the current culture.
		/// </summary>
		public string GetFormattedValue => IsPositiveValue ? $"{Value:N4}" : $"{0:N4}";
	}
}
