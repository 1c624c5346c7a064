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
        public bool AddMailboxPermissionFullAccess(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity, bool automapping = false)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.AddMailboxPermissionFullAccess, new { credentials, accessForIdentity, accessByIdentity, automapping }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public bool AddMailboxPermissionFullAccessWithAutomapping(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.AddMailboxPermissionFullAccessWithAutomapping, new { credentials, accessForIdentity, accessByIdentity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void ClearCache()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ClearCache, new { }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void ClearExpiredItemsOfCache()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ClearExpiredItemsOfCache, new { }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void ClearItemFromCache(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ClearItemFromCache, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public int CountOfCachedItems()
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(EnviromentHelper.CountOfCachedItems, new { }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string CreateAntiPhishPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineAntiPhishPolicy policy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateAntiPhishPolicy, new { credentials, policy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string CreateHostedContentFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineHostedContentFilterPolicy policy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateHostedContentFilterPolicy, new { credentials, policy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string CreateMalwareFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineMalwareFilterPolicy policy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateMalwareFilterPolicy, new { credentials, policy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string CreateSafeLinksPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksPolicy policy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateSafeLinksPolicy, new { credentials, policy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string CreateSafeLinksRule(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksRule rule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.CreateSafeLinksRule, new { credentials, rule }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void DeleteQuarantineMessage(ExchangeOnlineCredentials credentials, DeleteQuarantineMessageRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteQuarantineMessage, new { credentials, request }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void DisableStandardProtectionPolicy(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DisableStandardProtectionPolicy, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public bool DistributionGroupWithEmailAddressExists(ExchangeOnlineCredentials credentials, string emailAddress)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.DistributionGroupWithEmailAddressExists, new { credentials, emailAddress }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineArchiveEnableResult EnableMailboxArchive(ExchangeOnlineCredentials credentials, string mailboxName, bool enableAutoExpandingArchive)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineArchiveEnableResult, object>(EnviromentHelper.EnableMailboxArchive, new { credentials, mailboxName, enableAutoExpandingArchive }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void EnableOrganizationCustomizationIfNotYet(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.EnableOrganizationCustomizationIfNotYet, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public ExchangeOnlineAdminAuditLogConfig GetAdminAuditLogConfig(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineAdminAuditLogConfig, object>(EnviromentHelper.GetAdminAuditLogConfig, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineAntiPhishPolicy[] GetAntiPhishPolicies(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineAntiPhishPolicy[], object>(EnviromentHelper.GetAntiPhishPolicies, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public List<string> GetArchiveEnabledMailboxes(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<string>, object>(EnviromentHelper.GetArchiveEnabledMailboxes, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public bool GetDkimSigningConfigEnabled(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.GetDkimSigningConfigEnabled, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public List<DynamicDistributionGroupRecipient> GetDynamicDistributionGroupRecipients(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<DynamicDistributionGroupRecipient>, object>(EnviromentHelper.GetDynamicDistributionGroupRecipients, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public List<ExchangeOnlineEmptyDistributionListModel> GetEmptyDistributionLists(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineEmptyDistributionListModel>, object>(EnviromentHelper.GetEmptyDistributionLists, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineHostedContentFilterPolicy[] GetHostedContentFilterPolicies(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineHostedContentFilterPolicy[], object>(EnviromentHelper.GetHostedContentFilterPolicies, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineInboundConnector GetInboundConnector(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineInboundConnector, object>(EnviromentHelper.GetInboundConnector, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineInboundConnector[] GetInboundConnectorList(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineInboundConnector[], object>(EnviromentHelper.GetInboundConnectorList, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string GetMailboxTypeIfExists(string tenantId, string userPrincipalName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetMailboxTypeIfExists, new { tenantId, userPrincipalName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public Collection<ExchangeOnlineMailboxFolderAccessItem> GetMailboxesCalendarAccessUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Collection<ExchangeOnlineMailboxFolderAccessItem>, object>(EnviromentHelper.GetMailboxesCalendarAccessUsers, new { credentials, userPrincipalName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public Collection<ExchangeOnlineMailboxFolderAccessItem> GetMailboxesContactsAccessUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Collection<ExchangeOnlineMailboxFolderAccessItem>, object>(EnviromentHelper.GetMailboxesContactsAccessUsers, new { credentials, userPrincipalName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineMailboxDelegation GetMailboxesDelegation(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxDelegation, object>(EnviromentHelper.GetMailboxesDelegation, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public List<ExchangeOnlineEmailAddress> GetMailboxesEmailAddress(ExchangeOnlineCredentials credentials, string[] identities)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineEmailAddress>, object>(EnviromentHelper.GetMailboxesEmailAddress, new { credentials, identities }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public Collection<ExchangeOnlineMailboxFullAccessItem> GetMailboxesFullAccessUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Collection<ExchangeOnlineMailboxFullAccessItem>, object>(EnviromentHelper.GetMailboxesFullAccessUsers, new { credentials, userPrincipalName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public Collection<ExchangeOnlineMailboxSendOnBehalfItem> GetMailboxesSendOfBehalfUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Collection<ExchangeOnlineMailboxSendOnBehalfItem>, object>(EnviromentHelper.GetMailboxesSendOfBehalfUsers, new { credentials, userPrincipalName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public Collection<ExchangeOnlineMailboxSendAsItem> GetMailboxesSensAsUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Collection<ExchangeOnlineMailboxSendAsItem>, object>(EnviromentHelper.GetMailboxesSensAsUsers, new { credentials, userPrincipalName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public MailboxUsageDetail[] GetMailboxesUsageDetails(string tenantId)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<MailboxUsageDetail[], object>(EnviromentHelper.GetMailboxesUsageDetails, new { tenantId }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineMalwareFilterPolicy[] GetMalwareFilterPolicies(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMalwareFilterPolicy[], object>(EnviromentHelper.GetMalwareFilterPolicies, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineMessageTrace[] GetMessageTrace(ExchangeOnlineCredentials credentials, GetMessageTraceRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMessageTrace[], object>(EnviromentHelper.GetMessageTrace, new { credentials, request }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineMessageTraceDetail[] GetMessageTraceDetail(ExchangeOnlineCredentials credentials, GetMessageTraceDetailRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMessageTraceDetail[], object>(EnviromentHelper.GetMessageTraceDetail, new { credentials, request }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineQuarantineMessage GetQuarantineMessageByIdentity(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineQuarantineMessage, object>(EnviromentHelper.GetQuarantineMessageByIdentity, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public string GetQuarantineMessageHeader(ExchangeOnlineCredentials credentials, string identity, string recipientAddress)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.GetQuarantineMessageHeader, new { credentials, identity, recipientAddress }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineQuarantineMessage[] GetQuarantineMessages(ExchangeOnlineCredentials credentials, GetQuarantineMessagesRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineQuarantineMessage[], object>(EnviromentHelper.GetQuarantineMessages, new { credentials, request }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineQuarantinePolicy[] GetQuarantinePolicies(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineQuarantinePolicy[], object>(EnviromentHelper.GetQuarantinePolicies, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineSafeLinksPolicy[] GetSafeLinksPolicies(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineSafeLinksPolicy[], object>(EnviromentHelper.GetSafeLinksPolicies, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineSafeLinksRule[] GetSafeLinksRules(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineSafeLinksRule[], object>(EnviromentHelper.GetSafeLinksRules, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineStandardProtectionPolicy GetStandardProtectionPolicy(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineStandardProtectionPolicy, object>(EnviromentHelper.GetStandardProtectionPolicy, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineTenantAllowBlockListItem[] GetTenantAllowBlockListItems(ExchangeOnlineCredentials credentials, string listType, string entry)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineTenantAllowBlockListItem[], object>(EnviromentHelper.GetTenantAllowBlockListItems, new { credentials, listType, entry }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public List<ExchangeOnlineUnifiedAuditLog> GetUnifiedAuditLogs(ExchangeOnlineCredentials credentials, GetUnifiedAuditLogsRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<List<ExchangeOnlineUnifiedAuditLog>, object>(EnviromentHelper.GetUnifiedAuditLogs, new { credentials, request }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public bool IsOrganizationDirectSendEnabled(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.IsOrganizationDirectSendEnabled, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public bool IsOrganizationModernAuthenticationEnabled(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.IsOrganizationModernAuthenticationEnabled, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public bool IsUnifiedAuditLogEnabled(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.IsUnifiedAuditLogEnabled, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineTenantAllowBlockListItem[] NewTenantAllowBlockListItems(ExchangeOnlineCredentials credentials, NewTenantAllowBlockListItemRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineTenantAllowBlockListItem[], object>(EnviromentHelper.NewTenantAllowBlockListItems, new { credentials, request }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public ExchangeOnlineQuarantineMessagePreview PreviewQuarantineMessage(ExchangeOnlineCredentials credentials, string identity, string recipientAddress)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineQuarantineMessagePreview, object>(EnviromentHelper.PreviewQuarantineMessage, new { credentials, identity, recipientAddress }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void ReleaseQuarantineMessage(ExchangeOnlineCredentials credentials, ReleaseQuarantineMessageRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ReleaseQuarantineMessage, new { credentials, request }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveAntiPhishPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveAntiPhishPolicy, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveHostedContentFilterPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveHostedContentFilterPolicy, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveInboundConnector(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveInboundConnector, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveMailboxFromSendAsPermissions(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveMailboxFromSendAsPermissions, new { credentials, mailboxName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveMalwareFilterPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveMalwareFilterPolicy, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveSafeLinksPolicy(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveSafeLinksPolicy, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveSafeLinksRule(ExchangeOnlineCredentials credentials, string identity)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveSafeLinksRule, new { credentials, identity }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void RemoveTenantAllowBlockListItems(ExchangeOnlineCredentials credentials, RemoveTenantAllowBlockListItemRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RemoveTenantAllowBlockListItems, new { credentials, request }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public ExchangeOnlineQuarantineMessage[] SearchQuarantineMessages(ExchangeOnlineCredentials credentials, SearchQuarantineMessagesRequest request)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineQuarantineMessage[], object>(EnviromentHelper.SearchQuarantineMessages, new { credentials, request }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void SetDistributionGroupManagers(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineAccount[] managedBy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetDistributionGroupManagers, new { credentials, identity, managedBy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void SetEnabledInboundConnector(ExchangeOnlineCredentials credentials, string identity, bool enabled)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetEnabledInboundConnector, new { credentials, identity, enabled }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void SetInboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineInboundConnector connector)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetInboundConnector, new { credentials, connector }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void SetMailboxMessageCopyForSendOnBehalfEnabled(ExchangeOnlineCredentials credentials, string identity, bool messageCopyForSendOnBehalfEnabled)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxMessageCopyForSendOnBehalfEnabled, new { credentials, identity, messageCopyForSendOnBehalfEnabled }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void SetMailboxMessageCopyForSentAsEnabled(ExchangeOnlineCredentials credentials, string identity, bool messageCopyForSentAsEnabled)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetMailboxMessageCopyForSentAsEnabled, new { credentials, identity, messageCopyForSentAsEnabled }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void SetOrganizationModernAuthentication(ExchangeOnlineCredentials credentials, bool modernAuthenticationEnabled)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetOrganizationModernAuthentication, new { credentials, modernAuthenticationEnabled }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void SetStandardProtectionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineStandardProtectionPolicy policy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetStandardProtectionPolicy, new { credentials, policy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public bool StandardProtectionPolicyInitialized(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<bool, object>(EnviromentHelper.StandardProtectionPolicyInitialized, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public void StartManagedFolderAssistant(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.StartManagedFolderAssistant, new { credentials, mailboxName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void UpdateAdminAuditLogConfig(ExchangeOnlineCredentials credentials, ExchangeOnlineAdminAuditLogConfig config)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateAdminAuditLogConfig, new { credentials, config }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void UpdateAntiPhishPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineAntiPhishPolicy policy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateAntiPhishPolicy, new { credentials, policy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void UpdateEnhancedFiltersInboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineInboundConnector connector)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateEnhancedFiltersInboundConnector, new { credentials, connector }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void UpdateHostedContentFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineHostedContentFilterPolicy policy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateHostedContentFilterPolicy, new { credentials, policy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void UpdateMalwareFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineMalwareFilterPolicy policy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateMalwareFilterPolicy, new { credentials, policy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void UpdateSafeLinksPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksPolicy policy)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateSafeLinksPolicy, new { credentials, policy }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public void UpdateSafeLinksRule(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksRule rule)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UpdateSafeLinksRule, new { credentials, rule }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailBoxesAsync(ExchangeOnlineCredentials credentials)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineMailboxTableItem[], object>(EnviromentHelper.GetExchangeOnlineMailBoxes, new { credentials });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailBoxesFromGraphAsync(string tenantId)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineMailboxTableItem[], object>(EnviromentHelper.GetExchangeOnlineMailBoxesFromGraph, new { tenantId });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task HideFromAddressListsAsync(ExchangeOnlineCredentials credentials, string mailboxName, bool hide)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.HideFromAddressLists, new { credentials, mailboxName, hide });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<ExchangeOnlineMailboxSendOnBehalfItem[]> GetMailboxSendOnBehalfUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineMailboxSendOnBehalfItem[], object>(EnviromentHelper.GetMailboxSendOnBehalfUsers, new { credentials, mailboxName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<ExchangeOnlineMailboxSendAsItem[]> GetMailboxSendAsUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineMailboxSendAsItem[], object>(EnviromentHelper.GetMailboxSendAsUsers, new { credentials, mailboxName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<ExchangeOnlineMailboxFullAccessItem[]> GetMailboxFullAccessUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineMailboxFullAccessItem[], object>(EnviromentHelper.GetMailboxFullAccessUsers, new { credentials, mailboxName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxCalendarAccessUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineMailboxFolderAccessItem[], object>(EnviromentHelper.GetMailboxCalendarAccessUsers, new { credentials, mailboxName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxContactsAccessUsersAsync(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            var response = await SendPostRequestAsync<ExchangeOnlineMailboxFolderAccessItem[], object>(EnviromentHelper.GetMailboxContactsAccessUsers, new { credentials, mailboxName });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task CreateDisclaimerAsync(ExchangeOnlineCredentials credentials, ExchangeDisclaimer disclaimer)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.CreateDisclaimer, new { credentials, disclaimer });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task UpdateDisclaimerAsync(ExchangeOnlineCredentials credentials, ExchangeDisclaimer disclaimer)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.UpdateDisclaimer, new { credentials, disclaimer });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task AddDisclaimerMemberAsync(ExchangeOnlineCredentials credentials, string memberEmail, string disclaimerName)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.AddDisclaimerMember, new { credentials, memberEmail, disclaimerName });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task<string[]> SyncDisclaimerMembersAsync(ExchangeOnlineCredentials credentials, string disclaimerName, string[] memberEmails)
        {
            var response = await SendPostRequestAsync<string[], object>(EnviromentHelper.SyncDisclaimerMembers, new { credentials, disclaimerName, memberEmails });
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        public async Task RemoveDisclaimerMemberAsync(ExchangeOnlineCredentials credentials, string memberEmail, string disclaimerName)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.RemoveDisclaimerMember, new { credentials, memberEmail, disclaimerName });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public async Task RemoveDisclaimerAsync(ExchangeOnlineCredentials credentials, string identity, string name)
        {
            var response = await SendPostRequestAsync(EnviromentHelper.ExoRemoveDisclaimer, new { credentials, identity, name });
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailedV2(ExchangeOnlineCredentials credentials, ExchangeOnlineMailboxTableItem exchangeOnlineMailbox)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxStorageUsageDetailed, object>(EnviromentHelper.GetMailboxStorageUsageDetailedV2, new { credentials, exchangeOnlineMailbox }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        // The mailboxes of the tenant, or the one of userPrincipalName (IExchangeOnlineServer.GetExchangeOnlineMailBoxes).
        public ExchangeOnlineMailboxTableItem[] GetExchangeOnlineMailBoxes(ExchangeOnlineCredentials credentials, string userPrincipalName)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineMailboxTableItem[], object>(EnviromentHelper.GetExchangeOnlineMailBoxesOfUser, new { credentials, userPrincipalName }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        // All rules of the account's mailbox (no single rule identity).
        public ExchangeOnlineMailboxRuleInstance[] GetMailboxRules(ExchangeOnlineCredentials credentials, string organizationid, string accountName)
            => GetMailboxRules(credentials, organizationid, accountName, null);

        // The contacts screen's list: mail contacts, the journaling contacts left out (those the journaling screen lists).
        public List<ExchangeOnlineContactsTableItem> GetMailContacts(ExchangeOnlineCredentials credentials)
            => GetMailContacts(credentials, (long)ExchangeOnlineContactsFilter.MailContacts);

        // IExchangeOnlineServer.SetForwardingAddress with the forwarding SMTP address (credentials last, as there).
        public void SetForwardingAddress(string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress, bool forwardToBoth, ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SetForwardingAddress, new { accountName, enableForwarding, forwardingAccountName, forwardingSmtpAddress, forwardToBoth, credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
        }

        public Collection<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroupsByMember(ExchangeOnlineCredentials credentials, string memberPrimaryEmailAddress)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<Collection<ExchangeOnlineDistributionGroupTableItem>, object>(EnviromentHelper.GetExchangeOnlineDistributionGroupsByMember, new { credentials, memberPrimaryEmailAddress }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        // Mail-enabled security groups of the tenant (no IExchangeOnlineServer member names the call; posted like its siblings).
        public ExchangeOnlineDistributionGroupTableItem[] GetMailEnabledSecurityGroups(ExchangeOnlineCredentials credentials)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<ExchangeOnlineDistributionGroupTableItem[], object>(EnviromentHelper.GetMailEnabledSecurityGroups, new { credentials }));
            if (!response.IsSuccess) throw new Exception(response.Error);
            return response.Data;
        }

        // The id of the managed server this proxy is configured for (0 when it carries no server settings).
        public int ServerId => (Configuration as IRemoteServerProxyConfiguration)?.ServerSettings?.ServerId ?? 0;
    }
}
