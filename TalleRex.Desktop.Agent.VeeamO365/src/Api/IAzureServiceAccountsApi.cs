using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using TalleRex.Desktop.Agent.VeeamO365.Client;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public interface IAzureServiceAccountsApi : IApiAccessor
    {
        #region Synchronous Operations
        /// <summary>
        /// Adds an Azure service account Creates an Azure service account entry.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Service account parameters</param>
        /// <returns>RESTServiceAccountInfo</returns>
        RESTServiceAccountInfo AzureServiceAccountsAdd(RESTServiceAccountCreationData body);

        /// <summary>
        /// Adds an Azure service account Creates an Azure service account entry.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Service account parameters</param>
        /// <returns>ApiResponse of RESTServiceAccountInfo</returns>
        ApiResponse<RESTServiceAccountInfo> AzureServiceAccountsAddWithHttpInfo(RESTServiceAccountCreationData body);
        /// <summary>
        /// Removes Azure service account from database Removes an Azure service account from the Veeam Backup for Microsoft 365 configuration database.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Service account identifier</param>
        /// <returns></returns>
        void AzureServiceAccountsDelete(Guid? id);

        /// <summary>
        /// Removes Azure service account from database Removes an Azure service account from the Veeam Backup for Microsoft 365 configuration database.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Service account identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> AzureServiceAccountsDeleteWithHttpInfo(Guid? id);
        /// <summary>
        /// Gets all Azure service accounts Returns an array of Azure service accounts added to Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="displayName">Azure service account display name (optional)</param>
        /// <param name="description">Azure service account description (optional)</param>
        /// <returns>List&lt;RESTServiceAccountInfo&gt;</returns>
        List<RESTServiceAccountInfo> AzureServiceAccountsGet(string displayName = null, string description = null);

        /// <summary>
        /// Gets all Azure service accounts Returns an array of Azure service accounts added to Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="displayName">Azure service account display name (optional)</param>
        /// <param name="description">Azure service account description (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTServiceAccountInfo&gt;</returns>
        ApiResponse<List<RESTServiceAccountInfo>> AzureServiceAccountsGetWithHttpInfo(string displayName = null, string description = null);
        /// <summary>
        /// Gets Azure service account by ID Returns an Azure service accounts added to Veeam Backup for Microsoft 365 by its identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Service account identifier</param>
        /// <returns>RESTServiceAccountInfo</returns>
        RESTServiceAccountInfo AzureServiceAccountsGetById(Guid? id);

        /// <summary>
        /// Gets Azure service account by ID Returns an Azure service accounts added to Veeam Backup for Microsoft 365 by its identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Service account identifier</param>
        /// <returns>ApiResponse of RESTServiceAccountInfo</returns>
        ApiResponse<RESTServiceAccountInfo> AzureServiceAccountsGetByIdWithHttpInfo(Guid? id);
        /// <summary>
        /// Gets device code Gets a device code information required for Veeam Backup for Microsoft 365 to authenticate an Azure account.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Parameters</param>
        /// <returns>RESTDeviceCodeInfo</returns>
        RESTDeviceCodeInfo AzureServiceAccountsGetDeviceCode(RESTDeviceCodeInfoRequest body);

        /// <summary>
        /// Gets device code Gets a device code information required for Veeam Backup for Microsoft 365 to authenticate an Azure account.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Parameters</param>
        /// <returns>ApiResponse of RESTDeviceCodeInfo</returns>
        ApiResponse<RESTDeviceCodeInfo> AzureServiceAccountsGetDeviceCodeWithHttpInfo(RESTDeviceCodeInfoRequest body);
        /// <summary>
        /// Gets Azure location by name Returns an Azure location by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <returns>RESTAzureLocation</returns>
        RESTAzureLocation AzureServiceAccountsGetLocationByName(Guid? serviceAccountId, string subscriptionId, string locationName);

        /// <summary>
        /// Gets Azure location by name Returns an Azure location by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <returns>ApiResponse of RESTAzureLocation</returns>
        ApiResponse<RESTAzureLocation> AzureServiceAccountsGetLocationByNameWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string locationName);
        /// <summary>
        /// Gets all Azure locations Returns an array of supported Azure locations.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <returns>List&lt;RESTAzureLocation&gt;</returns>
        List<RESTAzureLocation> AzureServiceAccountsGetLocations(Guid? serviceAccountId, string subscriptionId);

        /// <summary>
        /// Gets all Azure locations Returns an array of supported Azure locations.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <returns>ApiResponse of List&lt;RESTAzureLocation&gt;</returns>
        ApiResponse<List<RESTAzureLocation>> AzureServiceAccountsGetLocationsWithHttpInfo(Guid? serviceAccountId, string subscriptionId);
        /// <summary>
        /// Gets Azure resource group by name Returns an Azure resource group by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <returns>RESTAzureResourceGroup</returns>
        RESTAzureResourceGroup AzureServiceAccountsGetResourceGroupByName(Guid? serviceAccountId, string subscriptionId, string resourceGroupName);

        /// <summary>
        /// Gets Azure resource group by name Returns an Azure resource group by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <returns>ApiResponse of RESTAzureResourceGroup</returns>
        ApiResponse<RESTAzureResourceGroup> AzureServiceAccountsGetResourceGroupByNameWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName);
        /// <summary>
        /// Gets all Azure resource groups Returns an array of Azure resource groups.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name (optional)</param>
        /// <returns>List&lt;RESTAzureResourceGroup&gt;</returns>
        List<RESTAzureResourceGroup> AzureServiceAccountsGetResourceGroups(Guid? serviceAccountId, string subscriptionId, string locationName = null);

        /// <summary>
        /// Gets all Azure resource groups Returns an array of Azure resource groups.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAzureResourceGroup&gt;</returns>
        ApiResponse<List<RESTAzureResourceGroup>> AzureServiceAccountsGetResourceGroupsWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string locationName = null);
        /// <summary>
        /// Gets Azure subnet by name Returns an Azure subnet by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <param name="subnetName">Subnet name</param>
        /// <returns>RESTAzureSubnet</returns>
        RESTAzureSubnet AzureServiceAccountsGetSubnetByName(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName, string subnetName);

        /// <summary>
        /// Gets Azure subnet by name Returns an Azure subnet by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <param name="subnetName">Subnet name</param>
        /// <returns>ApiResponse of RESTAzureSubnet</returns>
        ApiResponse<RESTAzureSubnet> AzureServiceAccountsGetSubnetByNameWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName, string subnetName);
        /// <summary>
        /// Gets subnets Returns an array of Azure subnets.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <returns>List&lt;RESTAzureSubnet&gt;</returns>
        List<RESTAzureSubnet> AzureServiceAccountsGetSubnets(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName);

        /// <summary>
        /// Gets subnets Returns an array of Azure subnets.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <returns>ApiResponse of List&lt;RESTAzureSubnet&gt;</returns>
        ApiResponse<List<RESTAzureSubnet>> AzureServiceAccountsGetSubnetsWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName);
        /// <summary>
        /// Gets Azure subscription by ID Returns an Azure subscription by its identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <returns>RESTAzureSubscription</returns>
        RESTAzureSubscription AzureServiceAccountsGetSubscriptionById(Guid? serviceAccountId, string subscriptionId);

        /// <summary>
        /// Gets Azure subscription by ID Returns an Azure subscription by its identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <returns>ApiResponse of RESTAzureSubscription</returns>
        ApiResponse<RESTAzureSubscription> AzureServiceAccountsGetSubscriptionByIdWithHttpInfo(Guid? serviceAccountId, string subscriptionId);
        /// <summary>
        /// Gets subscriptions Returns an array of Azure subscriptions.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionName">Azure subscription name (optional)</param>
        /// <returns>List&lt;RESTAzureSubscription&gt;</returns>
        List<RESTAzureSubscription> AzureServiceAccountsGetSubscriptions(Guid? serviceAccountId, string subscriptionName = null);

        /// <summary>
        /// Gets subscriptions Returns an array of Azure subscriptions.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionName">Azure subscription name (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAzureSubscription&gt;</returns>
        ApiResponse<List<RESTAzureSubscription>> AzureServiceAccountsGetSubscriptionsWithHttpInfo(Guid? serviceAccountId, string subscriptionName = null);
        /// <summary>
        /// Gets Azure virtual machine size by name Returns an Azure virtual machine size by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <param name="vmSizeName">Virtual machine size name</param>
        /// <returns>RESTAzureVirtualMachineSize</returns>
        RESTAzureVirtualMachineSize AzureServiceAccountsGetVirtualMachineSizeByName(Guid? serviceAccountId, string subscriptionId, string locationName, string vmSizeName);

        /// <summary>
        /// Gets Azure virtual machine size by name Returns an Azure virtual machine size by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <param name="vmSizeName">Virtual machine size name</param>
        /// <returns>ApiResponse of RESTAzureVirtualMachineSize</returns>
        ApiResponse<RESTAzureVirtualMachineSize> AzureServiceAccountsGetVirtualMachineSizeByNameWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string locationName, string vmSizeName);
        /// <summary>
        /// Gets all Azure virtual machine sizes Returns an array of Azure virtual machine sizes.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <returns>List&lt;RESTAzureVirtualMachineSize&gt;</returns>
        List<RESTAzureVirtualMachineSize> AzureServiceAccountsGetVirtualMachineSizes(Guid? serviceAccountId, string subscriptionId, string locationName);

        /// <summary>
        /// Gets all Azure virtual machine sizes Returns an array of Azure virtual machine sizes.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <returns>ApiResponse of List&lt;RESTAzureVirtualMachineSize&gt;</returns>
        ApiResponse<List<RESTAzureVirtualMachineSize>> AzureServiceAccountsGetVirtualMachineSizesWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string locationName);
        /// <summary>
        /// Gets Azure virtual network by name Returns an Azure virtual network by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <returns>RESTAzureVirtualNetwork</returns>
        RESTAzureVirtualNetwork AzureServiceAccountsGetVirtualNetworkByName(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName);

        /// <summary>
        /// Gets Azure virtual network by name Returns an Azure virtual network by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <returns>ApiResponse of RESTAzureVirtualNetwork</returns>
        ApiResponse<RESTAzureVirtualNetwork> AzureServiceAccountsGetVirtualNetworkByNameWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName);
        /// <summary>
        /// Gets virtual networks Returns an array of Azure virtual networks.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="locationName">Location name (optional)</param>
        /// <returns>List&lt;RESTAzureVirtualNetwork&gt;</returns>
        List<RESTAzureVirtualNetwork> AzureServiceAccountsGetVirtualNetworks(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string locationName = null);

        /// <summary>
        /// Gets virtual networks Returns an array of Azure virtual networks.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="locationName">Location name (optional)</param>
        /// <returns>ApiResponse of List&lt;RESTAzureVirtualNetwork&gt;</returns>
        ApiResponse<List<RESTAzureVirtualNetwork>> AzureServiceAccountsGetVirtualNetworksWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string locationName = null);
        /// <summary>
        /// Updates Azure service account Modifies an Azure service account entry.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Service account settings</param>
        /// <param name="id">Service account identifier</param>
        /// <returns></returns>
        void AzureServiceAccountsUpdate(RESTServiceAccountUpdateData body, Guid? id);

        /// <summary>
        /// Updates Azure service account Modifies an Azure service account entry.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Service account settings</param>
        /// <param name="id">Service account identifier</param>
        /// <returns>ApiResponse of Object(void)</returns>
        ApiResponse<Object> AzureServiceAccountsUpdateWithHttpInfo(RESTServiceAccountUpdateData body, Guid? id);
        #endregion Synchronous Operations
        #region Asynchronous Operations
        /// <summary>
        /// Adds an Azure service account Creates an Azure service account entry.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Service account parameters</param>
        /// <returns>Task of RESTServiceAccountInfo</returns>
        System.Threading.Tasks.Task<RESTServiceAccountInfo> AzureServiceAccountsAddAsync(RESTServiceAccountCreationData body);

        /// <summary>
        /// Adds an Azure service account Creates an Azure service account entry.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Service account parameters</param>
        /// <returns>Task of ApiResponse (RESTServiceAccountInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTServiceAccountInfo>> AzureServiceAccountsAddAsyncWithHttpInfo(RESTServiceAccountCreationData body);
        /// <summary>
        /// Removes Azure service account from database Removes an Azure service account from the Veeam Backup for Microsoft 365 configuration database.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Service account identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task AzureServiceAccountsDeleteAsync(Guid? id);

        /// <summary>
        /// Removes Azure service account from database Removes an Azure service account from the Veeam Backup for Microsoft 365 configuration database.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Service account identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> AzureServiceAccountsDeleteAsyncWithHttpInfo(Guid? id);
        /// <summary>
        /// Gets all Azure service accounts Returns an array of Azure service accounts added to Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="displayName">Azure service account display name (optional)</param>
        /// <param name="description">Azure service account description (optional)</param>
        /// <returns>Task of List&lt;RESTServiceAccountInfo&gt;</returns>
        System.Threading.Tasks.Task<List<RESTServiceAccountInfo>> AzureServiceAccountsGetAsync(string displayName = null, string description = null);

        /// <summary>
        /// Gets all Azure service accounts Returns an array of Azure service accounts added to Veeam Backup for Microsoft 365.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="displayName">Azure service account display name (optional)</param>
        /// <param name="description">Azure service account description (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTServiceAccountInfo&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTServiceAccountInfo>>> AzureServiceAccountsGetAsyncWithHttpInfo(string displayName = null, string description = null);
        /// <summary>
        /// Gets Azure service account by ID Returns an Azure service accounts added to Veeam Backup for Microsoft 365 by its identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Service account identifier</param>
        /// <returns>Task of RESTServiceAccountInfo</returns>
        System.Threading.Tasks.Task<RESTServiceAccountInfo> AzureServiceAccountsGetByIdAsync(Guid? id);

        /// <summary>
        /// Gets Azure service account by ID Returns an Azure service accounts added to Veeam Backup for Microsoft 365 by its identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="id">Service account identifier</param>
        /// <returns>Task of ApiResponse (RESTServiceAccountInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTServiceAccountInfo>> AzureServiceAccountsGetByIdAsyncWithHttpInfo(Guid? id);
        /// <summary>
        /// Gets device code Gets a device code information required for Veeam Backup for Microsoft 365 to authenticate an Azure account.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Parameters</param>
        /// <returns>Task of RESTDeviceCodeInfo</returns>
        System.Threading.Tasks.Task<RESTDeviceCodeInfo> AzureServiceAccountsGetDeviceCodeAsync(RESTDeviceCodeInfoRequest body);

        /// <summary>
        /// Gets device code Gets a device code information required for Veeam Backup for Microsoft 365 to authenticate an Azure account.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Parameters</param>
        /// <returns>Task of ApiResponse (RESTDeviceCodeInfo)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTDeviceCodeInfo>> AzureServiceAccountsGetDeviceCodeAsyncWithHttpInfo(RESTDeviceCodeInfoRequest body);
        /// <summary>
        /// Gets Azure location by name Returns an Azure location by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <returns>Task of RESTAzureLocation</returns>
        System.Threading.Tasks.Task<RESTAzureLocation> AzureServiceAccountsGetLocationByNameAsync(Guid? serviceAccountId, string subscriptionId, string locationName);

        /// <summary>
        /// Gets Azure location by name Returns an Azure location by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <returns>Task of ApiResponse (RESTAzureLocation)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAzureLocation>> AzureServiceAccountsGetLocationByNameAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string locationName);
        /// <summary>
        /// Gets all Azure locations Returns an array of supported Azure locations.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <returns>Task of List&lt;RESTAzureLocation&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAzureLocation>> AzureServiceAccountsGetLocationsAsync(Guid? serviceAccountId, string subscriptionId);

        /// <summary>
        /// Gets all Azure locations Returns an array of supported Azure locations.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAzureLocation&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAzureLocation>>> AzureServiceAccountsGetLocationsAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId);
        /// <summary>
        /// Gets Azure resource group by name Returns an Azure resource group by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <returns>Task of RESTAzureResourceGroup</returns>
        System.Threading.Tasks.Task<RESTAzureResourceGroup> AzureServiceAccountsGetResourceGroupByNameAsync(Guid? serviceAccountId, string subscriptionId, string resourceGroupName);

        /// <summary>
        /// Gets Azure resource group by name Returns an Azure resource group by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <returns>Task of ApiResponse (RESTAzureResourceGroup)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAzureResourceGroup>> AzureServiceAccountsGetResourceGroupByNameAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName);
        /// <summary>
        /// Gets all Azure resource groups Returns an array of Azure resource groups.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name (optional)</param>
        /// <returns>Task of List&lt;RESTAzureResourceGroup&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAzureResourceGroup>> AzureServiceAccountsGetResourceGroupsAsync(Guid? serviceAccountId, string subscriptionId, string locationName = null);

        /// <summary>
        /// Gets all Azure resource groups Returns an array of Azure resource groups.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAzureResourceGroup&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAzureResourceGroup>>> AzureServiceAccountsGetResourceGroupsAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string locationName = null);
        /// <summary>
        /// Gets Azure subnet by name Returns an Azure subnet by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <param name="subnetName">Subnet name</param>
        /// <returns>Task of RESTAzureSubnet</returns>
        System.Threading.Tasks.Task<RESTAzureSubnet> AzureServiceAccountsGetSubnetByNameAsync(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName, string subnetName);

        /// <summary>
        /// Gets Azure subnet by name Returns an Azure subnet by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <param name="subnetName">Subnet name</param>
        /// <returns>Task of ApiResponse (RESTAzureSubnet)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAzureSubnet>> AzureServiceAccountsGetSubnetByNameAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName, string subnetName);
        /// <summary>
        /// Gets subnets Returns an array of Azure subnets.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <returns>Task of List&lt;RESTAzureSubnet&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAzureSubnet>> AzureServiceAccountsGetSubnetsAsync(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName);

        /// <summary>
        /// Gets subnets Returns an array of Azure subnets.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAzureSubnet&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAzureSubnet>>> AzureServiceAccountsGetSubnetsAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName);
        /// <summary>
        /// Gets Azure subscription by ID Returns an Azure subscription by its identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <returns>Task of RESTAzureSubscription</returns>
        System.Threading.Tasks.Task<RESTAzureSubscription> AzureServiceAccountsGetSubscriptionByIdAsync(Guid? serviceAccountId, string subscriptionId);

        /// <summary>
        /// Gets Azure subscription by ID Returns an Azure subscription by its identifier.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <returns>Task of ApiResponse (RESTAzureSubscription)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAzureSubscription>> AzureServiceAccountsGetSubscriptionByIdAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId);
        /// <summary>
        /// Gets subscriptions Returns an array of Azure subscriptions.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionName">Azure subscription name (optional)</param>
        /// <returns>Task of List&lt;RESTAzureSubscription&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAzureSubscription>> AzureServiceAccountsGetSubscriptionsAsync(Guid? serviceAccountId, string subscriptionName = null);

        /// <summary>
        /// Gets subscriptions Returns an array of Azure subscriptions.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionName">Azure subscription name (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAzureSubscription&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAzureSubscription>>> AzureServiceAccountsGetSubscriptionsAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionName = null);
        /// <summary>
        /// Gets Azure virtual machine size by name Returns an Azure virtual machine size by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <param name="vmSizeName">Virtual machine size name</param>
        /// <returns>Task of RESTAzureVirtualMachineSize</returns>
        System.Threading.Tasks.Task<RESTAzureVirtualMachineSize> AzureServiceAccountsGetVirtualMachineSizeByNameAsync(Guid? serviceAccountId, string subscriptionId, string locationName, string vmSizeName);

        /// <summary>
        /// Gets Azure virtual machine size by name Returns an Azure virtual machine size by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <param name="vmSizeName">Virtual machine size name</param>
        /// <returns>Task of ApiResponse (RESTAzureVirtualMachineSize)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAzureVirtualMachineSize>> AzureServiceAccountsGetVirtualMachineSizeByNameAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string locationName, string vmSizeName);
        /// <summary>
        /// Gets all Azure virtual machine sizes Returns an array of Azure virtual machine sizes.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <returns>Task of List&lt;RESTAzureVirtualMachineSize&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAzureVirtualMachineSize>> AzureServiceAccountsGetVirtualMachineSizesAsync(Guid? serviceAccountId, string subscriptionId, string locationName);

        /// <summary>
        /// Gets all Azure virtual machine sizes Returns an array of Azure virtual machine sizes.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="locationName">Location name</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAzureVirtualMachineSize&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAzureVirtualMachineSize>>> AzureServiceAccountsGetVirtualMachineSizesAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string locationName);
        /// <summary>
        /// Gets Azure virtual network by name Returns an Azure virtual network by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <returns>Task of RESTAzureVirtualNetwork</returns>
        System.Threading.Tasks.Task<RESTAzureVirtualNetwork> AzureServiceAccountsGetVirtualNetworkByNameAsync(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName);

        /// <summary>
        /// Gets Azure virtual network by name Returns an Azure virtual network by its name.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="virtualNetworkName">Virtual network name</param>
        /// <returns>Task of ApiResponse (RESTAzureVirtualNetwork)</returns>
        System.Threading.Tasks.Task<ApiResponse<RESTAzureVirtualNetwork>> AzureServiceAccountsGetVirtualNetworkByNameAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string virtualNetworkName);
        /// <summary>
        /// Gets virtual networks Returns an array of Azure virtual networks.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="locationName">Location name (optional)</param>
        /// <returns>Task of List&lt;RESTAzureVirtualNetwork&gt;</returns>
        System.Threading.Tasks.Task<List<RESTAzureVirtualNetwork>> AzureServiceAccountsGetVirtualNetworksAsync(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string locationName = null);

        /// <summary>
        /// Gets virtual networks Returns an array of Azure virtual networks.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serviceAccountId">Service account identifier</param>
        /// <param name="subscriptionId">Subscription identifier</param>
        /// <param name="resourceGroupName">Resource group name</param>
        /// <param name="locationName">Location name (optional)</param>
        /// <returns>Task of ApiResponse (List&lt;RESTAzureVirtualNetwork&gt;)</returns>
        System.Threading.Tasks.Task<ApiResponse<List<RESTAzureVirtualNetwork>>> AzureServiceAccountsGetVirtualNetworksAsyncWithHttpInfo(Guid? serviceAccountId, string subscriptionId, string resourceGroupName, string locationName = null);
        /// <summary>
        /// Updates Azure service account Modifies an Azure service account entry.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Service account settings</param>
        /// <param name="id">Service account identifier</param>
        /// <returns>Task of void</returns>
        System.Threading.Tasks.Task AzureServiceAccountsUpdateAsync(RESTServiceAccountUpdateData body, Guid? id);

        /// <summary>
        /// Updates Azure service account Modifies an Azure service account entry.
        /// </summary>
        /// <exception cref="TalleRex.Desktop.Agent.VeeamO365.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="body">Service account settings</param>
        /// <param name="id">Service account identifier</param>
        /// <returns>Task of ApiResponse</returns>
        System.Threading.Tasks.Task<ApiResponse<Object>> AzureServiceAccountsUpdateAsyncWithHttpInfo(RESTServiceAccountUpdateData body, Guid? id);
        #endregion Asynchronous Operations
    }
}
