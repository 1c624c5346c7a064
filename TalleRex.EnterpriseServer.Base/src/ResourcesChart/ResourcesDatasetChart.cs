namespace TalleRex.EnterpriseServer.Base.ResourcesChart
{
    /// <summary>
    /// One doughnut ring: data, backgroundColor, Labels and Titles are parallel arrays with one
    /// entry per slice.
    /// </summary>
    public class ResourcesDatasetChart
    {
        /// <summary>
        /// Data loaded in the doughnut
        /// </summary>
        public decimal[] data { get; set; }

        /// <summary>
        /// Colors assigned to the data (same length)
        /// </summary>
        public string[] backgroundColor { get; set; }

        /// <summary>
        /// Container of data labels
        /// </summary>
        public string[] Labels { get; set; }

        /// <summary>
        /// Container of data tooltips
        /// </summary>
        public string[] Titles { get; set; }

        /// <summary>
        /// Parent label (in case of drilling into the category)
        /// </summary>
        public string ParentLabel { get; set; }
    }
}
