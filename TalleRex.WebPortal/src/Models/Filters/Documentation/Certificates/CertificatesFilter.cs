/*
 * Holds the certificate grid's filter choices and supplies the id arrays a query needs, never
 * returning null. Each getter falls back to a one-element array holding 0 when its source array is
 * absent. The peers getter also picks its source by role: PeerAccessMain for a selected server
 * admin, UsersPeersFilter otherwise.
 */
namespace TalleRex.WebPortal.Models.Filters.Documentation.Certificates
{
    /// <summary>
    /// CertificatesFilter
    /// </summary>
    public class CertificatesFilter : SortedPageDataTableFilter
    {
        /// <summary>
        /// UsersPeersFilter
        /// </summary>
        public int[] UsersPeersFilter { get; set; }
        /// <summary>
        /// PeerAccessMain
        /// </summary>
        public int[] PeerAccessMain { get; set; }
        /// <summary>
        /// LocationsFilter
        /// </summary>
        public int[] LocationsFilter { get; set; }
        /// <summary>
        /// DevicesFilter
        /// </summary>
        public int[] DevicesFilter { get; set; }
        /// <summary>
        /// TagType
        /// </summary>
        public int TagType { get; set; }
        /// <summary>
        /// TagTypeId
        /// </summary>
        public int TagTypeId { get; set; }
        /// <summary>
        /// View Type
        /// </summary>
        public string ViewType { get; set; }
        /// <summary>
        /// Org Return URL
        /// </summary>
        public string OrgReturnUrl { get; set; }
        /// <summary>
        /// Cancel Url
        /// </summary>
        public string CancelUrl { get; set; }
        /// <summary>
        /// Is Server Admin
        /// </summary>
        public bool IsSelectedUserServerAdmin { get; set; }
        /// <summary>
        /// Show Deleted certificates
        /// </summary>
        public bool ShowDeleted { get; set; }


        /// <summary>
        /// Gets Users Peers Filter
        /// </summary>
        /// <returns></returns>
        public int[] GetUsersPeersFilter()
        {
            // For example, with IsSelectedUserServerAdmin true and PeerAccessMain null the result
            // is {0}, even if UsersPeersFilter holds values. With the flag false and
            // UsersPeersFilter {3, 7} the result is {3, 7}.
            return IsSelectedUserServerAdmin ? (PeerAccessMain ?? new[] { 0 }) : (UsersPeersFilter ?? new[] { 0 });
        }

        /// <summary>
        /// Get Locations Filter
        /// </summary>
        /// <returns></returns>
        public int[] GetLocationsFilter()
        {
            // An empty array is returned as is; only null is replaced by {0}.
            return LocationsFilter ?? new[] { 0 };
        }

        /// <summary>
        /// Get Devices Filter
        /// </summary>
        /// <returns></returns>
        public int[] GetDevicesFilter()
        {
            // Same null rule as the locations getter.
            return DevicesFilter ?? new[] { 0 };
        }
    }
}
