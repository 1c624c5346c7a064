/*
 * Creates an Azure AD Domain Services instance and lists existing ones through the Microsoft.AAD
 * provider. CreateDomainService copies its network arguments into instance fields, stops if any
 * domain service already exists, and builds the virtual network and subnets. It then PUTs the
 * domain service, which points at the domain services subnet, and reads the resource back. The
 * fields are the only path into the private CreateOrUpdateVirtualNetwork, so they must be set
 * before it runs, and every call overwrites them.
 */
using TalleRex.Providers.o365.Api.Entities.AzureRestApi;
using TalleRex.Providers.o365.Api.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.Providers.o365.Api
{
    public class AzureRestApiClientDomainServices : AzureRestApiClientBase
    {
        private const string MicrosoftAADProviderNameSpace = "Microsoft.AAD";
        private const string DomainServicesResourceType = "DomainServices";
        /// <summary>
        /// These per-call settings are written by CreateDomainService and read by the private
        /// network builder.
        /// </summary>
        private string _domainServicesSubnetName;
        private string _workloadsSubnetName;
        private string _domainServiceSubnetAddressPrefix;
        private string _workloadSubnetAddressPrefix;
        private string _networkAddressPrefix;

        public AzureRestApiClientDomainServices(string clientId, string clientSecret, string partnerUserName, string partnerPassword, string tenantId, string subscriptionId, string cspApplicationId, string cspApplicationSecret, string refreshToken, bool useRefreshToken) : base(clientId, clientSecret, partnerUserName, partnerPassword, tenantId, subscriptionId, cspApplicationId, cspApplicationSecret, refreshToken, useRefreshToken)
        {
        }

        public DomainService CreateDomainService(string resourceGroupName, string name, string domainName, string locationName, string virtualNetworkName, string networkAddressPrefix, string domainServiceSubnetAddressPrefix, string workloadSubnetAddressPrefix, string domainServicesSubnetName = "DomainServices", string workloadsSubnetName = "Workloads")
        {
            _networkAddressPrefix = networkAddressPrefix;
            _workloadSubnetAddressPrefix = workloadSubnetAddressPrefix;
            _domainServiceSubnetAddressPrefix = domainServiceSubnetAddressPrefix;
            _domainServicesSubnetName = domainServicesSubnetName;
            _workloadsSubnetName = workloadsSubnetName;

            // The check covers the whole subscription, not just resourceGroupName: any existing
            // Microsoft.AAD/DomainServices resource throws ApplicationException before anything is
            // changed.
            if (GetResources("resourceType eq 'Microsoft.AAD/DomainServices'").Any())
            {
                throw new ApplicationException("Domain Service alredy exists in Azure Subscription.");
            }

            CreateOrUpdateVirtualNetwork(resourceGroupName, locationName, virtualNetworkName);

            // SubnetId has to name the subnet made in the network step, so it uses the same
            // resource group, network name and domain services subnet name.
            DomainService newDomainService = new DomainService()
            {
                LocationName = locationName,
                Properties = new DomainServiceProperties()
                {
                    DomainName = domainName,
                    SubnetId = $"/subscriptions/{SubscriptionId}/resourceGroups/{resourceGroupName}/providers/Microsoft.Network/virtualNetworks/{virtualNetworkName}/subnets/{_domainServicesSubnetName}"
                }
            };

            HeaderParameters headers = GetRequiredHeaders();
            var response = Task.Run(async () => await RequestManager.Put($"subscriptions/{SubscriptionId}/resourceGroups/{resourceGroupName}/providers/{MicrosoftAADProviderNameSpace}/{DomainServicesResourceType}/{name}?api-version=2017-06-01", "application/json", headers, newDomainService)).Result;
            // The PUT response goes to WaitOperationFinish before the resource is read back with
            // GetResource.
            WaitOperationFinish(response, 60000);

            return GetResource<DomainService>(resourceGroupName, MicrosoftAADProviderNameSpace, DomainServicesResourceType, name, ApiVersion);
        }

        public DomainService[] GetDomainServies()
        {
            HeaderParameters headers = GetRequiredHeaders();
            // This is a single GET with no NextLink handling, and it returns the array from that
            // one response.
            return Task.Run(async () => await RequestManager.Get<DomainServiceResult>($"subscriptions/{SubscriptionId}/providers/{MicrosoftAADProviderNameSpace}/DomainServices?api-version=2017-06-01", "application/json", headers)).Result.DomainServices;
        }

        private void CreateOrUpdateVirtualNetwork(string resourceGroupName, string locationName, string virtualNetworkName)
        {
            List<Subnet> subnets = new List<Subnet>()
            {
                new Subnet()
                {
                    Name = _domainServicesSubnetName,
                    Properties = new SubnetProperties()
                    {
                        AddressPrefix = _domainServiceSubnetAddressPrefix
                    }
                }
            };

            if (_domainServiceSubnetAddressPrefix != _workloadSubnetAddressPrefix)
            {
                subnets.Add(new Subnet()
                {
                    Name = _workloadsSubnetName,
                    Properties = new SubnetProperties()
                    {
                        AddressPrefix = _workloadSubnetAddressPrefix
                    }
                });
            }

            // The inherited overload takes the network name before the location, which is the
            // reverse of this method's parameter order.
            CreateOrUpdateVirtualNetwork(resourceGroupName, virtualNetworkName, locationName, _networkAddressPrefix, subnets.ToArray());
        }
    }
}
