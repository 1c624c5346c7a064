namespace TalleRex.EnterpriseServer.WebServices
{
    using System.Collections.Generic;
    using Providers.ExchangeOnlineServices;
    using Providers.EmailSecurity;
    using Providers.HostedSolution;
    using Providers.ExchangeOnlineServices.DistributionGroups;
    using Providers.ExchangeOnlineServices.Contacts;
    using Providers.Common;
    using Providers.ExchangeOnlineServices.Retentions;
    using Providers.ExchangeOnlineServices.Journaling;
    using System.Web.Http;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.CodeDom.Compiler;
    using TalleRex.Core;
    using TalleRex.Core.Web;
    
    
    [ToolboxItem(false)]
    [RoutePrefix("esExchangeOnline")]
    [SecurityPolicy("ServerPolicy")]
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("")]
    public class esExchangeOnlineController : ApiController
    {
        private esExchangeOnline _service = new esExchangeOnline();

        [FromBody]
        public class GetMailboxStorageUsageDetailedArgs
        {
            public int itemId;
            public string identity { get; set; }
            public string archiveDatabase { get; set; }
            public bool litigationHoldEnabled;
        }

        [Route("GetMailboxStorageUsageDetailed")]
        [HttpPost]

        public ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed([FromBody]GetMailboxStorageUsageDetailedArgs body)
        {
            return this._service.GetMailboxStorageUsageDetailed(body.itemId, body.identity, body.archiveDatabase, body.litigationHoldEnabled);
        }

        [HttpGet, Route("GetExchangeMailboxesStatistics/{itemId}")]

        public List<ExchangeOnlineMailboxStorageUsageDetailedExtended> GetExchangeMailboxesStatistics(int itemId)
        {
            return this._service.GetExchangeMailboxesStatistics(itemId);
        }

        [FromBody]
        public class SetEmailSecurityArgs
        {
            public int itemId;
            public string identity { get; set; }
            public bool security;
            [OptionalField, DefaultFieldValue(false)]
            public bool restoreDailyJournalEmailState;
        }

        [Route("SetEmailSecurity")]
        [HttpPost]

        public int SetEmailSecurity([FromBody]SetEmailSecurityArgs body)
        {
            return this._service.SetEmailSecurity(body.itemId, body.identity, body.security, body.restoreDailyJournalEmailState);
        }

        [HttpPost, Route("IsEmailSecurityEnabled/{itemId}")]

        public bool IsEmailSecurityEnabled(int itemId, [FromBody]string identity)
        {
            return this._service.IsEmailSecurityEnabled(itemId, identity);
        }

        [HttpPost, Route("EnableDailyJournalEmail/{itemId}/{frequency}")]

        public int EnableDailyJournalEmail(int itemId, [FromBody]string identity, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            return this._service.EnableDailyJournalEmail(itemId, identity, frequency);
        }

        [HttpPost, Route("DisableDailyJournalEmail/{itemId}")]

        public int DisableDailyJournalEmail(int itemId, [FromBody]string identity)
        {
            return this._service.DisableDailyJournalEmail(itemId, identity);
        }

        [Route("IsDailyJournalEmailEnabled/{itemId}/{dbCheckOnly?}")]
        [HttpPost]

        public bool IsDailyJournalEmailEnabled(int itemId, [FromBody]string identity, bool dbCheckOnly = false)
        {
            return this._service.IsDailyJournalEmailEnabled(itemId, identity, dbCheckOnly);
        }

        [Route("GetRecipientProtectionReport/{itemId}")]
        [HttpPost]

        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, [FromBody]string identity)
        {
            return this._service.GetRecipientProtectionReport(itemId, identity);
        }

        [HttpGet, Route("GetExchangeOnlineMailboxRules/{itemId}")]

        public List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules(int? itemId)
        {
            return this._service.GetExchangeOnlineMailboxRules(itemId);
        }

        [HttpGet, Route("GetExchangeOnlineMailboxOrgRulesCount/{itemId}/{includeExchangeGlobalRules?}")]

        public int GetExchangeOnlineMailboxOrgRulesCount(int? itemId, bool includeExchangeGlobalRules = false)
        {
            return this._service.GetExchangeOnlineMailboxOrgRulesCount(itemId, includeExchangeGlobalRules);
        }

        [HttpGet, Route("GetExchangeOnlineMailboxAssociatedRules/{accountId}")]

        public List<ExchangeOnlineMailboxRuleInstance> GetExchangeOnlineMailboxAssociatedRules(int accountId)
        {
            return this._service.GetExchangeOnlineMailboxAssociatedRules(accountId);
        }

        [HttpPost, Route("AssociateExchangeOnlineMailboxRules/{accountId}")]

        public int AssociateExchangeOnlineMailboxRules(int accountId, [FromBody]List<ExchangeOnlineAssociateMailboxRuleModel> rules)
        {
            return this._service.AssociateExchangeOnlineMailboxRules(accountId, rules);
        }

        [HttpPost, Route("DissociateExchangeOnlineMailboxRules/{accountId}")]

        public int DissociateExchangeOnlineMailboxRules(int accountId, [FromBody]List<ExchangeOnlineDissociateMailboxRuleModel> rules)
        {
            return this._service.DissociateExchangeOnlineMailboxRules(accountId, rules);
        }

        [HttpGet, Route("GetExchangeOnlineMailboxRule/{mailboxRuleId}/{isGlobalRule}")]

        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int mailboxRuleId, bool isGlobalRule)
        {
            return this._service.GetExchangeOnlineMailboxRule(mailboxRuleId, isGlobalRule);
        }

        [Route("AddExchangeOnlineMailboxRule")]
        [HttpPost]

        public int AddExchangeOnlineMailboxRule([FromBody]ExchangeOnlineMailboxRule mailboxRule)
        {
            return this._service.AddExchangeOnlineMailboxRule(mailboxRule);
        }

        [HttpPatch, Route("UpdateExchangeOnlineMailboxRule")]

        public int UpdateExchangeOnlineMailboxRule([FromBody]ExchangeOnlineMailboxRule mailboxRule)
        {
            return this._service.UpdateExchangeOnlineMailboxRule(mailboxRule);
        }

        [HttpPost, Route("CreateExchangeOnlineMailboxRuleInstance/{accountId}")]

        public int CreateExchangeOnlineMailboxRuleInstance([FromBody]ExchangeOnlineMailboxRule mailboxRule, int accountId)
        {
            return this._service.CreateExchangeOnlineMailboxRuleInstance(mailboxRule, accountId);
        }

        [FromBody]
        public class UpdateExchangeOnlineMailboxRuleInstanceArgs
        {
            public ExchangeOnlineMailboxRule mailboxRule;
            public string identity { get; set; }
            public int accountId;
        }

        [Route("UpdateExchangeOnlineMailboxRuleInstance")]
        [HttpPost]

        public int UpdateExchangeOnlineMailboxRuleInstance([FromBody]UpdateExchangeOnlineMailboxRuleInstanceArgs body)
        {
            return this._service.UpdateExchangeOnlineMailboxRuleInstance(body.mailboxRule, body.accountId, body.identity);
        }

        [HttpPost, Route("GetExchangeOnlineMailboxRuleInstance/{accountId}")]

        public ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(int accountId, [FromBody]string identity)
        {
            return this._service.GetExchangeOnlineMailboxRuleInstance(accountId, identity);
        }

        [Route("DeleteExchangeOnlineMailboxRule/{mailboxRuleId}")]
        [HttpDelete]

        public int DeleteExchangeOnlineMailboxRule(int mailboxRuleId)
        {
            return this._service.DeleteExchangeOnlineMailboxRule(mailboxRuleId);
        }

        [HttpPost, Route("MoveExchangeOnlineMailboxRule/{accountId}/{moveUp}")]

        public int MoveExchangeOnlineMailboxRule(int accountId, [FromBody]string identity, bool moveUp)
        {
            return this._service.MoveExchangeOnlineMailboxRule(accountId, identity, moveUp);
        }

        [Route("GetExchangeOnlineMessageClassification/{itemId}")]
        [HttpGet]

        public ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(int itemId)
        {
            return this._service.GetExchangeOnlineMessageClassification(itemId);
        }

        [Route("GetIsExchangeOnlineMailboxRuleAutomatic/{itemId}/{mailboxRuleId}")]
        [HttpGet]

        public bool GetIsExchangeOnlineMailboxRuleAutomatic(int itemId, int mailboxRuleId)
        {
            return this._service.GetIsExchangeOnlineMailboxRuleAutomatic(itemId, mailboxRuleId);
        }

        [Route("SetIsExchangeOnlineMailboxRuleAutomatic/{itemId}/{mailboxRuleId}/{value}")]
        [HttpPatch]

        public void SetIsExchangeOnlineMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value)
        {
            this._service.SetIsExchangeOnlineMailboxRuleAutomatic(itemId, mailboxRuleId, value);
        }

        [HttpGet, Route("ExchangeOnlineMailboxRuleApplyToAll/{ruleId}/{itemId}/{isExchangeGlobalRule}")]

        public void ExchangeOnlineMailboxRuleApplyToAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            this._service.ExchangeOnlineMailboxRuleApplyToAll(ruleId, itemId, isExchangeGlobalRule);
        }

        [HttpGet, Route("ExchangeOnlineMailboxRuleRemoveFromAll/{ruleId}/{itemId}/{isExchangeGlobalRule}")]

        public void ExchangeOnlineMailboxRuleRemoveFromAll(int ruleId, int? itemId, bool isExchangeGlobalRule)
        {
            this._service.ExchangeOnlineMailboxRuleRemoveFromAll(ruleId, itemId, isExchangeGlobalRule);
        }

        [HttpPost, Route("EnableMailboxRule/{accountId}")]

        public bool EnableMailboxRule(int accountId, [FromBody]string identity)
        {
            return this._service.EnableMailboxRule(accountId, identity);
        }

        [HttpPost, Route("DisableMailboxRule/{accountId}")]

        public bool DisableMailboxRule(int accountId, [FromBody]string identity)
        {
            return this._service.DisableMailboxRule(accountId, identity);
        }

        [Route("GetTransportRules/{itemId}/{getOnlyBasicInfo?}")]
        [HttpGet]

        public List<ExchangeOnlineTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
        {
            return this._service.GetTransportRules(itemId, getOnlyBasicInfo);
        }

        [Route("GetTransportRule/{itemId}/{getOnlyBasicInfo?}")]
        [HttpPost]

        public ExchangeOnlineTransportRule GetTransportRule(int itemId, [FromBody]string identity, bool getOnlyBasicInfo = false)
        {
            return this._service.GetTransportRule(itemId, identity, getOnlyBasicInfo);
        }

        [HttpPost, Route("CreateTransportRule/{itemId}")]

        public string CreateTransportRule(int itemId, [FromBody]ExchangeOnlineTransportRule rule)
        {
            return this._service.CreateTransportRule(itemId, rule);
        }

        [HttpPatch, Route("UpdateTransportRule/{itemId}")]

        public bool UpdateTransportRule(int itemId, [FromBody]ExchangeOnlineTransportRule rule)
        {
            return this._service.UpdateTransportRule(itemId, rule);
        }

        [Route("RemoveTransportRule/{itemId}")]
        [HttpDelete]

        public bool RemoveTransportRule(int itemId, [FromBody]string identity)
        {
            return this._service.RemoveTransportRule(itemId, identity);
        }

        [HttpPost, Route("EnableTransportRule/{itemId}")]

        public bool EnableTransportRule(int itemId, [FromBody]string identity)
        {
            return this._service.EnableTransportRule(itemId, identity);
        }

        [HttpPost, Route("DisableTransportRule/{itemId}")]

        public bool DisableTransportRule(int itemId, [FromBody]string identity)
        {
            return this._service.DisableTransportRule(itemId, identity);
        }

        [HttpPost, Route("MoveTransportRule/{itemId}/{moveDown}")]

        public bool MoveTransportRule(int itemId, [FromBody]string identity, bool moveDown)
        {
            return this._service.MoveTransportRule(itemId, identity, moveDown);
        }

        [Route("GetExchangeOnlineDynamicDistributionGroups/{itemId}")]
        [HttpGet]

        public List<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroups(int itemId)
        {
            return this._service.GetExchangeOnlineDynamicDistributionGroups(itemId);
        }

        [HttpPost, Route("GetExchangeOnlineDynamicDistributionGroup/{itemId}")]

        public ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, [FromBody]string identity)
        {
            return this._service.GetExchangeOnlineDynamicDistributionGroup(itemId, identity);
        }

        [HttpPost, Route("CreateExchangeOnlineDynamicDistributionGroup/{itemId}")]

        public string CreateExchangeOnlineDynamicDistributionGroup(int itemId, [FromBody]ExchangeOnlineDynamicDistributionGroup group)
        {
            return this._service.CreateExchangeOnlineDynamicDistributionGroup(itemId, group);
        }

        [HttpPatch, Route("UpdateExchangeOnlineDynamicDistributionGroup/{itemId}")]

        public bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, [FromBody]ExchangeOnlineDynamicDistributionGroup group)
        {
            return this._service.UpdateExchangeOnlineDynamicDistributionGroup(itemId, group);
        }

        [Route("RemoveExchangeOnlineDynamicDistributionGroup/{itemId}")]
        [HttpDelete]

        public bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, [FromBody]string identity)
        {
            return this._service.RemoveExchangeOnlineDynamicDistributionGroup(itemId, identity);
        }

        [Route("GetDynamicDistributionGroupMailTip/{itemId}")]
        [HttpPost]

        public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, [FromBody]string identity)
        {
            return this._service.GetDynamicDistributionGroupMailTip(itemId, identity);
        }

        [HttpPatch, Route("UpdateDynamicDistributionGroupMailTip/{itemId}")]

        public bool UpdateDynamicDistributionGroupMailTip(int itemId, [FromBody]ExchangeOnlineDynamicDistributionGroupMailTip group)
        {
            return this._service.UpdateDynamicDistributionGroupMailTip(itemId, group);
        }

        [HttpPost, Route("GetDynamicDistributionGroupDeliveryManagement/{itemId}")]

        public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, [FromBody]string identity)
        {
            return this._service.GetDynamicDistributionGroupDeliveryManagement(itemId, identity);
        }

        [HttpPatch, Route("UpdateDynamicDistributionGroupDeliveryManagement/{itemId}")]

        public bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, [FromBody]ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
        {
            return this._service.UpdateDynamicDistributionGroupDeliveryManagement(itemId, group);
        }

        [HttpPost, Route("GetDynamicDistributionGroupDelegation/{itemId}")]

        public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, [FromBody]string identity)
        {
            return this._service.GetDynamicDistributionGroupDelegation(itemId, identity);
        }

        [HttpPatch, Route("UpdateDynamicDistributionGroupDelegation/{itemId}")]

        public bool UpdateDynamicDistributionGroupDelegation(int itemId, [FromBody]ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            return this._service.UpdateDynamicDistributionGroupDelegation(itemId, group);
        }

        [HttpPost, Route("GetDynamicDistributionGroupMessageApproval/{itemId}")]

        public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, [FromBody]string identity)
        {
            return this._service.GetDynamicDistributionGroupMessageApproval(itemId, identity);
        }

        [HttpPatch, Route("UpdateDynamicDistributionGroupMessageApproval/{itemId}")]

        public bool UpdateDynamicDistributionGroupMessageApproval(int itemId, [FromBody]ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            return this._service.UpdateDynamicDistributionGroupMessageApproval(itemId, group);
        }

        [Route("GetDynamicDistributionGroupEmailOptions/{itemId}")]
        [HttpPost]

        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, [FromBody]string identity)
        {
            return this._service.GetDynamicDistributionGroupEmailOptions(itemId, identity);
        }

        [Route("UpdateDynamicDistributionGroupEmailOptions/{itemId}")]
        [HttpPatch]

        public bool UpdateDynamicDistributionGroupEmailOptions(int itemId, [FromBody]ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            return this._service.UpdateDynamicDistributionGroupEmailOptions(itemId, group);
        }

        [HttpGet, Route("GetRMSTemplate/{itemId}")]

        public List<ExchangeOnlineRMSTemplate> GetRMSTemplate(int itemId)
        {
            return this._service.GetRMSTemplate(itemId);
        }

        [HttpGet, Route("GetOMEConfiguration/{itemId}")]

        public List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(int itemId)
        {
            return this._service.GetOMEConfiguration(itemId);
        }

        [HttpGet, Route("GetDataClassification/{itemId}")]

        public List<ExchangeOnlineDataClassification> GetDataClassification(int itemId)
        {
            return this._service.GetDataClassification(itemId);
        }

        [Route("GetExchangeOnlineAccounts/{itemId}")]
        [HttpPost]

        public List<ExchangeAccount> GetExchangeOnlineAccounts(int itemId, [FromBody]string accountTypes)
        {
            return this._service.GetExchangeOnlineAccounts(itemId, accountTypes);
        }

        [Route("GetAccountById/{itemId}/{accountId}")]
        [HttpGet]

        public ExchangeAccount GetAccountById(int itemId, int accountId)
        {
            return this._service.GetAccountById(itemId, accountId);
        }

        [FromBody]
        public class GetExchangeOnlineMailboxesArgs
        {
            public int itemId;
            public string accountTypes { get; set; }
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
            [OptionalField, DefaultFieldValue(true)]
            public bool writeErrorToLog = true;
            [OptionalField, DefaultFieldValue(false)]
            public bool populateEmailSecurity;
            [OptionalField, DefaultFieldValue(false)]
            public bool simpleVariant;
        }

        [Route("GetExchangeOnlineMailboxes")]
        [HttpPost]

        public ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes([FromBody]GetExchangeOnlineMailboxesArgs body)
        {
            return this._service.GetExchangeOnlineMailboxes(body.itemId, body.accountTypes, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.writeErrorToLog, body.populateEmailSecurity, body.simpleVariant);
        }

        [FromBody]
        public class GetExchangeOnlinePublicFoldersArgs
        {
            public int itemId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetExchangeOnlinePublicFolders")]
        [HttpPost]

        public ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders([FromBody]GetExchangeOnlinePublicFoldersArgs body)
        {
            return this._service.GetExchangeOnlinePublicFolders(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetExchangeOnlineMaiboxGeneralData/{itemId}/{mailboxName}")]
        [HttpGet]

        public ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName)
        {
            return this._service.GetExchangeOnlineMaiboxGeneralData(itemId, mailboxName);
        }

        [Route("GetExchangeOnlineMaiboxContactInformation/{itemId}/{mailboxName}")]
        [HttpGet]

        public ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName)
        {
            return this._service.GetExchangeOnlineMaiboxContactInformation(itemId, mailboxName);
        }

        [Route("GetExchangeOnlineMaiboxMailTip/{itemId}/{mailboxName}")]
        [HttpGet]

        public ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName)
        {
            return this._service.GetExchangeOnlineMaiboxMailTip(itemId, mailboxName);
        }

        [Route("GetMailboxEmailAddress/{itemId}")]
        [HttpPost]

        public List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(int itemId, [FromBody]string identity)
        {
            return this._service.GetMailboxEmailAddress(itemId, identity);
        }

        [HttpPost, Route("GetMailboxMailFlow/{itemId}")]

        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, [FromBody]string identity)
        {
            return this._service.GetMailboxMailFlow(itemId, identity);
        }

        [FromBody]
        public class SetMailboxMailFlowArgs
        {
            public int itemId;
            public string identity { get; set; }
            public ExchangeOnlineMailboxMailFlow mailFlow;
        }

        [Route("SetMailboxMailFlow")]
        [HttpPost]

        public void SetMailboxMailFlow([FromBody]SetMailboxMailFlowArgs body)
        {
            this._service.SetMailboxMailFlow(body.itemId, body.identity, body.mailFlow);
        }

        [HttpPatch, Route("SetMailboxType/{itemId}/{accountTypeId}")]

        public int SetMailboxType(int itemId, [FromBody]string identity, int accountTypeId)
        {
            return this._service.SetMailboxType(itemId, identity, accountTypeId);
        }

        [Route("GetMailboxOrganization/{itemId}/{mailboxName}")]
        [HttpGet]

        public ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName)
        {
            return this._service.GetMailboxOrganization(itemId, mailboxName);
        }

        [Route("GetMailboxUsage/{itemId}/{mailboxName}")]
        [HttpGet]

        public ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName)
        {
            return this._service.GetMailboxUsage(itemId, mailboxName);
        }

        [Route("GetMailboxDelegation/{itemId}/{mailboxName}")]
        [HttpGet]

        public ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName)
        {
            return this._service.GetMailboxDelegation(itemId, mailboxName);
        }

        [FromBody]
        public class GetExchangeOnlineDistributionGroupsArgs
        {
            public int itemId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetExchangeOnlineDistributionGroups")]
        [HttpPost]

        public ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups([FromBody]GetExchangeOnlineDistributionGroupsArgs body)
        {
            return this._service.GetExchangeOnlineDistributionGroups(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetMailboxMemberOf/{itemId}/{mailboxName}")]
        [HttpGet]

        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName)
        {
            return this._service.GetMailboxMemberOf(itemId, mailboxName);
        }

        [HttpPost, Route("SaveExchangeOnlineMailboxGeneralData/{itemId}/{mailboxName}")]

        public void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, [FromBody]ExchangeOnlineMailboxGeneral generalInfo)
        {
            this._service.SaveExchangeOnlineMailboxGeneralData(itemId, mailboxName, generalInfo);
        }

        [HttpPost, Route("SaveExchangeOnlineMailboxCustomAttributes/{itemId}/{mailboxName}")]

        public void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, [FromBody]ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            this._service.SaveExchangeOnlineMailboxCustomAttributes(itemId, mailboxName, attributes);
        }

        [HttpPost, Route("SaveExchangeOnlineMailboxContactInformation/{itemId}/{mailboxName}")]

        public void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, [FromBody]ExchangeOnlineMailboxContactInformation contact)
        {
            this._service.SaveExchangeOnlineMailboxContactInformation(itemId, mailboxName, contact);
        }

        [HttpPost, Route("SaveExchangeOnlineMailboxTip/{itemId}/{mailboxName}")]

        public void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, [FromBody]ExchangeOnlineMailboxMailTips tip)
        {
            this._service.SaveExchangeOnlineMailboxTip(itemId, mailboxName, tip);
        }

        [FromBody]
        public class SaveMailBoxAddressesArgs
        {
            public int itemId;
            public string mailboxName { get; set; }
            public List<ExchangeOnlineEmailAddress> addresses { get; set; }
            public int accountId;
        }

        [Route("SaveMailBoxAddresses")]
        [HttpPost]

        public void SaveMailBoxAddresses([FromBody]SaveMailBoxAddressesArgs body)
        {
            this._service.SaveMailBoxAddresses(body.itemId, body.mailboxName, body.addresses, body.accountId);
        }

        [Route("SaveMailboxOrganization/{itemId}/{mailboxName}")]
        [HttpPost]

        public void SaveMailboxOrganization(int itemId, string mailboxName, [FromBody]ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            this._service.SaveMailboxOrganization(itemId, mailboxName, organization);
        }

        [HttpPost, Route("SaveMailboxDelegation/{itemId}/{mailboxName}")]

        public void SaveMailboxDelegation(int itemId, string mailboxName, [FromBody]ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            this._service.SaveMailboxDelegation(itemId, mailboxName, delegation);
        }

        [FromBody]
        public class SetForwardingAddressArgs
        {
            public int itemId;
            public string accountName { get; set; }
            public bool enableForwarding;
            public string forwardingAccountName { get; set; }
            public bool forwardToBoth;
        }

        [Route("SetForwardingAddress")]
        [HttpPost]

        public void SetForwardingAddress([FromBody]SetForwardingAddressArgs body)
        {
            this._service.SetForwardingAddress(body.itemId, body.accountName, body.enableForwarding, body.forwardingAccountName, body.forwardToBoth);
        }

        [HttpPost, Route("SaveMailboxMemberOf/{itemId}/{mailboxName}")]

        public void SaveMailboxMemberOf(int itemId, string mailboxName, [FromBody]ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            this._service.SaveMailboxMemberOf(itemId, mailboxName, memberOfList);
        }

        [HttpGet, Route("GetMailboxFeatures/{itemId}/{mailboxName}")]

        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName)
        {
            return this._service.GetMailboxFeatures(itemId, mailboxName);
        }

        [Route("SaveMailboxFeatures/{itemId}/{mailboxName}")]
        [HttpPost]

        public void SaveMailboxFeatures(int itemId, string mailboxName, [FromBody]ExchangeOnlineMailoboxFeatures features)
        {
            this._service.SaveMailboxFeatures(itemId, mailboxName, features);
        }

        [HttpPost, Route("CheckIfDomainIsAccepted/{itemId}")]

        public bool CheckIfDomainIsAccepted(int itemId, [FromBody]string domain)
        {
            return this._service.CheckIfDomainIsAccepted(itemId, domain);
        }

        [HttpPost, Route("CreateDistributionGroup/{itemId}")]

        public void CreateDistributionGroup(int itemId, [FromBody]ExchangeOnlineCreateDistributionGroup newGroup)
        {
            this._service.CreateDistributionGroup(itemId, newGroup);
        }

        [Route("ImportDistributionGroupsFromExchange/{itemId}")]
        [HttpPost]

        public void ImportDistributionGroupsFromExchange(int itemId, [FromBody]ExchangeAccount[] groupsForImport)
        {
            this._service.ImportDistributionGroupsFromExchange(itemId, groupsForImport);
        }

        [HttpDelete, Route("DeleteDistributionGroup/{itemId}")]

        public void DeleteDistributionGroup(int itemId, [FromBody]string identifier)
        {
            this._service.DeleteDistributionGroup(itemId, identifier);
        }

        [Route("GetDistributionGroupGeneralSettings/{itemId}")]
        [HttpPost]

        public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, [FromBody]string identity)
        {
            return this._service.GetDistributionGroupGeneralSettings(itemId, identity);
        }

        [Route("SetDistributionGroupGeneralSettings/{itemId}")]
        [HttpPatch]

        public void SetDistributionGroupGeneralSettings(int itemId, [FromBody]ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            this._service.SetDistributionGroupGeneralSettings(itemId, newSettings);
        }

        [Route("AddDistributionGroupMember/{itemId}/{groupName}")]
        [HttpPost]

        public void AddDistributionGroupMember(int itemId, string groupName, [FromBody]string mailboxPrimaryEmailAddress)
        {
            this._service.AddDistributionGroupMember(itemId, groupName, mailboxPrimaryEmailAddress);
        }

        [HttpPost, Route("GetExchangeOnlineMailbox/{itemId}")]

        public ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, [FromBody]string identity)
        {
            return this._service.GetExchangeOnlineMailbox(itemId, identity);
        }

        [Route("GetDistributionGroupEmailAdresses/{itemId}")]
        [HttpPost]

        public List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses(int itemId, [FromBody]string identity)
        {
            return this._service.GetDistributionGroupEmailAdresses(itemId, identity);
        }

        [FromBody]
        public class SetDistributionGroupEmailAdressesArgs
        {
            public int itemId;
            public string identity { get; set; }
            public List<ExchangeOnlineEmailAddress> addresses { get; set; }
        }

        [Route("SetDistributionGroupEmailAdresses")]
        [HttpPost]

        public void SetDistributionGroupEmailAdresses([FromBody]SetDistributionGroupEmailAdressesArgs body)
        {
            this._service.SetDistributionGroupEmailAdresses(body.itemId, body.identity, body.addresses);
        }

        [Route("CheckEmailAdressesAvailability/{itemId}")]
        [HttpPost]

        public bool CheckEmailAdressesAvailability(int itemId, [FromBody]ExchangeOnlineEmailAddress address)
        {
            return this._service.CheckEmailAdressesAvailability(itemId, address);
        }

        [HttpPost, Route("GetDistributionGroup/{itemId}")]

        public ExchangeOnlineDistributionGroup GetDistributionGroup(int itemId, [FromBody]string identity)
        {
            return this._service.GetDistributionGroup(itemId, identity);
        }

        [HttpPost, Route("GetDistributionGroupMemberOf/{itemId}")]

        public List<ExchangeOnlineDistributionGroup> GetDistributionGroupMemberOf(int itemId, [FromBody]string identity)
        {
            return this._service.GetDistributionGroupMemberOf(itemId, identity);
        }

        [FromBody]
        public class SetDistributionGroupMemberOfArgs
        {
            public int itemId;
            public string identity { get; set; }
            public ExchangeOnlineDistributionGroupMemberOfUpdate update;
        }

        [Route("SetDistributionGroupMemberOf")]
        [HttpPost]

        public void SetDistributionGroupMemberOf([FromBody]SetDistributionGroupMemberOfArgs body)
        {
            this._service.SetDistributionGroupMemberOf(body.itemId, body.identity, body.update);
        }

        [Route("GetDistributionGroupPermissions/{itemId}")]
        [HttpPost]

        public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, [FromBody]string identity)
        {
            return this._service.GetDistributionGroupPermissions(itemId, identity);
        }

        [FromBody]
        public class SetDistributionGroupPermissionsArgs
        {
            public int itemId;
            public string identity { get; set; }
            public ExchangeOnlineDistributionGroupPermissions permissions;
        }

        [Route("SetDistributionGroupPermissions")]
        [HttpPost]

        public void SetDistributionGroupPermissions([FromBody]SetDistributionGroupPermissionsArgs body)
        {
            this._service.SetDistributionGroupPermissions(body.itemId, body.identity, body.permissions);
        }

        [HttpPost, Route("GetMailboxOofSettings/{itemId}")]

        public ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, [FromBody]string identity)
        {
            return this._service.GetMailboxOofSettings(itemId, identity);
        }

        [FromBody]
        public class SetMailboxOofSettingsArgs
        {
            public int itemId;
            public string identity { get; set; }
            public ExchangeOnlineOutOfOffice settings;
        }

        [Route("SetMailboxOofSettings")]
        [HttpPost]

        public void SetMailboxOofSettings([FromBody]SetMailboxOofSettingsArgs body)
        {
            this._service.SetMailboxOofSettings(body.itemId, body.identity, body.settings);
        }

        [Route("GetDistributionGroupMailFlow/{itemId}")]
        [HttpPost]

        public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, [FromBody]string identity)
        {
            return this._service.GetDistributionGroupMailFlow(itemId, identity);
        }

        [FromBody]
        public class SetDistributionGroupMailFlowArgs
        {
            public int itemId;
            public string identity { get; set; }
            public ExchangeOnlineDistributionGroupMailFlow mailFlow;
        }

        [Route("SetDistributionGroupMailFlow")]
        [HttpPost]

        public void SetDistributionGroupMailFlow([FromBody]SetDistributionGroupMailFlowArgs body)
        {
            this._service.SetDistributionGroupMailFlow(body.itemId, body.identity, body.mailFlow);
        }

        [HttpPost, Route("GetAccountIdByEoIdentity/{itemId}")]

        public int GetAccountIdByEoIdentity(int itemId, [FromBody]string identity)
        {
            return this._service.GetAccountIdByEoIdentity(itemId, identity);
        }

        [Route("GetAccount/{itemId}")]
        [HttpPost]

        public ExchangeOnlineAccount GetAccount(int itemId, [FromBody]string identity)
        {
            return this._service.GetAccount(itemId, identity);
        }

        [FromBody]
        public class GetMailContactsPagedArgs
        {
            public int itemId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetMailContactsPaged")]
        [HttpPost]

        public ExchangeOnlineContactsPaged GetMailContactsPaged([FromBody]GetMailContactsPagedArgs body)
        {
            return this._service.GetMailContactsPaged(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("RemoveContact/{itemId}")]
        [HttpDelete]

        public void RemoveContact(int itemId, [FromBody]string identity)
        {
            this._service.RemoveContact(itemId, identity);
        }

        [Route("CreateContact/{itemId}")]
        [HttpPost]

        public void CreateContact(int itemId, [FromBody]ExchangeOnlineCreateContact newContact)
        {
            this._service.CreateContact(itemId, newContact);
        }

        [Route("GetContact/{itemId}")]
        [HttpPost]

        public ExchangeOnlineContact GetContact(int itemId, [FromBody]string identity)
        {
            return this._service.GetContact(itemId, identity);
        }

        [FromBody]
        public class SetContactArgs
        {
            public int itemId;
            public string identity { get; set; }
            public ExchangeOnlineContact contact;
        }

        [Route("SetContact")]
        [HttpPost]

        public void SetContact([FromBody]SetContactArgs body)
        {
            this._service.SetContact(body.itemId, body.identity, body.contact);
        }

        [Route("GetContactMailFlow/{itemId}")]
        [HttpPost]

        public ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, [FromBody]string identity)
        {
            return this._service.GetContactMailFlow(itemId, identity);
        }

        [FromBody]
        public class SetContactMailFlowArgs
        {
            public int itemId;
            public string identity { get; set; }
            public ExchangeOnlineContactMailFlow flow;
        }

        [Route("SetContactMailFlow")]
        [HttpPost]

        public void SetContactMailFlow([FromBody]SetContactMailFlowArgs body)
        {
            this._service.SetContactMailFlow(body.itemId, body.identity, body.flow);
        }

        [FromBody]
        public class GetRetentionPolicyTagsArgs
        {
            public int itemId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetRetentionPolicyTags")]
        [HttpPost]

        public ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags([FromBody]GetRetentionPolicyTagsArgs body)
        {
            return this._service.GetRetentionPolicyTags(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetRetentionPolicyTag/{itemId}")]
        [HttpPost]

        public ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, [FromBody]string identity)
        {
            return this._service.GetRetentionPolicyTag(itemId, identity);
        }

        [Route("CreateRetentionPolicyTag/{itemId}")]
        [HttpPost]

        public ResultObject CreateRetentionPolicyTag(int itemId, [FromBody]ExchangeOnlineRetentionPolicyTag tag)
        {
            return this._service.CreateRetentionPolicyTag(itemId, tag);
        }

        [Route("UpdateRetentionPolicyTag/{itemId}")]
        [HttpPatch]

        public ResultObject UpdateRetentionPolicyTag(int itemId, [FromBody]ExchangeOnlineRetentionPolicyTag tag)
        {
            return this._service.UpdateRetentionPolicyTag(itemId, tag);
        }

        [Route("RemoveRetentionPolicyTag/{itemId}")]
        [HttpDelete]

        public void RemoveRetentionPolicyTag(int itemId, [FromBody]string identity)
        {
            this._service.RemoveRetentionPolicyTag(itemId, identity);
        }

        [FromBody]
        public class GetRetentionPoliciesArgs
        {
            public int itemId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetRetentionPolicies")]
        [HttpPost]

        public ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies([FromBody]GetRetentionPoliciesArgs body)
        {
            return this._service.GetRetentionPolicies(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetRetentionPolicy/{itemId}")]
        [HttpPost]

        public ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, [FromBody]string identity)
        {
            return this._service.GetRetentionPolicy(itemId, identity);
        }

        [Route("CreateRetentionPolicy/{itemId}")]
        [HttpPost]

        public void CreateRetentionPolicy(int itemId, [FromBody]ExchangeOnlineRetentionPolicy policy)
        {
            this._service.CreateRetentionPolicy(itemId, policy);
        }

        [Route("UpdateRetentionPolicy/{itemId}")]
        [HttpPatch]

        public void UpdateRetentionPolicy(int itemId, [FromBody]ExchangeOnlineRetentionPolicy policy)
        {
            this._service.UpdateRetentionPolicy(itemId, policy);
        }

        [Route("RemoveRetentionPolicy/{itemId}")]
        [HttpDelete]

        public void RemoveRetentionPolicy(int itemId, [FromBody]string identity)
        {
            this._service.RemoveRetentionPolicy(itemId, identity);
        }

        [HttpGet, Route("GetTransportConfig/{itemId}")]

        public ExchangeOnlineTransportConfig GetTransportConfig(int itemId)
        {
            return this._service.GetTransportConfig(itemId);
        }

        [Route("SetAlternateJournalingAddress/{itemId}")]
        [HttpPatch]

        public void SetAlternateJournalingAddress(int itemId, [FromBody]ExchangeOnlineAccount account)
        {
            this._service.SetAlternateJournalingAddress(itemId, account);
        }

        [FromBody]
        public class GetJournalingRulesPagedArgs
        {
            public int itemId;
            public string filterColumn { get; set; }
            public string filterValue { get; set; }
            public string sortColumn { get; set; }
            public int startRow;
            public int maximumRows;
        }

        [Route("GetJournalingRulesPaged")]
        [HttpPost]

        public ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged([FromBody]GetJournalingRulesPagedArgs body)
        {
            return this._service.GetJournalingRulesPaged(body.itemId, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetJournalingRules/{itemId}")]
        [HttpGet]

        public List<ExchangeOnlineJournalingRule> GetJournalingRules(int itemId)
        {
            return this._service.GetJournalingRules(itemId);
        }

        [HttpPost, Route("GetJournalingRule/{itemId}")]

        public ExchangeOnlineJournalingRule GetJournalingRule(int itemId, [FromBody]string identity)
        {
            return this._service.GetJournalingRule(itemId, identity);
        }

        [FromBody]
        public class CreateExchangeOnlineMailboxArgs
        {
            public int itemId;
            public string mailboxName { get; set; }
            public string password { get; set; }
            public ExchangeOnlineMailboxGeneral generalInfo;
        }

        [HttpPost, Route("CreateExchangeOnlineMailbox")]

        public ResultObject CreateExchangeOnlineMailbox([FromBody]CreateExchangeOnlineMailboxArgs body)
        {
            return this._service.CreateExchangeOnlineMailbox(body.itemId, body.mailboxName, body.password, body.generalInfo);
        }

        [Route("CreateJournalingRule/{itemId}")]
        [HttpPost]

        public void CreateJournalingRule(int itemId, [FromBody]ExchangeOnlineJournalingRule rule)
        {
            this._service.CreateJournalingRule(itemId, rule);
        }

        [HttpPost, Route("CreateJournalingRuleContact/{itemId}")]

        public void CreateJournalingRuleContact(int itemId, [FromBody]ExchangeOnlineJournalingRuleContact contact)
        {
            this._service.CreateJournalingRuleContact(itemId, contact);
        }

        [HttpGet, Route("GetOutboundConnectorList/{itemId}")]

        public List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(int itemId)
        {
            return this._service.GetOutboundConnectorList(itemId);
        }

        [Route("GetOutboundConnector/{itemId}")]
        [HttpPost]

        public ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, [FromBody]string identity)
        {
            return this._service.GetOutboundConnector(itemId, identity);
        }

        [Route("SetOutboundConnector/{itemId}")]
        [HttpPatch]

        public void SetOutboundConnector(int itemId, [FromBody]ExchangeOnlineOutboundConnector connector)
        {
            this._service.SetOutboundConnector(itemId, connector);
        }

        [FromBody]
        public class UpdateJournalingRuleArgs
        {
            public int itemId;
            public string identity { get; set; }
            public ExchangeOnlineJournalingRule rule;
        }

        [Route("UpdateJournalingRule")]
        [HttpPost]

        public void UpdateJournalingRule([FromBody]UpdateJournalingRuleArgs body)
        {
            this._service.UpdateJournalingRule(body.itemId, body.identity, body.rule);
        }

        [HttpDelete, Route("RemoveJournalingRule/{itemId}")]

        public void RemoveJournalingRule(int itemId, [FromBody]string identity)
        {
            this._service.RemoveJournalingRule(itemId, identity);
        }

        [HttpPost, Route("GetMailboxStatistics/{itemId}")]

        public ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, [FromBody]string identity)
        {
            return this._service.GetMailboxStatistics(itemId, identity);
        }

        [Route("SetMailboxSignature/{accountId}/{emailSignatureId}/{itemId}")]
        [HttpPatch]

        public void SetMailboxSignature(int accountId, int emailSignatureId, int itemId)
        {
            this._service.SetMailboxSignature(accountId, emailSignatureId, itemId);
        }

        [HttpGet, Route("GetMobileDevices/{itemId}/{accountName}")]

        public ExchangeOnlineMobileDevice[] GetMobileDevices(int itemId, string accountName)
        {
            return this._service.GetMobileDevices(itemId, accountName);
        }

        [Route("GetMobileDevice/{itemId}/{deviceId}")]
        [HttpGet]

        public ExchangeOnlineMobileDevice GetMobileDevice(int itemId, string deviceId)
        {
            return this._service.GetMobileDevice(itemId, deviceId);
        }

        [HttpGet, Route("WipeDataFromDevice/{itemId}/{deviceId}")]

        public void WipeDataFromDevice(int itemId, string deviceId)
        {
            this._service.WipeDataFromDevice(itemId, deviceId);
        }

        [HttpGet, Route("CancelRemoteWipeRequest/{itemId}/{deviceId}")]

        public void CancelRemoteWipeRequest(int itemId, string deviceId)
        {
            this._service.CancelRemoteWipeRequest(itemId, deviceId);
        }

        [Route("RemoveDevice/{itemId}/{deviceId}")]
        [HttpDelete]

        public void RemoveDevice(int itemId, string deviceId)
        {
            this._service.RemoveDevice(itemId, deviceId);
        }

        [HttpGet, Route("CalculateExchangeOnlineOrganizationDiskspace/{itemId}")]

        public int CalculateExchangeOnlineOrganizationDiskspace(int itemId)
        {
            return this._service.CalculateExchangeOnlineOrganizationDiskspace(itemId);
        }
    }
}
