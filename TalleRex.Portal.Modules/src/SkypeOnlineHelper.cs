/*
 * Returns one page of Skype Online users and passes out the total record count from the same
 * service result. Sort, filter and page size are normalized first.
 */
using System;
using TalleRex.Core.Converters;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.ResultObjects;
using TalleRex.EnterpriseServer;

namespace TalleRex.Portal
{
	public class SkypeOnlineHelper
	{
        public SkypeOnlineUser[] GetSkypeOnlineUsersPaged(int itemId, string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn, 
            out int usersCount)
        {
            if (string.IsNullOrEmpty(sortColumn))
                sortColumn = "DisplayName";

            if (!string.IsNullOrEmpty(filterValue))
                filterValue = filterValue + '%';

            if (maximumRows == 0)
                maximumRows = Int32.MaxValue;

            // An expression like "DisplayName DESC" sends DisplayName and DESC, and a single token
            // sends ASC. An empty sort defaults to DisplayName.
            var sortConstrains = sortColumn.Split(' ');
            var sortDirection = sortConstrains.Length > 1 ? "DESC" : "ASC";

            SkypeOnlineUsersPagedResult result = ES.Services.MicrosoftOnline.GetSkypeOnlineUsersPaged(itemId, sortColumn = sortConstrains[0], sortDirection, 
                startRowIndex, maximumRows);

            usersCount = result.Value.RecordsCount;

            return result.Value.PageUsers;
        }
    }
}
