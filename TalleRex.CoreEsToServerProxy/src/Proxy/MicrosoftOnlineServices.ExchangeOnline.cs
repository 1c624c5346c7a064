using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Configuration;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Providers.Base.Common.Enums;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// IExchangeOnlineServer calls that the enterprise server's ExchangeOnlineController makes: each posts its arguments
    /// under the provider method's parameter names and throws when the server agent reports failure. The ...Async forms
    /// post to the route of the provider's synchronous member of the same name.
    /// </summary>
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public bool AddMailboxPermissionFullAccess(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity, bool automapping = false) =>
            Post<bool>(EnviromentHelper.AddMailboxPermissionFullAccess, new { credentials, accessForIdentity, accessByIdentity, automapping });

        // The agent serves one route for both forms: AddMailboxPermissionFullAccess with automapping set.
        public bool AddMailboxPermissionFullAccessWithAutomapping(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity) =>
            AddMailboxPermissionFullAccess(credentials, accessForIdentity, accessByIdentity, true);

        public void ClearCache() =>
            Post(EnviromentHelper.ClearCache, new { });

        public void ClearExpiredItemsOfCache() =>
            Post(EnviromentHelper.ClearExpiredItemsOfCache, new { });

        public void ClearItemFromCache(ExchangeOnlineCredentials credentials) =>
            Post(EnviromentHelper.ClearItemFromCache, new { credentials });

        public int CountOfCachedItems() =>
            Post<int>(EnviromentHelper.CountOfCachedItems, new { });

        public string CreateAntiPhishPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineAntiPhishPolicy policy) =>
            Post<string>(EnviromentHelper.CreateAntiPhishPolicy, new { credentials, policy });

        public string CreateHostedContentFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineHostedContentFilterPolicy policy) =>
            Post<string>(EnviromentHelper.CreateHostedContentFilterPolicy, new { credentials, policy });

        public string CreateMalwareFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineMalwareFilterPolicy policy) =>
            Post<string>(EnviromentHelper.CreateMalwareFilterPolicy, new { credentials, policy });

        public string CreateSafeLinksPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksPolicy policy) =>
            Post<string>(EnviromentHelper.CreateSafeLinksPolicy, new { credentials, policy });

        public string CreateSafeLinksRule(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksRule rule) =>
            Post<string>(EnviromentHelper.CreateSafeLinksRule, new { credentials, rule });

        public void DeleteQuarantineMessage(ExchangeOnlineCredentials credentials, DeleteQuarantineMessageRequest request) =>
            Post(EnviromentHelper.DeleteQuarantineMessage, new { credentials, request });

        public void DisableStandardProtectionPolicy(ExchangeOnlineCredentials credentials) =>
            Post(EnviromentHelper.DisableStandardProtectionPolicy, new { credentials });

        public bool DistributionGroupWithEmailAddressExists(ExchangeOnlineCredentials credentials, string emailAddress) =>
            Post<bool>(EnviromentHelper.DistributionGroupWithEmailAddressExists, new { credentials, emailAddress });

        public ExchangeOnlineArchiveEnableResult EnableMailboxArchive(ExchangeOnlineCredentials credentials, string mailboxName, bool enableAutoExpandingArchive) =>
            Post<ExchangeOnlineArchiveEnableResult>(EnviromentHelper.EnableMailboxArchive, new { credentials, mailboxName, enableAutoExpandingArchive });

        public void EnableOrganizationCustomizationIfNotYet(ExchangeOnlineCredentials credentials) =>
            Post(EnviromentHelper.EnableOrganizationCustomizationIfNotYet, new { credentials });

        public ExchangeOnlineAdminAuditLogConfig GetAdminAuditLogConfig(ExchangeOnlineCredentials credentials) =>
            Post<ExchangeOnlineAdminAuditLogConfig>(EnviromentHelper.GetAdminAuditLogConfig, new { credentials });

        public ExchangeOnlineAntiPhishPolicy[] GetAntiPhishPolicies(ExchangeOnlineCredentials credentials, string identity) =>
            Post<ExchangeOnlineAntiPhishPolicy[]>(EnviromentHelper.GetAntiPhishPolicies, new { credentials, identity });

        public List<string> GetArchiveEnabledMailboxes(ExchangeOnlineCredentials credentials) =>
            Post<List<string>>(EnviromentHelper.GetArchiveEnabledMailboxes, new { credentials });

        public bool GetDkimSigningConfigEnabled(ExchangeOnlineCredentials credentials, string identity) =>
            Post<bool>(EnviromentHelper.GetDkimSigningConfigEnabled, new { credentials, identity });

        public List<DynamicDistributionGroupRecipient> GetDynamicDistributionGroupRecipients(ExchangeOnlineCredentials credentials, string identity) =>
            Post<List<DynamicDistributionGroupRecipient>>(EnviromentHelper.GetDynamicDistributionGroupRecipients, new { credentials, identity });

        public List<ExchangeOnlineEmptyDistributionListModel> GetEmptyDistributionLists(ExchangeOnlineCredentials credentials) =>
            Post<List<ExchangeOnlineEmptyDistributionListModel>>(EnviromentHelper.GetEmptyDistributionLists, new { credentials });

        public ExchangeOnlineHostedContentFilterPolicy[] GetHostedContentFilterPolicies(ExchangeOnlineCredentials credentials, string identity) =>
            Post<ExchangeOnlineHostedContentFilterPolicy[]>(EnviromentHelper.GetHostedContentFilterPolicies, new { credentials, identity });

        public ExchangeOnlineInboundConnector GetInboundConnector(ExchangeOnlineCredentials credentials, string identity) =>
            Post<ExchangeOnlineInboundConnector>(EnviromentHelper.GetInboundConnector, new { credentials, identity });

        public ExchangeOnlineInboundConnector[] GetInboundConnectorList(ExchangeOnlineCredentials credentials) =>
            Post<ExchangeOnlineInboundConnector[]>(EnviromentHelper.GetInboundConnectorList, new { credentials });

        public string GetMailboxTypeIfExists(string tenantId, string userPrincipalName) =>
            Post<string>(EnviromentHelper.GetMailboxTypeIfExists, new { tenantId, userPrincipalName });

        public Collection<ExchangeOnlineMailboxFolderAccessItem> GetMailboxesCalendarAccessUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null) =>
            Post<Collection<ExchangeOnlineMailboxFolderAccessItem>>(EnviromentHelper.GetMailboxesCalendarAccessUsers, new { credentials, userPrincipalName });

        public Collection<ExchangeOnlineMailboxFolderAccessItem> GetMailboxesContactsAccessUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null) =>
            Post<Collection<ExchangeOnlineMailboxFolderAccessItem>>(EnviromentHelper.GetMailboxesContactsAccessUsers, new { credentials, userPrincipalName });

        public ExchangeOnlineMailboxDelegation GetMailboxesDelegation(ExchangeOnlineCredentials credentials) =>
            Post<ExchangeOnlineMailboxDelegation>(EnviromentHelper.GetMailboxesDelegation, new { credentials });

        public List<ExchangeOnlineEmailAddress> GetMailboxesEmailAddress(ExchangeOnlineCredentials credentials, string[] identities) =>
            Post<List<ExchangeOnlineEmailAddress>>(EnviromentHelper.GetMailboxesEmailAddress, new { credentials, identities });

        public Collection<ExchangeOnlineMailboxFullAccessItem> GetMailboxesFullAccessUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null) =>
            Post<Collection<ExchangeOnlineMailboxFullAccessItem>>(EnviromentHelper.GetMailboxesFullAccessUsers, new { credentials, userPrincipalName });

        public Collection<ExchangeOnlineMailboxSendOnBehalfItem> GetMailboxesSendOfBehalfUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null) =>
            Post<Collection<ExchangeOnlineMailboxSendOnBehalfItem>>(EnviromentHelper.GetMailboxesSendOfBehalfUsers, new { credentials, userPrincipalName });

        public Collection<ExchangeOnlineMailboxSendAsItem> GetMailboxesSensAsUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null) =>
            Post<Collection<ExchangeOnlineMailboxSendAsItem>>(EnviromentHelper.GetMailboxesSensAsUsers, new { credentials, userPrincipalName });

        public MailboxUsageDetail[] GetMailboxesUsageDetails(string tenantId) =>
            Post<MailboxUsageDetail[]>(EnviromentHelper.GetMailboxesUsageDetails, new { tenantId });

        public ExchangeOnlineMalwareFilterPolicy[] GetMalwareFilterPolicies(ExchangeOnlineCredentials credentials, string identity) =>
            Post<ExchangeOnlineMalwareFilterPolicy[]>(EnviromentHelper.GetMalwareFilterPolicies, new { credentials, identity });

        public ExchangeOnlineMessageTrace[] GetMessageTrace(ExchangeOnlineCredentials credentials, GetMessageTraceRequest request) =>
            Post<ExchangeOnlineMessageTrace[]>(EnviromentHelper.GetMessageTrace, new { credentials, request });

        public ExchangeOnlineMessageTraceDetail[] GetMessageTraceDetail(ExchangeOnlineCredentials credentials, GetMessageTraceDetailRequest request) =>
            Post<ExchangeOnlineMessageTraceDetail[]>(EnviromentHelper.GetMessageTraceDetail, new { credentials, request });

        public ExchangeOnlineQuarantineMessage GetQuarantineMessageByIdentity(ExchangeOnlineCredentials credentials, string identity) =>
            Post<ExchangeOnlineQuarantineMessage>(EnviromentHelper.GetQuarantineMessageByIdentity, new { credentials, identity });

        public string GetQuarantineMessageHeader(ExchangeOnlineCredentials credentials, string identity, string recipientAddress) =>
            Post<string>(EnviromentHelper.GetQuarantineMessageHeader, new { credentials, identity, recipientAddress });

        public ExchangeOnlineQuarantineMessage[] GetQuarantineMessages(ExchangeOnlineCredentials credentials, GetQuarantineMessagesRequest request) =>
            Post<ExchangeOnlineQuarantineMessage[]>(EnviromentHelper.GetQuarantineMessages, new { credentials, request });

        public ExchangeOnlineQuarantinePolicy[] GetQuarantinePolicies(ExchangeOnlineCredentials credentials) =>
            Post<ExchangeOnlineQuarantinePolicy[]>(EnviromentHelper.GetQuarantinePolicies, new { credentials });

        public ExchangeOnlineSafeLinksPolicy[] GetSafeLinksPolicies(ExchangeOnlineCredentials credentials, string identity) =>
            Post<ExchangeOnlineSafeLinksPolicy[]>(EnviromentHelper.GetSafeLinksPolicies, new { credentials, identity });

        public ExchangeOnlineSafeLinksRule[] GetSafeLinksRules(ExchangeOnlineCredentials credentials, string identity) =>
            Post<ExchangeOnlineSafeLinksRule[]>(EnviromentHelper.GetSafeLinksRules, new { credentials, identity });

        public ExchangeOnlineStandardProtectionPolicy GetStandardProtectionPolicy(ExchangeOnlineCredentials credentials) =>
            Post<ExchangeOnlineStandardProtectionPolicy>(EnviromentHelper.GetStandardProtectionPolicy, new { credentials });

        public ExchangeOnlineTenantAllowBlockListItem[] GetTenantAllowBlockListItems(ExchangeOnlineCredentials credentials, string listType, string entry) =>
            Post<ExchangeOnlineTenantAllowBlockListItem[]>(EnviromentHelper.GetTenantAllowBlockListItems, new { credentials, listType, entry });

        public List<ExchangeOnlineUnifiedAuditLog> GetUnifiedAuditLogs(ExchangeOnlineCredentials credentials, GetUnifiedAuditLogsRequest request) =>
            Post<List<ExchangeOnlineUnifiedAuditLog>>(EnviromentHelper.GetUnifiedAuditLogs, new { credentials, request });

        public bool IsOrganizationDirectSendEnabled(ExchangeOnlineCredentials credentials) =>
            Post<bool>(EnviromentHelper.IsOrganizationDirectSendEnabled, new { credentials });

        public bool IsOrganizationModernAuthenticationEnabled(ExchangeOnlineCredentials credentials) =>
            Post<bool>(EnviromentHelper.IsOrganizationModernAuthenticationEnabled, new { credentials });

        public bool IsUnifiedAuditLogEnabled(ExchangeOnlineCredentials credentials) =>
            Post<bool>(EnviromentHelper.IsUnifiedAuditLogEnabled, new { credentials });

        public ExchangeOnlineTenantAllowBlockListItem[] NewTenantAllowBlockListItems(ExchangeOnlineCredentials credentials, NewTenantAllowBlockListItemRequest request) =>
            Post<ExchangeOnlineTenantAllowBlockListItem[]>(EnviromentHelper.NewTenantAllowBlockListItems, new { credentials, request });

        public ExchangeOnlineQuarantineMessagePreview PreviewQuarantineMessage(ExchangeOnlineCredentials credentials, string identity, string recipientAddress) =>
            Post<ExchangeOnlineQuarantineMessagePreview>(EnviromentHelper.PreviewQuarantineMessage, new { credentials, identity, recipientAddress });

        public void ReleaseQuarantineMessage(ExchangeOnlineCredentials credentials, ReleaseQuarantineMessageRequest request) =>
            Post(EnviromentHelper.ReleaseQuarantineMessage, new { credentials, request });

        public void RemoveAntiPhishPolicy(ExchangeOnlineCredentials credentials, string identity) =>
            Post(EnviromentHelper.RemoveAntiPhishPolicy, new { credentials, identity });

        public void RemoveHostedContentFilterPolicy(ExchangeOnlineCredentials credentials, string identity) =>
            Post(EnviromentHelper.RemoveHostedContentFilterPolicy, new { credentials, identity });

        public void RemoveInboundConnector(ExchangeOnlineCredentials credentials, string identity) =>
            Post(EnviromentHelper.RemoveInboundConnector, new { credentials, identity });

        public void RemoveMailboxFromSendAsPermissions(ExchangeOnlineCredentials credentials, string mailboxName) =>
            Post(EnviromentHelper.RemoveMailboxFromSendAsPermissions, new { credentials, mailboxName });

        public void RemoveMalwareFilterPolicy(ExchangeOnlineCredentials credentials, string identity) =>
            Post(EnviromentHelper.RemoveMalwareFilterPolicy, new { credentials, identity });

        public void RemoveSafeLinksPolicy(ExchangeOnlineCredentials credentials, string identity) =>
            Post(EnviromentHelper.RemoveSafeLinksPolicy, new { credentials, identity });

        public void RemoveSafeLinksRule(ExchangeOnlineCredentials credentials, string identity) =>
            Post(EnviromentHelper.RemoveSafeLinksRule, new { credentials, identity });

        public void RemoveTenantAllowBlockListItems(ExchangeOnlineCredentials credentials, RemoveTenantAllowBlockListItemRequest request) =>
            Post(EnviromentHelper.RemoveTenantAllowBlockListItems, new { credentials, request });

        public ExchangeOnlineQuarantineMessage[] SearchQuarantineMessages(ExchangeOnlineCredentials credentials, SearchQuarantineMessagesRequest request) =>
            Post<ExchangeOnlineQuarantineMessage[]>(EnviromentHelper.SearchQuarantineMessages, new { credentials, request });

        public void SetDistributionGroupManagers(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineAccount[] managedBy) =>
            Post(EnviromentHelper.SetDistributionGroupManagers, new { credentials, identity, managedBy });

        public void SetEnabledInboundConnector(ExchangeOnlineCredentials credentials, string identity, bool enabled) =>
            Post(EnviromentHelper.SetEnabledInboundConnector, new { credentials, identity, enabled });

        public void SetInboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineInboundConnector connector) =>
            Post(EnviromentHelper.SetInboundConnector, new { credentials, connector });

        public void SetMailboxMessageCopyForSendOnBehalfEnabled(ExchangeOnlineCredentials credentials, string identity, bool messageCopyForSendOnBehalfEnabled) =>
            Post(EnviromentHelper.SetMailboxMessageCopyForSendOnBehalfEnabled, new { credentials, identity, messageCopyForSendOnBehalfEnabled });

        public void SetMailboxMessageCopyForSentAsEnabled(ExchangeOnlineCredentials credentials, string identity, bool messageCopyForSentAsEnabled) =>
            Post(EnviromentHelper.SetMailboxMessageCopyForSentAsEnabled, new { credentials, identity, messageCopyForSentAsEnabled });

        public void SetOrganizationModernAuthentication(ExchangeOnlineCredentials credentials, bool modernAuthenticationEnabled) =>
            Post(EnviromentHelper.SetOrganizationModernAuthentication, new { credentials, modernAuthenticationEnabled });

        public void SetStandardProtectionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineStandardProtectionPolicy policy) =>
            Post(EnviromentHelper.SetStandardProtectionPolicy, new { credentials, policy });

        public bool StandardProtectionPolicyInitialized(ExchangeOnlineCredentials credentials) =>
            Post<bool>(EnviromentHelper.StandardProtectionPolicyInitialized, new { credentials });

        public void StartManagedFolderAssistant(ExchangeOnlineCredentials credentials, string mailboxName) =>
            Post(EnviromentHelper.StartManagedFolderAssistant, new { credentials, mailboxName });

        public void UpdateAdminAuditLogConfig(ExchangeOnlineCredentials credentials, ExchangeOnlineAdminAuditLogConfig config) =>
            Post(EnviromentHelper.UpdateAdminAuditLogConfig, new { credentials, config });

        public void UpdateAntiPhishPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineAntiPhishPolicy policy) =>
            Post(EnviromentHelper.UpdateAntiPhishPolicy, new { credentials, policy });

        public void UpdateEnhancedFiltersInboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineInboundConnector connector) =>
            Post(EnviromentHelper.UpdateEnhancedFiltersInboundConnector, new { credentials, connector });

        public void UpdateHostedContentFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineHostedContentFilterPolicy policy) =>
            Post(EnviromentHelper.UpdateHostedContentFilterPolicy, new { credentials, policy });

        public void UpdateMalwareFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineMalwareFilterPolicy policy) =>
            Post(EnviromentHelper.UpdateMalwareFilterPolicy, new { credentials, policy });

        public void UpdateSafeLinksPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksPolicy policy) =>
            Post(EnviromentHelper.UpdateSafeLinksPolicy, new { credentials, policy });

        public void UpdateSafeLinksRule(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksRule rule) =>
            Post(EnviromentHelper.UpdateSafeLinksRule, new { credentials, rule });

        public Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailBoxesAsync(ExchangeOnlineCredentials credentials) =>
            PostAsync<ExchangeOnlineMailboxTableItem[]>(EnviromentHelper.GetExchangeOnlineMailBoxes, new { credentials });

        public Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailBoxesFromGraphAsync(string tenantId) =>
            PostAsync<ExchangeOnlineMailboxTableItem[]>(EnviromentHelper.GetExchangeOnlineMailBoxesFromGraph, new { tenantId });

        public Task HideFromAddressListsAsync(ExchangeOnlineCredentials credentials, string mailboxName, bool hide) =>
            PostAsync(EnviromentHelper.HideFromAddressLists, new { credentials, mailboxName, hide });

        public Task<ExchangeOnlineMailboxSendOnBehalfItem[]> GetMailboxSendOnBehalfUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName) =>
            PostAsync<ExchangeOnlineMailboxSendOnBehalfItem[]>(EnviromentHelper.GetMailboxSendOnBehalfUsers, new { credentials, mailboxName });

        public Task<ExchangeOnlineMailboxSendAsItem[]> GetMailboxSendAsUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName) =>
            PostAsync<ExchangeOnlineMailboxSendAsItem[]>(EnviromentHelper.GetMailboxSendAsUsers, new { credentials, mailboxName });

        public Task<ExchangeOnlineMailboxFullAccessItem[]> GetMailboxFullAccessUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName) =>
            PostAsync<ExchangeOnlineMailboxFullAccessItem[]>(EnviromentHelper.GetMailboxFullAccessUsers, new { credentials, mailboxName });

        public Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxCalendarAccessUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName) =>
            PostAsync<ExchangeOnlineMailboxFolderAccessItem[]>(EnviromentHelper.GetMailboxCalendarAccessUsers, new { credentials, mailboxName });

        public Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxContactsAccessUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName) =>
            PostAsync<ExchangeOnlineMailboxFolderAccessItem[]>(EnviromentHelper.GetMailboxContactsAccessUsers, new { credentials, mailboxName });

        public Task CreateDisclaimerAsync(ExchangeOnlineCredentials credentials, ExchangeDisclaimer disclaimer) =>
            PostAsync(EnviromentHelper.CreateDisclaimer, new { credentials, disclaimer });

        public Task UpdateDisclaimerAsync(ExchangeOnlineCredentials credentials, ExchangeDisclaimer disclaimer) =>
            PostAsync(EnviromentHelper.UpdateDisclaimer, new { credentials, disclaimer });

        public Task AddDisclaimerMemberAsync(ExchangeOnlineCredentials credentials, string memberEmail, string disclaimerName) =>
            PostAsync(EnviromentHelper.AddDisclaimerMember, new { credentials, memberEmail, disclaimerName });

        public Task<string[]> SyncDisclaimerMembersAsync(ExchangeOnlineCredentials credentials, string disclaimerName, string[] memberEmails) =>
            PostAsync<string[]>(EnviromentHelper.SyncDisclaimerMembers, new { credentials, disclaimerName, memberEmails });

        public Task RemoveDisclaimerMemberAsync(ExchangeOnlineCredentials credentials, string memberEmail, string disclaimerName) =>
            PostAsync(EnviromentHelper.RemoveDisclaimerMember, new { credentials, memberEmail, disclaimerName });

        public Task RemoveDisclaimerAsync(ExchangeOnlineCredentials credentials, string identity, string name) =>
            PostAsync(EnviromentHelper.ExoRemoveDisclaimer, new { credentials, identity, name });

        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailedV2(ExchangeOnlineCredentials credentials, ExchangeOnlineMailboxTableItem exchangeOnlineMailbox) =>
            Post<ExchangeOnlineMailboxStorageUsageDetailed>(EnviromentHelper.GetMailboxStorageUsageDetailedV2, new { credentials, exchangeOnlineMailbox });

        // The mailboxes of the tenant, or the one of userPrincipalName (IExchangeOnlineServer.GetExchangeOnlineMailBoxes).
        public ExchangeOnlineMailboxTableItem[] GetExchangeOnlineMailBoxes(ExchangeOnlineCredentials credentials, string userPrincipalName) =>
            Post<ExchangeOnlineMailboxTableItem[]>(EnviromentHelper.GetExchangeOnlineMailBoxesOfUser, new { credentials, userPrincipalName });

        // All rules of the account's mailbox (no single rule identity).
        public ExchangeOnlineMailboxRuleInstance[] GetMailboxRules(ExchangeOnlineCredentials credentials, string organizationid, string accountName)
            => GetMailboxRules(credentials, organizationid, accountName, null);

        // The contacts screen's list: mail contacts, the journaling contacts left out (those the journaling screen lists).
        public List<ExchangeOnlineContactsTableItem> GetMailContacts(ExchangeOnlineCredentials credentials)
            => GetMailContacts(credentials, (long)ExchangeOnlineContactsFilter.MailContacts);

        // IExchangeOnlineServer.SetForwardingAddress with the forwarding SMTP address (credentials last, as there).
        public void SetForwardingAddress(string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress, bool forwardToBoth, ExchangeOnlineCredentials credentials) =>
            Post(EnviromentHelper.SetForwardingAddress, new { accountName, enableForwarding, forwardingAccountName, forwardingSmtpAddress, forwardToBoth, credentials });

        public Collection<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroupsByMember(ExchangeOnlineCredentials credentials, string memberPrimaryEmailAddress) =>
            Post<Collection<ExchangeOnlineDistributionGroupTableItem>>(EnviromentHelper.GetExchangeOnlineDistributionGroupsByMember, new { credentials, memberPrimaryEmailAddress });

        // Mail-enabled security groups of the tenant (no IExchangeOnlineServer member names the call; posted like its siblings).
        public ExchangeOnlineDistributionGroupTableItem[] GetMailEnabledSecurityGroups(ExchangeOnlineCredentials credentials) =>
            Post<ExchangeOnlineDistributionGroupTableItem[]>(EnviromentHelper.GetMailEnabledSecurityGroups, new { credentials });

        // The id of the managed server this proxy is configured for (0 when it carries no server settings).
        public int ServerId => (Configuration as IRemoteServerProxyConfiguration)?.ServerSettings?.ServerId ?? 0;
    }
}
