using System.Collections.Generic;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Servers;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The servers with their services, which the portal's top menu reads to show the sections their providers
    /// serve (TalleRex.EnterpriseServer.Code's ServerController.GetServersWithServices; esServers/GetServersWithServices, which no controller
    /// of TalleRex.EnterpriseServer serves: it answers as the server answers).
    /// </summary>
    public partial class esServers
    {
        public List<ServerServicesInfo> GetServersWithServices()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ServerServicesInfo>, object>(EnviromentHelper.GetUri("esServers/GetServersWithServices"), new { }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }
    }
}
