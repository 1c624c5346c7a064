using TalleRex.Base.Defer;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Virtualization.Helpers;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Virtualization;

namespace TalleRex.EnterpriseServer.Code.Virtualization2016;

/// <summary>
/// Hyper-V replication of a virtualization service: the service's "ReplicaMode" setting says whether it replicates
/// (ReplicaMode.Enabled) and "ReplicaServerId" names the service of the replica server (the portal's Hyper-V
/// settings control writes both). Failures go into the caller's result as error codes.
/// </summary>
public class ReplicationHelper : IReplicationHelper
{
    private const string ReplicaModeSetting = "ReplicaMode";

    private const string ReplicaServerIdSetting = "ReplicaServerId";

    private const string ServerNameSetting = "ServerName";

    // Quota 770 of the VPS2016 group (TalleRex.EnterpriseServer.DataBase's Migration2101): "Allow user to Replication".
    private const string ReplicationEnabledQuota = "VPS2016.ReplicationEnabled";

    public const string ReplicationNotEnabledError = "VPS_REPLICATION_NOT_ENABLED";

    public const string ReplicaServerNotSetError = "VPS_REPLICA_SERVER_NOT_SET";

    public const string ReplicaServerNotEnabledError = "VPS_REPLICA_SERVER_NOT_ENABLED";

    public const string ReplicationQuotaError = "VPS_QUOTA_REPLICATION_ENABLED";

    private readonly ApiEnviromentHelper _apiEnviromentHelper;

    private readonly Defer<IPackageController> _packageController;

    private readonly Defer<IServerController> _serverController;

    private readonly Defer<IUserController> _userController;

    public ReplicationHelper(ApiEnviromentHelper apiEnviromentHelper, Defer<IPackageController> packageController,
        Defer<IServerController> serverController, Defer<IUserController> userController)
    {
        _apiEnviromentHelper = apiEnviromentHelper;
        _packageController = packageController;
        _serverController = serverController;
        _userController = userController;
    }

    /// <summary>
    /// Removes the replica of a machine from the replica server of the machine's service: the replica keeps the
    /// original's id there; its replication is removed first, then the machine with its disk files.
    /// </summary>
    public void CleanUpReplicaServer(VirtualMachine originalVm)
    {
        if (originalVm.ReplicationState == ReplicationState.Disabled || originalVm.ReplicationState == ReplicationState.NotApplicable)
            return;

        ResultObject result = new ResultObject { IsSuccess = true };
        VirtualizationServer2016 replica = GetReplicaForService(originalVm.ServiceId, ref result);
        if (replica == null)
            return;

        replica.DisableVmReplication(originalVm.VirtualMachineId);
        replica.DeleteVirtualMachineEx(originalVm.VirtualMachineId);
    }

    /// <summary>
    /// Asks the replica server of the service whether it takes replicas; an error when it does not.
    /// </summary>
    public ReplicationServerInfo GetReplicaInfoForService(int serviceId, ref ResultObject result)
    {
        int? replicaServiceId = GetReplicaServiceId(serviceId, ref result);
        if (replicaServiceId == null)
            return null;

        VirtualizationServer2016 replica = GetProxy(replicaServiceId.Value);
        string replicaServerName = _serverController.Value.GetServiceSettings(replicaServiceId.Value)[ServerNameSetting];
        ReplicationServerInfo info = replica.GetReplicaServer(replicaServerName);
        if (info == null || !info.Enabled)
            result.AddError(ReplicaServerNotEnabledError);

        return info;
    }

    /// <summary>
    /// The agent proxy of the service's replica server, or null with an error when the service does not replicate.
    /// </summary>
    public VirtualizationServer2016 GetReplicaForService(int serviceId, ref ResultObject result)
    {
        int? replicaServiceId = GetReplicaServiceId(serviceId, ref result);
        return replicaServiceId == null ? null : GetProxy(replicaServiceId.Value);
    }

    public void CheckReplicationQuota(int packageId, ref ResultObject result)
    {
        if (!_packageController.Value.GetPackageContext(packageId).HasQuota(ReplicationEnabledQuota))
            result.AddError(ReplicationQuotaError);
    }

    private int? GetReplicaServiceId(int serviceId, ref ResultObject result)
    {
        var settings = _serverController.Value.GetServiceSettings(serviceId);
        if (settings[ReplicaModeSetting] != ReplicaMode.Enabled.ToString())
        {
            result.AddError(ReplicationNotEnabledError);
            return null;
        }

        if (!int.TryParse(settings[ReplicaServerIdSetting], out int replicaServiceId))
        {
            result.AddError(ReplicaServerNotSetError);
            return null;
        }

        return replicaServiceId;
    }

    private VirtualizationServer2016 GetProxy(int serviceId)
    {
        return VirtualizationHelper.GetVirtualizationProxy(_apiEnviromentHelper, serviceId, _userController, _serverController);
    }
}
