/*
 * Inherits sorted paging and adds account types and a DdlLocation number.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class LyncUsersFilter : SortedPageDataTableFilter
    {
        public string AccountTypes { get; set; }

        public int DdlLocation { get; set; }
    }
}
