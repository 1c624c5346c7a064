using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using TalleRex.Core.Web;
using TalleRex.Providers.Virtualization;

namespace TalleRex.Providers.Virtualization.WebServices
{
  [DesignerCategory("")]
  [ToolboxItem(false)]
  [SecurityPolicy("ServerPolicy")]
  [RoutePrefix("VirtualizationServer2016")]
  [GeneratedCode("TalleRex", "2.0.0.2586")]
  [DebuggerStepThrough]
  public class VirtualizationServer2016Controller : ApiController
  {
    private VirtualizationServer2016 _service;
    public VirtualizationServer2016Controller()
    {
      _service = new VirtualizationServer2016();
    }
    [HttpGet]
    [Route("GetVmServer/{vmId}")]
    public string GetVmServer(string vmId)
    {
      return _service.GetVmServer(vmId);
    }
    [Route("GetServers")]
    [HttpGet]
    public string[] GetServers()
    {
      return _service.GetServers();
    }

    [Route("GetVirtualMachine/{vmId}")]
    [HttpGet]
    public VirtualMachine GetVirtualMachine(string vmId)
    {
      return _service.GetVirtualMachine(vmId);
    }

    [Route("GetVirtualMachineEx/{vmId}")]
    [HttpGet]
    public VirtualMachine GetVirtualMachineEx(string vmId)
    {
      return _service.GetVirtualMachineEx(vmId);
    }

    [Route("GetVirtualMachines")]
    [HttpGet]
    public List<VirtualMachine> GetVirtualMachines()
    {
      return _service.GetVirtualMachines();
    }

    [Route("GetVirtualMachineThumbnailImage/{vmId}/{size}")]
    [HttpGet]
    public byte[] GetVirtualMachineThumbnailImage(string vmId, ThumbnailSize size)
    {
      return _service.GetVirtualMachineThumbnailImage(vmId, size);
    }

    [FromBody]
    public class CreateVirtualMachineArgs
    {
      public string server { get; set; }
      public VirtualMachine vm;
    }
    [Route("CreateVirtualMachine")]
    [HttpPost]
    public VirtualMachine CreateVirtualMachine([FromBody] CreateVirtualMachineArgs body)
    {
      return _service.CreateVirtualMachine(body.server, body.vm);
    }

    [Route("UpdateVirtualMachine")]
    [HttpPost]
    public VirtualMachine UpdateVirtualMachine([FromBody] VirtualMachine vm)
    {
      return _service.UpdateVirtualMachine(vm);
    }

    [Route("ChangeVirtualMachineState/{vmId}/{newState}")]
    [HttpPatch]
    public JobResult ChangeVirtualMachineState(string vmId, VirtualMachineRequestedState newState)
    {
      return _service.ChangeVirtualMachineState(vmId, newState);
    }
    [FromBody]
    public class ShutDownVirtualMachineArgs
    {
      public string vmId { get; set; }
      public bool force;
      public string reason { get; set; }
    }
    [Route("ShutDownVirtualMachine")]
    [HttpPost]
    public ReturnCode ShutDownVirtualMachine([FromBody] ShutDownVirtualMachineArgs body)
    {
      return _service.ShutDownVirtualMachine(body.vmId, body.force, body.reason);
    }

    [HttpGet]
    [Route("GetVirtualMachineJobs/{vmId}")]
    public List<ConcreteJob> GetVirtualMachineJobs(string vmId)
    {
      return _service.GetVirtualMachineJobs(vmId);
    }

    [HttpGet]
    [Route("RenameVirtualMachine/{vmId}/{name}")]
    public JobResult RenameVirtualMachine(string vmId, string name)
    {
      return _service.RenameVirtualMachine(vmId, name);
    }
    [HttpDelete]
    [Route("DeleteVirtualMachine/{vmId}")]
    public JobResult DeleteVirtualMachine(string vmId)
    {
      return _service.DeleteVirtualMachine(vmId);
    }
    [HttpDelete]
    [Route("DeleteVirtualMachineEx/{vmId}")]
    public JobResult DeleteVirtualMachineEx(string vmId)
    {
      return _service.DeleteVirtualMachineEx(vmId);
    }

    [FromBody]
    public class ExportVirtualMachineArgs
    {
      public string vmId { get; set; }
      public string exportPath { get; set; }
    }
    [Route("ExportVirtualMachine")]
    [HttpPost]
    public JobResult ExportVirtualMachine([FromBody] ExportVirtualMachineArgs body)
    {
      return _service.ExportVirtualMachine(body.vmId, body.exportPath);
    }

    [Route("GetVirtualMachineSnapshots/{vmId}")]
    [HttpGet]
    public List<VirtualMachineSnapshot> GetVirtualMachineSnapshots(string vmId)
    {
      return _service.GetVirtualMachineSnapshots(vmId);
    }
    /// <summary>
    /// Get a specific Snapshot.
    /// </summary>
    [Route("GetSnapshot/{vmId}/{snapshotId}")]
    [HttpGet]
    public VirtualMachineSnapshot GetSnapshot(string vmId, string snapshotId)
    {
      return _service.GetSnapshot(vmId, snapshotId);
    }
    /// <summary>
    /// Create a new Snapshot.
    /// </summary>
    [Route("CreateSnapshot/{vmId}")]
    [HttpPost]
    public JobResult CreateSnapshot(string vmId)
    {
      return _service.CreateSnapshot(vmId);
    }
    [HttpGet]
    [Route("RenameSnapshot/{vmId}/{snapshotId}/{name}")]
    public JobResult RenameSnapshot(string vmId, string snapshotId, string name)
    {
      return _service.RenameSnapshot(vmId, snapshotId, name);
    }
    [HttpGet]
    [Route("ApplySnapshot/{vmId}/{snapshotId}")]
    public JobResult ApplySnapshot(string vmId, string snapshotId)
    {
      return _service.ApplySnapshot(vmId, snapshotId);
    }
    /// <summary>
    /// Delete a specific Snapshot.
    /// </summary>
    [HttpDelete]
    [Route("DeleteSnapshot/{vmId}/{snapshotId}")]
    public JobResult DeleteSnapshot(string vmId, string snapshotId)
    {
      return _service.DeleteSnapshot(vmId, snapshotId);
    }
    /// <summary>
    /// Delete a Snapshot and all of its children.
    /// </summary>
    [HttpDelete]
    [Route("DeleteSnapshotSubtree/{vmId}/{snapshotId}")]
    public JobResult DeleteSnapshotSubtree(string vmId, string snapshotId)
    {
      return _service.DeleteSnapshotSubtree(vmId, snapshotId);
    }

    [HttpGet]
    [Route("GetSnapshotThumbnailImage/{vmId}/{snapshotId}/{size}")]
    public byte[] GetSnapshotThumbnailImage(string vmId, string snapshotId, ThumbnailSize size)
    {
      return _service.GetSnapshotThumbnailImage(vmId, snapshotId, size);
    }

    [HttpGet]
    [Route("GetExternalSwitches/{computerName}")]
    public List<VirtualSwitch> GetExternalSwitches(string computerName)
    {
      return _service.GetExternalSwitches(computerName);
    }
    [HttpPost]
    [Route("GetSwitches")]
    public List<VirtualSwitch> GetSwitches([FromBody] string server)
    {
      return _service.GetSwitches(server);
    }

    [FromBody]
    public class SwitchExistsArgs
    {
      public string server { get; set; }
      public string switchId { get; set; }
    }
    [HttpPost]
    [Route("SwitchExists")]
    public bool SwitchExists([FromBody] SwitchExistsArgs body)
    {
      return _service.SwitchExists(body.server, body.switchId);
    }

    [FromBody]
    public class CreateSwitchArgs
    {
      public string server { get; set; }
      public string name { get; set; }
    }
    [Route("CreateSwitch")]
    [HttpPost]
    public VirtualSwitch CreateSwitch([FromBody] CreateSwitchArgs body)
    {
      return _service.CreateSwitch(body.server, body.name);
    }

    [FromBody]
    public class DeleteSwitchArgs
    {
      public string server { get; set; }
      public string switchId { get; set; }
    }
    [Route("DeleteSwitch")]
    [HttpPost]
    public ReturnCode DeleteSwitch([FromBody] DeleteSwitchArgs body)
    {
      return _service.DeleteSwitch(body.server, body.switchId);
    }

    [Route("GetInsertedDVD/{vmId}")]
    [HttpGet]
    public string GetInsertedDVD(string vmId)
    {
      return _service.GetInsertedDVD(vmId);
    }

    [FromBody]
    public class InsertDVDArgs
    {
      public string vmId { get; set; }
      public string isoPath { get; set; }
    }
    [HttpPost]
    [Route("InsertDVD")]
    public JobResult InsertDVD([FromBody] InsertDVDArgs body)
    {
      return _service.InsertDVD(body.vmId, body.isoPath);
    }

    [Route("EjectDVD/{vmId}")]
    [HttpGet]
    public JobResult EjectDVD(string vmId)
    {
      return _service.EjectDVD(vmId);
    }

    [Route("GetKVPItems/{vmId}")]
    [HttpGet]
    public List<KvpExchangeDataItem> GetKVPItems(string vmId)
    {
      return _service.GetKVPItems(vmId);
    }
    [Route("GetStandardKVPItems/{vmId}")]
    [HttpGet]
    public List<KvpExchangeDataItem> GetStandardKVPItems(string vmId)
    {
      return _service.GetStandardKVPItems(vmId);
    }

    [FromBody]
    public class AddKVPItemsArgs
    {
      public string vmId { get; set; }
      public KvpExchangeDataItem[] items { get; set; }
    }
    [Route("AddKVPItems")]
    [HttpPost]
    public JobResult AddKVPItems([FromBody] AddKVPItemsArgs body)
    {
      return _service.AddKVPItems(body.vmId, body.items);
    }

    [FromBody]
    public class RemoveKVPItemsArgs
    {
      public string vmId { get; set; }
      public string[] itemNames { get; set; }
    }
    [HttpPost]
    [Route("RemoveKVPItems")]
    public JobResult RemoveKVPItems([FromBody] RemoveKVPItemsArgs body)
    {
      return _service.RemoveKVPItems(body.vmId, body.itemNames);
    }

    [FromBody]
    public class ModifyKVPItemsArgs
    {
      public string vmId { get; set; }
      public KvpExchangeDataItem[] items { get; set; }
    }
    [Route("ModifyKVPItems")]
    [HttpPost]
    public JobResult ModifyKVPItems([FromBody] ModifyKVPItemsArgs body)
    {
      return _service.ModifyKVPItems(body.vmId, body.items);
    }

    [FromBody]
    public class GetVirtualHardDiskInfoArgs
    {
      public string server { get; set; }
      public string vhdPath { get; set; }
    }
    [Route("GetVirtualHardDiskInfo")]
    [HttpPost]
    public VirtualHardDiskInfo GetVirtualHardDiskInfo([FromBody] GetVirtualHardDiskInfoArgs body)
    {
      return _service.GetVirtualHardDiskInfo(body.server, body.vhdPath);
    }

    [FromBody]
    public class MountVirtualHardDiskArgs
    {
      public string server { get; set; }
      public string vhdPath { get; set; }
    }
    [Route("MountVirtualHardDisk")]
    [HttpPost]
    public MountedDiskInfo MountVirtualHardDisk([FromBody] MountVirtualHardDiskArgs body)
    {
      return _service.MountVirtualHardDisk(body.server, body.vhdPath);
    }

    [FromBody]
    public class UnmountVirtualHardDiskArgs
    {
      public string server { get; set; }
      public string vhdPath { get; set; }
    }
    [Route("UnmountVirtualHardDisk")]
    [HttpPost]
    public ReturnCode UnmountVirtualHardDisk([FromBody] UnmountVirtualHardDiskArgs body)
    {
      return _service.UnmountVirtualHardDisk(body.server, body.vhdPath);
    }

    [FromBody]
    public class ExpandVirtualHardDiskArgs
    {
      public string server { get; set; }
      public string vhdPath { get; set; }
      public ulong sizeGB;
    }
    [Route("ExpandVirtualHardDisk")]
    [HttpPost]
    public JobResult ExpandVirtualHardDisk([FromBody] ExpandVirtualHardDiskArgs body)
    {
      return _service.ExpandVirtualHardDisk(body.server, body.vhdPath, body.sizeGB);
    }

    [FromBody]
    public class ConvertVirtualHardDiskArgs
    {
      public string server { get; set; }
      public string sourcePath { get; set; }
      public string destinationPath { get; set; }
      public VirtualHardDiskType diskType { get; set; }
    }
    [Route("ConvertVirtualHardDisk")]
    [HttpPost]
    public JobResult ConvertVirtualHardDisk([FromBody] ConvertVirtualHardDiskArgs body)
    {
      return _service.ConvertVirtualHardDisk(body.server, body.sourcePath, body.destinationPath, body.diskType);
    }

    [FromBody]
    public class DeleteRemoteFileArgs
    {
      public string server { get; set; }
      public string path { get; set; }
    }
    [Route("DeleteRemoteFile")]
    [HttpPost]
    public void DeleteRemoteFile([FromBody] DeleteRemoteFileArgs body)
    {
      _service.DeleteRemoteFile(body.server, body.path);
    }

    [FromBody]
    public class ExpandDiskVolumeArgs
    {
      public string server { get; set; }
      public string diskAddress { get; set; }
      public string volumeName { get; set; }
    }
    [Route("ExpandDiskVolume")]
    [HttpPost]
    public void ExpandDiskVolume([FromBody] ExpandDiskVolumeArgs body)
    {
      _service.ExpandDiskVolume(body.server, body.diskAddress, body.volumeName);
    }

    [FromBody]
    public class ReadRemoteFileArgs
    {
      public string server { get; set; }
      public string path { get; set; }
    }
    [Route("ReadRemoteFile")]
    [HttpPost]
    public string ReadRemoteFile([FromBody] ReadRemoteFileArgs body)
    {
      return _service.ReadRemoteFile(body.server, body.path);
    }

    [FromBody]
    public class WriteRemoteFileArgs
    {
      public string server { get; set; }
      public string path { get; set; }
      public string content { get; set; }
    }
    [Route("WriteRemoteFile")]
    [HttpPost]
    public void WriteRemoteFile([FromBody] WriteRemoteFileArgs body)
    {
      _service.WriteRemoteFile(body.server, body.path, body.content);
    }

    [Route("GetJob/{jobId}")]
    [HttpGet]
    public ConcreteJob GetJob(string jobId)
    {
      return _service.GetJob(jobId);
    }

    [Route("GetAllJobs")]
    [HttpGet]
    public List<ConcreteJob> GetAllJobs()
    {
      return _service.GetAllJobs();
    }

    [Route("ChangeJobState/{jobId}/{newState}")]
    [HttpPatch]
    public ChangeJobStateReturnCode ChangeJobState(string jobId, ConcreteJobRequestedState newState)
    {
      return _service.ChangeJobState(jobId, newState);
    }

    [Route("GetProcessorCoresNumber")]
    [HttpPost]
    public int GetProcessorCoresNumber([FromBody] string server)
    {
      return _service.GetProcessorCoresNumber(server);
    }

    [Route("GetCertificates")]
    [HttpPost]
    public List<CertificateInfo> GetCertificates([FromBody] string remoteServer)
    {
      return _service.GetCertificates(remoteServer);
    }

    [FromBody]
    public class SetReplicaServerArgs
    {
      public string remoteServer { get; set; }
      public string thumbprint { get; set; }
      public string storagePath { get; set; }
    }
    [Route("SetReplicaServer")]
    [HttpPost]
    public void SetReplicaServer([FromBody] SetReplicaServerArgs body)
    {
      _service.SetReplicaServer(body.remoteServer, body.thumbprint, body.storagePath);
    }

    [Route("UnsetReplicaServer")]
    [HttpPost]
    public void UnsetReplicaServer([FromBody] string remoteServer)
    {
      _service.UnsetReplicaServer(remoteServer);
    }

    [Route("GetReplicaServer")]
    [HttpPost]
    public ReplicationServerInfo GetReplicaServer([FromBody] string remoteServer)
    {
      return _service.GetReplicaServer(remoteServer);
    }

    [FromBody]
    public class EnableVmReplicationArgs
    {
      public string vmId { get; set; }
      public string replicaServer { get; set; }
      public VmReplication replication;
    }
    [Route("EnableVmReplication")]
    [HttpPost]
    public void EnableVmReplication([FromBody] EnableVmReplicationArgs body)
    {
      _service.EnableVmReplication(body.vmId, body.replicaServer, body.replication);
    }

    [FromBody]
    public class SetVmReplicationArgs
    {
      public string vmId { get; set; }
      public string replicaServer { get; set; }
      public VmReplication replication;
    }
    [Route("SetVmReplication")]
    [HttpPost]
    public void SetVmReplication([FromBody] SetVmReplicationArgs body)
    {
      _service.SetVmReplication(body.vmId, body.replicaServer, body.replication);
    }

    [FromBody]
    public class TestReplicationServerArgs
    {
      public string vmId { get; set; }
      public string replicaServer { get; set; }
      public string localThumbprint { get; set; }
    }
    [Route("TestReplicationServer")]
    [HttpPost]
    public void TestReplicationServer([FromBody] TestReplicationServerArgs body)
    {
      _service.TestReplicationServer(body.vmId, body.replicaServer, body.localThumbprint);
    }

    [Route("StartInitialReplication/{vmId}")]
    [HttpGet]
    public void StartInitialReplication(string vmId)
    {
      _service.StartInitialReplication(vmId);
    }

    [Route("GetReplication/{vmId}")]
    [HttpGet]
    public VmReplication GetReplication(string vmId)
    {
      return _service.GetReplication(vmId);
    }

    [Route("DisableVmReplication/{vmId}")]
    [HttpGet]
    public void DisableVmReplication(string vmId)
    {
      _service.DisableVmReplication(vmId);
    }

    [Route("GetReplicationInfo/{vmId}")]
    [HttpGet]
    public ReplicationDetailInfo GetReplicationInfo(string vmId)
    {
      return _service.GetReplicationInfo(vmId);
    }

    [Route("PauseReplication/{vmId}")]
    [HttpGet]
    public void PauseReplication(string vmId)
    {
      _service.PauseReplication(vmId);
    }

    [Route("ResumeReplication/{vmId}")]
    [HttpGet]
    public void ResumeReplication(string vmId)
    {
      _service.ResumeReplication(vmId);
    }

    [Route("ConnectToScmmServer")]
    [HttpPost]
    public bool ConnectToScmmServer([FromBody] string server)
    {
      return _service.ConnectToScmmServer(server);
    }

    [Route("GetAvailabilitySets")]
    [HttpGet]
    public string[] GetAvailabilitySets()
    {
      return _service.GetAvailabilitySets();
    }

    [FromBody]
    public class SetAvailabilitySetArgs
    {
      public string vm { get; set; }
      public string[] sets { get; set; }
    }
    [Route("SetAvailabilitySet")]
    [HttpPost]
    public void SetAvailabilitySet([FromBody] SetAvailabilitySetArgs body)
    {
      _service.SetAvailabilitySet(body.vm, body.sets);
    }

    [HttpPost]
    [Route("GetVmAvailabilitySets")]
    public string[] GetVmAvailabilitySets([FromBody] string vm)
    {
      return _service.GetVmAvailabilitySets(vm);
    }

    [FromBody]
    public class SetCustomerSubnetsArgs
    {
      public string customer { get; set; }
      public SubnetVlan[] subnets { get; set; }
    }
    [HttpPost]
    [Route("SetCustomerSubnets")]
    public void SetCustomerSubnets([FromBody] SetCustomerSubnetsArgs body)
    {
      _service.SetCustomerSubnets(body.customer, body.subnets);
    }

    [Route("GetPortProfiles")]
    [HttpGet]
    public PortProfile[] GetPortProfiles()
    {
      return _service.GetPortProfiles();
    }

    [FromBody]
    public class SetVirtualNetworkArgs
    {
      public string customer { get; set; }
      public string vmId { get; set; }
    }
    [Route("SetVirtualNetwork")]
    [HttpPost]
    public void SetVirtualNetwork([FromBody] SetVirtualNetworkArgs body)
    {
      _service.SetVirtualNetwork(body.customer, body.vmId);
    }

    [HttpGet]
    [Route("GetVirtualNetworkSubnets")]
    public VirtualNetworkSubnets[] GetVirtualNetworkSubnets()
    {
      return _service.GetVirtualNetworkSubnets();
    }

    [HttpGet]
    [Route("GetVirtualNetworkSubnetsByName/{name}")]
    public VirtualNetworkSubnets GetVirtualNetworkSubnetsByName(string name)
    {
      return _service.GetVirtualNetworkSubnetsByName(name);
    }

    [HttpGet]
    [Route("GetScvmmTemplates")]
    public ScvmmVmTemplate[] GetScvmmTemplates()
    {
      return _service.GetScvmmTemplates();
    }

    [Route("GetPerformanceMetrics/{vmId}/{counter}")]
    [HttpGet]
    public PerformanceMetric[] GetPerformanceMetrics(string vmId, PerformanceMetricCounter counter)
    {
      return _service.GetPerformanceMetrics(vmId, counter);
    }
  }
}
