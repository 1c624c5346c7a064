using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Log;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Virtualization;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Virtualization;

namespace TalleRex.EnterpriseServer.Code.Virtualization
{
    /// <summary>
    /// The enterprise server's Hyper-V (2016) virtualization: the spaces' virtual machines (service items), their
    /// configuration, state, snapshots, DVDs, networks and addresses, replication, virtual networks and templates.
    /// Declared in the form TalleRex.EnterpriseServer's esVirtualizationServerController calls it; the fixed flags that controller passes
    /// (emailMode, creation, provisionKvp) are parameters here.
    /// </summary>
    public interface IVirtualizationServerController
    {
        NetworkAdapterDetails GetExternalNetworkDetails(int packageId);
        IntResult ImportVirtualMachine(int packageId, int serviceId, string vmId, string osTemplateFile, string adminPassword, bool startShutdownAllowed, bool pauseResumeAllowed, bool rebootAllowed, bool resetAllowed, bool reinstallAllowed, string externalNicMacAddress, int[] externalAddresses, string managementNicMacAddress, int managementAddress);
        ResultObject UpdateVirtualMachineConfiguration(int itemId, int cpuCores, int ramMB, int hddGB, int hddIOPSmin, int hddIOPSmax, int snapshots, bool dvdInstalled, bool bootFromCD, bool numLock, VirtualMachine otherSettings);
        VirtualSwitch[] GetExternalSwitches(int serviceId, string computerName);
        PerformanceMetric[] GetPerformanceMetrics(int itemId, string vmId, PerformanceMetricCounter counter);
        ServiceInfo[] GetStorageSupportedServices();
        ScvmmVmTemplate[] GetScVmmTemplates(int packageId);
        ScvmmVmTemplate[] GetScVmmTemplatesByServiceId(int serviceId);
        List<KeyValue> GetServiceSettingsByPackageId(int packageId);
        List<KeyValue> GetServiceSettingsByServiceId(int serviceId);
        string[] GetServers(int packageId);
        string GetVmServer(int packageId, string vmId);
        VirtualMachineMetaItemsPaged GetVirtualMachines(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive);
        VirtualMachine[] GetVirtualMachinesByServiceId(int serviceId);
        VirtualMachineMetaItem[] GetVirtualMachinesBySpaceId(int serviceId);
        VirtualMachine GetVirtualMachineByItemId(int itemId);
        string EvaluateVirtualMachineTemplate(int itemId, bool emailMode, bool creation, string template);
        PrivateIPAddressesPaged GetPackagePrivateIPAddressesPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<PrivateIPAddress> GetPackagePrivateIPAddresses(int packageId);
        NetworkAdapterDetails GetPrivateNetworkDetails(int packageId);
        List<VirtualMachinePermission> GetSpaceUserPermissions(int packageId);
        int UpdateSpaceUserPermissions(int packageId, VirtualMachinePermission[] permissions);
        List<LogRecord> GetSpaceAuditLog(int packageId, DateTime startPeriod, DateTime endPeriod, int severity, string sortColumn, int startRow, int maximumRows);
        List<LogRecord> GetVirtualMachineAuditLog(int itemId, DateTime startPeriod, DateTime endPeriod, int severity, string sortColumn, int startRow, int maximumRows);
        LibraryItem[] GetOperatingSystemTemplates(int packageId);
        LibraryItem[] GetOperatingSystemTemplatesByServiceId(int serviceId);
        int GetMaximumCpuCoresNumber(int packageId, string server);
        string GetDefaultExportPath(int itemId);
        IntResult GetOperatingSystemTemplateDiskSize(int packageId, string server, string osTemplateFile);
        IntResult CreateDefaultVirtualMachine(int packageId, string server, string hostname, string osTemplate, string password, string summaryLetterEmail);
        IntResult CreateVirtualMachine(int packageId, string server, string hostname, string osTemplateFile, string password, string summaryLetterEmail, int cpuCores, int ramMB, int hddGB, int hddIOPSmin, int hddIOPSmax, int snapshots, bool dvdInstalled, bool bootFromCD, bool numLock, int externalAddressesNumber, bool randomExternalAddresses, int[] externalAddresses, int privateAddressesNumber, bool randomPrivateAddresses, string[] privateAddresses, bool skipAddManagementNetwork, VirtualMachine otherSettings, string[] availabilitySets, string scvmmTemplateId);
        byte[] GetVirtualMachineThumbnail(int itemId, ThumbnailSize size);
        VirtualMachine GetVirtualMachineGeneralDetails(int itemId);
        VirtualMachine GetVirtualMachineGeneralDetails(int itemId, string dispatchedServerName, string dispatchedClusterName);
        VirtualMachineNetworkAdapter[] GetVirtualMachineNetworkingDetails(int itemId);
        VirtualMachine GetVirtualMachineExtendedInfo(int serviceId, string vmId);
        int CancelVirtualMachineJob(string jobId);
        ResultObject UpdateVirtualMachineHostName(int itemId, string hostname, bool updateNetBIOS);
        ResultObject ChangeVirtualMachineStateExternal(int itemId, VirtualMachineRequestedState state);
        List<ConcreteJob> GetVirtualMachineJobs(int itemId);
        void UpdateMacAddress(int itemId, string adapter, string mac);
        ResultObject ChangeAdministratorPassword(int itemId, string password);
        VirtualMachine GetVirtualMachineConfigurationDetails(int itemId);
        LibraryItem GetInsertedDvdDisk(int itemId);
        LibraryItem[] GetLibraryDisks(int itemId);
        ServiceInfo[] GetServicesWithExtendedDvdSupport();
        List<ServiceInfo> GetAllVPSServices();
        LibraryItem[] GetLibraryDisksForPolicyEditor(int serviceId);
        ResultObject InsertDvdDisk(int itemId, string isoPath);
        ResultObject EjectDvdDisk(int itemId);
        VirtualMachineSnapshot[] GetVirtualMachineSnapshots(int itemId);
        VirtualMachineSnapshot GetSnapshot(int itemId, string snaphostId);
        ResultObject CreateSnapshot(int itemId);
        ResultObject ApplySnapshot(int itemId, string snapshotId);
        ResultObject RenameSnapshot(int itemId, string snapshotId, string newName);
        ResultObject DeleteSnapshot(int itemId, string snapshotId);
        ResultObject DeleteSnapshotSubtree(int itemId, string snapshotId);
        byte[] GetSnapshotThumbnail(int itemId, string snapshotId, ThumbnailSize size);
        NetworkAdapterDetails GetExternalNetworkAdapterDetails(int itemId);
        ResultObject AddVirtualMachineExternalIPAddresses(int itemId, bool selectRandom, int addressesNumber, int[] addressId, bool provisionKvp);
        ResultObject SetVirtualMachinePrimaryExternalIPAddress(int itemId, int addressId, bool provisionKvp);
        ResultObject DeleteVirtualMachineExternalIPAddresses(int itemId, int[] addressId, bool provisionKvp);
        NetworkAdapterDetails GetPrivateNetworkAdapterDetails(int itemId);
        ResultObject AddVirtualMachinePrivateIPAddresses(int itemId, bool selectRandom, int addressesNumber, string[] addresses, bool provisionKvp);
        ResultObject SetVirtualMachinePrimaryPrivateIPAddress(int itemId, int addressId, bool provisionKvp);
        ResultObject DeleteVirtualMachinePrivateIPAddresses(int itemId, int[] addressId, bool provisionKvp);
        List<VirtualMachinePermission> GetVirtualMachinePermissions(int itemId);
        int UpdateVirtualMachineUserPermissions(int itemId, VirtualMachinePermission[] permissions);
        ResultObject DeleteVirtualMachine(int itemId, bool saveFiles, bool exportVps, string exportPath);
        int ReinstallVirtualMachine(int itemId, string adminPassword, bool preserveVirtualDiskFiles, bool saveVirtualDisk, bool exportVps, string exportPath);
        string GetVirtualMachineSummaryText(int itemId, bool emailMode, bool creation);
        ResultObject SendVirtualMachineSummaryLetter(int itemId, string to, string bcc, bool creation);
        CertificateInfo[] GetCertificates(int serviceId, string remoteServer);
        ResultObject SetReplicaServer(int serviceId, string remoteServer, string thumbprint, string storagePath);
        ResultObject UnsetReplicaServer(int serviceId, string remoteServer);
        ReplicationServerInfo GetReplicaServer(int serviceId, string remoteServer);
        VmReplication GetReplication(int itemId);
        ReplicationDetailInfo GetReplicationInfo(int itemId);
        ResultObject SetVmReplication(int itemId, VmReplication replication);
        ResultObject DisableVmReplication(int itemId);
        ResultObject PauseReplication(int itemId);
        ResultObject ResumeReplication(int itemId);
        VirtualNetwork[] GetVirtualNetworks(int? packageId);
        VirtualNetworkExtended[] GetVirtualNetworksExtended(int? packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        VirtualNetwork GetVirtualNetwork(int id);
        int CreateOrUpdateVirtualNetwork(VirtualNetwork network);
        void DeleteVirtualNetwork(int id);
        void AllocateVirtualNetwork(int id, int packageId);
        void DeallocateVirtualNetwork(int id, int packageId);
        PortProfile[] GetPortProfiles(int serviceId);
        ServiceVirtualNetworkSubnets[] GetAllVirtualNetworkSubnets();
        ServiceVirtualNetworkSubnets[] GetAvailableForImportVirtualNetworkSubnets();
        UserInfo[] GetUsersForImportNetwork(int serviceId);
        PackageInfo[] GetPackagesForImportNetwork(int serviceId, int userId);
        void ImportVirtualNetwork(int serviceId, string networkName, int userId, int packageId);
        bool IsVirtualNetworkEnabled(int packageId);
        bool IsVirtualNetworkEnabledByServiceId(int serviceId);
        bool IsScVmmEnabled(int packageId);
        string[] GetAvailabilitySets(int packageId);
        bool ConnectToScmmServer(int serviceId, string server);
        VmTemplate[] GetVmTemplates();
        VmTemplate[] GetVmTemplatesByPackageId(int packageId);
        bool AnyVmTemplate();
        VmTemplate GetVmTemplateByIdForCaller(int id);
        int SetVmTemplate(VmTemplate template);
        void DeleteVmTemplate(int id);
    }
}
