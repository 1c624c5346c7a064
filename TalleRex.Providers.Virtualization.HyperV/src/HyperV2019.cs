/*
 * Extends the 2016 provider, matching only Windows 2019, with availability sets read and written
 * through SCVMM cmdlets and with optional failover-cluster registration of new VMs. Every
 * availability-set method returns an empty array or does nothing while ScvmmEnabled is false,
 * which it is here, so SCVMM is reached only when a subclass overrides it to true. When VmmServer
 * is non-empty it is added as the VMMServer parameter of each SCVMM command. Creating a VM runs
 * the base hook, then the cluster role, then the availability sets, and failures in the last two
 * are only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Core;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.Virtualization.HyperV
{
    public class HyperV2019 : HyperV2016
    {
        public HyperV2019() { }

        public override bool IsInstalled()
        {
            return Runtime.OS.WindowsVersion == WindowsVersions.Windows2019;
        }

        protected virtual bool ScvmmEnabled => false;

        /// <summary>
        /// Read from ProviderSettings on every access; a null or empty value leaves the VMMServer
        /// parameter off.
        /// </summary>
        protected virtual string VmmServer => ProviderSettings["VmmServer"];

        public override string[] GetAvailabilitySets()
        {
            if (!ScvmmEnabled)
                return new string[0];

            var cmd = new Command("Get-SCAvailabilitySetName");
            if (!string.IsNullOrEmpty(VmmServer))
                cmd.Parameters.Add("VMMServer", VmmServer);

            using (var mng = GetPsManagerDefault())
            {
                // Each output object becomes its ToString text; an empty result gives an empty
                // array.
                return mng.Execute(cmd).Cast<PSObject>().ToArray().Select(o => o.ToString()).ToArray();
            }
        }

        public override void SetAvailabilitySet(string vm,string[] sets)
        {
            if (!ScvmmEnabled)
                return;

            using (var mng = GetPsManagerDefault())
            {
                var getCmd = new Command("Get-SCVirtualMachine");
                getCmd.Parameters.Add("Name", vm);
                if (!string.IsNullOrEmpty(VmmServer))
                    getCmd.Parameters.Add("VMMServer", VmmServer);

                var setCmd = new Command("Set-SCVirtualMachine");
                // First throws when no VM with that name is found, so Set-SCVirtualMachine does
                // not run in that case and the exception reaches the caller.
                setCmd.Parameters.Add("VM", mng.Execute(getCmd).First());
                setCmd.Parameters.Add("AvailabilitySetNames", sets.ToList());
                mng.Execute(setCmd);
            }
        }

        public override string[] GetVmAvailabilitySets(string vm)
        {
            if (!ScvmmEnabled)
                return new string[0];

            var cmd = new Command("Get-SCVirtualMachine");
            cmd.Parameters.Add("Name", vm);
            if (!string.IsNullOrEmpty(VmmServer))
                cmd.Parameters.Add("VMMServer", VmmServer);
            using (var mng = GetPsManagerDefault())
            {
                var os = mng.Execute(cmd);
                var r = os.FirstOrDefault();
                // Null comes back both when no VM matches and when the property value is not a
                // List<string>.
                var val = r?.Properties["AvailabilitySetNames"].Value as List<string>;
                return val?.ToArray();
            }
        }

        void SetAvailibilitySetsForNewVm(VirtualMachine vm)
        {
            // Null or empty AvailabilitySets skips the call entirely, and any exception from it is
            // logged as a warning instead of failing VM creation.
            if (ScvmmEnabled && vm.AvailabilitySets?.Length > 0)
            {
                try
                {
                    SetAvailabilitySet(vm.Name, vm.AvailabilitySets);
                }
                catch (Exception e)
                {
                    HyperVLog.LogWarning("Failed to set availability sets:" + e);
                }
            }
        }

        public override VirtualMachine GetVirtualMachine(string vmId)
        {
            // The SCVMM view of the sets replaces whatever the base read stored; with ScvmmEnabled
            // false that is an empty array.
            var vm = base.GetVirtualMachine(vmId);
            vm.AvailabilitySets = GetVmAvailabilitySets(vm.Name);
            return vm;
        }

        protected override void OnVmCreated(VirtualMachine vm)
        {
            base.OnVmCreated(vm);
            SetHighAvailibility(vm);

            SetAvailibilitySetsForNewVm(vm);
        }

        protected override void OnVmUpdated(VirtualMachine vm, bool isNew)
        {
            base.OnVmUpdated(vm, isNew);

            // New VMs swallow errors, while updates call SetAvailabilitySet directly, so an update
            // failure reaches the caller. Null sets are unknown (GetVmAvailabilitySets gives null
            // when it cannot read them) and leave the VM's sets as they are; an empty list clears them.
            if (isNew)
            {
                SetAvailibilitySetsForNewVm(vm);
            }
            else if (vm.AvailabilitySets != null)
            {
                SetAvailabilitySet(vm.Name, vm.AvailabilitySets);
            }
        }

        void SetHighAvailibility(VirtualMachine vm)
        {
            // Runs only when the HighlyAvailable setting is true; the cluster role is named after
            // the VM, the Cluster parameter is sent only when the Cluster setting is non-empty,
            // and any failure is logged, not thrown.
            if (ProviderSettings.GetBool("HighlyAvailable"))
            {
                try
                {
                    var cmd = new Command("Add-ClusterVirtualMachineRole");
                    cmd.Parameters.Add("Name", vm.Name);
                    cmd.Parameters.Add("VirtualMachine", vm.Name);
                    var cluster = ProviderSettings["Cluster"];
                    if (!string.IsNullOrEmpty(cluster))
                        cmd.Parameters.Add("Cluster", cluster);
                    using (var mng = GetPsManager(vm.VirtualMachineId))
                        mng.Execute(cmd);
                }
                catch (Exception e)
                {
                    HyperVLog.LogWarning("Failed to set high availability:" + e);
                }
            }
        }
    }
}
