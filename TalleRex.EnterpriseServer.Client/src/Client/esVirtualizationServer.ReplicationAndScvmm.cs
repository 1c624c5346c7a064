using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Virtualization;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>The Hyper-V replication and SCVMM calls of the portal's HyperVSCVMM_Settings provider control, speaking
    /// TalleRex.EnterpriseServer's esVirtualizationServer actions of the same names.</summary>
    public partial class esVirtualizationServer : ServiceProxy
    {
        public ReplicationServerInfo GetReplicaServer(int serviceId, string remoteServer)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ReplicationServerInfo, object>(EnviromentHelper.GetUri("esVirtualizationServer/GetReplicaServer"), new { serviceId, remoteServer }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public ResultObject SetReplicaServer(int serviceId, string remoteServer, string thumbprint, string storagePath)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esVirtualizationServer/SetReplicaServer"), new { serviceId, remoteServer, thumbprint, storagePath }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public ResultObject UnsetReplicaServer(int serviceId, string remoteServer)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri("esVirtualizationServer/UnsetReplicaServer"), new { serviceId, remoteServer }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public PortProfile[] GetPortProfiles(int serviceId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<PortProfile[], object>(EnviromentHelper.GetUri("esVirtualizationServer/GetPortProfiles"), new { serviceId }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }

        public bool ConnectToScmmServer(int serviceId, string server)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetUri("esVirtualizationServer/ConnectToScmmServer"), new { serviceId, server }));
            if (!response.IsSuccess) throw response.GetException();
            return response.Data;
        }
    }
}
