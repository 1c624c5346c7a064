using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The portal's proxy of the enterprise server's esPackages service: each method posts its
    /// arguments, by name, to "esPackages/&lt;method&gt;" and throws the server's error when the call fails.
    /// </summary>
    public partial class esPackages : ServiceProxy
    {
        public DataSet GetHostingPlans(int userId, bool? inheritableByReseller, bool importAll)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esPackages/GetHostingPlans"), new { userId, inheritableByReseller, importAll }));
            return response.EnsureSuccessWithData();
        }

        public DataSet GetHostingAddons(int userId, bool? inheritableByReseller, bool importAll)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esPackages/GetHostingAddons"), new { userId, inheritableByReseller, importAll }));
            return response.EnsureSuccessWithData();
        }

        public DataSet GetHostingPlanQuotas(int packageId, int planId, int serverId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esPackages/GetHostingPlanQuotas"), new { packageId, planId, serverId }));
            return response.EnsureSuccessWithData();
        }

        public PackageInfo[] GetPackages(int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageInfo[], object>(EnviromentHelper.GetUri("esPackages/GetPackages"), new { userId }));
            return response.EnsureSuccessWithData();
        }

        public PackageInfo[] GetMyPackages(int userId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageInfo[], object>(EnviromentHelper.GetUri("esPackages/GetMyPackages"), new { userId }));
            return response.EnsureSuccessWithData();
        }

        public PackageInfo GetPackage(int packageId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageInfo, object>(EnviromentHelper.GetUri("esPackages/GetPackage"), new { packageId }));
            return response.EnsureSuccessWithData();
        }

        public PackageContext GetPackageContext(int packageId, bool excludeMSOQuotas = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageContext, object>(EnviromentHelper.GetUri("esPackages/GetPackageContext"), new { packageId, excludeMSOQuotas }));
            return response.EnsureSuccessWithData();
        }

        // The portal's password control reads a package's password policy (VdcCreateServerByTemplate).
        public PackageSettings GetPackageSettings(int packageId, string settingsName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageSettings, object>(EnviromentHelper.GetUri("esPackages/GetPackageSettings"), new { packageId, settingsName }));
            return response.EnsureSuccessWithData();
        }

        public DataSet GetPackageQuotas(int packageId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esPackages/GetPackageQuotas"), new { packageId }));
            return response.EnsureSuccessWithData();
        }

        public DataSet GetPackageAddons(int packageId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<DataSet, object>(EnviromentHelper.GetUri("esPackages/GetPackageAddons"), new { packageId }));
            return response.EnsureSuccessWithData();
        }

        public PackageAddonInfo GetPackageAddon(int packageAddonId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PackageAddonInfo, object>(EnviromentHelper.GetUri("esPackages/GetPackageAddon"), new { packageAddonId }));
            return response.EnsureSuccessWithData();
        }

        public int DetachPackageItem(int itemId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esPackages/DetachPackageItem"), new { itemId }));
            return response.EnsureSuccessWithData();
        }
    }
}
