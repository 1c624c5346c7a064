/*
 * Fetches a tenant's cloud resources (backup vaults, resource locks, network items, DNS, virtual
 * machines, disks) from the enterprise server through typed client calls. Each call builds a route
 * from the class name and a method name with EnviromentHelper.GetUri, posts a payload with
 * SendPostRequestAsync, and checks IsSuccess. On failure it throws the exception built by
 * GetException; on success it returns Data. Most resources come in two forms that share one route
 * and payload: a blocking one that runs the request through AsyncHelpers.RunSync, and an Async one
 * that awaits it. The payload is either the bare itemId or an anonymous object that adds a
 * resource group and a resource name.
 */
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Compute;
using TalleRex.Providers.Base.MicrosoftOnlineServices.DataProtection;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Network;
using TalleRex.Providers.Base.MicrosoftOnlineServices.ResourceManagement;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {

        /// <summary>
        /// Posts the bare itemId as the request body. nameof yields only the short identifier, so
        /// the route is esMicrosoftOnlineServices/GetTenantBackupVaults, and renaming that method
        /// changes the URL the server has to answer.
        /// </summary>
        public async Task<AzureBackupVaultItem[]> GetTenantBackupVaultsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureBackupVaultItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantBackupVaults)}"),
                itemId);
            // A failed response becomes a thrown exception, so a caller never gets back Data from
            // an unsuccessful call.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            // On success Data is handed back exactly as the response holds it, with no further
            // check or copy here.
            return response.Data;
        }

        /// <summary>
        /// Blocking form: AsyncHelpers.RunSync drives the async request until it finishes and hands
        /// back its response wrapper, so the calling thread waits for the whole round trip.
        /// </summary>
        public AzureBackupVaultConfig GetTenantBackupVaultConfig(int itemId, string resourceGroupName, string vaultName)
        {
            // The variable is named vaults but holds a single config response, not a list.
            var vaults = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureBackupVaultConfig>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantBackupVaultConfig)}"),
                        new
                        {
                            itemId,
                            resourceGroupName,
                            vaultName
                        }
                ));

            // The same success check as the async calls, so both forms fail in the same way.
            if (!vaults.IsSuccess)
            {
                throw vaults.GetException();
            }

            return vaults.Data;
        }

        /// <summary>
        /// The route uses nameof(GetTenantBackupVaultConfig), not the Async method's name, so this
        /// and the blocking form reach one server endpoint with an identical payload.
        /// </summary>
        public async Task<AzureBackupVaultConfig> GetTenantBackupVaultConfigAsync(int itemId, string resourceGroupName, string vaultName)
        {
            var response = await SendPostRequestAsync<AzureBackupVaultConfig>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantBackupVaultConfig)}"),
                new
                {
                    itemId,
                    resourceGroupName,
                    vaultName
                });
            // Throws whatever exception GetException builds from the failed response instead of
            // returning a default value.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Returns the resource locks for the item. The body is the bare itemId, with no resource
        /// group or name to narrow the list.
        /// </summary>
        public AzureResourceLockItem[] GetTenantResourceLocks(int itemId)
        {
            var locks = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureResourceLockItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantResourceLocks)}"),
                        itemId
                ));

            // If the request fails, the exception from GetException reaches the caller instead of
            // an empty array.
            if (!locks.IsSuccess)
            {
                throw locks.GetException();
            }

            return locks.Data;
        }

        /// <summary>
        /// The Async twin of GetTenantResourceLocks. It uses the blocking method's name in the
        /// route, so both calls reach the same endpoint.
        /// </summary>
        public async Task<AzureResourceLockItem[]> GetTenantResourceLocksAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureResourceLockItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantResourceLocks)}"),
                itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Lists network security groups for the item. Apart from the route and the element type,
        /// it follows the same RunSync, check and return steps as the other blocking calls.
        /// </summary>
        public AzureNetworkSecurityGroupItem[] GetTenantNetworkSecurityGroups(int itemId)
        {
            var groups = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureNetworkSecurityGroupItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantNetworkSecurityGroups)}"),
                        itemId
                ));

            // A failed response throws here, so the return below only runs when IsSuccess is true.
            if (!groups.IsSuccess)
            {
                throw groups.GetException();
            }

            return groups.Data;
        }

        /// <summary>
        /// Awaits the same request that the blocking form runs through RunSync; the route comes
        /// from the blocking method's name.
        /// </summary>
        public async Task<AzureNetworkSecurityGroupItem[]> GetTenantNetworkSecurityGroupsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureNetworkSecurityGroupItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantNetworkSecurityGroups)}"),
                itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Lists public IP addresses for the item, posting only itemId.
        /// </summary>
        public AzurePublicIpAddressItem[] GetTenantPublicIpAddresses(int itemId)
        {
            var addresses = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzurePublicIpAddressItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantPublicIpAddresses)}"),
                        itemId
                ));

            // Throws on failure, so a null or partial array is never returned for an unsuccessful
            // call.
            if (!addresses.IsSuccess)
            {
                throw addresses.GetException();
            }

            return addresses.Data;
        }

        /// <summary>
        /// The awaiting counterpart of GetTenantPublicIpAddresses, with the same route and body.
        /// </summary>
        public async Task<AzurePublicIpAddressItem[]> GetTenantPublicIpAddressesAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzurePublicIpAddressItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantPublicIpAddresses)}"),
                itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Lists network interfaces for the item. The local name nics is the only place the word
        /// interface is shortened.
        /// </summary>
        public AzureNetworkInterfaceItem[] GetTenantNetworkInterfaces(int itemId)
        {
            var nics = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureNetworkInterfaceItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantNetworkInterfaces)}"),
                        itemId
                ));

            // The failure check comes before the data is read, so Data is only returned from a
            // successful response.
            if (!nics.IsSuccess)
            {
                throw nics.GetException();
            }

            return nics.Data;
        }

        /// <summary>
        /// Async form of the network interface call; the route is built from the blocking method's
        /// name.
        /// </summary>
        public async Task<AzureNetworkInterfaceItem[]> GetTenantNetworkInterfacesAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureNetworkInterfaceItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantNetworkInterfaces)}"),
                itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Lists application gateways for the item with a body of just itemId.
        /// </summary>
        public AzureApplicationGatewayItem[] GetTenantApplicationGateways(int itemId)
        {
            var gateways = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureApplicationGatewayItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantApplicationGateways)}"),
                        itemId
                ));

            // On failure the response's own exception is thrown; no retry or fallback happens
            // here.
            if (!gateways.IsSuccess)
            {
                throw gateways.GetException();
            }

            return gateways.Data;
        }

        /// <summary>
        /// The Async twin of GetTenantApplicationGateways, sharing its route.
        /// </summary>
        public async Task<AzureApplicationGatewayItem[]> GetTenantApplicationGatewaysAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureApplicationGatewayItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantApplicationGateways)}"),
                itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Lists VPN gateways for the item; the steps match the application gateway call except for
        /// the route and the element type.
        /// </summary>
        public AzureVpnGatewayItem[] GetTenantVpnGateways(int itemId)
        {
            var gateways = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureVpnGatewayItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantVpnGateways)}"),
                        itemId
                ));

            // Throws GetException's result when the call fails.
            if (!gateways.IsSuccess)
            {
                throw gateways.GetException();
            }

            return gateways.Data;
        }

        /// <summary>
        /// Async form of the VPN gateway call, with the same endpoint and the same bare itemId
        /// body.
        /// </summary>
        public async Task<AzureVpnGatewayItem[]> GetTenantVpnGatewaysAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureVpnGatewayItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantVpnGateways)}"),
                itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Lists bastion hosts for the item.
        /// </summary>
        public AzureBastionHostItem[] GetTenantBastionHosts(int itemId)
        {
            var hosts = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureBastionHostItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantBastionHosts)}"),
                        itemId
                ));

            // A failed request surfaces as an exception rather than an empty result.
            if (!hosts.IsSuccess)
            {
                throw hosts.GetException();
            }

            return hosts.Data;
        }

        /// <summary>
        /// Awaiting counterpart of GetTenantBackupVaults' sibling calls: the route is built from
        /// GetTenantBastionHosts, so both forms reach one endpoint.
        /// </summary>
        public async Task<AzureBastionHostItem[]> GetTenantBastionHostsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureBastionHostItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantBastionHosts)}"),
                itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Lists DNS zones for the item. Zone names from this list, with their resource groups, are
        /// the inputs GetTenantDnsZoneRecordSets expects.
        /// </summary>
        public AzureDnsZoneItem[] GetTenantDnsZones(int itemId)
        {
            var zones = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureDnsZoneItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantDnsZones)}"),
                        itemId
                ));

            // Throws on an unsuccessful response before Data is touched.
            if (!zones.IsSuccess)
            {
                throw zones.GetException();
            }

            return zones.Data;
        }

        /// <summary>
        /// Async form of the DNS zone list, with the same route and body.
        /// </summary>
        public async Task<AzureDnsZoneItem[]> GetTenantDnsZonesAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureDnsZoneItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantDnsZones)}"),
                itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Fetches the record sets of one zone. The anonymous object carries itemId,
        /// resourceGroupName and zoneName, and its property names follow the parameter names.
        /// </summary>
        public AzureDnsRecordSetItem[] GetTenantDnsZoneRecordSets(int itemId, string resourceGroupName, string zoneName)
        {
            var recordSets = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureDnsRecordSetItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantDnsZoneRecordSets)}"),
                        new
                        {
                            itemId,
                            resourceGroupName,
                            zoneName
                        }
                ));

            // Failure throws here; on success the array of record sets is returned unchanged.
            if (!recordSets.IsSuccess)
            {
                throw recordSets.GetException();
            }

            return recordSets.Data;
        }

        /// <summary>
        /// The Async twin posts an anonymous object with the same three properties to the same
        /// route, so both forms send matching bodies.
        /// </summary>
        public async Task<AzureDnsRecordSetItem[]> GetTenantDnsZoneRecordSetsAsync(int itemId, string resourceGroupName, string zoneName)
        {
            var response = await SendPostRequestAsync<AzureDnsRecordSetItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantDnsZoneRecordSets)}"),
                new
                {
                    itemId,
                    resourceGroupName,
                    zoneName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Lists virtual machines for the item. Names and resource groups from this list are the
        /// inputs GetTenantVirtualMachineExtensions expects.
        /// </summary>
        public AzureVirtualMachineItem[] GetTenantVirtualMachines(int itemId)
        {
            var virtualMachines = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureVirtualMachineItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantVirtualMachines)}"),
                        itemId
                ));

            // A failed call throws the exception from GetException.
            if (!virtualMachines.IsSuccess)
            {
                throw virtualMachines.GetException();
            }

            return virtualMachines.Data;
        }

        /// <summary>
        /// Async form of the virtual machine list, with the same route and body.
        /// </summary>
        public async Task<AzureVirtualMachineItem[]> GetTenantVirtualMachinesAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureVirtualMachineItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantVirtualMachines)}"),
                itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Fetches the extensions of one virtual machine. The body carries itemId,
        /// resourceGroupName and vmName, and those property names come from the parameters.
        /// </summary>
        public AzureVmExtensionItem[] GetTenantVirtualMachineExtensions(int itemId, string resourceGroupName, string vmName)
        {
            var extensions = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureVmExtensionItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantVirtualMachineExtensions)}"),
                        new
                        {
                            itemId,
                            resourceGroupName,
                            vmName
                        }
                ));

            // Throws on failure, so the extension array is only returned from a successful
            // response.
            if (!extensions.IsSuccess)
            {
                throw extensions.GetException();
            }

            return extensions.Data;
        }

        /// <summary>
        /// The awaiting counterpart posts the same three-property object to the endpoint named
        /// after the blocking method.
        /// </summary>
        public async Task<AzureVmExtensionItem[]> GetTenantVirtualMachineExtensionsAsync(int itemId, string resourceGroupName, string vmName)
        {
            var response = await SendPostRequestAsync<AzureVmExtensionItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantVirtualMachineExtensions)}"),
                new
                {
                    itemId,
                    resourceGroupName,
                    vmName
                });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }

        /// <summary>
        /// Lists managed disks for the item, posting only itemId.
        /// </summary>
        public AzureManagedDiskItem[] GetTenantManagedDisks(int itemId)
        {
            var disks = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<AzureManagedDiskItem[]>(
                    EnviromentHelper.GetUri(
                        $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantManagedDisks)}"),
                        itemId
                ));

            // An unsuccessful response throws rather than returning its Data.
            if (!disks.IsSuccess)
            {
                throw disks.GetException();
            }

            return disks.Data;
        }

        /// <summary>
        /// Async form of the managed disk list; the route comes from GetTenantManagedDisks, so it
        /// shares the endpoint with the blocking call.
        /// </summary>
        public async Task<AzureManagedDiskItem[]> GetTenantManagedDisksAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureManagedDiskItem[]>(
                EnviromentHelper.GetUri(
                $"{nameof(esMicrosoftOnlineServices)}/{nameof(GetTenantManagedDisks)}"),
                itemId);
            // The same failure rule as every other call here: throw GetException's result,
            // otherwise return Data.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }

            return response.Data;
        }
    }
}
