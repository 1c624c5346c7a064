/*
 * Sorted, paged table filter that searches by display name and sign-in name.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class GuestUsersFilter : SortedPageDataTableFilter
    {
        public string DisplayName { get; set; }

        public string SignInName { get; set; }
    }
}
