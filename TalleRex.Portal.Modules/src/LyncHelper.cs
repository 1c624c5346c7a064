/*
 * Fetches a page of Lync users for an item and turns the sort expression into a column and a
 * direction. The count comes from a separate service call.
 */
using System;
using TalleRex.Core.Converters;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ResultObjects;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
	public class LyncHelper
	{
        public LyncUser[] GetLyncUsersPaged(int itemId, string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            if (string.IsNullOrEmpty(sortColumn))
                sortColumn = "DisplayName";

            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + '%';

            // A page size of 0 becomes Int32.MaxValue, so all users come back in one page.
            if (maximumRows == 0)
                maximumRows = Int32.MaxValue;

            // The sort expression is split on spaces. "DisplayName DESC" sends column DisplayName
            // with DESC; a single token such as "DisplayName" sends ASC.
            var sortConstrains = sortColumn.Split(' ');
            var sortDirection = sortConstrains.Length > 1 ? "DESC" : "ASC";

            ValueResultObject<LyncUsersPaged> result = ES.Services.Lync.GetLyncUsersPaged(itemId, sortColumn = sortConstrains[0], 
                sortDirection, startRowIndex, maximumRows);

            
            return result.Value.PageUsers;
        }

        public int GetLyncUsersPagedCount(int itemId, string filterColumn, string filterValue)
        {
            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + '%';

            return ES.Services.Lync.GetLyncUserCount(itemId).Value;
        }
    }
}
