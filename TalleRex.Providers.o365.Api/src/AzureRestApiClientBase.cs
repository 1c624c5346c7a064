/*
 * Wraps Azure Resource Manager REST calls for one subscription in blocking methods built on the
 * authenticator base. Every method follows the same path: GetRequiredHeaders builds the request
 * headers, a subscription-scoped relative path is assembled with an api-version query, and
 * RequestManager performs the HTTP call inside Task.Run, whose Result blocks the caller. Several
 * methods reuse others: registration and location filtering start from GetResourceProvider,
 * CreateOrUpdateVirtualNetwork uses CheckResourceExistence and GetResource, and DeleteResourceById
 * hands its response to WaitOperationFinish for polling. The only per-instance state is
 * SubscriptionId, fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using TalleRex.Providers.o365.Api.Authenticators;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi;
using TalleRex.Providers.o365.Api.Http;
using Newtonsoft.Json;

namespace TalleRex.Providers.o365.Api
{
    /// <summary>
    /// Adds subscription-scoped resource operations on top of the authenticator base; derived
    /// clients can use the protected constants and SubscriptionId to build further paths.
    /// </summary>
    public class AzureRestApiClientBase : AzureRestApiAuthenticator
    {
        /// <summary>
        /// Default api-version for most requests here and the default for the apiVersion parameter
        /// of CheckResourceExistence and GetResource; GetResourceProvider and GetResources use
        /// their own literal version instead.
        /// </summary>
        protected const string ApiVersion = "2017-06-01";

        /// <summary>
        /// Set once in the constructor and placed after "subscriptions/" in every request path, so
        /// one instance only ever addresses one subscription.
        /// </summary>
        protected readonly string SubscriptionId;

        protected const string VirtualnetworksResourceType = "virtualNetworks";
        protected const string MicrosoftNetworkProviderNameSpace = "Microsoft.Network";
        


        /// <summary>
        /// All arguments except subscriptionId are passed to the authenticator base unchanged;
        /// subscriptionId is kept here for path building.
        /// </summary>
        public AzureRestApiClientBase(string clientId, string clientSecret, string partnerUserName,
            string partnerPassword, string tenantId, string subscriptionId, string cspApplicationId,
            string cspApplicationSecret, string refreshToken, bool useRefreshToken) : base(clientId,
            clientSecret, partnerUserName, partnerPassword, tenantId, cspApplicationId, cspApplicationSecret, refreshToken, useRefreshToken)
        {
            SubscriptionId = subscriptionId;
        }

        /// <summary>
        /// This will list all of the resource providers that are available for the specified subscription. The result will include information about each provider, including the locations that provider supports.
        /// </summary>
        public ProviderListResult GetResourceProviders()
        {
             
            var headerParameters = GetRequiredHeaders();

            // Task.Run(...).Result blocks the calling thread until the request finishes; a failure
            // inside the lambda reaches the caller wrapped in an AggregateException rather than as
            // the original exception.
            return Task.Run(async () =>
            {

                return await RequestManager.Get<ProviderListResult>("subscriptions/" + SubscriptionId +
                                                                     "/providers?api-version=" + ApiVersion, "application/json", headerParameters);

            }).Result;

        }

        /// <summary>
        /// Gets the specified resource provider.
        /// </summary>
        /// <param name="providerNameSpace">The namespace of the resource provider.</param>
        public ResourceProvider GetResourceProvider(string providerNameSpace)
        {
            
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                // Uses a hard-coded api-version rather than ApiVersion, so changing the constant
                // does not affect this request.
                return await RequestManager.Get<ResourceProvider>("subscriptions/" + SubscriptionId +
                                                                  "/providers/"+providerNameSpace+"?api-version=2018-02-01", "application/json", headerParameters);

            }).Result;

        }

        /// <summary>
        /// Registers a subscription with a resource provider.
        /// </summary>
        /// <param name="providerNameSpace">The namespace of the resource provider to register.</param>
        public ResourceProvider RegisterResourceProviderIfNotExists(string providerNameSpace)
        {
            var provider = GetResourceProvider(providerNameSpace);
            // Registration is requested only when the provider is missing or in a state other than
            // Registered or Registering, so repeated calls do not post again while registration is
            // pending or done.
            if (provider == null || (provider.RegistrationState != RegistrationState.Registered && provider.RegistrationState != RegistrationState.Registering))
            {
                var headerParameters = GetRequiredHeaders();
                var postData = new List<KeyValuePair<string, string>>();

                // Posts an empty form body to the register action and returns the provider
                // deserialized from that response; the method does not wait for registration to
                // finish.
                provider = Task.Run(async () =>
                {

                    return await RequestManager.Post<ResourceProvider>("subscriptions/" + SubscriptionId +
                                                                       "/providers/" + providerNameSpace + "/register?api-version=" + ApiVersion, "application/json", headerParameters, new FormUrlEncodedContent(postData));

                }).Result;

            }

            return provider;
        }

        public AzureLocation[] GetAzureLocations()
        {

            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                return await RequestManager.Get<LocationListResult>("subscriptions/" + SubscriptionId +
                                                                  "/locations?api-version=" + ApiVersion, "application/json", headerParameters);

            }).Result.AzureLocations;

        }

        public AzureLocation[] GetAzureLocationsForResourceType(string providerNameSpace, string resourceTypeName)
        {
            var provider = GetResourceProvider(providerNameSpace);
            // Resource type names are compared with ==, so the match is exact and case-sensitive;
            // a null provider leaves resourceType null.
            var resourceType = provider?.ResourceTypes.FirstOrDefault(type => type.Type == resourceTypeName);

            // Returns null, not an empty array, when the provider or the resource type is not
            // found.
            if (resourceType == null)
            {
                return null;
            }
            // Keeps subscription locations whose DisplayName appears in the resource type's
            // location list; for example, if the type lists "West Europe" only, just the location
            // with that display name is returned.
            return GetAzureLocations().Where(location => resourceType.Locations.Any(displayName => displayName == location.DisplayName)).ToArray();
        }



        public bool CheckResourceGroupExistence(string resourceGroupName)
        {
            var headerParameters = GetRequiredHeaders();

            // Only a 204 NoContent answer to the HEAD request counts as existing; any other
            // status, including 200, yields false.
            var exists = Task.Run(async () =>
            {

                return await RequestManager.Head("subscriptions/" + SubscriptionId + "/resourceGroups/" + resourceGroupName +
                                                                  "?api-version=" + ApiVersion, headerParameters);

            }).Result == HttpStatusCode.NoContent;

            return exists;

        }

        public ResourceGroup[] GetResourceGroups()
        {
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                return await RequestManager.Get<ResourceGroupListResult>("subscriptions/" + SubscriptionId +
                                                                "/resourcegroups?api-version=" + ApiVersion, "application/json", headerParameters);

            }).Result.ResourceGroups;
        }

        public ResourceGroup CreateResourceGroup(string groupName, string locationName)
        {
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                // PUT sends a body holding only the location, so the group is created there, or an
                // existing group with that name is sent this body.
                return await RequestManager.Put<ResourceGroup>("subscriptions/" + SubscriptionId +
                                                                            "/resourcegroups/" + groupName + "?api-version=" + ApiVersion, "application/json", headerParameters,
                    new ResourceGroup { Location = locationName });

            }).Result;
        }

        public void DeleteResourceGroup(string resourceGroupName)
        {
            var headerParameters = GetRequiredHeaders();

            // Returns once the DELETE response arrives; unlike DeleteResourceById, it does not
            // poll any asynchronous operation, so the group may still be deleting.
            var result = Task.Run(async () =>
            {
                return await RequestManager.Delete("subscriptions/" + SubscriptionId +
                                                                  "/resourceGroups/" + resourceGroupName + "?api-version=" + ApiVersion, headerParameters);

            }).Result;      
        }

        public bool CheckResourceExistence(string resourceGroupName, string providerNameSpace, string resourceType, string resourceName, string apiVersion = ApiVersion)
        {
            var headerParameters = GetRequiredHeaders();

            var result = Task.Run(async () =>
            {
                return await RequestManager.GetStatusCode("subscriptions/" + SubscriptionId +
                                                                  "/resourceGroups/" + resourceGroupName + "/providers/" + providerNameSpace + "/" + resourceType + "/" + resourceName + "?api-version=" + apiVersion, headerParameters);

            }).Result;

            // Any status other than 404 NotFound yields true, so a success code and other non-404
            // codes are treated the same.
            return result != HttpStatusCode.NotFound;
        }


        public T GetResource<T>(string resourceGroupName, string providerNameSpace, string resourceType, string resourceName, string apiVersion = ApiVersion)
        {
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                return await RequestManager.Get<T>("subscriptions/" + SubscriptionId +
                                                                "/resourceGroups/" + resourceGroupName + "/providers/" + providerNameSpace + "/" + resourceType + "/" + resourceName + "?api-version=" + apiVersion, "application/json", headerParameters);

            }).Result;
        }

        public void DeleteResourceById(string id)
        {
            var headerParameters = GetRequiredHeaders();

            // id is used as the path directly, so it must be a full resource id relative to the
            // management endpoint; only the api-version query is appended.
            var response = Task.Run(async () =>
            {
                return await RequestManager.Delete(id+ "?api-version=" + ApiVersion, headerParameters);

            }).Result;

            // Polls the returned async-operation URL every 10000 milliseconds (10 seconds) and
            // throws if the operation ends as Failed.
            WaitOperationFinish(response, 10000);
        }

        public GenericResource[] GetResources(string filter)
        {
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                // filter is appended as-is after $filter=, so the caller supplies the OData filter
                // text, and this request uses its own literal api-version.
                return await RequestManager.Get<ResourceListResult>("subscriptions/" + SubscriptionId +
                                                             "/resources?$filter=" + filter+ "&api-version=2018-02-01", "application/json", headerParameters);

            }).Result.Resources;
        }

        public GenericResource[] GetResourcesOfResourceGroup(string resourceGroupName)
        {
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                return await RequestManager.Get<ResourceListResult>("subscriptions/" + SubscriptionId +
                                                             "/resourceGroups/"+ resourceGroupName + "/resources?api-version=" + ApiVersion, "application/json", headerParameters);

            }).Result.Resources;
        }



        public VirtualNetwork[] GetVirtualNetworks(string resourceGroupName)
        {
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                return await RequestManager.Get<VirtualNetworkListResult>("subscriptions/" + SubscriptionId + "/resourceGroups/" + resourceGroupName +
                                                                "/providers/" + MicrosoftNetworkProviderNameSpace + "/" + VirtualnetworksResourceType + "?api-version=" + ApiVersion, "application/json", headerParameters);

            }).Result.VirtualNetworks;
        }

        public NetworkInterface[] GetNetworkInterfaces()
        {
            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                return await RequestManager.Get<NetworkInterfaceResult>("subscriptions/" + SubscriptionId + "/providers/" + MicrosoftNetworkProviderNameSpace + "/networkInterfaces?api-version=" + ApiVersion, "application/json", headerParameters);

            }).Result.NetworkInterfaces;
        }

        /// <summary>
        /// Creates a virtual network.
        /// </summary>
        /// <param name="resourceGroupName">The name of resource group</param>
        public VirtualNetwork CreateOrUpdateVirtualNetwork(string resourceGroupName, string name, string locationName, string networkAddressPrefix, Subnet[] subnets)
        {
            // Body used when the network does not exist yet: one address prefix and exactly the
            // requested subnets.
            var network = new VirtualNetwork
            {
                LocationName = locationName,
                Properties = new VirtualNetworkProperties
                {
                    AddressSpace = new AddressSpace
                    {
                        AddressPrefixes = new[] { networkAddressPrefix }
                    },
                    Subnets = subnets
                }
            };

            
            if (CheckResourceExistence(resourceGroupName, MicrosoftNetworkProviderNameSpace, VirtualnetworksResourceType, name))
            {
       
                 // When the network exists, the fetched resource replaces the new body, so
                 // locationName and networkAddressPrefix from the arguments are not applied on
                 // update; only subnets are merged in.
                 network = GetResource<VirtualNetwork>(resourceGroupName, MicrosoftNetworkProviderNameSpace,
                    VirtualnetworksResourceType, name);


                var currentSubnets = network.Properties.Subnets.ToList();

                // A requested subnet is added only if no existing subnet has the same Name;
                // existing subnets keep their server-side definitions. Example: existing {a, b}
                // and requested {b, c} give {a, b, c} with b unchanged from the server.
                var newSubnets = subnets.Where(
                    subnet => currentSubnets.All(csubnet => csubnet.Name != subnet.Name)
                ).ToList();

                network.Properties.Subnets = currentSubnets.Union(newSubnets).ToArray();
            }


            var headerParameters = GetRequiredHeaders();

            return Task.Run(async () =>
            {

                // PUT acts as create or full update; for an existing network it resends the
                // fetched resource with the merged subnet list.
                return await RequestManager.Put<VirtualNetwork>("subscriptions/" + SubscriptionId + "/resourceGroups/" + resourceGroupName + "/providers/" + MicrosoftNetworkProviderNameSpace +"/" + VirtualnetworksResourceType +"/" + name + "?api-version=" + ApiVersion, "application/json", headerParameters, network);

            }).Result;

        }

        public void WaitOperationFinish(HttpResponseMessage operationResponse, int repeatDelayTimeout)
        {
            // The Azure-AsyncOperation header carries the URL to poll; without it the method
            // returns at once and treats the operation as finished.
            var operationHeader = operationResponse.Headers.FirstOrDefault(pair => pair.Key == "Azure-AsyncOperation");

            var checkUrl = operationHeader.Value?.FirstOrDefault();

            if (checkUrl != null)
            {
                // Strips the management endpoint prefix so the URL becomes a relative path, the
                // same form the other calls pass to RequestManager.
                checkUrl = checkUrl.Replace("https://management.azure.com/", "");

                OperationResult result;

                do
                {
                    // The delay comes before each poll, so the caller waits at least
                    // repeatDelayTimeout milliseconds even if the operation already finished.
                    System.Threading.Thread.Sleep(repeatDelayTimeout);

                    // Headers are rebuilt for each poll rather than reused from before the loop.
                    var headerParameters = GetRequiredHeaders();

                    result = Task.Run(async () =>
                    {

                        return await RequestManager.Get<OperationResult>(checkUrl, "application/json", headerParameters);

                    }).Result;

                } while (result.Status != AsyncOperationStatus.Succeeded && result.Status != AsyncOperationStatus.Failed &&
                         result.Status != AsyncOperationStatus.Canceled);

                // Only Failed raises an exception; Canceled ends the wait like Succeeded, with no
                // error.
                if (result.Status == AsyncOperationStatus.Failed)
                {
                    // Uses the service error message when present, otherwise a fixed fallback
                    // text.
                    throw new ApplicationException(result.Error?.Message ?? "Operation is failed");
                }
            }

        }
    }
}
