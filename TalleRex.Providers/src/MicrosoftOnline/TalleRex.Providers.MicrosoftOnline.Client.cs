/*
 * Forwards calls for federation domains, Azure AD domain services, Azure locations, resource
 * groups, virtual networks, log workspaces, role assignments, activity alerts and distribution
 * group membership to a remote SOAP web service. Each method packs its arguments into an object
 * array in parameter order and passes it, with the operation name, to the inherited Invoke.
 * Non-void methods then cast the first element of the returned array to their declared type. Every
 * method carries the same document/literal wrapped binding and sends the class member named
 * Settings as a SOAP header, so that member is state shared by all calls. No method checks its
 * arguments or the reply locally, so any error reaches the caller only through Invoke.
 */
namespace TalleRex.Providers.MicrosoftOnline {
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using System.Web.Services;
	using TalleRex.Core.Web;
	using TalleRex.Providers.HostedSolution;
	using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
	using TalleRex.Providers.ExchangeOnlineServices;
	using TalleRex.Providers.Common.Enums;
	using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
	using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
	
	
	public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        /// <summary>
        /// The action, the request and response namespaces and the wrapped literal style must match
        /// the server's contract. In wrapped style the arguments travel as child elements of one
        /// element named after the operation, so the order of the Invoke array matters. The
        /// Settings header attribute puts the class member of that name into the SOAP header of
        /// this call.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetFederationExternalAccessType", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public FederationDomain[] SetFederationExternalAccessType(OrganizationO365Settings o365Settings, FederationExternalAccessType accessType) {
            // The string passed to Invoke is the same as the method name and the last segment of
            // the action. Keep all three identical when renaming. The array lists o365Settings
            // first and accessType second, following the parameter list.
            object[] results = this.Invoke("SetFederationExternalAccessType", new object[] {
                        o365Settings,
                        accessType});
            // The reply value sits in the first slot of the result array. A null element stays
            // null after the cast. An element of another type would throw InvalidCastException
            // here.
            return ((FederationDomain[])(results[0]));
        }
        
        /// <summary>
        /// This operation returns nothing, but it still uses the same binding and the same Settings
        /// header as the others.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetFederationAllowPublicUsers", RequestNamespace="htt" +
            "p://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void SetFederationAllowPublicUsers(OrganizationO365Settings o365Settings, bool allowPublicUsers) {
            // The array returned by Invoke is ignored because the operation has no return value.
            // The flag goes second, after the settings.
            this.Invoke("SetFederationAllowPublicUsers", new object[] {
                        o365Settings,
                        allowPublicUsers});
        }
        
        /// <summary>
        /// This is a read-only query whose only argument is the organization settings.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetFederationDomains", RequestNamespace="http" +
            "://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public FederationDomain[] GetFederationDomains(OrganizationO365Settings o365Settings) {
            // A one-element argument array carries just the settings object.
            object[] results = this.Invoke("GetFederationDomains", new object[] {
                        o365Settings});
            // The reply is read as a FederationDomain array, the same shape returned by the add,
            // remove, change and external-access calls.
            return ((FederationDomain[])(results[0]));
        }
        
        /// <summary>
        /// The domain is sent by name as a plain string.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AddFederationDomain", RequestNamespace="http" +
            "://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public FederationDomain[] AddFederationDomain(OrganizationO365Settings o365Settings, string domainName) {
            // The settings go first and the domain name second.
            object[] results = this.Invoke("AddFederationDomain", new object[] {
                        o365Settings,
                        domainName});
            // The reply is cast to a FederationDomain array, like the other federation calls.
            return ((FederationDomain[])(results[0]));
        }
        
        /// <summary>
        /// This operation takes a whole FederationDomain rather than a name. Only the parts of that
        /// object that the XML serializer writes reach the server.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/RemoveFederationDomain", RequestNamespace="htt" +
            "p://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public FederationDomain[] RemoveFederationDomain(OrganizationO365Settings o365Settings, FederationDomain domain) {
            // The domain object is placed second in the array, after the settings.
            object[] results = this.Invoke("RemoveFederationDomain", new object[] {
                        o365Settings,
                        domain});
            // The result is cast to the same FederationDomain array type used by the other
            // federation operations.
            return ((FederationDomain[])(results[0]));
        }
        
        /// <summary>
        /// This operation carries four values: the settings, the old name, the new name and a
        /// DomainStatus.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/ChangeFederationDomain", RequestNamespace="ht" +
            "tp://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public FederationDomain[] ChangeFederationDomain(OrganizationO365Settings o365Settings, string domainOld, string domainNew, DomainStatus status) {
            // domainOld and domainNew are both strings, so swapping them would still compile and
            // send the names in reverse. The array order must stay old, then new, then status.
            object[] results = this.Invoke("ChangeFederationDomain", new object[] {
                        o365Settings,
                        domainOld,
                        domainNew,
                        status});
            // The first result element is cast to FederationDomain[].
            return ((FederationDomain[])(results[0]));
        }
        
        /// <summary>
        /// This operation has ten parameters, nine of them strings. A mistake in the argument order
        /// would not be caught at compile time.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateAzureADDomainService", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void CreateAzureADDomainService(OrganizationO365Settings o365Settings, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string workloadSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange) {
            // The strings follow the signature exactly: location, managed domain, resource group,
            // virtual network name, its address space, the two subnet names, then the two subnet
            // address ranges. Both subnet names come before both ranges. The call returns nothing,
            // so the result array is dropped.
            this.Invoke("CreateAzureADDomainService", new object[] {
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
        /// Unlike every other method here, this one takes ExchangeOnlineCredentials instead of
        /// OrganizationO365Settings. It still sends the Settings header.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/UpdateDistributionGroupMembers", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void UpdateDistributionGroupMembers(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineAccount[] members, UpdateType updateType) {
            // The array holds the credentials, the group identity, the members array and the
            // UpdateType, in that order.
            this.Invoke("UpdateDistributionGroupMembers", new object[] {
                        credentials,
                        identity,
                        members,
                        updateType});
        }
        
        /// <summary>
        /// The single flag travels with the settings, and no result is read back.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/RemoveAzureADDomainService", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void RemoveAzureADDomainService(OrganizationO365Settings o365Settings, bool removeVirtualNetworkAndResourceGroup) {
            // removeVirtualNetworkAndResourceGroup is the second element and is serialized as an
            // XML boolean.
            this.Invoke("RemoveAzureADDomainService", new object[] {
                        o365Settings,
                        removeVirtualNetworkAndResourceGroup});
        }
        
        /// <summary>
        /// This query takes only the settings and returns an array of AzureLocation.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAzureDomainServiceLocations", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureLocation[] GetAzureDomainServiceLocations(OrganizationO365Settings o365Settings) {
            // A one-element argument array carries the settings.
            object[] results = this.Invoke("GetAzureDomainServiceLocations", new object[] {
                        o365Settings});
            // The reply is cast to AzureLocation[], the same type returned by
            // GetAzureLocationsForResourceType.
            return ((AzureLocation[])(results[0]));
        }
        
        /// <summary>
        /// The provider namespace and the resource type name are both strings, so their order in
        /// the array must follow the signature.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAzureLocationsForResourceType", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureLocation[] GetAzureLocationsForResourceType(OrganizationO365Settings o365Settings, string providerNameSpace, string resourceTypeName) {
            // The array order is settings, provider namespace, then resource type name.
            object[] results = this.Invoke("GetAzureLocationsForResourceType", new object[] {
                        o365Settings,
                        providerNameSpace,
                        resourceTypeName});
            // The first result element is cast to AzureLocation[].
            return ((AzureLocation[])(results[0]));
        }
        
        /// <summary>
        /// This query takes only the settings.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAzureResourceGroups", RequestNamespace="" +
            "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureResourceGroup[] GetAzureResourceGroups(OrganizationO365Settings o365Settings) {
            // A single-element argument array is sent.
            object[] results = this.Invoke("GetAzureResourceGroups", new object[] {
                        o365Settings});
            // The reply is cast to AzureResourceGroup[].
            return ((AzureResourceGroup[])(results[0]));
        }
        
        /// <summary>
        /// Besides the settings, resourceGroupName is the only value sent with this query.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAzureVirtualNetworks", RequestNamespace="" +
            "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureVirtualNetwork[] GetAzureVirtualNetworks(OrganizationO365Settings o365Settings, string resourceGroupName) {
            // The resource group name goes second in the array.
            object[] results = this.Invoke("GetAzureVirtualNetworks", new object[] {
                        o365Settings,
                        resourceGroupName});
            // The first result element is cast to AzureVirtualNetwork[].
            return ((AzureVirtualNetwork[])(results[0]));
        }
        
        /// <summary>
        /// This query returns a single AzureResource rather than an array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAzureADDomainService", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureResource GetAzureADDomainService(OrganizationO365Settings o365Settings) {
            // Only the settings are sent.
            object[] results = this.Invoke("GetAzureADDomainService", new object[] {
                        o365Settings});
            // The cast to AzureResource passes a null element through unchanged, so callers must
            // allow for a null reply.
            return ((AzureResource)(results[0]));
        }
        
        /// <summary>
        /// The resource group and the workspace name together select the workspace sent to the
        /// server. Both are strings, so their order is fixed only by the array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAzureOmsWorkspaceSharedKeys", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName) {
            // The array order is settings, resource group, workspace name.
            object[] results = this.Invoke("GetAzureOmsWorkspaceSharedKeys", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName});
            // The single reply object is cast to AzureOmsWorkspaceSharedKeys.
            return ((AzureOmsWorkspaceSharedKeys)(results[0]));
        }
        
        /// <summary>
        /// The boolean named on is sent as the last element, after the event log name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/SetupAzureOmsWorkspaceEventLog", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void SetupAzureOmsWorkspaceEventLog(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string eventLog, bool on) {
            // The resource group and the workspace come before the event log name, as in the
            // signature. No result is read.
            this.Invoke("SetupAzureOmsWorkspaceEventLog", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName,
                        eventLog,
                        on});
        }
        
        /// <summary>
        /// This method mixes value types with references: retentionInDays is an int,
        /// windowsEventLogNames is a string array and skuName is an enum. The XML serializer writes
        /// the enum by its member name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateOrUpdateAzureOMSWorkspace", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureOMSWorkspace CreateOrUpdateAzureOMSWorkspace(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, SkuNameEnum skuName) {
            // There are seven elements in parameter order. The location string sits between the
            // workspace name and the retention count.
            object[] results = this.Invoke("CreateOrUpdateAzureOMSWorkspace", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName,
                        azureLocation,
                        retentionInDays,
                        windowsEventLogNames,
                        skuName});
            // The reply is cast to a single AzureOMSWorkspace, the same element type returned by
            // GetAzureOMSWorkspaces.
            return ((AzureOMSWorkspace)(results[0]));
        }
        
        /// <summary>
        /// This operation uses the same resource group and workspace pair as the create and query
        /// calls, with no return value.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/RemoveAzureOMSWorkspace", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void RemoveAzureOMSWorkspace(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName) {
            // The array order is settings, resource group, workspace name, and the result is
            // discarded.
            this.Invoke("RemoveAzureOMSWorkspace", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName});
        }
        
        /// <summary>
        /// This query takes only the settings.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAzureOMSWorkspaces", RequestNamespace="" +
            "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureOMSWorkspace[] GetAzureOMSWorkspaces(OrganizationO365Settings o365Settings) {
            // A single-element argument array is sent.
            object[] results = this.Invoke("GetAzureOMSWorkspaces", new object[] {
                        o365Settings});
            // The reply is cast to AzureOMSWorkspace[].
            return ((AzureOMSWorkspace[])(results[0]));
        }
        
        /// <summary>
        /// The argument shape matches RemoveAzureOMSWorkspace, but this call returns an array of
        /// AzureActivityItem.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/QueryAzureActivityAlerts", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureActivityItem[] QueryAzureActivityAlerts(OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName) {
            // The array order is settings, resource group, workspace name.
            object[] results = this.Invoke("QueryAzureActivityAlerts", new object[] {
                        o365Settings,
                        resourceGroupName,
                        workspaceName});
            // The first result element is cast to AzureActivityItem[].
            return ((AzureActivityItem[])(results[0]));
        }
        
        /// <summary>
        /// The settings are the only argument, and nothing is returned.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AssignRequiredRolesIfNotExists", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void AssignRequiredRolesIfNotExists(OrganizationO365Settings o365Settings) {
            // A one-element argument array carries the settings, and the result array is ignored.
            this.Invoke("AssignRequiredRolesIfNotExists", new object[] {
                        o365Settings});
        }
        
        /// <summary>
        /// The user is passed both as a principal name and as an object id, followed by the role
        /// name. All three are strings.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/AssignAzureRoleToUser", RequestNamespace="ht" +
            "tp://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void AssignAzureRoleToUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName) {
            // The order is settings, userPrincipalName, objectId, roleName.
            // DeleteAzureRoleFromUser uses the same order, so keep the two in step.
            this.Invoke("AssignAzureRoleToUser", new object[] {
                        o365Settings,
                        userPrincipalName,
                        objectId,
                        roleName});
        }
        
        /// <summary>
        /// This operation has the same four-parameter shape as AssignAzureRoleToUser and also
        /// returns nothing.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteAzureRoleFromUser", RequestNamespace="h" +
            "ttp://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void DeleteAzureRoleFromUser(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName) {
            // The arguments are packed in the same order as in AssignAzureRoleToUser.
            this.Invoke("DeleteAzureRoleFromUser", new object[] {
                        o365Settings,
                        userPrincipalName,
                        objectId,
                        roleName});
        }
        
        /// <summary>
        /// This query takes only the settings.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAzureRoleDefinitions", RequestNamespace="" +
            "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureRoleDefinition[] GetAzureRoleDefinitions(OrganizationO365Settings o365Settings) {
            // A single-element argument array is sent.
            object[] results = this.Invoke("GetAzureRoleDefinitions", new object[] {
                        o365Settings});
            // The reply is cast to AzureRoleDefinition[].
            return ((AzureRoleDefinition[])(results[0]));
        }
        
        /// <summary>
        /// This query takes only the settings.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/GetAzureUserRoleAssignments", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public AzureUserRoleAssignment[] GetAzureUserRoleAssignments(OrganizationO365Settings o365Settings) {
            // A single-element argument array is sent.
            object[] results = this.Invoke("GetAzureUserRoleAssignments", new object[] {
                        o365Settings});
            // The reply is cast to AzureUserRoleAssignment[].
            return ((AzureUserRoleAssignment[])(results[0]));
        }
        
        /// <summary>
        /// ActionGroupEntity is both the last argument and the return type.
        /// locationForNewResourceGroup is sent as a string next to the resource group name.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateOrUpdateAzureEmailActionGroup", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public ActionGroupEntity CreateOrUpdateAzureEmailActionGroup(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, ActionGroupEntity actionGroup) {
            // The array order is settings, resource group, location for a new resource group, then
            // the action group.
            object[] results = this.Invoke("CreateOrUpdateAzureEmailActionGroup", new object[] {
                        o365Settings,
                        resourceGroup,
                        locationForNewResourceGroup,
                        actionGroup});
            // The first result element is cast to ActionGroupEntity.
            return ((ActionGroupEntity)(results[0]));
        }
        
        /// <summary>
        /// This is the widest call in the class, with thirteen parameters. The three enums
        /// (category, eventLevel, status) sit between strings, and several strings are adjacent, so
        /// the argument order is easy to get wrong.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/CreateOrUpdateAzureActivityLogAlert", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public ActivityLogAlertTemplate CreateOrUpdateAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId, AlertCategory category, string operationName, AlertEventLevel eventLevel, AlertStatus status, string caller, string actionGroupId, bool enabled) {
            // The array follows the signature exactly: settings, resource group, location, name,
            // description, resourceId, category, operationName, eventLevel, status, caller,
            // actionGroupId, enabled. Inserting or reordering an element shifts every later one.
            object[] results = this.Invoke("CreateOrUpdateAzureActivityLogAlert", new object[] {
                        o365Settings,
                        resourceGroup,
                        locationForNewResourceGroup,
                        name,
                        description,
                        resourceId,
                        category,
                        operationName,
                        eventLevel,
                        status,
                        caller,
                        actionGroupId,
                        enabled});
            // The first result element is cast to ActivityLogAlertTemplate.
            return ((ActivityLogAlertTemplate)(results[0]));
        }
        
        /// <summary>
        /// The alert to delete is identified by resource group, template name and resource type,
        /// all strings.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://elvilio/TalleRex/server/DeleteAzureActivityLogAlert", RequestNamespace=
        "http://elvilio/TalleRex/server/", ResponseNamespace="http://elvilio/TalleRex/server/", Use=
        System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public void DeleteAzureActivityLogAlert(OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType) {
            // The array order is settings, resource group, template name, resource type, and no
            // result is read.
            this.Invoke("DeleteAzureActivityLogAlert", new object[] {
                        o365Settings,
                        resourceGroup,
                        templateName,
                        resourceType});
        }
    }
}
