using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.Portal
{
	/// <summary>
	/// Paging source for the organization grids (organizations, users, deleted users, security
	/// groups): one enterprise server call per page and one for the total.
	/// </summary>
	public class OrganizationsHelper
	{
        /// <summary>
        /// A service level is offered while its "ServiceLevel.&lt;name&gt;" quota is unlimited (-1) or
        /// has room left; a level with no quota is not offered.
        /// </summary>
        public static bool CheckServiceLevelQuota(ServiceLevel serviceLevel, List<QuotaValueInfo> quotas)
        {
            var quotaValue = quotas.FirstOrDefault(q => q.QuotaName.Replace("ServiceLevel.", "") == serviceLevel.LevelName);
            if (quotaValue == null)
                return false;
            if (quotaValue.QuotaAllocatedValue == -1)
                return true;
            return quotaValue.QuotaAllocatedValue > quotaValue.QuotaUsedValue;
        }

        // A filter value "abc" is sent as "abc%"; a null or empty filter goes through as it is.
        private static string Like(string filterValue)
        {
            return string.IsNullOrEmpty(filterValue) ? filterValue : filterValue + "%";
        }

        /// <summary>
        /// Organizations of a hosting space (and its sub-spaces when recursive): the rows of the
        /// second table that the server returns.
        /// </summary>
        public DataTable GetOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue,
            int maximumRows, int startRowIndex, string sortColumn)
        {
            return ES.Services.Organizations.GetRawOrganizationsPaged(packageId, recursive, filterColumn, Like(filterValue),
                sortColumn, startRowIndex, maximumRows).Tables[1];
        }

        /// <summary>
        /// All organizations of a hosting space (and its sub-spaces when recursive) as rows of ItemID and ItemName,
        /// for the drop-downs that bind a DataTable (the move-user screen's target organizations).
        /// </summary>
        public DataTable GetOrganizations(int packageId, bool recursive)
        {
            var table = new DataTable();
            table.Columns.Add("ItemID", typeof(int));
            table.Columns.Add("ItemName", typeof(string));
            foreach (var org in ES.Services.Organizations.GetOrganizations(packageId, recursive) ?? new Organization[0])
                table.Rows.Add(org.Id, org.Name);
            return table;
        }

        /// <summary>
        /// The total row count that the server returns in the first table.
        /// </summary>
        public int GetOrganizationsPagedCount(int packageId, bool recursive, string filterColumn, string filterValue)
        {
            return (int)ES.Services.Organizations.GetRawOrganizationsPaged(packageId, recursive, filterColumn, Like(filterValue),
                null, 0, 0).Tables[0].Rows[0][0];
        }

        public OrganizationUser[] GetOrganizationUsersPaged(int itemId, string filterColumn, string filterValue, int maximumRows,
            int startRowIndex, string sortColumn, int organizationLocationId, int userStatus, string[] organizationUsers, string userStatusParam)
        {
            return ES.Services.Organizations.GetOrganizationUsersPaged(itemId, filterColumn, Like(filterValue), sortColumn,
                startRowIndex, maximumRows, organizationLocationId, userStatus, organizationUsers, userStatusParam).PageUsers;
        }

        public int GetOrganizationUsersPagedCount(int itemId, string filterColumn, string filterValue, int organizationLocationId, int userStatus)
        {
            return ES.Services.Organizations.GetOrganizationUsersPaged(itemId, filterColumn, Like(filterValue), null,
                0, 0, organizationLocationId, userStatus, null, null).RecordsCount;
        }

        public OrganizationDeletedUser[] GetOrganizationDeletedUsersPaged(int itemId, string filterColumn, string filterValue,
            int maximumRows, int startRowIndex, string sortColumn)
        {
            var options = new DataQueryOptions
            {
                FilterColumn = filterColumn,
                FilterValue = Like(filterValue),
                OrderBy = sortColumn,
                PageSize = maximumRows,
                PageIndex = maximumRows > 0 ? startRowIndex / maximumRows : 0
            };
            return ES.Services.Organizations.GetOrganizationDeletedUsersPaged(itemId, options).PageDeletedUsers;
        }

        public int GetOrganizationDeletedUsersPagedCount(int itemId, string filterColumn, string filterValue)
        {
            var options = new DataQueryOptions { FilterColumn = filterColumn, FilterValue = Like(filterValue) };
            return ES.Services.Organizations.GetOrganizationDeletedUsersPaged(itemId, options).RecordsCount;
        }

        public ExchangeAccount[] GetOrganizationSecurityGroupsPaged(int itemId, string accountTypes, string filterColumn, string filterValue,
            int maximumRows, int startRowIndex, string sortColumn, int organizationLocationId)
        {
            return ES.Services.Organizations.GetOrganizationSecurityGroupsPaged(itemId, filterColumn, Like(filterValue), sortColumn,
                startRowIndex, maximumRows, organizationLocationId).PageItems;
        }

        public int GetOrganizationSecurityGroupsPagedCount(int itemId, string accountTypes, string filterColumn, string filterValue,
            int organizationLocationId)
        {
            return ES.Services.Organizations.GetOrganizationSecurityGroupsPaged(itemId, filterColumn, Like(filterValue), null,
                0, 0, organizationLocationId).RecordsCount;
        }
	}
}
