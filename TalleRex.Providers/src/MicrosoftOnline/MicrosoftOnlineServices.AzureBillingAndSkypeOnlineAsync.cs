namespace TalleRex.Providers.MicrosoftOnline { 
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using TalleRex.Core.Web;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
    using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
    using TalleRex.Providers.MicrosoftOnlineServices.Office365;
    using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
    using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
    using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
    using TalleRex.Providers.Common;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Web.Services.WebServiceBindingAttribute(Name="MicrosoftOnlineServicesSoap", Namespace="http://elvilio/TalleRex/server/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.ToolboxItem(false)]
    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<ExchangeOnlineMailboxStorageUsageDetailed> GetMailboxStorageUsageDetailedAsync(ExchangeOnlineCredentials credentials, string mailboxName, string archiveDatabase, bool litigationHoldEnabled) {
            return base.Channel.GetMailboxStorageUsageDetailedAsync(credentials, mailboxName, archiveDatabase, litigationHoldEnabled);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<ServiceInformationList> GetServiceInformationForTenantAsync(OrganizationO365Settings settings, string locale) {
            return base.Channel.GetServiceInformationForTenantAsync(settings, locale);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TenantDomainEventList> GetEventsForTenantAsync(OrganizationO365Settings settings, EventType[] eventTypes, int pastDays, string locale) {
            return base.Channel.GetEventsForTenantAsync(settings, eventTypes, pastDays, locale);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<O365OneDriveInfo[]> GetO365OneDrivesInfoAsync(OrganizationO365Settings o365Settings, string[] usersPrincipalNames) {
            return base.Channel.GetO365OneDrivesInfoAsync(o365Settings, usersPrincipalNames);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<MsolUserPasswordExpiryInfo> GetUserPasswordExpiryInfoAsync(OrganizationO365Settings o365Settings, string userPrincipalName) {
            return base.Channel.GetUserPasswordExpiryInfoAsync(o365Settings, userPrincipalName);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<O365OneDriveInfo[]> GetO365OneDrivesInfoWithItemsNumberAsync(OrganizationO365Settings o365Settings, string[] usersPrincipalNames) {
            return base.Channel.GetO365OneDrivesInfoWithItemsNumberAsync(o365Settings, usersPrincipalNames);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<MsolUserPasswordExpiryInfo> GetPartnerPasswordExpiryInfoAsync() {
            return base.Channel.GetPartnerPasswordExpiryInfoAsync();
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> OrgAdminImpersonationAssignmentIfNotYetAsync(OrganizationO365Settings o365Settings) {
            return base.Channel.OrgAdminImpersonationAssignmentIfNotYetAsync(o365Settings);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> O365UserHasMailboxAsync(OrganizationO365Settings o365Settings, string userPrincipalName) {
            return base.Channel.O365UserHasMailboxAsync(o365Settings, userPrincipalName);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> CheckO365UserAvailabilityAsync(OrganizationO365Settings o365Settings, string userPrincipalName) {
            return base.Channel.CheckO365UserAvailabilityAsync(o365Settings, userPrincipalName);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<RateCard> GetAzureRateCardAsync(string currency, string region) {
            return base.Channel.GetAzureRateCardAsync(currency, region);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<UtilizationRecord[]> GetAzureUtilizationRecordsAsync(string customerId, string subscriptionId, System.DateTime startTimeUtc, System.DateTime endTimeUtc, UtilizationGranularity granularity) {
            return base.Channel.GetAzureUtilizationRecordsAsync(customerId, subscriptionId, startTimeUtc, endTimeUtc, granularity);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<string[]> GetAzurePlanSubscriptionsAsync(string customerId, string subscriptionId) {
            return base.Channel.GetAzurePlanSubscriptionsAsync(customerId, subscriptionId);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<UtilizationRecordAzurePlan[]> GetAzurePlanUtilizationRecordsAsync(string customerId, string currency, AzurePlanInvoicePeriod period) {
            return base.Channel.GetAzurePlanUtilizationRecordsAsync(customerId, currency, period);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<Subscription> GetCustomerSubscriptionAsync(string customerId, string subscriptionId) {
            return base.Channel.GetCustomerSubscriptionAsync(customerId, subscriptionId);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateSubscriptionFriendlyNameAsync(string customerId, string subscriptionId, string newFriendlyName) {
            return base.Channel.UpdateSubscriptionFriendlyNameAsync(customerId, subscriptionId, newFriendlyName);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<PartnerBillingProfile> GetPartnerBillingProfileAsync() {
            return base.Channel.GetPartnerBillingProfileAsync();
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateSubscriptionSecurityPolicyAsync(OrganizationO365Settings orgSettings, SecurityPolicy securityPolicy) {
            return base.Channel.UpdateSubscriptionSecurityPolicyAsync(orgSettings, securityPolicy);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> IsAssignApiAppWithRoleToSubscriptionAsync(OrganizationO365Settings orgSettings, string role) {
            return base.Channel.IsAssignApiAppWithRoleToSubscriptionAsync(orgSettings, role);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<BoolResult> CheckAdminCredentialsAsync(OrganizationO365Settings o365Settings) {
            return base.Channel.CheckAdminCredentialsAsync(o365Settings);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<SecurityPolicy> GetSecurityPolicyAsync(OrganizationO365Settings orgSettings, string subscriptionId) {
            return base.Channel.GetSecurityPolicyAsync(orgSettings, subscriptionId);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: XmlElementAttribute(IsNullable=true)]
        public System.Threading.Tasks.Task<System.Nullable<System.Guid>> CreateCSPBillingUsageApplicationForTenantAsync(OrganizationO365Settings o365Settings) {
            return base.Channel.CreateCSPBillingUsageApplicationForTenantAsync(o365Settings);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<BoolResult> AssignSubscriptionsContributorRoleToTenantAdminAsync(OrganizationO365Settings o365Settings) {
            return base.Channel.AssignSubscriptionsContributorRoleToTenantAdminAsync(o365Settings);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<BoolResult> RemoveCSPBillingUsageApplicationFromTenantAsync(OrganizationO365Settings o365Settings) {
            return base.Channel.RemoveCSPBillingUsageApplicationFromTenantAsync(o365Settings);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task SetMailboxSignatureAsync(string identity, string signatureHtml, string signatureText, ExchangeOnlineCredentials credentials) {
            return base.Channel.SetMailboxSignatureAsync(identity, signatureHtml, signatureText, credentials);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<SkypeOnlineUser[]> GetSkypeOnlineUsersAsync(OrganizationO365Settings o365Settings) {
            return base.Channel.GetSkypeOnlineUsersAsync(o365Settings);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<SkypeOnlineUser[]> GetSkypeOnlineUserAsync(OrganizationO365Settings o365Settings, string userPrincipalName, string objectId) {
            return base.Channel.GetSkypeOnlineUserAsync(o365Settings, userPrincipalName, objectId);
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<BoolResult> SetSkypeOnlineUserPlanAsync(OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId, SkypeOnlineUserPlan plan) {
            return base.Channel.SetSkypeOnlineUserPlanAsync(o365Settings, organizationId, userPrincipalName, azureObjectId, plan);
        }

        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<string[]> GetSkypeOnlinePolicyListAsync(OrganizationO365Settings o365Settings, LyncPolicyType type, string name) {
            return base.Channel.GetSkypeOnlinePolicyListAsync(o365Settings, type, name);
        }
    }
}
