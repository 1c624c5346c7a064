using System;
using System.Data;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The esPackages calls of the portal's bandwidth and disk space reports and its space items grid: each posts its arguments, by name, to
    /// the enterprise server's action of that name.
    /// </summary>
    public partial class esPackages
    {
        public DataSet GetPackagesBandwidthPaged(int userId, int packageId, DateTime startDate, DateTime endDate, string sortColumn,
            int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esPackages/GetPackagesBandwidthPaged"),
                new { userId, packageId, startDate, endDate, sortColumn, startRow, maximumRows }));
            return response.EnsureSuccessWithData();
        }

        public DataSet GetRawPackageItemsPaged(int packageId, string groupName, string typeName, int serverId, bool recursive, string filterColumn,
            string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esPackages/GetRawPackageItemsPaged"),
                new { packageId, groupName, typeName, serverId, recursive, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
            return response.EnsureSuccessWithData();
        }

        public DataSet GetPackagesDiskspacePaged(int userId, int packageId, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esPackages/GetPackagesDiskspacePaged"),
                new { userId, packageId, sortColumn, startRow, maximumRows }));
            return response.EnsureSuccessWithData();
        }
    }
}
