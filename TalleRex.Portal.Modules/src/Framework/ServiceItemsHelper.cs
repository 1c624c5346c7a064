using System;
using System.Data;

namespace TalleRex.Portal
{
    /// <summary>
    /// The hosting space's items grid (web sites, mail accounts, ... of a resource group and item type, on a server
    /// or all of them for 0), paged by the enterprise server; the rows stand in the second table, the total in the
    /// first.
    /// </summary>
    public class ServiceItemsHelper
    {
        public DataTable GetServiceItemsPaged(int packageId, string groupName, string typeName, int serverId, bool recursive,
            string filterColumn, string filterValue, int maximumRows, int startRowIndex, string sortColumn)
        {
            return ES.Services.Packages.GetRawPackageItemsPaged(packageId, groupName, typeName, serverId, recursive, filterColumn,
                filterValue, sortColumn, startRowIndex, maximumRows).Tables[1];
        }

        public int GetServiceItemsPagedCount(int packageId, string groupName, string typeName, int serverId, bool recursive,
            string filterColumn, string filterValue)
        {
            return Convert.ToInt32(ES.Services.Packages.GetRawPackageItemsPaged(packageId, groupName, typeName, serverId, recursive,
                filterColumn, filterValue, null, 0, 0).Tables[0].Rows[0][0]);
        }
    }
}
