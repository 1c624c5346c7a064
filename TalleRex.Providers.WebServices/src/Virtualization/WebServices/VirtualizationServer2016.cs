// The "VirtualizationServer2016" service that TalleRex.Server's VirtualizationServer2016Controller creates with `new VirtualizationServer2016()`: the provider comes from the settings header
// (HostingServiceProviderWebService), each call logs its start and end and hands on to the provider.
using System;
using System.Collections.Generic;
using TalleRex.Core.Web;
using TalleRex.Providers.Virtualization;

namespace TalleRex.Providers.Virtualization.WebServices
{
    public class VirtualizationServer2016 : TalleRex.Providers.HostingServiceProviderWebService
    {
        private TalleRex.Providers.Virtualization.IVirtualizationServer2016 VirtualizationServer2016Provider
        {
            get { return (TalleRex.Providers.Virtualization.IVirtualizationServer2016)Provider; }
        }

        public string GetVmServer(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVmServer", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVmServer(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVmServer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVmServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetServers()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetServers", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetServers();
                TalleRex.Core.Log.WriteEnd("'{0}' GetServers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetServers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualMachine GetVirtualMachine(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualMachine", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVirtualMachine(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualMachine", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualMachine", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualMachine GetVirtualMachineEx(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualMachineEx", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVirtualMachineEx(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualMachineEx", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualMachineEx", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<VirtualMachine> GetVirtualMachines()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualMachines", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVirtualMachines();
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualMachines", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualMachines", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] GetVirtualMachineThumbnailImage(string vmId, ThumbnailSize size)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualMachineThumbnailImage", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVirtualMachineThumbnailImage(vmId, size);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualMachineThumbnailImage", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualMachineThumbnailImage", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualMachine CreateVirtualMachine(string server, VirtualMachine vm)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateVirtualMachine", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.CreateVirtualMachine(server, vm);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateVirtualMachine", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateVirtualMachine", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualMachine UpdateVirtualMachine(VirtualMachine vm)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateVirtualMachine", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.UpdateVirtualMachine(vm);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateVirtualMachine", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateVirtualMachine", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult ChangeVirtualMachineState(string vmId, VirtualMachineRequestedState newState)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeVirtualMachineState", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ChangeVirtualMachineState(vmId, newState);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeVirtualMachineState", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeVirtualMachineState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ReturnCode ShutDownVirtualMachine(string vmId, bool force, string reason)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ShutDownVirtualMachine", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ShutDownVirtualMachine(vmId, force, reason);
                TalleRex.Core.Log.WriteEnd("'{0}' ShutDownVirtualMachine", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ShutDownVirtualMachine", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<ConcreteJob> GetVirtualMachineJobs(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualMachineJobs", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVirtualMachineJobs(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualMachineJobs", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualMachineJobs", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult RenameVirtualMachine(string vmId, string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RenameVirtualMachine", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.RenameVirtualMachine(vmId, name);
                TalleRex.Core.Log.WriteEnd("'{0}' RenameVirtualMachine", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RenameVirtualMachine", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult DeleteVirtualMachine(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteVirtualMachine", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.DeleteVirtualMachine(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteVirtualMachine", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteVirtualMachine", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult DeleteVirtualMachineEx(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteVirtualMachineEx", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.DeleteVirtualMachineEx(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteVirtualMachineEx", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteVirtualMachineEx", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult ExportVirtualMachine(string vmId, string exportPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExportVirtualMachine", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ExportVirtualMachine(vmId, exportPath);
                TalleRex.Core.Log.WriteEnd("'{0}' ExportVirtualMachine", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExportVirtualMachine", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<VirtualMachineSnapshot> GetVirtualMachineSnapshots(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualMachineSnapshots", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVirtualMachineSnapshots(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualMachineSnapshots", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualMachineSnapshots", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualMachineSnapshot GetSnapshot(string vmId, string snapshotId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSnapshot", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetSnapshot(vmId, snapshotId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSnapshot", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSnapshot", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult CreateSnapshot(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateSnapshot", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.CreateSnapshot(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateSnapshot", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateSnapshot", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult RenameSnapshot(string vmId, string snapshotId, string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RenameSnapshot", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.RenameSnapshot(vmId, snapshotId, name);
                TalleRex.Core.Log.WriteEnd("'{0}' RenameSnapshot", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RenameSnapshot", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult ApplySnapshot(string vmId, string snapshotId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ApplySnapshot", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ApplySnapshot(vmId, snapshotId);
                TalleRex.Core.Log.WriteEnd("'{0}' ApplySnapshot", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ApplySnapshot", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult DeleteSnapshot(string vmId, string snapshotId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteSnapshot", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.DeleteSnapshot(vmId, snapshotId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteSnapshot", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteSnapshot", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult DeleteSnapshotSubtree(string vmId, string snapshotId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteSnapshotSubtree", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.DeleteSnapshotSubtree(vmId, snapshotId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteSnapshotSubtree", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteSnapshotSubtree", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public byte[] GetSnapshotThumbnailImage(string vmId, string snapshotId, ThumbnailSize size)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSnapshotThumbnailImage", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetSnapshotThumbnailImage(vmId, snapshotId, size);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSnapshotThumbnailImage", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSnapshotThumbnailImage", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<VirtualSwitch> GetExternalSwitches(string computerName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetExternalSwitches", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetExternalSwitches(computerName);
                TalleRex.Core.Log.WriteEnd("'{0}' GetExternalSwitches", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetExternalSwitches", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<VirtualSwitch> GetSwitches(string server)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetSwitches", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetSwitches(server);
                TalleRex.Core.Log.WriteEnd("'{0}' GetSwitches", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetSwitches", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool SwitchExists(string server, string switchId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SwitchExists", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.SwitchExists(server, switchId);
                TalleRex.Core.Log.WriteEnd("'{0}' SwitchExists", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SwitchExists", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualSwitch CreateSwitch(string server, string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreateSwitch", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.CreateSwitch(server, name);
                TalleRex.Core.Log.WriteEnd("'{0}' CreateSwitch", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreateSwitch", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ReturnCode DeleteSwitch(string server, string switchId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteSwitch", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.DeleteSwitch(server, switchId);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteSwitch", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteSwitch", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string GetInsertedDVD(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetInsertedDVD", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetInsertedDVD(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetInsertedDVD", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetInsertedDVD", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult InsertDVD(string vmId, string isoPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' InsertDVD", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.InsertDVD(vmId, isoPath);
                TalleRex.Core.Log.WriteEnd("'{0}' InsertDVD", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' InsertDVD", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult EjectDVD(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EjectDVD", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.EjectDVD(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' EjectDVD", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EjectDVD", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<KvpExchangeDataItem> GetKVPItems(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetKVPItems", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetKVPItems(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetKVPItems", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetKVPItems", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<KvpExchangeDataItem> GetStandardKVPItems(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetStandardKVPItems", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetStandardKVPItems(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetStandardKVPItems", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetStandardKVPItems", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult AddKVPItems(string vmId, KvpExchangeDataItem[] items)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AddKVPItems", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.AddKVPItems(vmId, items);
                TalleRex.Core.Log.WriteEnd("'{0}' AddKVPItems", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AddKVPItems", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult RemoveKVPItems(string vmId, string[] itemNames)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveKVPItems", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.RemoveKVPItems(vmId, itemNames);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveKVPItems", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' RemoveKVPItems", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult ModifyKVPItems(string vmId, KvpExchangeDataItem[] items)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ModifyKVPItems", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ModifyKVPItems(vmId, items);
                TalleRex.Core.Log.WriteEnd("'{0}' ModifyKVPItems", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ModifyKVPItems", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualHardDiskInfo GetVirtualHardDiskInfo(string server, string vhdPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualHardDiskInfo", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVirtualHardDiskInfo(server, vhdPath);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualHardDiskInfo", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualHardDiskInfo", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public MountedDiskInfo MountVirtualHardDisk(string server, string vhdPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' MountVirtualHardDisk", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.MountVirtualHardDisk(server, vhdPath);
                TalleRex.Core.Log.WriteEnd("'{0}' MountVirtualHardDisk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' MountVirtualHardDisk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ReturnCode UnmountVirtualHardDisk(string server, string vhdPath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UnmountVirtualHardDisk", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.UnmountVirtualHardDisk(server, vhdPath);
                TalleRex.Core.Log.WriteEnd("'{0}' UnmountVirtualHardDisk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UnmountVirtualHardDisk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult ExpandVirtualHardDisk(string server, string vhdPath, ulong sizeGB)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExpandVirtualHardDisk", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ExpandVirtualHardDisk(server, vhdPath, sizeGB);
                TalleRex.Core.Log.WriteEnd("'{0}' ExpandVirtualHardDisk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExpandVirtualHardDisk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public JobResult ConvertVirtualHardDisk(string server, string sourcePath, string destinationPath, VirtualHardDiskType diskType)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ConvertVirtualHardDisk", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ConvertVirtualHardDisk(server, sourcePath, destinationPath, diskType);
                TalleRex.Core.Log.WriteEnd("'{0}' ConvertVirtualHardDisk", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ConvertVirtualHardDisk", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DeleteRemoteFile(string server, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DeleteRemoteFile", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.DeleteRemoteFile(server, path);
                TalleRex.Core.Log.WriteEnd("'{0}' DeleteRemoteFile", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DeleteRemoteFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ExpandDiskVolume(string server, string diskAddress, string volumeName)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ExpandDiskVolume", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.ExpandDiskVolume(server, diskAddress, volumeName);
                TalleRex.Core.Log.WriteEnd("'{0}' ExpandDiskVolume", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ExpandDiskVolume", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string ReadRemoteFile(string server, string path)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ReadRemoteFile", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ReadRemoteFile(server, path);
                TalleRex.Core.Log.WriteEnd("'{0}' ReadRemoteFile", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ReadRemoteFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void WriteRemoteFile(string server, string path, string content)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' WriteRemoteFile", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.WriteRemoteFile(server, path, content);
                TalleRex.Core.Log.WriteEnd("'{0}' WriteRemoteFile", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' WriteRemoteFile", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ConcreteJob GetJob(string jobId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetJob", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetJob(jobId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetJob", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetJob", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<ConcreteJob> GetAllJobs()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAllJobs", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetAllJobs();
                TalleRex.Core.Log.WriteEnd("'{0}' GetAllJobs", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAllJobs", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ChangeJobStateReturnCode ChangeJobState(string jobId, ConcreteJobRequestedState newState)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeJobState", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ChangeJobState(jobId, newState);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeJobState", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeJobState", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public int GetProcessorCoresNumber(string server)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetProcessorCoresNumber", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetProcessorCoresNumber(server);
                TalleRex.Core.Log.WriteEnd("'{0}' GetProcessorCoresNumber", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetProcessorCoresNumber", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public List<CertificateInfo> GetCertificates(string remoteServer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetCertificates", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetCertificates(remoteServer);
                TalleRex.Core.Log.WriteEnd("'{0}' GetCertificates", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetCertificates", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetReplicaServer(string remoteServer, string thumbprint, string storagePath)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetReplicaServer", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.SetReplicaServer(remoteServer, thumbprint, storagePath);
                TalleRex.Core.Log.WriteEnd("'{0}' SetReplicaServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetReplicaServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void UnsetReplicaServer(string remoteServer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UnsetReplicaServer", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.UnsetReplicaServer(remoteServer);
                TalleRex.Core.Log.WriteEnd("'{0}' UnsetReplicaServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UnsetReplicaServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ReplicationServerInfo GetReplicaServer(string remoteServer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetReplicaServer", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetReplicaServer(remoteServer);
                TalleRex.Core.Log.WriteEnd("'{0}' GetReplicaServer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetReplicaServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void EnableVmReplication(string vmId, string replicaServer, VmReplication replication)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' EnableVmReplication", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.EnableVmReplication(vmId, replicaServer, replication);
                TalleRex.Core.Log.WriteEnd("'{0}' EnableVmReplication", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' EnableVmReplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetVmReplication(string vmId, string replicaServer, VmReplication replication)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetVmReplication", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.SetVmReplication(vmId, replicaServer, replication);
                TalleRex.Core.Log.WriteEnd("'{0}' SetVmReplication", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetVmReplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void TestReplicationServer(string vmId, string replicaServer, string localThumbprint)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' TestReplicationServer", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.TestReplicationServer(vmId, replicaServer, localThumbprint);
                TalleRex.Core.Log.WriteEnd("'{0}' TestReplicationServer", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' TestReplicationServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void StartInitialReplication(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' StartInitialReplication", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.StartInitialReplication(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' StartInitialReplication", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' StartInitialReplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VmReplication GetReplication(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetReplication", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetReplication(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetReplication", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetReplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void DisableVmReplication(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' DisableVmReplication", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.DisableVmReplication(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' DisableVmReplication", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' DisableVmReplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ReplicationDetailInfo GetReplicationInfo(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetReplicationInfo", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetReplicationInfo(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetReplicationInfo", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetReplicationInfo", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void PauseReplication(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' PauseReplication", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.PauseReplication(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' PauseReplication", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' PauseReplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void ResumeReplication(string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ResumeReplication", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.ResumeReplication(vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' ResumeReplication", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ResumeReplication", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public bool ConnectToScmmServer(string server)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ConnectToScmmServer", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.ConnectToScmmServer(server);
                TalleRex.Core.Log.WriteEnd("'{0}' ConnectToScmmServer", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ConnectToScmmServer", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetAvailabilitySets()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetAvailabilitySets", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetAvailabilitySets();
                TalleRex.Core.Log.WriteEnd("'{0}' GetAvailabilitySets", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetAvailabilitySets", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetAvailabilitySet(string vm, string[] sets)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetAvailabilitySet", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.SetAvailabilitySet(vm, sets);
                TalleRex.Core.Log.WriteEnd("'{0}' SetAvailabilitySet", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetAvailabilitySet", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public string[] GetVmAvailabilitySets(string vm)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVmAvailabilitySets", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVmAvailabilitySets(vm);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVmAvailabilitySets", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVmAvailabilitySets", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetCustomerSubnets(string customer, SubnetVlan[] subnets)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetCustomerSubnets", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.SetCustomerSubnets(customer, subnets);
                TalleRex.Core.Log.WriteEnd("'{0}' SetCustomerSubnets", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetCustomerSubnets", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public PortProfile[] GetPortProfiles()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPortProfiles", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetPortProfiles();
                TalleRex.Core.Log.WriteEnd("'{0}' GetPortProfiles", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPortProfiles", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public void SetVirtualNetwork(string customer, string vmId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetVirtualNetwork", ProviderSettings.ProviderName);
                VirtualizationServer2016Provider.SetVirtualNetwork(customer, vmId);
                TalleRex.Core.Log.WriteEnd("'{0}' SetVirtualNetwork", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetVirtualNetwork", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualNetworkSubnets[] GetVirtualNetworkSubnets()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualNetworkSubnets", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVirtualNetworkSubnets();
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualNetworkSubnets", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualNetworkSubnets", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public VirtualNetworkSubnets GetVirtualNetworkSubnetsByName(string name)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetVirtualNetworkSubnetsByName", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetVirtualNetworkSubnetsByName(name);
                TalleRex.Core.Log.WriteEnd("'{0}' GetVirtualNetworkSubnetsByName", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetVirtualNetworkSubnetsByName", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public ScvmmVmTemplate[] GetScvmmTemplates()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetScvmmTemplates", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetScvmmTemplates();
                TalleRex.Core.Log.WriteEnd("'{0}' GetScvmmTemplates", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetScvmmTemplates", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        public PerformanceMetric[] GetPerformanceMetrics(string vmId, PerformanceMetricCounter counter)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetPerformanceMetrics", ProviderSettings.ProviderName);
                var result = VirtualizationServer2016Provider.GetPerformanceMetrics(vmId, counter);
                TalleRex.Core.Log.WriteEnd("'{0}' GetPerformanceMetrics", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetPerformanceMetrics", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
    }
}
