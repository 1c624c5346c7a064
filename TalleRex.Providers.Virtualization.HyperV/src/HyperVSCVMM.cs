/*
 * Drives Hyper-V through System Center Virtual Machine Manager: most queries and changes open a
 * fresh PowerShell manager built from the ServerName setting and the VirtualMachineManager module
 * name, run SCVMM cmdlets, and dispose it. ScvmmEnabled is forced on and VmmServer to null, so the
 * inherited availability-set code runs its cmdlets without a VMMServer parameter. VM listings map
 * SCVMM objects through MapVmFromVmm and GetStateByVmmState, host choice picks the host with the
 * most available dynamic memory, and network, port-profile and template work is handed to
 * ScvmmkManager. New VMs use SCVMM templates when ScvmmTemplateId is set and the base creation
 * path otherwise.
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
	public class HyperVSCVMM : HyperV2019
	{
		private PowerShellManager CreateScVmmPsManager()
		{
			// The ?. guards a missing ServerName setting; each call builds a new manager, and
			// every caller here disposes it with using.
			return new PowerShellManager(null, ProviderSettings["ServerName"]?.ToString(), new[] { "VirtualMachineManager" });
		}


        public override bool ConnectToScmmServer(string server)
        {
            using (var psManager = new PowerShellManager())
            {
                var cmd = new Command("Get-SCVMMServer", false);
                // A null or empty server name falls back to localhost; the result is true when
                // Get-SCVMMServer returns at least one object.
                cmd.Parameters.Add("ComputerName", string.IsNullOrEmpty(server) ? "localhost" : server);
                var r = psManager.Execute(cmd,false,true);

                return r.Count>0;
            }
        }



        protected override bool ScvmmEnabled => true;

		protected override string VmmServer => null;

		public string PortProfileId => ProviderSettings["PortProfileId"];

		private static VirtualMachineState GetStateByVmmState(string state)
		{
			VirtualMachineState value;
			// Names matching a VirtualMachineState member, ignoring case, map directly; only
			// PowerOff and IncompleteVMConfig are translated by hand, and any other string throws
			// IndexOutOfRangeException with the state as its message.
			if (Enum.TryParse(state, true, out value))
				return value;

		    switch (state)
			{
				case "PowerOff":
					return VirtualMachineState.Off;
				case "IncompleteVMConfig":
					// IncompleteVMConfig maps to the enum's default value rather than to a named
					// state.
					return default(VirtualMachineState);
			}

			throw new IndexOutOfRangeException(state);
		}

		private static VirtualMachine MapVmFromVmm(PowerShellManager mng, PSObject obj)
		{
			var vm = new VirtualMachine();
            
			HyperVLog.LogInfo("create");
		    
			vm.VirtualMachineId = obj.GetProperty("VmId").ToString();
            
			HyperVLog.LogInfo("VirtualMachineId {0}", vm.VirtualMachineId);
            
			vm.Name = obj.GetString("Name");
			HyperVLog.LogInfo("Name {0}", vm.Name);
			vm.State = GetStateByVmmState(obj.GetProperty("VirtualMachineState").ToString());
            HyperVLog.LogInfo("State {0}",vm.State);

			// A missing ReplicationState property gives ReplicationState.None instead of being
			// parsed.
			vm.ReplicationState = obj.GetProperty("ReplicationState") != null ? obj.GetEnum<ReplicationState>("ReplicationState") : ReplicationState.None;
            
			vm.CpuUsage = obj.GetInt("CPUUtilization");
			vm.RamUsage = obj.GetInt("MemoryAssignedMB");
			vm.RamSize = obj.GetInt("Memory");

			vm.Generation = obj.GetInt("Generation");
		    vm.ProcessorCount = obj.GetInt("CPUCount");
		    vm.CreatedDate = obj.GetProperty<DateTime>("CreationTime");
            
			HyperVLog.LogInfo("ReplicationState {0}", vm.ReplicationState);

		    return vm;
		}
        
		public override bool IsInstalled()
		{
			try
			{
				using (var mng = new PowerShellManager())
				{
					// Checks for the VirtualMachineManager module among the listed available
					// modules rather than the Windows version, and any exception counts as not
					// installed.
					var cmd = new Command("Get-Module", false);
					cmd.Parameters.Add("ListAvailable");
					cmd.Parameters.Add("Name", "VirtualMachineManager");

					var r = mng.Execute(cmd, false, true);
                    return r.Count > 0;
				}
			}
            catch (Exception)
            {
                return false;
            }
		}

		public override List<VirtualMachine> GetVirtualMachines()
        {
		    var result = new List<VirtualMachine>();
            using (var mng = CreateScVmmPsManager())
            {
                HyperVLog.LogInfo("Before Get-VM command");
                var r = mng.Execute(new Command("Get-SCVirtualMachine"),false);
                HyperVLog.LogInfo("After Get-VM command");
                foreach (var o in r)
                {
                    // VMs whose StatusString is Missing are left out of the list; every other VM
                    // is mapped.
                    if (o.GetProperty("StatusString").ToString() != "Missing")
                    {
                        result.Add(MapVmFromVmm(mng, o));
                        HyperVLog.LogInfo("- end VM -");
                    }
                }
                HyperVLog.LogInfo("Finish");
            }
            return result;
        }

        public override string[] GetAllServers()
        {
            var list = new List<string>();
            using (var mng = this.CreateScVmmPsManager())
            {
                    
                // Returns every SCVMM host name, unlike GetServers, which returns at most one.
                foreach (var os in mng.Execute(new Command("Get-SCVMHost"), false))
                {
                    list.Add(os.GetProperty("Name").ToString());
                }
            }
            return list.ToArray();
        }


        double GetServerAvailableMemory(string server)
        {
            using (var mng = GetPsManagerByServer(server))
            {                
                var counterName = "\\Hyper-V Dynamic Memory Balancer(System Balancer)\\Available Memory";
                // The counter pipeline is run as script text, since the second Command argument is
                // true; the first sample's CookedValue is returned at once, and no output yields
                // 0.
                foreach (var os in mng.Execute(new Command("Get-Counter -Counter \"" + counterName + "\" | Select-Object -ExpandProperty CounterSamples | Select-Object CookedValue", true),false))
                {
                    return os.GetProperty<double>("CookedValue");
                }
            }
            return 0;
        }

        public override string[] GetServers()
        {
            var servers = new List<string>();
            using (var mng = CreateScVmmPsManager())
            {
                
                foreach (var os in mng.Execute(new Command("Get-SCVMHost"),false))
                {
                    servers.Add(os.GetProperty("Name").ToString());
                }
            }

            // Each host's available memory is queried in parallel and only the host with the most
            // is kept; for hosts A at 2048 and B at 8192 the result is [B], and no hosts gives an
            // empty array.
            return servers
                .AsParallel()
                .Select(server => new
                {
                    Server=server,
                    Memory = GetServerAvailableMemory(server)
                })
                .OrderByDescending(o => o.Memory)
                .Take(1)
                .Select(o=>o.Server)
                .ToArray();
        }
        
		public override string GetVmServer(string vmId)
		{
		    using (var psManager = CreateScVmmPsManager())
		    {
		        string server = null;
                // The lambda lists every SCVMM VM and compares VmId ignoring case; a match stores
                // HostName and returns, a miss calls RefreshAllHosts and throws, so server is set
                // only by a matching attempt.
                Common.Utils.RepeatingRunAttempts(5, 5000,(() =>
                {
                    var r = psManager.Execute(new Command("Get-SCVirtualMachine"),false);

                    foreach (var o in r)
                    {
                        if (!string.Equals(Convert.ToString(o.GetProperty("VmId")), vmId, StringComparison.OrdinalIgnoreCase))
                            continue;
                        server = o.GetProperty("HostName").ToString();
                        return;
                    }

                    RefreshAllHosts();
                    throw new Exception("Can't find sever by VM ID " + vmId);
                }));

                return server;
			}
		}

        void RefreshAllHosts()
        {
            
        }
        
        /// <summary>
        /// Each network call opens its own SCVMM manager, hands it to a new ScvmmkManager and
        /// disposes it when the call returns; subnets are applied together with the PortProfileId
        /// setting.
        /// </summary>
        public override void SetCustomerSubnets(string customer, SubnetVlan[] subnets)
        {
            using (var mng = CreateScVmmPsManager())
				new ScvmmkManager(mng).SetCustomerSubnets(customer, PortProfileId, subnets);
        }

        public override PortProfile[] GetPortProfiles()
        {
            using (var mng = CreateScVmmPsManager())
                return new ScvmmkManager(mng).GetPortProfiles();
        }

        public override void SetVirtualNetwork(string customer, string vmId)
        {
            using (var psManager = CreateScVmmPsManager())
                new ScvmmkManager(psManager).SetVirtualNetwork(customer, vmId);
        }

        public override VirtualNetworkSubnets[] GetVirtualNetworkSubnets()
        {
            using (var psManager = CreateScVmmPsManager())
                return new ScvmmkManager(psManager).GetVirtualNetworkSubnets();
        }

        public override VirtualNetworkSubnets GetVirtualNetworkSubnetsByName(string name)
        {
            using (var psManager = CreateScVmmPsManager())
                return new ScvmmkManager(psManager).GetVirtualNetworkSubnetsByName(name);
        }

        public override ScvmmVmTemplate[] GetScvmmTemplates()
        {
            using(var psManager = CreateScVmmPsManager())
                return new ScvmmkManager(psManager).GetVmTemplates();
        }

        protected override void NewVm(VirtualMachine vm, string server,PowerShellManager psManager)
        {
            // Without a ScvmmTemplateId the base Hyper-V creation path runs with the given
            // manager; otherwise a separate SCVMM manager creates the VM from the template on the
            // given server, and psManager is not used.
            if (string.IsNullOrEmpty(vm.ScvmmTemplateId))
            {
                base.NewVm(vm, server, psManager);
                return;
            }

            using (var psScmm = CreateScVmmPsManager())
                new ScvmmkManager(psScmm).NewVirtualMachine(server,vm);
        }
    }
}
