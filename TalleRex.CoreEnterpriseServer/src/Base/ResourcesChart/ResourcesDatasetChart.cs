/*
 * One chart dataset made of parallel arrays: index i of data, backgroundColor, Labels and Titles
 * describes the same slice. ParentLabel is left null for a top-level dataset.
 */
namespace TalleRex.CoreEnterpriseServer.Base.ResourcesChart
{
	public class ResourcesDatasetChart
	{
		public string[] backgroundColor { get; set; }
		public decimal[] data { get; set; }
		public string[] Labels { get; set; }
        public string[] Titles { get; set; }
		public string ParentLabel { get; set; }
	}
}
