namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// DomainsFilter
    /// </summary>
    public class DomainsFilter : SortedPageDataTableFilter
    {
        /// <summary>
        /// Servers id
        /// </summary>
        public int? ServerID { get; set; }

        /// <summary>
        /// Recursive
        /// </summary>
        public bool Recursive { get; set; }
    }
}
