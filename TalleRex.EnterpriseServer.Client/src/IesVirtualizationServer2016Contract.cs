namespace TalleRex.EnterpriseServer
{
    #pragma warning disable 1591

    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace=@"http://elvilio/TalleRex/enterpriseserver", Name=@"esVirtualizationServer2016")]
    public interface IesVirtualizationServer2016Contract
    {
        [System.ServiceModel.OperationContractAttribute()]
        bool IsScVmmEnabled(int packageId);
        [System.ServiceModel.OperationContractAttribute()]
        string[] GetAvailabilitySets(int packageId);
        [System.ServiceModel.OperationContractAttribute()]
        bool ConnectToScmmServer(int serviceId, string server);
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.PerformanceMetric[] GetPerformanceMetrics(
                    int itemId, 
                    string vmId, 
                    TalleRex.Providers.Virtualization.PerformanceMetricCounter counter);
        
        [System.ServiceModel.OperationContractAttribute()]
        ServiceInfo[] GetStorageSupportedServices();
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.ScvmmVmTemplate[] GetScVmmTemplates(
                    int packageId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.ScvmmVmTemplate[] GetScVmmTemplatesByServiceId(
                    int serviceId);
        
        [System.ServiceModel.OperationContractAttribute()]
        VmTemplate[] GetVmTemplates();
        
        [System.ServiceModel.OperationContractAttribute()]
        VmTemplate[] GetVmTemplatesByPackageId(
                    int packageId);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool AnyVmTemplate();
        
        [System.ServiceModel.OperationContractAttribute()]
        VmTemplate GetVmTemplateById(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        int SetVmTemplate(VmTemplate template);
        
        [System.ServiceModel.OperationContractAttribute()]
        void DeleteVmTemplate(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        string[] GetServers(int packageId);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetVmServer(int packageId, string vmId);
        
        [System.ServiceModel.OperationContractAttribute()]
        VirtualMachineMetaItemsPaged GetVirtualMachines(
                    int packageId, 
                    string filterColumn, 
                    string filterValue, 
                    string sortColumn, 
                    int startRow, 
                    int maximumRows, 
                    bool recursive);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.VirtualMachine[] GetVirtualMachinesByServiceId(
                    int serviceId);
        
        [System.ServiceModel.OperationContractAttribute()]
        VirtualMachineMetaItem[] GetVirtualMachinesBySpaceId(
                    int serviceId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.VirtualMachine GetVirtualMachineItem(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        string EvaluateVirtualMachineTemplate(
                    int itemId, 
                    string template);
        
        [System.ServiceModel.OperationContractAttribute()]
        NetworkAdapterDetails GetExternalNetworkDetails(int packageId);
        
        [System.ServiceModel.OperationContractAttribute()]
        PrivateIPAddressesPaged GetPackagePrivateIPAddressesPaged(
                    int packageId, 
                    string filterColumn, 
                    string filterValue, 
                    string sortColumn, 
                    int startRow, 
                    int maximumRows);
        
        [System.ServiceModel.OperationContractAttribute()]
        PrivateIPAddress[] GetPackagePrivateIPAddresses(int packageId);
        
        [System.ServiceModel.OperationContractAttribute()]
        NetworkAdapterDetails GetPrivateNetworkDetails(int packageId);
        
        [System.ServiceModel.OperationContractAttribute()]
        VirtualMachinePermission[] GetSpaceUserPermissions(int packageId);
        
        [System.ServiceModel.OperationContractAttribute()]
        int UpdateSpaceUserPermissions(int packageId, VirtualMachinePermission[] permissions);
        
        [System.ServiceModel.OperationContractAttribute()]
        LogRecord[] GetSpaceAuditLog(int packageId, 
                    System.DateTime startPeriod,
                    System.DateTime endPeriod,
                    int severity,
                    string sortColumn,
                    int startRow,
                    int maximumRows);
        
        [System.ServiceModel.OperationContractAttribute()]
        LogRecord[] GetVirtualMachineAuditLog(int itemId, 
                    System.DateTime startPeriod, 
                    System.DateTime endPeriod,
                    int severity,
                    string sortColumn,
                    int startRow,
                    int maximumRows);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.LibraryItem[] GetOperatingSystemTemplates(
                    int packageId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.LibraryItem[] GetOperatingSystemTemplatesByServiceId(
                    int serviceId);

        [System.ServiceModel.OperationContractAttribute()]
        int GetMaximumCpuCoresNumber(
                    int packageId,
                    string server);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetDefaultExportPath(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult GetOperatingSystemTemplateDiskSize(
                    int packageId,
                    string server, 
                    string osTemplateFile);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult CreateDefaultVirtualMachine(
                    int packageId, 
                    string server, 
                    string hostname, 
                    string osTemplate, 
                    string password,
                    string summaryLetterEmail);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult CreateVirtualMachine(
                    int packageId, 
                    string server, 
                    string hostname, 
                    string osTemplateFile, 
                    string password, 
                    string summaryLetterEmail,

                    int cpuCores,
                    int ramMB,
                    int hddGB,
                    int hddIOPSmin,
                    int hddIOPSmax,
                    int snapshots,
                    bool dvdInstalled,
                    bool bootFromCD,
                    bool numLock,

                    int externalAddressesNumber,
                    bool randomExternalAddresses,
                    int[] externalAddresses,
                    int privateAddressesNumber,
                    bool randomPrivateAddresses,
                    string[] privateAddresses,
                    TalleRex.Providers.Virtualization.VirtualMachine otherSettings,
                    string[] availabilitySets,
                    string scvmmTemplateId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.ResultObjects.IntResult ImportVirtualMachine(
                    int packageId, 
                    int serviceId, 
                    string vmId, 
                    string osTemplateFile,
                    string adminPassword,
                    bool startShutdownAllowed,
                    bool pauseResumeAllowed,
                    bool rebootAllowed,
                    bool resetAllowed,
                    bool reinstallAllowed,
                    string externalNicMacAddress,
                    int[] externalAddresses,
                    string managementNicMacAddress,
                    int managementAddress);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] GetVirtualMachineThumbnail(
                    int itemId, 
                    TalleRex.Providers.Virtualization.ThumbnailSize size);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.VirtualMachine GetVirtualMachineGeneralDetails(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.VirtualMachine GetVirtualMachineExtendedInfo(
                    int serviceId,
                    string vmId);
        
        [System.ServiceModel.OperationContractAttribute()]
        int CancelVirtualMachineJob(string jobId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject UpdateVirtualMachineHostName(
                    int itemId, 
                    string hostname,
                    bool updateNetBIOS);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject ChangeVirtualMachineState(
                    int itemId, 
                    TalleRex.Providers.Virtualization.VirtualMachineRequestedState state);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.ConcreteJob[] GetVirtualMachineJobs(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject ChangeAdministratorPassword(
                    int itemId, 
                    string password);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.VirtualMachine GetVirtualMachineConfigurationDetails(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject UpdateVirtualMachineConfiguration(
                    int itemId,
                    int cpuCores,
                    int ramMB,
                    int hddGB,
                    int hddIOPSmin,
                    int hddIOPSmax,
                    int snapshots,
                    bool dvdInstalled,
                    bool bootFromCD,
                    bool numLock,
                    TalleRex.Providers.Virtualization.VirtualMachine otherSettings);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.LibraryItem GetInsertedDvdDisk(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.LibraryItem[] GetLibraryDisks(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject InsertDvdDisk(
                    int itemId, 
                    string isoPath);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject EjectDvdDisk(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.VirtualMachineSnapshot[] GetVirtualMachineSnapshots(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.VirtualMachineSnapshot GetSnapshot(int itemId, string snaphostId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject CreateSnapshot(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject ApplySnapshot(
                    int itemId, 
                    string snapshotId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject RenameSnapshot(
                    int itemId, 
                    string snapshotId, 
                    string newName);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject DeleteSnapshot(
                    int itemId, 
                    string snapshotId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject DeleteSnapshotSubtree(
                    int itemId, 
                    string snapshotId);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] GetSnapshotThumbnail(
                    int itemId, 
                    string snapshotId, 
                    TalleRex.Providers.Virtualization.ThumbnailSize size);
        
        [System.ServiceModel.OperationContractAttribute()]
        NetworkAdapterDetails GetExternalNetworkAdapterDetails(
                    int itemId);

        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject AddVirtualMachineExternalIPAddresses(
                    int itemId,
                    bool selectRandom,
                    int addressesNumber,
                    int[] addressId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject SetVirtualMachinePrimaryExternalIPAddress(
                    int itemId, 
                    int addressId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject DeleteVirtualMachineExternalIPAddresses(
                    int itemId, 
                    int[] addressId);
        
        [System.ServiceModel.OperationContractAttribute()]
        NetworkAdapterDetails GetPrivateNetworkAdapterDetails(
                    int itemId);

        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject AddVirtualMachinePrivateIPAddresses(
                    int itemId,
                    bool selectRandom,
                    int addressesNumber,
                    string[] addresses);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject SetVirtualMachinePrimaryPrivateIPAddress(
                    int itemId, 
                    int addressId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject DeleteVirtualMachinePrivateIPAddresses(
                    int itemId, 
                    int[] addressId);
        
        [System.ServiceModel.OperationContractAttribute()]
        VirtualMachinePermission[] GetVirtualMachinePermissions(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        int UpdateVirtualMachineUserPermissions(
                    int itemId, 
                    VirtualMachinePermission[] permissions);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.VirtualSwitch[] GetExternalSwitches(
                    int serviceId,
                    string computerName);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject DeleteVirtualMachine(
                    int itemId,
                    bool saveFiles,
                    bool exportVps,
                    string exportPath);
        
        [System.ServiceModel.OperationContractAttribute()]
        int ReinstallVirtualMachine(
                    int itemId, 
                    string adminPassword, 
                    bool preserveVirtualDiskFiles,
                    bool saveVirtualDisk, 
                    bool exportVps, 
                    string exportPath);
        
        [System.ServiceModel.OperationContractAttribute()]
        string GetVirtualMachineSummaryText(
                    int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject SendVirtualMachineSummaryLetter(
                    int itemId, 
                    string to,
                    string bcc);

        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.CertificateInfo[] GetCertificates(int serviceId, string remoteServer);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject SetReplicaServer(int serviceId,
                    string remoteServer,
                    string thumbprint,
                    string storagePath);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject UnsetReplicaServer(int serviceId,
                    string remoteServer);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.ReplicationServerInfo GetReplicaServer(int serviceId,
                    string remoteServer);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.VmReplication GetReplication(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.ReplicationDetailInfo GetReplicationInfo(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject SetVmReplication(int itemId,
                    TalleRex.Providers.Virtualization.VmReplication replication);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject DisableVmReplication(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject PauseReplication(int itemId);
        
        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Common.ResultObject ResumeReplication(int itemId);

        [System.ServiceModel.OperationContractAttribute()]
        VirtualNetwork[] GetVirtualNetworks(int? packageId);

        [System.ServiceModel.OperationContractAttribute()]
        VirtualNetworkExtended[] GetVirtualNetworksExtended(
                int? packageId);
        
        [System.ServiceModel.OperationContractAttribute()]
        VirtualNetwork GetVirtualNetwork(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        int CreateOrUpdateVirtualNetwork(VirtualNetwork network);
        
        [System.ServiceModel.OperationContractAttribute()]
        void DeleteVirtualNetwork(int id);
        
        [System.ServiceModel.OperationContractAttribute()]
        void AllocateVirtualNetwork(int id, int packageId);

        [System.ServiceModel.OperationContractAttribute()]
        void DeallocateVirtualNetwork(int id, int packageId);

        [System.ServiceModel.OperationContractAttribute()]
        TalleRex.Providers.Virtualization.PortProfile[] GetPortProfiles(
            int serviceId
        );
        
        [System.ServiceModel.OperationContractAttribute()]
        ServiceVirtualNetworkSubnets[] GetAllVirtualNetworkSubnets();

        [System.ServiceModel.OperationContractAttribute()]
        ServiceVirtualNetworkSubnets[] GetAvailableForImportVirtualNetworkSubnets();

        [System.ServiceModel.OperationContractAttribute()]
        UserInfo[] GetUsersForImportNetwork(int serviceId);

        [System.ServiceModel.OperationContractAttribute()]
        PackageInfo[] GetPackagesForImportNetwork(int serviceId, int userId);

        [System.ServiceModel.OperationContractAttribute()]
        void ImportVirtualNetwork(
	        int serviceId,
	        string networkName,
            int userId,
	        int packageId);

        [System.ServiceModel.OperationContractAttribute()]
        bool IsVirtualNetworkEnabled(int packageId);

        [System.ServiceModel.OperationContractAttribute()]
        bool IsVirtualNetworkEnabledByServiceId(int serviceId);
    }
}
