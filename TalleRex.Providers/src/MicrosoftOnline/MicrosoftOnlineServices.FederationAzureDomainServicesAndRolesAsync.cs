/*
 * Forwards Microsoft Online operations through the inherited proxy's Invoke: federation settings
 * and domains, Azure AD domain services, Azure Resource Manager lookups, OMS workspaces and Azure
 * role assignments. Each method puts its parameters, in declaration order, into an object array
 * and passes that array with a fixed operation name to the generic or non-generic Invoke. It
 * returns the task Invoke produces without awaiting it, so any result or failure reaches the
 * caller through that task. No method validates, copies or converts its arguments, so nulls, empty
 * strings and empty arrays reach Invoke exactly as given. Every method carries
 * DebuggerStepThrough, so the debugger steps over these wrappers into the code they call.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using TalleRex.Core.Web;
    
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <summary>
        /// Sends four positional arguments, the settings followed by the organization, user
        /// principal name and Azure object id, under "GetSkypeOnlineUserGeneralSettings". The type
        /// argument given to Invoke is the only thing that fixes the SkypeOnlineUser result type.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser> GetSkypeOnlineUserGeneralSettingsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId) {
            // The operation name string is the only link between this method and the operation
            // Invoke calls. It is the method name without the Async suffix, and the compiler
            // cannot catch a misspelling of it.
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser>("GetSkypeOnlineUserGeneralSettings", new object[] {
                        o365Settings,
                        organizationId,
                        userPrincipalName,
                        azureObjectId});
        }
        
        /// <summary>
        /// Takes only the settings object and types its result as TenantFederationSettings, the
        /// same type SetFederationSettingsAsync accepts, so a value read here can be edited and
        /// passed to the setter.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings> GetFederationSettingsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings>("GetFederationSettings", new object[] {
                        o365Settings});
        }

        /// <summary>
        /// Sends the whole TenantFederationSettings object as the second array element rather than
        /// individual fields, and its task also yields a TenantFederationSettings value.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings> SetFederationSettingsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings federationSettings) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings>("SetFederationSettings", new object[] {
                        o365Settings,
                        federationSettings});
        }

        /// <summary>
        /// The accessType enum is boxed into the object array. The result is typed as a
        /// FederationDomain array rather than as settings, matching the get, add, remove and change
        /// domain methods.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> SetFederationExternalAccessTypeAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationExternalAccessType accessType) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]>("SetFederationExternalAccessType", new object[] {
                        o365Settings,
                        accessType});
        }
        
        /// <summary>
        /// Uses the non-generic Invoke, so the returned task carries no value. The bool is boxed as
        /// the second array element.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task SetFederationAllowPublicUsersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool allowPublicUsers) {
            return base.Invoke("SetFederationAllowPublicUsers", new object[] {
                        o365Settings,
                        allowPublicUsers});
        }
        
        /// <summary>
        /// Lists the federation domains. It shares the FederationDomain[] result type with the add,
        /// remove, change and access-type methods, so one code path can consume all of their
        /// results.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> GetFederationDomainsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]>("GetFederationDomains", new object[] {
                        o365Settings});
        }
        
        /// <summary>
        /// Identifies the domain to add by a plain string, while removal takes a FederationDomain
        /// object. A null or empty domainName is forwarded unchanged.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> AddFederationDomainAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string domainName) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]>("AddFederationDomain", new object[] {
                        o365Settings,
                        domainName});
        }
        
        /// <summary>
        /// Takes a FederationDomain object of the same type as the elements returned by the get and
        /// add methods. An element from one of those arrays can therefore be passed straight back.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> RemoveFederationDomainAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain domain) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]>("RemoveFederationDomain", new object[] {
                        o365Settings,
                        domain});
        }

        /// <summary>
        /// Sends domainOld, domainNew and status in that order. Both domain names are strings, so
        /// swapping them at a call site still compiles but reverses the change.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> ChangeFederationDomainAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string domainOld, string domainNew, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.DomainStatus status) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]>("ChangeFederationDomain", new object[] {
                        o365Settings,
                        domainOld,
                        domainNew,
                        status});
        }

        /// <summary>
        /// Sends ten positional arguments, nine of them strings. The array order must mirror the
        /// parameter list exactly: for example, workloadSubnetName is the eighth element and
        /// domainServiceSubnetAddressRange the ninth, and swapping them compiles silently.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task CreateAzureADDomainServiceAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string workloadSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange) {
            // No value is returned, so completion of the task is the only outcome a caller can
            // observe.
            return base.Invoke("CreateAzureADDomainService", new object[] {
                        o365Settings,
                        azureLocation,
                        managedDomain,
                        resourceGroupName,
                        virtualNetworkName,
                        virtualNetworkAddressSpace,
                        domainServiceSubnetName,
                        workloadSubnetName,
                        domainServiceSubnetAddressRange,
                        workloadSubnetAddressRange});
        }

        /// <summary>
        /// Takes ExchangeOnlineCredentials where the other methods here take
        /// OrganizationO365Settings. It sends the members array as one element alongside the
        /// identity and UpdateType, and an empty or null array is passed on as is.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateDistributionGroupMembersAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount[] members, TalleRex.Providers.Common.Enums.UpdateType updateType) {
            return base.Invoke("UpdateDistributionGroupMembers", new object[] {
                        credentials,
                        identity,
                        members,
                        updateType});
        }
        
        /// <summary>
        /// The bool is the only control over whether the virtual network and resource group go
        /// along with the domain service. It is boxed as the second element, and the task returns
        /// nothing.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task RemoveAzureADDomainServiceAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool removeVirtualNetworkAndResourceGroup) {
            return base.Invoke("RemoveAzureADDomainService", new object[] {
                        o365Settings,
                        removeVirtualNetworkAndResourceGroup});
        }
        
        /// <summary>
        /// Takes only the settings. GetAzureLocationsForResourceTypeAsync is the variant that lets
        /// the caller name the provider namespace and resource type explicitly.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[]> GetAzureDomainServiceLocationsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[]>("GetAzureDomainServiceLocations", new object[] {
                        o365Settings});
        }
        
        /// <summary>
        /// Sends providerNameSpace before resourceTypeName. Both are strings, so their order at the
        /// call site is not checked by the compiler.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[]> GetAzureLocationsForResourceTypeAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string providerNameSpace, string resourceTypeName) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[]>("GetAzureLocationsForResourceType", new object[] {
                        o365Settings,
                        providerNameSpace,
                        resourceTypeName});
        }
        
        /// <summary>
        /// Returns resource groups as an AzureResourceGroup array. A group's name is what
        /// GetAzureVirtualNetworksAsync and the OMS methods take as resourceGroupName.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[]> GetAzureResourceGroupsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[]>("GetAzureResourceGroups", new object[] {
                        o365Settings});
        }

        /// <summary>
        /// The resourceGroupName second argument limits the lookup to one group. It is forwarded
        /// without a null or empty check.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[]> GetAzureVirtualNetworksAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[]>("GetAzureVirtualNetworks", new object[] {
                        o365Settings,
                        resourceGroupName});
        }

        /// <summary>
        /// Unlike the surrounding lookups, types its result as a single AzureResource rather than
        /// an array.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource> GetAzureADDomainServiceAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource>("GetAzureADDomainService", new object[] {
                        o365Settings});
        }
        
        /// <summary>
        /// Identifies the workspace by resourceGroupName then workspaceName, the same pair and
        /// order used by the event log, removal and activity alert methods.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOmsWorkspaceSharedKeys> GetAzureOmsWorkspaceSharedKeysAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOmsWorkspaceSharedKeys>("GetAzureOmsWorkspaceSharedKeys", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName});
        }

        /// <summary>
        /// Sends five arguments: settings, resource group, workspace, event log name and the on
        /// flag. The bool is boxed last, and the task carries no value.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task SetupAzureOmsWorkspaceEventLogAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string eventLog, bool on) {
            return base.Invoke("SetupAzureOmsWorkspaceEventLog", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName,
                        eventLog,
                        on});
        }
        
        /// <summary>
        /// Builds a seven-element array. The int retentionInDays and the skuName enum are boxed,
        /// and windowsEventLogNames stays one element holding the whole string array rather than
        /// being spread into separate arguments.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace> CreateOrUpdateAzureOMSWorkspaceAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, TalleRex.Providers.MicrosoftOnlineServices.AzureRM.SkuNameEnum skuName) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace>("CreateOrUpdateAzureOMSWorkspace", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName,
                        azureLocation,
                        retentionInDays,
                        windowsEventLogNames,
                        skuName});
        }
        
        /// <summary>
        /// Shares its parameter list and order with GetAzureOmsWorkspaceSharedKeysAsync and
        /// QueryAzureActivityAlertsAsync. Only the operation name decides that this call removes
        /// the workspace.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task RemoveAzureOMSWorkspaceAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName) {
            return base.Invoke("RemoveAzureOMSWorkspace", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName});
        }
        
        /// <summary>
        /// Takes only the settings and returns an AzureOMSWorkspace array, the element type
        /// CreateOrUpdateAzureOMSWorkspaceAsync also yields.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace[]> GetAzureOMSWorkspacesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace[]>("GetAzureOMSWorkspaces", new object[] {
                        o365Settings});
        }

        /// <summary>
        /// Returns activity items for one workspace as an AzureActivityItem array, addressed by
        /// resource group then workspace name.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureActivityItem[]> QueryAzureActivityAlertsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureActivityItem[]>("QueryAzureActivityAlerts", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName});
        }
     
        /// <summary>
        /// Passes no role names or users, only the settings. Whatever roles it concerns are decided
        /// by the operation it names, not by this method.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task AssignRequiredRolesIfNotExistsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return base.Invoke("AssignRequiredRolesIfNotExists", new object[] {
                        o365Settings});
        }
        
        /// <summary>
        /// Has the same signature and argument order as DeleteAzureRoleFromUserAsync. Only the
        /// operation name string separates assigning a role from deleting one.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task AssignAzureRoleToUserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName) {
            return base.Invoke("AssignAzureRoleToUser", new object[] {
                        o365Settings,
                        userPrincipalName,
                        objectId,
                        roleName});
        }
        
        /// <summary>
        /// Sends userPrincipalName, objectId and roleName after the settings, the same order as
        /// AssignAzureRoleToUserAsync. The three strings can be swapped at a call site without a
        /// compile error.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task DeleteAzureRoleFromUserAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName) {
            return base.Invoke("DeleteAzureRoleFromUser", new object[] {
                        o365Settings,
                        userPrincipalName,
                        objectId,
                        roleName});
        }

        /// <summary>
        /// Takes only the settings and types the result as an AzureRoleDefinition array. A
        /// definition's role name is the kind of value the assign and delete methods take as
        /// roleName.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[]> GetAzureRoleDefinitionsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            return base.Invoke<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[]>("GetAzureRoleDefinitions", new object[] {
                        o365Settings});
        }
    }
}
