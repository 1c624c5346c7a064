/*
 * Wraps single SCVMM cmdlets for logical networks, network definitions, subnet VLANs, host groups,
 * uplink port profiles, VM networks, network adapters, templates, VMs and hosts, all run through
 * one PowerShellManager supplied by the caller. The executor neither creates nor disposes that
 * manager, so it is usable only while the caller keeps the manager open. Most methods return the
 * first PSObject the cmdlet emits, or null when it emits none. These objects can be passed back as
 * parameters of other calls here, such as a logical network into NewLogicalNetworkDefinition or a
 * definition into SetNativeUplinkPortProfile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.Virtualization.HyperV
{
	public class ScvmmCommandsExecutor
	{
		private readonly PowerShellManager _psManager;

		public ScvmmCommandsExecutor(PowerShellManager psManager)
		{
			_psManager = psManager;
		}

		public PSObject GetLogicalNetwork(string name)
		{
			var cmd = new Command("Get-SCLogicalNetwork");
			cmd.Parameters.Add("Name", name);

			return _psManager.Execute(cmd).FirstOrDefault();
		}
		public PSObject NewLogicalNetwork(string name)
		{
			var cmd = new Command("New-SCLogicalNetwork");
			cmd.Parameters.Add("Name", name);
			// Isolation per definition is turned on, while network virtualization, GRE and private
			// VLAN are all turned off.
			cmd.Parameters.Add("LogicalNetworkDefinitionIsolation", true);
			cmd.Parameters.Add("EnableNetworkVirtualization", false);
			cmd.Parameters.Add("UseGRE", false);
			cmd.Parameters.Add("IsPVLAN", false);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject GetHostGroup(string name)
		{
			var cmd = new Command("Get-SCVMHostGroup");
			cmd.Parameters.Add("Name", name);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject NewSubnetVLan(string subnet, int vlan)
		{
			var cmd = new Command("New-SCSubnetVLan");
			cmd.Parameters.Add("Subnet", subnet);
			cmd.Parameters.Add("VLanID", vlan);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject GetLogicalNetworkDefinition(string name)
		{
			var cmd = new Command("Get-SCLogicalNetworkDefinition");
			cmd.Parameters.Add("Name", name);

			return _psManager.Execute(cmd).FirstOrDefault();
		}
		/// <summary>
		/// Subnet VLANs and host groups go in as collections, so one definition can cover several
		/// of each, such as objects from NewSubnetVLan and GetHostGroup.
		/// </summary>
		public PSObject NewLogicalNetworkDefinition(string name, PSObject logicalNetwork, ICollection<PSObject> subnetVlan, ICollection<PSObject> hostGroup)
		{
			var cmd = new Command("New-SCLogicalNetworkDefinition");
			cmd.Parameters.Add("Name", name);
			cmd.Parameters.Add("LogicalNetwork", logicalNetwork);
			cmd.Parameters.Add("SubnetVLan", subnetVlan);
			cmd.Parameters.Add("VMHostGroup", hostGroup);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		/// <summary>
		/// Sends the given subnet VLAN collection for an existing definition object, such as one
		/// from GetLogicalNetworkDefinition.
		/// </summary>
		public PSObject SetLogicalNetworkDefinition(PSObject networkDefinition, ICollection<PSObject> subnetVlan)
		{
			var cmd = new Command("Set-SCLogicalNetworkDefinition");
			cmd.Parameters.Add("LogicalnetworkDefinition", networkDefinition);
			cmd.Parameters.Add("SubnetVLan", subnetVlan);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject RemoveLogicalNetworkDefinition(PSObject networkDefinition)
		{
			var cmd = new Command("Remove-SCLogicalNetworkDefinition");
			cmd.Parameters.Add("LogicalnetworkDefinition", networkDefinition);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject RemoveLogicalNetwork(PSObject network)
		{
			var cmd = new Command("Remove-SCLogicalNetwork");
			cmd.Parameters.Add("LogicalNetwork", network);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PortProfile[] GetNativeUplinkPortProfiles()
		{
			var cmd = new Command("Get-SCNativeUplinkPortProfile");
			// Lists every native uplink port profile as a PortProfile with Id and Name copied as
			// text, without keeping the PSObjects.
			return _psManager.Execute(cmd).Select(o => new PortProfile { Id = o.GetProperty("Id").ToString(), Name = o.GetProperty("Name").ToString() }).ToArray();
		}

		public PSObject GetNativeUplinkPortProfile(string id)
		{
			var cmd = new Command("Get-SCNativeUplinkPortProfile");
			cmd.Parameters.Add("Id", id);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject SetNativeUplinkPortProfile(PSObject portProfile, PSObject addNetworkDefinition, PSObject removeNetworkDefinition)
		{
			var cmd = new Command("Set-SCNativeUplinkPortProfile");
			cmd.Parameters.Add("NativeUplinkPortProfile", portProfile);
			// Either definition may be null, and its parameter is then left off; with both null
			// only the profile is passed.
			if (addNetworkDefinition != null)
				cmd.Parameters.Add("AddLogicalNetworkDefinition", addNetworkDefinition);
			if (removeNetworkDefinition != null)
				cmd.Parameters.Add("RemoveLogicalNetworkDefinition", removeNetworkDefinition);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject GetVMNetwork(string name)
		{
			var cmd = new Command("Get-SCVMNetwork");
			cmd.Parameters.Add("Name", name);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject NewVMNetwork(string name, PSObject logicalNetwork)
		{
			var cmd = new Command("New-SCVMNetwork");
			// AutoCreateSubnet is sent as a switch with no value, and the description is always
			// empty.
			cmd.Parameters.Add("AutoCreateSubnet");
			cmd.Parameters.Add("Name", name);
			cmd.Parameters.Add("LogicalNetwork", logicalNetwork);
			cmd.Parameters.Add("Description", string.Empty);
			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject RemoveVMNetwork(PSObject network)
		{
			var cmd = new Command("Remove-SCVMNetwork");
			cmd.Parameters.Add("VMNetwork", network);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject GetVirtualMachine(string vmId)
		{
			var cmd = new Command("Get-SCVirtualMachine");
			
			// No filter is sent to the cmdlet: all VMs are fetched, and the first whose VmId
			// matches vmId ignoring case is returned, or null.
			return _psManager.Execute(cmd).FirstOrDefault(o => string.Equals(Convert.ToString(o.GetProperty("VmId")), vmId, StringComparison.OrdinalIgnoreCase));
		}

		public PSObject GetVirtualNetworkAdapter(PSObject vm)
		{
			var cmd = new Command("Get-SCVirtualNetworkAdapter");
			cmd.Parameters.Add("VM", vm);

			// Only the VM's first adapter is returned, or null when it has none.
			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject NewVirtualNetworkAdapter(PSObject vm)
		{
			var cmd = new Command("New-SCVirtualNetworkAdapter");
			cmd.Parameters.Add("VM", vm);
			
			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject SetVirtualNetworkAdapter(PSObject adapter, PSObject vmNetwork)
		{
			var cmd = new Command("Set-SCVirtualNetworkAdapter");
			cmd.Parameters.Add("VirtualNetworkAdapter", adapter);
			cmd.Parameters.Add("VMNetwork", vmNetwork);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public PSObject[] GetLogicalNetworkDefinitions()
		{
			var cmd = new Command("Get-SCLogicalNetworkDefinition");

			// Unlike the single-object getters, this returns every object the cmdlet emits, or an
			// empty array.
			return _psManager.Execute(cmd).ToArray();
		}

		public PSObject[] GetVmTemplates()
		{
			var cmd = new Command("Get-SCVMTemplate");

			return _psManager.Execute(cmd).ToArray();
		}

		public PSObject GetVmTemplate(string id)
		{
			var cmd = new Command("Get-SCVMTemplate");
			cmd.Parameters.Add("ID", id);

			return _psManager.Execute(cmd).FirstOrDefault();
		}

		public void NewVirtualMachine(string server, string name, string path, PSObject vmTemplate)
		{
			var cmd = new Command("New-SCVirtualMachine");
			cmd.Parameters.Add("VMHost", server);
			cmd.Parameters.Add("Name", name);
			cmd.Parameters.Add("Path", path);
			cmd.Parameters.Add("VMTemplate", vmTemplate);
			
			// Any output of New-SCVirtualMachine is discarded, so callers get nothing back from
			// the creation.
			_psManager.Execute(cmd);
		}

        public PSObject GetVmHost(string computerName)
        {
            var cmd = new Command("Get-SCVMHost");
            // Looks the host up by ComputerName and returns the first match, or null.
            cmd.Parameters.Add("ComputerName", computerName);

            return _psManager.Execute(cmd).FirstOrDefault();
        }
    }
}
