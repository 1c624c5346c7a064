/*
 * Declares the contract for an enterprise-server controller that manages Exchange Online objects:
 * mailboxes, distribution and dynamic groups, contacts, retention, journaling, connectors, mobile
 * devices, mailbox and transport rules, email security, and local account records. Most members
 * take an int itemId first to pick the target. Objects are addressed by strings such as identity,
 * mailboxName, upn or deviceId, while local records use int ids such as accountId or
 * mailboxRuleId. The interface is stateless and imposes no call order; any sequencing is left to
 * the implementer.
 */
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Core.Common.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.CoreEsToServerProxy.Proxy;
using System.Collections.Generic;
using HostedSolution = TalleRex.Core.Common.HostedSolution;
using EmailSecurity = TalleRex.Core.Common.Providers.Base.EmailSecurity;


namespace TalleRex.EnterpriseServer
{
    /// <summary>
    /// Every member is a method. Several have optional parameters, and a call made through this
    /// interface gets the defaults written here, not the implementing class's. Changing a default
    /// here silently changes behaviour for callers that omit the argument, with no compile error.
    /// </summary>
    public interface IExchangeOnlineController
    {
        /// <summary>
        /// Keyed by packageId, unlike the itemId-keyed members below, and returns a plain int id.
        /// </summary>
        int GetMosServiceId(int packageId);

        /// <summary>
        /// Takes both a serviceId and an itemId and returns the MicrosoftOnlineServices type from
        /// the proxy namespace, not one of the ExchangeOnline result types.
        /// </summary>
        MicrosoftOnlineServices GetExchangeOnlineServer(int serviceId, int itemId);

        ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity);

        /// <summary>
        /// Paged lister: startRow and maximumRows select the window, and filterColumn, filterValue
        /// and sortColumn shape it. accountTypes is a single string rather than an enum. The three
        /// trailing flags default to logging errors and to not populating email security or using
        /// the simple variant.
        /// </summary>
        ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, bool writeErrorToLog = true, bool populateEmailSecurity = false, bool simpleVariant = false);

        /// <summary>
        /// Same paging shape as the mailbox lister but without accountTypes or the trailing flags.
        /// </summary>
        ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows);

        void EnableMailbox(int itemId, string identity);

        void DisableMailbox(int itemId, string identity);

        /// <summary>
        /// List counterparts of the single-identity enable and disable calls above; both shapes
        /// exist, so callers choose per call.
        /// </summary>
        void EnableMailboxes(int itemId, List<string> identities);

        void DisableMailboxes(int itemId, List<string> identities);

        ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, string identity);

        void SetMailboxOofSettings(int itemId, string identity, ExchangeOnlineOutOfOffice settings);

        /// <summary>
        /// Returns a ResultObject, whereas most mutators here return void, so callers must read the
        /// outcome from the returned object.
        /// </summary>
        ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password, ExchangeOnlineMailboxGeneral generalInfo);

        /// <summary>
        /// Takes accountId alongside itemId, mixing the two keys, unlike the string-identity
        /// mailbox calls around it.
        /// </summary>
        void SetupAutomaticMailboxRules(int itemId, int accountId);

        ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName);

        ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName);

        ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName);

        List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(int itemId, string identity);

        ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, string identity);

        void SetMailboxMailFlow(int itemId, string identity, ExchangeOnlineMailboxMailFlow mailFlow);

        /// <summary>
        /// The new type is passed as an int accountTypeId rather than an enum, and the call returns
        /// an int.
        /// </summary>
        int SetMailBoxType(int itemId, string identity, int accountTypeId);

        ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName);

        ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName);

        /// <summary>
        /// Batch form of GetMailboxUsage: takes an array of names and returns an array of usage
        /// objects.
        /// </summary>
        ExchangeOnlineMailboxUsage[] GetMailboxesUsage(int itemId, string[] mailboxesNames);

        ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName);

        ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(int itemId, string identity);

        ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId,
           string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, string identity);

        void SetDistributionGroupGeneralSettings(int itemId, ExchangeOnlineDistributionGroupGeneralSettings newSettings);

        void AddDistributionGroupMember(int itemId, string groupName, string mailboxPrimaryEmailAddress);

        void CreateDistributionGroup(int itemId, ExchangeOnlineCreateDistributionGroup newGroup);

        /// <summary>
        /// Takes HostedSolution.ExchangeAccount records, using the alias for
        /// TalleRex.Core.Common.HostedSolution, rather than an ExchangeOnline type.
        /// </summary>
        void ImportDistributionGroupsFromExchange(int itemId, HostedSolution.ExchangeAccount[] groupsForImport);
        void DeleteDistributionGroup(int itemId, string identifier);

        List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAddresses(int itemId, string identity);

        void SetDistributionGroupEmailAddresses(int itemId, string identity,
            List<ExchangeOnlineEmailAddress> addresses);

        /// <summary>
        /// Checks one address and returns a bool.
        /// </summary>
        bool CheckEmailAdressesAvailability(int itemId, ExchangeOnlineEmailAddress address);

        ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName);

        List<ExchangeOnlineDistributionGroup> GetDistributionGroupMemberOf(int itemId, string identity);

        void SetDistributionGroupMemberOf(int itemId,
            string identity, ExchangeOnlineDistributionGroupMemberOfUpdate update);

        ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity);

        void SetDistributionGroupPermissions(int itemId, string identity, ExchangeOnlineDistributionGroupPermissions permissions);

        ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, string identity);

        void SetDistributionGroupMailFlow(int itemId, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow);


        // save mailbox
        void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, ExchangeOnlineMailboxGeneral generalInfo);

        void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes);

        void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName,
            ExchangeOnlineMailboxContactInformation contact);

        void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip);

        /// <summary>
        /// Unlike SetDistributionGroupEmailAddresses, this also takes an accountId next to the
        /// string identity, so both keys must refer to the same mailbox.
        /// </summary>
        void SaveMailBoxAddresses(int itemId, string identity,
            List<ExchangeOnlineEmailAddress> addresses, int accountId);

        /// <summary>
        /// Adds a single string address; the recipientType argument states which kind of recipient
        /// identity names.
        /// </summary>
        void AddMailBoxAddress(int itemId, string identity, string address, ExchangeOnlineRecipientType recipientType);

        void SaveMailboxOrganization(int itemId, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization);

        void SaveMailboxMemberOf(int itemId, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList);

        void SaveMailboxDelegation(int itemId, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation);

        /// <summary>
        /// Three independent settings travel together. When enableForwarding is false,
        /// forwardingAccountName and forwardToBoth are still required positional arguments.
        /// </summary>
        void SetForwardingAddress(int itemId, string accountName,
            bool enableForwarding, string forwardingAccountName, bool forwardToBoth);

        ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName);

        void SaveMailboxFeatures(int itemId, string mailboxName, ExchangeOnlineMailoboxFeatures features);

        bool CheckIfDomainIsAccepted(int itemId, string domain);

        /// <summary>
        /// Maps a upn string to the local int account id, bridging the string-keyed and int-keyed
        /// members of this contract.
        /// </summary>
        int GetAccountIdByEoIdentity(int itemId, string upn);

        ExchangeOnlineAccount GetAccount(int itemId, string identity);

        List<string> GetMailboxesPrimaryEmailAddress(int itemId, HostedSolution.ExchangeAccountType accountType);

        ExchangeOnlineContactsPaged GetMailContactsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        void RemoveContact(int itemId, string identity);

        void CreateContact(int itemId, ExchangeOnlineCreateContact newContact);
        
        ExchangeOnlineContact GetContact(int itemId, string identity);

        void SetContact(int itemId, string identity, ExchangeOnlineContact contact);

        ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, string identity);

        void SetContactMailFlow(int itemId, string identity, ExchangeOnlineContactMailFlow flow);

        /// <summary>
        /// Paged like the other listers; it returns a dedicated paged type.
        /// </summary>
        ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(int itemId,
            string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, string identity);

        /// <summary>
        /// Tag create and update return ResultObject, while the matching policy create and update
        /// below return void.
        /// </summary>
        ResultObject CreateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag);

        ResultObject UpdateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag);

        void RemoveRetentionPolicyTag(int itemId, string identity);

        ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(int itemId,
           string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, string identity);

        void CreateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy);

        void UpdateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy);

        void RemoveRetentionPolicy(int itemId, string identity);

        ExchangeOnlineTransportConfig GetTransportConfig(int itemId);

        /// <summary>
        /// The journaling group starts here: one contact setup, alternate address, paged and
        /// unpaged rule listings, and single-rule create, update and remove.
        /// </summary>
        void CreateJournalingRuleContact(int itemId, ExchangeOnlineJournalingRuleContact contact);

        void SetAlternateJournalingAddress(int itemId, ExchangeOnlineAccount account);

        ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(int itemId,
           string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        List<ExchangeOnlineJournalingRule> GetJournalingRules(int itemId);
        
        ExchangeOnlineJournalingRule GetJournalingRule(int itemId, string identity);

        void CreateJournalingRule(int itemId, ExchangeOnlineJournalingRule rule);

        /// <summary>
        /// The rule's identity is passed separately from the rule object, so the object alone does
        /// not select what is updated.
        /// </summary>
        void UpdateJournalingRule(int itemId, string identity, ExchangeOnlineJournalingRule rule);

        List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(int itemId);

        ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, string identity);
        
        /// <summary>
        /// Takes only the connector object, with no separate identity argument, unlike
        /// UpdateJournalingRule.
        /// </summary>
        void SetOutboundConnector(int itemId, ExchangeOnlineOutboundConnector connector);

        void RemoveJournalingRule(int itemId, string identity);

        ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, string identity);

        /// <summary>
        /// Batch form of GetMailboxStatistics, array in and array out.
        /// </summary>
        ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics(int itemId, string[] identities);

        /// <summary>
        /// Returns HostedSolution.ExchangeAccount records; accountTypes is an optional string
        /// filter.
        /// </summary>
        List<HostedSolution.ExchangeAccount> GetExchangeOnlineAccounts(int itemId, string accountTypes = "");

        /// <summary>
        /// Argument order is accountId, emailSignatureId, itemId: itemId comes last here, and all
        /// three are int. Swapped arguments compile without error.
        /// </summary>
        void SetMailBoxSignature(int accountId, int emailSignatureId, int itemId);
        void UpdateOrganizationEmailSignatures(int itemId, bool isSetupToDefault = false);

        ExchangeOnlineMobileDevice[] GetMobileDevices(int itemId, string identity);

        ExchangeOnlineMobileDevice GetMobileDevice(int itemId, string deviceId);

        void WipeDataFromDevice(int itemId, string deviceId);

        void CancelRemoteWipeRequest(int itemId, string deviceId);

        void RemoveDevice(int itemId, string deviceId);
        /// <summary>
        /// The first of three disk-space members: a synchronous call returning an int, an untyped
        /// async entry, and an internal variant returning void.
        /// </summary>
        int CalculateExchangeOnlineOrganizationDiskspace(int itemId);
        /// <summary>
        /// The void(object) shape matches ParameterizedThreadStart and WaitCallback, so the
        /// argument arrives untyped and must be cast by the implementer.
        /// </summary>
        void CalculateExchangeOnlineOrganizationDiskspaceAsync(object objPrms);
        void CalculateExchangeOnlineOrganizationDiskSpaceInternal(int itemId);
        ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled);
        /// <summary>
        /// itemId is nullable here and in the count call, unlike the non-nullable itemId used
        /// elsewhere.
        /// </summary>
        List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules(int? itemId);
        int GetExchangeOnlineMailboxOrgRulesCount(int? itemId, bool includeExchangeGlobalRules = false);
        List<ExchangeOnlineMailboxRuleInstance> GetExchangeOnlineMailboxAssociatedRules(int accountId);
        /// <summary>
        /// Associate and dissociate take lists and return an int; only associate has a logErrors
        /// flag, defaulting to true.
        /// </summary>
        int AssociateExchangeOnlineMailboxRules(int accountId, List<ExchangeOnlineAssociateMailboxRuleModel> rules, bool logErrors = true);
        int DissociateExchangeOnlineMailboxRules(int accountId, List<ExchangeOnlineDissociateMailboxRuleModel> rules);
        /// <summary>
        /// isGlobalRule picks between two kinds of rule for the same mailboxRuleId, so an id alone
        /// does not identify a rule.
        /// </summary>
        ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int mailboxRuleId, bool isGlobalRule);
        int AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule);
        int UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule);
        /// <summary>
        /// The instance calls are keyed by accountId, and identity names the instance on the
        /// mailbox.
        /// </summary>
        int CreateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId);
        int UpdateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId, string identity);
        ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(int accountId, string identity);
        int DeleteExchangeOnlineMailboxRule(int mailboxRuleId);
        /// <summary>
        /// Direction is moveUp here, while MoveTransportRule takes moveDown, so true means opposite
        /// directions in the two calls.
        /// </summary>
        int MoveExchangeOnlineMailboxRule(int accountId, string identity, bool moveUp);
        ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(int itemId);
        /// <summary>
        /// Apply-to-all and remove-from-all share the parameters ruleId, nullable itemId and
        /// isExchangeGlobalRule.
        /// </summary>
        void ExchangeOnlineMailboxRuleApplyToAll(int ruleId, int? itemId, bool isExchangeGlobalRule);
        void ExchangeOnlineMailboxRuleRemoveFromAll(int ruleId, int? itemId, bool isExchangeGlobalRule);

        //for single mailbox
        bool EnableMailboxRule(int accountId, string identity);
        /// <summary>
        /// Both return a bool and are keyed by accountId plus identity.
        /// </summary>
        bool DisableMailboxRule(int accountId, string identity);

        /// <summary>
        /// The list defaults getOnlyBasicInfo to true, while the single-rule getter defaults it to
        /// false, so omitted arguments give different detail levels.
        /// </summary>
        List<ExchangeOnlineTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true);

        ExchangeOnlineTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false);
        /// <summary>
        /// Create returns a string; update, remove, enable, disable and move return bool.
        /// </summary>
        string CreateTransportRule(int itemId, ExchangeOnlineTransportRule rule);
        bool UpdateTransportRule(int itemId, ExchangeOnlineTransportRule rule);
        bool RemoveTransportRule(int itemId, string identity);
        bool EnableTransportRule(int itemId, string identity);
        bool DisableTransportRule(int itemId, string identity);
        bool MoveTransportRule(int itemId, string identity, bool moveDown);

        /// <summary>
        /// Each dynamic-group section pairs a getter keyed by identity with an update that takes
        /// the same type back and returns bool. The create call returns a string.
        /// </summary>
        List<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroups(int itemId);
        string CreateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group);
        bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group);
        ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, string identity);        
        bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, string identity);
        ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity);
        bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group);
        ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity);
        bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group);
        ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity);
        bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group);
        ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity);
        bool UpdateDynamicDistributionGroupMessageApproval(int itemId, ExchangeOnlineDynamicDistributionGroupMessageApproval group);
        ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity);
        bool UpdateDynamicDistributionGroupEmailOptions(int itemId, ExchangeOnlineDynamicDistributionGroupEmailOptions group);


        /// <summary>
        /// Three parameterless-by-identity lookups, each returning a list for the itemId.
        /// </summary>
        List<ExchangeOnlineRMSTemplate> GetRMSTemplate(int itemId);

        List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(int itemId);

        List<ExchangeOnlineDataClassification> GetDataClassification(int itemId);

        #region Email security

        /// <summary>
        /// Returns an int. restoreDailyJournalEmailState defaults to false and is the only flag
        /// linking this call to the daily-journal members below.
        /// </summary>
        int SetEmailSecurity(int itemId, string identity, bool security, bool restoreDailyJournalEmailState = false);

        bool IsEmailSecurityEnabled(int itemId, string identity);

        /// <summary>
        /// frequency uses the enum from the EmailSecurity alias namespace.
        /// </summary>
        int EnableDailyJournalEmail(int itemId, string identity, EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

        int DisableDailyJournalEmail(int itemId, string identity);

        /// <summary>
        /// dbCheckOnly defaults to false; callers must pass true explicitly to request the
        /// database-only check.
        /// </summary>
        bool IsDailyJournalEmailEnabled(int itemId, string identity, bool dbCheckOnly = false);

        EmailSecurity.EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, string identity);

        #endregion

        /// <summary>
        /// The members below work with HostedSolution.ExchangeAccount records and int account ids.
        /// </summary>
        HostedSolution.ExchangeAccount GetAccountById(int itemId, int accountId);

        HostedSolution.ExchangeAccount GetExchangeAccountByUpn(int itemId, string upn);

        /// <summary>
        /// Long positional list with several same-typed strings in a row, so argument order
        /// matters. screenConnectAllowed and deviceProfileOverride are nullable, and only
        /// alternateEmailAddress is optional, defaulting to null. Returns an int.
        /// </summary>
        int AddAccountToDB(int itemId, HostedSolution.ExchangeAccountType accountType, string accountName,
            string displayName, string primaryEmailAddress, bool mailEnabledPublicFolder,
            HostedSolution.MailboxManagerActions mailboxManagerActions,
            string samAccountName, string accountPassword, int mailboxPlanId, string subscriberNumber, string twoFactorProvider, bool? screenConnectAllowed, int? deviceProfileOverride,
            string alternateEmailAddress = null);

        /// <summary>
        /// Takes the whole account record; no separate key argument is passed.
        /// </summary>
        void UpdateAccountAtDB(HostedSolution.ExchangeAccount account);

        /// <summary>
        /// Deletes by itemId and string identity rather than by int account id.
        /// </summary>
        void DeleteAccountFromDB(int itemId, string identity);

        /// <summary>
        /// Keyed only by accountId, with no itemId, unlike nearly every other member.
        /// </summary>
        void SaveAccountEmailAddressesToDB(int accountId, List<ExchangeOnlineEmailAddress> emailAddressesToUpdate);

    }
}
