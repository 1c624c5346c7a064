namespace TalleRex.EnterpriseServer
{
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver", Name="esExchangeOnline")]
    public interface IesExchangeOnlineContract
    {
        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(int itemId, string identity, string archiveDatabase, bool litigationHoldEnabled);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailedExtended[] GetExchangeMailboxesStatistics(int itemId);

        [System.ServiceModel.OperationContractAttribute]
        int SetEmailSecurity(int itemId, string identity, bool security, bool restoreDailyJournalEmailState = false);

        [System.ServiceModel.OperationContractAttribute]
        bool IsEmailSecurityEnabled(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        int EnableDailyJournalEmail(int itemId, string identity, TalleRex.Providers.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency);

        [System.ServiceModel.OperationContractAttribute]
        int DisableDailyJournalEmail(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool IsDailyJournalEmailEnabled(int itemId, string identity, bool dbCheckOnly = false);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.EmailSecurity.EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule[] GetExchangeOnlineMailboxRules(System.Nullable<int> itemId);

        [System.ServiceModel.OperationContractAttribute]
        int GetExchangeOnlineMailboxOrgRulesCount(System.Nullable<int> itemId, bool includeExchangeGlobalRules = false);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[] GetExchangeOnlineMailboxAssociatedRules(int accountId);

        [System.ServiceModel.OperationContractAttribute]
        int AssociateExchangeOnlineMailboxRules(int accountId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAssociateMailboxRuleModel[] rules);

        [System.ServiceModel.OperationContractAttribute]
        int DissociateExchangeOnlineMailboxRules(int accountId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDissociateMailboxRuleModel[] rules);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int mailboxRuleId, bool isGlobalRule);

        [System.ServiceModel.OperationContractAttribute]
        int AddExchangeOnlineMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule);

        [System.ServiceModel.OperationContractAttribute]
        int UpdateExchangeOnlineMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule);

        [System.ServiceModel.OperationContractAttribute]
        int CreateExchangeOnlineMailboxRuleInstance(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, int accountId);

        [System.ServiceModel.OperationContractAttribute]
        int UpdateExchangeOnlineMailboxRuleInstance(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, int accountId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(int accountId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        int DeleteExchangeOnlineMailboxRule(int mailboxRuleId);

        [System.ServiceModel.OperationContractAttribute]
        int MoveExchangeOnlineMailboxRule(int accountId, string identity, bool moveUp);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(int itemId);

        [System.ServiceModel.OperationContractAttribute]
        bool GetIsExchangeOnlineMailboxRuleAutomatic(int itemId, int mailboxRuleId);

        [System.ServiceModel.OperationContractAttribute]
        void SetIsExchangeOnlineMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value);

        [System.ServiceModel.OperationContractAttribute]
        void ExchangeOnlineMailboxRuleApplyToAll(int ruleId, System.Nullable<int> itemId, bool isExchangeGlobalRule);

        [System.ServiceModel.OperationContractAttribute]
        void ExchangeOnlineMailboxRuleRemoveFromAll(int ruleId, System.Nullable<int> itemId, bool isExchangeGlobalRule);

        [System.ServiceModel.OperationContractAttribute]
        bool EnableMailboxRule(int accountId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool DisableMailboxRule(int accountId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule[] GetTransportRules(int itemId, bool getOnlyBasicInfo = true);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false);

        [System.ServiceModel.OperationContractAttribute]
        string CreateTransportRule(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule);

        [System.ServiceModel.OperationContractAttribute]
        bool UpdateTransportRule(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineTransportRule rule);

        [System.ServiceModel.OperationContractAttribute]
        bool RemoveTransportRule(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool EnableTransportRule(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool DisableTransportRule(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool MoveTransportRule(int itemId, string identity, bool moveDown);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(int itemId);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        string CreateExchangeOnlineDynamicDistributionGroup(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group);

        [System.ServiceModel.OperationContractAttribute]
        bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroup group);

        [System.ServiceModel.OperationContractAttribute]
        bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool UpdateDynamicDistributionGroupMailTip(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMailTip group);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDeliveryManagement group);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool UpdateDynamicDistributionGroupDelegation(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupDelegation group);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool UpdateDynamicDistributionGroupMessageApproval(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupMessageApproval group);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        bool UpdateDynamicDistributionGroupEmailOptions(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDynamicDistributionGroupEmailOptions group);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineRMSTemplate[] GetRMSTemplate(int itemId);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOMEConfiguration[] GetOMEConfiguration(int itemId);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDataClassification[] GetDataClassification(int itemId);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.HostedSolution.ExchangeAccount[] GetExchangeOnlineAccounts(int itemId, string accountTypes);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.HostedSolution.ExchangeAccount GetAccountById(int itemId, int accountId);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(int itemId, string accountTypes, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool writeErrorToLog = true, bool populateEmailSecurity = false, bool simpleVariant = false);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] GetMailboxEmailAddress(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetMailboxMailFlow(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow mailFlow);

        [System.ServiceModel.OperationContractAttribute]
        int SetMailboxType(int itemId, string identity, int accountTypeId);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName);

        [System.ServiceModel.OperationContractAttribute]
        void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral generalInfo);

        [System.ServiceModel.OperationContractAttribute]
        void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailBoxCustomAttributes attributes);

        [System.ServiceModel.OperationContractAttribute]
        void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation contact);

        [System.ServiceModel.OperationContractAttribute]
        void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips tip);

        [System.ServiceModel.OperationContractAttribute]
        void SaveMailBoxAddresses(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses, int accountId);

        [System.ServiceModel.OperationContractAttribute]
        void SaveMailboxOrganization(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxOrganizationUpdate organization);

        [System.ServiceModel.OperationContractAttribute]
        void SaveMailboxDelegation(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxDelegationUpdate delegation);

        [System.ServiceModel.OperationContractAttribute]
        void SetForwardingAddress(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, bool forwardToBoth);

        [System.ServiceModel.OperationContractAttribute]
        void SaveMailboxMemberOf(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOfUpdate memberOfList);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName);

        [System.ServiceModel.OperationContractAttribute]
        void SaveMailboxFeatures(int itemId, string mailboxName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures features);

        [System.ServiceModel.OperationContractAttribute]
        bool CheckIfDomainIsAccepted(int itemId, string domain);

        [System.ServiceModel.OperationContractAttribute]
        void CreateDistributionGroup(int itemId, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup newGroup);

        [System.ServiceModel.OperationContractAttribute]
        void ImportDistributionGroupsFromExchange(int itemId, TalleRex.Providers.HostedSolution.ExchangeAccount[] groupsForImport);

        [System.ServiceModel.OperationContractAttribute]
        void DeleteDistributionGroup(int itemId, string identifier);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetDistributionGroupGeneralSettings(int itemId, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings);

        [System.ServiceModel.OperationContractAttribute]
        void AddDistributionGroupMember(int itemId, string groupName, string mailboxPrimaryEmailAddress);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] GetDistributionGroupEmailAdresses(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetDistributionGroupEmailAdresses(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses);

        [System.ServiceModel.OperationContractAttribute]
        bool CheckEmailAdressesAvailability(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress address);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup GetDistributionGroup(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroup[] GetDistributionGroupMemberOf(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetDistributionGroupMemberOf(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupMemberOfUpdate update);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetDistributionGroupPermissions(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions permissions);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetMailboxOofSettings(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineOutOfOffice settings);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetDistributionGroupMailFlow(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow mailFlow);

        [System.ServiceModel.OperationContractAttribute]
        int GetAccountIdByEoIdentity(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount GetAccount(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsPaged GetMailContactsPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute]
        void RemoveContact(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void CreateContact(int itemId, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineCreateContact newContact);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact GetContact(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetContact(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact contact);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetContactMailFlow(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow flow);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.Common.ResultObject CreateRetentionPolicyTag(int itemId, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.Common.ResultObject UpdateRetentionPolicyTag(int itemId, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag);

        [System.ServiceModel.OperationContractAttribute]
        void RemoveRetentionPolicyTag(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void CreateRetentionPolicy(int itemId, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy);

        [System.ServiceModel.OperationContractAttribute]
        void UpdateRetentionPolicy(int itemId, TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy);

        [System.ServiceModel.OperationContractAttribute]
        void RemoveRetentionPolicy(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig GetTransportConfig(int itemId);

        [System.ServiceModel.OperationContractAttribute]
        void SetAlternateJournalingAddress(int itemId, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineAccount account);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule[] GetJournalingRules(int itemId);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule GetJournalingRule(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.Common.ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral generalInfo);

        [System.ServiceModel.OperationContractAttribute]
        void CreateJournalingRule(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule);

        [System.ServiceModel.OperationContractAttribute]
        void CreateJournalingRuleContact(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRuleContact contact);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector[] GetOutboundConnectorList(int itemId);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetOutboundConnector(int itemId, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector connector);

        [System.ServiceModel.OperationContractAttribute]
        void UpdateJournalingRule(int itemId, string identity, TalleRex.Providers.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule);

        [System.ServiceModel.OperationContractAttribute]
        void RemoveJournalingRule(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, string identity);

        [System.ServiceModel.OperationContractAttribute]
        void SetMailboxSignature(int accountId, int emailSignatureId, int itemId);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice[] GetMobileDevices(int itemId, string accountName);

        [System.ServiceModel.OperationContractAttribute]
        TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMobileDevice GetMobileDevice(int itemId, string deviceId);

        [System.ServiceModel.OperationContractAttribute]
        void WipeDataFromDevice(int itemId, string deviceId);

        [System.ServiceModel.OperationContractAttribute]
        void CancelRemoteWipeRequest(int itemId, string deviceId);

        [System.ServiceModel.OperationContractAttribute]
        void RemoveDevice(int itemId, string deviceId);

        [System.ServiceModel.OperationContractAttribute]
        int CalculateExchangeOnlineOrganizationDiskspace(int itemId);
    }
}
