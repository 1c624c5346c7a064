namespace TalleRex.EnterpriseServer.WebServices
{
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Web.Http;
    using TalleRex.Core;
    using TalleRex.Core.Web;
    using TalleRex.EnterpriseServer.Base.HostedSolution;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.EmailSecurity;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.ResultObjects;

    [ToolboxItem(false)]
    [RoutePrefix("esExchangeServer")]
    [SecurityPolicy("ServerPolicy")]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [DebuggerStepThrough]
    [DesignerCategory("")]
    public class esExchangeServerController : ApiController
    {
        private esExchangeServer _service = new esExchangeServer();

        [HttpPatch]
        [Route("UpdateDynamicDistributionGroup/{itemId}")]
        public bool UpdateDynamicDistributionGroup(int itemId, [FromBody] ExchangeDynamicDistributionGroup group)
        {
            return _service.UpdateDynamicDistributionGroup(itemId, group);
        }

        [HttpPost]
        [Route("GetDynamicDistributionGroup/{itemId}")]
        public ExchangeDynamicDistributionGroup GetDynamicDistributionGroup(int itemId, [FromBody] string identity)
        {
            return _service.GetDynamicDistributionGroup(itemId, identity);
        }

        [HttpDelete]
        [Route("RemoveDynamicDistributionGroup/{itemId}")]
        public bool RemoveDynamicDistributionGroup(int itemId, [FromBody] string identity)
        {
            return _service.RemoveDynamicDistributionGroup(itemId, identity);
        }

        [HttpPost]
        [Route("GetDynamicDistributionGroupMailTip/{itemId}")]
        public ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, [FromBody] string identity)
        {
            return _service.GetDynamicDistributionGroupMailTip(itemId, identity);
        }

        [Route("UpdateDynamicDistributionGroupMailTip/{itemId}")]
        [HttpPatch]
        public bool UpdateDynamicDistributionGroupMailTip(int itemId, [FromBody] ExchangeDynamicDistributionGroupMailTip group)
        {
            return _service.UpdateDynamicDistributionGroupMailTip(itemId, group);
        }

        [Route("GetDynamicDistributionGroupDeliveryManagement/{itemId}")]
        [HttpPost]
        public ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(int itemId, [FromBody] string identity)
        {
            return _service.GetDynamicDistributionGroupDeliveryManagement(itemId, identity);
        }

        [HttpPatch]
        [Route("UpdateDynamicDistributionGroupDeliveryManagement/{itemId}")]
        public bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId, [FromBody] ExchangeDynamicDistributionGroupDeliveryManagement group)
        {
            return _service.UpdateDynamicDistributionGroupDeliveryManagement(itemId, group);
        }

        [HttpPost]
        [Route("GetDynamicDistributionGroupDelegation/{itemId}")]
        public ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId, [FromBody] string identity)
        {
            return _service.GetDynamicDistributionGroupDelegation(itemId, identity);
        }

        [Route("UpdateDynamicDistributionGroupDelegation/{itemId}")]
        [HttpPatch]
        public bool UpdateDynamicDistributionGroupDelegation(int itemId, [FromBody] ExchangeDynamicDistributionGroupDelegation group)
        {
            return _service.UpdateDynamicDistributionGroupDelegation(itemId, group);
        }

        [HttpPost]
        [Route("GetDynamicDistributionGroupMessageApproval/{itemId}")]
        public ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(int itemId, [FromBody] string identity)
        {
            return _service.GetDynamicDistributionGroupMessageApproval(itemId, identity);
        }

        [Route("UpdateDynamicDistributionGroupMessageApproval/{itemId}")]
        [HttpPatch]
        public bool UpdateDynamicDistributionGroupMessageApproval(int itemId, [FromBody] ExchangeDynamicDistributionGroupMessageApproval group)
        {
            return _service.UpdateDynamicDistributionGroupMessageApproval(itemId, group);
        }

        [HttpPost]
        [Route("GetDynamicDistributionGroupEmailOptions/{itemId}")]
        public ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(int itemId, [FromBody] string identity)
        {
            return _service.GetDynamicDistributionGroupEmailOptions(itemId, identity);
        }

        [Route("UpdateDynamicDistributionGroupEmailOptions/{itemId}")]
        [HttpPatch]
        public bool UpdateDynamicDistributionGroupEmailOptions(int itemId, [FromBody] ExchangeDynamicDistributionGroupEmailOptions group)
        {
            return _service.UpdateDynamicDistributionGroupEmailOptions(itemId, group);
        }

        [HttpGet]
        [Route("GetTransportRulesMinMaxPriority/{itemId}/{isO365}")]
        public ExchangeTransportRuleMinMaxPriorityModel GetTransportRulesMinMaxPriority(int itemId, bool isO365)
        {
            return _service.GetTransportRulesMinMaxPriority(itemId, isO365);
        }

        [HttpGet]
        [Route("GetTransportRules/{itemId}/{getOnlyBasicInfo?}")]
        public List<ExchangeTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true)
        {
            return _service.GetTransportRules(itemId, getOnlyBasicInfo);
        }

        [HttpPost]
        [Route("GetTransportRule/{itemId}/{getOnlyBasicInfo?}")]
        public ExchangeTransportRule GetTransportRule(int itemId, [FromBody] string identity, bool getOnlyBasicInfo = false)
        {
            return _service.GetTransportRule(itemId, identity, getOnlyBasicInfo);
        }

        [Route("CreateTransportRule/{itemId}")]
        [HttpPost]
        public string CreateTransportRule(int itemId, [FromBody] ExchangeTransportRule rule)
        {
            return _service.CreateTransportRule(itemId, rule);
        }

        [Route("UpdateTransportRule/{itemId}")]
        [HttpPatch]
        public bool UpdateTransportRule(int itemId, [FromBody] ExchangeTransportRule rule)
        {
            return _service.UpdateTransportRule(itemId, rule);
        }

        [Route("RemoveTransportRule/{itemId}")]
        [HttpDelete]
        public bool RemoveTransportRule(int itemId, [FromBody] string identity)
        {
            return _service.RemoveTransportRule(itemId, identity);
        }

        [HttpPost]
        [Route("EnableTransportRule/{itemId}")]
        public bool EnableTransportRule(int itemId, [FromBody] string identity)
        {
            return _service.EnableTransportRule(itemId, identity);
        }

        [HttpPost]
        [Route("DisableTransportRule/{itemId}")]
        public bool DisableTransportRule(int itemId, [FromBody] string identity)
        {
            return _service.DisableTransportRule(itemId, identity);
        }

        [HttpPost]
        [Route("MoveTransportRule/{itemId}/{moveDown}")]
        public bool MoveTransportRule(int itemId, [FromBody] string identity, bool moveDown)
        {
            return _service.MoveTransportRule(itemId, identity, moveDown);
        }

        [HttpGet]
        [Route("GetRMSTemplate/{itemId}")]
        public List<ExchangeRMSTemplate> GetRMSTemplate(int itemId)
        {
            return _service.GetRMSTemplate(itemId);
        }

        [HttpGet]
        [Route("GetOMEConfiguration/{itemId}")]
        public List<ExchangeOMEConfiguration> GetOMEConfiguration(int itemId)
        {
            return _service.GetOMEConfiguration(itemId);
        }

        [Route("GetDataClassification/{itemId}")]
        [HttpGet]
        public List<ExchangeDataClassification> GetDataClassification(int itemId)
        {
            return _service.GetDataClassification(itemId);
        }

        [Route("GetOutboundConnector/{itemId}")]
        [HttpGet]
        public List<ExchangeOutboundConnector> GetOutboundConnector(int itemId)
        {
            return _service.GetOutboundConnector(itemId);
        }

        [HttpPost]
        [Route("SetEmailSecurity")]
        public int SetEmailSecurity([FromBody] SetEmailSecurityArgs body)
        {
            return _service.SetEmailSecurity(body.itemId, body.accountId, body.security, body.restoreDailyJournalEmailState);
        }

        [Route("IsEmailSecurityEnabled/{itemId}/{accountId}")]
        [HttpGet]
        public bool IsEmailSecurityEnabled(int itemId, int accountId)
        {
            return _service.IsEmailSecurityEnabled(itemId, accountId);
        }

        [HttpGet]
        [Route("EnableDailyJournalEmail/{itemId}/{accountId}/{frequency}")]
        public int EnableDailyJournalEmail(int itemId, int accountId, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
        {
            return _service.EnableDailyJournalEmail(itemId, accountId, frequency);
        }

        [Route("DisableDailyJournalEmail/{itemId}/{accountId}")]
        [HttpGet]
        public int DisableDailyJournalEmail(int itemId, int accountId)
        {
            return _service.DisableDailyJournalEmail(itemId, accountId);
        }

        [Route("IsDailyJournalEmailEnabled/{itemId}/{accountId}/{dbCheckOnly?}")]
        [HttpGet]
        public bool IsDailyJournalEmailEnabled(int itemId, int accountId, bool dbCheckOnly = false)
        {
            return _service.IsDailyJournalEmailEnabled(itemId, accountId, dbCheckOnly);
        }

        [Route("GetRecipientProtectionReport/{itemId}/{accountId}")]
        [HttpGet]
        public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, int accountId)
        {
            return _service.GetRecipientProtectionReport(itemId, accountId);
        }

        [Route("GetDistributionListPermissions/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Read)]
        [HttpGet]
        public ExchangeDistributionListResult GetDistributionListPermissions(int itemId, int accountId)
        {
            return _service.GetDistributionListPermissions(itemId, accountId);
        }

        [Route("GetDistributionListsByMember/{itemId}/{accountId}")]
        [HttpGet]
        public ExchangeAccount[] GetDistributionListsByMember(int itemId, int accountId)
        {
            return _service.GetDistributionListsByMember(itemId, accountId);
        }

        [HttpPost]
        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Write)]
        [Route("AddDistributionListMember/{itemId}/{distributionListName}/{memberId}")]
        public int AddDistributionListMember(int itemId, string distributionListName, int memberId)
        {
            return _service.AddDistributionListMember(itemId, distributionListName, memberId);
        }

        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Write)]
        [HttpDelete]
        [Route("DeleteDistributionListMember/{itemId}/{distributionListName}/{memberId}")]
        public int DeleteDistributionListMember(int itemId, string distributionListName, int memberId)
        {
            return _service.DeleteDistributionListMember(itemId, distributionListName, memberId);
        }

        [Route("GetMobileDevices/{itemId}/{accountId}")]
        [HttpGet]
        public ExchangeMobileDevice[] GetMobileDevices(int itemId, int accountId)
        {
            return _service.GetMobileDevices(itemId, accountId);
        }

        [HttpGet]
        [Route("GetMobileDevice/{itemId}/{deviceId}")]
        public ExchangeMobileDevice GetMobileDevice(int itemId, string deviceId)
        {
            return _service.GetMobileDevice(itemId, deviceId);
        }

        [Route("WipeDataFromDevice/{itemId}/{deviceId}")]
        [HttpGet]
        public void WipeDataFromDevice(int itemId, string deviceId)
        {
            _service.WipeDataFromDevice(itemId, deviceId);
        }

        [Route("CancelRemoteWipeRequest/{itemId}/{deviceId}")]
        [HttpGet]
        public void CancelRemoteWipeRequest(int itemId, string deviceId)
        {
            _service.CancelRemoteWipeRequest(itemId, deviceId);
        }

        [HttpDelete]
        [Route("RemoveDevice/{itemId}/{deviceId}")]
        public void RemoveDevice(int itemId, string deviceId)
        {
            _service.RemoveDevice(itemId, deviceId);
        }

        [Route("GetExchangeMailboxPlans/{itemId}/{archiving}")]
        [HttpGet]
        public List<ExchangeMailboxPlan> GetExchangeMailboxPlans(int itemId, bool archiving)
        {
            return _service.GetExchangeMailboxPlans(itemId, archiving);
        }

        [HttpGet]
        [Route("GetExchangeMailboxPlan/{itemId}/{mailboxPlanId}")]
        public ExchangeMailboxPlan GetExchangeMailboxPlan(int itemId, int mailboxPlanId)
        {
            return _service.GetExchangeMailboxPlan(itemId, mailboxPlanId);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxplans", RoleAccessType.Create)]
        [Route("AddExchangeMailboxPlan/{itemId}")]
        [HttpPost]
        public int AddExchangeMailboxPlan(int itemId, [FromBody] ExchangeMailboxPlan mailboxPlan)
        {
            return _service.AddExchangeMailboxPlan(itemId, mailboxPlan);
        }

        [HttpPatch]
        [Route("UpdateExchangeMailboxPlan/{itemId}")]
        [MethodAccess("SpaceExchangeServer", "mailboxplans", RoleAccessType.Write)]
        public int UpdateExchangeMailboxPlan(int itemId, [FromBody] ExchangeMailboxPlan mailboxPlan)
        {
            return _service.UpdateExchangeMailboxPlan(itemId, mailboxPlan);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxplans", RoleAccessType.Delete)]
        [HttpDelete]
        [Route("DeleteExchangeMailboxPlan/{itemId}/{mailboxPlanId}")]
        public int DeleteExchangeMailboxPlan(int itemId, int mailboxPlanId)
        {
            return _service.DeleteExchangeMailboxPlan(itemId, mailboxPlanId);
        }

        [MethodAccess("SpaceExchangeServer", "retentionpolicy", RoleAccessType.Write)]
        [HttpPost]
        [Route("AddExchangeRetentionPolicy/{itemId}")]
        public int AddExchangeRetentionPolicy(int itemId, [FromBody] ExchangeMailboxPlan mailboxPlan)
        {
            return _service.AddExchangeRetentionPolicy(itemId, mailboxPlan);
        }

        [MethodAccess("SpaceExchangeServer", "retentionpolicy", RoleAccessType.Write)]
        [Route("UpdateExchangeRetentionPolicy/{itemId}")]
        [HttpPatch]
        public int UpdateExchangeRetentionPolicy(int itemId, [FromBody] ExchangeMailboxPlan mailboxPlan)
        {
            return _service.UpdateExchangeRetentionPolicy(itemId, mailboxPlan);
        }

        [Route("DeleteExchangeRetentionPolicy/{itemId}/{mailboxPlanId}")]
        [HttpDelete]
        [MethodAccess("SpaceExchangeServer", "retentionpolicy", RoleAccessType.Delete)]
        public int DeleteExchangeRetentionPolicy(int itemId, int mailboxPlanId)
        {
            return _service.DeleteExchangeRetentionPolicy(itemId, mailboxPlanId);
        }

        [Route("SetOrganizationDefaultExchangeMailboxPlan/{itemId}/{mailboxPlanId}")]
        [HttpPatch]
        public void SetOrganizationDefaultExchangeMailboxPlan(int itemId, int mailboxPlanId)
        {
            _service.SetOrganizationDefaultExchangeMailboxPlan(itemId, mailboxPlanId);
        }

        [HttpGet]
        [Route("RestampMailboxes/{sourceMailboxPlanId}/{destinationMailboxPlanId}")]
        public void RestampMailboxes(int sourceMailboxPlanId, int destinationMailboxPlanId)
        {
            _service.RestampMailboxes(sourceMailboxPlanId, destinationMailboxPlanId);
        }

        [HttpGet]
        [Route("GetExchangeMailboxRules/{itemId}")]
        public List<ExchangeMailboxRule> GetExchangeMailboxRules(int? itemId)
        {
            return _service.GetExchangeMailboxRules(itemId);
        }

        [HttpGet]
        [Route("GetExchangeMailboxGlobalRulesCount")]
        public int GetExchangeMailboxGlobalRulesCount()
        {
            return _service.GetExchangeMailboxGlobalRulesCount();
        }

        [Route("GetExchangeMailboxOrgRulesCount/{itemId}")]
        [HttpGet]
        public int GetExchangeMailboxOrgRulesCount(int? itemId)
        {
            return _service.GetExchangeMailboxOrgRulesCount(itemId);
        }

        [HttpGet]
        [Route("GetExchangeMailboxAssociatedRules/{accountId}")]
        public List<ExchangeMailboxRuleInstance> GetExchangeMailboxAssociatedRules(int accountId)
        {
            return _service.GetExchangeMailboxAssociatedRules(accountId);
        }

        [HttpPost]
        [Route("AssociateExchangeMailboxRules/{accountId}")]
        public int AssociateExchangeMailboxRules(int accountId, [FromBody] int[] ruleIds)
        {
            return _service.AssociateExchangeMailboxRules(accountId, ruleIds);
        }

        [HttpPost]
        [Route("DissociateExchangeMailboxRules/{accountId}")]
        public int DissociateExchangeMailboxRules(int accountId, [FromBody] string[] ruleIdenities)
        {
            return _service.DissociateExchangeMailboxRules(accountId, ruleIdenities);
        }

        [HttpGet]
        [Route("GetExchangeMailboxRule/{mailboxRuleId}")]
        public ExchangeMailboxRule GetExchangeMailboxRule(int mailboxRuleId)
        {
            return _service.GetExchangeMailboxRule(mailboxRuleId);
        }

        [Route("GetExchangeMailboxRuleInstance/{accountId}")]
        [HttpPost]
        public ExchangeMailboxRule GetExchangeMailboxRuleInstance(int accountId, [FromBody] string identity)
        {
            return _service.GetExchangeMailboxRuleInstance(accountId, identity);
        }

        [HttpPost]
        [Route("CreateExchangeMailboxRuleInstance/{accountId}")]
        public int CreateExchangeMailboxRuleInstance([FromBody] ExchangeMailboxRule mailboxRule, int accountId)
        {
            return _service.CreateExchangeMailboxRuleInstance(mailboxRule, accountId);
        }

        [Route("UpdateExchangeMailboxRuleInstance")]
        [HttpPost]
        public int UpdateExchangeMailboxRuleInstance([FromBody] UpdateExchangeMailboxRuleInstanceArgs body)
        {
            return _service.UpdateExchangeMailboxRuleInstance(body.mailboxRule, body.accountId, body.identity);
        }

        [Route("AddExchangeMailboxRule")]
        [HttpPost]
        [MethodAccess("SpaceExchangeServer", "mailboxRules", RoleAccessType.Create)]
        public int AddExchangeMailboxRule([FromBody] ExchangeMailboxRule mailboxRule)
        {
            return _service.AddExchangeMailboxRule(mailboxRule);
        }

        [Route("UpdateExchangeMailboxRule")]
        [HttpPatch]
        [MethodAccess("SpaceExchangeServer", "mailboxRules", RoleAccessType.Write)]
        public int UpdateExchangeMailboxRule([FromBody] ExchangeMailboxRule mailboxRule)
        {
            return _service.UpdateExchangeMailboxRule(mailboxRule);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxRules", RoleAccessType.Delete)]
        [HttpDelete]
        [Route("DeleteExchangeMailboxRule/{mailboxRuleId}")]
        public int DeleteExchangeMailboxRule(int mailboxRuleId)
        {
            return _service.DeleteExchangeMailboxRule(mailboxRuleId);
        }

        [HttpPost]
        [Route("MoveExchangeMailboxRule/{accountId}/{moveUp}")]
        public int MoveExchangeMailboxRule(int accountId, [FromBody] string identity, bool moveUp)
        {
            return _service.MoveExchangeMailboxRule(accountId, identity, moveUp);
        }

        [Route("GetMessageClassification/{itemId}")]
        [HttpGet]
        public MailboxrRuleMessageClassification[] GetMessageClassification(int itemId)
        {
            return _service.GetMessageClassification(itemId);
        }

        [HttpGet]
        [Route("GetIsMailboxRuleAutomatic/{itemId}/{mailboxRuleId}")]
        public bool GetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId)
        {
            return _service.GetIsMailboxRuleAutomatic(itemId, mailboxRuleId);
        }

        [Route("SetIsMailboxRuleAutomatic/{itemId}/{mailboxRuleId}/{value}")]
        [HttpPatch]
        public void SetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value)
        {
            _service.SetIsMailboxRuleAutomatic(itemId, mailboxRuleId, value);
        }

        [HttpGet]
        [Route("MailboxRuleApplyToAll/{ruleId}/{itemId}")]
        public void MailboxRuleApplyToAll(int ruleId, int? itemId)
        {
            _service.MailboxRuleApplyToAll(ruleId, itemId);
        }

        [Route("MailboxRuleRemoveFromAll/{ruleId}/{itemId}")]
        [HttpGet]
        public void MailboxRuleRemoveFromAll(int ruleId, int? itemId)
        {
            _service.MailboxRuleRemoveFromAll(ruleId, itemId);
        }

        [Route("EnableMailboxRule/{accountId}")]
        [HttpPost]
        public bool EnableMailboxRule(int accountId, [FromBody] string identity)
        {
            return _service.EnableMailboxRule(accountId, identity);
        }

        [Route("DisableMailboxRule/{accountId}")]
        [HttpPost]
        public bool DisableMailboxRule(int accountId, [FromBody] string identity)
        {
            return _service.DisableMailboxRule(accountId, identity);
        }

        [Route("GetExchangeRetentionPolicyTags/{itemId}")]
        [HttpGet]
        public List<ExchangeRetentionPolicyTag> GetExchangeRetentionPolicyTags(int itemId)
        {
            return _service.GetExchangeRetentionPolicyTags(itemId);
        }

        [MethodAccess("SpaceExchangeServer", "retentionpolicytag", RoleAccessType.Read)]
        [HttpGet]
        [Route("GetExchangeRetentionPolicyTag/{itemId}/{tagId}")]
        public ExchangeRetentionPolicyTag GetExchangeRetentionPolicyTag(int itemId, int tagId)
        {
            return _service.GetExchangeRetentionPolicyTag(itemId, tagId);
        }

        [MethodAccess("SpaceExchangeServer", "retentionpolicytag", RoleAccessType.Create)]
        [HttpPost]
        [Route("AddExchangeRetentionPolicyTag/{itemId}")]
        public IntResult AddExchangeRetentionPolicyTag(int itemId, [FromBody] ExchangeRetentionPolicyTag tag)
        {
            return _service.AddExchangeRetentionPolicyTag(itemId, tag);
        }

        [Route("UpdateExchangeRetentionPolicyTag/{itemId}")]
        [MethodAccess("SpaceExchangeServer", "retentionpolicytag", RoleAccessType.Write)]
        [HttpPatch]
        public ResultObject UpdateExchangeRetentionPolicyTag(int itemId, [FromBody] ExchangeRetentionPolicyTag tag)
        {
            return _service.UpdateExchangeRetentionPolicyTag(itemId, tag);
        }

        [MethodAccess("SpaceExchangeServer", "retentionpolicytag", RoleAccessType.Delete)]
        [HttpDelete]
        [Route("DeleteExchangeRetentionPolicyTag/{itemId}/{tagId}")]
        public ResultObject DeleteExchangeRetentionPolicyTag(int itemId, int tagId)
        {
            return _service.DeleteExchangeRetentionPolicyTag(itemId, tagId);
        }

        [Route("GetExchangeMailboxPlanRetentionPolicyTags/{policyId}")]
        [HttpGet]
        public List<ExchangeMailboxPlanRetentionPolicyTag> GetExchangeMailboxPlanRetentionPolicyTags(int policyId)
        {
            return _service.GetExchangeMailboxPlanRetentionPolicyTags(policyId);
        }

        [Route("AddExchangeMailboxPlanRetentionPolicyTag/{itemId}")]
        [HttpPost]
        public IntResult AddExchangeMailboxPlanRetentionPolicyTag(int itemId, [FromBody] ExchangeMailboxPlanRetentionPolicyTag planTag)
        {
            return _service.AddExchangeMailboxPlanRetentionPolicyTag(itemId, planTag);
        }

        [HttpDelete]
        [Route("DeleteExchangeMailboxPlanRetentionPolicyTag/{itemID}/{policyId}/{planTagId}")]
        public ResultObject DeleteExchangeMailboxPlanRetentionPolicyTag(int itemID, int policyId, int planTagId)
        {
            return _service.DeleteExchangeMailboxPlanRetentionPolicyTag(itemID, policyId, planTagId);
        }

        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Create)]
        [HttpPost]
        [Route("CreatePublicFolder")]
        public int CreatePublicFolder([FromBody] CreatePublicFolderArgs body)
        {
            return _service.CreatePublicFolder(body.itemId, body.parentFolder, body.folderName, body.mailEnabled, body.accountName, body.domain);
        }

        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Delete)]
        [HttpDelete]
        [Route("DeletePublicFolders/{itemId}")]
        public int DeletePublicFolders(int itemId, [FromBody] int[] accountIds)
        {
            return _service.DeletePublicFolders(itemId, accountIds);
        }

        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Delete)]
        [Route("DeletePublicFolder/{itemId}/{accountId}")]
        [HttpDelete]
        public int DeletePublicFolder(int itemId, int accountId)
        {
            return _service.DeletePublicFolder(itemId, accountId);
        }

        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Write)]
        [HttpPost]
        [Route("EnableMailPublicFolder")]
        public int EnableMailPublicFolder([FromBody] EnableMailPublicFolderArgs body)
        {
            return _service.EnableMailPublicFolder(body.itemId, body.accountId, body.name, body.domain);
        }

        [Route("DisableMailPublicFolder/{itemId}/{accountId}")]
        [HttpGet]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Write)]
        public int DisableMailPublicFolder(int itemId, int accountId)
        {
            return _service.DisableMailPublicFolder(itemId, accountId);
        }

        [Route("GetPublicFolderGeneralSettings/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Read)]
        [HttpGet]
        public ExchangePublicFolder GetPublicFolderGeneralSettings(int itemId, int accountId)
        {
            return _service.GetPublicFolderGeneralSettings(itemId, accountId);
        }

        [HttpPost]
        [Route("SetPublicFolderGeneralSettings")]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Write)]
        public int SetPublicFolderGeneralSettings([FromBody] SetPublicFolderGeneralSettingsArgs body)
        {
            return _service.SetPublicFolderGeneralSettings(body.itemId, body.accountId, body.newName, body.hideAddressBook, body.accounts);
        }

        [Route("GetPublicFolderMailFlowSettings/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Read)]
        [HttpGet]
        public ExchangePublicFolder GetPublicFolderMailFlowSettings(int itemId, int accountId)
        {
            return _service.GetPublicFolderMailFlowSettings(itemId, accountId);
        }

        [HttpPost]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Write)]
        [Route("SetPublicFolderMailFlowSettings")]
        public int SetPublicFolderMailFlowSettings([FromBody] SetPublicFolderMailFlowSettingsArgs body)
        {
            return _service.SetPublicFolderMailFlowSettings(body.itemId, body.accountId, body.acceptAccounts, body.rejectAccounts, body.requireSenderAuthentication);
        }

        [Route("GetPublicFolderEmailAddresses/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Read)]
        [HttpGet]
        public ExchangeEmailAddress[] GetPublicFolderEmailAddresses(int itemId, int accountId)
        {
            return _service.GetPublicFolderEmailAddresses(itemId, accountId);
        }

        [Route("AddPublicFolderEmailAddress/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Write)]
        [HttpPost]
        public int AddPublicFolderEmailAddress(int itemId, int accountId, [FromBody] string emailAddress)
        {
            return _service.AddPublicFolderEmailAddress(itemId, accountId, emailAddress);
        }

        [HttpPatch]
        [Route("SetPublicFolderPrimaryEmailAddress/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Write)]
        public int SetPublicFolderPrimaryEmailAddress(int itemId, int accountId, [FromBody] string emailAddress)
        {
            return _service.SetPublicFolderPrimaryEmailAddress(itemId, accountId, emailAddress);
        }

        [Route("DeletePublicFolderEmailAddresses/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Write)]
        [HttpDelete]
        public int DeletePublicFolderEmailAddresses(int itemId, int accountId, [FromBody] string[] emailAddresses)
        {
            return _service.DeletePublicFolderEmailAddresses(itemId, accountId, emailAddresses);
        }

        [Route("SetDefaultPublicFolderMailbox/{itemId}")]
        [HttpPatch]
        [MethodAccess("SpaceExchangeServer", "public_folders", RoleAccessType.Write)]
        public string SetDefaultPublicFolderMailbox(int itemId)
        {
            return _service.SetDefaultPublicFolderMailbox(itemId);
        }

        [MethodAccess("SpaceExchangeServer", "disclaimers", RoleAccessType.Create)]
        [HttpPost]
        [Route("AddExchangeDisclaimer/{itemId}")]
        public int AddExchangeDisclaimer(int itemId, [FromBody] ExchangeDisclaimer disclaimer)
        {
            return _service.AddExchangeDisclaimer(itemId, disclaimer);
        }

        [MethodAccess("SpaceExchangeServer", "disclaimers", RoleAccessType.Write)]
        [Route("UpdateExchangeDisclaimer/{itemId}")]
        [HttpPatch]
        public int UpdateExchangeDisclaimer(int itemId, [FromBody] ExchangeDisclaimer disclaimer)
        {
            return _service.UpdateExchangeDisclaimer(itemId, disclaimer);
        }

        [Route("DeleteExchangeDisclaimer/{itemId}/{exchangeDisclaimerId}")]
        [MethodAccess("SpaceExchangeServer", "disclaimers", RoleAccessType.Delete)]
        [HttpDelete]
        public int DeleteExchangeDisclaimer(int itemId, int exchangeDisclaimerId)
        {
            return _service.DeleteExchangeDisclaimer(itemId, exchangeDisclaimerId);
        }

        [Route("GetExchangeDisclaimer/{itemId}/{exchangeDisclaimerId}")]
        [MethodAccess("SpaceExchangeServer", "disclaimers", RoleAccessType.Read)]
        [HttpGet]
        public ExchangeDisclaimer GetExchangeDisclaimer(int itemId, int exchangeDisclaimerId)
        {
            return _service.GetExchangeDisclaimer(itemId, exchangeDisclaimerId);
        }

        [Route("GetExchangeDisclaimers/{itemId}")]
        [HttpGet]
        public List<ExchangeDisclaimer> GetExchangeDisclaimers(int itemId)
        {
            return _service.GetExchangeDisclaimers(itemId);
        }

        [HttpPatch]
        [Route("SetExchangeAccountDisclaimerId/{itemId}/{AccountID}/{ExchangeDisclaimerId}")]
        public int SetExchangeAccountDisclaimerId(int itemId, int AccountID, int ExchangeDisclaimerId)
        {
            return _service.SetExchangeAccountDisclaimerId(itemId, AccountID, ExchangeDisclaimerId);
        }

        [Route("GetExchangeAccountDisclaimerId/{itemId}/{AccountID}")]
        [HttpGet]
        public int GetExchangeAccountDisclaimerId(int itemId, int AccountID)
        {
            return _service.GetExchangeAccountDisclaimerId(itemId, AccountID);
        }

        [Route("SetPicture/{itemId}/{accountId}")]
        [HttpPatch]
        public ResultObject SetPicture(int itemId, int accountId, [FromBody] byte[] picture)
        {
            return _service.SetPicture(itemId, accountId, picture);
        }

        [Route("GetPicture/{itemId}/{accountId}")]
        [HttpGet]
        public BytesResult GetPicture(int itemId, int accountId)
        {
            return _service.GetPicture(itemId, accountId);
        }

        [HttpGet]
        [Route("GetRouteForDomain/{domainId}")]
        public SenderBasedRoute GetRouteForDomain(int domainId)
        {
            return _service.GetRouteForDomain(domainId);
        }

        [HttpPatch]
        [Route("SetRouteForDomain/{domainId}/{routeId}")]
        public int SetRouteForDomain(int domainId, int routeId)
        {
            return _service.SetRouteForDomain(domainId, routeId);
        }

        [HttpDelete]
        [Route("DeleteRouteFromDomain/{itemId}/{domainId}")]
        public void DeleteRouteFromDomain(int itemId, int domainId)
        {
            _service.DeleteRouteFromDomain(itemId, domainId);
        }

        [HttpGet]
        [Route("IsSbrInstalled/{exchangeServiceId}")]
        public bool IsSbrInstalled(int exchangeServiceId)
        {
            return _service.IsSbrInstalled(exchangeServiceId);
        }

        [HttpPost]
        [Route("InstallSbrDll")]
        public void InstallSbrDll([FromBody] InstallSbrDllArgs body)
        {
            _service.InstallSbrDll(body.exchangeServiceId, body.esUrl, body.apiKey, body.logLevel, body.refreshInterval);
        }

        [Route("UninstallSbrDll/{exchangeServiceId}")]
        [HttpGet]
        public void UninstallSbrDll(int exchangeServiceId)
        {
            _service.UninstallSbrDll(exchangeServiceId);
        }

        [HttpPatch]
        [Route("UpdateSbrsOfEmailRoute/{packageId}/{routeId}")]
        public void UpdateSbrsOfEmailRoute(int packageId, int routeId)
        {
            _service.UpdateSbrsOfEmailRoute(packageId, routeId);
        }

        [HttpGet]
        [Route("GetExternalLoginIdentity/{type}/{accountId}")]
        public string GetExternalLoginIdentity(ExternalLoginType type, int accountId)
        {
            return _service.GetExternalLoginIdentity(type, accountId);
        }

        [HttpPost]
        [Route("AssociateExternalLogin/{type}/{accountId}")]
        public void AssociateExternalLogin(ExternalLoginType type, int accountId, [FromBody] string identity)
        {
            _service.AssociateExternalLogin(type, accountId, identity);
        }

        [HttpGet]
        [Route("DissociateExternalLogin/{type}/{accountId}")]
        public void DissociateExternalLogin(ExternalLoginType type, int accountId)
        {
            _service.DissociateExternalLogin(type, accountId);
        }

        [Route("GetExchangeAccountByExternalIdentity/{type}")]
        [HttpPost]
        public FullExchangeAccount GetExchangeAccountByExternalIdentity(ExternalLoginType type, [FromBody] string identity)
        {
            return _service.GetExchangeAccountByExternalIdentity(type, identity);
        }

        [Route("CheckRecipientExist/{itemId}")]
        [HttpPost]
        public bool CheckRecipientExist(int itemId, [FromBody] string identity)
        {
            return _service.CheckRecipientExist(itemId, identity);
        }

        [Route("GetDynamicDistributionGroups/{itemId}")]
        [HttpGet]
        public List<ExchangeDynamicDistributionGroup> GetDynamicDistributionGroups(int itemId)
        {
            return _service.GetDynamicDistributionGroups(itemId);
        }

        [Route("CreateDynamicDistributionGroup/{itemId}")]
        [HttpPost]
        public string CreateDynamicDistributionGroup(int itemId, [FromBody] ExchangeDynamicDistributionGroup group)
        {
            return _service.CreateDynamicDistributionGroup(itemId, group);
        }

        [Route("GetRawExchangeOrganizationsPaged")]
        [HttpPost]
        public DataSet GetRawExchangeOrganizationsPaged([FromBody] GetRawExchangeOrganizationsPagedArgs body)
        {
            return _service.GetRawExchangeOrganizationsPaged(body.packageId, body.recursive, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetExchangeOrganizationsPaged")]
        [HttpPost]
        public OrganizationsPaged GetExchangeOrganizationsPaged([FromBody] GetExchangeOrganizationsPagedArgs body)
        {
            return _service.GetExchangeOrganizationsPaged(body.packageId, body.recursive, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows);
        }

        [Route("GetExchangeOrganizations/{packageId}/{recursive}")]
        [HttpGet]
        public List<Organization> GetExchangeOrganizations(int packageId, bool recursive)
        {
            return _service.GetExchangeOrganizations(packageId, recursive);
        }

        [HttpGet]
        [Route("GetOrganization/{itemId}")]
        public Organization GetOrganization(int itemId)
        {
            return _service.GetOrganization(itemId);
        }

        [HttpPost]
        [Route("GetOrganizationByLogin")]
        public Organization GetOrganizationByLogin([FromBody] string login)
        {
            return _service.GetOrganizationByLogin(login);
        }

        [HttpGet]
        [Route("GetOrganizationByDeviceGuid/{deviceGuid}")]
        public Organization GetOrganizationByDeviceGuid(System.Guid deviceGuid)
        {
            return _service.GetOrganizationByDeviceGuid(deviceGuid);
        }

        [Route("GetOrganizationStatistics/{itemId}")]
        [HttpGet]
        public OrganizationStatistics GetOrganizationStatistics(int itemId)
        {
            return _service.GetOrganizationStatistics(itemId);
        }

        [Route("GetOrganizationStatisticsByOrganization/{itemId}")]
        [HttpGet]
        public OrganizationStatistics GetOrganizationStatisticsByOrganization(int itemId)
        {
            return _service.GetOrganizationStatisticsByOrganization(itemId);
        }

        [HttpDelete]
        [Route("DeleteOrganization/{itemId}")]
        public int DeleteOrganization(int itemId)
        {
            return _service.DeleteOrganization(itemId);
        }

        [Route("GetOrganizationStorageLimits/{itemId}")]
        [HttpGet]
        public Organization GetOrganizationStorageLimits(int itemId)
        {
            return _service.GetOrganizationStorageLimits(itemId);
        }

        [Route("SetOrganizationStorageLimits")]
        [HttpPost]
        public int SetOrganizationStorageLimits([FromBody] SetOrganizationStorageLimitsArgs body)
        {
            return _service.SetOrganizationStorageLimits(body.itemId, body.issueWarningKB, body.prohibitSendKB, body.prohibitSendReceiveKB, body.keepDeletedItemsDays, body.applyToMailboxes);
        }

        [HttpGet]
        [Route("GetMailboxesStatistics/{itemId}")]
        public ExchangeItemStatistics[] GetMailboxesStatistics(int itemId)
        {
            return _service.GetMailboxesStatistics(itemId);
        }

        [HttpGet]
        [Route("GetMailboxStatistics/{itemId}/{accountId}")]
        public ExchangeMailboxStatistics GetMailboxStatistics(int itemId, int accountId)
        {
            return _service.GetMailboxStatistics(itemId, accountId);
        }

        [Route("CalculateOrganizationDiskspace/{itemId}")]
        [HttpGet]
        public int CalculateOrganizationDiskspace(int itemId)
        {
            return _service.CalculateOrganizationDiskspace(itemId);
        }

        [MethodAccess("SpaceExchangeServer", "activesync_policy", RoleAccessType.Read)]
        [Route("GetActiveSyncPolicy/{itemId}")]
        [HttpGet]
        public ExchangeActiveSyncPolicy GetActiveSyncPolicy(int itemId)
        {
            return _service.GetActiveSyncPolicy(itemId);
        }

        [MethodAccess("SpaceExchangeServer", "activesync_policy", RoleAccessType.Write)]
        [Route("SetActiveSyncPolicy")]
        [HttpPost]
        public int SetActiveSyncPolicy([FromBody] SetActiveSyncPolicyArgs body)
        {
            return _service.SetActiveSyncPolicy(body.itemId, body.allowNonProvisionableDevices, body.attachmentsEnabled, body.maxAttachmentSizeKB, body.uncAccessEnabled, body.wssAccessEnabled, body.devicePasswordEnabled, body.alphanumericPasswordRequired, body.passwordRecoveryEnabled, body.deviceEncryptionEnabled, body.allowSimplePassword, body.maxPasswordFailedAttempts, body.minPasswordLength, body.inactivityLockMin, body.passwordExpirationDays, body.passwordHistory, body.refreshInteval);
        }

        [HttpGet]
        [Route("GetAllExchangeOrganizations")]
        public List<ExchangeOrganizationExt> GetAllExchangeOrganizations()
        {
            return _service.GetAllExchangeOrganizations();
        }

        [HttpPost]
        [Route("AddAcceptedDomain/{itemId}/{domainId}")]
        [MethodAccess("SpaceExchangeServer", "domains", RoleAccessType.Write)]
        public int AddAcceptedDomain(int itemId, int domainId)
        {
            return _service.AddAcceptedDomain(itemId, domainId);
        }

        [Route("GetAutodiscoverRedirectServerFqdn/{itemId}")]
        [HttpGet]
        public string GetAutodiscoverRedirectServerFqdn(int itemId)
        {
            return _service.GetAutodiscoverRedirectServerFqdn(itemId);
        }

        [HttpGet]
        [Route("GetServerInfo/{itemId}")]
        public ServerInfo GetServerInfo(int itemId)
        {
            return _service.GetServerInfo(itemId);
        }

        [MethodAccess("SpaceExchangeServer", "domains", RoleAccessType.Delete)]
        [Route("DeleteAuthoritativeDomain/{itemId}/{domainId}")]
        [HttpDelete]
        public int DeleteAuthoritativeDomain(int itemId, int domainId)
        {
            return _service.DeleteAuthoritativeDomain(itemId, domainId);
        }

        [Route("GetAccountsPaged")]
        [HttpPost]
        public ExchangeAccountsPaged GetAccountsPaged([FromBody] GetAccountsPagedArgs body)
        {
            return _service.GetAccountsPaged(body.itemId, body.accountTypes, body.filterColumn, body.filterValue, body.sortColumn, body.startRow, body.maximumRows, body.archiving, body.organizationLocationId, body.populateEmailSecurity);
        }

        [HttpGet]
        [Route("GetAccounts/{itemId}/{accountType}")]
        public List<ExchangeAccount> GetAccounts(int itemId, ExchangeAccountType accountType)
        {
            return _service.GetAccounts(itemId, accountType);
        }

        [HttpGet]
        [Route("GetExchangeAccountByMailboxPlanId/{itemId}/{mailboxPlanId}")]
        public List<ExchangeAccount> GetExchangeAccountByMailboxPlanId(int itemId, int mailboxPlanId)
        {
            return _service.GetExchangeAccountByMailboxPlanId(itemId, mailboxPlanId);
        }

        [HttpPost]
        [Route("SearchAccounts")]
        public List<ExchangeAccount> SearchAccounts([FromBody] SearchAccountsArgs body)
        {
            return _service.SearchAccounts(body.itemId, body.userId, body.includeMailboxes, body.includeSharedMailboxes, body.includeContacts, body.includeDistributionLists, body.includeRooms, body.includeEquipment, body.includeSecurityGroups, body.filterColumn, body.filterValue, body.sortColumn);
        }

        [Route("SearchAccountsByTypes")]
        [HttpPost]
        public List<ExchangeAccount> SearchAccountsByTypes([FromBody] SearchAccountsByTypesArgs body)
        {
            return _service.SearchAccountsByTypes(body.itemId, body.types, body.filterColumn, body.filterValue, body.sortColumn);
        }

        [Route("GetAccount/{itemId}/{accountId}")]
        [HttpGet]
        public ExchangeAccount GetAccount(int itemId, int accountId)
        {
            return _service.GetAccount(itemId, accountId);
        }

        [HttpPatch]
        [Route("UpdateAccountStatus/{userPrincipalName}/{status}")]
        public void UpdateAccountStatus(string userPrincipalName, ExchangeAccountStatus status)
        {
            _service.UpdateAccountStatus(userPrincipalName, status);
        }

        [Route("GetAccountByAccountNameWithoutItemId/{accountName}")]
        [HttpGet]
        public ExchangeAccount GetAccountByAccountNameWithoutItemId(string accountName)
        {
            return _service.GetAccountByAccountNameWithoutItemId(accountName);
        }

        [Route("GetUserByAccountName/{accountName}")]
        [HttpGet]
        public FullExchangeAccount GetUserByAccountName(string accountName)
        {
            return _service.GetUserByAccountName(accountName);
        }

        [Route("GetSharedFoldersUserByAccountName/{accountName}")]
        [HttpGet]
        public FullExchangeAccount GetSharedFoldersUserByAccountName(string accountName)
        {
            return _service.GetSharedFoldersUserByAccountName(accountName);
        }

        [HttpPost]
        [Route("SearchAccount/{accountType}")]
        public ExchangeAccount SearchAccount(ExchangeAccountType accountType, [FromBody] string primaryEmailAddress)
        {
            return _service.SearchAccount(accountType, primaryEmailAddress);
        }

        [HttpPost]
        [Route("CheckAccountCredentials")]
        public bool CheckAccountCredentials([FromBody] CheckAccountCredentialsArgs body)
        {
            return _service.CheckAccountCredentials(body.itemId, body.email, body.password);
        }

        [HttpPost]
        [Route("GenerateDistributionListReport")]
        public void GenerateDistributionListReport([FromBody] GenerateDistributionListReportArgs body)
        {
            _service.GenerateDistributionListReport(body.itemId, body.accountTypes, body.packageID, body.directory, body.file);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Create)]
        [HttpPost]
        [Route("CreateMailbox")]
        public int CreateMailbox([FromBody] CreateMailboxArgs body)
        {
            return _service.CreateMailbox(body.itemId, body.accountId, body.accountType, body.accountName, body.displayName, body.name, body.domain, body.password, body.alternateEmailAddress, body.sendSetupInstructions, body.setupInstructionMailAddress, body.mailboxPlanId, body.archivedPlanId, body.subscriberNumber, body.EnableArchiving, body.isO365Account, body.sendWelcomeNewUserLetter, body.emailWelcomeNewUserLetter, body.twoFactorProvider, body.screenConnectAllowed, body.deviceProfileOverride);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Delete)]
        [HttpDelete]
        [Route("DeleteMailbox/{itemId}/{accountId}")]
        public int DeleteMailbox(int itemId, int accountId)
        {
            return _service.DeleteMailbox(itemId, accountId);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        [HttpPost]
        [Route("DisableMailbox")]
        public int DisableMailbox([FromBody] DisableMailboxArgs body)
        {
            return _service.DisableMailbox(body.itemId, body.accountId, body.forwardings, body.export);
        }

        [Route("GetMailboxAdvancedSettings/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Read)]
        [HttpGet]
        public ExchangeMailbox GetMailboxAdvancedSettings(int itemId, int accountId)
        {
            return _service.GetMailboxAdvancedSettings(itemId, accountId);
        }

        [Route("GetMailboxGeneralSettings/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Read)]
        [HttpGet]
        public ExchangeMailbox GetMailboxGeneralSettings(int itemId, int accountId)
        {
            return _service.GetMailboxGeneralSettings(itemId, accountId);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        [HttpPost]
        [Route("SetMailboxGeneralSettings")]
        public int SetMailboxGeneralSettings([FromBody] SetMailboxGeneralSettingsArgs body)
        {
            return _service.SetMailboxGeneralSettings(body.itemId, body.accountId, body.hideAddressBook, body.disabled);
        }

        [Route("GetMailboxEmailAddresses/{itemId}/{accountId}")]
        [HttpGet]
        public ExchangeEmailAddress[] GetMailboxEmailAddresses(int itemId, int accountId)
        {
            return _service.GetMailboxEmailAddresses(itemId, accountId);
        }

        [Route("AddMailboxEmailAddress/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        [HttpPost]
        public int AddMailboxEmailAddress(int itemId, int accountId, [FromBody] string emailAddress)
        {
            return _service.AddMailboxEmailAddress(itemId, accountId, emailAddress);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        [HttpPatch]
        [Route("SetMailboxPrimaryEmailAddress/{itemId}/{accountId}")]
        public int SetMailboxPrimaryEmailAddress(int itemId, int accountId, [FromBody] string emailAddress)
        {
            return _service.SetMailboxPrimaryEmailAddress(itemId, accountId, emailAddress);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        [Route("DeleteMailboxEmailAddresses/{itemId}/{accountId}")]
        [HttpDelete]
        public int DeleteMailboxEmailAddresses(int itemId, int accountId, [FromBody] string[] emailAddresses)
        {
            return _service.DeleteMailboxEmailAddresses(itemId, accountId, emailAddresses);
        }

        [HttpGet]
        [Route("GetMailboxMailFlowSettings/{itemId}/{accountId}")]
        public ExchangeMailbox GetMailboxMailFlowSettings(int itemId, int accountId)
        {
            return _service.GetMailboxMailFlowSettings(itemId, accountId);
        }

        [Route("SetMailboxMailFlowSettings")]
        [HttpPost]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        public int SetMailboxMailFlowSettings([FromBody] SetMailboxMailFlowSettingsArgs body)
        {
            return _service.SetMailboxMailFlowSettings(body.itemId, body.accountId, body.enableForwarding, body.forwardingAccountName, body.forwardToBoth, body.sendOnBehalfAccounts, body.acceptAccounts, body.rejectAccounts, body.requireSenderAuthentication);
        }

        [Route("SetExchangeMailboxPlan")]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        [HttpPost]
        public int SetExchangeMailboxPlan([FromBody] SetExchangeMailboxPlanArgs body)
        {
            return _service.SetExchangeMailboxPlan(body.itemId, body.accountId, body.mailboxPlanId, body.archivePlanId, body.EnableArchiving);
        }

        [HttpPost]
        [Route("GetMailboxSetupInstructions")]
        public string GetMailboxSetupInstructions([FromBody] GetMailboxSetupInstructionsArgs body)
        {
            return _service.GetMailboxSetupInstructions(body.itemId, body.accountId, body.pmm, body.emailMode, body.signup, body.passwordResetUrl);
        }

        [Route("SendMailboxSetupInstructions")]
        [HttpPost]
        public int SendMailboxSetupInstructions([FromBody] SendMailboxSetupInstructionsArgs body)
        {
            return _service.SendMailboxSetupInstructions(body.itemId, body.accountId, body.signup, body.to, body.cc);
        }

        [Route("SetMailboxManagerSettings")]
        [HttpPost]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        public int SetMailboxManagerSettings([FromBody] SetMailboxManagerSettingsArgs body)
        {
            return _service.SetMailboxManagerSettings(body.itemId, body.accountId, body.pmmAllowed, body.maction);
        }

        [Route("GetMailboxPermissions/{itemId}/{accountId}")]
        [HttpGet]
        public ExchangeMailbox GetMailboxPermissions(int itemId, int accountId)
        {
            return _service.GetMailboxPermissions(itemId, accountId);
        }

        [HttpPost]
        [Route("SetMailboxPermissions")]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        public int SetMailboxPermissions([FromBody] SetMailboxPermissionsArgs body)
        {
            return _service.SetMailboxPermissions(body.itemId, body.accountId, body.sendAsaccounts, body.fullAccessAcounts, body.onBehalfOfAccounts, body.calendarAccounts, body.contactAccounts);
        }

        [HttpPost]
        [Route("ExportMailBox/{itemId}/{accountId}")]
        public int ExportMailBox(int itemId, int accountId, [FromBody] string path)
        {
            return _service.ExportMailBox(itemId, accountId, path);
        }

        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Delete)]
        [Route("SetDeletedMailbox/{itemId}/{accountId}")]
        [HttpPatch]
        public int SetDeletedMailbox(int itemId, int accountId)
        {
            return _service.SetDeletedMailbox(itemId, accountId);
        }

        [Route("GetMailboxOutOfOffice/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Read)]
        [HttpGet]
        public ExchangeOOO GetMailboxOutOfOffice(int itemId, int accountId)
        {
            return _service.GetMailboxOutOfOffice(itemId, accountId);
        }

        [Route("SetMailboxOutOfOffice/{itemId}/{accountId}")]
        [HttpPatch]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        public int SetMailboxOutOfOffice(int itemId, int accountId, [FromBody] ExchangeOOO outOfOffice)
        {
            return _service.SetMailboxOutOfOffice(itemId, accountId, outOfOffice);
        }

        [HttpPatch]
        [Route("SetMailboxType/{itemId}/{accountId}/{accountTypeId}")]
        [MethodAccess("SpaceExchangeServer", "mailboxes", RoleAccessType.Write)]
        public int SetMailboxType(int itemId, int accountId, int accountTypeId)
        {
            return _service.SetMailboxType(itemId, accountId, accountTypeId);
        }

        [MethodAccess("SpaceExchangeServer", "jrules", RoleAccessType.Write)]
        [HttpPost]
        [Route("CreateJournalingContact/{itemId}/{displayName}")]
        public int CreateJournalingContact(int itemId, string displayName)
        {
            return _service.CreateJournalingContact(itemId, displayName);
        }

        [Route("DeleteJournalingContact/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "jrules", RoleAccessType.Delete)]
        [HttpDelete]
        public int DeleteJournalingContact(int itemId, int accountId)
        {
            return _service.DeleteJournalingContact(itemId, accountId);
        }

        [Route("GetSendConnector/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "jrules", RoleAccessType.Read)]
        [HttpGet]
        public ExchangeSendConnector GetSendConnector(int itemId, int accountId)
        {
            return _service.GetSendConnector(itemId, accountId);
        }

        [Route("SetSendConnector")]
        [MethodAccess("SpaceExchangeServer", "jrules", RoleAccessType.Write)]
        [HttpPost]
        public int SetSendConnector([FromBody] SetSendConnectorArgs body)
        {
            return _service.SetSendConnector(body.itemId, body.accountId, body.smartHosts, body.maxMessageSize);
        }

        [Route("SetExchangeAccountJournalingRuleId")]
        [HttpPost]
        public int SetExchangeAccountJournalingRuleId([FromBody] SetExchangeAccountJournalingRuleIdArgs body)
        {
            return _service.SetExchangeAccountJournalingRuleId(body.itemId, body.accountId, body.newExchangeJournalingRuleId, body.scope);
        }

        [Route("GetExchangeAccountJournalingRuleId/{itemId}/{accountId}")]
        [HttpGet]
        public int GetExchangeAccountJournalingRuleId(int itemId, int accountId)
        {
            return _service.GetExchangeAccountJournalingRuleId(itemId, accountId);
        }

        [Route("GetExchangeAccountJournalingRule/{itemId}/{accountId}")]
        [HttpGet]
        public JournalingEmailRule GetExchangeAccountJournalingRule(int itemId, int accountId)
        {
            return _service.GetExchangeAccountJournalingRule(itemId, accountId);
        }

        [HttpGet]
        [Route("GetExchangeAccountEmailSignatureSettings/{accountId}/{itemId}")]
        public EmailSignatureSettings GetExchangeAccountEmailSignatureSettings(int accountId, int itemId)
        {
            return _service.GetExchangeAccountEmailSignatureSettings(accountId, itemId);
        }

        [Route("SetExchangeAccountEmailSignature/{accountId}/{emailSignatureId}/{itemId}")]
        [HttpPatch]
        public void SetExchangeAccountEmailSignature(int accountId, int emailSignatureId, int itemId)
        {
            _service.SetExchangeAccountEmailSignature(accountId, emailSignatureId, itemId);
        }

        [Route("GetExchangeAccountEmailSignatureHtml/{accountId}/{itemId}/{signatureId}")]
        [HttpGet]
        public string GetExchangeAccountEmailSignatureHtml(int accountId, int itemId, int signatureId)
        {
            return _service.GetExchangeAccountEmailSignatureHtml(accountId, itemId, signatureId);
        }

        [HttpGet]
        [Route("GetExchangeAccountEmailSignatureText/{accountId}/{itemId}/{signatureId}")]
        public string GetExchangeAccountEmailSignatureText(int accountId, int itemId, int signatureId)
        {
            return _service.GetExchangeAccountEmailSignatureText(accountId, itemId, signatureId);
        }

        [HttpPost]
        [Route("CreateContact/{itemId}/{displayName}")]
        [MethodAccess("SpaceExchangeServer", "contacts", RoleAccessType.Create)]
        public int CreateContact(int itemId, string displayName, [FromBody] string email)
        {
            return _service.CreateContact(itemId, displayName, email);
        }

        [Route("DeleteContact/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "contacts", RoleAccessType.Delete)]
        [HttpDelete]
        public int DeleteContact(int itemId, int accountId)
        {
            return _service.DeleteContact(itemId, accountId);
        }

        [HttpGet]
        [Route("GetContactGeneralSettings/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "contacts", RoleAccessType.Read)]
        public ExchangeContact GetContactGeneralSettings(int itemId, int accountId)
        {
            return _service.GetContactGeneralSettings(itemId, accountId);
        }

        [Route("SetContactGeneralSettings")]
        [MethodAccess("SpaceExchangeServer", "contacts", RoleAccessType.Write)]
        [HttpPost]
        public int SetContactGeneralSettings([FromBody] SetContactGeneralSettingsArgs body)
        {
            return _service.SetContactGeneralSettings(body.itemId, body.accountId, body.displayName, body.emailAddress, body.hideAddressBook, body.firstName, body.initials, body.lastName, body.address, body.city, body.state, body.zip, body.country, body.jobTitle, body.company, body.department, body.office, body.managerAccountName, body.businessPhone, body.fax, body.homePhone, body.mobilePhone, body.pager, body.webPage, body.notes, body.useMapiRichTextFormat);
        }

        [Route("GetContactMailFlowSettings/{itemId}/{accountId}")]
        [HttpGet]
        [MethodAccess("SpaceExchangeServer", "contacts", RoleAccessType.Read)]
        public ExchangeContact GetContactMailFlowSettings(int itemId, int accountId)
        {
            return _service.GetContactMailFlowSettings(itemId, accountId);
        }

        [HttpPost]
        [Route("SetContactMailFlowSettings")]
        [MethodAccess("SpaceExchangeServer", "contacts", RoleAccessType.Write)]
        public int SetContactMailFlowSettings([FromBody] SetContactMailFlowSettingsArgs body)
        {
            return _service.SetContactMailFlowSettings(body.itemId, body.accountId, body.acceptAccounts, body.rejectAccounts, body.requireSenderAuthentication);
        }

        [Route("CreateDistributionList")]
        [HttpPost]
        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Create)]
        public int CreateDistributionList([FromBody] CreateDistributionListArgs body)
        {
            return _service.CreateDistributionList(body.itemId, body.displayName, body.name, body.domain, body.managerId);
        }

        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Delete)]
        [Route("DeleteDistributionList/{itemId}/{accountId}")]
        [HttpDelete]
        public int DeleteDistributionList(int itemId, int accountId)
        {
            return _service.DeleteDistributionList(itemId, accountId);
        }

        [Route("GetDistributionListGeneralSettings/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Read)]
        [HttpGet]
        public ExchangeDistributionList GetDistributionListGeneralSettings(int itemId, int accountId)
        {
            return _service.GetDistributionListGeneralSettings(itemId, accountId);
        }

        [Route("SetDistributionListGeneralSettings")]
        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Write)]
        [HttpPost]
        public int SetDistributionListGeneralSettings([FromBody] SetDistributionListGeneralSettingsArgs body)
        {
            return _service.SetDistributionListGeneralSettings(body.itemId, body.accountId, body.displayName, body.hideAddressBook, body.managerAccount, body.memberAccounts, body.notes, body.organizationLocationId);
        }

        [HttpGet]
        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Read)]
        [Route("GetDistributionListMailFlowSettings/{itemId}/{accountId}")]
        public ExchangeDistributionList GetDistributionListMailFlowSettings(int itemId, int accountId)
        {
            return _service.GetDistributionListMailFlowSettings(itemId, accountId);
        }

        [HttpPost]
        [Route("SetDistributionListMailFlowSettings")]
        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Write)]
        public int SetDistributionListMailFlowSettings([FromBody] SetDistributionListMailFlowSettingsArgs body)
        {
            return _service.SetDistributionListMailFlowSettings(body.itemId, body.accountId, body.acceptAccounts, body.rejectAccounts, body.requireSenderAuthentication);
        }

        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Read)]
        [Route("GetDistributionListEmailAddresses/{itemId}/{accountId}")]
        [HttpGet]
        public ExchangeEmailAddress[] GetDistributionListEmailAddresses(int itemId, int accountId)
        {
            return _service.GetDistributionListEmailAddresses(itemId, accountId);
        }

        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Write)]
        [Route("AddDistributionListEmailAddress/{itemId}/{accountId}")]
        [HttpPost]
        public int AddDistributionListEmailAddress(int itemId, int accountId, [FromBody] string emailAddress)
        {
            return _service.AddDistributionListEmailAddress(itemId, accountId, emailAddress);
        }

        [Route("SetDistributionListPrimaryEmailAddress/{itemId}/{accountId}")]
        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Write)]
        [HttpPatch]
        public int SetDistributionListPrimaryEmailAddress(int itemId, int accountId, [FromBody] string emailAddress)
        {
            return _service.SetDistributionListPrimaryEmailAddress(itemId, accountId, emailAddress);
        }

        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Write)]
        [Route("DeleteDistributionListEmailAddresses/{itemId}/{accountId}")]
        [HttpDelete]
        public int DeleteDistributionListEmailAddresses(int itemId, int accountId, [FromBody] string[] emailAddresses)
        {
            return _service.DeleteDistributionListEmailAddresses(itemId, accountId, emailAddresses);
        }

        [Route("SetDistributionListPermissions")]
        [MethodAccess("SpaceExchangeServer", "dlists", RoleAccessType.Write)]
        [HttpPost]
        public ResultObject SetDistributionListPermissions([FromBody] SetDistributionListPermissionsArgs body)
        {
            return _service.SetDistributionListPermissions(body.itemId, body.accountId, body.sendAsAccounts, body.sendOnBehalfAccounts);
        }

        [FromBody]
        public class SetEmailSecurityArgs
        {
            public int itemId;

            public int accountId;

            public bool security;

            [OptionalField]
            [DefaultFieldValue(false)]
            public bool restoreDailyJournalEmailState;
        }

        [FromBody]
        public class UpdateExchangeMailboxRuleInstanceArgs
        {
            public ExchangeMailboxRule mailboxRule;

            public int accountId;

            public string identity { get; set; }
        }

        [FromBody]
        public class CreatePublicFolderArgs
        {
            public int itemId;

            public bool mailEnabled;

            public string parentFolder { get; set; }

            public string folderName { get; set; }

            public string accountName { get; set; }

            public string domain { get; set; }
        }

        [FromBody]
        public class EnableMailPublicFolderArgs
        {
            public int itemId;

            public int accountId;

            public string name { get; set; }

            public string domain { get; set; }
        }

        [FromBody]
        public class SetPublicFolderGeneralSettingsArgs
        {
            public int itemId;

            public int accountId;

            public string newName { get; set; }

            public bool hideAddressBook;

            public ExchangeAccount[] accounts { get; set; }
        }

        [FromBody]
        public class SetPublicFolderMailFlowSettingsArgs
        {
            public int itemId;

            public int accountId;

            public bool requireSenderAuthentication;

            public string[] acceptAccounts { get; set; }

            public string[] rejectAccounts { get; set; }
        }

        [FromBody]
        public class InstallSbrDllArgs
        {
            public int exchangeServiceId;

            public int logLevel;

            public int refreshInterval;

            public string esUrl { get; set; }

            public string apiKey { get; set; }
        }

        [FromBody]
        public class GetRawExchangeOrganizationsPagedArgs
        {
            public int packageId;

            public bool recursive;

            public int startRow;

            public int maximumRows;

            public string filterColumn { get; set; }

            public string filterValue { get; set; }

            public string sortColumn { get; set; }
        }

        [FromBody]
        public class GetExchangeOrganizationsPagedArgs
        {
            public int packageId;

            public bool recursive;

            public int startRow;

            public int maximumRows;

            public string filterColumn { get; set; }

            public string filterValue { get; set; }

            public string sortColumn { get; set; }
        }

        [FromBody]
        public class SetOrganizationStorageLimitsArgs
        {
            public int itemId;

            public int issueWarningKB;

            public int prohibitSendKB;

            public int prohibitSendReceiveKB;

            public int keepDeletedItemsDays;

            public bool applyToMailboxes;
        }

        [FromBody]
        public class SetActiveSyncPolicyArgs
        {
            public int itemId;

            public bool allowNonProvisionableDevices;

            public bool attachmentsEnabled;

            public int maxAttachmentSizeKB;

            public bool uncAccessEnabled;

            public bool wssAccessEnabled;

            public bool devicePasswordEnabled;

            public bool alphanumericPasswordRequired;

            public bool passwordRecoveryEnabled;

            public bool deviceEncryptionEnabled;

            public bool allowSimplePassword;

            public int maxPasswordFailedAttempts;

            public int minPasswordLength;

            public int inactivityLockMin;

            public int passwordExpirationDays;

            public int passwordHistory;

            public int refreshInteval;
        }

        [FromBody]
        public class GetAccountsPagedArgs
        {
            public int itemId;

            public int startRow;

            public int maximumRows;

            public bool archiving;

            public int organizationLocationId;

            [OptionalField]
            [DefaultFieldValue(false)]
            public bool populateEmailSecurity;

            public string accountTypes { get; set; }

            public string filterColumn { get; set; }

            public string filterValue { get; set; }

            public string sortColumn { get; set; }
        }

        [FromBody]
        public class SearchAccountsArgs
        {
            public int itemId;

            public int userId;

            public bool includeMailboxes;

            public bool includeSharedMailboxes;

            public bool includeContacts;

            public bool includeDistributionLists;

            public bool includeRooms;

            public bool includeEquipment;

            public bool includeSecurityGroups;

            public string filterColumn { get; set; }

            public string filterValue { get; set; }

            public string sortColumn { get; set; }
        }

        [FromBody]
        public class SearchAccountsByTypesArgs
        {
            public int itemId;

            public ExchangeAccountType[] types { get; set; }

            public string filterColumn { get; set; }

            public string filterValue { get; set; }

            public string sortColumn { get; set; }
        }

        [FromBody]
        public class CheckAccountCredentialsArgs
        {
            public int itemId;

            public string email { get; set; }

            public string password { get; set; }
        }

        [FromBody]
        public class GenerateDistributionListReportArgs
        {
            public int itemId;

            public int packageID;

            public string accountTypes { get; set; }

            public string directory { get; set; }

            public string file { get; set; }
        }

        [FromBody]
        public class CreateMailboxArgs
        {
            public int itemId;

            public int accountId;

            public bool sendSetupInstructions;

            public int mailboxPlanId;

            public int archivedPlanId;

            public bool EnableArchiving;

            public bool isO365Account;

            public bool sendWelcomeNewUserLetter;

            public bool? screenConnectAllowed;

            public int? deviceProfileOverride;

            public ExchangeAccountType accountType { get; set; }

            public string accountName { get; set; }

            public string displayName { get; set; }

            public string name { get; set; }

            public string domain { get; set; }

            public string password { get; set; }

            public string alternateEmailAddress { get; set; }

            public string setupInstructionMailAddress { get; set; }

            public string subscriberNumber { get; set; }

            public string emailWelcomeNewUserLetter { get; set; }

            public string twoFactorProvider { get; set; }
        }

        [FromBody]
        public class DisableMailboxArgs
        {
            public int itemId;

            public int accountId;

            public bool export;

            public List<ExchangeMailForwarding> forwardings { get; set; }
        }

        [FromBody]
        public class SetMailboxGeneralSettingsArgs
        {
            public int itemId;

            public int accountId;

            public bool hideAddressBook;

            public bool disabled;
        }

        [FromBody]
        public class SetMailboxMailFlowSettingsArgs
        {
            public int itemId;

            public int accountId;

            public bool enableForwarding;

            public bool forwardToBoth;

            public bool requireSenderAuthentication;

            public string forwardingAccountName { get; set; }

            public string[] sendOnBehalfAccounts { get; set; }

            public string[] acceptAccounts { get; set; }

            public string[] rejectAccounts { get; set; }
        }

        [FromBody]
        public class SetExchangeMailboxPlanArgs
        {
            public int itemId;

            public int accountId;

            public int mailboxPlanId;

            public int archivePlanId;

            public bool EnableArchiving;
        }

        [FromBody]
        public class GetMailboxSetupInstructionsArgs
        {
            public int itemId;

            public int accountId;

            public bool pmm;

            public bool emailMode;

            public bool signup;

            public string passwordResetUrl { get; set; }
        }

        [FromBody]
        public class SendMailboxSetupInstructionsArgs
        {
            public int itemId;

            public int accountId;

            public bool signup;

            public string to { get; set; }

            public string cc { get; set; }
        }

        [FromBody]
        public class SetMailboxManagerSettingsArgs
        {
            public int itemId;

            public int accountId;

            public bool pmmAllowed;

            public MailboxManagerActions maction { get; set; }
        }

        [FromBody]
        public class SetMailboxPermissionsArgs
        {
            public int itemId;

            public int accountId;

            public string[] sendAsaccounts { get; set; }

            public string[] fullAccessAcounts { get; set; }

            public string[] onBehalfOfAccounts { get; set; }

            public ExchangeAccount[] calendarAccounts { get; set; }

            public ExchangeAccount[] contactAccounts { get; set; }
        }

        [FromBody]
        public class SetSendConnectorArgs
        {
            public int itemId;

            public int accountId;

            public long maxMessageSize;

            public string[] smartHosts { get; set; }
        }

        [FromBody]
        public class SetExchangeAccountJournalingRuleIdArgs
        {
            public int itemId;

            public int accountId;

            public int newExchangeJournalingRuleId;

            public JournalingRuleScope scope { get; set; }
        }

        [FromBody]
        public class SetContactGeneralSettingsArgs
        {
            public int itemId;

            public int accountId;

            public bool hideAddressBook;

            public int useMapiRichTextFormat;

            public string displayName { get; set; }

            public string emailAddress { get; set; }

            public string firstName { get; set; }

            public string initials { get; set; }

            public string lastName { get; set; }

            public string address { get; set; }

            public string city { get; set; }

            public string state { get; set; }

            public string zip { get; set; }

            public string country { get; set; }

            public string jobTitle { get; set; }

            public string company { get; set; }

            public string department { get; set; }

            public string office { get; set; }

            public string managerAccountName { get; set; }

            public string businessPhone { get; set; }

            public string fax { get; set; }

            public string homePhone { get; set; }

            public string mobilePhone { get; set; }

            public string pager { get; set; }

            public string webPage { get; set; }

            public string notes { get; set; }
        }

        [FromBody]
        public class SetContactMailFlowSettingsArgs
        {
            public int itemId;

            public int accountId;

            public bool requireSenderAuthentication;

            public string[] acceptAccounts { get; set; }

            public string[] rejectAccounts { get; set; }
        }

        [FromBody]
        public class CreateDistributionListArgs
        {
            public int itemId;

            public string displayName { get; set; }

            public string name { get; set; }

            public string domain { get; set; }

            public int[] managerId { get; set; }
        }

        [FromBody]
        public class SetDistributionListGeneralSettingsArgs
        {
            public int itemId;

            public int accountId;

            public bool hideAddressBook;

            public int organizationLocationId;

            public string displayName { get; set; }

            public string[] managerAccount { get; set; }

            public string[] memberAccounts { get; set; }

            public string notes { get; set; }
        }

        [FromBody]
        public class SetDistributionListMailFlowSettingsArgs
        {
            public int itemId;

            public int accountId;

            public bool requireSenderAuthentication;

            public string[] acceptAccounts { get; set; }

            public string[] rejectAccounts { get; set; }
        }

        [FromBody]
        public class SetDistributionListPermissionsArgs
        {
            public int itemId;

            public int accountId;

            public string[] sendAsAccounts { get; set; }

            public string[] sendOnBehalfAccounts { get; set; }
        }
    }
}
