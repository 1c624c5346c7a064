/*
 * Exposes Partner Center subscription, billing, budget and product-upgrade calls, and Azure
 * operations for one organization: security policy, Azure AD Domain Services setup and removal,
 * location, resource-group and virtual-network listing, and Log Analytics workspace keys. Most
 * Azure methods first check the organization's O365 settings with CheckSettingCorrectness. They
 * then build a new REST client for each call, with credentials from GetClientParameters. These
 * combine the organization's tenant, client id, secret and subscription with this instance's
 * partner user and application credentials. Partner Center calls go straight through to the shared
 * partner client. Many public methods log an exception and rethrow it with a bare throw, which
 * keeps the stack trace, while CheckAdminCredentials and GetCustomerBudget turn failures into a
 * return value.
 */
using System;
using System.Linq;
using System.Management.Automation.Runspaces;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi;
using TalleRex.Providers.o365.Api.Entities.AzureRestApi.LogAnalytics;
using TalleRex.Providers.o365.Api.Extensions;
using TalleRex.Providers.o365.Api.Interfaces;
using AzureLocation = TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnline, IMicrosoftOnlineServices
    {
        public TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription GetCustomerSubscription(string customerId, string subscriptionId)
        {
            try
            {
                // Reads one subscription of one customer through the partner client; any failure
                // is logged here and then passed on unchanged to the caller.
                return _partnerCenterApiClient.Value.GetCustomerSubscription(customerId, subscriptionId);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        public void UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName)
        {
            try
            {
                // Renames the subscription on the partner side; nothing is returned, so callers
                // learn of failure only through the rethrown exception.
                _partnerCenterApiClient.Value.UpdateSubscriptionFriendlyName(customerId, subscriptionId, newFriendlyName);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        public PartnerBillingProfile GetPartnerBillingProfile()
        {
            try
            {
                return _partnerCenterApiClient.Value.GetPartnerBillingProfile();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        public BoolResult CheckAdminCredentials(OrganizationO365Settings o365Settings)
        {
            // Starts as success; errors reported by the connect call or by an exception are added
            // below, and the caller reads the outcome from this result rather than from an
            // exception.
            BoolResult result = new BoolResult { IsSuccess = true };
            Runspace runspace = null;
            try
            {
                // Stays null if OpenRunspace throws, and the finally block then hands that null to
                // CloseRunspace.
                runspace = _runspaceHelper.OpenRunspace();
                object[] errorResult;
                // The connection attempt signs in with the organization's admin username and
                // password, plus the application client id, secret and refresh token; the final
                // false is passed as given.
                _runspaceHelper.ConnectToMsol(runspace, o365Settings.Username, o365Settings.Password, out errorResult,
                    TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, false);
                // Folds every error object into one message, each followed by "; ", e.g. {"a",
                // "b"} becomes "a; b; ".
                if (errorResult.Length != 0)
                    result.AddError(errorResult.Aggregate("", (s, o) => s + o + "; "));
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                // Exceptions do not escape: the message and the exception go into the result, so
                // the method still returns normally.
                result.AddError(ex.Message, ex);
            }
            finally
            {
                // Runs on success and on failure, so a runspace opened above is always handed back
                // to the helper.
                _runspaceHelper.CloseRunspace(runspace);
            }
            return result;
        }

        
        #region Work with budget

        public virtual void SetCustomerBudget(Guid tenantId, decimal budget)
        {
            // No try/catch here, unlike the getter below: any failure reaches the caller and is
            // not logged.
            PartnerCenterApiClientCustomers.Value.SetCustomerBudget(tenantId, budget);
        }

        public virtual decimal GetCustomerBudget(Guid tenantId)
        {
            try
            {
                // A missing budget (null) and any exception both come back as 0, so callers cannot
                // tell "no budget set" from a failed lookup.
                return PartnerCenterApiClientCustomers.Value.GetCustomerBudget(tenantId) ?? 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        #endregion

        #region Product Upgrades

        public AzureProductUpgradesEligibility CheckProductUpgradeEligibility(string tenantId)
        {
            // The product-upgrade calls here have no error handling and pass the partner client's
            // exceptions straight through.
            return _partnerCenterApiClient.Value.CheckProductUpgradeEligibility(tenantId);
        }

        public string CreateProductUpgradeRequest(string tenantId)
        {
            // Returns the string the partner client gives for the new upgrade request;
            // CheckStatusProductUpgradeRequest takes that value as its upgradeId.
            return _partnerCenterApiClient.Value.CreateProductUpgradeRequest(tenantId);
        }

        public bool CheckStatusProductUpgradeRequest(string tenantId, string upgradeId)
        {
            return _partnerCenterApiClient.Value.CheckStatusProductUpgradeRequest(tenantId, upgradeId);
        }

        public string GetAzurePlanCatalogItemId()
        {
            return _partnerCenterApiClient.Value.GetAzurePlanCatalogItemId();
        }

        public bool IsAssignApiAppWithRoleToSubscription(OrganizationO365Settings orgSettings, string role)
        {
            var client = GetClientAuthorization(orgSettings);
            // If no service principal with this name exists, the null-conditional makes objectId
            // null, and that null is still passed to GetRoleAsignments.
            var objectId = GetGraphApiClient(orgSettings).GetServicePrincipalByName(O365ServicePrincipalName)?.ObjectId;
            // True if any role assignment of that principal has a role name that matches the
            // requested role under EqualsCI.
            return client.GetRoleAsignments(objectId).Any(p => p.Properties.RoleName.EqualsCI(role));
        }

        #endregion

        #region SecurityPolicy

        public SecurityPolicy GetSecurityPolicy(OrganizationO365Settings o365Settings, string subscriptionId)
        {
            try
            {
                // The caller's subscriptionId takes priority; GetClientSecurityPolicy falls back
                // to the organization's configured subscription when it is null.
                var client = GetClientSecurityPolicy(o365Settings, subscriptionId);
                // The security resource provider is registered, if missing, before the policy is
                // read.
                client.RegisterResourceProviderIfNotExists("Microsoft.Security");
                return client.GetSecurityPolicy();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        public void UpdateSubscriptionSecurityPolicy(OrganizationO365Settings orgSettings, SecurityPolicy securityPolicy)
        {
            try
            {
                // Passing null means the organization's own subscription is always used:
                // AzurePlanSubscriptionId if set, otherwise SubscriptionId.
                var client = GetClientSecurityPolicy(orgSettings, null);
                client.RegisterResourceProviderIfNotExists("Microsoft.Security");
                client.UpdateSecurityPolicy(securityPolicy);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        private AzureRestApiClientSecurityPolicy GetClientSecurityPolicy(OrganizationO365Settings o365Settings,
            string subscriptionId)
        {
            string clientId;
            string clientSecret;
            string partnerUserName;
            string partnerPassword;
            string tenantId;
            string subsId;
            // Throws ApplicationException when tenant, client id or Azure settings are missing, so
            // no client is built from incomplete settings.
            GetClientParameters(o365Settings, out clientId, out clientSecret, out partnerUserName, out partnerPassword,
                out tenantId, out subsId);

            // subscriptionId ?? subsId lets an explicit subscription override the one stored in
            // the organization's Azure settings.
            var client = new AzureRestApiClientSecurityPolicy(clientId, clientSecret,
                partnerUserName, partnerPassword, tenantId, subscriptionId ?? subsId,
                TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken,
                UseRefreshTokenForApiAuth);
            return client;
        }
        #endregion

        private GraphApiClient InitGraphApiClientForManagementResource(OrganizationO365Settings orgSettings)
        {
            // The authority is MicrosoftLoginUrl combined with the tenant id in "D" format
            // (hyphenated, no braces); a missing TenantId is replaced by a new random Guid.
            var authority = new Uri(new Uri(MicrosoftLoginUrl), (orgSettings.TenantId ?? Guid.NewGuid()).ToString("D"));

            // Each `?? Guid.NewGuid()` below is evaluated on its own, so with a null TenantId the
            // tenant arguments and the authority each get a different random Guid.
            return new GraphApiClient(
                (orgSettings.TenantId ?? Guid.NewGuid()).ToString("D"),
                authority.ToString(),
                (orgSettings.ClientId ?? Guid.NewGuid()).ToString("D"),
                orgSettings.ClientSecret,
                "https://management.azure.com/",
                (orgSettings.TenantId ?? Guid.NewGuid()).ToString("D"),
                orgSettings.Username.Split('@').Last());
        }

        private void GetClientParameters(OrganizationO365Settings o365Settings, out string clientId, out string clientSecret,
            out string partnerUserName, out string partnerPassword, out string tenantId, out string subscriptionId)
        {
            // Both tenant and client id must be set; the later .Value calls depend on this check.
            if (!o365Settings.TenantId.HasValue || !o365Settings.ClientId.HasValue)
                throw new ApplicationException("Azure Tenant is not configured for Organization");
            if (o365Settings.OrganizationAzureSettings == null)
                throw new ApplicationException("Azure subscription is not exists");

            clientId = o365Settings.ClientId.Value.ToString();
            clientSecret = o365Settings.ClientSecret;
            // The partner credentials come from this instance, not from the organization's
            // settings.
            partnerUserName = PartnerUserName;
            partnerPassword = PartnerPassword;
            tenantId = o365Settings.TenantId.Value.ToString();
            // The Azure plan subscription wins over the legacy SubscriptionId when both are
            // present.
            subscriptionId = o365Settings.OrganizationAzureSettings.AzurePlanSubscriptionId ?? o365Settings.OrganizationAzureSettings.SubscriptionId;
        }

        #region Domain Services

        private AzureRestApiClientDomainServices GetClientDomainServices(OrganizationO365Settings o365Settings)
        {
            string clientId;
            string clientSecret;
            string partnerUserName;
            string partnerPassword;
            string tenantId;
            string subscriptionId;
            GetClientParameters(o365Settings, out clientId, out clientSecret,
                    out partnerUserName, out partnerPassword, out tenantId, out subscriptionId);

            return new AzureRestApiClientDomainServices(clientId, clientSecret,
                partnerUserName, partnerPassword, tenantId, subscriptionId,
                TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth); ;
        }

        public virtual void CreateAzureADDomainService(OrganizationO365Settings o365Settings, string azureLocation,
            string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace,
            string domainServiceSubnetName, string workloadSubnetName,
            string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            Log.WriteStart("CreateAzureADDomainService");
            try
            {
                // Runs inside the try, so a settings error is logged before it is rethrown.
                CheckSettingCorrectness(o365Settings);

                var client = GetClientDomainServices(o365Settings);
                var graphClient = GetGraphApiClient(o365Settings);
                // The Domain Services application needs a service principal in the tenant, and the
                // organization's admin must be in the administrator group; both are created only
                // if missing, so a repeat call does not create them twice.
                CreateServicePrincipalIfNeed(graphClient);
                CreateAdministrationGroupIfNeed(graphClient, o365Settings.Username);

                // The resource providers are registered before any resource group or
                // domain-service request is sent.
                client.RegisterResourceProviderIfNotExists(DomainServiceProviderNameSpace);
                client.RegisterResourceProviderIfNotExists("Microsoft.Network");

                // An existing resource group is reused as is; a new one is created in the
                // requested location.
                if (!client.CheckResourceGroupExistence(resourceGroupName))
                    client.CreateResourceGroup(resourceGroupName, azureLocation);

                // managedDomain is passed for two arguments in a row, so the service name and the
                // domain name are the same.
                client.CreateDomainService(resourceGroupName, managedDomain, managedDomain, azureLocation, virtualNetworkName,
                    virtualNetworkAddressSpace, domainServiceSubnetAddressRange, workloadSubnetAddressRange,
                    domainServiceSubnetName, workloadSubnetName);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        private void CheckSettingCorrectness(OrganizationO365Settings o365Settings)
        {
            // Only TenantId and the Azure settings are checked here; a missing ClientId is caught
            // later by GetClientParameters, with an ApplicationException instead.
            if (!o365Settings.TenantId.HasValue)
                throw new Exception("Tenant is not configured for Organization");
            if (o365Settings.OrganizationAzureSettings == null)
                throw new Exception("Azure subscription is not exists");
        }

        private void CreateServicePrincipalIfNeed(IGraphApiClient graphClient)
        {
            if (graphClient.GetServicePrincipal(DomainServicesAppId) == null)
                graphClient.NewServicePrincipal(DomainServicesAppId);
        }

        private void CreateAdministrationGroupIfNeed(IGraphApiClient graphClient, string adminUsername)
        {
            var group = graphClient.GetGroup(AdministratorGroup);
            if (group == null)
                graphClient.CreateGroup(AdministratorGroup, AdministratorGroupDescription, AdministratorGroupMailNikname,
                    securityEnabled: true, mailEnabled: false);
            // Read again after a possible creation, so the group object given to AddUserToGroup is
            // the one now in the directory.
            group = graphClient.GetGroup(AdministratorGroup);

            if (!graphClient.GetGroupUsers(AdministratorGroup).Any(user => user.UserPrincipalName.Equals(adminUsername, StringComparison.OrdinalIgnoreCase)))
                graphClient.AddUserToGroup(group, adminUsername);
        }

        public virtual AzureResource GetAzureADDomainService(OrganizationO365Settings o365Settings)
        {
            
            // This check and the client creation are outside the try, so their exceptions reach
            // the caller without being logged here.
            CheckSettingCorrectness(o365Settings);
            
            var client = GetClientDomainServices(o365Settings);

            try
            {
                // Azure REST filter that matches resources of the domain-service type under its
                // provider namespace.
                var filter = $"resourceType eq '{DomainServiceProviderNameSpace}/{DomainServiceType}'";
                var resources = client.GetResources(filter);
                if (!resources.Any())
                    return null;
                // Only the first matching resource is reported, even when there are several.
                var resource = resources[0];
                var azureResource = new AzureResource
                {
                    Name = resource.Name,
                    Location = resource.Location,
                    GroupName = resource.Id.Split('/')[4]
                };

                var locations = client.GetAzureLocations();
                // Left null when no location with that name is in the list returned by
                // GetAzureLocations.
                azureResource.LocationDisplayname = locations.FirstOrDefault(location => location.Name == azureResource.Location)?.DisplayName;

                return azureResource;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        public void RemoveAzureADDomainService(OrganizationO365Settings o365Settings, bool removeVirtualNetworkAndResourceGroup)
        {
            CheckSettingCorrectness(o365Settings);
            var client = GetClientDomainServices(o365Settings);
            try
            {
                var domainServiceList = client.GetDomainServies();
                if (!domainServiceList.Any())
                    return;
                // Only the first domain service is removed; an empty list makes the method return
                // with nothing changed.
                var domainService = domainServiceList.First();
                client.DeleteResourceById(domainService.Id);
                if (removeVirtualNetworkAndResourceGroup)
                {
                    var apiVirtualNetworks = client.GetVirtualNetworks(domainService.ResourceGroup);
                    // The domain service's network is the one that has a subnet whose id equals
                    // the subnet id in the domain service's properties.
                    var domainServiceVN = apiVirtualNetworks.FirstOrDefault(network => network.Properties.Subnets.Any(subnet => subnet.Id == domainService.Properties.SubnetId));
                    if (domainServiceVN != null)
                    {
                        var apiNetworkInterface = client.GetNetworkInterfaces();
                        // The network is kept if any network interface has an IP configuration on
                        // any of its subnets, so networks still in use are not deleted.
                        var anySubnetIsReferenceCurrentVN = apiNetworkInterface.Any(networkInterface => networkInterface.Properties.IpConfigurations.Any(configurations => domainServiceVN.Properties.Subnets.Any(subnet => subnet.Id == configurations.Properties.Subnet.Id)));
                        if (!anySubnetIsReferenceCurrentVN)
                            client.DeleteResourceById(domainServiceVN.Id);
                    }

                    // The condition ++tryAttempt <= 3 lets the group be checked with tryAttempt 0,
                    // 1, 2 and 3, that is four times with 5 s sleeps between them. If the group
                    // still holds resources after the fourth check, it is left in place and no
                    // error is raised.
                    var tryAttempt = 0;
                    do
                    {
                        var resourceOfGroup = client.GetResourcesOfResourceGroup(domainService.ResourceGroup);
                        if (!resourceOfGroup.Any())
                        {
                            client.DeleteResourceGroup(domainService.ResourceGroup);
                            // The logged attempts value is the number of waits that came before
                            // the group was found empty.
                            Log.WriteInfo($"Delete Resource Group '{domainService.ResourceGroup}', attempts={tryAttempt}");
                            break;
                        }
                        // На удаление VN портребуется время
                        System.Threading.Thread.Sleep(5000);
                    } while (++tryAttempt <= 3);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        public AzureLocation[] GetAzureDomainServiceLocations(OrganizationO365Settings o365Settings)
        {
            // Narrows the generic location query to the domain-service resource type.
            return GetAzureLocationsForResourceType(o365Settings, DomainServiceProviderNameSpace, DomainServiceType);
        }

        public AzureLocation[] GetAzureLocationsForResourceType(OrganizationO365Settings o365Settings, string providerNameSpace, string resourceTypeName)
        {
            try
            {
                CheckSettingCorrectness(o365Settings);
                // Any provider namespace and resource type are queried through the domain-services
                // client, which offers the location lookup.
                var apiLocations = GetClientDomainServices(o365Settings).GetAzureLocationsForResourceType(providerNameSpace, resourceTypeName);

                // Each API location becomes the AzureRM AzureLocation type (see the alias at the
                // top), keeping only the name and the display name.
                return apiLocations.Select(location => new AzureLocation
                {
                    Location = location.Name,
                    Displayname = location.DisplayName
                }).ToArray();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        public AzureResourceGroup[] GetAzureResourceGroups(OrganizationO365Settings o365Settings)
        {
            try
            {
                CheckSettingCorrectness(o365Settings);
                // Only the name and location of each resource group are copied to the returned
                // array.
                var apiResourceGroups = GetClientDomainServices(o365Settings).GetResourceGroups();

                return apiResourceGroups.Select(resourceGroup => new AzureResourceGroup
                {
                    Name = resourceGroup.Name,
                    LocationName = resourceGroup.Location
                }).ToArray();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        public AzureVirtualNetwork[] GetAzureVirtualNetworks(OrganizationO365Settings o365Settings, string resourceGroupName)
        {
            try
            {
                CheckSettingCorrectness(o365Settings);
                var apiVirtualNetworks = GetClientDomainServices(o365Settings).GetVirtualNetworks(resourceGroupName);

                return apiVirtualNetworks.Select
                    (
                        network => new AzureVirtualNetwork
                        {
                            Name = network.Name,
                            LocationName = network.LocationName,
                            AddressRange = network.Properties.AddressSpace.AddressPrefixes.FirstOrDefault(),
                            Subnets = network.Properties.Subnets.Select(s => new AzureSubnet
                            {
                                Name = s.Name,
                                AddressRange = s.Properties.AddressPrefix
                            }).ToArray()
                        }
                    ).ToArray();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        #endregion

        #region Azure OMS

        private AzureRestApiClientLogAnalytics GetClientLogAnalytics(OrganizationO365Settings o365Settings)
        {
            string clientId;
            string clientSecret;
            string partnerUserName;
            string partnerPassword;
            string tenantId;
            string subscriptionId;
            GetClientParameters(o365Settings, out clientId, out clientSecret,
                    out partnerUserName, out partnerPassword, out tenantId, out subscriptionId);

            // Built with the same parameters and rules as the other REST clients, including the
            // organization's default subscription.
            return new AzureRestApiClientLogAnalytics(clientId, clientSecret,
                partnerUserName, partnerPassword, tenantId, subscriptionId,
                TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken, UseRefreshTokenForApiAuth); ;
        }

        public AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(OrganizationO365Settings o365Settings,
            string resourceGroupName, string workspaceName)
        {
            Log.WriteStart(nameof(GetAzureOmsWorkspaceSharedKeys));
            try
            {
                CheckSettingCorrectness(o365Settings);

                var client = GetClientLogAnalytics(o365Settings);
                // The Log Analytics provider is registered, if missing, before the workspace keys
                // are read.
                client.RegisterResourceProviderIfNotExists("Microsoft.OperationalInsights");

                var sharedKe = client.GetWorkspaceSharedKeys(resourceGroupName, workspaceName);
                // Only the primary and secondary keys are copied into a new object, so the API
                // response type stays inside this class.
                return new AzureOmsWorkspaceSharedKeys
                {
                    PrimarySharedKey = sharedKe.PrimarySharedKey,
                    SecondarySharedKey = sharedKe.SecondarySharedKey
                };
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
            finally
            {
                // In finally, so the end of the call is logged whether the keys were returned or
                // an exception was rethrown.
                Log.WriteEnd(nameof(GetAzureOmsWorkspaceSharedKeys));
            }
        }

        #endregion
    }
}
