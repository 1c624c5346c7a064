using System.Collections.Generic;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.RemoteDesktopServices;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The paged remote desktop calls the portal's RDS screens make (through TalleRex.Portal.Modules's RDSHelper and RDSUsersDataTable),
    /// with the routes and argument names of TalleRex.EnterpriseServer's esRemoteDesktopServices actions.
    /// </summary>
    public partial class esRemoteDesktopServices : ServiceProxy
    {
        public RdsServersPaged GetRdsServersPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RdsServersPaged, object>(EnviromentHelper.GetUri("esRemoteDesktopServices/GetRdsServersPaged"), new { filterColumn, filterValue, sortColumn, startRow, maximumRows }));
            return response.EnsureSuccessWithData();
        }

        public RdsServersPaged GetOrganizationRdsServersPaged(int itemId, int? collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RdsServersPaged, object>(EnviromentHelper.GetUri("esRemoteDesktopServices/GetOrganizationRdsServersPaged"), new { itemId, collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
            return response.EnsureSuccessWithData();
        }

        public RdsCollectionPaged GetRdsCollectionsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RdsCollectionPaged, object>(EnviromentHelper.GetUri("esRemoteDesktopServices/GetRdsCollectionsPaged"), new { itemId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
            return response.EnsureSuccessWithData();
        }

        public OrganizationUsersPaged GetRdsCollectionUsersPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUsersPaged, object>(EnviromentHelper.GetUri("esRemoteDesktopServices/GetRdsCollectionUsersPaged"), new { collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
            return response.EnsureSuccessWithData();
        }

        public OrganizationUsersPaged GetRdsLocalAdminsPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<OrganizationUsersPaged, object>(EnviromentHelper.GetUri("esRemoteDesktopServices/GetRdsLocalAdminsPaged"), new { collectionId, filterColumn, filterValue, sortColumn, startRow, maximumRows }));
            return response.EnsureSuccessWithData();
        }

        public RdsUserSession[] GetRdsUserSessions(int? collectionId, int? itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RdsUserSession[], object>(EnviromentHelper.GetUri("esRemoteDesktopServices/GetRdsUserSessions"), new { collectionId, itemId }));
            return response.EnsureSuccessWithData();
        }

        public RdsServer[] GetCollectionRdsServers(int collectionId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<RdsServer[], object>(EnviromentHelper.GetUri("esRemoteDesktopServices/GetCollectionRdsServers"), new { collectionId }));
            return response.EnsureSuccessWithData();
        }
    }
}
