/*
 * Extends the sorted, paged grid filter with the IP pool, a manage-permission flag, a location id
 * and three control value strings passed through unparsed.
 */
namespace TalleRex.WebPortal.Models.Filters.UserControls
{
	/// <summary>
	/// PackageIPAddressesFilter
	/// </summary>
	public class PackageIPAddressesFilter: SortedPageDataTableFilter
	{
        /// <summary>
        /// Pool Value
        /// </summary>
        public int PoolValue { get; set; }
        /// <summary>
        /// IP Manage Allowed Value
        /// </summary>
        public bool ManageAllowedValue { get; set; }
        public string EditItemControlValue { get; set; }
        public string SpaceHomeControlValue { get; set; }
        public string AllocateAddressesControlValue { get; set; }
        public int LocationId { get; set; }
    }
}
