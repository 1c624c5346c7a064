using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The portal's proxy of the enterprise server's esRemoteDesktopServices service: each method posts its
    /// arguments, by name, to "esRemoteDesktopServices/&lt;method&gt;" and throws the server's error when the call fails.
    /// </summary>
    public partial class esRemoteDesktopServices : ServiceProxy
    {
        public ResultObject SetUsersToRdsCollection(int itemId, int collectionId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esRemoteDesktopServices/SetUsersToRdsCollection"), new { itemId, collectionId }));
            return response.EnsureSuccessWithData();
        }

        public ResultObject AddNewRdsCollectionUsers(int packageId, int collectionId, OrganizationUser[] users)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esRemoteDesktopServices/AddNewRdsCollectionUsers"), new { packageId, collectionId, users }));
            return response.EnsureSuccessWithData();
        }

        public ChocoSource[] GetChocoSources()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ChocoSource[], object>(EnviromentHelper.GetUri("esRemoteDesktopServices/GetChocoSources"), new { }));
            return response.EnsureSuccessWithData();
        }

        public int AddChocoSource(ChocoSource chocoSource)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri("esRemoteDesktopServices/AddChocoSource"), new { chocoSource }));
            return response.EnsureSuccessWithData();
        }

        public void RemoveChocoSource(int id)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri("esRemoteDesktopServices/RemoveChocoSource"), new { id }));
            response.EnsureSuccess();
        }
    }
}
