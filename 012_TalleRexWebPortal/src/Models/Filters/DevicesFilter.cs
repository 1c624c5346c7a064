using System.Web;

namespace TalleRex.WebPortal.Models.Filters
{
    /// <summary>
    /// Bound by name from the request, so property names, including chkOnlineOnly, must match the
    /// posted field names exactly.
    /// </summary>
    public class DevicesFilter : SortedPageDataTableFilter
    {
        public int PackageId { get; set; }

        public string AccountType { get; set; }

        public bool Connect { get; set; }

        public int OrganizationLocationId { get; set; }

        public string DeviceStatus { get; set; }

        public bool Deauthorized { get; set; }

        public string[] SelectedUsersIds { get; set; }

        public bool chkOnlineOnly { get; set; }

        public string DevicePropertyValue { get; set; }
    }
}
