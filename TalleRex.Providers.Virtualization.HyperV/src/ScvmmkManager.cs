/*
 * Manages per-customer networking and virtual machines through a command executor built on a
 * PowerShell manager. Each customer name maps to a logical network and a VM network of the same
 * name, plus a logical network definition with a "_0" suffix. SetCustomerSubnets creates or
 * updates these objects and adds a new definition to a native uplink port profile. Passing an
 * empty subnet list removes them instead. SetVirtualNetwork connects a VM's adapter to the
 * customer's VM network, while the other methods read definitions, port profiles and templates
 * back as plain objects or create a VM on a host.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using TalleRex.Providers.Common;

namespace TalleRex.Providers.Virtualization.HyperV
{
    public class ScvmmkManager
    {
        private readonly ScvmmCommandsExecutor _cmd;
        /// <summary>
        /// Host group name used to scope every newly created logical network definition.
        /// </summary>
        private const string AllHosts = "All Hosts"; 
        private string GetLogicalNetworkName(string customer)
        {
            return customer;
        }        
        private string GetVmNetworkName(string customer)
        {
            return customer;
        }        
        /// <summary>
        /// Appends "_0" to the customer name, so "acme" gives "acme_0";
        /// GetVirtualNetworkSubnetsByName relies on the same rule.
        /// </summary>
        private string GetLogicalNetworkDefinitionName(string customer)
        {
            return customer + "_0";
        }
        public ScvmmkManager(PowerShellManager psManager)
        {
            _cmd = new ScvmmCommandsExecutor(psManager);
        }
        /// <summary>
        /// Removes objects in dependency order: first the VM network, then the definition after it
        /// is taken off the port profile, and last the logical network. Any step whose object is
        /// not found is skipped, so a second call does nothing further.
        /// </summary>
        private void RemoveCustomerNetworks(string portProfileId, string customer)
        {
            var logicalNetworkName = GetLogicalNetworkName(customer);
            var logicalNetworkDifinitionName = GetLogicalNetworkDefinitionName(customer);
            var vmNetworkName = GetVmNetworkName(customer);
            var vmNetwork = _cmd.GetVMNetwork(vmNetworkName);
            if (vmNetwork != null)
            {
                _cmd.RemoveVMNetwork(vmNetwork);
            }
            var logicalNetworkDefinition = _cmd.GetLogicalNetworkDefinition(logicalNetworkDifinitionName);
            if (logicalNetworkDefinition != null)
            {
                // Passes null as the definition to add and this definition as the one to remove
                // from the uplink profile, before the definition is deleted.
                _cmd.SetNativeUplinkPortProfile(_cmd.GetNativeUplinkPortProfile(portProfileId), null, logicalNetworkDefinition);
                _cmd.RemoveLogicalNetworkDefinition(logicalNetworkDefinition);
            }
            var logicalNetwork = _cmd.GetLogicalNetwork(logicalNetworkName);
            if (logicalNetwork != null)
            {
                _cmd.RemoveLogicalNetwork(logicalNetwork);
            }
        }
        /// <summary>
        /// A null subnet array or an empty port profile id leaves everything unchanged, and an
        /// empty array tears the customer's networks down. Otherwise each missing object is created
        /// and existing ones are reused.
        /// </summary>
        public void SetCustomerSubnets(string customer, string portProfileId, SubnetVlan[] subnets)
        {
            if (string.IsNullOrEmpty(portProfileId) || subnets == null)
            {
                return;
            }
            if (subnets.Length == 0)
            {
                RemoveCustomerNetworks(portProfileId, customer);
                return;
            }
            var logicalNetworkName = GetLogicalNetworkName(customer);
            var logicalNetworkDifinitionName = GetLogicalNetworkDefinitionName(customer);
            var vmNetworkName = GetVmNetworkName(customer);
            var logicalNetwork = _cmd.GetLogicalNetwork(logicalNetworkName);
            if (logicalNetwork == null)
            {
                logicalNetwork = _cmd.NewLogicalNetwork(logicalNetworkName);
            }
            var logicalNetworkDefinition = _cmd.GetLogicalNetworkDefinition(logicalNetworkDifinitionName);
            // A new definition gets all subnets, the host group and a place on the uplink profile.
            // An existing definition only has its subnet list replaced, and its profile membership
            // is not touched.
            if (logicalNetworkDefinition == null)
            {
                logicalNetworkDefinition = _cmd.NewLogicalNetworkDefinition(logicalNetworkDifinitionName, logicalNetwork,
                    subnets.Select(o => _cmd.NewSubnetVLan(o.Subnet, o.Vlan)).ToList(),
                    new[] { _cmd.GetHostGroup(AllHosts) }.ToList());
                _cmd.SetNativeUplinkPortProfile(_cmd.GetNativeUplinkPortProfile(portProfileId),
                    logicalNetworkDefinition, null);
            }
            else
            {
                _cmd.SetLogicalNetworkDefinition(logicalNetworkDefinition, subnets.Select(o => _cmd.NewSubnetVLan(o.Subnet, o.Vlan)).ToList());
            }
            // The VM network is created once, bound to the logical network, and later calls leave
            // it as is.
            var vmNetwork = _cmd.GetVMNetwork(vmNetworkName);
            if (vmNetwork == null)
            {
                _cmd.NewVMNetwork(vmNetworkName, logicalNetwork);
            }
        }        

        public PortProfile[] GetPortProfiles()
        {
            return _cmd.GetNativeUplinkPortProfiles();
        }
        /// <summary>
        /// Does nothing if the customer's VM network is missing. Otherwise it attaches the VM's
        /// adapter to that network, first creating an adapter if the VM has none.
        /// </summary>
        public void SetVirtualNetwork(string customer, string vmId)
        {
            var vmNetworkName = GetVmNetworkName(customer);
            var vmNetwork = _cmd.GetVMNetwork(vmNetworkName);
            var vm = _cmd.GetVirtualMachine(vmId);
            var networkAdapter = _cmd.GetVirtualNetworkAdapter(vm);
            if (vmNetwork != null)
            {
                if (networkAdapter == null)
                {
                    networkAdapter = _cmd.NewVirtualNetworkAdapter(vm);
                }
                _cmd.SetVirtualNetworkAdapter(networkAdapter, vmNetwork);
            }

        }
        
        public VirtualNetworkSubnets[] GetVirtualNetworkSubnets()
        {
            List<VirtualNetworkSubnets> result = new List<VirtualNetworkSubnets>();
            foreach (PSObject item in _cmd.GetLogicalNetworkDefinitions())
            {
                result.Add(GetVirtualNetworkSubnetsByPsObject(item));
            }
            return result.ToArray();
        }

        public VirtualNetworkSubnets GetVirtualNetworkSubnetsByName(string name)
        {
            // Takes the customer name and adds the definition suffix itself before the lookup.
            return GetVirtualNetworkSubnetsByPsObject(_cmd.GetLogicalNetworkDefinition(GetLogicalNetworkDefinitionName(name)));
        }
        /// <summary>
        /// Reads the LogicalNetwork name and each SubnetVLans entry's VLanID and Subnet through
        /// dynamic access, so these property names must match what the command returns.
        /// </summary>
        private static VirtualNetworkSubnets GetVirtualNetworkSubnetsByPsObject(PSObject item)
        {
            VirtualNetworkSubnets definition = new VirtualNetworkSubnets();
            definition.Name = item.GetProperty<dynamic>("LogicalNetwork").Name;
            definition.Subnets = ((IEnumerable<dynamic>)item.GetProperty("SubnetVLans")).Select(o => new SubnetVlan
            {
                Vlan = o.VLanID,
                Subnet = o.Subnet
            }).ToList();
            return definition;
        }
        public ScvmmVmTemplate[] GetVmTemplates()
        {
            return _cmd.GetVmTemplates().Select(o=> new ScvmmVmTemplate()
            {
                Id = o.GetProperty("ID").ToString(),
                Name = o.GetProperty("Name").ToString(),
            }).ToArray();
        }
        public void NewVirtualMachine(string server, VirtualMachine vm)
        {
            // Places the new VM at the host's last configured VM path and uses the template looked
            // up by the VM's template id.
            string[] vmPaths = (_cmd.GetVmHost(server).GetProperty("VMPaths")) as string[];
            _cmd.NewVirtualMachine(server, vm.Name, vmPaths.LastOrDefault(),_cmd.GetVmTemplate(vm.ScvmmTemplateId));
        }
    }
}
