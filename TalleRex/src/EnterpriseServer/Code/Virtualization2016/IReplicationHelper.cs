/*
 * Declares VM replication helpers: finding the replica server for a service, cleaning up the
 * replica server for a given VM, and checking replication quota. The ref ResultObject parameters
 * let each method update the caller's result object.
 */
using TalleRex.Providers.Virtualization;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer.Code.Virtualization2016
{
    public interface IReplicationHelper
    {
        void CleanUpReplicaServer(VirtualMachine originalVm);

        ReplicationServerInfo GetReplicaInfoForService(int serviceId, ref ResultObject result);

        VirtualizationServer2016 GetReplicaForService(int serviceId, ref ResultObject result);

        void CheckReplicationQuota(int packageId, ref ResultObject result);
    }
}
