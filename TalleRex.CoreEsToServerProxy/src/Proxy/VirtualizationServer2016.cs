/*
 * Wraps a remote virtualization service in blocking methods grouped by area: machines, snapshots,
 * switches, DVD media, key-value items, disks, remote files, subnets, jobs, host settings,
 * replication and availability sets. Every method follows one path. EnviromentHelper supplies an
 * endpoint, either a fixed member or one built from the ids passed in. An inherited
 * Send*RequestAsync sender takes it, sometimes with a body, and AsyncHelpers.RunSync hands back
 * the response object. A failed response becomes a plain Exception carrying its Error text;
 * otherwise Data is returned, sometimes converted from text. The class keeps no fields, so calls
 * need no order among themselves.
 */
using System;
using System.Collections.Generic;
using TalleRex.Providers.Virtualization;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using Newtonsoft.Json.Serialization;
using StringExtensions = TalleRex.Core.Common.Extensions.StringExtensions;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Declares no members besides these methods; the senders it calls unqualified come from
    /// ServiceProxy or its bases, so how requests are addressed and serialized is set outside this
    /// class.
    /// </summary>
    public class VirtualizationServer2016: ServiceProxy
    {
        #region Vms
/// <summary>
/// The id only feeds the endpoint builder and no body is sent. Any unsuccessful response surfaces
/// as System.Exception with the reply's Error text, so callers cannot tell failure kinds apart by
/// exception type.
/// </summary>
public VirtualMachine GetVirtualMachine(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<VirtualMachine>(EnviromentHelper.GetVirtualMachine(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Same shape and result type as GetVirtualMachine; the two differ only in the endpoint
/// EnviromentHelper builds, so any difference in what comes back is decided by the service.
/// </summary>
public VirtualMachine GetVirtualMachineEx(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<VirtualMachine>(EnviromentHelper.GetVirtualMachineEx(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The endpoint is a fixed EnviromentHelper member rather than a method, since no argument narrows
/// the list.
/// </summary>
public VirtualMachine[] GetVirtualMachines()
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<VirtualMachine[]>(EnviromentHelper.GetVirtualMachines));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The size joins the id in the endpoint builder, and the reply is requested as byte[], so the
/// image bytes come back exactly as the sender produces them.
/// </summary>
public byte[] GetVirtualMachineThumbnailImage(string vmId, ThumbnailSize size)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<byte[]>(EnviromentHelper.GetVirtualMachineThumbnailImage(vmId, size)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Both arguments go in one anonymous object; C# takes its property names from the parameter names,
/// so renaming server or vm renames the members in the posted body. The return value is the
/// service's reply, not the vm passed in.
/// </summary>
public VirtualMachine CreateVirtualMachine(string server, VirtualMachine vm)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<VirtualMachine, object>(EnviromentHelper.CreateVirtualMachine, new {server, vm}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Uses the sender with no response type, so only IsSuccess is checked and nothing is returned; no
/// other outcome is verified here.
/// </summary>
public void SetVirtualNetwork(string customer, string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetVirtualNetwork, new {customer, vmId}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// The machine object itself is the body, typed VirtualMachine on both sides, instead of being
/// wrapped like the other posts.
/// </summary>
public VirtualMachine UpdateVirtualMachine(VirtualMachine vm)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<VirtualMachine, VirtualMachine>(EnviromentHelper.UpdateVirtualMachine, vm));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The machine state change goes through the PATCH sender. vmId and newState reach the service
/// twice, once through the endpoint builder and again in the body, so both places must change
/// together.
/// </summary>
public JobResult ChangeVirtualMachineState(string vmId, VirtualMachineRequestedState newState)
  {
    var result = AsyncHelpers.RunSync(() => SendPatchRequestAsync<JobResult, object>(EnviromentHelper.ChangeVirtualMachineState(vmId, newState), new {vmId, newState}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The reply is read as text, turned into an int by StringExtensions.ToInt and cast to ReturnCode.
/// A C# enum cast does not check its value, so a reply of "12345" becomes (ReturnCode)12345 whether
/// or not such a member exists.
/// </summary>
public ReturnCode ShutDownVirtualMachine(string vmId, bool force, string reason)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.ShutDownVirtualMachine, new {vmId, force, reason}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return (ReturnCode) StringExtensions.ToInt(result.Data);
  }


/// <summary>
/// Returns an array for one machine, where GetAllJobs takes no argument and returns a List.
/// </summary>
public ConcreteJob[] GetVirtualMachineJobs(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<ConcreteJob[]>(EnviromentHelper.GetVirtualMachineJobs(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Sent as a GET with no body: both the id and the new name travel only inside the endpoint
/// EnviromentHelper builds.
/// </summary>
public JobResult RenameVirtualMachine(string vmId, string name)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<JobResult>(EnviromentHelper.RenameVirtualMachine(vmId, name)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Uses the delete sender with no body; DeleteVirtualMachineEx below has the same shape and differs
/// only in endpoint.
/// </summary>
public JobResult DeleteVirtualMachine(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<JobResult>(EnviromentHelper.DeleteVirtualMachine(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public JobResult DeleteVirtualMachineEx(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<JobResult>(EnviromentHelper.DeleteVirtualMachineEx(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The export path is posted as given; nothing here checks it, so its meaning is the service's.
/// </summary>
public JobResult ExportVirtualMachine(string vmId, string exportPath)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JobResult, object>(EnviromentHelper.ExportVirtualMachine, new {vmId, exportPath}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }
        #endregion


        #region Snapshots
public VirtualMachineSnapshot[] GetVirtualMachineSnapshots(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<VirtualMachineSnapshot[]>(EnviromentHelper.GetVirtualMachineSnapshots(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Both ids go into the endpoint; a snapshot is addressed through its machine, not by its own id
/// alone.
/// </summary>
public VirtualMachineSnapshot GetSnapshot(string vmId, string snapshotId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<VirtualMachineSnapshot>(EnviromentHelper.GetSnapshot(vmId, snapshotId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Unlike the other posts, the bare vmId string is the body rather than an object with a vmId
/// member; wrapping it as new { vmId } would change the body's shape.
/// </summary>
public JobResult CreateSnapshot(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JobResult, object>(EnviromentHelper.CreateSnapshot, vmId));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Like RenameVirtualMachine, a GET whose name and ids travel only in the endpoint.
/// </summary>
public JobResult RenameSnapshot(string vmId, string snapshotId, string name)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<JobResult>(EnviromentHelper.RenameSnapshot(vmId, snapshotId, name)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Applying a snapshot is also a GET with no body; the JobResult is passed back unchanged.
/// </summary>
public JobResult ApplySnapshot(string vmId, string snapshotId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<JobResult>(EnviromentHelper.ApplySnapshot(vmId, snapshotId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public JobResult DeleteSnapshot(string vmId, string snapshotId)
  {
    var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<JobResult>(EnviromentHelper.DeleteSnapshot(vmId, snapshotId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Takes the same ids as DeleteSnapshot and differs from it only in the endpoint EnviromentHelper
/// builds.
/// </summary>
public JobResult DeleteSnapshotSubtree(string vmId, string snapshotId)
  {
    var result = AsyncHelpers.RunSync(() => SendDeleteRequestAsync<JobResult>(EnviromentHelper.DeleteSnapshotSubtree(vmId, snapshotId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public byte[] GetSnapshotThumbnailImage(string vmId, string snapshotId, ThumbnailSize size)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<byte[]>(EnviromentHelper.GetSnapshotThumbnailImage(vmId, snapshotId, size)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }
        #endregion


        #region Switches
/// <summary>
/// The computer name goes into the endpoint; the reply is an array, where GetSwitches returns a
/// List.
/// </summary>
public VirtualSwitch[] GetExternalSwitches(string computerName)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<VirtualSwitch[]>(EnviromentHelper.GetExternalSwitches(computerName)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public List<VirtualSwitch> GetSwitches()
  {
    // The body is the server the agent reads, here none (null): the provider's own host.
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<VirtualSwitch>, string>(EnviromentHelper.GetSwitches, null));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The reply is a plain string returned as received, with no conversion.
/// </summary>
public string GetVmServer(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetVmServer(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public bool SwitchExists(string switchId)
  {
    // The switch id is posted under its name; no server is named, so the provider's own host is asked.
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SwitchExists, new { switchId }));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    // The text reply is turned into a bool by StringExtensions.ToBool; how text other than a clear
    // true or false is treated is up to that helper.
    return StringExtensions.ToBool(result.Data);
  }


/// <summary>
/// Posts server and name together; the created switch is read from the reply.
/// </summary>
public VirtualSwitch CreateSwitch(string server, string name)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<VirtualSwitch, object>(EnviromentHelper.CreateSwitch, new {server, name}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public ReturnCode DeleteSwitch(string switchId)
  {
    // As with SwitchExists, the body names the id only, and the reply is a code in text form.
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.DeleteSwitch, new { switchId }));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    // Same text-to-int-to-enum conversion as ShutDownVirtualMachine, with the same unchecked cast.
    return (ReturnCode) StringExtensions.ToInt(result.Data);
  }
        #endregion

        #region DVD

/// <summary>
/// Returns the reply string unchanged; nothing here gives an empty or missing reply a meaning of
/// its own.
/// </summary>
public string GetInsertedDVD(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetInsertedDVD(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The ISO path is posted with the id as given and is not checked here.
/// </summary>
public JobResult InsertDVD(string vmId, string isoPath)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JobResult, object>(EnviromentHelper.InsertDVD, new {vmId, isoPath}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Ejecting is a GET with the id only in the endpoint, unlike InsertDVD, which posts.
/// </summary>
public JobResult EjectDVD(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<JobResult>(EnviromentHelper.EjectDVD(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }
        #endregion

        #region KVP
public KvpExchangeDataItem[] GetKVPItems(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<KvpExchangeDataItem[]>(EnviromentHelper.GetKVPItems(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Same id as GetKVPItems but a different endpoint, and the result is a List rather than an array.
/// </summary>
public List<KvpExchangeDataItem> GetStandardKVPItems(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<KvpExchangeDataItem>>(EnviromentHelper.GetStandardKVPItems(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Posts whole items with the id; ModifyKVPItems has the same body shape and differs only in
/// endpoint.
/// </summary>
public JobResult AddKVPItems(string vmId, KvpExchangeDataItem[] items)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JobResult, object>(EnviromentHelper.AddKVPItems, new {vmId, items}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Removal sends only the item names, not whole items, so callers need no values to delete entries.
/// </summary>
public JobResult RemoveKVPItems(string vmId, string[] itemNames)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JobResult, object>(EnviromentHelper.RemoveKVPItems, new {vmId, itemNames}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public JobResult ModifyKVPItems(string vmId, KvpExchangeDataItem[] items)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JobResult, object>(EnviromentHelper.ModifyKVPItems, new {vmId, items}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }
        #endregion

        #region Storage

/// <summary>
/// Disk calls in this group post the host name with the path, so the path is read on that host.
/// </summary>
public VirtualHardDiskInfo GetVirtualHardDiskInfo(string server, string vhdPath)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<VirtualHardDiskInfo, object>(EnviromentHelper.GetVirtualHardDiskInfo, new {server, vhdPath}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public MountedDiskInfo MountVirtualHardDisk(string server, string vhdPath)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<MountedDiskInfo, object>(EnviromentHelper.MountVirtualHardDisk, new {server, vhdPath}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The reply goes through the same text-to-int-to-enum conversion as DeleteSwitch, so unnamed codes
/// pass through as bare enum values.
/// </summary>
public ReturnCode UnmountVirtualHardDisk(string server, string vhdPath)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.UnmountVirtualHardDisk, new {server, vhdPath}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return (ReturnCode) StringExtensions.ToInt(result.Data);
  }


/// <summary>
/// sizeGB is posted exactly as given; no unit conversion or range check happens here.
/// </summary>
public JobResult ExpandVirtualHardDisk(string server, string vhdPath, ulong sizeGB)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JobResult, object>(EnviromentHelper.ExpandVirtualHardDisk, new {server, vhdPath, sizeGB}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The disk type enum goes into the body with both paths.
/// </summary>
public JobResult ConvertVirtualHardDisk(string server, string sourcePath, string destinationPath, VirtualHardDiskType diskType)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<JobResult, object>(EnviromentHelper.ConvertVirtualHardDisk, new {server, sourcePath, destinationPath, diskType}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Sent with no response type, so a success reply is all that is checked.
/// </summary>
public void DeleteRemoteFile(string server, string path)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteRemoteFile, new {server, path}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }
        #endregion

        #region PortProfile
/// <summary>
/// Fixed endpoint with no argument; the reply array is returned as is.
/// </summary>
public PortProfile[] GetPortProfiles()
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<PortProfile[]>(EnviromentHelper.GetPortProfiles));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }
        #endregion

        #region VirtualSubnets
public VirtualNetworkSubnets[] GetVirtualNetworkSubnets()
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<VirtualNetworkSubnets[]>(EnviromentHelper.GetVirtualNetworkSubnets));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// The name goes into the endpoint, and a single object comes back rather than the array
/// GetVirtualNetworkSubnets returns.
/// </summary>
public VirtualNetworkSubnets GetVirtualNetworkSubnetsByName(string name)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<VirtualNetworkSubnets>(EnviromentHelper.GetVirtualNetworkSubnetsByName(name)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }
        #endregion


/// <summary>
/// The server string is the whole body, not wrapped in an object, and the text reply goes through
/// StringExtensions.ToBool.
/// </summary>
public bool ConnectToScmmServer(string server)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.ConnectToScmmServer, server));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return StringExtensions.ToBool(result.Data);
  }


/// <summary>
/// Posts the customer with its subnet list and returns nothing; only IsSuccess is checked.
/// </summary>
public void SetCustomerSubnets(string customer, SubnetVlan[] subnets)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetCustomerSubnets, new {customer, subnets}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// The counter joins the id in the endpoint builder, so one call fetches one counter.
/// </summary>
public PerformanceMetric[] GetPerformanceMetrics(string vmId, PerformanceMetricCounter counter)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<PerformanceMetric[]>(EnviromentHelper.GetPerformanceMetrics(vmId, counter)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Uses an EnviromentHelper member specific to this proxy rather than a shared server list.
/// </summary>
public string[] GetServers()
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.GetServersVirtualizationServer2016));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public ScvmmVmTemplate[] GetScvmmTemplates()
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<ScvmmVmTemplate[]>(EnviromentHelper.GetScvmmTemplates));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Posts three strings with no response type; success means only that the reply reported it.
/// </summary>
public void ExpandDiskVolume(string server, string diskAddress, string volumeName)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ExpandDiskVolume, new {server, diskAddress, volumeName}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// The file's contents come back as one string, and the path is read on the named server.
/// </summary>
public string ReadRemoteFile(string server, string path)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.ReadRemoteFile, new {server, path}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Sends the whole content string in a single body, so large files travel in one request.
/// </summary>
public void WriteRemoteFile(string server, string path, string content)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.WriteRemoteFile, new {server, path, content}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }

        #region Jobs
/// <summary>
/// The job id goes into the endpoint; the job is returned as deserialized.
/// </summary>
public ConcreteJob GetJob(string jobId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<ConcreteJob>(EnviromentHelper.GetJob(jobId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public List<ConcreteJob> GetAllJobs()
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<List<ConcreteJob>>(EnviromentHelper.GetAllJobs));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Mirrors ChangeVirtualMachineState: the PATCH sender, with jobId and newState in both endpoint
/// and body, but the text reply is converted by ToInt and cast to ChangeJobStateReturnCode without
/// checking the value.
/// </summary>
public ChangeJobStateReturnCode ChangeJobState(string jobId, ConcreteJobRequestedState newState)
  {
    var result = AsyncHelpers.RunSync(() => SendPatchRequestAsync<string, object>(EnviromentHelper.ChangeJobState(jobId, newState), new {jobId, newState}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return (ChangeJobStateReturnCode) StringExtensions.ToInt(result.Data);
  }
        #endregion

#region Servidor

/// <summary>
/// The server string is the raw body and the text reply is converted by StringExtensions.ToInt and
/// returned as a plain int.
/// </summary>
public int GetProcessorCoresNumber(string server)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetProcessorCoresNumber, server));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return StringExtensions.ToInt(result.Data);
  }


/// <summary>
/// The host name is posted as a bare string typed as object, and the reply is read as an array of
/// certificates.
/// </summary>
public CertificateInfo[] GetCertificates(string remoteServer)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<CertificateInfo[], object>(EnviromentHelper.GetCertificates, remoteServer));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Posts the host, thumbprint and storage path together with no response type.
/// </summary>
public void SetReplicaServer(string remoteServer, string thumbprint, string storagePath)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetReplicaServer, new {remoteServer, thumbprint, storagePath}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// Posts the bare host string; the extra parentheses around the endpoint do not change the call.
/// </summary>
public void UnsetReplicaServer(string remoteServer)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync((EnviromentHelper.UnsetReplicaServer), remoteServer));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// Posts the bare host string like UnsetReplicaServer, but reads a ReplicationServerInfo from the
/// reply.
/// </summary>
public ReplicationServerInfo GetReplicaServer(string remoteServer)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<ReplicationServerInfo, object>(EnviromentHelper.GetReplicaServer, remoteServer));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// EnableVmReplication and SetVmReplication post the same three members and differ only in
/// endpoint.
/// </summary>
public void EnableVmReplication(string vmId, string replicaServer, VmReplication replication)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.EnableVmReplication, new {vmId, replicaServer, replication}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


public void SetVmReplication(string vmId, string replicaServer, VmReplication replication)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetVmReplication, new {vmId, replicaServer, replication}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// Sends the local thumbprint with the machine and replica host; only success is checked.
/// </summary>
public void TestReplicationServer(string vmId, string replicaServer, string localThumbprint)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.TestReplicationServer, new {vmId, replicaServer, localThumbprint}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// A GET with no response type and the id only in the endpoint; the replication calls below that
/// take just vmId share this shape.
/// </summary>
public void StartInitialReplication(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.StartInitialReplication(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// Reads back the same VmReplication type that EnableVmReplication and SetVmReplication post.
/// </summary>
public VmReplication GetReplication(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<VmReplication>(EnviromentHelper.GetReplication(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public void DisableVmReplication(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.DisableVmReplication(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// Returns the detail object as deserialized, with no conversion.
/// </summary>
public ReplicationDetailInfo GetReplicationInfo(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<ReplicationDetailInfo>(EnviromentHelper.GetReplicationInfo(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


public void PauseReplication(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.PauseReplication(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


public void ResumeReplication(string vmId)
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync(EnviromentHelper.ResumeReplication(vmId)));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// Fixed endpoint with no argument; the reply is a string array returned as is.
/// </summary>
public string[] GetAvailabilitySets()
  {
    var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.GetAvailabilitySets));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }


/// <summary>
/// Posts the machine with its full set list in one body and returns nothing.
/// </summary>
public void SetAvailabilitySet(string vm, string[] sets)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetAvailabilitySet, new {vm, sets}));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
  }


/// <summary>
/// The machine string is the bare body, not wrapped like in SetAvailabilitySet, and a string array
/// is read back.
/// </summary>
public string[] GetVmAvailabilitySets(string vm)
  {
    var result = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetVmAvailabilitySets, vm));
    if (!result.IsSuccess)
    {
      throw new Exception(result.Error);
    }
    return result.Data;
  }
        #endregion
    }
}
