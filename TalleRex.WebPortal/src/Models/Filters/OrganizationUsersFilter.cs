/*
 * Filters organization users by package, account type, archiving, location and status, and carries
 * selected user ids as strings.
 */
namespace TalleRex.WebPortal.Models.Filters
{
    public class OrganizationUsersFilter : SortedPageDataTableFilter
    {
        public int PackageId { get; set; }

        public string AccountType { get; set; }

        public bool Archiving { get; set; }

        public int OrganizationLocationId { get; set; }

        public string UserStatus { get; set; }

        public string[] SelectedUsersIds { get; set; }
    }
}
