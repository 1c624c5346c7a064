using System;
using System.Collections.Generic;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// The IExchangeServer calls that ExchangeBase leaves to the concrete
    /// Exchange version providers (mailbox export, public folders, ActiveSync, devices,
    /// disclaimers, retention, pictures and signatures).
    /// </summary>
    public abstract partial class ExchangeBase
    {
        public abstract void WipeDataFromDevice(String id);
        public abstract void CancelRemoteWipeRequest(String id);
        public abstract void RemoveDevice(String id);
        public abstract ResultObject ExportMailBox(String organizationId, String batchName, String accountName, String storagePath, Boolean isArchive, Int32 badItemLimit, Int32 largeItemLimit);
        public abstract ExchangeMailboxExportRequestStatistics GetMailBoxExportRequestStatistics(Guid requestId, String requestQueue);
        public abstract ExchangeMailboxExportRequest IsExportRequestCompleted(String batchName, String accountName);
        public abstract ResultObject SetMailBoxArchiving(String organizationId, String accountName, Boolean archive, Int64 archiveQuotaKB, Int64 archiveWarningQuotaKB, String RetentionPolicy);
        public abstract ResultObject SetRetentionPolicyTag(String Identity, ExchangeRetentionPolicyTagType Type, Int32 AgeLimitForRetention, ExchangeRetentionPolicyTagAction RetentionAction);
        public abstract ResultObject RemoveRetentionPolicyTag(String Identity);
        public abstract ResultObject SetRetentionPolicy(String Identity, String[] RetentionPolicyTagLinks);
        public abstract ResultObject RemoveRetentionPolicy(String Identity);
        public abstract ResultObject SetPicture(String accountName, byte[] picture);
        public abstract BytesResult GetPicture(String accountName);
        public abstract void SetMailboxSignature(String identity, String signatureHtml, String signatureText);
        public abstract String CreateMailEnableUser(String upn, String organizationId, String organizationDistinguishedName, String securityGroup, String organizationDomain, ExchangeAccountType accountType, String mailboxDatabase, String offlineAddressBook, String addressBookPolicy, String accountName, Boolean enablePOP, Boolean enableIMAP, Boolean enableOWA, Boolean enableMAPI, Boolean enableActiveSync, Int64 issueWarningKB, Int64 prohibitSendKB, Int64 prohibitSendReceiveKB, Int32 keepDeletedItemsDays, Int32 maxRecipients, Int32 maxSendMessageSizeKB, Int32 maxReceiveMessageSizeKB, Boolean hideFromAddressBook, Boolean isConsumer, Boolean enabledLitigationHold, Int64 recoverabelItemsSpace, Int64 recoverabelItemsWarning, Int32 litigationHoldDuration, ImportInfo importInfo);
        public abstract void DisableMailbox(String accountName);
        public abstract String[] SetDefaultPublicFolderMailbox(String id, String organizationId, String organizationDistinguishedName);
        public abstract void SetDistributionListEmailAddresses(String accountName, String[] emailAddresses, String[] addressLists);
        public abstract void SetDistributionListPrimaryEmailAddress(String accountName, String emailAddress, String[] addressLists);
        public abstract void SetDistributionListPermissions(String organizationId, String accountName, String[] sendAsAccounts, String[] sendOnBehalfAccounts, String[] addressLists);
        public abstract ExchangeDistributionList GetDistributionListPermissions(String organizationId, String accountName);
        public abstract int SetDisclaimer(String organizationDistinguishedName, String name, String text, String organizationId);
        public abstract int RemoveDisclaimer(String name, String organizationId);
        public abstract int AddDisclamerMember(String name, String member, String organizationId);
        public abstract int RemoveDisclamerMember(String name, String member, String organizationId);
        public abstract int RenameDisclamer(String name, String newName, String organizationId);
        public abstract void CreatePublicFolder(String organizationDistinguishedName, String organizationId, String securityGroup, String parentFolder, String folderName, Boolean mailEnabled, String accountName, String name, String domain);
        public abstract void DeletePublicFolder(String organizationId, String folder);
        public abstract void EnableMailPublicFolder(String organizationId, String folder, String accountName, String name, String domain);
        public abstract void DisableMailPublicFolder(String organizationId, String folder);
        public abstract ExchangePublicFolder GetPublicFolderGeneralSettings(String organizationId, String folder);
        public abstract void SetPublicFolderGeneralSettings(String organizationId, String folder, String newFolderName, Boolean hideFromAddressBook, ExchangeAccount[] accounts);
        public abstract ExchangePublicFolder GetPublicFolderMailFlowSettings(String organizationId, String folder);
        public abstract void SetPublicFolderMailFlowSettings(String organizationId, String folder, String[] acceptAccounts, String[] rejectAccounts, Boolean requireSenderAuthentication);
        public abstract ExchangeEmailAddress[] GetPublicFolderEmailAddresses(String organizationId, String folder);
        public abstract void SetPublicFolderEmailAddresses(String organizationId, String folder, String[] emailAddresses);
        public abstract void SetPublicFolderPrimaryEmailAddress(String organizationId, String folder, String emailAddress);
        public abstract ExchangeItemStatistics[] GetPublicFoldersStatistics(String organizationId, String[] folders);
        public abstract String[] GetPublicFoldersRecursive(String organizationId, String parent);
        public abstract Int64 GetPublicFolderSize(String organizationId, String folder);
        public abstract String CreateOrganizationRootPublicFolder(String organizationId, String organizationDistinguishedName, String securityGroup, String organizationDomain);
        public abstract void CreateOrganizationActiveSyncPolicy(String organizationId);
        public abstract ExchangeActiveSyncPolicy GetActiveSyncPolicy(String organizationId);
        public abstract void SetActiveSyncPolicy(String id, Boolean allowNonProvisionableDevices, Boolean attachmentsEnabled, Int32 maxAttachmentSizeKB, Boolean uncAccessEnabled, Boolean wssAccessEnabled, Boolean devicePasswordEnabled, Boolean alphanumericPasswordRequired, Boolean passwordRecoveryEnabled, Boolean deviceEncryptionEnabled, Boolean allowSimplePassword, Int32 maxPasswordFailedAttempts, Int32 minPasswordLength, Int32 inactivityLockMin, Int32 passwordExpirationDays, Int32 passwordHistory, Int32 refreshInterval);
        public abstract ExchangeMobileDevice[] GetMobileDevices(String accountName);
        public abstract ExchangeMobileDevice GetMobileDevice(String id);
    }
}
