using System.Web;

namespace TalleRex.WebPortal.Models.Filters.UserControls
{
    /// <summary>
    /// SpaceServiceItemsFilter
    /// </summary>
    public class SpaceServiceItemsFilter : SortedPageDataTableFilter
    {
        /// <summary>
        /// /// Space service item group name
        /// </summary>
        public string GroupNameValue { get; set; }
        /// <summary>
        /// /// Space service item type name
        /// </summary>
        public string TypeNameValue { get; set; }
        /// <summary>
        /// /// Space Service item server id
        /// </summary>
        public int? ServerID { get; set; }
        /// <summary>
        /// /// Is Recursive
        /// </summary>
        public bool Recursive { get; set; }
        /// <summary>
        /// /// Show Email Security
        /// </summary>
        public bool ShowEmailSecurityValue { get; set; }
        /// <summary>
        /// /// Preview Text Link
        /// </summary>
        public string ViewTextLinkValue { get; set; }
        /// <summary>
        /// /// Quota Name
        /// </summary>
        public string QuotaNameValue { get; set; }
    }
}
