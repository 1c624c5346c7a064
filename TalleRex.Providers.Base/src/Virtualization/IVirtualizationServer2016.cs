// The Hyper-V contract that the server agent's "VirtualizationServer2016" service casts its provider to; its
// members are the calls of that service (the same as TalleRex.Server's controller and TalleRex.CoreEsToServerProxy's proxy make). TalleRex.Providers.Virtualization.HyperV's HyperV2012R2 implements it.
using System.Collections.Generic;
using TalleRex.Providers.Base.Virtualization;

namespace TalleRex.Providers.Virtualization
{
    public interface IVirtualizationServer2016
    {
        string GetVmServer(string vmId);
        string[] GetServers();
        VirtualMachine GetVirtualMachine(string vmId);
        VirtualMachine GetVirtualMachineEx(string vmId);
        List<VirtualMachine> GetVirtualMachines();
        byte[] GetVirtualMachineThumbnailImage(string vmId, ThumbnailSize size);
        VirtualMachine CreateVirtualMachine(string server, VirtualMachine vm);
        VirtualMachine UpdateVirtualMachine(VirtualMachine vm);
        JobResult ChangeVirtualMachineState(string vmId, VirtualMachineRequestedState newState);
        ReturnCode ShutDownVirtualMachine(string vmId, bool force, string reason);
        List<ConcreteJob> GetVirtualMachineJobs(string vmId);
        JobResult RenameVirtualMachine(string vmId, string name);
        JobResult DeleteVirtualMachine(string vmId);
        JobResult DeleteVirtualMachineEx(string vmId);
        JobResult ExportVirtualMachine(string vmId, string exportPath);
        List<VirtualMachineSnapshot> GetVirtualMachineSnapshots(string vmId);
        VirtualMachineSnapshot GetSnapshot(string vmId, string snapshotId);
        JobResult CreateSnapshot(string vmId);
        JobResult RenameSnapshot(string vmId, string snapshotId, string name);
        JobResult ApplySnapshot(string vmId, string snapshotId);
        JobResult DeleteSnapshot(string vmId, string snapshotId);
        JobResult DeleteSnapshotSubtree(string vmId, string snapshotId);
        byte[] GetSnapshotThumbnailImage(string vmId, string snapshotId, ThumbnailSize size);
        List<VirtualSwitch> GetExternalSwitches(string computerName);
        List<VirtualSwitch> GetSwitches(string server);
        bool SwitchExists(string server, string switchId);
        VirtualSwitch CreateSwitch(string server, string name);
        ReturnCode DeleteSwitch(string server, string switchId);
        string GetInsertedDVD(string vmId);
        JobResult InsertDVD(string vmId, string isoPath);
        JobResult EjectDVD(string vmId);
        List<KvpExchangeDataItem> GetKVPItems(string vmId);
        List<KvpExchangeDataItem> GetStandardKVPItems(string vmId);
        JobResult AddKVPItems(string vmId, KvpExchangeDataItem[] items);
        JobResult RemoveKVPItems(string vmId, string[] itemNames);
        JobResult ModifyKVPItems(string vmId, KvpExchangeDataItem[] items);
        VirtualHardDiskInfo GetVirtualHardDiskInfo(string server, string vhdPath);
        MountedDiskInfo MountVirtualHardDisk(string server, string vhdPath);
        ReturnCode UnmountVirtualHardDisk(string server, string vhdPath);
        JobResult ExpandVirtualHardDisk(string server, string vhdPath, ulong sizeGB);
        JobResult ConvertVirtualHardDisk(string server, string sourcePath, string destinationPath, VirtualHardDiskType diskType);
        void DeleteRemoteFile(string server, string path);
        void ExpandDiskVolume(string server, string diskAddress, string volumeName);
        string ReadRemoteFile(string server, string path);
        void WriteRemoteFile(string server, string path, string content);
        ConcreteJob GetJob(string jobId);
        List<ConcreteJob> GetAllJobs();
        ChangeJobStateReturnCode ChangeJobState(string jobId, ConcreteJobRequestedState newState);
        int GetProcessorCoresNumber(string server);
        List<CertificateInfo> GetCertificates(string remoteServer);
        void SetReplicaServer(string remoteServer, string thumbprint, string storagePath);
        void UnsetReplicaServer(string remoteServer);
        ReplicationServerInfo GetReplicaServer(string remoteServer);
        void EnableVmReplication(string vmId, string replicaServer, VmReplication replication);
        void SetVmReplication(string vmId, string replicaServer, VmReplication replication);
        void TestReplicationServer(string vmId, string replicaServer, string localThumbprint);
        void StartInitialReplication(string vmId);
        VmReplication GetReplication(string vmId);
        void DisableVmReplication(string vmId);
        ReplicationDetailInfo GetReplicationInfo(string vmId);
        void PauseReplication(string vmId);
        void ResumeReplication(string vmId);
        bool ConnectToScmmServer(string server);
        string[] GetAvailabilitySets();
        void SetAvailabilitySet(string vm, string[] sets);
        string[] GetVmAvailabilitySets(string vm);
        void SetCustomerSubnets(string customer, SubnetVlan[] subnets);
        PortProfile[] GetPortProfiles();
        void SetVirtualNetwork(string customer, string vmId);
        VirtualNetworkSubnets[] GetVirtualNetworkSubnets();
        VirtualNetworkSubnets GetVirtualNetworkSubnetsByName(string name);
        ScvmmVmTemplate[] GetScvmmTemplates();
        PerformanceMetric[] GetPerformanceMetrics(string vmId, PerformanceMetricCounter counter);
    }
}
