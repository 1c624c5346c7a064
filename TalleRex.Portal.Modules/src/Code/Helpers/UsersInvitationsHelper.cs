using System;
using System.Linq;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.Portal.Code.Helpers
{
    public class UsersInvitationsHelper
    {
        private UserForApprovingPaged _userForApprovingPaged;

        public UserInfoForApproving[] GetUsersInvitationsPaged(int userId, string filterColumn, string filterValue, string sortColumn, int maximumRows, int startRowIndex)
        {
            if (!string.IsNullOrEmpty(filterValue))
            {
                // The trailing % turns the filter into a prefix match for the server-side LIKE.
                filterValue += "%";
            }

            // Zero page size means no limit.
            if (maximumRows == 0)
            {
                maximumRows = Int32.MaxValue;
            }

            this._userForApprovingPaged = ES.Services.Users.GetUsersForApprovingPaged(userId, filterColumn, filterValue, sortColumn, startRowIndex, maximumRows);

            // The start index is passed to the service, which returns the requested page. The count method
            // is valid only after this call, because it reads the cached result.
            return this._userForApprovingPaged.Items.Take(maximumRows).ToArray();
        }

        public int GetUsersInvitationsPagedCount()
        {
            return this._userForApprovingPaged.Count;
        }
    }
}
