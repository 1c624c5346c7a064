/*
 * Inherits sorted paging and adds account-type text, a DdlLocation number and a user-login filter
 * string.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class EnterpriseStoragePersonalFoldersFilter : SortedPageDataTableFilter
    {
        public string AccountTypes { get; set; }

        public int DdlLocation { get; set; }

        public string filterUserLogin { get; set; }
    }
}
