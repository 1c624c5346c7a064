// The Exchange provider contract and the values it carries: the calls of the server agent's
// ExchangeServer service (TalleRex.Providers.WebServices/TalleRex.Server), which ExchangeBase (TalleRex.Providers.HostedSolution) implements. The
// members of each value class are the ones TalleRex.Providers.HostedSolution and TalleRex.Providers.WebServices read and set.
using System;
using System.Collections.Generic;
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using TalleRex.Providers.Base.HostedSolution.SbrAgent;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.ResultObjects
{
    public class BytesResult : ResultObject
    {
        public byte[] Value { get; set; }
    }
}

namespace TalleRex.Providers.HostedSolution
{
    public interface IExchangeServer
    {
        void WipeDataFromDevice(String id);
        void CancelRemoteWipeRequest(String id);
        void RemoveDevice(String id);
        ResultObject ExportMailBox(String organizationId, String batchName, String accountName, String storagePath, Boolean isArchive, Int32 badItemLimit, Int32 largeItemLimit);
        ExchangeMailboxExportRequestStatistics GetMailBoxExportRequestStatistics(Guid requestId, String requestQueue);
        ExchangeMailboxExportRequest IsExportRequestCompleted(String batchName, String accountName);
        ResultObject SetMailBoxArchiving(String organizationId, String accountName, Boolean archive, Int64 archiveQuotaKB, Int64 archiveWarningQuotaKB, String RetentionPolicy);
        ResultObject SetRetentionPolicyTag(String Identity, ExchangeRetentionPolicyTagType Type, Int32 AgeLimitForRetention, ExchangeRetentionPolicyTagAction RetentionAction);
        ResultObject RemoveRetentionPolicyTag(String Identity);
        ResultObject SetRetentionPolicy(String Identity, String[] RetentionPolicyTagLinks);
        ResultObject RemoveRetentionPolicy(String Identity);
        ResultObject SetPicture(String accountName, byte[] picture);
        BytesResult GetPicture(String accountName);
        ResultObject RemoveMailboxRule(String organizationId, String accountName, String identity);
        ResultObject UpdateMailboxRule(String organizationId, String accountName, ExchangeMailboxRule rule, String identity);
        ResultObject MoveMailboxRule(String organizationId, String accountName, String ruleIdentity, Boolean moveUp);
        String CreateMailboxRule(String organizationId, String accountName, ExchangeMailboxRule rule);
        MailboxrRuleMessageClassification[] GetMessageClassification();
        ExchangeMailboxRuleInstance[] GetMailboxRules(String organizationid, String accountName, String identity);
        Boolean EnableMailboxRule(String accountName, String identity);
        Boolean DisableMailboxRule(String accountName, String identity);
        void SetMailboxSignature(String identity, String signatureHtml, String signatureText);
        TransportAgent GetSbrTransportAgent();
        TransportAgent[] GetTransportAgents();
        void CopySbrDll();
        void EditSbrConfig(String esUrl, String apiKey, Int32 logLevel, Int32 refreshInterval);
        void InstallTransportAgent();
        void UninstallTransportAgent();
        void EnableTransportAgent();
        void DisableTransportAgent();
        void RestartExchangeTransport();
        String[] GetSbrAddresses();
        Boolean CheckRecipientExist(String identity);
        ExchangeDynamicDistributionGroup[] GetDynamicDistributionGroups(String organizationId, String organizationDistinguishedName, String identity);
        String CreateDynamicDistributionGroup(String organizationId, String organizationDistinguishedName, ExchangeDynamicDistributionGroup group);
        Boolean UpdateDynamicDistributionGroup(String organizationId, String organizationDistinguishedName, ExchangeDynamicDistributionGroup group);
        Boolean RemoveDynamicDistributionGroup(String organizationId, String identity);
        ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(String identity);
        Boolean UpdateDynamicDistributionGroupMailTip(ExchangeDynamicDistributionGroupMailTip group);
        ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(String identity);
        Boolean UpdateDynamicDistributionGroupDeliveryManagement(ExchangeDynamicDistributionGroupDeliveryManagement group);
        ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(String organizationId, String identity);
        Boolean UpdateDynamicDistributionGroupDelegation(String organizationId, ExchangeDynamicDistributionGroupDelegation group);
        ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(String identity);
        Boolean UpdateDynamicDistributionGroupMessageApproval(ExchangeDynamicDistributionGroupMessageApproval group);
        ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(String identity);
        Boolean UpdateDynamicDistributionGroupEmailOptions(ExchangeDynamicDistributionGroupEmailOptions group);
        ExchangeMailboxUsageLimitOnly GetExchangeMailboxUsageAndLimitOnly(String mailboxName);
        ExchangeTransportRule[] GetTransportRules(String organizationId, String organizationDistinguishedName, String identity, Boolean getOnlyBasicInfo);
        String CreateTransportRule(String organizationId, String organizationDistinguishedName, ExchangeTransportRule rule);
        Boolean UpdateTransportRule(String organizationId, String organizationDistinguishedName, ExchangeTransportRule rule);
        Boolean RemoveTransportRule(String organizationId, String identity);
        Boolean EnableTransportRule(String organizationId, String identity);
        Boolean DisableTransportRule(String organizationId, String identity);
        Boolean UpdateTransportRulePriority(String organizationId, String identity, Int32 priority);
        List<ExchangeRMSTemplate> GetRMSTemplate();
        List<ExchangeOMEConfiguration> GetOMEConfiguration();
        List<ExchangeDataClassification> GetDataClassification();
        List<ExchangeOutboundConnector> GetOutboundConnector();
        ExchangeDiskspaceStatistics GetExchangeDiskSpaceWithMailboxesInfo(String organizationId, String distinguishedName);
        Boolean CheckAccountCredentials(String username, String password);
        Organization ExtendToExchangeOrganization(String organizationId, String securityGroup, Boolean IsConsumer);
        String CreateMailEnableUser(String upn, String organizationId, String organizationDistinguishedName, String securityGroup, String organizationDomain, ExchangeAccountType accountType, String mailboxDatabase, String offlineAddressBook, String addressBookPolicy, String accountName, Boolean enablePOP, Boolean enableIMAP, Boolean enableOWA, Boolean enableMAPI, Boolean enableActiveSync, Int64 issueWarningKB, Int64 prohibitSendKB, Int64 prohibitSendReceiveKB, Int32 keepDeletedItemsDays, Int32 maxRecipients, Int32 maxSendMessageSizeKB, Int32 maxReceiveMessageSizeKB, Boolean hideFromAddressBook, Boolean isConsumer, Boolean enabledLitigationHold, Int64 recoverabelItemsSpace, Int64 recoverabelItemsWarning, Int32 litigationHoldDuration, ImportInfo importInfo);
        Organization CreateOrganizationOfflineAddressBook(String organizationId, String securityGroup, String oabVirtualDir);
        void UpdateOrganizationOfflineAddressBook(String id);
        String GetOABVirtualDirectory();
        Organization CreateOrganizationAddressBookPolicy(String organizationId, String gal, String addressBook, String roomList, String oab);
        Boolean DeleteOrganization(String organizationId, String distinguishedName, String globalAddressList, String addressList, String roomList, String offlineAddressBook, String securityGroup, String addressBookPolicy, List<ExchangeDomainName> acceptedDomains);
        void SetOrganizationStorageLimits(String organizationDistinguishedName, Int64 issueWarningKB, Int64 prohibitSendKB, Int64 prohibitSendReceiveKB, Int32 keepDeletedItemsDays);
        ExchangeItemStatistics[] GetMailboxesStatistics(String organizationDistinguishedName);
        void AddAcceptedDomain(String domain);
        void ChangeAcceptedDomainType(String domain, ExchangeAcceptedDomainType domainType);
        String[] GetAuthoritativeDomains();
        void DeleteAuthoritativeDomain(String domain);
        void DeleteMailbox(String accountName);
        void DisableMailbox(String accountName);
        ExchangeMailbox GetMailboxGeneralSettings(String accountName);
        ExchangeMailbox[] GetMailboxesGeneralSettings(String[] accountsNames);
        void SetMailboxGeneralSettings(String accountName, bool hideFromAddressBook, bool disabled);
        ExchangeMailbox GetMailboxMailFlowSettings(String accountName);
        void SetMailboxMailFlowSettings(String accountName, Boolean enableForwarding, String forwardingAccountName, Boolean forwardToBoth, String[] sendOnBehalfAccounts, String[] acceptAccounts, String[] rejectAccounts, Boolean requireSenderAuthentication);
        ExchangeMailbox GetMailboxAdvancedSettings(String accountName);
        void SetMailboxAdvancedSettings(String organizationId, String accountName, Boolean enablePOP, Boolean enableIMAP, Boolean enableOWA, Boolean enableMAPI, Boolean enableActiveSync, Int64 issueWarningKB, Int64 prohibitSendKB, Int64 prohibitSendReceiveKB, Int32 keepDeletedItemsDays, Int32 maxRecipients, Int32 maxSendMessageSizeKB, Int32 maxReceiveMessageSizeKB, Boolean enabledLitigationHold, Int64 recoverabelItemsSpace, Int64 recoverabelItemsWarning, String litigationHoldUrl, String litigationHoldMsg, Int32 litigationHoldDuration);
        ExchangeEmailAddress[] GetMailboxEmailAddresses(String accountName);
        void SetMailboxEmailAddresses(String accountName, String[] emailAddresses);
        void SetMailboxPrimaryEmailAddress(String accountName, String emailAddress);
        void SetMailboxType(String accountName, String type);
        void SetMailboxPermissions(String organizationId, String accountName, String[] sendAsAccounts, String[] fullAccessAccounts, String[] onBehalfOfAccounts, ExchangeAccount[] calendarAccounts, ExchangeAccount[] contactAccounts);
        ExchangeMailbox GetMailboxPermissions(String organizationId, String accountName);
        ExchangeMailboxStatistics GetMailboxStatistics(String accountName);
        ExchangeMailboxStatistics[] GetMailboxesStatisticsForAccounts(String[] accountNames);
        ExchangeOOO GetOOO(String accountName);
        void SetOOO(String accountName, ExchangeOOO exchangeOoo);
        String[] SetDefaultPublicFolderMailbox(String id, String organizationId, String organizationDistinguishedName);
        void CreateJournalingContact(String organizationId, String organizationDistinguishedName, String contactDisplayName, String contactAccountName, String contactEmail, String defaultOrganizationDomain);
        ExchangeSendConnector[] GetSendConnectors();
        ExchangeSendConnector GetSendConnector(String name);
        void SetSendConnector(ExchangeSendConnector sendConnector);
        void RemoveSendConnector(String name);
        JournalingEmailRule GetJournalingRule(String email);
        Int32 AddJournalingRule(String recipientEmail, String journalingEmail, JournalingRuleScope scope);
        void RemoveJournalingRule(String recipientEmail);
        void CreateContact(String organizationId, String organizationDistinguishedName, String contactDisplayName, String contactAccountName, String contactEmail, String defaultOrganizationDomain);
        void DeleteContact(String accountName);
        ExchangeContact GetContactGeneralSettings(String accountName);
        void SetContactGeneralSettings(String accountName, String displayName, String email, Boolean hideFromAddressBook, String firstName, String initials, String lastName, String address, String city, String state, String zip, String country, String jobTitle, String company, String department, String office, String managerAccountName, String businessPhone, String fax, String homePhone, String mobilePhone, String pager, String webPage, String notes, Int32 useMapiRichTextFormat, String defaultDomain);
        ExchangeContact GetContactMailFlowSettings(String accountName);
        void SetContactMailFlowSettings(String accountName, String[] acceptAccounts, String[] rejectAccounts, Boolean requireSenderAuthentication);
        void CreateDistributionList(String organizationId, String organizationDistinguishedName, String displayName, String accountName, String name, String domain, String[] managedBy, String[] addressLists, ImportInfo importInfo);
        void DeleteDistributionList(String accountName);
        ExchangeDistributionList GetDistributionListGeneralSettings(String accountName);
        void SetDistributionListGeneralSettings(String accountName, String displayName, Boolean hideFromAddressBook, ExchangeAccount[] managedBy, ExchangeAccount[] members, String notes, String[] addressLists);
        ExchangeDistributionList GetDistributionListMailFlowSettings(String accountName);
        void SetDistributionListMailFlowSettings(String accountName, String[] acceptAccounts, String[] rejectAccounts, Boolean requireSenderAuthentication, String[] addressLists);
        ExchangeEmailAddress[] GetDistributionListEmailAddresses(String accountName);
        void SetDistributionListEmailAddresses(String accountName, String[] emailAddresses, String[] addressLists);
        void SetDistributionListPrimaryEmailAddress(String accountName, String emailAddress, String[] addressLists);
        void SetDistributionListPermissions(String organizationId, String accountName, String[] sendAsAccounts, String[] sendOnBehalfAccounts, String[] addressLists);
        ExchangeDistributionList GetDistributionListPermissions(String organizationId, String accountName);
        int SetDisclaimer(String organizationDistinguishedName, String name, String text, String organizationId);
        int RemoveDisclaimer(String name, String organizationId);
        int AddDisclamerMember(String name, String member, String organizationId);
        int RemoveDisclamerMember(String name, String member, String organizationId);
        int RenameDisclamer(String name, String newName, String organizationId);
        void CreatePublicFolder(String organizationDistinguishedName, String organizationId, String securityGroup, String parentFolder, String folderName, Boolean mailEnabled, String accountName, String name, String domain);
        void DeletePublicFolder(String organizationId, String folder);
        void EnableMailPublicFolder(String organizationId, String folder, String accountName, String name, String domain);
        void DisableMailPublicFolder(String organizationId, String folder);
        ExchangePublicFolder GetPublicFolderGeneralSettings(String organizationId, String folder);
        void SetPublicFolderGeneralSettings(String organizationId, String folder, String newFolderName, Boolean hideFromAddressBook, ExchangeAccount[] accounts);
        ExchangePublicFolder GetPublicFolderMailFlowSettings(String organizationId, String folder);
        void SetPublicFolderMailFlowSettings(String organizationId, String folder, String[] acceptAccounts, String[] rejectAccounts, Boolean requireSenderAuthentication);
        ExchangeEmailAddress[] GetPublicFolderEmailAddresses(String organizationId, String folder);
        void SetPublicFolderEmailAddresses(String organizationId, String folder, String[] emailAddresses);
        void SetPublicFolderPrimaryEmailAddress(String organizationId, String folder, String emailAddress);
        ExchangeItemStatistics[] GetPublicFoldersStatistics(String organizationId, String[] folders);
        String[] GetPublicFoldersRecursive(String organizationId, String parent);
        Int64 GetPublicFolderSize(String organizationId, String folder);
        String CreateOrganizationRootPublicFolder(String organizationId, String organizationDistinguishedName, String securityGroup, String organizationDomain);
        void CreateOrganizationActiveSyncPolicy(String organizationId);
        ExchangeActiveSyncPolicy GetActiveSyncPolicy(String organizationId);
        void SetActiveSyncPolicy(String id, Boolean allowNonProvisionableDevices, Boolean attachmentsEnabled, Int32 maxAttachmentSizeKB, Boolean uncAccessEnabled, Boolean wssAccessEnabled, Boolean devicePasswordEnabled, Boolean alphanumericPasswordRequired, Boolean passwordRecoveryEnabled, Boolean deviceEncryptionEnabled, Boolean allowSimplePassword, Int32 maxPasswordFailedAttempts, Int32 minPasswordLength, Int32 inactivityLockMin, Int32 passwordExpirationDays, Int32 passwordHistory, Int32 refreshInterval);
        ExchangeMobileDevice[] GetMobileDevices(String accountName);
        ExchangeMobileDevice GetMobileDevice(String id);
    }

    [Serializable]
    public class ExchangeMailbox
    {
        // Whether the mailbox is an email security (gateway) user: EmailSecurityController.GetMailboxInfo sets it.
        public bool Security { get; set; }
    }

    [Serializable]
    public class ExchangeMailboxStatistics
    {
    }

    [Serializable]
    public class ExchangeContact
    {
    }

    [Serializable]
    public class ExchangeDistributionList
    {
        // The general settings the enterprise server reads back before it changes one member
        // (ExchangeServerController.AddDistributionListMember).
        public string DisplayName { get; set; }
        public bool HideFromAddressBook { get; set; }
        public ExchangeAccount[] ManagerAccounts { get; set; }
        public ExchangeAccount[] MembersAccounts { get; set; }
        public string Notes { get; set; }

        // Of the list's mail flow settings: whether only authenticated senders may write to it
        // (the empty distribution lists report reads it).
        public bool RequireSenderAuthentication { get; set; }

        // ExchangeOnlineController's names: the managers under the single name it reads, and the senders the list
        // accepts from or rejects (its mail flow settings).
        public TalleRex.Providers.Base.HostedSolution.ExchangeAccount[] ManagerAccount
        {
            get => ManagerAccounts;
            set => ManagerAccounts = value == null ? null : global::System.Linq.Enumerable.ToArray(global::System.Linq.Enumerable.OfType<ExchangeAccount>(value));
        }
        public TalleRex.Providers.Base.HostedSolution.ExchangeAccount[] AcceptAccounts { get; set; }
        public TalleRex.Providers.Base.HostedSolution.ExchangeAccount[] RejectAccounts { get; set; }
    }

    [Serializable]
    public class ExchangeDomainName
    {
    }

    [Serializable]
    public class ExchangeOOO
    {
        public ExchangeOOFState State { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ExternalMessage { get; set; }
        public string InternalMessage { get; set; }
        // The out-of-office page's "enabled" box: any state but Disabled.
        public bool IsEnabled => State != ExchangeOOFState.Disabled;
    }

    [Serializable]
    public class ExchangeMailboxRuleInstance : ExchangeMailboxRule
    {
        public string AccountName { get; set; }
        public string Identity { get; set; }
        public int Priority { get; set; }
        // A rule instance made from one of the organization's rule templates (the mailbox rules tab marks those).
        public bool IsFromTemplate { get; set; }
    }

    [Serializable]
    public class MailboxrRuleMessageClassification
    {
        public string Identity { get; set; }
        public string DisplayName { get; set; }
    }

    [Serializable]
    public class ExchangeTransportRulePropertyParameter
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    [Serializable]
    public class ExchangeTransportSensitiveInfoParameter
    {
        public string Identity { get; set; }
        public string Name { get; set; }
        public string MinCount { get; set; }
        public string MaxCount { get; set; }
        public string MinConfidence { get; set; }
        public string MaxConfidence { get; set; }
    }

    [Serializable]
    public class ExchangeEmailAddress
    {
    }

    [Serializable]
    public class ExchangePublicFolder
    {
    }

    [Serializable]
    public class ExchangeActiveSyncPolicy
    {
    }

    [Serializable]
    public class ExchangeMobileDevice
    {
        // The device's identity, which RemoveDevice takes (as ExchangeOnlineMobileDevice's Id).
        public string Id { get; set; }
    }

    [Serializable]
    public class ExchangeMailboxExportRequest
    {
    }

    [Serializable]
    public class ExchangeMailboxExportRequestStatistics
    {
    }
}
