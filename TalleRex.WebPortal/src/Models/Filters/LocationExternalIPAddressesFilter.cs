/*
 * Sorted, paged filter with integer location id, tag type and pool value criteria.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class LocationExternalIPAddressesFilter : SortedPageDataTableFilter
    {
        public int LocationId { get; set; }

        public int TagType { get; set; }

        public int PoolValue { get; set; }
    }
}
