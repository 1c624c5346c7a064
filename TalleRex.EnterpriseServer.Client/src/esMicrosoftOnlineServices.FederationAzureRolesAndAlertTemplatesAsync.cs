/*
 * Gives asynchronous wrappers for Skype Online policies and plans, federation settings and
 * domains, Office 365 DNS records, Azure role assignments, OMS workspaces and activity queries,
 * and Azure alert templates. Each of the twenty-five value-returning wrappers packs its
 * parameters, in declared order, into a matching request object, hands it to the same-named
 * overload that takes that request, and awaits GetResultAsync on what that overload returns. The
 * five wrappers returning a plain Task await the overload's return directly and read no value from
 * it. Every wrapper carries DebuggerStepThroughAttribute, so the debugger steps over it, and none
 * keeps state of its own.
 */
namespace TalleRex.EnterpriseServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using TalleRex.Core.Web;
    
    
    public partial class esMicrosoftOnlineServices : ServiceProxy, IesMicrosoftOnlineServicesContract {
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<string[]> GetSkypeOnlinePolicyListAsync(int itemId, TalleRex.Providers.HostedSolution.LyncPolicyType type, string name) {
            // itemId, type and name go to the request constructor by position, and name is
            // forwarded as given, including null or empty, since nothing here checks it.
            return await GetSkypeOnlinePolicyListAsync(new GetSkypeOnlinePolicyListRequest(itemId, type, name)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<int> SetOrganizationDefaultSkypeOnlineUserPlanAsync(int itemId, int planId) {
            // itemId and planId are both int, so swapping them here or in the request constructor
            // would still compile but would send the wrong values.
            return await SetOrganizationDefaultSkypeOnlineUserPlanAsync(new SetOrganizationDefaultSkypeOnlineUserPlanRequest(itemId, planId)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser[]> GetSkypeOnlineUsersByPlanIdAsync(int itemId, int planId) {
            // The array GetResultAsync yields reaches the caller unchanged, whether it is empty or
            // null, because this wrapper does not inspect it.
            return await GetSkypeOnlineUsersByPlanIdAsync(new GetSkypeOnlineUsersByPlanIdRequest(itemId, planId)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<bool> AssignSkypeOnlineUserPlanIfNeedAsync(string offerId, int itemId, int accountId, UserInfo selectedUser) {
            // offerId comes before itemId here, unlike the other wrappers, and the bool result is
            // passed straight back from GetResultAsync.
            return await AssignSkypeOnlineUserPlanIfNeedAsync(new AssignSkypeOnlineUserPlanIfNeedRequest(offerId, itemId, accountId, selectedUser)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings> GetFederationSettingsAsync(int itemId) {
            // Only itemId goes into the request, and the settings object returned is whatever
            // GetResultAsync produces.
            return await GetFederationSettingsAsync(new GetFederationSettingsRequest(itemId)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings> SetFederationSettingsAsync(int itemId, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings federationSettings) {
            // This wrapper only forwards federationSettings and never writes to it, so callers
            // should read the returned settings instead of expecting the argument to change.
            return await SetFederationSettingsAsync(new SetFederationSettingsRequest(itemId, federationSettings)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> SetFederationExternalAccessTypeAsync(int itemId, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationExternalAccessType accessType) {
            // Takes an access type but yields a FederationDomain array, the same result type as
            // the domain add, remove and change wrappers below.
            return await SetFederationExternalAccessTypeAsync(new SetFederationExternalAccessTypeRequest(itemId, accessType)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task SetFederationAllowPublicUsersAsync(int itemId, bool allowPublicUsers) {
            // There is no GetResultAsync call here, so the Task completes without a value and any
            // result the overload carries is not read.
            await SetFederationAllowPublicUsersAsync(new SetFederationAllowPublicUsersRequest(itemId, allowPublicUsers));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> GetSkypeOnlineFederationDomainsAsync(int itemId) {
            // Takes only itemId, and the domain list comes back exactly as GetResultAsync yields
            // it.
            return await GetSkypeOnlineFederationDomainsAsync(new GetSkypeOnlineFederationDomainsRequest(itemId)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> AddSkypeOnlineFederationDomainAsync(int itemId, string domainName) {
            // domainName is forwarded without trimming or an empty check, so any such validation
            // has to happen outside this wrapper.
            return await AddSkypeOnlineFederationDomainAsync(new AddSkypeOnlineFederationDomainRequest(itemId, domainName)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> RemoveSkypeOnlineFederationDomainAsync(int itemId, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain domain) {
            // Takes a FederationDomain object instead of the string name used by the add wrapper.
            return await RemoveSkypeOnlineFederationDomainAsync(new RemoveSkypeOnlineFederationDomainRequest(itemId, domain)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[]> ChangeFederationDomainAsync(int itemId, string domainOld, string domainNew, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.DomainStatus status) {
            // domainOld and domainNew are adjacent strings, so their order must match the request
            // constructor exactly, because a swap would still compile.
            return await ChangeFederationDomainAsync(new ChangeFederationDomainRequest(itemId, domainOld, domainNew, status)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.DNS.DnsRecord> GetOffice365DomainDnsRecordAsync(string domain, TalleRex.Providers.DNS.DnsRecordType dnsRecordType) {
            // This is the only wrapper in the file without an itemId, so its request carries just
            // the domain name and the DNS record type.
            return await GetOffice365DomainDnsRecordAsync(new GetOffice365DomainDnsRecordRequest(domain, dnsRecordType)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task AssignRequiredRolesIfNotExistsAsync(int itemId) {
            // As with the other plain Task wrappers, any exception from the overload's awaitable
            // surfaces at this await and reaches the caller.
            await AssignRequiredRolesIfNotExistsAsync(new AssignRequiredRolesIfNotExistsRequest(itemId));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task AssignAzureRoleToUserAsync(int itemId, string userPrincipalName, string objectId, string roleName) {
            // userPrincipalName, objectId and roleName are three strings in a row, so a mismatch
            // in order against the request constructor would go unnoticed at compile time.
            await AssignAzureRoleToUserAsync(new AssignAzureRoleToUserRequest(itemId, userPrincipalName, objectId, roleName));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteAzureRoleFromUserAsync(int itemId, string userPrincipalName, string objectId, string roleName) {
            // Mirrors the assign wrapper, with the same four parameters in the same order, but
            // builds its own request type.
            await DeleteAzureRoleFromUserAsync(new DeleteAzureRoleFromUserRequest(itemId, userPrincipalName, objectId, roleName));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[]> GetAzureRoleDefinitionsAsync(int itemId) {
            // Keyed by itemId alone, and returns the role definition array from GetResultAsync.
            return await GetAzureRoleDefinitionsAsync(new GetAzureRoleDefinitionsRequest(itemId)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[]> GetAzureUserRoleAssignmentsAsync(int itemId) {
            // Keyed by itemId alone, and returns user role assignments as an array.
            return await GetAzureUserRoleAssignmentsAsync(new GetAzureUserRoleAssignmentsRequest(itemId)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> CreateOrUpdateAzureOMSWorkspaceAsync(int itemId, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, TalleRex.Providers.MicrosoftOnlineServices.AzureRM.SkuNameEnum sku) {
            // All seven parameters go into the request in declared order, and retentionInDays and
            // windowsEventLogNames pass through with no range, null or empty checks here.
            return await CreateOrUpdateAzureOMSWorkspaceAsync(new CreateOrUpdateAzureOMSWorkspaceRequest(itemId, resourceGroupName, workspaceName, azureLocation, retentionInDays, windowsEventLogNames, sku)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.Common.ResultObject> RemoveAzureOMSWorkspaceAsync(int itemId, string resourceGroupName, string workspaceName) {
            // Returns a ResultObject like the create wrapper, so the caller must inspect it for
            // the outcome.
            return await RemoveAzureOMSWorkspaceAsync(new RemoveAzureOMSWorkspaceRequest(itemId, resourceGroupName, workspaceName)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace> GetAzureOMSWorkspaceAsync(int itemId) {
            // Returns a single workspace keyed only by itemId, while the next wrapper returns an
            // array for the same key.
            return await GetAzureOMSWorkspaceAsync(new GetAzureOMSWorkspaceRequest(itemId)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace[]> GetAzureOMSWorkspacesAsync(int itemId) {
            // The plural form of the previous lookup, with the same single itemId argument.
            return await GetAzureOMSWorkspacesAsync(new GetAzureOMSWorkspacesRequest(itemId)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureActivityItem[]> QueryAzureActivityAlertsAsync(int itemId, string resourceGroupName, string workspaceName) {
            // Takes the same itemId, resourceGroupName and workspaceName triple as the remove
            // wrapper, in the same order.
            return await QueryAzureActivityAlertsAsync(new QueryAzureActivityAlertsRequest(itemId, resourceGroupName, workspaceName)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate[]> GetAzureAlertTemplatesAsync(int userId) {
            // Keyed by userId instead of itemId, unlike the Skype and Azure resource wrappers
            // above.
            return await GetAzureAlertTemplatesAsync(new GetAzureAlertTemplatesRequest(userId)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> GetAzureAlertTemplateAsync(int id) {
            // Takes only the template id, with no userId.
            return await GetAzureAlertTemplateAsync(new GetAzureAlertTemplateRequest(id)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task DeleteAzureAlertTemplateAsync(int userId, int id) {
            // userId and id are both int and come in that order, so a swap would compile and
            // target the wrong template.
            await DeleteAzureAlertTemplateAsync(new DeleteAzureAlertTemplateRequest(userId, id));
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate> GetAzureAlertTemplateByNameAsync(int userId, string name) {
            // Looks up by userId and name, which are forwarded unchanged, including null or empty
            // values.
            return await GetAzureAlertTemplateByNameAsync(new GetAzureAlertTemplateByNameRequest(userId, name)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate> GetAzureActivityLogAlertTemplateAsync(int id) {
            // Same id-only shape as the generic template lookup, but typed as an activity log
            // alert template.
            return await GetAzureActivityLogAlertTemplateAsync(new GetAzureActivityLogAlertTemplateRequest(id)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate> GetAzureMetricAlertTemplateAsync(int id) {
            // Id-only lookup that returns a metric alert template.
            return await GetAzureMetricAlertTemplateAsync(new GetAzureMetricAlertTemplateRequest(id)).GetResultAsync();
        }
        
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        public async System.Threading.Tasks.Task<TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.LogAlertActionTemplate> GetAzureLogAlertActionTemplateAsync(int id) {
            // Id-only lookup that returns a log alert action template.
            return await GetAzureLogAlertActionTemplateAsync(new GetAzureLogAlertActionTemplateRequest(id)).GetResultAsync();
        }
    }
}
