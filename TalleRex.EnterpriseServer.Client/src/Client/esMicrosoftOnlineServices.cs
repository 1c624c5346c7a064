/*
 * Client-side proxy for the enterprise server's esMicrosoftOnlineServices endpoints, covering
 * Azure AD Domain Services resources and delegated admin relationships. Every operation comes as a
 * blocking method and an Async twin. Both build the same route from the class name and the
 * blocking method's name, then pass the arguments to SendPostRequestAsync. A response whose
 * IsSuccess is false is turned into a thrown exception; otherwise its Data is returned. A lone
 * argument is posted as-is, and several arguments are wrapped in an anonymous object named after
 * the parameters.
 */
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter.Gdap;
using TalleRex.Providers.Base.ResultObjects;
using Helpers = TalleRex.Base.BaseProxy.Helpers;

namespace TalleRex.EnterpriseServer.Client
{
    public partial class esMicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Blocking form of the domain service lookup, sent to the route
        /// "esMicrosoftOnlineServices/GetAzureADDomainService". The bare itemId int is the whole
        /// request body, not an object with an itemId property.
        /// </summary>
        public AzureResource GetAzureADDomainService(int itemId)
        {
            // The lambda is handed to Helpers.AsyncHelpers.RunSync, so this method returns an
            // AzureResource directly instead of a Task; the async twin below awaits the identical
            // call.
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureResource, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureADDomainService)}"), itemId));
            // Failure is reported only by throwing what GetException builds, so callers never get
            // an unsuccessful response object back.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            // Data is read only after IsSuccess was checked, so on failure no partial result
            // escapes.
            return response.Data;
        }
        /// <summary>
        /// The route uses nameof(GetAzureADDomainService), not the Async method's own name, so both
        /// forms reach one endpoint; renaming either method through nameof changes the route.
        /// </summary>
        public async Task<AzureResource> GetAzureADDomainServiceAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureResource, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureADDomainService)}"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The two arguments travel as one anonymous object whose property names come from the
        /// parameter names, so renaming a parameter changes the posted property name the endpoint
        /// must match.
        /// </summary>
        public ResultObject RemoveAzureADDomainService(int itemId, bool removeVirtualNetwotkAndResourceGroup)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(RemoveAzureADDomainService)}"), new { itemId, removeVirtualNetwotkAndResourceGroup }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Same route and body as RemoveAzureADDomainService; only the waiting differs, since this
        /// form awaits instead of going through RunSync.
        /// </summary>
        public async Task<ResultObject> RemoveAzureADDomainServiceAsync(int itemId, bool removeVirtualNetwotkAndResourceGroup)
        {
            var response = await SendPostRequestAsync<ResultObject, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(RemoveAzureADDomainService)}"), new { itemId, removeVirtualNetwotkAndResourceGroup });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Posts only the bare itemId, unlike GetAzureLocations, which also sends a provider
        /// namespace and resource type name.
        /// </summary>
        public AzureLocation[] GetAzureDomainServiceLocations(int itemId)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureLocation[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureDomainServiceLocations)}"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Async twin that posts the bare itemId to the GetAzureDomainServiceLocations route and
        /// returns the AzureLocation array from Data.
        /// </summary>
        public async Task<AzureLocation[]> GetAzureDomainServiceLocationsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureLocation[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureDomainServiceLocations)}"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// The three values are bundled as itemId, providerNameSpace and resourceTypeName; null
        /// strings are not checked here and are posted as they stand.
        /// </summary>
        public AzureLocation[] GetAzureLocations(int itemId, string providerNameSpace, string resourceTypeName)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureLocation[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureLocations)}"), new { itemId, providerNameSpace, resourceTypeName }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaited form of GetAzureLocations with the same route and the same three-property body.
        /// </summary>
        public async Task<AzureLocation[]> GetAzureLocationsAsync(int itemId, string providerNameSpace, string resourceTypeName)
        {
            var response = await SendPostRequestAsync<AzureLocation[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureLocations)}"), new { itemId, providerNameSpace, resourceTypeName });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Posts the bare itemId to the GetAzureResourceGroups route; the array in Data is returned
        /// without filtering or copying.
        /// </summary>
        public AzureResourceGroup[] GetAzureResourceGroups(int itemId)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureResourceGroup[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureResourceGroups)}"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Async twin; it shares the GetAzureResourceGroups route through nameof of the blocking
        /// method.
        /// </summary>
        public async Task<AzureResourceGroup[]> GetAzureResourceGroupsAsync(int itemId)
        {
            var response = await SendPostRequestAsync<AzureResourceGroup[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureResourceGroups)}"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// resourceGroupName is posted next to itemId in one object, so the server gets both to
        /// pick the networks.
        /// </summary>
        public AzureVirtualNetwork[] GetAzureVirtualNetworks(int itemId, string resourceGroupName)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<AzureVirtualNetwork[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureVirtualNetworks)}"), new { itemId, resourceGroupName }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaited form of GetAzureVirtualNetworks with the same two-property body.
        /// </summary>
        public async Task<AzureVirtualNetwork[]> GetAzureVirtualNetworksAsync(int itemId, string resourceGroupName)
        {
            var response = await SendPostRequestAsync<AzureVirtualNetwork[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetAzureVirtualNetworks)}"), new { itemId, resourceGroupName });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// All nine arguments are packed into one anonymous object in parameter order, giving
        /// property names such as azureLocation, managedDomain and workloadSubnetAddressRange. The
        /// address values are passed through as strings, with no parsing or range check on this
        /// side.
        /// </summary>
        public int RunAzureADDomainServiceCreateTask(int itemId, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            // The int in Data is returned as-is; on failure the exception is thrown before any int
            // is produced, so a default 0 never stands in for an error.
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(RunAzureADDomainServiceCreateTask)}"), new { itemId, azureLocation, managedDomain, resourceGroupName, virtualNetworkName, virtualNetworkAddressSpace, domainServiceSubnetName, domainServiceSubnetAddressRange, workloadSubnetAddressRange }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaited form with the same nine-property body and the RunAzureADDomainServiceCreateTask
        /// route.
        /// </summary>
        public async Task<int> RunAzureADDomainServiceCreateTaskAsync(int itemId, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(RunAzureADDomainServiceCreateTask)}"), new { itemId, azureLocation, managedDomain, resourceGroupName, virtualNetworkName, virtualNetworkAddressSpace, domainServiceSubnetName, domainServiceSubnetAddressRange, workloadSubnetAddressRange });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Sends itemId, managedDomain and the removal flag as one object. It returns the int from
        /// Data, unlike RemoveAzureADDomainService, which returns a ResultObject.
        /// </summary>
        public int RunAzureADDomainServiceRemoveTask(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(RunAzureADDomainServiceRemoveTask)}"), new { itemId, managedDomain, removeVirtualNetwotkAndResourceGroup }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Async twin of RunAzureADDomainServiceRemoveTask with the same three-property body.
        /// </summary>
        public async Task<int> RunAzureADDomainServiceRemoveTaskAsync(int itemId, string managedDomain, bool removeVirtualNetwotkAndResourceGroup)
        {
            var response = await SendPostRequestAsync<int, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(RunAzureADDomainServiceRemoveTask)}"), new { itemId, managedDomain, removeVirtualNetwotkAndResourceGroup });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Takes no itemId; only the three boolean filters are posted, as
        /// onlyCreatedInControlPanel, onlyPolicyNonCompliant and onlyActive.
        /// </summary>
        public DelegatedAdminRelationship[] GetDelegatedAdminRelationships(bool onlyCreatedInControlPanel, bool onlyPolicyNonCompliant, bool onlyActive)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DelegatedAdminRelationship[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetDelegatedAdminRelationships)}"), new { onlyCreatedInControlPanel, onlyPolicyNonCompliant, onlyActive }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaited form posting the same three flags to the GetDelegatedAdminRelationships route.
        /// </summary>
        public async Task<DelegatedAdminRelationship[]> GetDelegatedAdminRelationshipsAsync(bool onlyCreatedInControlPanel, bool onlyPolicyNonCompliant, bool onlyActive)
        {
            var response = await SendPostRequestAsync<DelegatedAdminRelationship[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetDelegatedAdminRelationships)}"), new { onlyCreatedInControlPanel, onlyPolicyNonCompliant, onlyActive });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Same three filters as GetDelegatedAdminRelationships plus itemId, sent to its own
        /// GetDelegatedAdminRelationshipsForOrgExt route rather than reusing the flag-only route.
        /// </summary>
        public DelegatedAdminRelationship[] GetDelegatedAdminRelationshipsForOrgExt(int itemId, bool onlyCreatedInControlPanel, bool onlyPolicyNonCompliant, bool onlyActive)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DelegatedAdminRelationship[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetDelegatedAdminRelationshipsForOrgExt)}"), new { itemId, onlyCreatedInControlPanel, onlyPolicyNonCompliant, onlyActive }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Awaited form; the body holds four properties, itemId first, matching the blocking
        /// method.
        /// </summary>
        public async Task<DelegatedAdminRelationship[]> GetDelegatedAdminRelationshipsForOrgExtAsync(int itemId, bool onlyCreatedInControlPanel, bool onlyPolicyNonCompliant, bool onlyActive)
        {
            var response = await SendPostRequestAsync<DelegatedAdminRelationship[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetDelegatedAdminRelationshipsForOrgExt)}"), new { itemId, onlyCreatedInControlPanel, onlyPolicyNonCompliant, onlyActive });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }

        /// <summary>
        /// Posts the bare itemId with no filter flags, in contrast to the ForOrgExt variant, which
        /// adds the three booleans.
        /// </summary>
        public DelegatedAdminRelationship[] GetDelegatedAdminRelationshipsForOrg(int itemId)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DelegatedAdminRelationship[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetDelegatedAdminRelationshipsForOrg)}"), itemId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Async twin posting the bare itemId to the GetDelegatedAdminRelationshipsForOrg route.
        /// </summary>
        public async Task<DelegatedAdminRelationship[]> GetDelegatedAdminRelationshipsForOrgAsync(int itemId)
        {
            var response = await SendPostRequestAsync<DelegatedAdminRelationship[], object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(GetDelegatedAdminRelationshipsForOrg)}"), itemId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Posts itemId and policyName and returns the single DelegatedAdminRelationship found in
        /// Data.
        /// </summary>
        public DelegatedAdminRelationship CreateDelegatedAdminRelationship(int itemId, string policyName)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<DelegatedAdminRelationship, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(CreateDelegatedAdminRelationship)}"), new { itemId, policyName }));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaited form of CreateDelegatedAdminRelationship with the same two-property body.
        /// </summary>
        public async Task<DelegatedAdminRelationship> CreateDelegatedAdminRelationshipAsync(int itemId, string policyName)
        {
            var response = await SendPostRequestAsync<DelegatedAdminRelationship, object>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(CreateDelegatedAdminRelationship)}"), new { itemId, policyName });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Returns nothing, so it calls the non-generic SendPostRequestAsync overload. The
        /// relationship object goes inside the body next to itemId, typically one that
        /// CreateDelegatedAdminRelationship returned.
        /// </summary>
        public void CreateAdminRelationshipAccessAssignments(int itemId, DelegatedAdminRelationship relationship)
        {
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(CreateAdminRelationshipAccessAssignments)}"), new { itemId, relationship }));
            // Only IsSuccess is checked, since nothing is read from Data; a successful call just
            // returns.
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Awaited form; it completes without a value once the response is successful, and throws
        /// otherwise.
        /// </summary>
        public async Task CreateAdminRelationshipAccessAssignmentsAsync(int itemId, DelegatedAdminRelationship relationship)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(CreateAdminRelationshipAccessAssignments)}"), new { itemId, relationship });
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// The single type argument string matches the posted relationshipId, which is sent bare
        /// rather than wrapped in an object.
        /// </summary>
        public void CreateAdminRelationshipTerminateRequest(string relationshipId)
        {
            // No result is read; a failed response becomes a thrown exception and success returns
            // silently.
            var response = Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(CreateAdminRelationshipTerminateRequest)}"), relationshipId));
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Async twin posting the same bare relationshipId string to the
        /// CreateAdminRelationshipTerminateRequest route.
        /// </summary>
        public async Task CreateAdminRelationshipTerminateRequestAsync(string relationshipId)
        {
            var response = await SendPostRequestAsync<string>(EnviromentHelper.GetUri($"{nameof(esMicrosoftOnlineServices)}/{nameof(CreateAdminRelationshipTerminateRequest)}"), relationshipId);
            if (!response.IsSuccess)
            {
                throw response.GetException();
            }
        }
    }
}
