/*
 * Pages OCS users for an item and counts them. Depending on the filter column, the one filter
 * string goes into either the first or the second filter argument of the service call.
 */
using System;
using TalleRex.Core.Converters;
using TalleRex.Providers.HostedSolution;
using TalleRex.EnterpriseServer;
using TalleRex.Providers.ResultObjects;
namespace TalleRex.Portal
{
	public class OCSHelper
	{

        public OCSUser[] GetOCSUsersPaged(int itemId, string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + '%';

            if (maximumRows == 0)
                maximumRows = Int32.MaxValue;

            string filterValue1 = string.Empty;
            string filterValue2 = string.Empty;

            // Only one of the two filter values is set and the other stays empty. For example,
            // column DisplayName with "ann" sends "ann%" and "", while any other column sends ""
            // and "ann%".
            if (filterColumn == "DisplayName")
                filterValue1 = filterValue;
            else
                filterValue2 = filterValue;

            // sortColumn must be non-null, because it is split here with no default; a second
            // token selects DESC.
            var sortConstrains = sortColumn.Split(' ');
            var sortDirection = sortConstrains.Length > 1 ? "DESC" : "ASC";

            OCSUsersPagedResult result =  ES.Services.OCS.GetOCSUsersPaged(itemId, sortConstrains[0], sortDirection, filterValue1, filterValue2, startRowIndex, maximumRows);

            // A null Value makes the method return null rather than an empty array.
            if (result.Value != null)
            {
                return result.Value.PageUsers;
            }
            else
            {
                return null;
            }
        }

        public int GetOCSUsersPagedCount(int itemId, string filterColumn, string filterValue)
        {
            string filterValue1 = string.Empty;
            string filterValue2 = string.Empty;

            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + '%';

            if (filterColumn == "DisplayName")
                filterValue1 = filterValue;
            else
                filterValue2 = filterValue;

            return ES.Services.OCS.GetOCSUserCount(itemId, filterValue1, filterValue2).Value;
        }
    }
}
