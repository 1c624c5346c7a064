using System.Data;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Log;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.Virtualization.Helpers;
using TalleRex.EnterpriseServer.Code.Virtualization2016;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Virtualization;

namespace TalleRex.EnterpriseServer.Code.Virtualization;

/// <summary>
/// Hyper-V (2016) virtualization of the spaces: a virtual machine is a service item of the space's VPS2016 service,
/// worked on through the server agent's VirtualizationServer2016 proxy of that service (VirtualizationHelper);
/// virtual networks and templates are kept by VirtualizationServerDataProvider; replication goes through
/// IReplicationHelper.
/// </summary>
public partial class VirtualizationServerController : IVirtualizationServerController
{
    private const string VpsGroupName = "VPS2016";

    private readonly ApiEnviromentHelper _apiEnviromentHelper;

    private readonly IDataProvider _dataProvider;

    private readonly Defer<IPackageController> _packageController;

    private readonly IReplicationHelper _replicationHelper;

    private readonly SecurityContext _securityContext;

    private readonly Defer<IServerController> _serverController;

    private readonly Defer<IUserController> _userController;

    private readonly Defer<IAuditLogController> _auditLogController;

    private readonly Defer<IMailHelper> _mailHelper;

    private readonly VirtualizationServerDataProvider _virtualizationDataProvider;

    public VirtualizationServerController(ApiEnviromentHelper apiEnviromentHelper, IDataProvider dataProvider,
        Defer<IPackageController> packageController, IReplicationHelper replicationHelper, SecurityContext securityContext,
        Defer<IServerController> serverController, Defer<IUserController> userController,
        VirtualizationServerDataProvider virtualizationDataProvider, Defer<IAuditLogController> auditLogController,
        Defer<IMailHelper> mailHelper)
    {
        _auditLogController = auditLogController;
        _mailHelper = mailHelper;
        _apiEnviromentHelper = apiEnviromentHelper;
        _dataProvider = dataProvider;
        _packageController = packageController;
        _replicationHelper = replicationHelper;
        _securityContext = securityContext;
        _serverController = serverController;
        _userController = userController;
        _virtualizationDataProvider = virtualizationDataProvider;
    }

    #region Services and hosts

    public VirtualSwitch[] GetExternalSwitches(int serviceId, string computerName) => GetProxy(serviceId).GetExternalSwitches(computerName);

    public PortProfile[] GetPortProfiles(int serviceId) => GetProxy(serviceId).GetPortProfiles();

    public bool ConnectToScmmServer(int serviceId, string server) => GetProxy(serviceId).ConnectToScmmServer(server);

    public ScvmmVmTemplate[] GetScVmmTemplatesByServiceId(int serviceId) => GetProxy(serviceId).GetScvmmTemplates();

    public ScvmmVmTemplate[] GetScVmmTemplates(int packageId) => GetPackageProxy(packageId).GetScvmmTemplates();

    public VirtualMachine[] GetVirtualMachinesByServiceId(int serviceId) => GetProxy(serviceId).GetVirtualMachines();

    public VirtualMachine GetVirtualMachineExtendedInfo(int serviceId, string vmId) => GetProxy(serviceId).GetVirtualMachineEx(vmId);

    public List<KeyValue> GetServiceSettingsByServiceId(int serviceId)
        => KeyValuerHelper.ToKeyValueArray(_serverController.Value.GetServiceSettings(serviceId)).ToList();

    /// <summary>The settings of the space's VPS2016 service; null when the space has none.</summary>
    public List<KeyValue> GetServiceSettingsByPackageId(int packageId)
    {
        int serviceId = GetPackageServiceId(packageId);
        return serviceId > 0 ? GetServiceSettingsByServiceId(serviceId) : null;
    }

    /// <summary>The Hyper-V host names of the space's service.</summary>
    public string[] GetServers(int packageId) => GetPackageProxy(packageId).GetServers();

    public string GetVmServer(int packageId, string vmId) => GetPackageProxy(packageId).GetVmServer(vmId);

    public int GetMaximumCpuCoresNumber(int packageId, string server) => GetPackageProxy(packageId).GetProcessorCoresNumber(server);

    public string[] GetAvailabilitySets(int packageId) => GetPackageProxy(packageId).GetAvailabilitySets();

    /// <summary>The platform's VPS2016 services.</summary>
    public List<ServiceInfo> GetAllVPSServices() => _serverController.Value.GetServicesByGroupName(VpsGroupName);

    #endregion

    #region Virtual machines of the spaces

    public VirtualMachineMetaItemsPaged GetVirtualMachines(int packageId, string filterColumn, string filterValue, string sortColumn,
        int startRow, int maximumRows, bool recursive)
    {
        var result = new VirtualMachineMetaItemsPaged();
        using IDataReader reader = _dataProvider.GetVirtualMachinesPaged2016(_securityContext.User.UserId, packageId, filterColumn, filterValue,
            sortColumn, startRow, maximumRows, recursive);
        result.Count = reader.Read() ? Convert.ToInt32(reader[0]) : 0;
        reader.NextResult();
        result.Items = reader.CreateListFromDataReader<VirtualMachineMetaItem>().ToArray();
        return result;
    }

    /// <summary>The machine as the space keeps it (its service item); null for another kind of item.</summary>
    public VirtualMachine GetVirtualMachineByItemId(int itemId) => _packageController.Value.GetPackageItem(itemId) as VirtualMachine;

    /// <summary>The machine as its host reports it now (state, usage, uptime ...), under the item's id, name, space and service.</summary>
    public VirtualMachine GetVirtualMachineGeneralDetails(int itemId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        if (vm == null)
            return null;

        VirtualMachine live = GetProxy(vm.ServiceId).GetVirtualMachine(vm.VirtualMachineId);
        if (live == null)
            return null;

        live.Id = vm.Id;
        live.Name = vm.Name;
        live.PackageId = vm.PackageId;
        live.ServiceId = vm.ServiceId;
        return live;
    }

    /// <summary>The machine's configuration as the space keeps it (its service item).</summary>
    public VirtualMachine GetVirtualMachineConfigurationDetails(int itemId) => GetVirtualMachineByItemId(itemId);

    /// <summary>Whether the space's VPS2016 service is an SCVMM one.</summary>
    public bool IsScVmmEnabled(int packageId)
        => string.Equals(_serverController.Value.GetPackageServiceProvider(packageId, VpsGroupName)?.ProviderName, UserSettings.SCVMM,
            StringComparison.OrdinalIgnoreCase);

    /// <summary>Asks the machine's host for the requested state; the machine's space must be active.</summary>
    public ResultObject ChangeVirtualMachineStateExternal(int itemId, VirtualMachineRequestedState state)
    {
        return OnMachine(itemId, (vm, proxy) => proxy.ChangeVirtualMachineState(vm.VirtualMachineId, state), "VPS_CHANGE_VM_STATE");
    }

    public PerformanceMetric[] GetPerformanceMetrics(int itemId, string vmId, PerformanceMetricCounter counter)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : GetProxy(vm.ServiceId).GetPerformanceMetrics(vmId, counter);
    }

    public byte[] GetVirtualMachineThumbnail(int itemId, ThumbnailSize size)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : GetProxy(vm.ServiceId).GetVirtualMachineThumbnailImage(vm.VirtualMachineId, size);
    }

    public List<ConcreteJob> GetVirtualMachineJobs(int itemId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : GetProxy(vm.ServiceId).GetVirtualMachineJobs(vm.VirtualMachineId).ToList();
    }

    public ResultObject InsertDvdDisk(int itemId, string isoPath)
        => OnMachine(itemId, (vm, proxy) => proxy.InsertDVD(vm.VirtualMachineId, isoPath), "VPS_INSERT_DVD");

    public ResultObject EjectDvdDisk(int itemId)
        => OnMachine(itemId, (vm, proxy) => proxy.EjectDVD(vm.VirtualMachineId), "VPS_EJECT_DVD");

    #endregion

    #region Snapshots

    public VirtualMachineSnapshot[] GetVirtualMachineSnapshots(int itemId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : GetProxy(vm.ServiceId).GetVirtualMachineSnapshots(vm.VirtualMachineId);
    }

    public VirtualMachineSnapshot GetSnapshot(int itemId, string snaphostId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : GetProxy(vm.ServiceId).GetSnapshot(vm.VirtualMachineId, snaphostId);
    }

    public byte[] GetSnapshotThumbnail(int itemId, string snapshotId, ThumbnailSize size)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : GetProxy(vm.ServiceId).GetSnapshotThumbnailImage(vm.VirtualMachineId, snapshotId, size);
    }

    public ResultObject CreateSnapshot(int itemId)
        => OnMachine(itemId, (vm, proxy) => proxy.CreateSnapshot(vm.VirtualMachineId), "VPS_CREATE_SNAPSHOT");

    public ResultObject ApplySnapshot(int itemId, string snapshotId)
        => OnMachine(itemId, (vm, proxy) => proxy.ApplySnapshot(vm.VirtualMachineId, snapshotId), "VPS_APPLY_SNAPSHOT");

    public ResultObject RenameSnapshot(int itemId, string snapshotId, string newName)
        => OnMachine(itemId, (vm, proxy) => proxy.RenameSnapshot(vm.VirtualMachineId, snapshotId, newName), "VPS_RENAME_SNAPSHOT");

    public ResultObject DeleteSnapshot(int itemId, string snapshotId)
        => OnMachine(itemId, (vm, proxy) => proxy.DeleteSnapshot(vm.VirtualMachineId, snapshotId), "VPS_DELETE_SNAPSHOT");

    public ResultObject DeleteSnapshotSubtree(int itemId, string snapshotId)
        => OnMachine(itemId, (vm, proxy) => proxy.DeleteSnapshotSubtree(vm.VirtualMachineId, snapshotId), "VPS_DELETE_SNAPSHOT_SUBTREE");

    #endregion

    #region Replication

    public CertificateInfo[] GetCertificates(int serviceId, string remoteServer) => GetProxy(serviceId).GetCertificates(remoteServer);

    /// <summary>Makes the host of the service a replica server taking replicas over HTTPS with the certificate.</summary>
    public ResultObject SetReplicaServer(int serviceId, string remoteServer, string thumbprint, string storagePath)
        => OnService(serviceId, proxy => proxy.SetReplicaServer(remoteServer, thumbprint, storagePath), "VPS_SET_REPLICA_SERVER");

    public ResultObject UnsetReplicaServer(int serviceId, string remoteServer)
        => OnService(serviceId, proxy => proxy.UnsetReplicaServer(remoteServer), "VPS_UNSET_REPLICA_SERVER");

    public ReplicationServerInfo GetReplicaServer(int serviceId, string remoteServer) => GetProxy(serviceId).GetReplicaServer(remoteServer);

    public VmReplication GetReplication(int itemId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : GetProxy(vm.ServiceId).GetReplication(vm.VirtualMachineId);
    }

    public ReplicationDetailInfo GetReplicationInfo(int itemId)
    {
        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        return vm == null ? null : GetProxy(vm.ServiceId).GetReplicationInfo(vm.VirtualMachineId);
    }

    /// <summary>
    /// Replicates the machine to its service's replica server (the space's replication quota needed): enabled and
    /// started the first time, its settings changed afterwards.
    /// </summary>
    public ResultObject SetVmReplication(int itemId, VmReplication replication)
    {
        var result = new ResultObject { IsSuccess = true };
        VirtualMachine vm = GetCheckedMachine(itemId, result);
        if (vm == null)
            return result;

        _replicationHelper.CheckReplicationQuota(vm.PackageId, ref result);
        if (!result.IsSuccess)
            return result;

        ReplicationServerInfo replicaServer = _replicationHelper.GetReplicaInfoForService(vm.ServiceId, ref result);
        if (!result.IsSuccess || replicaServer == null)
            return result;

        try
        {
            VirtualizationServerProxy proxy = GetProxy(vm.ServiceId);
            if (proxy.GetReplication(vm.VirtualMachineId) == null)
            {
                proxy.EnableVmReplication(vm.VirtualMachineId, replicaServer.ComputerName, replication);
                proxy.StartInitialReplication(vm.VirtualMachineId);
            }
            else
            {
                proxy.SetVmReplication(vm.VirtualMachineId, replicaServer.ComputerName, replication);
            }
        }
        catch (Exception ex)
        {
            result.AddError("VPS_SET_REPLICATION", ex);
        }

        return result;
    }

    /// <summary>Stops the machine's replication and removes its replica from the replica server.</summary>
    public ResultObject DisableVmReplication(int itemId)
    {
        var result = new ResultObject { IsSuccess = true };
        VirtualMachine vm = GetCheckedMachine(itemId, result);
        if (vm == null)
            return result;

        try
        {
            VirtualizationServerProxy proxy = GetProxy(vm.ServiceId);
            VirtualMachine current = proxy.GetVirtualMachine(vm.VirtualMachineId);
            proxy.DisableVmReplication(vm.VirtualMachineId);
            if (current != null)
            {
                current.ServiceId = vm.ServiceId;
                _replicationHelper.CleanUpReplicaServer(current);
            }
        }
        catch (Exception ex)
        {
            result.AddError("VPS_DISABLE_REPLICATION", ex);
        }

        return result;
    }

    public ResultObject PauseReplication(int itemId)
        => OnMachine(itemId, (vm, proxy) => proxy.PauseReplication(vm.VirtualMachineId), "VPS_PAUSE_REPLICATION");

    public ResultObject ResumeReplication(int itemId)
        => OnMachine(itemId, (vm, proxy) => proxy.ResumeReplication(vm.VirtualMachineId), "VPS_RESUME_REPLICATION");

    #endregion

    #region Private addresses

    public PrivateIPAddressesPaged GetPackagePrivateIPAddressesPaged(int packageId, string filterColumn, string filterValue,
        string sortColumn, int startRow, int maximumRows)
    {
        var result = new PrivateIPAddressesPaged();
        using IDataReader reader = _dataProvider.GetPackagePrivateIPAddressesPaged(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);
        result.Count = reader.Read() ? Convert.ToInt32(reader[0]) : 0;
        reader.NextResult();
        result.Items = reader.CreateListFromDataReader<PrivateIPAddress>().ToArray();
        return result;
    }

    public List<PrivateIPAddress> GetPackagePrivateIPAddresses(int packageId)
        => _dataProvider.GetPackagePrivateIPAddresses(packageId).CreateListFromDataReader<PrivateIPAddress>();

    #endregion

    #region Virtual networks and templates

    public VirtualNetwork[] GetVirtualNetworks(int? packageId) => _virtualizationDataProvider.GetVirtualNetworks(packageId);

    public VirtualNetworkExtended[] GetVirtualNetworksExtended(int? packageId, string filterColumn, string filterValue, string sortColumn,
        int startRow, int maximumRows)
        => _virtualizationDataProvider.GetVirtualNetworksExtended(packageId, filterColumn, filterValue, sortColumn, startRow, maximumRows);

    public VirtualNetwork GetVirtualNetwork(int id) => _virtualizationDataProvider.GetVirtualNetwork(id);

    public int CreateOrUpdateVirtualNetwork(VirtualNetwork network) => _virtualizationDataProvider.CreateOrUpdateVirtualNetwork(network);

    public void DeleteVirtualNetwork(int id) => _virtualizationDataProvider.DeleteVirtualNetwork(id);

    public void AllocateVirtualNetwork(int id, int packageId) => _virtualizationDataProvider.AllocateVirtualNetwork(id, packageId);

    /// <summary>Frees the network when the space holds it.</summary>
    public void DeallocateVirtualNetwork(int id, int packageId)
    {
        if (_virtualizationDataProvider.GetVirtualNetworkPackageId(id) == packageId)
            _virtualizationDataProvider.DeallocateVirtualNetwork(id);
    }

    public UserInfo[] GetUsersForImportNetwork(int serviceId) => _virtualizationDataProvider.GetUsersForImportNetwork(serviceId);

    public PackageInfo[] GetPackagesForImportNetwork(int serviceId, int userId) => _virtualizationDataProvider.GetPackagesForImportNetwork(serviceId, userId);

    public VmTemplate[] GetVmTemplates() => _virtualizationDataProvider.GetVmTemplates();

    public VmTemplate[] GetVmTemplatesByPackageId(int packageId) => _virtualizationDataProvider.GetVmTemplatesByPackageId(packageId);

    public bool AnyVmTemplate() => _virtualizationDataProvider.AnyVmTemplate();

    /// <summary>The template for an administrator; for anyone else only when one of the caller's spaces has the template's service.</summary>
    public VmTemplate GetVmTemplateByIdForCaller(int id)
    {
        if (_securityContext.CheckAccount(DemandAccount.IsAdmin) >= 0)
            return _virtualizationDataProvider.GetVmTemplateById(id);

        bool available = _packageController.Value.GetMyPackages(_securityContext.User.EffectiveUserId)
            .Any(package => GetVmTemplatesByPackageId(package.PackageId).Any(template => template.Id == id));
        return available ? _virtualizationDataProvider.GetVmTemplateById(id) : null;
    }

    public int SetVmTemplate(VmTemplate template) => _virtualizationDataProvider.SetVmTemplate(template);

    public void DeleteVmTemplate(int id) => _virtualizationDataProvider.DeleteVmTemplate(id);

    #endregion

    private int GetPackageServiceId(int packageId) => _dataProvider.GetPackageServiceId(_securityContext.User.UserId, packageId, VpsGroupName);

    private VirtualizationServerProxy GetProxy(int serviceId)
        => VirtualizationHelper.GetVirtualizationProxy(_apiEnviromentHelper, serviceId, _userController, _serverController);

    private VirtualizationServerProxy GetPackageProxy(int packageId) => GetProxy(GetPackageServiceId(packageId));

    /// <summary>The machine of the item when the caller's account and the machine's space (active) allow a change; else null with the error.</summary>
    private VirtualMachine GetCheckedMachine(int itemId, ResultObject result)
    {
        if (!_securityContext.CheckAccount(result, DemandAccount.NotDemo))
            return null;

        VirtualMachine vm = GetVirtualMachineByItemId(itemId);
        if (vm == null)
        {
            result.AddError("VPS_VM_NOT_FOUND");
            return null;
        }

        return _securityContext.CheckPackage(result, vm.PackageId, DemandPackage.IsActive) ? vm : null;
    }

    private ResultObject OnMachine(int itemId, Action<VirtualMachine, VirtualizationServerProxy> action, string errorCode)
    {
        var result = new ResultObject { IsSuccess = true };
        VirtualMachine vm = GetCheckedMachine(itemId, result);
        if (vm == null)
            return result;

        try
        {
            action(vm, GetProxy(vm.ServiceId));
        }
        catch (Exception ex)
        {
            result.AddError(errorCode, ex);
        }

        return result;
    }

    private ResultObject OnService(int serviceId, Action<VirtualizationServerProxy> action, string errorCode)
    {
        var result = new ResultObject { IsSuccess = true };
        if (!_securityContext.CheckAccount(result, DemandAccount.NotDemo | DemandAccount.IsAdmin))
            return result;

        try
        {
            action(GetProxy(serviceId));
        }
        catch (Exception ex)
        {
            result.AddError(errorCode, ex);
        }

        return result;
    }
}
