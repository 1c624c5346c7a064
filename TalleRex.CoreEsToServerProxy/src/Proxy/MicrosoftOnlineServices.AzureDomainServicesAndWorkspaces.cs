/*
 * Exposes Azure administration operations as blocking calls that forward their arguments to a
 * remote endpoint. These operations cover federation domains, Azure AD domain services, Azure
 * locations, resource groups, virtual networks, OMS workspaces, role assignments and distribution
 * group membership. Every method picks an endpoint from EnviromentHelper, hands a request body to
 * the inherited SendPostRequestAsync, and waits on it through AsyncHelpers.RunSync. A response
 * whose IsSuccess is false becomes a plain Exception carrying its Error text; otherwise typed
 * methods return Data and void methods simply return. The methods here keep no fields of their
 * own, so each call depends only on its arguments and the inherited sending logic.
 */
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using System;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Common.Enums;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureRM;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        /// <summary>
        /// Sends the settings and the new domain name wrapped in an anonymous object whose property
        /// names mirror the parameter names, so renaming a property changes the body handed to
        /// SendPostRequestAsync. Returns the FederationDomain array carried in the response, not a
        /// single added domain.
        /// </summary>
        public FederationDomain[] AddFederationDomain(OrganizationO365Settings o365Settings, string domainName)
        {
            // RunSync lets this method return a plain array instead of a task; the lambda's body,
            // and so the post itself, runs only when RunSync invokes it.
            ApiResponse<FederationDomain[]> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<FederationDomain[], object>(
                      EnviromentHelper.AddFederationDomain,
                      new
                      {
                          o365Settings = o365Settings,
                          domainName = domainName
                      })
              );

            // Data is read only after this check, so on failure callers get an exception instead
            // of a response. Because the thrown type is the base Exception, callers cannot catch
            // this failure by a narrower type and must rely on the Error message text.
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Takes a whole FederationDomain object rather than a name, unlike AddFederationDomain,
        /// and sends it under the property domain. The response again carries a FederationDomain
        /// array, returned from Data after the success check.
        /// </summary>
        public FederationDomain[] RemoveFederationDomain(OrganizationO365Settings o365Settings, FederationDomain domain)
        {
            ApiResponse<FederationDomain[]> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<FederationDomain[], object>(
                      EnviromentHelper.RemoveFederationDomain,
                      new
                      {
                          o365Settings = o365Settings,
                          domain = domain
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// The old name, the new name and the DomainStatus value travel together in one request
        /// body, so all three are sent in a single call. Nothing here checks that domainOld differs
        /// from domainNew or that either string is non-empty.
        /// </summary>
        public FederationDomain[] ChangeFederationDomain(OrganizationO365Settings o365Settings, string domainOld, string domainNew, DomainStatus status)
        {
            ApiResponse<FederationDomain[]> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<FederationDomain[], object>(
                      EnviromentHelper.ChangeFederationDomain,
                      new
                      {
                          o365Settings = o365Settings,
                          domainOld = domainOld,
                          domainNew = domainNew,
                          status = status
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Forwards all ten parameters unchanged, including the address space and both subnet
        /// ranges as plain strings. None of the ranges are parsed or compared here, and the method
        /// returns nothing on success.
        /// </summary>
        public void CreateAzureADDomainService(OrganizationO365Settings o365Settings, string azureLocation, string managedDomain,
            string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName,
            string workloadSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange)
        {
            ApiResponse result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync(
                      EnviromentHelper.CreateAzureADDomainService,
                      new
                      {
                          o365Settings = o365Settings,
                          azureLocation = azureLocation,
                          managedDomain = managedDomain,
                          resourceGroupName = resourceGroupName,
                          virtualNetworkName = virtualNetworkName,
                          virtualNetworkAddressSpace = virtualNetworkAddressSpace,
                          domainServiceSubnetName = domainServiceSubnetName,
                          workloadSubnetName = workloadSubnetName,
                          domainServiceSubnetAddressRange = domainServiceSubnetAddressRange,
                          workloadSubnetAddressRange = workloadSubnetAddressRange
                      })
              );

            // A void call still needs this check, because otherwise a failed creation would return
            // normally and look the same to the caller as a successful one.
            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// This is the only method here that sends ExchangeOnlineCredentials instead of
        /// OrganizationO365Settings. The member array and updateType are forwarded as given;
        /// updateType is not interpreted in this method.
        /// </summary>
        public void UpdateDistributionGroupMembers(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineAccount[] members, UpdateType updateType)
        {
            ApiResponse result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync(
                      EnviromentHelper.UpdateDistributionGroupMembers,
                      new
                      {
                          credentials = credentials,
                          identity = identity,
                          members = members,
                          updateType = updateType
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// The boolean is passed through as-is. The call reports only success or failure, never
        /// which resources were affected.
        /// </summary>
        public void RemoveAzureADDomainService(OrganizationO365Settings o365Settings, bool removeVirtualNetworkAndResourceGroup)
        {
            ApiResponse result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync(
                      EnviromentHelper.RemoveAzureADDomainService,
                      new
                      {
                          o365Settings = o365Settings,
                          removeVirtualNetworkAndResourceGroup = removeVirtualNetworkAndResourceGroup
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Unlike the methods that wrap their arguments, this one passes o365Settings itself as the
        /// request body, typed as OrganizationO365Settings. The body is therefore the settings
        /// object, not an object with an o365Settings property.
        /// </summary>
        public AzureLocation[] GetAzureDomainServiceLocations(OrganizationO365Settings o365Settings)
        {
            ApiResponse<AzureLocation[]> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<AzureLocation[], OrganizationO365Settings>(
                      EnviromentHelper.GetAzureDomainServiceLocations,
                      o365Settings
                   )
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// providerNameSpace and resourceTypeName are sent as given, wrapped with the settings.
        /// This is the wrapped body shape, unlike GetAzureDomainServiceLocations, even though both
        /// methods return AzureLocation arrays.
        /// </summary>
        public AzureLocation[] GetAzureLocationsForResourceType(OrganizationO365Settings o365Settings, string providerNameSpace, string resourceTypeName)
        {
            ApiResponse<AzureLocation[]> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<AzureLocation[], object>(
                      EnviromentHelper.GetAzureLocationsForResourceType,
                      new
                      {
                          o365Settings = o365Settings,
                          providerNameSpace = providerNameSpace,
                          resourceTypeName = resourceTypeName
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Sends the settings object directly as the body, as GetAzureDomainServiceLocations does,
        /// and returns the resource-group array from Data.
        /// </summary>
        public AzureResourceGroup[] GetAzureResourceGroups(OrganizationO365Settings o365Settings)
        {
            ApiResponse<AzureResourceGroup[]> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<AzureResourceGroup[], OrganizationO365Settings>(
                      EnviromentHelper.GetAzureResourceGroups,
                      o365Settings
                   )
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Wraps resourceGroupName with the settings. A null or empty name is not rejected here and
        /// is sent as is.
        /// </summary>
        public AzureVirtualNetwork[] GetAzureVirtualNetworks(OrganizationO365Settings o365Settings, string resourceGroupName)
        {
            ApiResponse<AzureVirtualNetwork[]> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<AzureVirtualNetwork[], object>(
                      EnviromentHelper.GetAzureVirtualNetworks,
                      new
                      {
                          o365Settings = o365Settings,
                          resourceGroupName = resourceGroupName
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Returns a single AzureResource rather than an array, and sends the bare settings object
        /// as the body.
        /// </summary>
        public AzureResource GetAzureADDomainService(OrganizationO365Settings o365Settings)
        {
            ApiResponse<AzureResource> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<AzureResource, OrganizationO365Settings>(
                      EnviromentHelper.GetAzureADDomainService,
                      o365Settings
                   )
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Identifies the workspace by resource group and workspace name together. The shared-keys
        /// object is returned exactly as it arrives in Data.
        /// </summary>
        public AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName)
        {
            ApiResponse<AzureOmsWorkspaceSharedKeys> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<AzureOmsWorkspaceSharedKeys, object>(
                      EnviromentHelper.GetAzureOmsWorkspaceSharedKeys,
                      new
                      {
                          o365Settings = o365Settings,
                          resourceGroupName = resourceGroupName,
                          workspaceName = workspaceName
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// The boolean on is sent alongside eventLog in the same body, and neither value is
        /// interpreted here. Only the success flag comes back, so the caller learns nothing about
        /// the resulting workspace state.
        /// </summary>
        public void SetupAzureOmsWorkspaceEventLog(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string eventLog, bool on)
        {
            ApiResponse result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync(
                      EnviromentHelper.SetupAzureOmsWorkspaceEventLog,

                      new
                      {
                          o365Settings = o365Settings,
                          resourceGroupName = resourceGroupName,
                          workspaceName = workspaceName,
                          eventLog = eventLog,
                          on = on
                      }
                   )
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// retentionInDays, the event-log name array and the SkuNameEnum value are forwarded
        /// without range or null checks. For example, a retention of 0 or a null array is sent
        /// unchanged. The workspace returned comes from Data after the success check.
        /// </summary>
        public AzureOMSWorkspace CreateOrUpdateAzureOMSWorkspace(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, SkuNameEnum skuName)
        {
            ApiResponse<AzureOMSWorkspace> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<AzureOMSWorkspace, object>(
                      EnviromentHelper.CreateOrUpdateAzureOMSWorkspace,
                      new
                      {
                          o365Settings = o365Settings,
                          resourceGroupName = resourceGroupName,
                          workspaceName = workspaceName,
                          azureLocation = azureLocation,
                          retentionInDays = retentionInDays,
                          windowsEventLogNames = windowsEventLogNames,
                          skuName = skuName
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Removal reports no data. A failed response raises an exception, and any other outcome
        /// returns normally.
        /// </summary>
        public void RemoveAzureOMSWorkspace(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName)
        {
            ApiResponse result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync(
                      EnviromentHelper.RemoveAzureOMSWorkspace,
                      new
                      {
                          o365Settings = o365Settings,
                          resourceGroupName = resourceGroupName,
                          workspaceName = workspaceName
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Sends the bare settings object, as the other settings-only listing calls do, and returns
        /// the workspace array from Data.
        /// </summary>
        public AzureOMSWorkspace[] GetAzureOMSWorkspaces(OrganizationO365Settings o365Settings)
        {
            ApiResponse<AzureOMSWorkspace[]> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<AzureOMSWorkspace[], OrganizationO365Settings>(
                      EnviromentHelper.GetAzureOMSWorkspaces,
                      o365Settings
                   )
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Uses the same resource group and workspace name pair as the key and workspace methods,
        /// and returns the AzureActivityItem array carried in Data.
        /// </summary>
        public AzureActivityItem[] QueryAzureActivityAlerts(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName)
        {
            ApiResponse<AzureActivityItem[]> result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<AzureActivityItem[], object>(
                      EnviromentHelper.QueryAzureActivityAlerts,
                      new
                      {
                          o365Settings = o365Settings,
                          resourceGroupName = resourceGroupName,
                          workspaceName = workspaceName
                      })
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// Sends the bare settings object like the listing methods but expects no data back.
        /// Success is therefore signalled only by the absence of an exception.
        /// </summary>
        public void  AssignRequiredRolesIfNotExists(OrganizationO365Settings o365Settings)
        {
            ApiResponse result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync(
                      EnviromentHelper.AssignRequiredRolesIfNotExists,
                      o365Settings
                   )
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Uses the single-type-argument SendPostRequestAsync overload with a third argument of
        /// true. Only this method and DeleteAzureRoleFromUser call it that way, so any effect of
        /// that argument reaches role assignment and removal alone.
        /// </summary>
        public void AssignAzureRoleToUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName)
        {
            ApiResponse result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<object>(
                      EnviromentHelper.AssignAzureRoleToUser,
                      new
                      {
                          o365Settings = o365Settings,
                          userPrincipalName = userPrincipalName,
                          objectId = objectId,
                          roleName = roleName
                      },
                      true)
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Mirrors AssignAzureRoleToUser field for field, including the trailing true, and differs
        /// only in the endpoint. userPrincipalName and objectId are both sent, and neither is
        /// checked or reconciled here.
        /// </summary>
        public void DeleteAzureRoleFromUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName)
        {
            ApiResponse result = AsyncHelpers.RunSync(
                  () => SendPostRequestAsync<object>(
                      EnviromentHelper.DeleteAzureRoleFromUser,
                      new
                      {
                          o365Settings = o365Settings,
                          userPrincipalName = userPrincipalName,
                          objectId = objectId,
                          roleName = roleName
                      },
                      true)
              );

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>The one-argument form: the organization's own subscription.</summary>
        public AzureRoleDefinition[] GetAzureRoleDefinitions(OrganizationO365Settings o365Settings) => GetAzureRoleDefinitions(o365Settings, null);

        /// <summary>The one-argument form: the organization's own subscription.</summary>
        public AzureUserRoleAssignment[] GetAzureUserRoleAssignments(OrganizationO365Settings o365Settings) => GetAzureUserRoleAssignments(o365Settings, null);
    }
}
