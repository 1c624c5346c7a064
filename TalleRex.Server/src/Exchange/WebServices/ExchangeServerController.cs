using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.Common;
using TalleRex.Providers.HostedSolution;
using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
using ImportInfo = TalleRex.Providers.Base.HostedSolution.ImportInfo;
using ExchangeMailboxRule = TalleRex.Providers.Base.HostedSolution.ExchangeMailboxRule;
using ExchangeItemStatistics = TalleRex.Providers.Base.HostedSolution.ExchangeItemStatistics;
using TalleRex.Providers.Base.HostedSolution.Journaling;
using TalleRex.Providers.Base.HostedSolution.SbrAgent;
using TalleRex.Providers.ResultObjects;


namespace TalleRex.Providers.Exchange.WebServices
{
    #region ExchangeServerController
    [RoutePrefix("ExchangeServer")]
    [DesignerCategory("")]
    [ToolboxItem(false)]
    [GeneratedCode("TalleRex", "2.0.0.2586")]
    [SecurityPolicy("ServerPolicy")]
    [DebuggerStepThrough()]
    public class ExchangeServerController : ApiController
    {
        private ExchangeServer _service = new ExchangeServer();

        [HttpGet]
        [Route("WipeDataFromDevice/{id}")]
        public void WipeDataFromDevice(String id)
        {
            _service.WipeDataFromDevice(id);
        }


        [Route("CancelRemoteWipeRequest/{id}")]
        [HttpGet]
        public void CancelRemoteWipeRequest(String id)
        {
            _service.CancelRemoteWipeRequest(id);
        }


        [Route("RemoveDevice/{id}")]
        [HttpDelete]
        public void RemoveDevice(String id)
        {
            _service.RemoveDevice(id);
        }


        [FromBody]
        public class ExportMailBoxArgs
        {
            public String organizationId { get; set; }
            public String batchName { get; set; }
            public String accountName { get; set; }
            public String storagePath { get; set; }
            public Boolean isArchive;
            public Int32 badItemLimit;
            public Int32 largeItemLimit;
        }
        [HttpPost]
        [Route("ExportMailBox")]
        public ResultObject ExportMailBox([FromBody] ExportMailBoxArgs body)
        {
            return _service.ExportMailBox(body.organizationId, body.batchName, body.accountName, body.storagePath, body.isArchive, body.badItemLimit, body.largeItemLimit);
        }


        [FromBody]
        public class GetMailBoxExportRequestStatisticsArgs
        {
            public String requestQueue { get; set; }
            public Guid requestId;
        }
        [HttpPost]
        [Route("GetMailBoxExportRequestStatistics")]
        public ExchangeMailboxExportRequestStatistics GetMailBoxExportRequestStatistics([FromBody] GetMailBoxExportRequestStatisticsArgs body)
        {
            return _service.GetMailBoxExportRequestStatistics(body.requestId, body.requestQueue);
        }



        [HttpGet]
        [Route("IsExportRequestCompleted/{batchName}/{accountName}")]
        public ExchangeMailboxExportRequest IsExportRequestCompleted(String batchName, String accountName)
        {
            return _service.IsExportRequestCompleted(batchName, accountName);
        }


        [FromBody]
        public class SetMailBoxArchivingArgs
        {
            public String organizationId { get; set; }
            public String accountName { get; set; }
            public Boolean archive;
            public Int64 archiveQuotaKB;
            public Int64 archiveWarningQuotaKB;
            public String RetentionPolicy { get; set; }
        }
        [Route("SetMailBoxArchiving")]
        [HttpPost]
        public ResultObject SetMailBoxArchiving([FromBody] SetMailBoxArchivingArgs body)
        {
            return _service.SetMailBoxArchiving(body.organizationId, body.accountName, body.archive, body.archiveQuotaKB, body.archiveWarningQuotaKB, body.RetentionPolicy);
        }


        [FromBody]
        public class SetRetentionPolicyTagArgs
        {
            public String Identity { get; set; }
            public ExchangeRetentionPolicyTagType Type { get; set; }
            public Int32 AgeLimitForRetention;
            public ExchangeRetentionPolicyTagAction RetentionAction { get; set; }

        }
        [Route("SetRetentionPolicyTag")]
        [HttpPost]
        public ResultObject SetRetentionPolicyTag([FromBody] SetRetentionPolicyTagArgs body)
        {
            return _service.SetRetentionPolicyTag(body.Identity, body.Type, body.AgeLimitForRetention, body.RetentionAction);
        }

        [HttpPost]
        [Route("RemoveRetentionPolicyTag")]
        public ResultObject RemoveRetentionPolicyTag([FromBody] String Identity)
        {
            return _service.RemoveRetentionPolicyTag(Identity);
        }


        [FromBody]
        public class SetRetentionPolicyArgs
        {
            public String Identity { get; set; }
            public String[] RetentionPolicyTagLinks { get; set; }

        }
        [Route("SetRetentionPolicy")]
        [HttpPost]
        public ResultObject SetRetentionPolicy([FromBody] SetRetentionPolicyArgs body)
        {
            return _service.SetRetentionPolicy(body.Identity, body.RetentionPolicyTagLinks);
        }


        [Route("RemoveRetentionPolicy")]
        [HttpPost]
        public ResultObject RemoveRetentionPolicy([FromBody] String Identity)
        {
            return _service.RemoveRetentionPolicy(Identity);
        }

        [FromBody]
        public class SetPictureArgs
        {
            public String accountName { get; set; }
            public byte[] picture { get; set; }
        }

        [Route("SetPicture")]
        [HttpPost]
        public ResultObject SetPicture([FromBody] SetPictureArgs body)
        {
            return _service.SetPicture(body.accountName, body.picture);
        }


        [Route("GetPicture/{accountName}")]
        [HttpGet]
        public BytesResult GetPicture(String accountName)
        {
            return _service.GetPicture(accountName);
        }

        [FromBody]
        public class RemoveMailboxRuleArgs
        {
            public String organizationId { get; set; }
            public String accountName { get; set; }
            public String identity { get; set; }
        }
        [Route("RemoveMailboxRule")]
        [HttpPost]
        public ResultObject RemoveMailboxRule([FromBody] RemoveMailboxRuleArgs body)
        {
            return _service.RemoveMailboxRule(body.organizationId, body.accountName, body.identity);
        }



        [FromBody]
        public class UpdateMailboxRuleArgs
        {
            public String organizationId { get; set; }
            public String accountName { get; set; }
            public ExchangeMailboxRule rule;
            public String identity { get; set; }
        }
        [HttpPost]
        [Route("UpdateMailboxRule")]
        public ResultObject UpdateMailboxRule([FromBody] UpdateMailboxRuleArgs body)
        {
            return _service.UpdateMailboxRule(body.organizationId, body.accountName, body.rule, body.identity);
        }


        [FromBody]
        public class MoveMailboxRuleArgs
        {
            public String organizationId { get; set; }
            public String accountName { get; set; }
            public String ruleIdentity { get; set; }
            public Boolean moveUp;
        }
        [Route("MoveMailboxRule")]
        [HttpPost]
        public ResultObject MoveMailboxRule([FromBody] MoveMailboxRuleArgs body)
        {
            return _service.MoveMailboxRule(body.organizationId, body.accountName, body.ruleIdentity, body.moveUp);
        }


        [FromBody]
        public class CreateMailboxRuleArgs
        {
            public String organizationId { get; set; }
            public String accountName { get; set; }
            public ExchangeMailboxRule rule;
        }
        [Route("CreateMailboxRule")]
        [HttpPost]
        public String CreateMailboxRule([FromBody] CreateMailboxRuleArgs body)
        {
            return _service.CreateMailboxRule(body.organizationId, body.accountName, body.rule);
        }


        [Route("GetMessageClassification")]
        [HttpGet]
        public MailboxrRuleMessageClassification[] GetMessageClassification()
        {
            return _service.GetMessageClassification();
        }

        [FromBody]
        public class GetMailboxRulesArgs
        {
            public String organizationid { get; set; }
            public String accountName { get; set; }
            public String identity { get; set; }
        }
        [Route("GetMailboxRules")]
        [HttpPost]
        public ExchangeMailboxRuleInstance[] GetMailboxRules([FromBody] GetMailboxRulesArgs body)
        {
            return _service.GetMailboxRules(body.organizationid, body.accountName, body.identity);
        }


        [FromBody]
        public class EnableMailboxRuleArgs
        {
            public String accountName { get; set; }
            public String identity { get; set; }
        }
        [Route("EnableMailboxRule")]
        [HttpPost]
        public Boolean EnableMailboxRule([FromBody] EnableMailboxRuleArgs body)
        {
            return _service.EnableMailboxRule(body.accountName, body.identity);
        }


        [FromBody]
        public class DisableMailboxRuleArgs
        {
            public String accountName { get; set; }
            public String identity { get; set; }
        }
        [Route("DisableMailboxRule")]
        [HttpPost]
        public Boolean DisableMailboxRule([FromBody] DisableMailboxRuleArgs body)
        {
            return _service.DisableMailboxRule(body.accountName, body.identity);
        }


        [FromBody]
        public class SetMailboxSignatureArgs
        {
            public String identity { get; set; }
            public String signatureHtml { get; set; }
            public String signatureText { get; set; }
        }
        [Route("SetMailboxSignature")]
        [HttpPost]
        public void SetMailboxSignature([FromBody] SetMailboxSignatureArgs body)
        {
            _service.SetMailboxSignature(body.identity, body.signatureHtml, body.signatureText);
        }


        [Route("GetSbrTransportAgent")]
        [HttpGet]
        public TransportAgent GetSbrTransportAgent()
        {
            return _service.GetSbrTransportAgent();
        }



        [Route("GetTransportAgents")]
        [HttpGet]
        public TransportAgent[] GetTransportAgents()
        {
            return _service.GetTransportAgents();
        }


        [HttpGet]
        [Route("CopySbrDll")]
        public void CopySbrDll()
        {
            _service.CopySbrDll();
        }

        [FromBody]
        public class EditSbrConfigArgs
        {
            public String esUrl { get; set; }
            public String apiKey { get; set; }
            public Int32 logLevel;
            public Int32 refreshInterval;
        }
        [Route("EditSbrConfig")]
        [HttpPost]
        public void EditSbrConfig([FromBody] EditSbrConfigArgs body)
        {
            _service.EditSbrConfig(body.esUrl, body.apiKey, body.logLevel, body.refreshInterval);
        }


        [Route("InstallTransportAgent")]
        [HttpGet]
        public void InstallTransportAgent()
        {
            _service.InstallTransportAgent();
        }


        [Route("UninstallTransportAgent")]
        [HttpGet]
        public void UninstallTransportAgent()
        {
            _service.UninstallTransportAgent();
        }



        [Route("EnableTransportAgent")]
        [HttpGet]
        public void EnableTransportAgent()
        {
            _service.EnableTransportAgent();
        }


        [Route("DisableTransportAgent")]
        [HttpGet]
        public void DisableTransportAgent()
        {
            _service.DisableTransportAgent();
        }


        [Route("RestartExchangeTransport")]
        [HttpGet]
        public void RestartExchangeTransport()
        {
            _service.RestartExchangeTransport();
        }



        [Route("GetSbrAddresses")]
        [HttpGet]
        public String[] GetSbrAddresses()
        {
            return _service.GetSbrAddresses();
        }


        [Route("CheckRecipientExist")]
        [HttpPost]
        public Boolean CheckRecipientExist([FromBody] String identity)
        {
            return _service.CheckRecipientExist(identity);
        }


        [FromBody]
        public class GetDynamicDistributionGroupsArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            [OptionalField()]
            public String identity;
        }
        [Route("GetDynamicDistributionGroups")]
        [HttpPost]
        public ExchangeDynamicDistributionGroup[] GetDynamicDistributionGroups([FromBody] GetDynamicDistributionGroupsArgs body)
        {
            return _service.GetDynamicDistributionGroups(body.organizationId, body.organizationDistinguishedName, body.identity);
        }


        [FromBody]
        public class CreateDynamicDistributionGroupArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public ExchangeDynamicDistributionGroup group;
        }
        [Route("CreateDynamicDistributionGroup")]
        [HttpPost]
        public String CreateDynamicDistributionGroup([FromBody] CreateDynamicDistributionGroupArgs body)
        {
            return _service.CreateDynamicDistributionGroup(body.organizationId, body.organizationDistinguishedName, body.group);
        }


        [Route("UpdateDynamicDistributionGroup")]
        [HttpPost]
        public Boolean UpdateDynamicDistributionGroup([FromBody] UpdateDynamicDistributionGroupArgs body)
        {
            return _service.UpdateDynamicDistributionGroup(body.organizationId, body.organizationDistinguishedName, body.group);
        }
        [FromBody]
        public class UpdateDynamicDistributionGroupArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public ExchangeDynamicDistributionGroup group;
        }


        [FromBody]
        public class RemoveDynamicDistributionGroupArgs
        {
            public String organizationId { get; set; }
            public String identity { get; set; }
        }
        [Route("RemoveDynamicDistributionGroup")]
        [HttpPost]
        public Boolean RemoveDynamicDistributionGroup([FromBody] RemoveDynamicDistributionGroupArgs body)
        {
            return _service.RemoveDynamicDistributionGroup(body.organizationId, body.identity);
        }


        [Route("GetDynamicDistributionGroupMailTip")]
        [HttpPost]
        public ExchangeDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip([FromBody] String identity)
        {
            return _service.GetDynamicDistributionGroupMailTip(identity);
        }


        [HttpPost]
        [Route("UpdateDynamicDistributionGroupMailTip")]
        public Boolean UpdateDynamicDistributionGroupMailTip([FromBody] ExchangeDynamicDistributionGroupMailTip group)
        {
            return _service.UpdateDynamicDistributionGroupMailTip(group);
        }

        [Route("GetDynamicDistributionGroupDeliveryManagement")]
        [HttpPost]
        public ExchangeDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement([FromBody] String identity)
        {
            return _service.GetDynamicDistributionGroupDeliveryManagement(identity);
        }


        [Route("UpdateDynamicDistributionGroupDeliveryManagement")]
        [HttpPost]
        public Boolean UpdateDynamicDistributionGroupDeliveryManagement([FromBody] ExchangeDynamicDistributionGroupDeliveryManagement group)
        {
            return _service.UpdateDynamicDistributionGroupDeliveryManagement(group);
        }


        [FromBody]
        public class GetDynamicDistributionGroupDelegationArgs
        {
            public String organizationId { get; set; }
            public String identity { get; set; }
        }
        [Route("GetDynamicDistributionGroupDelegation")]
        [HttpPost]
        public ExchangeDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation([FromBody] GetDynamicDistributionGroupDelegationArgs body)
        {
            return _service.GetDynamicDistributionGroupDelegation(body.organizationId, body.identity);
        }


        [FromBody]
        public class UpdateDynamicDistributionGroupDelegationArgs
        {
            public String organizationId { get; set; }
            public ExchangeDynamicDistributionGroupDelegation group;
        }
        [HttpPost]
        [Route("UpdateDynamicDistributionGroupDelegation")]
        public Boolean UpdateDynamicDistributionGroupDelegation([FromBody] UpdateDynamicDistributionGroupDelegationArgs body)
        {
            return _service.UpdateDynamicDistributionGroupDelegation(body.organizationId, body.group);
        }



        [Route("GetDynamicDistributionGroupMessageApproval")]
        [HttpPost]
        public ExchangeDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval([FromBody] String identity)
        {
            return _service.GetDynamicDistributionGroupMessageApproval(identity);
        }


        [Route("UpdateDynamicDistributionGroupMessageApproval")]
        [HttpPost]
        public Boolean UpdateDynamicDistributionGroupMessageApproval([FromBody] ExchangeDynamicDistributionGroupMessageApproval group)
        {
            return _service.UpdateDynamicDistributionGroupMessageApproval(group);
        }


        [Route("GetDynamicDistributionGroupEmailOptions")]
        [HttpPost]
        public ExchangeDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions([FromBody] String identity)
        {
            return _service.GetDynamicDistributionGroupEmailOptions(identity);
        }


        [Route("UpdateDynamicDistributionGroupEmailOptions")]
        [HttpPost]
        public Boolean UpdateDynamicDistributionGroupEmailOptions([FromBody] ExchangeDynamicDistributionGroupEmailOptions group)
        {
            return _service.UpdateDynamicDistributionGroupEmailOptions(group);
        }



        [Route("GetExchangeMailboxUsageAndLimitOnly/{mailboxName}")]
        [HttpGet]
        public ExchangeMailboxUsageLimitOnly GetExchangeMailboxUsageAndLimitOnly(String mailboxName)
        {
            return _service.GetExchangeMailboxUsageAndLimitOnly(mailboxName);
        }
        [FromBody]
        public class GetTransportRulesArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public String identity { get; set; }
            [OptionalField()]
            [DefaultFieldValue(false)]
            public Boolean getOnlyBasicInfo;
        }
        [HttpPost]
        [Route("GetTransportRules")]
        public ExchangeTransportRule[] GetTransportRules([FromBody] GetTransportRulesArgs body)
        {
            return _service.GetTransportRules(body.organizationId, body.organizationDistinguishedName, body.identity, body.getOnlyBasicInfo);
        }


        [FromBody]
        public class CreateTransportRuleArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public ExchangeTransportRule rule;
        }
        [Route("CreateTransportRule")]
        [HttpPost]
        public String CreateTransportRule([FromBody] CreateTransportRuleArgs body)
        {
            return _service.CreateTransportRule(body.organizationId, body.organizationDistinguishedName, body.rule);
        }


        [FromBody]
        public class UpdateTransportRuleArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public ExchangeTransportRule rule;
        }
        [HttpPost]
        [Route("UpdateTransportRule")]
        public Boolean UpdateTransportRule([FromBody] UpdateTransportRuleArgs body)
        {
            return _service.UpdateTransportRule(body.organizationId, body.organizationDistinguishedName, body.rule);
        }


        [FromBody]
        public class RemoveTransportRuleArgs
        {
            public String organizationId { get; set; }
            public String identity { get; set; }
        }
        [HttpPost]
        [Route("RemoveTransportRule")]
        public Boolean RemoveTransportRule([FromBody] RemoveTransportRuleArgs body)
        {
            return _service.RemoveTransportRule(body.organizationId, body.identity);
        }


        [FromBody]
        public class EnableTransportRuleArgs
        {
            public String organizationId { get; set; }
            public String identity { get; set; }
        }
        [Route("EnableTransportRule")]
        [HttpPost]
        public Boolean EnableTransportRule([FromBody] EnableTransportRuleArgs body)
        {
            return _service.EnableTransportRule(body.organizationId, body.identity);
        }



        [FromBody]
        public class DisableTransportRuleArgs
        {
            public String organizationId { get; set; }
            public String identity { get; set; }
        }
        [HttpPost]
        [Route("DisableTransportRule")]
        public Boolean DisableTransportRule([FromBody] DisableTransportRuleArgs body)
        {
            return _service.DisableTransportRule(body.organizationId, body.identity);
        }


        [FromBody]
        public class UpdateTransportRulePriorityArgs
        {
            public String organizationId { get; set; }
            public String identity { get; set; }
            public Int32 priority;
        }
        [Route("UpdateTransportRulePriority")]
        [HttpPost]
        public Boolean UpdateTransportRulePriority([FromBody] UpdateTransportRulePriorityArgs body)
        {
            return _service.UpdateTransportRulePriority(body.organizationId, body.identity, body.priority);
        }


        [Route("GetRMSTemplate")]
        [HttpGet]
        public List<ExchangeRMSTemplate> GetRMSTemplate()
        {
            return _service.GetRMSTemplate();
        }



        [Route("GetOMEConfiguration")]
        [HttpGet]
        public List<ExchangeOMEConfiguration> GetOMEConfiguration()
        {
            return _service.GetOMEConfiguration();
        }


        [Route("GetDataClassification")]
        [HttpGet]
        public List<ExchangeDataClassification> GetDataClassification()
        {
            return _service.GetDataClassification();
        }


        [Route("GetOutboundConnector")]
        [HttpGet]
        public List<ExchangeOutboundConnector> GetOutboundConnector()
        {
            return _service.GetOutboundConnector();
        }



        [HttpGet]
        [Route("GetExchangeDiskSpaceWithMailboxesInfo/{organizationId}/{distinguishedName}")]
        public ExchangeDiskspaceStatistics GetExchangeDiskSpaceWithMailboxesInfo(String organizationId, String distinguishedName)
        {
            return _service.GetExchangeDiskSpaceWithMailboxesInfo(organizationId, distinguishedName);
        }
        [FromBody]
        public class CheckAccountCredentialsArgs
        {
            public String username { get; set; }
            public String password { get; set; }
        }
        [Route("CheckAccountCredentials")]
        [HttpPost]
        public Boolean CheckAccountCredentials([FromBody] CheckAccountCredentialsArgs body)
        {
            return _service.CheckAccountCredentials(body.username, body.password);
        }



        [FromBody]
        public class ExtendToExchangeOrganizationArgs
        {
            public String organizationId { get; set; }
            public String securityGroup { get; set; }
            public Boolean IsConsumer;
        }
        [HttpPost]
        [Route("ExtendToExchangeOrganization")]
        public Organization ExtendToExchangeOrganization([FromBody] ExtendToExchangeOrganizationArgs body)
        {
            return _service.ExtendToExchangeOrganization(body.organizationId, body.securityGroup, body.IsConsumer);
        }


        [FromBody]
        public class CreateMailEnableUserArgs
        {
            public String upn { get; set; }
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public String securityGroup { get; set; }
            public String organizationDomain { get; set; }
            public ExchangeAccountType accountType { get; set; }
            public String mailboxDatabase { get; set; }
            public String offlineAddressBook { get; set; }
            public String addressBookPolicy { get; set; }
            public String accountName { get; set; }
            public Boolean enablePOP;
            public Boolean enableIMAP;
            public Boolean enableOWA;
            public Boolean enableMAPI;
            public Boolean enableActiveSync;
            public Int64 issueWarningKB;
            public Int64 prohibitSendKB;
            public Int64 prohibitSendReceiveKB;
            public Int32 keepDeletedItemsDays;
            public Int32 maxRecipients;
            public Int32 maxSendMessageSizeKB;
            public Int32 maxReceiveMessageSizeKB;
            public Boolean hideFromAddressBook;
            public Boolean isConsumer;
            public Boolean enabledLitigationHold;
            public Int64 recoverabelItemsSpace;
            public Int64 recoverabelItemsWarning;
            public Int32 litigationHoldDuration;
            public ImportInfo importInfo;
        }
        [Route("CreateMailEnableUser")]
        [HttpPost]
        public String CreateMailEnableUser([FromBody] CreateMailEnableUserArgs body)
        {
            return _service.CreateMailEnableUser(body.upn, body.organizationId, body.organizationDistinguishedName, body.securityGroup, body.organizationDomain, body.accountType, body.mailboxDatabase, body.offlineAddressBook, body.addressBookPolicy, body.accountName, body.enablePOP, body.enableIMAP, body.enableOWA, body.enableMAPI, body.enableActiveSync, body.issueWarningKB, body.prohibitSendKB, body.prohibitSendReceiveKB, body.keepDeletedItemsDays, body.maxRecipients, body.maxSendMessageSizeKB, body.maxReceiveMessageSizeKB, body.hideFromAddressBook, body.isConsumer, body.enabledLitigationHold, body.recoverabelItemsSpace, body.recoverabelItemsWarning, body.litigationHoldDuration, body.importInfo);
        }


        [FromBody]
        public class CreateOrganizationOfflineAddressBookArgs
        {
            public String organizationId { get; set; }
            public String securityGroup { get; set; }
            public String oabVirtualDir { get; set; }
        }
        [Route("CreateOrganizationOfflineAddressBook")]
        [HttpPost]
        public Organization CreateOrganizationOfflineAddressBook([FromBody] CreateOrganizationOfflineAddressBookArgs body)
        {
            return _service.CreateOrganizationOfflineAddressBook(body.organizationId, body.securityGroup, body.oabVirtualDir);
        }

        [Route("UpdateOrganizationOfflineAddressBook/{id}")]
        [HttpPatch]
        public void UpdateOrganizationOfflineAddressBook(String id)
        {
            _service.UpdateOrganizationOfflineAddressBook(id);
        }



        [Route("GetOABVirtualDirectory")]
        [HttpGet]
        public String GetOABVirtualDirectory()
        {
            return _service.GetOABVirtualDirectory();
        }


        [FromBody]
        public class CreateOrganizationAddressBookPolicyArgs
        {
            public String organizationId { get; set; }
            public String gal { get; set; }
            public String addressBook { get; set; }
            public String roomList { get; set; }
            public String oab { get; set; }
        }
        [HttpPost]
        [Route("CreateOrganizationAddressBookPolicy")]
        public Organization CreateOrganizationAddressBookPolicy([FromBody] CreateOrganizationAddressBookPolicyArgs body)
        {
            return _service.CreateOrganizationAddressBookPolicy(body.organizationId, body.gal, body.addressBook, body.roomList, body.oab);
        }


        [FromBody]
        public class DeleteOrganizationArgs
        {
            public String organizationId { get; set; }
            public String distinguishedName { get; set; }
            public String globalAddressList { get; set; }
            public String addressList { get; set; }
            public String roomList { get; set; }
            public String offlineAddressBook { get; set; }
            public String securityGroup { get; set; }
            public String addressBookPolicy { get; set; }
            public List<ExchangeDomainName> acceptedDomains { get; set; }
        }
        [HttpPost]
        [Route("DeleteOrganization")]
        public Boolean DeleteOrganization([FromBody] DeleteOrganizationArgs body)
        {
            return _service.DeleteOrganization(body.organizationId, body.distinguishedName, body.globalAddressList, body.addressList, body.roomList, body.offlineAddressBook, body.securityGroup, body.addressBookPolicy, body.acceptedDomains);
        }



        [FromBody]
        public class SetOrganizationStorageLimitsArgs
        {
            public String organizationDistinguishedName { get; set; }
            public Int64 issueWarningKB;
            public Int64 prohibitSendKB;
            public Int64 prohibitSendReceiveKB;
            public Int32 keepDeletedItemsDays;
        }
        [Route("SetOrganizationStorageLimits")]
        [HttpPost]
        public void SetOrganizationStorageLimits([FromBody] SetOrganizationStorageLimitsArgs body)
        {
            _service.SetOrganizationStorageLimits(body.organizationDistinguishedName, body.issueWarningKB, body.prohibitSendKB, body.prohibitSendReceiveKB, body.keepDeletedItemsDays);
        }


        [Route("GetMailboxesStatistics/{organizationDistinguishedName}")]
        [HttpGet]
        public ExchangeItemStatistics[] GetMailboxesStatistics(String organizationDistinguishedName)
        {
            return _service.GetMailboxesStatistics(organizationDistinguishedName);
        }


        [Route("AddAcceptedDomain")]
        [HttpPost]
        public void AddAcceptedDomain([FromBody] String domain)
        {
            _service.AddAcceptedDomain(domain);
        }


        [FromBody]
        public class ChangeAcceptedDomainTypeArgs
        {
            public String domain { get; set; }
            public ExchangeAcceptedDomainType domainType { get; set; }
        }
        [Route("ChangeAcceptedDomainType")]
        [HttpPost]
        public void ChangeAcceptedDomainType([FromBody] ChangeAcceptedDomainTypeArgs body)
        {
            _service.ChangeAcceptedDomainType(body.domain, body.domainType);
        }


        [Route("GetAuthoritativeDomains")]
        [HttpGet]
        public String[] GetAuthoritativeDomains()
        {
            return _service.GetAuthoritativeDomains();
        }


        [Route("DeleteAuthoritativeDomain")]
        [HttpPost]
        public void DeleteAuthoritativeDomain([FromBody] String domain)
        {
            _service.DeleteAuthoritativeDomain(domain);
        }


        [Route("DeleteMailbox/{accountName}")]
        [HttpDelete]
        public void DeleteMailbox(String accountName)
        {
            _service.DeleteMailbox(accountName);
        }


        [HttpGet]
        [Route("DisableMailbox/{accountName}")]
        public void DisableMailbox(String accountName)
        {
            _service.DisableMailbox(accountName);
        }


        [HttpGet]
        [Route("GetMailboxGeneralSettings/{accountName}")]
        public ExchangeMailbox GetMailboxGeneralSettings(String accountName)
        {
            return _service.GetMailboxGeneralSettings(accountName);
        }


        [Route("GetMailboxesGeneralSettings")]
        [HttpPost]
        public ExchangeMailbox[] GetMailboxesGeneralSettings([FromBody] String[] accountsNames)
        {
            return _service.GetMailboxesGeneralSettings(accountsNames);
        }


        [Route("SetMailboxGeneralSettings/{accountName}/{hideFromAddressBook}/{disabled}")]
        [HttpPatch]
        public void SetMailboxGeneralSettings(String accountName, bool hideFromAddressBook, bool disabled)
        {
            _service.SetMailboxGeneralSettings(accountName, hideFromAddressBook, disabled);
        }


        [HttpGet]
        [Route("GetMailboxMailFlowSettings/{accountName}")]
        public ExchangeMailbox GetMailboxMailFlowSettings(String accountName)
        {
            return _service.GetMailboxMailFlowSettings(accountName);
        }


        [FromBody]
        public class SetMailboxMailFlowSettingsArgs
        {
            public String accountName { get; set; }
            public Boolean enableForwarding;
            public Boolean forwardToBoth;
            public String forwardingAccountName { get; set; }
            public String[] sendOnBehalfAccounts { get; set; }
            public String[] acceptAccounts { get; set; }
            public String[] rejectAccounts { get; set; }
            public Boolean requireSenderAuthentication;
        }
        [Route("SetMailboxMailFlowSettings")]
        [HttpPost]
        public void SetMailboxMailFlowSettings([FromBody] SetMailboxMailFlowSettingsArgs body)
        {
            _service.SetMailboxMailFlowSettings(body.accountName, body.enableForwarding, body.forwardingAccountName, body.forwardToBoth, body.sendOnBehalfAccounts, body.acceptAccounts, body.rejectAccounts, body.requireSenderAuthentication);
        }


        [Route("GetMailboxAdvancedSettings/{accountName}")]
        [HttpGet]
        public ExchangeMailbox GetMailboxAdvancedSettings(String accountName)
        {
            return _service.GetMailboxAdvancedSettings(accountName);
        }


        [FromBody]
        public class SetMailboxAdvancedSettingsArgs
        {
            public String organizationId { get; set; }
            public String accountName { get; set; }
            public Boolean enablePOP;
            public Boolean enableIMAP;
            public Boolean enableOWA;
            public Boolean enableMAPI;
            public Boolean enableActiveSync;
            public Int64 issueWarningKB;
            public Int64 prohibitSendKB;
            public Int64 prohibitSendReceiveKB;
            public Int32 keepDeletedItemsDays;
            public Int32 maxRecipients;
            public Int32 maxSendMessageSizeKB;
            public Int32 maxReceiveMessageSizeKB;
            public Boolean enabledLitigationHold;
            public Int64 recoverabelItemsSpace;
            public Int64 recoverabelItemsWarning;
            public String litigationHoldUrl { get; set; }
            public String litigationHoldMsg { get; set; }
            public Int32 litigationHoldDuration;
        }
        [Route("SetMailboxAdvancedSettings")]
        [HttpPost]
        public void SetMailboxAdvancedSettings([FromBody] SetMailboxAdvancedSettingsArgs body)
        {
            _service.SetMailboxAdvancedSettings(body.organizationId, body.accountName, body.enablePOP, body.enableIMAP, body.enableOWA, body.enableMAPI, body.enableActiveSync, body.issueWarningKB, body.prohibitSendKB, body.prohibitSendReceiveKB, body.keepDeletedItemsDays, body.maxRecipients, body.maxSendMessageSizeKB, body.maxReceiveMessageSizeKB, body.enabledLitigationHold, body.recoverabelItemsSpace, body.recoverabelItemsWarning, body.litigationHoldUrl, body.litigationHoldMsg, body.litigationHoldDuration);
        }


        [Route("GetMailboxEmailAddresses/{accountName}")]
        [HttpGet]
        public ExchangeEmailAddress[] GetMailboxEmailAddresses(String accountName)
        {
            return _service.GetMailboxEmailAddresses(accountName);
        }


        [FromBody]
        public class SetMailboxEmailAddressesArgs
        {
            public String accountName { get; set; }
            public String[] emailAddresses { get; set; }
        }
        [HttpPost]
        [Route("SetMailboxEmailAddresses")]
        public void SetMailboxEmailAddresses([FromBody] SetMailboxEmailAddressesArgs body)
        {
            _service.SetMailboxEmailAddresses(body.accountName, body.emailAddresses);
        }



        [FromBody]
        public class SetMailboxPrimaryEmailAddressArgs
        {
            public String accountName { get; set; }
            public String emailAddress { get; set; }
        }
        [Route("SetMailboxPrimaryEmailAddress")]
        [HttpPost]
        public void SetMailboxPrimaryEmailAddress([FromBody] SetMailboxPrimaryEmailAddressArgs body)
        {
            _service.SetMailboxPrimaryEmailAddress(body.accountName, body.emailAddress);
        }



        [FromBody]
        public class SetMailboxTypeArgs
        {
            public String accountName { get; set; }
            public String type { get; set; }
        }
        [Route("SetMailboxType")]
        [HttpPost]
        public void SetMailboxType([FromBody] SetMailboxTypeArgs body)
        {
            _service.SetMailboxType(body.accountName, body.type);
        }


        [FromBody]
        public class SetMailboxPermissionsArgs
        {
            public String organizationId { get; set; }
            public String accountName { get; set; }
            public String[] sendAsAccounts { get; set; }
            public String[] fullAccessAccounts { get; set; }
            public String[] onBehalfOfAccounts { get; set; }
            public ExchangeAccount[] calendarAccounts { get; set; }
            public ExchangeAccount[] contactAccounts { get; set; }
        }
        [Route("SetMailboxPermissions")]
        [HttpPost]
        public void SetMailboxPermissions([FromBody] SetMailboxPermissionsArgs body)
        {
            _service.SetMailboxPermissions(body.organizationId, body.accountName, body.sendAsAccounts, body.fullAccessAccounts, body.onBehalfOfAccounts, body.calendarAccounts, body.contactAccounts);
        }


        [Route("GetMailboxPermissions/{organizationId}/{accountName}")]
        [HttpGet]
        public ExchangeMailbox GetMailboxPermissions(String organizationId, String accountName)
        {
            return _service.GetMailboxPermissions(organizationId, accountName);
        }



        [Route("GetMailboxStatistics/{accountName}")]
        [HttpGet]
        public ExchangeMailboxStatistics GetMailboxStatistics(String accountName)
        {
            return _service.GetMailboxStatistics(accountName);
        }


        [Route("GetMailboxesStatisticsForAccounts")]
        [HttpPost]
        public ExchangeMailboxStatistics[] GetMailboxesStatisticsForAccounts([FromBody] String[] accountNames)
        {
            return _service.GetMailboxesStatisticsForAccounts(accountNames);
        }


        [HttpGet]
        [Route("GetOOO/{accountName}")]
        public ExchangeOOO GetOOO(String accountName)
        {
            return _service.GetOOO(accountName);
        }


        [FromBody]
        public class SetOOOArgs
        {
            public String accountName { get; set; }
            public ExchangeOOO exchangeOoo;
        }
        [Route("SetOOO")]
        [HttpPost]
        public void SetOOO([FromBody] SetOOOArgs body)
        {
            _service.SetOOO(body.accountName, body.exchangeOoo);
        }


        [Route("SetDefaultPublicFolderMailbox/{id}/{organizationId}/{organizationDistinguishedName}")]
        [HttpPatch]
        public String[] SetDefaultPublicFolderMailbox(String id, String organizationId, String organizationDistinguishedName)
        {
            return _service.SetDefaultPublicFolderMailbox(id, organizationId, organizationDistinguishedName);
        }


        [FromBody]
        public class CreateJournalingContactArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public String contactDisplayName { get; set; }
            public String contactAccountName { get; set; }
            public String contactEmail { get; set; }
            public String defaultOrganizationDomain { get; set; }
        }
        [HttpPost]
        [Route("CreateJournalingContact")]
        public void CreateJournalingContact([FromBody] CreateJournalingContactArgs body)
        {
            _service.CreateJournalingContact(body.organizationId, body.organizationDistinguishedName, body.contactDisplayName, body.contactAccountName, body.contactEmail, body.defaultOrganizationDomain);
        }


        [Route("GetSendConnectors")]
        [HttpGet]
        public ExchangeSendConnector[] GetSendConnectors()
        {
            return _service.GetSendConnectors();
        }


        [HttpGet]
        [Route("GetSendConnector/{name}")]
        public ExchangeSendConnector GetSendConnector(String name)
        {
            return _service.GetSendConnector(name);
        }


        [Route("SetSendConnector")]
        [HttpPost]
        public void SetSendConnector([FromBody] ExchangeSendConnector sendConnector)
        {
            _service.SetSendConnector(sendConnector);
        }


        [HttpDelete]
        [Route("RemoveSendConnector/{name}")]
        public void RemoveSendConnector(String name)
        {
            _service.RemoveSendConnector(name);
        }


        [Route("GetJournalingRule")]
        [HttpPost]
        public JournalingEmailRule GetJournalingRule([FromBody] String email)
        {
            return _service.GetJournalingRule(email);
        }



        [FromBody]
        public class AddJournalingRuleArgs
        {
            public String recipientEmail { get; set; }
            public String journalingEmail { get; set; }
            public JournalingRuleScope scope { get; set; }
        }
        [Route("AddJournalingRule")]
        [HttpPost]
        public Int32 AddJournalingRule([FromBody] AddJournalingRuleArgs body)
        {
            return _service.AddJournalingRule(body.recipientEmail, body.journalingEmail, body.scope);
        }


        [Route("RemoveJournalingRule")]
        [HttpPost]
        public void RemoveJournalingRule([FromBody] String recipientEmail)
        {
            _service.RemoveJournalingRule(recipientEmail);
        }


        [FromBody]
        public class CreateContactArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public String contactDisplayName { get; set; }
            public String contactAccountName { get; set; }
            public String contactEmail { get; set; }
            public String defaultOrganizationDomain { get; set; }
        }
        [HttpPost]
        [Route("CreateContact")]
        public void CreateContact([FromBody] CreateContactArgs body)
        {
            _service.CreateContact(body.organizationId, body.organizationDistinguishedName, body.contactDisplayName, body.contactAccountName, body.contactEmail, body.defaultOrganizationDomain);
        }


        [Route("DeleteContact/{accountName}")]
        [HttpDelete]
        public void DeleteContact(String accountName)
        {
            _service.DeleteContact(accountName);
        }


        [HttpGet]
        [Route("GetContactGeneralSettings/{accountName}")]
        public ExchangeContact GetContactGeneralSettings(String accountName)
        {
            return _service.GetContactGeneralSettings(accountName);
        }


        [FromBody]
        public class SetContactGeneralSettingsArgs
        {
            public String accountName { get; set; }
            public String displayName { get; set; }
            public String email { get; set; }
            public Boolean hideFromAddressBook;
            public String firstName { get; set; }
            public String initials { get; set; }
            public String lastName { get; set; }
            public String address { get; set; }
            public String city { get; set; }
            public String state { get; set; }
            public String zip { get; set; }
            public String country { get; set; }
            public String jobTitle { get; set; }
            public String company { get; set; }
            public String department { get; set; }
            public String office { get; set; }
            public String managerAccountName { get; set; }
            public String businessPhone { get; set; }
            public String fax { get; set; }
            public String homePhone { get; set; }
            public String mobilePhone { get; set; }
            public String pager { get; set; }
            public String webPage { get; set; }
            public String notes { get; set; }
            public Int32 useMapiRichTextFormat;
            public String defaultDomain { get; set; }
        }
        [Route("SetContactGeneralSettings")]
        [HttpPost]
        public void SetContactGeneralSettings([FromBody] SetContactGeneralSettingsArgs body)
        {
            _service.SetContactGeneralSettings(body.accountName, body.displayName, body.email, body.hideFromAddressBook, body.firstName, body.initials, body.lastName, body.address, body.city, body.state, body.zip, body.country, body.jobTitle, body.company, body.department, body.office, body.managerAccountName, body.businessPhone, body.fax, body.homePhone, body.mobilePhone, body.pager, body.webPage, body.notes, body.useMapiRichTextFormat, body.defaultDomain);
        }


        [Route("GetContactMailFlowSettings/{accountName}")]
        [HttpGet]
        public ExchangeContact GetContactMailFlowSettings(String accountName)
        {
            return _service.GetContactMailFlowSettings(accountName);
        }


        [FromBody]
        public class SetContactMailFlowSettingsArgs
        {
            public String accountName { get; set; }
            public String[] acceptAccounts { get; set; }
            public String[] rejectAccounts { get; set; }
            public Boolean requireSenderAuthentication;
        }
        [Route("SetContactMailFlowSettings")]
        [HttpPost]
        public void SetContactMailFlowSettings([FromBody] SetContactMailFlowSettingsArgs body)
        {
            _service.SetContactMailFlowSettings(body.accountName, body.acceptAccounts, body.rejectAccounts, body.requireSenderAuthentication);
        }


        [FromBody]
        public class CreateDistributionListArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public String displayName { get; set; }
            public String accountName { get; set; }
            public String name { get; set; }
            public String domain { get; set; }
            public String[] managedBy { get; set; }
            public String[] addressLists { get; set; }
            public ImportInfo importInfo;

        }
        [HttpPost]
        [Route("CreateDistributionList")]
        public void CreateDistributionList([FromBody] CreateDistributionListArgs body)
        {
            _service.CreateDistributionList(body.organizationId, body.organizationDistinguishedName, body.displayName, body.accountName, body.name, body.domain, body.managedBy, body.addressLists, body.importInfo);
        }


        [HttpDelete]
        [Route("DeleteDistributionList/{accountName}")]
        public void DeleteDistributionList(String accountName)
        {
            _service.DeleteDistributionList(accountName);
        }


        [HttpGet]
        [Route("GetDistributionListGeneralSettings/{accountName}")]
        public ExchangeDistributionList GetDistributionListGeneralSettings(String accountName)
        {
            return _service.GetDistributionListGeneralSettings(accountName);
        }


        [FromBody]
        public class SetDistributionListGeneralSettingsArgs
        {
            public String accountName { get; set; }
            public String displayName { get; set; }
            public Boolean hideFromAddressBook;
            public ExchangeAccount[] managedBy { get; set; }
            public ExchangeAccount[] members { get; set; }
            public String notes { get; set; }
            public String[] addressLists { get; set; }
        }
        [Route("SetDistributionListGeneralSettings")]
        [HttpPost]
        public void SetDistributionListGeneralSettings([FromBody] SetDistributionListGeneralSettingsArgs body)
        {
            _service.SetDistributionListGeneralSettings(body.accountName, body.displayName, body.hideFromAddressBook, body.managedBy, body.members, body.notes, body.addressLists);
        }


        [Route("GetDistributionListMailFlowSettings/{accountName}")]
        [HttpGet]
        public ExchangeDistributionList GetDistributionListMailFlowSettings(String accountName)
        {
            return _service.GetDistributionListMailFlowSettings(accountName);
        }


        [FromBody]
        public class SetDistributionListMailFlowSettingsArgs
        {
            public String accountName { get; set; }
            public String[] acceptAccounts { get; set; }
            public String[] rejectAccounts { get; set; }
            public Boolean requireSenderAuthentication;
            public String[] addressLists { get; set; }
        }
        [HttpPost]
        [Route("SetDistributionListMailFlowSettings")]
        public void SetDistributionListMailFlowSettings([FromBody] SetDistributionListMailFlowSettingsArgs body)
        {
            _service.SetDistributionListMailFlowSettings(body.accountName, body.acceptAccounts, body.rejectAccounts, body.requireSenderAuthentication, body.addressLists);
        }

        [Route("GetDistributionListEmailAddresses/{accountName}")]
        [HttpGet]
        public ExchangeEmailAddress[] GetDistributionListEmailAddresses(String accountName)
        {
            return _service.GetDistributionListEmailAddresses(accountName);
        }


        [FromBody]
        public class SetDistributionListEmailAddressesArgs
        {
            public String accountName { get; set; }
            public String[] emailAddresses { get; set; }
            public String[] addressLists { get; set; }
        }
        [Route("SetDistributionListEmailAddresses")]
        [HttpPost]
        public void SetDistributionListEmailAddresses([FromBody] SetDistributionListEmailAddressesArgs body)
        {
            _service.SetDistributionListEmailAddresses(body.accountName, body.emailAddresses, body.addressLists);
        }


        [FromBody]
        public class SetDistributionListPrimaryEmailAddressArgs
        {
            public String accountName { get; set; }
            public String emailAddress { get; set; }
            public String[] addressLists { get; set; }
        }
        [HttpPost]
        [Route("SetDistributionListPrimaryEmailAddress")]
        public void SetDistributionListPrimaryEmailAddress([FromBody] SetDistributionListPrimaryEmailAddressArgs body)
        {
            _service.SetDistributionListPrimaryEmailAddress(body.accountName, body.emailAddress, body.addressLists);
        }


        [FromBody]
        public class SetDistributionListPermissionsArgs
        {
            public String organizationId { get; set; }
            public String accountName { get; set; }
            public String[] sendAsAccounts { get; set; }
            public String[] sendOnBehalfAccounts { get; set; }
            public String[] addressLists { get; set; }
        }
        [Route("SetDistributionListPermissions")]
        [HttpPost]
        public void SetDistributionListPermissions([FromBody] SetDistributionListPermissionsArgs body)
        {
            _service.SetDistributionListPermissions(body.organizationId, body.accountName, body.sendAsAccounts, body.sendOnBehalfAccounts, body.addressLists);
        }


        [HttpGet]
        [Route("GetDistributionListPermissions/{organizationId}/{accountName}")]
        public ExchangeDistributionList GetDistributionListPermissions(String organizationId, String accountName)
        {
            return _service.GetDistributionListPermissions(organizationId, accountName);
        }


        [FromBody]
        public class SetDisclaimerArgs
        {
            public String organizationDistinguishedName { get; set; }
            public String name { get; set; }
            public String text { get; set; }
            public String organizationId { get; set; }
        }
        [Route("SetDisclaimer")]
        [HttpPost]
        public int SetDisclaimer([FromBody] SetDisclaimerArgs body)
        {
            return _service.SetDisclaimer(body.organizationDistinguishedName, body.name, body.text, body.organizationId);
        }


        [Route("RemoveDisclaimer/{name}/{organizationId}")]
        [HttpDelete]
        public int RemoveDisclaimer(String name, String organizationId)
        {
            return _service.RemoveDisclaimer(name, organizationId);
        }


        [FromBody]
        public class AddDisclamerMemberArgs
        {
            public String name { get; set; }
            public String member { get; set; }
            public String organizationId { get; set; }
        }
        [HttpPost]
        [Route("AddDisclamerMember")]
        public int AddDisclamerMember([FromBody] AddDisclamerMemberArgs body)
        {
            return _service.AddDisclamerMember(body.name, body.member, body.organizationId);
        }


        [FromBody]
        public class RemoveDisclamerMemberArgs
        {
            public String name { get; set; }
            public String member { get; set; }
            public String organizationId { get; set; }
        }
        [Route("RemoveDisclamerMember")]
        [HttpPost]
        public int RemoveDisclamerMember([FromBody] RemoveDisclamerMemberArgs body)
        {
            return _service.RemoveDisclamerMember(body.name, body.member, body.organizationId);
        }


        [HttpGet]
        [Route("RenameDisclamer/{name}/{newName}/{organizationId}")]
        public int RenameDisclamer(String name, String newName, String organizationId)
        {
            return _service.RenameDisclamer(name, newName, organizationId);
        }


        [FromBody]
        public class CreatePublicFolderArgs
        {
            public String organizationDistinguishedName { get; set; }
            public String organizationId { get; set; }
            public String securityGroup { get; set; }
            public String parentFolder { get; set; }
            public String folderName { get; set; }
            public Boolean mailEnabled;
            public String accountName { get; set; }
            public String name { get; set; }
            public String domain { get; set; }
        }
        [Route("CreatePublicFolder")]
        [HttpPost]
        public void CreatePublicFolder([FromBody] CreatePublicFolderArgs body)
        {
            _service.CreatePublicFolder(body.organizationDistinguishedName, body.organizationId, body.securityGroup, body.parentFolder, body.folderName, body.mailEnabled, body.accountName, body.name, body.domain);
        }


        [FromBody]
        public class DeletePublicFolderArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
        }
        [HttpPost]
        [Route("DeletePublicFolder")]
        public void DeletePublicFolder([FromBody] DeletePublicFolderArgs body)
        {
            _service.DeletePublicFolder(body.organizationId, body.folder);
        }


        [FromBody]
        public class EnableMailPublicFolderArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
            public String accountName { get; set; }
            public String name { get; set; }
            public String domain { get; set; }
        }
        [HttpPost]
        [Route("EnableMailPublicFolder")]
        public void EnableMailPublicFolder([FromBody] EnableMailPublicFolderArgs body)
        {
            _service.EnableMailPublicFolder(body.organizationId, body.folder, body.accountName, body.name, body.domain);
        }


        [FromBody]
        public class DisableMailPublicFolderArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
        }
        [HttpPost]
        [Route("DisableMailPublicFolder")]
        public void DisableMailPublicFolder([FromBody] DisableMailPublicFolderArgs body)
        {
            _service.DisableMailPublicFolder(body.organizationId, body.folder);
        }


        [FromBody]
        public class GetPublicFolderGeneralSettingsArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
        }
        [Route("GetPublicFolderGeneralSettings")]
        [HttpPost]
        public ExchangePublicFolder GetPublicFolderGeneralSettings([FromBody] GetPublicFolderGeneralSettingsArgs body)
        {
            return _service.GetPublicFolderGeneralSettings(body.organizationId, body.folder);
        }

        [FromBody]
        public class SetPublicFolderGeneralSettingsArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
            public Boolean hideFromAddressBook;
            public String newFolderName { get; set; }
            public ExchangeAccount[] accounts { get; set; }
        }
        [HttpPost]
        [Route("SetPublicFolderGeneralSettings")]
        public void SetPublicFolderGeneralSettings([FromBody] SetPublicFolderGeneralSettingsArgs body)
        {
            _service.SetPublicFolderGeneralSettings(body.organizationId, body.folder, body.newFolderName, body.hideFromAddressBook, body.accounts);
        }


        [FromBody]
        public class GetPublicFolderMailFlowSettingsArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
        }
        [Route("GetPublicFolderMailFlowSettings")]
        [HttpPost]
        public ExchangePublicFolder GetPublicFolderMailFlowSettings([FromBody] GetPublicFolderMailFlowSettingsArgs body)
        {
            return _service.GetPublicFolderMailFlowSettings(body.organizationId, body.folder);
        }


        [FromBody]
        public class SetPublicFolderMailFlowSettingsArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
            public String[] acceptAccounts { get; set; }
            public String[] rejectAccounts { get; set; }
            public Boolean requireSenderAuthentication;
        }
        [HttpPost]
        [Route("SetPublicFolderMailFlowSettings")]
        public void SetPublicFolderMailFlowSettings([FromBody] SetPublicFolderMailFlowSettingsArgs body)
        {
            _service.SetPublicFolderMailFlowSettings(body.organizationId, body.folder, body.acceptAccounts, body.rejectAccounts, body.requireSenderAuthentication);
        }

        [FromBody]
        public class GetPublicFolderEmailAddressesArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
        }
        [HttpPost]
        [Route("GetPublicFolderEmailAddresses")]
        public ExchangeEmailAddress[] GetPublicFolderEmailAddresses([FromBody] GetPublicFolderEmailAddressesArgs body)
        {
            return _service.GetPublicFolderEmailAddresses(body.organizationId, body.folder);
        }


        [FromBody]
        public class SetPublicFolderEmailAddressesArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
            public String[] emailAddresses { get; set; }
        }
        [Route("SetPublicFolderEmailAddresses")]
        [HttpPost]
        public void SetPublicFolderEmailAddresses([FromBody] SetPublicFolderEmailAddressesArgs body)
        {
            _service.SetPublicFolderEmailAddresses(body.organizationId, body.folder, body.emailAddresses);
        }


        [FromBody]
        public class SetPublicFolderPrimaryEmailAddressArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
            public String emailAddress { get; set; }
        }
        [Route("SetPublicFolderPrimaryEmailAddress")]
        [HttpPost]
        public void SetPublicFolderPrimaryEmailAddress([FromBody] SetPublicFolderPrimaryEmailAddressArgs body)
        {
            _service.SetPublicFolderPrimaryEmailAddress(body.organizationId, body.folder, body.emailAddress);
        }


        [FromBody]
        public class GetPublicFoldersStatisticsArgs
        {
            public String organizationId { get; set; }
            public String[] folders { get; set; }
        }
        [Route("GetPublicFoldersStatistics")]
        [HttpPost]
        public ExchangeItemStatistics[] GetPublicFoldersStatistics([FromBody] GetPublicFoldersStatisticsArgs body)
        {
            return _service.GetPublicFoldersStatistics(body.organizationId, body.folders);
        }


        [FromBody]
        public class GetPublicFoldersRecursiveArgs
        {
            public String organizationId { get; set; }
            public String parent { get; set; }
        }
        [Route("GetPublicFoldersRecursive")]
        [HttpPost]
        public String[] GetPublicFoldersRecursive([FromBody] GetPublicFoldersRecursiveArgs body)
        {
            return _service.GetPublicFoldersRecursive(body.organizationId, body.parent);
        }


        [FromBody]
        public class GetPublicFolderSizeArgs
        {
            public String organizationId { get; set; }
            public String folder { get; set; }
        }
        [HttpPost]
        [Route("GetPublicFolderSize")]
        public Int64 GetPublicFolderSize([FromBody] GetPublicFolderSizeArgs body)
        {
            return _service.GetPublicFolderSize(body.organizationId, body.folder);
        }


        [FromBody]
        public class CreateOrganizationRootPublicFolderArgs
        {
            public String organizationId { get; set; }
            public String organizationDistinguishedName { get; set; }
            public String securityGroup { get; set; }
            public String organizationDomain { get; set; }
        }
        [Route("CreateOrganizationRootPublicFolder")]
        [HttpPost]
        public String CreateOrganizationRootPublicFolder([FromBody] CreateOrganizationRootPublicFolderArgs body)
        {
            return _service.CreateOrganizationRootPublicFolder(body.organizationId, body.organizationDistinguishedName, body.securityGroup, body.organizationDomain);
        }




        [Route("CreateOrganizationActiveSyncPolicy/{organizationId}")]
        [HttpPost]
        public void CreateOrganizationActiveSyncPolicy(String organizationId)
        {
            _service.CreateOrganizationActiveSyncPolicy(organizationId);
        }


        [Route("GetActiveSyncPolicy/{organizationId}")]
        [HttpGet]
        public ExchangeActiveSyncPolicy GetActiveSyncPolicy(String organizationId)
        {
            return _service.GetActiveSyncPolicy(organizationId);
        }


        [FromBody]
        public class SetActiveSyncPolicyArgs
        {
            public String id { get; set; }
            public Boolean allowNonProvisionableDevices;
            public Boolean attachmentsEnabled;
            public Int32 maxAttachmentSizeKB;
            public Boolean uncAccessEnabled;
            public Boolean wssAccessEnabled;
            public Boolean devicePasswordEnabled;
            public Boolean alphanumericPasswordRequired;
            public Boolean passwordRecoveryEnabled;
            public Boolean deviceEncryptionEnabled;
            public Boolean allowSimplePassword;
            public Int32 maxPasswordFailedAttempts;
            public Int32 minPasswordLength;
            public Int32 inactivityLockMin;
            public Int32 passwordExpirationDays;
            public Int32 passwordHistory;
            public Int32 refreshInterval;
        }
        [Route("SetActiveSyncPolicy")]
        [HttpPost]
        public void SetActiveSyncPolicy([FromBody] SetActiveSyncPolicyArgs body)
        {
            _service.SetActiveSyncPolicy(body.id, body.allowNonProvisionableDevices, body.attachmentsEnabled, body.maxAttachmentSizeKB, body.uncAccessEnabled, body.wssAccessEnabled, body.devicePasswordEnabled, body.alphanumericPasswordRequired, body.passwordRecoveryEnabled, body.deviceEncryptionEnabled, body.allowSimplePassword, body.maxPasswordFailedAttempts, body.minPasswordLength, body.inactivityLockMin, body.passwordExpirationDays, body.passwordHistory, body.refreshInterval);
        }


        [Route("GetMobileDevices/{accountName}")]
        [HttpGet]
        public ExchangeMobileDevice[] GetMobileDevices(String accountName)
        {
            return _service.GetMobileDevices(accountName);
        }


        [HttpGet]
        [Route("GetMobileDevice/{id}")]
        public ExchangeMobileDevice GetMobileDevice(String id)
        {
            return _service.GetMobileDevice(id);
        }


    #endregion
    }
}
