namespace TalleRex.WebPortal.Models.Filters.TalleRex
{
	/// <summary>
    /// SpaceEditDetailsFilter
    /// </summary>
    public class SpaceEditDetailsFilter : SortedPageDataTableFilter
    {
        /// <summary>
        /// Package ID
        /// </summary>
		public int PackageId { get; set; }
	}
}
