/*
 * Provides flat-parameter asynchronous calls for Office 365 licenses, subscriptions, offers, user
 * roles, users, groups and Exchange Online mailboxes. Each method puts its arguments into one
 * request object, in the order they were passed. It then hands that request to the same-named
 * overload that takes it and returns that overload's task without awaiting it. No state is kept
 * here and no argument is checked, so nulls, empty arrays and odd numbers go into the request as
 * given. Every method carries DebuggerStepThrough, so the debugger steps over these wrappers and
 * into the call they make.
 */
namespace TalleRex.Providers.MicrosoftOnline {
    
    public partial class MicrosoftOnlineServices : TalleRex.Core.Web.HostingServiceProviderWebServiceProxy, IMicrosoftOnlineServicesContract {
        
        /// <summary>
        /// Sends the whole user array in one request instead of one call per user, so an empty or
        /// null array is passed along rather than filtered.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[]> GetUsersO365LicensesAsync(TalleRex.Providers.HostedSolution.OrganizationUser[] users, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            // The task is returned directly instead of awaited, so this wrapper adds no async
            // state machine and any exception or fault from the overload reaches the caller
            // unchanged.
            return this.GetUsersO365LicensesAsync(new GetUsersO365LicensesRequest(users, orgSettings));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Entitlement[]> GetO365EntitlementsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings) {
            return this.GetO365EntitlementsAsync(new GetO365EntitlementsRequest(settings));
        }
        
        /// <summary>
        /// The domain string is stored exactly as passed, with no trimming, case change or empty
        /// check, alongside the organization settings.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.DNS.DnsRecord[]> GetO365DomainDnsRecordsAsync(string domain, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings) {
            return this.GetO365DomainDnsRecordsAsync(new GetO365DomainDnsRecordsRequest(domain, settings));
        }
        
        /// <summary>
        /// The request constructor takes its arguments by position, so the user principal name,
        /// object id, settings and skuId must stay in this order. Swapping the two strings would
        /// still compile but would send the wrong values.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365LicenseServicePlan[]> GetUserO365ServicePlansAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, System.Guid skuId) {
            return this.GetUserO365ServicePlansAsync(new GetUserO365ServicePlansRequest(userPrincipalName, azureObjectId, orgSettings, skuId));
        }
        
        /// <summary>
        /// The returned Task has no result value, so callers learn of success only when the task
        /// completes without a fault.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateUserLicensesServicePlansAsync(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] licenses) {
            return this.UpdateUserLicensesServicePlansAsync(new UpdateUserLicensesServicePlansRequest(userPrincipalName, azureObjectId, orgSettings, licenses));
        }
        
        /// <summary>
        /// The return attribute marks the serialized result as nillable, matching the nullable
        /// Guid. A call that yields no Guid is therefore written as an explicit nil element rather
        /// than a value.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Threading.Tasks.Task<System.Nullable<System.Guid>> UpdateOfferLicenseQuantityAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, int quantity, TalleRex.Providers.MicrosoftOnlineServices.SubscriptionStateAction subscriptionAction) {
            // quantity and subscriptionAction travel together unchanged. For example, a quantity
            // of 0 or -3 is not rejected here and reaches the request as that number.
            return this.UpdateOfferLicenseQuantityAsync(new UpdateOfferLicenseQuantityRequest(orgSettings, offer, quantity, subscriptionAction));
        }
        
        /// <summary>
        /// Carries the same quantity and action pair as the offer variant above, but names the
        /// subscription by a string id and returns no value.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UpdateSubscriptionQuantityAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string subscriptionId, int quantity, TalleRex.Providers.MicrosoftOnlineServices.SubscriptionStateAction subscriptionAction) {
            return this.UpdateSubscriptionQuantityAsync(new UpdateSubscriptionQuantityRequest(orgSettings, subscriptionId, quantity, subscriptionAction));
        }
        
        /// <summary>
        /// One offer is looked up by its string id. GetO365OffersDetailAsync below returns the full
        /// array instead.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer> GetO365OfferDetailAsync(string offerId) {
            return this.GetO365OfferDetailAsync(new GetO365OfferDetailRequest(offerId));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[]> GetO365OffersDetailAsync() {
            // The request is built with no arguments, so every call sends an equivalent empty
            // request.
            return this.GetO365OffersDetailAsync(new GetO365OffersDetailRequest());
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRoles> GetO365UserRolesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId) {
            return this.GetO365UserRolesAsync(new GetO365UserRolesRequest(orgSettings, userPrincipalName, azureObjectId));
        }
        
        /// <summary>
        /// Takes ExchangeAccount entries and yields OrganizationUser entries. Nothing in this
        /// method ties the length or order of the result to the input array.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.OrganizationUser[]> GetO365UsersRolesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.ExchangeAccount[] accounts) {
            return this.GetO365UsersRolesAsync(new GetO365UsersRolesRequest(orgSettings, accounts));
        }
        
        /// <summary>
        /// newRoles is passed as one complete object. No merge with the user's current roles
        /// happens in this method, so the request holds only what the caller supplied.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task SetO365UserRolesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRoles newRoles) {
            return this.SetO365UserRolesAsync(new SetO365UserRolesRequest(orgSettings, userPrincipalName, azureObjectId, newRoles));
        }
        
        /// <summary>
        /// Takes only the settings and yields ExchangeAccount entries. GetAllO365OrgUsersAsync
        /// below has the same input but yields OrganizationUser entries instead.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.ExchangeAccount[]> GetAllO365UsersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            return this.GetAllO365UsersAsync(new GetAllO365UsersRequest(orgSettings));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.OrganizationUser[]> GetAllO365OrgUsersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            return this.GetAllO365OrgUsersAsync(new GetAllO365OrgUsersRequest(orgSettings));
        }
        
        /// <summary>
        /// Six positional arguments are packed in a fixed order. The two booleans sit next to each
        /// other, so swapping deleteUnmatchedUsers and onlyChecking would compile but send (true,
        /// false) as (false, true).
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.SyncGroupWithO365Result> SyncGroupWithO365Async(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync, TalleRex.Providers.HostedSolution.ExchangeAccount[] members, TalleRex.Providers.HostedSolution.ExchangeAccount[] oldMembers, bool deleteUnmatchedUsers, bool onlyChecking) {
            return this.SyncGroupWithO365Async(new SyncGroupWithO365Request(orgSettings, groupToSync, members, oldMembers, deleteUnmatchedUsers, onlyChecking));
        }
        
        /// <summary>
        /// Takes only the settings and the group, with no member lists or flags, unlike
        /// SyncGroupWithO365Async above.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task UnSyncGroupWithO365Async(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync) {
            return this.UnSyncGroupWithO365Async(new UnSyncGroupWithO365Request(orgSettings, groupToSync));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.OrganizationSecurityGroup[]> GetAllO365GroupsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            return this.GetAllO365GroupsAsync(new GetAllO365GroupsRequest(orgSettings));
        }
        
        /// <summary>
        /// Has the same input and result shape as GetO365DistributionListGroupsAsync further down,
        /// so the method name alone chooses which kind of groups is requested.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.OrganizationSecurityGroup[]> GetO365SecurityGroupsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            return this.GetO365SecurityGroupsAsync(new GetO365SecurityGroupsRequest(orgSettings));
        }
        
        /// <summary>
        /// Members are requested by the group's display name string, not by an
        /// OrganizationSecurityGroup object, so the caller must supply the name as that side knows
        /// it.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.ExchangeAccount[]> GetO365GroupMembersAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string groupDisplayName) {
            return this.GetO365GroupMembersAsync(new GetO365GroupMembersRequest(orgSettings, groupDisplayName));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.HostedSolution.OrganizationSecurityGroup[]> GetO365DistributionListGroupsAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings) {
            return this.GetO365DistributionListGroupsAsync(new GetO365DistributionListGroupsRequest(orgSettings));
        }
        
        /// <summary>
        /// This method and AddUserToO365GroupAsync below take identical arguments in identical
        /// order, so switching between removing and adding a member changes only the method called.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task RemoveUserFromO365GroupAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync, TalleRex.Providers.HostedSolution.ExchangeAccount account) {
            return this.RemoveUserFromO365GroupAsync(new RemoveUserFromO365GroupRequest(orgSettings, groupToSync, account));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task AddUserToO365GroupAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync, TalleRex.Providers.HostedSolution.ExchangeAccount account) {
            return this.AddUserToO365GroupAsync(new AddUserToO365GroupRequest(orgSettings, groupToSync, account));
        }
        
        /// <summary>
        /// Returns an array of MsolAccountLicense for the organization given by the settings, and
        /// takes no user filter.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.MsolAccountLicense[]> GetAllAssignedLicensesAsync(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings) {
            return this.GetAllAssignedLicensesAsync(new GetAllAssignedLicensesRequest(settings));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<bool> CheckAccountCredentialsAsync(string username, string password) {
            // The user name and password are placed into the request as plain strings, and the
            // outcome is reduced to a single bool.
            return this.CheckAccountCredentialsAsync(new CheckAccountCredentialsRequest(username, password));
        }
        
        /// <summary>
        /// The Exchange Online methods from here to the end take ExchangeOnlineCredentials rather
        /// than OrganizationO365Settings.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailBoxesAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            return this.GetExchangeOnlineMailBoxesAsync(new GetExchangeOnlineMailBoxesRequest(credentials));
        }
        
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlinePublicFolder[]> GetExchangeOnlinePublicFoldersAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials) {
            return this.GetExchangeOnlinePublicFoldersAsync(new GetExchangeOnlinePublicFoldersRequest(credentials));
        }
        
        /// <summary>
        /// mailboxName is stored in the request as given, with no empty or format check.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral> GetMailboxGeneralInformationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName) {
            return this.GetMailboxGeneralInformationAsync(new GetMailboxGeneralInformationRequest(credentials, mailboxName));
        }
        
        /// <summary>
        /// Reports its outcome as a ResultObject value instead of an empty task. The password and
        /// general information travel in the same request as the mailbox name.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> CreateMailboxAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, string password, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxShortGeneral generalInformation) {
            return this.CreateMailboxAsync(new CreateMailboxRequest(credentials, mailboxName, password, generalInformation));
        }
        
        /// <summary>
        /// Takes the same ExchangeOnlineMailboxShortGeneral type as CreateMailboxAsync but no
        /// password, and returns a task with no result.
        /// </summary>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public System.Threading.Tasks.Task SetMailboxGeneralInformationAsync(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxShortGeneral generalInformation) {
            return this.SetMailboxGeneralInformationAsync(new SetMailboxGeneralInformationRequest(credentials, mailboxName, generalInformation));
        }
    }
}
