// The Hyper-V provider that HyperV2016, HyperV2019 and HyperVSCVMM derive
// from, and that the server agent's "VirtualizationServer2016" service (TalleRex.Providers.WebServices) reaches through IVirtualizationServer2016.
// It drives the hosts through the Hyper-V PowerShell module (Get-VM, New-VM, Start-VM, ...); what the module has no
// cmdlet for (thumbnails, key-value pairs, jobs) goes through Hyper-V's WMI classes (root\virtualization\v2).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Core;
using TalleRex.Providers.Base.Virtualization;

namespace TalleRex.Providers.Virtualization.HyperV
{
    /// <summary>
    /// Hyper-V provider for Windows Server 2012 R2 hosts. The host is the ServerName setting, or the machine the server
    /// agent runs on when that is empty; new machines go under the RootFolder setting. Hyper-V's cmdlets finish their
    /// work before they return, so the state-changing calls answer with a completed job (ReturnCode.OK).
    /// </summary>
    public class HyperV2012R2 : HostingServiceProviderBase, IVirtualizationServer2016
    {
        private const string WmiNamespace = @"root\virtualization\v2";

        public HyperV2012R2() { }

        protected string ServerNameSettings => ProviderSettings["ServerName"];

        protected string RootFolder => ProviderSettings["RootFolder"];

        public override bool IsInstalled()
        {
            var value = Runtime.OS.WindowsVersion;
            return value == WindowsVersions.Windows2012R2 || value == WindowsVersions.Windows2012R2Core;
        }

        #region PowerShell sessions

        /// <summary>A session on the machine the server agent runs on.</summary>
        protected virtual PowerShellManager GetPsManagerDefault()
        {
            return new PowerShellManager();
        }

        /// <summary>
        /// A session on the given host (remote unless it is this machine) with the Hyper-V module loaded, so that
        /// its cmdlets, scripts and the cluster cmdlets all run on the host itself.
        /// </summary>
        protected virtual PowerShellManager GetPsManagerByServer(string server)
        {
            return new PowerShellManager(null, server, new[] { "Hyper-V" });
        }

        /// <summary>A session whose commands are for the host the machine runs on.</summary>
        protected PowerShellManager GetPsManager(string vmId)
        {
            return GetPsManagerByServer(GetVmServer(vmId));
        }

        /// <summary>
        /// Runs a script (its param block first) with positional arguments: in the session, or through Invoke-Command on
        /// the computer that a local session's commands are for.
        /// </summary>
        protected static Collection<PSObject> RunScript(PowerShellManager mng, string script, params object[] args)
        {
            Command cmd;
            if (mng.ComputerName != null && !mng.IsRemoteSession)
            {
                cmd = new Command("Invoke-Command");
                cmd.Parameters.Add("ComputerName", mng.ComputerName);
                cmd.Parameters.Add("ScriptBlock", ScriptBlock.Create(script));
                cmd.Parameters.Add("ArgumentList", args);
            }
            else
            {
                cmd = new Command(script, true);
                foreach (var arg in args)
                    cmd.Parameters.Add(null, arg);
            }
            return mng.Execute(cmd, false, true);
        }

        private static PSObject GetVmObject(PowerShellManager mng, string vmId)
        {
            var cmd = new Command("Get-VM");
            cmd.Parameters.Add("Id", vmId);
            var vm = mng.Execute(cmd, true, true).FirstOrDefault();
            if (vm == null)
                throw new Exception("Virtual machine " + vmId + " is not found");
            return vm;
        }

        /// <summary>Runs a cmdlet on the machine (its -VM parameter) and answers with a completed job.</summary>
        private JobResult RunOnVm(string vmId, string cmdlet, params object[] parameters)
        {
            using (var mng = GetPsManager(vmId))
            {
                var cmd = new Command(cmdlet);
                cmd.Parameters.Add("VM", GetVmObject(mng, vmId));
                AddParameters(cmd, parameters);
                mng.Execute(cmd, false, true);
                return CompletedJob(cmdlet);
            }
        }

        private static void AddParameters(Command cmd, object[] parameters)
        {
            for (var i = 0; i < parameters.Length; i += 2)
            {
                if (parameters[i + 1] == null)
                    cmd.Parameters.Add((string)parameters[i]);
                else
                    cmd.Parameters.Add((string)parameters[i], parameters[i + 1]);
            }
        }

        private static JobResult CompletedJob(string caption)
        {
            return new JobResult
            {
                ReturnValue = ReturnCode.OK,
                Job = new ConcreteJob { Id = Guid.NewGuid().ToString(), Caption = caption, StartTime = DateTime.Now, PercentComplete = 100 }
            };
        }

        #endregion

        #region Servers

        /// <summary>The host of this provider: the ServerName setting, or this machine.</summary>
        public virtual string[] GetServers()
        {
            return new[] { string.IsNullOrEmpty(ServerNameSettings) ? Environment.MachineName : ServerNameSettings };
        }

        public virtual string[] GetAllServers()
        {
            return GetServers();
        }

        public virtual string GetVmServer(string vmId)
        {
            return GetServers().First();
        }

        public int GetProcessorCoresNumber(string server)
        {
            using (var mng = GetPsManagerByServer(server))
            {
                var cmd = new Command("Get-CimInstance");
                cmd.Parameters.Add("ClassName", "Win32_Processor");
                return mng.Execute(cmd, true, true).Sum(o => o.GetInt("NumberOfCores"));
            }
        }

        #endregion

        #region Virtual machines

        public virtual VirtualMachine GetVirtualMachine(string vmId)
        {
            using (var mng = GetPsManager(vmId))
                return MapVm(GetVmObject(mng, vmId));
        }

        /// <summary>The machine with the paths of its virtual hard disks.</summary>
        public virtual VirtualMachine GetVirtualMachineEx(string vmId)
        {
            var vm = GetVirtualMachine(vmId);
            using (var mng = GetPsManager(vmId))
                vm.VirtualHardDrivePath = GetDiskPaths(mng, GetVmObject(mng, vmId));
            return vm;
        }

        public virtual List<VirtualMachine> GetVirtualMachines()
        {
            var result = new List<VirtualMachine>();
            foreach (var server in GetServers())
            {
                using (var mng = GetPsManagerByServer(server))
                    result.AddRange(mng.Execute(new Command("Get-VM"), true, true).Select(MapVm));
            }
            return result;
        }

        protected static VirtualMachine MapVm(PSObject obj)
        {
            return new VirtualMachine
            {
                VirtualMachineId = Convert.ToString(obj.GetProperty("Id")),
                Name = obj.GetString("Name"),
                State = obj.GetEnum<VirtualMachineState>("State", VirtualMachineState.Other),
                ReplicationState = obj.GetEnum<ReplicationState>("ReplicationState", ReplicationState.NotApplicable),
                CpuUsage = obj.GetInt("CPUUsage"),
                RamUsage = (int)(Convert.ToInt64(obj.GetProperty("MemoryAssigned") ?? 0L) / Mb),
                RamSize = (int)(Convert.ToInt64(obj.GetProperty("MemoryStartup") ?? 0L) / Mb),
                ProcessorCount = obj.GetInt("ProcessorCount"),
                Generation = obj.GetInt("Generation"),
                CreatedDate = obj.GetProperty<DateTime>("CreationTime"),
                Uptime = (long)obj.GetProperty<TimeSpan>("Uptime").TotalMilliseconds,
                Heartbeat = obj.GetString("Heartbeat")
            };
        }

        private const long Mb = 1024 * 1024;
        private const long Gb = 1024 * Mb;

        private static string[] GetDiskPaths(PowerShellManager mng, PSObject vm)
        {
            var cmd = new Command("Get-VMHardDiskDrive");
            cmd.Parameters.Add("VM", vm);
            return mng.Execute(cmd, false, true).Select(o => o.GetString("Path")).ToArray();
        }

        /// <summary>
        /// Creates the machine on the host, finds it by name, and hands it to OnVmCreated and OnVmUpdated.
        /// </summary>
        public virtual VirtualMachine CreateVirtualMachine(string server, VirtualMachine vm)
        {
            using (var mng = GetPsManagerByServer(server))
            {
                NewVm(vm, server, mng);

                var get = new Command("Get-VM");
                get.Parameters.Add("Name", vm.Name);
                var created = mng.Execute(get, true, true).OrderByDescending(o => o.GetProperty<DateTime>("CreationTime")).FirstOrDefault();
                if (created == null)
                    throw new Exception("Virtual machine " + vm.Name + " was not created on " + server);
                vm.VirtualMachineId = Convert.ToString(created.GetProperty("Id"));
                SetVmResources(mng, created, vm);
            }
            OnVmCreated(vm);
            OnVmUpdated(vm, true);
            return vm;
        }

        /// <summary>
        /// New-VM in the RootFolder, started from the first of the machine's disks (none when it has none); further
        /// disks are attached.
        /// </summary>
        protected virtual void NewVm(VirtualMachine vm, string server, PowerShellManager psManager)
        {
            var disks = vm.VirtualHardDrivePath ?? new string[0];
            var cmd = new Command("New-VM");
            cmd.Parameters.Add("Name", vm.Name);
            cmd.Parameters.Add("Generation", vm.Generation > 0 ? vm.Generation : 1);
            cmd.Parameters.Add("MemoryStartupBytes", vm.RamSize * Mb);
            if (!string.IsNullOrEmpty(RootFolder))
                cmd.Parameters.Add("Path", RootFolder);
            if (disks.Length > 0)
                cmd.Parameters.Add("VHDPath", disks[0]);
            else
                cmd.Parameters.Add("NoVHD");
            var created = psManager.Execute(cmd, true, true).FirstOrDefault();

            foreach (var disk in disks.Skip(1))
            {
                var add = new Command("Add-VMHardDiskDrive");
                add.Parameters.Add("VM", created);
                add.Parameters.Add("Path", disk);
                psManager.Execute(add, false, true);
            }
        }

        private static void SetVmResources(PowerShellManager mng, PSObject vmObject, VirtualMachine vm)
        {
            if (vm.ProcessorCount > 0)
            {
                var cpu = new Command("Set-VMProcessor");
                cpu.Parameters.Add("VM", vmObject);
                cpu.Parameters.Add("Count", vm.ProcessorCount);
                mng.Execute(cpu, false, true);
            }
            if (vm.RamSize > 0)
            {
                var ram = new Command("Set-VMMemory");
                ram.Parameters.Add("VM", vmObject);
                ram.Parameters.Add("StartupBytes", vm.RamSize * Mb);
                mng.Execute(ram, false, true);
            }
        }

        /// <summary>Turns on resource metering, which GetPerformanceMetrics reads.</summary>
        protected virtual void OnVmCreated(VirtualMachine vm)
        {
            using (var mng = GetPsManager(vm.VirtualMachineId))
            {
                var cmd = new Command("Enable-VMResourceMetering");
                cmd.Parameters.Add("VM", GetVmObject(mng, vm.VirtualMachineId));
                mng.Execute(cmd, false, false);
            }
        }

        protected virtual void OnVmUpdated(VirtualMachine vm, bool isNew)
        {
        }

        /// <summary>Sets the processor count and startup memory (the machine must be off for both).</summary>
        public virtual VirtualMachine UpdateVirtualMachine(VirtualMachine vm)
        {
            using (var mng = GetPsManager(vm.VirtualMachineId))
                SetVmResources(mng, GetVmObject(mng, vm.VirtualMachineId), vm);
            OnVmUpdated(vm, false);
            return GetVirtualMachine(vm.VirtualMachineId);
        }

        public JobResult ChangeVirtualMachineState(string vmId, VirtualMachineRequestedState newState)
        {
            switch (newState)
            {
                case VirtualMachineRequestedState.Start:
                    return RunOnVm(vmId, "Start-VM");
                case VirtualMachineRequestedState.TurnOff:
                    return RunOnVm(vmId, "Stop-VM", "TurnOff", null, "Force", null);
                case VirtualMachineRequestedState.ShutDown:
                    return RunOnVm(vmId, "Stop-VM", "Force", null);
                case VirtualMachineRequestedState.Reset:
                    return RunOnVm(vmId, "Restart-VM", "Force", null);
                case VirtualMachineRequestedState.Reboot:
                    RunOnVm(vmId, "Stop-VM", "Force", null);
                    return RunOnVm(vmId, "Start-VM");
                case VirtualMachineRequestedState.Pause:
                    return RunOnVm(vmId, "Suspend-VM");
                case VirtualMachineRequestedState.Resume:
                    return RunOnVm(vmId, "Resume-VM");
                case VirtualMachineRequestedState.Save:
                    return RunOnVm(vmId, "Save-VM");
            }
            throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
        }

        /// <summary>Shuts the guest down through its integration service; force also ends the guest's applications.</summary>
        public ReturnCode ShutDownVirtualMachine(string vmId, bool force, string reason)
        {
            HyperVLog.LogInfo("Shut down {0}: {1}", vmId, reason);
            if (force)
                RunOnVm(vmId, "Stop-VM", "Force", null);
            else
                RunOnVm(vmId, "Stop-VM");
            return ReturnCode.OK;
        }

        public JobResult RenameVirtualMachine(string vmId, string name)
        {
            return RunOnVm(vmId, "Rename-VM", "NewName", name);
        }

        public virtual JobResult DeleteVirtualMachine(string vmId)
        {
            return RunOnVm(vmId, "Remove-VM", "Force", null);
        }

        /// <summary>Removes the machine, then its virtual hard disk files.</summary>
        public virtual JobResult DeleteVirtualMachineEx(string vmId)
        {
            string[] disks;
            using (var mng = GetPsManager(vmId))
                disks = GetDiskPaths(mng, GetVmObject(mng, vmId));
            var result = DeleteVirtualMachine(vmId);
            var server = GetVmServer(vmId);
            foreach (var disk in disks)
                DeleteRemoteFile(server, disk);
            return result;
        }

        public JobResult ExportVirtualMachine(string vmId, string exportPath)
        {
            return RunOnVm(vmId, "Export-VM", "Path", exportPath);
        }

        /// <summary>The RGB565 screen image of the machine, as Hyper-V hands it.</summary>
        public byte[] GetVirtualMachineThumbnailImage(string vmId, ThumbnailSize size)
        {
            return GetThumbnail(vmId, "Microsoft:Hyper-V:System:Realized", null, size);
        }

        private byte[] GetThumbnail(string vmId, string settingType, string snapshotId, ThumbnailSize size)
        {
            int width, height;
            switch (size)
            {
                case ThumbnailSize.Small80x60: width = 80; height = 60; break;
                case ThumbnailSize.Large320x240: width = 320; height = 240; break;
                default: width = 160; height = 120; break;
            }
            const string script =
                "param($Id, $Type, $SnapshotId, $Width, $Height) " +
                "$vm = Get-CimInstance -Namespace '" + WmiNamespace + "' -ClassName Msvm_ComputerSystem -Filter \"Name='$Id'\"; " +
                "$sd = Get-CimAssociatedInstance -InputObject $vm -ResultClassName Msvm_VirtualSystemSettingData | " +
                "Where-Object { $_.VirtualSystemType -eq $Type -and (-not $SnapshotId -or $_.ConfigurationID -eq $SnapshotId) } | Select-Object -First 1; " +
                "$svc = Get-CimInstance -Namespace '" + WmiNamespace + "' -ClassName Msvm_VirtualSystemManagementService; " +
                "(Invoke-CimMethod -InputObject $svc -MethodName GetVirtualSystemThumbnailImage " +
                "-Arguments @{ TargetSystem = $sd; WidthPixels = [uint16]$Width; HeightPixels = [uint16]$Height }).ImageData";
            using (var mng = GetPsManager(vmId))
            {
                var bytes = RunScript(mng, script, vmId, settingType, snapshotId, width, height)
                    .Select(o => o.BaseObject).ToList();
                if (bytes.Count == 1 && bytes[0] is byte[] data)
                    return data;
                return bytes.Select(Convert.ToByte).ToArray();
            }
        }

        #endregion

        #region Snapshots

        public List<VirtualMachineSnapshot> GetVirtualMachineSnapshots(string vmId)
        {
            using (var mng = GetPsManager(vmId))
            {
                var vm = GetVmObject(mng, vmId);
                var current = Convert.ToString(vm.GetProperty("ParentSnapshotId"));
                var cmd = new Command("Get-VMSnapshot");
                cmd.Parameters.Add("VM", vm);
                return mng.Execute(cmd, false, true).Select(o => MapSnapshot(o, current)).ToList();
            }
        }

        public VirtualMachineSnapshot GetSnapshot(string vmId, string snapshotId)
        {
            return GetVirtualMachineSnapshots(vmId).FirstOrDefault(s => string.Equals(s.Id, snapshotId, StringComparison.OrdinalIgnoreCase));
        }

        private static VirtualMachineSnapshot MapSnapshot(PSObject obj, string currentId)
        {
            var id = Convert.ToString(obj.GetProperty("Id"));
            return new VirtualMachineSnapshot
            {
                Id = id,
                CheckPointId = id,
                Name = obj.GetString("Name"),
                VMName = obj.GetString("VMName"),
                ParentId = Convert.ToString(obj.GetProperty("ParentSnapshotId")),
                Created = obj.GetProperty<DateTime>("CreationTime"),
                IsCurrent = string.Equals(id, currentId, StringComparison.OrdinalIgnoreCase)
            };
        }

        public JobResult CreateSnapshot(string vmId)
        {
            return RunOnVm(vmId, "Checkpoint-VM");
        }

        private JobResult RunOnSnapshot(string vmId, string snapshotId, string cmdlet, params object[] parameters)
        {
            using (var mng = GetPsManager(vmId))
            {
                var get = new Command("Get-VMSnapshot");
                get.Parameters.Add("VM", GetVmObject(mng, vmId));
                var snapshot = mng.Execute(get, false, true)
                    .FirstOrDefault(o => string.Equals(Convert.ToString(o.GetProperty("Id")), snapshotId, StringComparison.OrdinalIgnoreCase));
                if (snapshot == null)
                    throw new Exception("Snapshot " + snapshotId + " is not found");

                var cmd = new Command(cmdlet);
                cmd.Parameters.Add("VMSnapshot", snapshot);
                AddParameters(cmd, parameters);
                mng.Execute(cmd, false, true);
                return CompletedJob(cmdlet);
            }
        }

        public JobResult RenameSnapshot(string vmId, string snapshotId, string name)
        {
            return RunOnSnapshot(vmId, snapshotId, "Rename-VMSnapshot", "NewName", name);
        }

        public JobResult ApplySnapshot(string vmId, string snapshotId)
        {
            return RunOnSnapshot(vmId, snapshotId, "Restore-VMSnapshot", "Confirm", false);
        }

        public JobResult DeleteSnapshot(string vmId, string snapshotId)
        {
            return RunOnSnapshot(vmId, snapshotId, "Remove-VMSnapshot");
        }

        public JobResult DeleteSnapshotSubtree(string vmId, string snapshotId)
        {
            return RunOnSnapshot(vmId, snapshotId, "Remove-VMSnapshot", "IncludeAllChildSnapshots", null);
        }

        public byte[] GetSnapshotThumbnailImage(string vmId, string snapshotId, ThumbnailSize size)
        {
            return GetThumbnail(vmId, "Microsoft:Hyper-V:Snapshot:Realized", snapshotId, size);
        }

        #endregion

        #region Switches

        public List<VirtualSwitch> GetExternalSwitches(string computerName)
        {
            return GetSwitches(computerName, "External");
        }

        public List<VirtualSwitch> GetSwitches(string server)
        {
            return GetSwitches(server, null);
        }

        private List<VirtualSwitch> GetSwitches(string server, string switchType)
        {
            using (var mng = GetPsManagerByServer(server))
            {
                var cmd = new Command("Get-VMSwitch");
                if (switchType != null)
                    cmd.Parameters.Add("SwitchType", switchType);
                return mng.Execute(cmd, true, true).Select(o => new VirtualSwitch
                {
                    SwitchId = Convert.ToString(o.GetProperty("Id")),
                    Name = o.GetString("Name"),
                    SwitchType = o.GetString("SwitchType"),
                    Server = server
                }).ToList();
            }
        }

        public bool SwitchExists(string server, string switchId)
        {
            return GetSwitches(server).Any(s => string.Equals(s.SwitchId, switchId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A private switch: it joins the host's machines to one another only.</summary>
        public VirtualSwitch CreateSwitch(string server, string name)
        {
            using (var mng = GetPsManagerByServer(server))
            {
                var cmd = new Command("New-VMSwitch");
                cmd.Parameters.Add("Name", name);
                cmd.Parameters.Add("SwitchType", "Private");
                var created = mng.Execute(cmd, true, true).First();
                return new VirtualSwitch
                {
                    SwitchId = Convert.ToString(created.GetProperty("Id")),
                    Name = created.GetString("Name"),
                    SwitchType = created.GetString("SwitchType"),
                    Server = server
                };
            }
        }

        public ReturnCode DeleteSwitch(string server, string switchId)
        {
            using (var mng = GetPsManagerByServer(server))
            {
                var get = new Command("Get-VMSwitch");
                get.Parameters.Add("Id", switchId);
                var vmSwitch = mng.Execute(get, true, false).FirstOrDefault();
                if (vmSwitch == null)
                    return ReturnCode.Failed;
                var cmd = new Command("Remove-VMSwitch");
                cmd.Parameters.Add("VMSwitch", vmSwitch);
                cmd.Parameters.Add("Force");
                mng.Execute(cmd, false, true);
                return ReturnCode.OK;
            }
        }

        #endregion

        #region DVD

        /// <summary>The ISO in the machine's first DVD drive; null when it is empty.</summary>
        public string GetInsertedDVD(string vmId)
        {
            using (var mng = GetPsManager(vmId))
            {
                var cmd = new Command("Get-VMDvdDrive");
                cmd.Parameters.Add("VM", GetVmObject(mng, vmId));
                var path = mng.Execute(cmd, false, true).Select(o => o.GetString("Path")).FirstOrDefault();
                return string.IsNullOrEmpty(path) ? null : path;
            }
        }

        public JobResult InsertDVD(string vmId, string isoPath)
        {
            return SetDvd(vmId, isoPath);
        }

        public JobResult EjectDVD(string vmId)
        {
            return SetDvd(vmId, null);
        }

        /// <summary>Puts the ISO (null: none) in the first DVD drive, which is added when the machine has none.</summary>
        private JobResult SetDvd(string vmId, string isoPath)
        {
            using (var mng = GetPsManager(vmId))
            {
                var vm = GetVmObject(mng, vmId);
                var get = new Command("Get-VMDvdDrive");
                get.Parameters.Add("VM", vm);
                var drive = mng.Execute(get, false, true).FirstOrDefault();
                Command cmd;
                if (drive == null)
                {
                    cmd = new Command("Add-VMDvdDrive");
                    cmd.Parameters.Add("VM", vm);
                }
                else
                {
                    cmd = new Command("Set-VMDvdDrive");
                    cmd.Parameters.Add("VMDvdDrive", drive);
                }
                cmd.Parameters.Add("Path", isoPath);
                mng.Execute(cmd, false, true);
                return CompletedJob(cmd.CommandText);
            }
        }

        #endregion

        #region Key-value pairs

        private const string KvpComponentScript =
            "$vm = Get-CimInstance -Namespace '" + WmiNamespace + "' -ClassName Msvm_ComputerSystem -Filter \"Name='$Id'\"; " +
            "$kvp = Get-CimAssociatedInstance -InputObject $vm -ResultClassName Msvm_KvpExchangeComponent; ";

        /// <summary>The items the guest sent to the host.</summary>
        public List<KvpExchangeDataItem> GetKVPItems(string vmId)
        {
            return GetKvp(vmId, "GuestExchangeItems");
        }

        /// <summary>The items the guest's integration service reports of itself (OS name, version, FQDN, ...).</summary>
        public List<KvpExchangeDataItem> GetStandardKVPItems(string vmId)
        {
            return GetKvp(vmId, "GuestIntrinsicExchangeItems");
        }

        private List<KvpExchangeDataItem> GetKvp(string vmId, string property)
        {
            using (var mng = GetPsManager(vmId))
            {
                var items = RunScript(mng, "param($Id, $Property) " + KvpComponentScript + "$kvp.$Property", vmId, property);
                return items.Select(o => ParseKvpItem(Convert.ToString(o.BaseObject))).Where(i => i != null).ToList();
            }
        }

        /// <summary>One Msvm_KvpExchangeDataItem as Hyper-V writes it (CIM-XML): its Name and Data properties.</summary>
        internal static KvpExchangeDataItem ParseKvpItem(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            var doc = System.Xml.Linq.XDocument.Parse(xml);
            string Value(string name) => doc.Descendants("PROPERTY")
                .Where(p => (string)p.Attribute("NAME") == name)
                .Select(p => (string)p.Element("VALUE")).FirstOrDefault();
            return new KvpExchangeDataItem { Name = Value("Name"), Data = Value("Data") };
        }

        internal static string KvpItemXml(string name, string data)
        {
            string Property(string n, string type, string v) =>
                "<PROPERTY NAME=\"" + n + "\" TYPE=\"" + type + "\"><VALUE>" + System.Security.SecurityElement.Escape(v ?? "") + "</VALUE></PROPERTY>";
            return "<INSTANCE CLASSNAME=\"Msvm_KvpExchangeDataItem\">" + Property("Data", "string", data)
                + Property("Name", "string", name) + Property("Source", "uint16", "0") + "</INSTANCE>";
        }

        /// <summary>Sends the items to the guest through Msvm_VirtualSystemManagementService's method of that name.</summary>
        private JobResult ChangeKvp(string vmId, string method, IEnumerable<string> items)
        {
            const string script =
                "param($Id, $Method, [string[]]$Items) " +
                "$vm = Get-CimInstance -Namespace '" + WmiNamespace + "' -ClassName Msvm_ComputerSystem -Filter \"Name='$Id'\"; " +
                "$svc = Get-CimInstance -Namespace '" + WmiNamespace + "' -ClassName Msvm_VirtualSystemManagementService; " +
                "(Invoke-CimMethod -InputObject $svc -MethodName $Method -Arguments @{ TargetSystem = $vm; DataItems = $Items }).ReturnValue";
            using (var mng = GetPsManager(vmId))
            {
                var value = RunScript(mng, script, vmId, method, items.ToArray()).Select(o => Convert.ToInt32(o.BaseObject)).FirstOrDefault();
                return new JobResult { ReturnValue = (ReturnCode)value, Job = new ConcreteJob { Id = Guid.NewGuid().ToString(), Caption = method, StartTime = DateTime.Now } };
            }
        }

        public JobResult AddKVPItems(string vmId, KvpExchangeDataItem[] items)
        {
            return ChangeKvp(vmId, "AddKvpExchangeItems", items.Select(i => KvpItemXml(i.Name, i.Data)));
        }

        public JobResult RemoveKVPItems(string vmId, string[] itemNames)
        {
            return ChangeKvp(vmId, "RemoveKvpExchangeItems", itemNames.Select(n => KvpItemXml(n, "")));
        }

        public JobResult ModifyKVPItems(string vmId, KvpExchangeDataItem[] items)
        {
            return ChangeKvp(vmId, "ModifyKvpExchangeItems", items.Select(i => KvpItemXml(i.Name, i.Data)));
        }

        #endregion

        #region Virtual hard disks and files

        public VirtualHardDiskInfo GetVirtualHardDiskInfo(string server, string vhdPath)
        {
            using (var mng = GetPsManagerByServer(server))
            {
                var cmd = new Command("Get-VHD");
                cmd.Parameters.Add("Path", vhdPath);
                var vhd = mng.Execute(cmd, true, true).FirstOrDefault();
                if (vhd == null)
                    return null;
                return new VirtualHardDiskInfo
                {
                    Path = vhd.GetString("Path"),
                    ParentPath = vhd.GetString("ParentPath"),
                    DiskFormat = vhd.GetEnum<VirtualHardDiskFormat>("VhdFormat"),
                    DiskType = vhd.GetEnum<VirtualHardDiskType>("VhdType"),
                    FileSize = Convert.ToInt64(vhd.GetProperty("FileSize") ?? 0L),
                    MaxInternalSize = Convert.ToInt64(vhd.GetProperty("Size") ?? 0L),
                    Attached = vhd.GetBool("Attached")
                };
            }
        }

        /// <summary>Mounts the file on the host as a disk; its address is the disk number ExpandDiskVolume takes.</summary>
        public MountedDiskInfo MountVirtualHardDisk(string server, string vhdPath)
        {
            const string script =
                "param($Path) $disk = Mount-VHD -Path $Path -Passthru | Get-Disk; " +
                "if ($disk.IsOffline) { Set-Disk -Number $disk.Number -IsOffline $false }; " +
                "if ($disk.IsReadOnly) { Set-Disk -Number $disk.Number -IsReadOnly $false }; " +
                "[pscustomobject]@{ Number = $disk.Number; Letters = [string[]](Get-Partition -DiskNumber $disk.Number | " +
                "Where-Object { $_.DriveLetter -and $_.DriveLetter -ne [char]0 } | ForEach-Object { [string]$_.DriveLetter }) }";
            using (var mng = GetPsManagerByServer(server))
            {
                var mounted = RunScript(mng, script, vhdPath).First();
                var number = mounted.GetInt("Number");
                return new MountedDiskInfo
                {
                    DiskNumber = number,
                    DiskAddress = number.ToString(),
                    DiskVolumes = ((IEnumerable)mounted.GetProperty("Letters") ?? new object[0]).Cast<object>().Select(Convert.ToString).ToArray()
                };
            }
        }

        public ReturnCode UnmountVirtualHardDisk(string server, string vhdPath)
        {
            using (var mng = GetPsManagerByServer(server))
            {
                var cmd = new Command("Dismount-VHD");
                cmd.Parameters.Add("Path", vhdPath);
                mng.Execute(cmd, true, true);
                return ReturnCode.OK;
            }
        }

        public JobResult ExpandVirtualHardDisk(string server, string vhdPath, ulong sizeGB)
        {
            using (var mng = GetPsManagerByServer(server))
            {
                var cmd = new Command("Resize-VHD");
                cmd.Parameters.Add("Path", vhdPath);
                cmd.Parameters.Add("SizeBytes", sizeGB * (ulong)Gb);
                mng.Execute(cmd, true, true);
                return CompletedJob(cmd.CommandText);
            }
        }

        public JobResult ConvertVirtualHardDisk(string server, string sourcePath, string destinationPath, VirtualHardDiskType diskType)
        {
            using (var mng = GetPsManagerByServer(server))
            {
                var cmd = new Command("Convert-VHD");
                cmd.Parameters.Add("Path", sourcePath);
                cmd.Parameters.Add("DestinationPath", destinationPath);
                cmd.Parameters.Add("VHDType", diskType.ToString());
                mng.Execute(cmd, true, true);
                return CompletedJob(cmd.CommandText);
            }
        }

        /// <summary>Grows the volume with that drive letter on the mounted disk to the largest size its partition allows.</summary>
        public void ExpandDiskVolume(string server, string diskAddress, string volumeName)
        {
            const string script =
                "param($Disk, $Letter) $p = Get-Partition -DiskNumber $Disk | Where-Object { [string]$_.DriveLetter -eq $Letter }; " +
                "$max = (Get-PartitionSupportedSize -DiskNumber $Disk -PartitionNumber $p.PartitionNumber).SizeMax; " +
                "if ($max -gt $p.Size) { Resize-Partition -DiskNumber $Disk -PartitionNumber $p.PartitionNumber -Size $max }";
            using (var mng = GetPsManagerByServer(server))
                RunScript(mng, script, int.Parse(diskAddress), volumeName.TrimEnd(':', '\\'));
        }

        public void DeleteRemoteFile(string server, string path)
        {
            using (var mng = GetPsManagerByServer(server))
                RunScript(mng, "param($Path) if (Test-Path -LiteralPath $Path) { Remove-Item -LiteralPath $Path -Force }", path);
        }

        public string ReadRemoteFile(string server, string path)
        {
            using (var mng = GetPsManagerByServer(server))
                return RunScript(mng, "param($Path) Get-Content -LiteralPath $Path -Raw", path).Select(o => Convert.ToString(o.BaseObject)).FirstOrDefault();
        }

        public void WriteRemoteFile(string server, string path, string content)
        {
            using (var mng = GetPsManagerByServer(server))
                RunScript(mng, "param($Path, $Content) Set-Content -LiteralPath $Path -Value $Content -NoNewline", path, content);
        }

        #endregion

        #region Jobs

        private static ConcreteJob MapJob(PSObject obj)
        {
            return new ConcreteJob
            {
                Id = obj.GetString("InstanceID"),
                Caption = obj.GetString("Caption"),
                Description = obj.GetString("Description"),
                Cancellable = obj.GetBool("Cancellable"),
                StartTime = obj.GetProperty<DateTime>("StartTime"),
                ElapsedTime = DateTime.MinValue + obj.GetProperty<TimeSpan>("ElapsedTime"),
                ErrorCode = obj.GetInt("ErrorCode"),
                ErrorDescription = obj.GetString("ErrorDescription"),
                PercentComplete = obj.GetInt("PercentComplete")
            };
        }

        private Collection<PSObject> GetJobObjects(PowerShellManager mng, string filter)
        {
            var cmd = new Command("Get-CimInstance");
            cmd.Parameters.Add("Namespace", WmiNamespace);
            cmd.Parameters.Add("ClassName", "Msvm_ConcreteJob");
            if (filter != null)
                cmd.Parameters.Add("Filter", filter);
            return mng.Execute(cmd, true, true);
        }

        public ConcreteJob GetJob(string jobId)
        {
            using (var mng = GetPsManagerByServer(GetServers().First()))
                return GetJobObjects(mng, "InstanceID='" + jobId.Replace("'", "") + "'").Select(MapJob).FirstOrDefault();
        }

        public List<ConcreteJob> GetAllJobs()
        {
            using (var mng = GetPsManagerByServer(GetServers().First()))
                return GetJobObjects(mng, null).Select(MapJob).ToList();
        }

        /// <summary>The jobs Hyper-V runs on the machine (Msvm_AffectedJobElement).</summary>
        public List<ConcreteJob> GetVirtualMachineJobs(string vmId)
        {
            const string script =
                "param($Id) $vm = Get-CimInstance -Namespace '" + WmiNamespace + "' -ClassName Msvm_ComputerSystem -Filter \"Name='$Id'\"; " +
                "Get-CimAssociatedInstance -InputObject $vm -ResultClassName Msvm_ConcreteJob";
            using (var mng = GetPsManager(vmId))
                return RunScript(mng, script, vmId).Select(MapJob).ToList();
        }

        public ChangeJobStateReturnCode ChangeJobState(string jobId, ConcreteJobRequestedState newState)
        {
            const string script =
                "param($Id, $State) $job = Get-CimInstance -Namespace '" + WmiNamespace + "' -ClassName Msvm_ConcreteJob -Filter \"InstanceID='$Id'\"; " +
                "(Invoke-CimMethod -InputObject $job -MethodName RequestStateChange -Arguments @{ RequestedState = [uint16]$State }).ReturnValue";
            using (var mng = GetPsManagerByServer(GetServers().First()))
                return (ChangeJobStateReturnCode)RunScript(mng, script, jobId, (int)newState).Select(o => Convert.ToInt32(o.BaseObject)).FirstOrDefault();
        }

        #endregion

        #region Replication

        public List<CertificateInfo> GetCertificates(string remoteServer)
        {
            using (var mng = GetPsManagerByServer(remoteServer))
                return RunScript(mng, "Get-ChildItem -Path Cert:\\LocalMachine\\My").Select(o => new CertificateInfo
                {
                    Thumbprint = o.GetString("Thumbprint"),
                    Subject = o.GetString("Subject"),
                    Title = string.IsNullOrEmpty(o.GetString("FriendlyName")) ? o.GetString("Subject") : o.GetString("FriendlyName")
                }).ToList();
        }

        /// <summary>Lets the host take replicas from any server, over HTTPS with the certificate, into storagePath.</summary>
        public void SetReplicaServer(string remoteServer, string thumbprint, string storagePath)
        {
            using (var mng = GetPsManagerByServer(remoteServer))
            {
                var cmd = new Command("Set-VMReplicationServer");
                cmd.Parameters.Add("ReplicationEnabled", true);
                cmd.Parameters.Add("AllowedAuthenticationType", "Certificate");
                cmd.Parameters.Add("CertificateThumbprint", thumbprint);
                cmd.Parameters.Add("ReplicationAllowedFromAnyServer", true);
                cmd.Parameters.Add("DefaultStorageLocation", storagePath);
                cmd.Parameters.Add("Force");
                mng.Execute(cmd, true, true);
            }
        }

        public void UnsetReplicaServer(string remoteServer)
        {
            using (var mng = GetPsManagerByServer(remoteServer))
            {
                var cmd = new Command("Set-VMReplicationServer");
                cmd.Parameters.Add("ReplicationEnabled", false);
                cmd.Parameters.Add("Force");
                mng.Execute(cmd, true, true);
            }
        }

        public ReplicationServerInfo GetReplicaServer(string remoteServer)
        {
            using (var mng = GetPsManagerByServer(remoteServer))
            {
                var server = mng.Execute(new Command("Get-VMReplicationServer"), true, true).FirstOrDefault();
                return new ReplicationServerInfo
                {
                    Enabled = server != null && server.GetBool("RepEnabled"),
                    ComputerName = server?.GetString("ComputerName")
                };
            }
        }

        private void ReplicationCommand(string cmdlet, string vmId, string replicaServer, VmReplication replication)
        {
            using (var mng = GetPsManager(vmId))
            {
                var vm = GetVmObject(mng, vmId);
                var cmd = new Command(cmdlet);
                cmd.Parameters.Add("VM", vm);
                if (cmdlet == "Enable-VMReplication")
                {
                    cmd.Parameters.Add("ReplicaServerName", replicaServer);
                    cmd.Parameters.Add("ReplicaServerPort", 443);
                    cmd.Parameters.Add("AuthenticationType", "Certificate");
                }
                cmd.Parameters.Add("CertificateThumbprint", replication.Thumbprint);
                cmd.Parameters.Add("ReplicationFrequencySec", (int)replication.ReplicaFrequency);
                cmd.Parameters.Add("RecoveryHistory", replication.AdditionalRecoveryPoints);
                if (replication.AdditionalRecoveryPoints > 0 && replication.VSSSnapshotFrequencyHours > 0)
                    cmd.Parameters.Add("VSSSnapshotFrequencyHour", replication.VSSSnapshotFrequencyHours);
                if (replication.VhdToReplicate != null)
                {
                    var disks = new Command("Get-VMHardDiskDrive");
                    disks.Parameters.Add("VM", vm);
                    cmd.Parameters.Add("ReplicatedDisks", mng.Execute(disks, false, true)
                        .Where(d => replication.VhdToReplicate.Contains(d.GetString("Path"), StringComparer.OrdinalIgnoreCase)).ToArray());
                }
                mng.Execute(cmd, false, true);
            }
        }

        public void EnableVmReplication(string vmId, string replicaServer, VmReplication replication)
        {
            ReplicationCommand("Enable-VMReplication", vmId, replicaServer, replication);
        }

        public void SetVmReplication(string vmId, string replicaServer, VmReplication replication)
        {
            ReplicationCommand("Set-VMReplication", vmId, replicaServer, replication);
        }

        /// <summary>Throws when the replica server does not answer over HTTPS with the certificate.</summary>
        public void TestReplicationServer(string vmId, string replicaServer, string localThumbprint)
        {
            using (var mng = GetPsManager(vmId))
            {
                var cmd = new Command("Test-VMReplicationConnection");
                cmd.Parameters.Add("ReplicaServerName", replicaServer);
                cmd.Parameters.Add("ReplicaServerPort", 443);
                cmd.Parameters.Add("AuthenticationType", "Certificate");
                cmd.Parameters.Add("CertificateThumbprint", localThumbprint);
                mng.Execute(cmd, true, true);
            }
        }

        public void StartInitialReplication(string vmId)
        {
            RunOnVm(vmId, "Start-VMInitialReplication");
        }

        /// <summary>The machine's replication settings; null when it is not replicated.</summary>
        public VmReplication GetReplication(string vmId)
        {
            using (var mng = GetPsManager(vmId))
            {
                var cmd = new Command("Get-VMReplication");
                cmd.Parameters.Add("VM", GetVmObject(mng, vmId));
                var r = mng.Execute(cmd, false, false).FirstOrDefault();
                if (r == null)
                    return null;
                return new VmReplication
                {
                    Thumbprint = r.GetString("CertificateThumbprint"),
                    ReplicaFrequency = (ReplicaFrequency)r.GetInt("FrequencySec"),
                    AdditionalRecoveryPoints = r.GetInt("RecoveryHistory"),
                    VSSSnapshotFrequencyHours = r.GetInt("VSSSnapshotFrequencyHour"),
                    VhdToReplicate = ((IEnumerable)r.GetProperty("ReplicatedDisks") ?? new object[0]).Cast<object>()
                        .Select(d => Convert.ToString(PSObject.AsPSObject(d).GetProperty("Path"))).ToArray()
                };
            }
        }

        public void DisableVmReplication(string vmId)
        {
            RunOnVm(vmId, "Remove-VMReplication");
        }

        public ReplicationDetailInfo GetReplicationInfo(string vmId)
        {
            using (var mng = GetPsManager(vmId))
            {
                var cmd = new Command("Measure-VMReplication");
                cmd.Parameters.Add("VM", GetVmObject(mng, vmId));
                var r = mng.Execute(cmd, false, false).FirstOrDefault();
                if (r == null)
                    return null;
                return new ReplicationDetailInfo
                {
                    Mode = r.GetEnum<VmReplicationMode>("ReplicationMode"),
                    State = r.GetEnum<ReplicationState>("ReplicationState", ReplicationState.NotApplicable),
                    Health = r.GetEnum<ReplicationHealth>("ReplicationHealth", ReplicationHealth.NotApplicable),
                    HealthDetails = r.GetString("ReplicationHealth"),
                    PrimaryServerName = r.GetString("PrimaryServerName"),
                    ReplicaServerName = r.GetString("CurrentReplicaServerName"),
                    LastSynchronizedAt = r.GetNullableDateTime("LastReplicationTime")
                };
            }
        }

        public void PauseReplication(string vmId)
        {
            RunOnVm(vmId, "Suspend-VMReplication");
        }

        public void ResumeReplication(string vmId)
        {
            RunOnVm(vmId, "Resume-VMReplication");
        }

        #endregion

        #region Performance

        /// <summary>
        /// One sample of the counter: processor and memory from Get-VM, disk figures from the resource metering
        /// that OnVmCreated turned on (Measure-VM), network traffic in kilobytes per second of the metered total.
        /// </summary>
        public PerformanceMetric[] GetPerformanceMetrics(string vmId, PerformanceMetricCounter counter)
        {
            using (var mng = GetPsManager(vmId))
            {
                var vm = GetVmObject(mng, vmId);
                decimal value;
                switch (counter)
                {
                    case PerformanceMetricCounter.CpuPercent:
                        value = vm.GetInt("CPUUsage");
                        break;
                    case PerformanceMetricCounter.MemoryInUseGB:
                        value = Math.Round(Convert.ToDecimal(vm.GetProperty("MemoryAssigned") ?? 0m) / Gb, 2);
                        break;
                    default:
                        var cmd = new Command("Measure-VM");
                        cmd.Parameters.Add("VM", vm);
                        var m = mng.Execute(cmd, false, true).FirstOrDefault();
                        if (m == null)
                            return new PerformanceMetric[0];
                        value = MeteredValue(m, counter);
                        break;
                }
                return new[] { new PerformanceMetric { Date = DateTime.Now, Value = value } };
            }
        }

        private static decimal MeteredValue(PSObject m, PerformanceMetricCounter counter)
        {
            var seconds = Math.Max(1m, (decimal)m.GetProperty<TimeSpan>("MeteringDuration").TotalSeconds);
            switch (counter)
            {
                case PerformanceMetricCounter.IOPS:
                    return Convert.ToDecimal(m.GetProperty("AggregatedAverageNormalizedIOPS") ?? 0m);
                case PerformanceMetricCounter.LatencyMS:
                    return Convert.ToDecimal(m.GetProperty("AggregatedAverageLatency") ?? 0m);
                case PerformanceMetricCounter.ThroughputKBPS:
                    // Disk data read and written are in megabytes.
                    return Math.Round((Convert.ToDecimal(m.GetProperty("AggregatedDiskDataRead") ?? 0m)
                        + Convert.ToDecimal(m.GetProperty("AggregatedDiskDataWritten") ?? 0m)) * 1024 / seconds, 2);
                case PerformanceMetricCounter.NetworkKBPS:
                    // Each traffic report line gives megabytes in one direction.
                    var traffic = ((IEnumerable)m.GetProperty("NetworkMeteredTrafficReport") ?? new object[0]).Cast<object>()
                        .Sum(r => Convert.ToDecimal(PSObject.AsPSObject(r).GetProperty("TotalTraffic") ?? 0m));
                    return Math.Round(traffic * 1024 / seconds, 2);
            }
            return 0;
        }

        #endregion

        #region Virtual Machine Manager

        /// <summary>A plain Hyper-V host has no Virtual Machine Manager; HyperVSCVMM asks for one.</summary>
        public virtual bool ConnectToScmmServer(string server)
        {
            return false;
        }

        public virtual string[] GetAvailabilitySets()
        {
            return new string[0];
        }

        public virtual void SetAvailabilitySet(string vm, string[] sets)
        {
        }

        public virtual string[] GetVmAvailabilitySets(string vm)
        {
            return new string[0];
        }

        public virtual void SetCustomerSubnets(string customer, SubnetVlan[] subnets)
        {
            throw new NotSupportedException("Customer networks need Virtual Machine Manager (HyperVSCVMM)");
        }

        public virtual PortProfile[] GetPortProfiles()
        {
            return new PortProfile[0];
        }

        public virtual void SetVirtualNetwork(string customer, string vmId)
        {
            throw new NotSupportedException("Customer networks need Virtual Machine Manager (HyperVSCVMM)");
        }

        public virtual VirtualNetworkSubnets[] GetVirtualNetworkSubnets()
        {
            return new VirtualNetworkSubnets[0];
        }

        public virtual VirtualNetworkSubnets GetVirtualNetworkSubnetsByName(string name)
        {
            return null;
        }

        public virtual ScvmmVmTemplate[] GetScvmmTemplates()
        {
            return new ScvmmVmTemplate[0];
        }

        #endregion
    }
}
