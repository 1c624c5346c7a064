/*
 * Wraps a set of remote operations as async methods: federation domains, Azure AD domain services,
 * Azure location and resource queries, distribution group membership and OMS workspace keys. Each
 * method packs its arguments into an object array in parameter order, passes that array with an
 * operation name string to InvokeTaskAsync, and awaits the returned object array. Methods that
 * return a value cast element zero of that array to their declared type, while the others ignore
 * the array. The methods share no state in this part of the class and need no call order.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web.Services;
using TalleRex.Core.Web;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Common.Enums;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract
    {
        public async Task<FederationDomain[]> AddFederationDomainAsync(OrganizationO365Settings o365Settings, string domainName)
        {
            // Arguments travel by position, so the array order must stay the same as the remote
            // operation's parameter order; swapping o365Settings and domainName would send each
            // value to the wrong parameter.
            object[] fInvokeResults = await InvokeTaskAsync("AddFederationDomain", new object[]
            {
                o365Settings,
                domainName
            });
            // This is a direct cast. A null element yields null, an element of another type throws
            // InvalidCastException, and an empty reply array throws IndexOutOfRangeException.
            return (FederationDomain[])fInvokeResults[0];
        }
 
        public async Task<FederationDomain[]> RemoveFederationDomainAsync(OrganizationO365Settings o365Settings, FederationDomain domain)
        {
            object[] fInvokeResults = await InvokeTaskAsync("RemoveFederationDomain", new object[]
            {
                o365Settings,
                domain
            });
            return (FederationDomain[])fInvokeResults[0];
        }
 
        public async Task<FederationDomain[]> ChangeFederationDomainAsync(OrganizationO365Settings o365Settings, string domainOld, string domainNew, DomainStatus status)
        {
            // The DomainStatus value is boxed into the object array alongside the two domain name
            // strings.
            object[] fInvokeResults = await InvokeTaskAsync("ChangeFederationDomain", new object[]
            {
                o365Settings,
                domainOld,
                domainNew,
                status
            });
            return (FederationDomain[])fInvokeResults[0];
        }
 
        public async Task CreateAzureADDomainServiceAsync(OrganizationO365Settings o365Settings, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string workloadSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            // All ten values go as separate positional elements, so adding or reordering a
            // parameter means changing this array to match. The result array is never read, so
            // awaiting only waits for the call to finish and lets any exception from the call
            // reach the caller.
            object[] fInvokeResults = await InvokeTaskAsync("CreateAzureADDomainService", new object[]
            {
                o365Settings,
                azureLocation,
                managedDomain,
                resourceGroupName,
                virtualNetworkName,
                virtualNetworkAddressSpace,
                domainServiceSubnetName,
                workloadSubnetName,
                domainServiceSubnetAddressRange,
                workloadSubnetAddressRange
            });
        }
 
        public async Task UpdateDistributionGroupMembersAsync(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineAccount[] members, UpdateType updateType)
        {
            // Unlike the other methods, this one sends ExchangeOnlineCredentials rather than
            // OrganizationO365Settings. The members array is sent as a single element, not spread
            // into the outer array.
            object[] fInvokeResults = await InvokeTaskAsync("UpdateDistributionGroupMembers", new object[]
            {
                credentials,
                identity,
                members,
                updateType
            });
        }
 
        public async Task RemoveAzureADDomainServiceAsync(OrganizationO365Settings o365Settings, bool removeVirtualNetworkAndResourceGroup)
        {
            // The bool flag is boxed as the second positional element, and the reply is discarded.
            object[] fInvokeResults = await InvokeTaskAsync("RemoveAzureADDomainService", new object[]
            {
                o365Settings,
                removeVirtualNetworkAndResourceGroup
            });
        }
 
        public async Task<AzureLocation[]> GetAzureDomainServiceLocationsAsync(OrganizationO365Settings o365Settings)
        {
            object[] fInvokeResults = await InvokeTaskAsync("GetAzureDomainServiceLocations", new object[]
            {
                o365Settings
            });
            return (AzureLocation[])fInvokeResults[0];
        }
 
        public async Task<AzureLocation[]> GetAzureLocationsForResourceTypeAsync(OrganizationO365Settings o365Settings, string providerNameSpace, string resourceTypeName)
        {
            // The namespace and type name strings are passed through unchanged, with no empty or
            // null check before the call.
            object[] fInvokeResults = await InvokeTaskAsync("GetAzureLocationsForResourceType", new object[]
            {
                o365Settings,
                providerNameSpace,
                resourceTypeName
            }); 
            return (AzureLocation[])fInvokeResults[0];
        }
        public async Task<AzureResourceGroup[]> GetAzureResourceGroupsAsync(OrganizationO365Settings o365Settings)
        {
            object[] fInvokeResults = await InvokeTaskAsync("GetAzureResourceGroups", new object[]
            {
                o365Settings
            }); 
            return (AzureResourceGroup[])fInvokeResults[0];
        }
 
        public async Task<AzureVirtualNetwork[]> GetAzureVirtualNetworksAsync(OrganizationO365Settings o365Settings, string resourceGroupName)
        {
            object[] fInvokeResults = await InvokeTaskAsync("GetAzureVirtualNetworks", new object[]
            {
                o365Settings,
                resourceGroupName
            }); 
            return (AzureVirtualNetwork[])fInvokeResults[0];
        }
 
        public async Task<AzureResource> GetAzureADDomainServiceAsync(OrganizationO365Settings o365Settings)
        {
            // The result is cast to a single AzureResource rather than an array, so a null first
            // element comes back as null.
            object[] fInvokeResults = await InvokeTaskAsync("GetAzureADDomainService", new object[]
            {
                o365Settings
            }); 
            return (AzureResource)fInvokeResults[0];
        }
 
        public async Task<AzureOmsWorkspaceSharedKeys> GetAzureOmsWorkspaceKeysAsync(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName)
        {
            // The reply's first element is cast straight to AzureOmsWorkspaceSharedKeys with no
            // further handling of its contents.
            object[] fInvokeResults = await InvokeTaskAsync("GetAzureOmsWorkspaceKeys", new object[]
            {
                o365Settings,
                resourceGroupName,
                workspaceName
            }); 
            return (AzureOmsWorkspaceSharedKeys)fInvokeResults[0];
        }
    }
}
