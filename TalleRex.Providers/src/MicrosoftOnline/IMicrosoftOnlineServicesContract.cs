using System;
using System.ServiceModel;


using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.DNS;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureBilling;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor;
using TalleRex.Providers.MicrosoftOnlineServices.AzureRM;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.ResultObjects;


namespace TalleRex.Providers.MicrosoftOnline
{
	/// <summary>
	/// OnlineServicesProvider contract
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
	[TalleRex.Core.Web.WCF.SoapHeadersAttribute()]
	[System.ServiceModel.ServiceContractAttribute(Namespace="http://elvilio/TalleRex/server/", Name="MicrosoftOnlineServices")]
	public interface IMicrosoftOnlineServicesContract
	{
		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void PersonalStorageTryOpen(TalleRex.Providers.Common.FileNameContainer pstFile);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string[] GetExportMailboxProcessStateHash(string processInfoFilePath, int processState);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void PersonalStorageCreate(TalleRex.Providers.Common.FileNameContainer pstFile);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void PersonalStorageRootFolderAddSubFolder(string pstFile, string folder);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CreateFoldersInPst(string pstFileName, TalleRex.Providers.MicrosoftOnlineServices.EwsFolder[] folders, TalleRex.Providers.MicrosoftOnlineServices.EwsFolderChange[] foldersChanges, string primaryPstMailboxFolder);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string GetFolderIdFromPst(string pstFileName, string primaryPstMailboxFolder, TalleRex.Providers.MicrosoftOnlineServices.EwsFolderChange[] foldersChanges, TalleRex.Providers.MicrosoftOnlineServices.EwsFolder fcFolder);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void AddMessageToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] mapiMessage);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void AddCalendarToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] calendar);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void AddContactToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] contact);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void AddTaskToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] task);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void AddItemsToPst(string pstFileName, TalleRex.Providers.MicrosoftOnlineServices.MessageForSavingToPst[] mapiMessages);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void WriteExportMailboxProcessItem(TalleRex.Providers.Common.FileNameContainer processInfoFile, string uidOfItem);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void ChangePstFolderClass(string pstFileName, string folderIdFromPst, string folderClass);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser[] GetGuestUsers(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureAD.GuestUser GetGuestUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string objectId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveGuestUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string objectId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string InviteGuestUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string email, string inviteMessage, string redirectUrl);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool IsMfaEnabled(string userPrincipalName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject RemoveMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject UpdateMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule rule, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject MoveMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity, bool moveUp);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string CreateMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule rule);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[] GetMessageClassification(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[] GetMailboxRules(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationid, string accountName, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool EnableMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool DisableMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[] GetTransportRules(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, bool getOnlyBasicInfo = false);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string CreateTransportRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool UpdateTransportRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool RemoveTransportRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool EnableTransportRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool DisableTransportRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool UpdateTransportRulePriority(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, int priority);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string CreateExchangeOnlineDynamicDistributionGroup(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool UpdateExchangeOnlineDynamicDistributionGroup(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool RemoveExchangeOnlineDynamicDistributionGroup(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool UpdateDynamicDistributionGroupMailTip(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip group);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool UpdateDynamicDistributionGroupDeliveryManagement(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement group);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool UpdateDynamicDistributionGroupDelegation(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation group);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool UpdateDynamicDistributionGroupMessageApproval(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval group);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool UpdateDynamicDistributionGroupEmailOptions(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions group);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureAD.AadDevice[] GetAllDevices(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Setting);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool AddMailboxPermissionFullAccess(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool IsMailboxPermissionFullAccessExist(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsageLimitOnly GetExchangeOnlineMailboxUsageAndLimitOnly(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		byte[] AddAipLabelAndProtectDocument(byte[] document, System.Guid labelId, TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.CustomPermissions customPermissions, string fileExtension);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.Label[] GetAipLabels();

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineRMSTemplate[] GetRMSTemplate(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration[] GetOMEConfiguration(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDataClassification[] GetDataClassification(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool ContactExistWithEmail(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string email);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsTableItem[] GetMailContacts(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, long filter);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveContact(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CreateContact(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineCreateContact newContact);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact GetContact(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetContact(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact contact);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow GetContactMailFlow(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetContactMailFlow(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow contactFlow);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailboxMailFlow(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow mailFlow);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag[] GetRetentionPolicyTags(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject CreateRetentionPolicyTag(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject UpdateRetentionPolicyTag(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveRetentionPolicyTag(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy[] GetRetentionPolicies(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy GetRetentionPolicy(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CreateRetentionPolicy(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UpdateRetentionPolicy(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveRetentionPolicy(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig GetTransportConfig(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetAlternateJournalingAddress(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount account);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule[] GetJournalingRules(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule GetJournalingRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CreateJournalingRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UpdateJournalingRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveJournalingRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics GetMailboxStatistics(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string[] identities);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector[] GetOutboundConnectorList(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector GetOutboundConnector(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetOutboundConnector(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector connector);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveOutboundConnector(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice[] GetMobileDevices(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice GetMobileDevice(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void WipeDataFromDevice(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CancelRemoteWipeRequest(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveDevice(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, string archiveDatabase, bool litigationHoldEnabled);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.ServiceInformationList GetServiceInformationForTenant(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, string locale);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.TenantDomainEventList GetEventsForTenant(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.CommunicationService.EventType[] eventTypes, int pastDays, string locale);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[] GetO365OneDrivesInfo(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string[] usersPrincipalNames);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo GetUserPasswordExpiryInfo(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo[] GetO365OneDrivesInfoWithItemsNumber(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string[] usersPrincipalNames);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo();

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool OrgAdminImpersonationAssignmentIfNotYet(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool O365UserHasMailbox(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool CheckO365UserAvailability(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.RateCard GetAzureRateCard(string currency, string region);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecord[] GetAzureUtilizationRecords(string customerId, string subscriptionId, System.DateTime startTimeUtc, System.DateTime endTimeUtc, TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationGranularity granularity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string[] GetAzurePlanSubscriptions(string customerId, string subscriptionId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecordAzurePlan[] GetAzurePlanUtilizationRecords(string customerId, string currency, TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzurePlanInvoicePeriod period);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.Subscription GetCustomerSubscription(string customerId, string subscriptionId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile GetPartnerBillingProfile();

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UpdateSubscriptionSecurityPolicy(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy securityPolicy);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool IsAssignApiAppWithRoleToSubscription(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string role);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.BoolResult CheckAdminCredentials(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy GetSecurityPolicy(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string subscriptionId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		System.Nullable<System.Guid> CreateCSPBillingUsageApplicationForTenant(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.BoolResult AssignSubscriptionsContributorRoleToTenantAdmin(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.BoolResult RemoveCSPBillingUsageApplicationFromTenant(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailboxSignature(string identity, string signatureHtml, string signatureText, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser[] GetSkypeOnlineUsers(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser[] GetSkypeOnlineUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string objectId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.BoolResult SetSkypeOnlineUserPlan(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string[] GetSkypeOnlinePolicyList(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.HostedSolution.LyncPolicyType type, string name);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings GetFederationSettings(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings SetFederationSettings(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings federationSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] SetFederationExternalAccessType(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationExternalAccessType accessType);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetFederationAllowPublicUsers(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool allowPublicUsers);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] GetFederationDomains(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] AddFederationDomain(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string domainName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] RemoveFederationDomain(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain domain);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.FederationDomain[] ChangeFederationDomain(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string domainOld, string domainNew, TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.DomainStatus status);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CreateAzureADDomainService(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string azureLocation, string managedDomain, string resourceGroupName, string virtualNetworkName, string virtualNetworkAddressSpace, string domainServiceSubnetName, string workloadSubnetName, string domainServiceSubnetAddressRange, string workloadSubnetAddressRange);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UpdateDistributionGroupMembers(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount[] members, TalleRex.Providers.Common.Enums.UpdateType updateType);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveAzureADDomainService(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool removeVirtualNetworkAndResourceGroup);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[] GetAzureDomainServiceLocations(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureLocation[] GetAzureLocationsForResourceType(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string providerNameSpace, string resourceTypeName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResourceGroup[] GetAzureResourceGroups(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureVirtualNetwork[] GetAzureVirtualNetworks(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource GetAzureADDomainService(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOmsWorkspaceSharedKeys GetAzureOmsWorkspaceSharedKeys(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetupAzureOmsWorkspaceEventLog(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string eventLog, bool on);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace CreateOrUpdateAzureOMSWorkspace(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName, string azureLocation, int retentionInDays, string[] windowsEventLogNames, TalleRex.Providers.MicrosoftOnlineServices.AzureRM.SkuNameEnum skuName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveAzureOMSWorkspace(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureOMSWorkspace[] GetAzureOMSWorkspaces(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureActivityItem[] QueryAzureActivityAlerts(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroupName, string workspaceName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void AssignRequiredRolesIfNotExists(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void AssignAzureRoleToUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void DeleteAzureRoleFromUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string objectId, string roleName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureRoleDefinition[] GetAzureRoleDefinitions(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureUserRoleAssignment[] GetAzureUserRoleAssignments(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActionGroupEntity CreateOrUpdateAzureEmailActionGroup(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActionGroupEntity actionGroup);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate CreateOrUpdateAzureActivityLogAlert(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertCategory category, string operationName, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertEventLevel eventLevel, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertStatus status, string caller, string actionGroupId, bool enabled);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void DeleteAzureActivityLogAlert(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricAlertTemplate CreateOrUpdateAzureMetricAlert(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string locationForNewResourceGroup, string name, string description, string resourceId, string actionGroupId, bool enabled, int severity, string evaluationFrequency, string windowSize, TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricCriteria[] metricCriterias);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void DeleteAzureMetrisAlert(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string templateName, string resourceType);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogAlertTemplate GetAzureActivityLogAlert(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceGroup, string name);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.AlertTemplate[] GetAzureAlertRules(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureRM.AzureResource[] GetAzureResources(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.ActivityLogOperation[] GetAzureActivityLogOperations(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceType);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.MetricDefinition[] GetAzureMetricDefinitions(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string resourceType);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.SavedSearch[] GetAzureSavedSearches(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string workspaceResourceId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureMonitor.LogAlertActionTemplate CreateOrUpdateAzureLogAlertAction(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string workspaceResourceId, string name, string description, string thresholdOperator, int thresholdValue, string actionGroupId, string customEmailSubject, string severity, string savedSearchName, string savedSearchQuery, int scheduleInterval, int scheduleQueryTimeSpan, bool enabled);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void DeleteAzureAzureLogAlertAction(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string templateName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool VerifySharePointOnlineSiteAvailability(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool withDetails);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		int[] GetSharePointOnlineSupportedLanguages(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CreateSharePointOnlineSiteCollection(TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection siteProps, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void DeleteSharePointOnlineSiteCollection(TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection siteProps, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UpdateSharePointOnlineStorageQuotas(TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection siteProps, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpaces(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline.SharePointOnlineSiteCollection GetSiteCollecion(int siteId, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		double GetAvailableUsage(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		double GetTenantStorageQuota(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.SpoUser[] GetCompanyAdministrators(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool CheckCustomerAgreementsExistanse(string customerId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CreateCustomerAgreement(string customerId, string firstName, string lastName, string email, string phoneNumber, System.DateTime dateAgreedUtc);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.MSCloudAgreement[] GetCustomerAgreements(string customerId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string[] GetAllTenantUsers(string tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool FileExists(TalleRex.Providers.Common.FileNameContainer filePath);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool FilesExists(string folderName, string pattern);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void FileCreate(TalleRex.Providers.Common.FileNameContainer filePath);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void FileDelete(TalleRex.Providers.Common.FileNameContainer filePath);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string[] GetFiles(string folderName, string pattern);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.BoolResult CustomerExist(System.Guid tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.BoolResult IsAllowedDelegateAccessForCustomer(System.Guid tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Profile GetProfileByTenantId(System.Guid tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetCustomerBudget(System.Guid tenantId, decimal budget);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		decimal GetCustomerBudget(System.Guid tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureBilling.AzureProductUpgradesEligibility CheckProductUpgradeEligibility(string tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string CreateProductUpgradeRequest(string tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool CheckStatusProductUpgradeRequest(string tenantId, string upgradeId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string GetAzurePlanCatalogItemId();

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject UpdateProfile(System.Guid tenantId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Profile profile);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CustomerCreateResult CreateCustomer(TalleRex.Providers.MicrosoftOnlineServices.Office365.O365CreateCustomer customer);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void DeleteCustomer(System.Guid tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void DeletePartnerCustomerRelationship(System.Guid tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfoResult AddO365Domain(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject ChangeO365DomainType(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName, TalleRex.Providers.MicrosoftOnlineServices.MosDomainTypes type);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo GetO365Domain(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainVerificationDns GetO365DomainVerificationDns(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject VerifyO365Domain(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.CreateO365UserResult CreateO365User(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, string orgDistinguishedName, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.CreateUserInAADResult CreateUserInAAD(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string country, bool passwordNeverExpired);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureAD.UsersResponse GetAADUsers(System.Guid tenantId, string deltaUrl);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureAD.User GetAADUser(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetAADUserDateProperty(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string propertyName, System.DateTime value);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.AzureAD.UserStrongAuthentication[] GetAADUsersStrongAuthenticationData(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ResultObjects.IntResult RemoveO365User(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ApiClientCredentialResult GetO365ApiClientCredential(System.Nullable<System.Guid> tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ResultObjects.StringResultObject RegenerateO365ApiClientCredential(System.Nullable<System.Guid> tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject RemoveO365ApiClientCredential(System.Nullable<System.Guid> tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365RegisterNewApiClientResult O365RegisterNewApiClient(System.Nullable<System.Guid> tenantId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject RemoveO365Domain(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string domainName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject SetO365UserPassword(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string password, string azureObjectId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject SetO365UserEnabling(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, bool isEnable);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject SetO365PasswordPolicy(string domainName, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.HostedSolution.OrganizationPasswordSettings pswSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject SetO365UserPasswordNeverExpire(string userPrincipalName, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool value);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject SetO365UserPasswordNeverExpireUsingObjectId(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool value);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject SetO365UserPrincipalName(TalleRex.Providers.HostedSolution.OrganizationUser user, string newUserPrincipalName, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.SynchronizeO365UsersResult SynchronizeO365Users(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationUser[] o365DbUsers, bool deleteUnmatchedUsers);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ResultObjects.IntResult VerifyServiceSettings();

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool VerifyRefreshToken();

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365DomainInfo[] GetO365AllTenantDomains(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365ContractsResult GetResellerContracts();

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.MosSubscription[] GetMosSubscriptions(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] parentOffers);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CreatMosOrder(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, int quantity, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] parentOffers);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		System.Guid AssignLicenseToUser(TalleRex.Providers.HostedSolution.OrganizationUser user, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.BulkAssignResult AssignLicenseToUsers(TalleRex.Providers.HostedSolution.OrganizationUser[] users, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.OrganizationUser[] GetADUsersFromAADUsers(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, TalleRex.Providers.HostedSolution.OrganizationUser[] users);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SyncUserAttributes(string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool syncImmutableId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SyncUserAttributesFromOrgUser(TalleRex.Providers.HostedSolution.OrganizationUser orgUser, string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool syncImmutableId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SyncUserEmptyAttributesFromOrgUser(TalleRex.Providers.HostedSolution.OrganizationUser orgUser, string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SyncUserMobilePhone(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string azureObjectId, string mobilePhone);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SyncUserOffice(TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string azureObjectId, string office);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string SyncUserAttributesRemoteEmptyOnly(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings, bool checkOnly);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		string SetAadUserLocationAttributes(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings o365Settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		System.Guid ChangeUserLicense(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToAdd, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offerToRemove);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveLicenseFromUser(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetUserO365Licenses(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] GetUsersO365Licenses(TalleRex.Providers.HostedSolution.OrganizationUser[] users, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Entitlement[] GetO365Entitlements(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.DNS.DnsRecord[] GetO365DomainDnsRecords(string domain, TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365LicenseServicePlan[] GetUserO365ServicePlans(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, System.Guid skuId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UpdateUserLicensesServicePlans(string userPrincipalName, string azureObjectId, TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserLicense[] licenses);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		System.Nullable<System.Guid> UpdateOfferLicenseQuantity(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer offer, int quantity, TalleRex.Providers.MicrosoftOnlineServices.SubscriptionStateAction subscriptionAction);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UpdateSubscriptionQuantity(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string subscriptionId, int quantity, TalleRex.Providers.MicrosoftOnlineServices.SubscriptionStateAction subscriptionAction);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer GetO365OfferDetail(string offerId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365Offer[] GetO365OffersDetail();

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRoles GetO365UserRoles(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.OrganizationUser[] GetO365UsersRoles(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.ExchangeAccount[] accounts);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetO365UserRoles(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId, TalleRex.Providers.MicrosoftOnlineServices.Office365.O365UserRoles newRoles);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.ExchangeAccount[] GetAllO365Users(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.OrganizationUser[] GetAllO365OrgUsers(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.SyncGroupWithO365Result SyncGroupWithO365(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync, TalleRex.Providers.HostedSolution.ExchangeAccount[] members, TalleRex.Providers.HostedSolution.ExchangeAccount[] oldMembers, bool deleteUnmatchedUsers, bool onlyChecking);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UnSyncGroupWithO365(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.OrganizationSecurityGroup[] GetAllO365Groups(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.OrganizationSecurityGroup[] GetO365SecurityGroups(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.ExchangeAccount[] GetO365GroupMembers(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, string groupDisplayName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.HostedSolution.OrganizationSecurityGroup[] GetO365DistributionListGroups(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void RemoveUserFromO365Group(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync, TalleRex.Providers.HostedSolution.ExchangeAccount account);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void AddUserToO365Group(TalleRex.Providers.HostedSolution.OrganizationO365Settings orgSettings, TalleRex.Providers.HostedSolution.OrganizationSecurityGroup groupToSync, TalleRex.Providers.HostedSolution.ExchangeAccount account);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.MicrosoftOnlineServices.MsolAccountLicense[] GetAllAssignedLicenses(TalleRex.Providers.HostedSolution.OrganizationO365Settings settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool CheckAccountCredentials(string username, string password);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxTableItem[] GetExchangeOnlineMailBoxes(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlinePublicFolder[] GetExchangeOnlinePublicFolders(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral GetMailboxGeneralInformation(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.Common.ResultObject CreateMailbox(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, string password, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxShortGeneral generalInformation);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailboxGeneralInformation(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxShortGeneral generalInformation);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation GetMailBoxContactInformation(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailBoxContactInformation(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation contactInformation);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailBoxCustomAttributes(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailBoxCustomAttributes attributes);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips GetMailBoxMailTip(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailBoxMailTip(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips mailtip);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailboxType(string identity, string accountType, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetForwardingAddress(string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] GetMailboxEmailAddress(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailBoxAddresses(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void AddMailBoxAddress(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, string address, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineRecipientType recipientType);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganization GetMailboxOrganization(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailboxOrganization(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganizationUpdate organization);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsage GetMailboxUsage(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsage[] GetMailboxesUsage(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string[] mailboxesNames);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegation GetMailboxDelegation(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailboxDelegation(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegationUpdate delegation);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupTableItem[] GetExchangeOnlineDistributionGroups(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailboxMemberOf(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOfUpdate memberOfList);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures GetMailboxFeatures(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailboxFeatures(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures features);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void CreateDistributionGroup(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup newDistributionGroup);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void DeleteDistributionGroup(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetDistributionGroupGeneralSettings(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox GetExchangeOnlineMailbox(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] GetDistributionGroupEmailAdresses(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetDistributionGroupEmailAdresses(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool CheckEmailAdressesAvailability(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress address);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void UpdateDistributionGroupMemberOf(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupMemberOfUpdate updates);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetDistributionGroupPermissions(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions permissions);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		bool TestConnection();

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void EnableMailbox(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void DisableMailbox(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice GetMailboxOofSettings(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetMailboxOofSettings(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice settings);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		void SetDistributionGroupMailFlow(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow mailFlow);

		[TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		[System.ServiceModel.OperationContractAttribute()]
		TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount GetAccount(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity);
	}
}
