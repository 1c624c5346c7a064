/*
 * Its getters, when read, replace a case-insensitive "username" in the base FilterColumn or
 * SortColumn with u.Username and so change the stored value. The sort getter then returns the base
 * SortColumnWay.
 */
using System;
using System.Web;

namespace TalleRex.WebPortal.Models.Filters.UserControls
{
    /// <summary>
    /// UserInvitationFilter
    /// </summary>
    public class UserInvitationFilter : SortedPageDataTableFilter
    {
        public string PeersInvitationsDataTable { get; set; }

        public string UserInvitationFilterColumn
        {
            get
            {
                if(FilterColumn != null && FilterColumn.ToLower() == "username")
                    FilterColumn = "u.Username";
                return FilterColumn;
            }
        }

        public string UserInvitationSortColumnWay
        {
            get
            {
                if(SortColumn != null && SortColumn.ToLower() == "username")
                    SortColumn = "u.Username";
                return SortColumnWay;
            }
        }
    }
}
