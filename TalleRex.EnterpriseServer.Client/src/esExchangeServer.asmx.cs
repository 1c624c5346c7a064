using System;
using System.Data;
using System.ServiceModel;
using TalleRex.Providers;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.Providers.EmailSecurity;

namespace TalleRex.EnterpriseServer
{
	[System.CodeDom.Compiler.GeneratedCode("TalleRex", "2.0.0.2586")]
	[ServiceContract(Namespace = "http://smbsaas/TalleRex/enterpriseserver", Name = "esExchangeServer")]
	public interface IesExchangeServerContract
	{
		#region Exchange Dynamic Distribution Group

        [OperationContract]
        bool UpdateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group);

        [OperationContract]
        ExchangeDynamicDistributionGroup GetDynamicDistributionGroup(int itemId, string identity);

        [OperationContract]
        bool RemoveDynamicDistributionGroup(int itemId, string identity);

        [OperationContract]
        ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity);

        [OperationContract]
        bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeDynamicDistributionGroupMailTip group);

        [OperationContract]
        ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity);

        [OperationContract]
        bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeDynamicDistributionGroupDeliveryManagement group);

        [OperationContract]
        ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity);

        [OperationContract]
        bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeDynamicDistributionGroupDelegation group);

        [OperationContract]
        ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity);

        [OperationContract]
        bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeDynamicDistributionGroupMessageApproval group);

        [OperationContract]
        ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity);

        [OperationContract]
        bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeDynamicDistributionGroupEmailOptions group);
		#endregion

		#region Transport Rules

		[OperationContract]
		ExchangeTransportRuleMinMaxPriorityModel GetTransportRulesMinMaxPriority(int itemId, bool isO365);

		[OperationContract]
		ExchangeTransportRule[] GetTransportRules(int itemId, bool getOnlyBasicInfo = true);

		[OperationContract]
		ExchangeTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false);

		[OperationContract]
		string CreateTransportRule(int itemId, ExchangeTransportRule rule);

		[OperationContract]
		bool UpdateTransportRule(int itemId, ExchangeTransportRule rule);

		[OperationContract]
		bool RemoveTransportRule(int itemId, string identity);

		[OperationContract]
		bool EnableTransportRule(int itemId, string identity);

		[OperationContract]
		bool DisableTransportRule(int itemId, string identity);

		[OperationContract]
		bool MoveTransportRule(int itemId, string identity, bool moveDown);

		[OperationContract]
		ExchangeRMSTemplate[] GetRMSTemplate(int itemId);

		[OperationContract]
		ExchangeOMEConfiguration[] GetOMEConfiguration(int itemId);

		[OperationContract]
		ExchangeDataClassification[] GetDataClassification(int itemId);

		#endregion

		#region Outbound Connector

		[OperationContract]
		ExchangeOutboundConnector[] GetOutboundConnector(int itemId);

		#endregion

		#region Exchange Email Security

        /// <summary>
        /// Email Security: Enable of Disable of Email Security. Mark the Email Address as Protected
        /// </summary>
        [OperationContract]
        int SetEmailSecurity(int itemId, int accountId, bool security, bool restoreDailyJournalEmailState = false);

        /// <summary>
        /// Email Security: Determines if the Email Address is Protected
        /// </summary>
        [OperationContract]
        bool IsEmailSecurityEnabled(int itemId, int accountId);

        /// <summary>
        /// Email Security: Mark the Email Address to have Daily Journaling Up
        /// </summary>
        [OperationContract]
        int EnableDailyJournalEmail(int itemId, int accountId, EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

        /// <summary>
        /// Email Security: Mark the Email Address to have Daily Journaling Down
        /// </summary>
        [OperationContract]
        int DisableDailyJournalEmail(int itemId, int accountId);

        /// <summary>
        /// Email Security: Determines if the Email Address have Daily Journaling Enabled
        /// </summary>
        [OperationContract]
        bool IsDailyJournalEmailEnabled(int itemId, int accountId, bool dbCheckOnly = false);

        /// <summary>
        /// Email Security: Get Recipient Protection Report. Get Incoming Email Attempts to the Email Address
        /// </summary>
        [OperationContract]
        EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, int accountId);
		#endregion

		#region Distribution List
		[OperationContract]
		ExchangeDistributionListResult GetDistributionListPermissions(int itemId, int accountId);

		[OperationContract]
		ExchangeAccount[] GetDistributionListsByMember(int itemId, int accountId);

		[OperationContract]
		int AddDistributionListMember(int itemId, string distributionListName, int memberId);

		[OperationContract]
		int DeleteDistributionListMember(int itemId, string distributionListName, int memberId);
		#endregion

		#region Exchange Mobile Devices
		[OperationContract]
		ExchangeMobileDevice[] GetMobileDevices(int itemId, int accountId);

		[OperationContract]
		ExchangeMobileDevice GetMobileDevice(int itemId, string deviceId);

		[OperationContract]
		void WipeDataFromDevice(int itemId, string deviceId);

		[OperationContract]
		void CancelRemoteWipeRequest(int itemId, string deviceId);

		[OperationContract]
		void RemoveDevice(int itemId, string deviceId);
		#endregion

		#region Exchange Mailbox Plans

		[OperationContract]
		ExchangeMailboxPlan[] GetExchangeMailboxPlans(int itemId, bool archiving);

		[OperationContract]
		ExchangeMailboxPlan GetExchangeMailboxPlan(int itemId, int mailboxPlanId);

		[OperationContract]
		int AddExchangeMailboxPlan(int itemId, ExchangeMailboxPlan mailboxPlan);

		[OperationContract]
		int UpdateExchangeMailboxPlan(int itemId, ExchangeMailboxPlan mailboxPlan);

		[OperationContract]
		int DeleteExchangeMailboxPlan(int itemId, int mailboxPlanId);
		#endregion

		#region Exchange Retention Policy
		[OperationContract]
		int AddExchangeRetentionPolicy(int itemId, ExchangeMailboxPlan mailboxPlan);

		[OperationContract]
		int UpdateExchangeRetentionPolicy(int itemId, ExchangeMailboxPlan mailboxPlan);

		[OperationContract]
		int DeleteExchangeRetentionPolicy(int itemId, int mailboxPlanId);
        #endregion

        #region Exchange Organization Default Mailbox Plan
        [OperationContract]
        void SetOrganizationDefaultExchangeMailboxPlan(int itemId, int mailboxPlanId);
        #endregion

        #region MailboxPlan Restamp
        [OperationContract]
        void RestampMailboxes(int sourceMailboxPlanId, int destinationMailboxPlanId);
        #endregion

        #region Exchange Mailbox Rules

        [OperationContract]
        ExchangeMailboxRule[] GetExchangeMailboxRules(int? itemId);

        [OperationContract]
        int GetExchangeMailboxGlobalRulesCount();

        [OperationContract]
        int GetExchangeMailboxOrgRulesCount(int? itemId);

        [OperationContract]
        ExchangeMailboxRuleInstance[] GetExchangeMailboxAssociatedRules(int accountId);

        [OperationContract]
        int AssociateExchangeMailboxRules(int accountId, int[] ruleIds);

        [OperationContract]
        int DissociateExchangeMailboxRules(int accountId, string[] ruleIdenities);

        [OperationContract]
        ExchangeMailboxRule GetExchangeMailboxRule(int mailboxRuleId);

        [OperationContract]
        ExchangeMailboxRule GetExchangeMailboxRuleInstance(int accountId, string identity);

        [OperationContract]
        int CreateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId);

        [OperationContract]
        int UpdateExchangeMailboxRuleInstance(ExchangeMailboxRule mailboxRule, int accountId, string identity);

        [OperationContract]
        int AddExchangeMailboxRule(ExchangeMailboxRule mailboxRule);

        [OperationContract]
        int UpdateExchangeMailboxRule(ExchangeMailboxRule mailboxRule);

        [OperationContract]
        int DeleteExchangeMailboxRule(int mailboxRuleId);

        [OperationContract]
        int MoveExchangeMailboxRule(int accountId, string identity, bool moveUp);

        [OperationContract]
        MailboxrRuleMessageClassification[] GetMessageClassification(int itemId);

        #region Apply To All

        [OperationContract]
        bool GetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId);

        [OperationContract]
        void SetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value);

        [OperationContract]
        void MailboxRuleApplyToAll(int ruleId, int? itemId);

        [OperationContract]
        void MailboxRuleRemoveFromAll(int ruleId, int? itemId);
        #endregion

        #region Enable & Disable
        [OperationContract]
        bool EnableMailboxRule(int accountId, string identity);

        [OperationContract]
        bool DisableMailboxRule(int accountId, string identity);
        #endregion

        #endregion

        #region Exchange Retention Policy Tags
        [OperationContract]
        ExchangeRetentionPolicyTag[] GetExchangeRetentionPolicyTags(int itemId);

        [OperationContract]
        ExchangeRetentionPolicyTag GetExchangeRetentionPolicyTag(int itemId, int tagId);

        [OperationContract]
        IntResult AddExchangeRetentionPolicyTag(int itemId, ExchangeRetentionPolicyTag tag);

        [OperationContract]
        TalleRex.Providers.Common.ResultObject UpdateExchangeRetentionPolicyTag(int itemId, ExchangeRetentionPolicyTag tag);

        [OperationContract]
        TalleRex.Providers.Common.ResultObject DeleteExchangeRetentionPolicyTag(int itemId, int tagId);

        #endregion

        #region Exchange Mailbox Plan Retention Policy Tags
        [OperationContract]
        ExchangeMailboxPlanRetentionPolicyTag[] GetExchangeMailboxPlanRetentionPolicyTags(int policyId);

        [OperationContract]
        IntResult AddExchangeMailboxPlanRetentionPolicyTag(int itemId, ExchangeMailboxPlanRetentionPolicyTag planTag);

        [OperationContract]
        TalleRex.Providers.Common.ResultObject DeleteExchangeMailboxPlanRetentionPolicyTag(int itemID, int policyId, int planTagId);

        #endregion

        #region Public Folders
		[OperationContract]
		int CreatePublicFolder(int itemId, string parentFolder, string folderName, bool mailEnabled,
			string accountName, string domain);

		[OperationContract]
		int DeletePublicFolders(int itemId, int[] accountIds);

        [OperationContract]
        int DeletePublicFolder(int itemId, int accountId);

		[OperationContract]
		int EnableMailPublicFolder(int itemId, int accountId, string name, string domain);

		[OperationContract]
		int DisableMailPublicFolder(int itemId, int accountId);

		[OperationContract]
		ExchangePublicFolder GetPublicFolderGeneralSettings(int itemId, int accountId);

        [OperationContract]
        int SetPublicFolderGeneralSettings(int itemId, int accountId, string newName, bool hideAddressBook,
			ExchangeAccount[] accounts);

		[OperationContract]
		ExchangePublicFolder GetPublicFolderMailFlowSettings(int itemId, int accountId);

		[OperationContract]
		int SetPublicFolderMailFlowSettings(int itemId, int accountId, string[] acceptAccounts,
			string[] rejectAccounts, bool requireSenderAuthentication);

		[OperationContract]
		ExchangeEmailAddress[] GetPublicFolderEmailAddresses(int itemId, int accountId);

		[OperationContract]
		int AddPublicFolderEmailAddress(int itemId, int accountId, string emailAddress);

		[OperationContract]
		int SetPublicFolderPrimaryEmailAddress(int itemId, int accountId, string emailAddress);

		[OperationContract]
		int DeletePublicFolderEmailAddresses(int itemId, int accountId, string[] emailAddresses);

        [OperationContract]
        string SetDefaultPublicFolderMailbox(int itemId);

        #endregion

        #region Exchange Disclaimers
        [OperationContract]
        int AddExchangeDisclaimer(int itemId, ExchangeDisclaimer disclaimer);

        [OperationContract]
        int UpdateExchangeDisclaimer(int itemId, ExchangeDisclaimer disclaimer);

        [OperationContract]
        int DeleteExchangeDisclaimer(int itemId, int exchangeDisclaimerId);

        [OperationContract]
        ExchangeDisclaimer GetExchangeDisclaimer(int itemId, int exchangeDisclaimerId);

        [OperationContract]
        ExchangeDisclaimer[] GetExchangeDisclaimers(int itemId);

        [OperationContract]
        int SetExchangeAccountDisclaimerId(int itemId, int AccountID, int ExchangeDisclaimerId);

        [OperationContract]
        int GetExchangeAccountDisclaimerId(int itemId, int AccountID);
        #endregion

        #region Contact Photo

        [OperationContract]
        TalleRex.Providers.Common.ResultObject SetPicture(int itemId, int accountId, byte[] picture);

        [OperationContract]
        BytesResult GetPicture(int itemId, int accountId);
        #endregion

        #region Sender Based Routing

        [OperationContract]
        SenderBasedRoute GetRouteForDomain(int domainId);

        [OperationContract]
        int SetRouteForDomain(int domainId, int routeId);

        [OperationContract]
        void DeleteRouteFromDomain(int itemId, int domainId);

        [OperationContract]
        bool IsSbrInstalled(int exchangeServiceId);

        [OperationContract]
        void InstallSbrDll(int exchangeServiceId, string esUrl, string apiKey, int logLevel, int refreshInterval);

        [OperationContract]
        void UninstallSbrDll(int exchangeServiceId);

        [OperationContract]
        void UpdateSbrsOfEmailRoute(int packageId, int routeId);
        #endregion

        #region External Logins

        [OperationContract]
        string GetExternalLoginIdentity(ExternalLoginType type, int accountId);

        [OperationContract]
        void AssociateExternalLogin(ExternalLoginType type, int accountId, string identity);

        [OperationContract]
        void DissociateExternalLogin(ExternalLoginType type, int accountId);

        [OperationContract]
        FullExchangeAccount GetExchangeAccountByExternalIdentity(
            ExternalLoginType type, string identity);

        #endregion

        #region General
        [OperationContract]
        bool CheckRecipientExist(int itemId, string identity);
        #endregion

        [OperationContract]
        ExchangeDynamicDistributionGroup[] GetDynamicDistributionGroups(int itemId);

        [OperationContract]
        string CreateDynamicDistributionGroup(int itemId, ExchangeDynamicDistributionGroup group);

        [OperationContract]
        DataSet GetRawExchangeOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);

        [OperationContract]
        OrganizationsPaged GetExchangeOrganizationsPaged(int packageId, bool recursive, string filterColumn, string filterValue,
            string sortColumn, int startRow, int maximumRows);

        [OperationContract]
        Organization[] GetExchangeOrganizations(int packageId, bool recursive);

        [OperationContract]
        Organization GetOrganization(int itemId);

        [OperationContract]
        Organization GetOrganizationByLogin(string login);

		[OperationContract]
		Organization GetOrganizationByDeviceGuid(Guid deviceGuid);

        [OperationContract]
        TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics GetOrganizationStatistics(int itemId);

        [OperationContract]
        TalleRex.EnterpriseServer.Base.HostedSolution.OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId);

        [OperationContract]
        int DeleteOrganization(int itemId);

        [OperationContract]
        Organization GetOrganizationStorageLimits(int itemId);

        [OperationContract]
        int SetOrganizationStorageLimits(int itemId, int issueWarningKB, int prohibitSendKB, int prohibitSendReceiveKB,
            int keepDeletedItemsDays, bool applyToMailboxes);

        [OperationContract]
        ExchangeItemStatistics[] GetMailboxesStatistics(int itemId);

        [OperationContract]
        ExchangeMailboxStatistics GetMailboxStatistics(int itemId, int accountId);

        [OperationContract]
        int CalculateOrganizationDiskspace(int itemId);

        [OperationContract]
        ExchangeActiveSyncPolicy GetActiveSyncPolicy(int itemId);

        [OperationContract]
        int SetActiveSyncPolicy(int itemId, bool allowNonProvisionableDevices, bool attachmentsEnabled,
            int maxAttachmentSizeKB, bool uncAccessEnabled, bool wssAccessEnabled,
            bool devicePasswordEnabled, bool alphanumericPasswordRequired, bool passwordRecoveryEnabled,
            bool deviceEncryptionEnabled, bool allowSimplePassword, int maxPasswordFailedAttempts,
            int minPasswordLength, int inactivityLockMin,
            int passwordExpirationDays, int passwordHistory,
            int refreshInteval);

        [OperationContract]
        ExchangeOrganizationExt[] GetAllExchangeOrganizations();

        [OperationContract]
        int AddAcceptedDomain(int itemId, int domainId);

        [OperationContract]
        string GetAutodiscoverRedirectServerFqdn(int itemId);

        [OperationContract]
        ServerInfo GetServerInfo(int itemId);

        [OperationContract]
        int DeleteAuthoritativeDomain(int itemId, int domainId);

		[OperationContract]
		ExchangeAccountsPaged GetAccountsPaged(int itemId, string accountTypes,
			string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool archiving, int organizationLocationId, bool populateEmailSecurity = false);

		[OperationContract]
		ExchangeAccount[] GetAccounts(int itemId, ExchangeAccountType accountType);

		[OperationContract]
		ExchangeAccount[] GetExchangeAccountByMailboxPlanId(int itemId, int mailboxPlanId);

		[OperationContract]
		ExchangeAccount[] SearchAccounts(int itemId, int userId, bool includeMailboxes,
			bool includeSharedMailboxes, bool includeContacts, bool includeDistributionLists, bool includeRooms, bool includeEquipment, bool includeSecurityGroups,
			string filterColumn, string filterValue, string sortColumn);

		[OperationContract]
		ExchangeAccount[] SearchAccountsByTypes(int itemId, ExchangeAccountType[] types,
			string filterColumn, string filterValue, string sortColumn);

		[OperationContract]
		ExchangeAccount GetAccount(int itemId, int accountId);

		[OperationContract]
		void UpdateAccountStatus(string userPrincipalName, ExchangeAccountStatus status);

		[OperationContract]
		ExchangeAccount GetAccountByAccountNameWithoutItemId(string accountName);

		[OperationContract]
		FullExchangeAccount GetUserByAccountName(string accountName);

		[OperationContract]
		FullExchangeAccount GetSharedFoldersUserByAccountName(string accountName);

		[OperationContract]
		ExchangeAccount SearchAccount(ExchangeAccountType accountType, string primaryEmailAddress);

		[OperationContract]
		bool CheckAccountCredentials(int itemId, string email, string password);

		[OperationContract]
		void GenerateDistributionListReport(int itemId, string accountTypes, int packageID, string directory, string file);

        #region Mailboxes
		[OperationContract]
		int CreateMailbox(int itemId, int accountId, ExchangeAccountType accountType,
		   string accountName, string displayName, string name, string domain, string password,
		   string alternateEmailAddress, bool sendSetupInstructions, string setupInstructionMailAddress,
		   int mailboxPlanId, int archivedPlanId, string subscriberNumber, bool EnableArchiving,
           bool isO365Account, bool sendWelcomeNewUserLetter, string emailWelcomeNewUserLetter, string twoFactorProvider,
           bool? screenConnectAllowed, int? deviceProfileOverride);

		[OperationContract]
		int DeleteMailbox(int itemId, int accountId);

        [OperationContract]
        int DisableMailbox(int itemId, int accountId, ExchangeMailForwarding[] forwardings, bool export);

		[OperationContract]
		ExchangeMailbox GetMailboxAdvancedSettings(int itemId, int accountId);

		[OperationContract]
		ExchangeMailbox GetMailboxGeneralSettings(int itemId, int accountId);

		[OperationContract]
		int SetMailboxGeneralSettings(int itemId, int accountId, bool hideAddressBook,
			bool disabled);

		[OperationContract]
		ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId);

		[OperationContract]
		int AddMailboxEmailAddress(int itemId, int accountId, string emailAddress);

		[OperationContract]
		int SetMailboxPrimaryEmailAddress(int itemId, int accountId, string emailAddress);

		[OperationContract]
		int DeleteMailboxEmailAddresses(int itemId, int accountId, string[] emailAddresses);

		[OperationContract]
		ExchangeMailbox GetMailboxMailFlowSettings(int itemId, int accountId);

		[OperationContract]
		int SetMailboxMailFlowSettings(int itemId, int accountId, bool enableForwarding,
			string forwardingAccountName, bool forwardToBoth, string[] sendOnBehalfAccounts, string[] acceptAccounts,
			string[] rejectAccounts, bool requireSenderAuthentication);

		[OperationContract]
		int SetExchangeMailboxPlan(int itemId, int accountId, int mailboxPlanId, int archivePlanId, bool EnableArchiving);

		[OperationContract]
		string GetMailboxSetupInstructions(int itemId, int accountId,
			bool pmm, bool emailMode, bool signup, string passwordResetUrl);

		[OperationContract]
		int SendMailboxSetupInstructions(int itemId, int accountId, bool signup, string to, string cc);

		[OperationContract]
		int SetMailboxManagerSettings(int itemId, int accountId, bool pmmAllowed, MailboxManagerActions maction);

		[OperationContract]
		ExchangeMailbox GetMailboxPermissions(int itemId, int accountId);

		[OperationContract]
		int SetMailboxPermissions(int itemId, int accountId, string[] sendAsaccounts,
			string[] fullAccessAcounts, string[] onBehalfOfAccounts,
			ExchangeAccount[] calendarAccounts, ExchangeAccount[] contactAccounts);

		[OperationContract]
		int ExportMailBox(int itemId, int accountId, string path);

		[OperationContract]
		int SetDeletedMailbox(int itemId, int accountId);

		[OperationContract]
		ExchangeOOO GetMailboxOutOfOffice(int itemId, int accountId);

		[OperationContract]
		int SetMailboxOutOfOffice(int itemId, int accountId, ExchangeOOO outOfOffice);

        [OperationContract]
        int SetMailboxType(int itemId, int accountId, int accountTypeId);
        #endregion


        #region Journaling
		[OperationContract]
		int CreateJournalingContact(int itemId, string displayName);

		[OperationContract]
		int DeleteJournalingContact(int itemId, int accountId);

		[OperationContract]
		ExchangeSendConnector GetSendConnector(int itemId, int accountId);

		[OperationContract]
		int SetSendConnector(int itemId, int accountId, string[] smartHosts, long maxMessageSize);

        [OperationContract]
        int SetExchangeAccountJournalingRuleId(int itemId, int accountId, int newExchangeJournalingRuleId, JournalingRuleScope scope);

        [OperationContract]
        int GetExchangeAccountJournalingRuleId(int itemId, int accountId);

        [OperationContract]
        JournalingEmailRule GetExchangeAccountJournalingRule(int itemId, int accountId);

        [OperationContract]
        EmailSignatureSettings GetExchangeAccountEmailSignatureSettings(int accountId, int itemId);

        [OperationContract]
        void SetExchangeAccountEmailSignature(int accountId, int emailSignatureId, int itemId);

        [OperationContract]
        string GetExchangeAccountEmailSignatureHtml(int accountId, int itemId, int signatureId);

        [OperationContract]
        string GetExchangeAccountEmailSignatureText(int accountId, int itemId, int signatureId);
        #endregion

        #region Contacts
		[OperationContract]
		int CreateContact(int itemId, string displayName, string email);

		[OperationContract]
		int DeleteContact(int itemId, int accountId);

		[OperationContract]
		ExchangeContact GetContactGeneralSettings(int itemId, int accountId);

		[OperationContract]
		int SetContactGeneralSettings(int itemId, int accountId, string displayName, string emailAddress, bool hideAddressBook,
			string firstName, string initials, string lastName, string address, string city, string state, string zip, string country,
			string jobTitle, string company, string department, string office, string managerAccountName,
			string businessPhone, string fax, string homePhone, string mobilePhone, string pager, string webPage, string notes,
			int useMapiRichTextFormat);

		[OperationContract]
		ExchangeContact GetContactMailFlowSettings(int itemId, int accountId);

		[OperationContract]
		int SetContactMailFlowSettings(int itemId, int accountId, string[] acceptAccounts,
			string[] rejectAccounts, bool requireSenderAuthentication);
		#endregion

		#region Distribution Lists
		[OperationContract]
		int CreateDistributionList(int itemId, string displayName, string name, string domain, int[] managerId);

		[OperationContract]
		int DeleteDistributionList(int itemId, int accountId);

		[OperationContract]
		ExchangeDistributionList GetDistributionListGeneralSettings(int itemId, int accountId);

		[OperationContract]
		int SetDistributionListGeneralSettings(int itemId, int accountId, string displayName,
			bool hideAddressBook, string[] managerAccount, string[] memberAccounts, string notes, int organizationLocationId);

		[OperationContract]
		ExchangeDistributionList GetDistributionListMailFlowSettings(int itemId, int accountId);

		[OperationContract]
		int SetDistributionListMailFlowSettings(int itemId, int accountId, string[] acceptAccounts,
			string[] rejectAccounts, bool requireSenderAuthentication);

		[OperationContract]
		ExchangeEmailAddress[] GetDistributionListEmailAddresses(int itemId, int accountId);

		[OperationContract]
		int AddDistributionListEmailAddress(int itemId, int accountId, string emailAddress);

		[OperationContract]
		int SetDistributionListPrimaryEmailAddress(int itemId, int accountId, string emailAddress);

		[OperationContract]
		int DeleteDistributionListEmailAddresses(int itemId, int accountId, string[] emailAddresses);

		[OperationContract]
		TalleRex.Providers.Common.ResultObject SetDistributionListPermissions(int itemId, int accountId,
			string[] sendAsAccounts, string[] sendOnBehalfAccounts);

		#endregion
	}
}
