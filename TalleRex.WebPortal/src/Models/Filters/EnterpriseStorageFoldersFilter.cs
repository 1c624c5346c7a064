/*
 * Sorted, paged table filter adding account-type text, a DdlLocation number and a user-login
 * filter string.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class EnterpriseStorageFoldersFilter : SortedPageDataTableFilter
    {
        public string AccountTypes { get; set; }

        public int DdlLocation { get; set; }

        public string filterUserLogin { get; set; }
    }
}
