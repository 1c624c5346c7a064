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

        /// <summary>The online-only check box: a checked box posts "on".</summary>
        public string chkOnlineOnly { get; set; }

        public bool OnlineOnly => chkOnlineOnly == "on" || chkOnlineOnly == "true";

        public string DevicePropertyValue { get; set; }

        /// <summary>The location selector (OrganizationLocationId) posts its list under the list's own id.</summary>
        public string ddlLocation
        {
            get { return OrganizationLocationId.ToString(); }
            set { int id; OrganizationLocationId = int.TryParse(value, out id) ? id : 0; }
        }

        /// <summary>The device properties selector (DevicePropertyValue) posts its choice in its hidden field.</summary>
        public string hdMenuSelectedValue
        {
            get { return DevicePropertyValue; }
            set { DevicePropertyValue = value; }
        }
    }
}
