/*
 * Maps the grid's column names to alias-qualified names for the peer invitation listing.
 */
using System.Web;

namespace TalleRex.WebPortal.Models.Filters.UserControls
{
    /// <summary>
	/// PeerInvitationFilter
	/// </summary>
	
    public class PeerInvitationFilter : SortedPageDataTableFilter
    {
        public string PeersInvitationsDataTable { get; set; }
        /// <summary>
        /// /// Change for invitation filter column
        /// </summary>
        public string PeerInvitationFilterColumn
        {
            get
            {
                // Reading this property rewrites FilterColumn itself, so the base property keeps
                // the mapped name afterwards. "customername" maps to ud.Username and "username"
                // maps to u.Username, compared case-insensitively through ToLower.
                if(FilterColumn != null && FilterColumn.ToLower() == "customername")
                    FilterColumn = "ud.Username";
                if(FilterColumn != null && FilterColumn.ToLower() == "username")
                    FilterColumn = "u.Username";
                return FilterColumn;
            }
        }
        /// <summary>
        /// /// Change for invitation sort column
        /// </summary>
        public string PeerInvitationSortColumnWay
        {
            get
            {
                if(SortColumn != null && SortColumn.ToLower() == "customername")
                    SortColumn = "ud.Username";
                if(SortColumn != null && SortColumn.ToLower() == "username")
                    SortColumn = "u.Username";
                // SortColumn is rewritten first by the same mapping, and then the base filter's
                // SortColumnWay is returned instead of SortColumn.
                return SortColumnWay;
            }
        }
        /// <summary>
        /// /// To keep hdSelectedValue
        /// </summary>
        public string hdSelectedValue { get; set; }
    }
}
