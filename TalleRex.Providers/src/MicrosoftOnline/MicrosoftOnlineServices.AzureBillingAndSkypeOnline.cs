#pragma warning disable 1591

namespace TalleRex.Providers.MicrosoftOnline {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <summary>
        /// Document-literal, wrapped style: the request body is one element named after the
        /// operation in the shared request namespace, with settings and locale as its children. The
        /// SOAP action is that namespace plus the operation name, so all three must change
        /// together.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetServiceInformationForTenant", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.ServiceInformationList GetServiceInformationForTenant(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, string locale) {
            // Invoke takes the method's own name; the SOAP client protocol uses that string to
            // find this method's SOAP attributes, so renaming the method without updating the
            // string breaks the call.
            object[] results = this.Invoke("GetServiceInformationForTenant", new object[] {
                        settings,
                        locale});
            // Element 0 of the response array is the deserialized return value. A null element
            // comes back as null, and an element of another type makes the cast throw
            // InvalidCastException.
            return ((TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.ServiceInformationList)(results[0]));
        }
        
        /// <summary>
        /// The two attributes appear here in the opposite order from most methods, which has no
        /// effect. pastDays is sent unchanged, so zero or negative values reach the service without
        /// a local range check.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetEventsForTenant", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.TenantDomainEventList GetEventsForTenant(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.EventType[] eventTypes, int pastDays, string locale) {
            // Array order matches the parameter list (settings, eventTypes, pastDays, locale). A
            // null or empty eventTypes array is handed to serialization as it is.
            object[] results = this.Invoke("GetEventsForTenant", new object[] {
                        settings,
                        eventTypes,
                        pastDays,
                        locale});
            return ((TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.TenantDomainEventList)(results[0]));
        }
        
        /// <summary>
        /// Same arguments and return type as GetO365OneDrivesInfoWithItemsNumber; on this side the
        /// two differ only in the operation name sent, so any difference in content comes from the
        /// service.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetO365OneDrivesInfo", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[] GetO365OneDrivesInfo(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string[] usersPrincipalNames) {
            // All principal names go out in one array in a single request. Nothing here splits
            // them into batches or skips duplicates, and an empty array is still sent.
            object[] results = this.Invoke("GetO365OneDrivesInfo", new object[] {
                        o365Settings,
                        usersPrincipalNames});
            // The whole result is cast as one array, so the caller gets whatever length the
            // service returns, or null when the response carries no value.
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[])(results[0]));
        }
        
        /// <summary>
        /// Asks about one principal name within the tenant described by o365Settings, and returns a
        /// single expiry record instead of an array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetUserPasswordExpiryInfo", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo GetUserPasswordExpiryInfo(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName) {
            object[] results = this.Invoke("GetUserPasswordExpiryInfo", new object[] {
                        o365Settings,
                        userPrincipalName});
            // If the service returns nothing, the cast yields null, so callers must check before
            // reading expiry fields.
            return ((TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo)(results[0]));
        }
        
        /// <summary>
        /// Differs from GetO365OneDrivesInfo only in the operation name; the request and response
        /// shapes are identical.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetO365OneDrivesInfoWithItemsNumber", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[] GetO365OneDrivesInfoWithItemsNumber(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string[] usersPrincipalNames) {
            object[] results = this.Invoke("GetO365OneDrivesInfoWithItemsNumber", new object[] {
                        o365Settings,
                        usersPrincipalNames});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[])(results[0]));
        }
        
        /// <summary>
        /// Takes no parameters, so the request body is an empty wrapper element. The only context
        /// sent is the Settings header, which sets this call apart from the per-user variant
        /// GetUserPasswordExpiryInfo.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetPartnerPasswordExpiryInfo", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo() {
            // An empty array matches the method's zero parameters; the array length must equal the
            // parameter count declared here.
            object[] results = this.Invoke("GetPartnerPasswordExpiryInfo", new object[0]);
            return ((TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo)(results[0]));
        }
        
        /// <summary>
        /// Returns a plain bool parsed from the response. What a true or false result means is
        /// decided by the service.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/OrgAdminImpersonationAssignmentIfNotYet", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool OrgAdminImpersonationAssignmentIfNotYet(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            object[] results = this.Invoke("OrgAdminImpersonationAssignmentIfNotYet", new object[] {
                        o365Settings});
            // This is an unboxing cast: if element 0 is null, it throws NullReferenceException
            // instead of yielding false.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Checks one principal name in the tenant given by o365Settings. The bool result is
        /// unboxed, so a missing value throws instead of reading as false.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/O365UserHasMailbox", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        public bool O365UserHasMailbox(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName) {
            object[] results = this.Invoke("O365UserHasMailbox", new object[] {
                        o365Settings,
                        userPrincipalName});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Same argument shape and bool unboxing as O365UserHasMailbox. Only the operation name
        /// differs, so the two must not be swapped when changing callers.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/CheckO365UserAvailability", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckO365UserAvailability(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName) {
            object[] results = this.Invoke("CheckO365UserAvailability", new object[] {
                        o365Settings,
                        userPrincipalName});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Unlike the tenant-scoped methods, this one takes no OrganizationO365Settings; only
        /// currency, region and the Settings header go to the service.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetAzureRateCard", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard GetAzureRateCard(string currency, string region) {
            // currency and region are passed as raw strings; nothing here validates or normalizes
            // their format.
            object[] results = this.Invoke("GetAzureRateCard", new object[] {
                        currency,
                        region});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard)(results[0]));
        }
        
        /// <summary>
        /// The DateTime values are serialized as given: a Utc-kind value goes out with a Z suffix,
        /// a Local-kind value with its local offset, and an Unspecified value with no offset.
        /// Nothing here converts to UTC or checks that start comes before end.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetAzureUtilizationRecords", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecord[] GetAzureUtilizationRecords(string customerId, string subscriptionId, System.DateTime startTimeUtc, System.DateTime endTimeUtc, TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationGranularity granularity) {
            // Five arguments in declared order; granularity is written as its enumeration name in
            // the XML.
            object[] results = this.Invoke("GetAzureUtilizationRecords", new object[] {
                        customerId,
                        subscriptionId,
                        startTimeUtc,
                        endTimeUtc,
                        granularity});
            // The result is cast as one array of records; the size of the time window and the
            // granularity decide how many entries come back.
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecord[])(results[0]));
        }
        
        /// <summary>
        /// Returns plain strings, so the meaning of each entry comes from the service, not from a
        /// typed record.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetAzurePlanSubscriptions", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetAzurePlanSubscriptions(string customerId, string subscriptionId) {
            object[] results = this.Invoke("GetAzurePlanSubscriptions", new object[] {
                        customerId,
                        subscriptionId});
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// period is an enumeration serialized by name. Unlike GetAzureUtilizationRecords, the
        /// window is chosen by this value, not by explicit start and end times.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetAzurePlanUtilizationRecords", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecordAzurePlan[] GetAzurePlanUtilizationRecords(string customerId, string currency, TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzurePlanInvoicePeriod period) {
            // Argument order (customerId, currency, period) must stay aligned with the parameter
            // list for the wrapped serialization.
            object[] results = this.Invoke("GetAzurePlanUtilizationRecords", new object[] {
                        customerId,
                        currency,
                        period});
            return ((TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecordAzurePlan[])(results[0]));
        }
        
        /// <summary>
        /// Addressed by customer and subscription ids only; no tenant settings object is sent
        /// beyond the Settings header.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetCustomerSubscription", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription GetCustomerSubscription(string customerId, string subscriptionId) {
            object[] results = this.Invoke("GetCustomerSubscription", new object[] {
                        customerId,
                        subscriptionId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription)(results[0]));
        }
        
        /// <summary>
        /// Returns nothing: success is shown only by Invoke returning without an exception, and a
        /// SOAP fault surfaces as an exception from Invoke.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/UpdateSubscriptionFriendlyName", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName) {
            // The results array is ignored because the operation has no return value.
            this.Invoke("UpdateSubscriptionFriendlyName", new object[] {
                        customerId,
                        subscriptionId,
                        newFriendlyName});
        }
        
        /// <summary>
        /// Takes no parameters and reads the partner-level profile, so it depends only on the
        /// Settings header.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetPartnerBillingProfile", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile GetPartnerBillingProfile() {
            object[] results = this.Invoke("GetPartnerBillingProfile", new object[0]);
            return ((TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile)(results[0]));
        }
        
        /// <summary>
        /// No return value, so there is no confirmation beyond the absence of an exception. Unlike
        /// GetSecurityPolicy, no separate subscription id is sent, only orgSettings and the policy
        /// object.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/UpdateSubscriptionSecurityPolicy", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UpdateSubscriptionSecurityPolicy(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy securityPolicy) {
            this.Invoke("UpdateSubscriptionSecurityPolicy", new object[] {
                        orgSettings,
                        securityPolicy});
        }
        
        /// <summary>
        /// Sends the tenant settings and a role string and unboxes a bool; a null result element
        /// throws rather than reading as false.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/IsAssignApiAppWithRoleToSubscription", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsAssignApiAppWithRoleToSubscription(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string role) {
            object[] results = this.Invoke("IsAssignApiAppWithRoleToSubscription", new object[] {
                        orgSettings,
                        role});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Returns a BoolResult object rather than a bare bool, so the cast yields null if the
        /// response has no value instead of throwing.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/CheckAdminCredentials", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.BoolResult CheckAdminCredentials(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            object[] results = this.Invoke("CheckAdminCredentials", new object[] {
                        o365Settings});
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        /// <summary>
        /// Reads the policy for an explicit subscriptionId. The object returned here has the same
        /// type that UpdateSubscriptionSecurityPolicy accepts.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetSecurityPolicy", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy GetSecurityPolicy(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string subscriptionId) {
            object[] results = this.Invoke("GetSecurityPolicy", new object[] {
                        orgSettings,
                        subscriptionId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy)(results[0]));
        }
        
        /// <summary>
        /// The return attribute lets the response mark the value as nil. Casting a null element to
        /// Guid? then gives null instead of throwing, so callers must handle the case with no id.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/CreateCSPBillingUsageApplicationForTenant", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.Guid> CreateCSPBillingUsageApplicationForTenant(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            object[] results = this.Invoke("CreateCSPBillingUsageApplicationForTenant", new object[] {
                        o365Settings});
            // A present value unboxes into a Guid?; a null value becomes an empty Nullable rather
            // than an exception.
            return ((System.Nullable<System.Guid>)(results[0]));
        }
        
        /// <summary>
        /// Takes only the tenant settings; the returned BoolResult carries the outcome and is null
        /// if the response has no value.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/AssignSubscriptionsContributorRoleToTenantAdmin", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.BoolResult AssignSubscriptionsContributorRoleToTenantAdmin(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            object[] results = this.Invoke("AssignSubscriptionsContributorRoleToTenantAdmin", new object[] {
                        o365Settings});
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        /// <summary>
        /// Counterpart of CreateCSPBillingUsageApplicationForTenant. It takes the same settings
        /// object and sends no application id, and it reports through a BoolResult instead of
        /// returning a Guid.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/RemoveCSPBillingUsageApplicationFromTenant", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.BoolResult RemoveCSPBillingUsageApplicationFromTenant(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            object[] results = this.Invoke("RemoveCSPBillingUsageApplicationFromTenant", new object[] {
                        o365Settings});
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        /// <summary>
        /// The only method here that takes Exchange Online credentials instead of
        /// OrganizationO365Settings. The HTML and plain-text signatures are sent together in one
        /// request.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetMailboxSignature", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetMailboxSignature(string identity, string signatureHtml, string signatureText, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            // Both signature forms are passed unchanged; nothing here checks that either is
            // present or that they match. The results array is ignored because the operation
            // returns nothing.
            this.Invoke("SetMailboxSignature", new object[] {
                        identity,
                        signatureHtml,
                        signatureText,
                        credentials});
        }
        
        /// <summary>
        /// Lists users for the tenant in one response; the whole set comes back as one array with
        /// no paging on this side.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetSkypeOnlineUsers", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser[] GetSkypeOnlineUsers(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            object[] results = this.Invoke("GetSkypeOnlineUsers", new object[] {
                        o365Settings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser[])(results[0]));
        }
        
        /// <summary>
        /// Although the name is singular, it returns an array, so callers must handle zero or
        /// several matches. Both userPrincipalName and objectId are sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetSkypeOnlineUser", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser[] GetSkypeOnlineUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string objectId) {
            // Order matters: userPrincipalName comes before objectId, and both are strings, so
            // swapping them still compiles but sends the wrong values.
            object[] results = this.Invoke("GetSkypeOnlineUser", new object[] {
                        o365Settings,
                        userPrincipalName,
                        objectId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser[])(results[0]));
        }
        
        /// <summary>
        /// Sends the tenant settings, the organization id, both user identifiers and the plan
        /// object, and returns a BoolResult with the outcome.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetSkypeOnlineUserPlan", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.Common.BoolResult SetSkypeOnlineUserPlan(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan) {
            // Five arguments in declared order; organizationId, userPrincipalName and
            // azureObjectId are all strings, so their positions must not be swapped.
            object[] results = this.Invoke("SetSkypeOnlineUserPlan", new object[] {
                        o365Settings,
                        organizationId,
                        userPrincipalName,
                        azureObjectId,
                        plan});
            return ((TalleRex.Providers.Common.BoolResult)(results[0]));
        }
        
        /// <summary>
        /// type is a policy-type enumeration serialized by name; name is sent as a string with no
        /// local check.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetSkypeOnlinePolicyList", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetSkypeOnlinePolicyList(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.HostedSolution.LyncPolicyType type, string name) {
            object[] results = this.Invoke("GetSkypeOnlinePolicyList", new object[] {
                        o365Settings,
                        type,
                        name});
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Takes the same four identifying arguments as SetSkypeOnlineUserPlan but returns a single
        /// user object rather than an array.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetSkypeOnlineUserGeneralSettings", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId) {
            object[] results = this.Invoke("GetSkypeOnlineUserGeneralSettings", new object[] {
                        o365Settings,
                        organizationId,
                        userPrincipalName,
                        azureObjectId});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser)(results[0]));
        }
        
        /// <summary>
        /// Reads the tenant's federation settings; the result is the same type that
        /// SetFederationSettings accepts and returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/GetFederationSettings", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings GetFederationSettings(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings) {
            object[] results = this.Invoke("GetFederationSettings", new object[] {
                        o365Settings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings)(results[0]));
        }
        
        /// <summary>
        /// Returns a new object deserialized from the response, not the instance passed in, so
        /// callers should use the returned settings to see what the service holds after the call.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("Settings")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://smbsaas/TalleRex/server/SetFederationSettings", RequestNamespace="http://smbsaas/TalleRex/server/", ResponseNamespace="http://smbsaas/TalleRex/server/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings SetFederationSettings(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings federationSettings) {
            // The supplied federationSettings is serialized as sent; fields left at default values
            // are sent too.
            object[] results = this.Invoke("SetFederationSettings", new object[] {
                        o365Settings,
                        federationSettings});
            return ((TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings)(results[0]));
        }
    }
}

#pragma warning restore 1591
