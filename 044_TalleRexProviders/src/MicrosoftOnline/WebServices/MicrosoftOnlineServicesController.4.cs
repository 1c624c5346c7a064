namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Web.Http;

    using TalleRex.Core;
    using TalleRex.Core.Web;
    using TalleRex.Providers.Common;
    using TalleRex.Providers.ExchangeOnlineServices;
    using TalleRex.Providers.HostedSolution;
    using TalleRex.Providers.MicrosoftOnlineServices;
    using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;

    [TalleRex.Core.Web.SecurityPolicyAttribute("ServerPolicy")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("")]
    [System.ComponentModel.ToolboxItemAttribute(false)]
    [RoutePrefix("MicrosoftOnlineServices")]
    public partial class MicrosoftOnlineServicesController : System.Web.Http.ApiController
    {

        private MicrosoftOnlineServices _service = new MicrosoftOnlineServices();

        [FromBodyAttribute]
        public class GetExportMailboxProcessStateHashArgs
        {
			public string processInfoFilePath { get; set; }

			public int processState;
        }

        [HttpPost, Route("GetExportMailboxProcessStateHash")]
        public int GetExportMailboxProcessStateHash([FromBodyAttribute] GetExportMailboxProcessStateHashArgs body)
        {
            return _service.GetExportMailboxProcessStateHash(body.processInfoFilePath,body.processState);
        }

        [FromBodyAttribute]
        public class PersonalStorageRootFolderAddSubFolderArgs
        {
			public string pstFile { get; set; }

			public string folder { get; set; }
        }

        [HttpPost, Route("PersonalStorageRootFolderAddSubFolder")]
        public void PersonalStorageRootFolderAddSubFolder([FromBodyAttribute] PersonalStorageRootFolderAddSubFolderArgs body)
        {
            _service.PersonalStorageRootFolderAddSubFolder(body.pstFile,body.folder);
        }

        [FromBodyAttribute]
        public class CreateFoldersInPstArgs
        {
			public string pstFileName { get; set; }

			public EwsFolder[] folders { get; set; }

			public EwsFolderChange[] foldersChanges { get; set; }

			public string primaryPstMailboxFolder { get; set; }
        }

        [HttpPost, Route("CreateFoldersInPst")]
        public void CreateFoldersInPst([FromBodyAttribute] CreateFoldersInPstArgs body)
        {
            _service.CreateFoldersInPst(body.pstFileName,body.folders,body.foldersChanges,body.primaryPstMailboxFolder);
        }

        [FromBodyAttribute]
        public class GetFolderIdFromPstArgs
        {
			public string pstFileName { get; set; }

			public string primaryPstMailboxFolder { get; set; }

			public EwsFolderChange[] foldersChanges { get; set; }

			public EwsFolder fcFolder;
        }

        [HttpPost, Route("GetFolderIdFromPst")]
        public string GetFolderIdFromPst([FromBodyAttribute] GetFolderIdFromPstArgs body)
        {
            return _service.GetFolderIdFromPst(body.pstFileName,body.primaryPstMailboxFolder,body.foldersChanges,body.fcFolder);
        }

        [FromBodyAttribute]
        public class AddMessageToPstFolderArgs
        {
			public string pstFileName { get; set; }

			public string folderIdFromPst { get; set; }

			public string folderClass { get; set; }

			public byte[] mapiMessage { get; set; }
        }

        [HttpPost, Route("AddMessageToPstFolder")]
        public void AddMessageToPstFolder([FromBodyAttribute] AddMessageToPstFolderArgs body)
        {
            _service.AddMessageToPstFolder(body.pstFileName,body.folderIdFromPst,body.folderClass,body.mapiMessage);
        }

        [FromBodyAttribute]
        public class AddCalendarToPstFolderArgs
        {
			public string pstFileName { get; set; }

			public string folderIdFromPst { get; set; }

			public string folderClass { get; set; }

			public byte[] calendar { get; set; }
        }

        [HttpPost, Route("AddCalendarToPstFolder")]
        public void AddCalendarToPstFolder([FromBodyAttribute] AddCalendarToPstFolderArgs body)
        {
            _service.AddCalendarToPstFolder(body.pstFileName,body.folderIdFromPst,body.folderClass,body.calendar);
        }

        [FromBodyAttribute]
        public class AddContactToPstFolderArgs
        {
			public string pstFileName { get; set; }

			public string folderIdFromPst { get; set; }

			public string folderClass { get; set; }

			public byte[] contact { get; set; }
        }

        [HttpPost, Route("AddContactToPstFolder")]
        public void AddContactToPstFolder([FromBodyAttribute] AddContactToPstFolderArgs body)
        {
            _service.AddContactToPstFolder(body.pstFileName,body.folderIdFromPst,body.folderClass,body.contact);
        }

        [FromBodyAttribute]
        public class AddTaskToPstFolderArgs
        {
			public string pstFileName { get; set; }

			public string folderIdFromPst { get; set; }

			public string folderClass { get; set; }

			public byte[] task { get; set; }
        }

        [HttpPost, Route("AddTaskToPstFolder")]
        public void AddTaskToPstFolder([FromBodyAttribute] AddTaskToPstFolderArgs body)
        {
            _service.AddTaskToPstFolder(body.pstFileName,body.folderIdFromPst,body.folderClass,body.task);
        }

        [FromBodyAttribute]
        public class AddItemsToPstArgs
        {
			public string pstFileName { get; set; }

			public MessageForSavingToPst[] mapiMessages { get; set; }
        }

        [HttpPost, Route("AddItemsToPst")]
        public void AddItemsToPst([FromBodyAttribute] AddItemsToPstArgs body)
        {
            _service.AddItemsToPst(body.pstFileName,body.mapiMessages);
        }

        [FromBodyAttribute]
        public class WriteExportMailboxProcessItemArgs
        {
			public string uidOfItem { get; set; }

			public FileNameContainer processInfoFile;
        }

        [HttpPost, Route("WriteExportMailboxProcessItem")]
        public void WriteExportMailboxProcessItem([FromBodyAttribute] WriteExportMailboxProcessItemArgs body)
        {
            _service.WriteExportMailboxProcessItem(body.uidOfItem,body.processInfoFile);
        }

        [FromBodyAttribute]
        public class ChangePstFolderClassArgs
        {
			public string pstFileName { get; set; }

			public string folderIdFromPst { get; set; }

			public string folderClass { get; set; }
        }

        [HttpPost, Route("ChangePstFolderClass")]
        public void ChangePstFolderClass([FromBodyAttribute] ChangePstFolderClassArgs body)
        {
            _service.ChangePstFolderClass(body.pstFileName,body.folderIdFromPst,body.folderClass);
        }

        [FromBodyAttribute]
        public class GetGuestUserArgs
        {
			public string objectId { get; set; }

			public OrganizationO365Settings o365Settings;
        }

        [HttpPost, Route("GetGuestUser")]
        public MicrosoftOnlineGuestUser GetGuestUser([FromBodyAttribute] GetGuestUserArgs body)
        {
            return _service.GetGuestUser(body.objectId,body.o365Settings);
        }

        [FromBodyAttribute]
        public class RemoveGuestUserArgs
        {
			public string objectId { get; set; }

			public OrganizationO365Settings o365Settings;
        }

        [HttpPost, Route("RemoveGuestUser")]
        public void RemoveGuestUser([FromBodyAttribute] RemoveGuestUserArgs body)
        {
            _service.RemoveGuestUser(body.objectId,body.o365Settings);
        }

        [FromBodyAttribute]
        public class InviteGuestUserArgs
        {
			public string email { get; set; }

			public string inviteMessage { get; set; }

			public string redirectUrl { get; set; }

			public OrganizationO365Settings o365Settings;
        }

        [HttpPost, Route("InviteGuestUser")]
        public MicrosoftOnlineGuestUser InviteGuestUser([FromBodyAttribute] InviteGuestUserArgs body)
        {
            return _service.InviteGuestUser(body.email,body.inviteMessage,body.redirectUrl,body.o365Settings);
        }

        [FromBodyAttribute]
        public class RemoveMailboxRuleArgs
        {
			public string organizationId { get; set; }

			public string accountName { get; set; }

			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("RemoveMailboxRule")]
        public void RemoveMailboxRule([FromBodyAttribute] RemoveMailboxRuleArgs body)
        {
            _service.RemoveMailboxRule(body.organizationId,body.accountName,body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class UpdateMailboxRuleArgs
        {
			public string organizationId { get; set; }

			public string accountName { get; set; }

			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineMailboxRule rule;
        }

        [HttpPost, Route("UpdateMailboxRule")]
        public void UpdateMailboxRule([FromBodyAttribute] UpdateMailboxRuleArgs body)
        {
            _service.UpdateMailboxRule(body.organizationId,body.accountName,body.identity,body.credentials,body.rule);
        }

        [FromBodyAttribute]
        public class MoveMailboxRuleArgs
        {
			public string organizationId { get; set; }

			public string accountName { get; set; }

			public string identity { get; set; }

			public bool moveUp;

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("MoveMailboxRule")]
        public void MoveMailboxRule([FromBodyAttribute] MoveMailboxRuleArgs body)
        {
            _service.MoveMailboxRule(body.organizationId,body.accountName,body.identity,body.moveUp,body.credentials);
        }

        [FromBodyAttribute]
        public class CreateMailboxRuleArgs
        {
			public string organizationId { get; set; }

			public string accountName { get; set; }

			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineMailboxRule rule;
        }

        [HttpPost, Route("CreateMailboxRule")]
        public void CreateMailboxRule([FromBodyAttribute] CreateMailboxRuleArgs body)
        {
            _service.CreateMailboxRule(body.organizationId,body.accountName,body.credentials,body.rule);
        }

        [FromBodyAttribute]
        public class GetMailboxRulesArgs
        {
			public string organizationid { get; set; }

			public string accountName { get; set; }

			public ExchangeOnlineCredentials credentials;

			public string identity { get; set; }
        }

        [HttpPost, Route("GetMailboxRules")]
        public System.Array GetMailboxRules([FromBodyAttribute] GetMailboxRulesArgs body)
        {
            return _service.GetMailboxRules(body.organizationid,body.accountName,body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class EnableMailboxRuleArgs
        {
			public string accountName { get; set; }

			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("EnableMailboxRule")]
        public void EnableMailboxRule([FromBodyAttribute] EnableMailboxRuleArgs body)
        {
            _service.EnableMailboxRule(body.accountName,body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class DisableMailboxRuleArgs
        {
			public string accountName { get; set; }

			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("DisableMailboxRule")]
        public void DisableMailboxRule([FromBodyAttribute] DisableMailboxRuleArgs body)
        {
            _service.DisableMailboxRule(body.accountName,body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class GetTransportRulesArgs
        {
			public ExchangeOnlineCredentials credentials;

			[OptionalField]
			[DefaultFieldValue(false)]
			public bool getOnlyBasicInfo;

			public string identity { get; set; }
        }

        [HttpPost, Route("GetTransportRules")]
        public ExchangeOnlineTransportRule[] GetTransportRules([FromBodyAttribute] GetTransportRulesArgs body)
        {
            return _service.GetTransportRules(body.credentials,body.getOnlyBasicInfo,body.identity);
        }

        [FromBodyAttribute]
        public class CreateTransportRuleArgs
        {
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineTransportRule rule;
        }

        [HttpPost, Route("CreateTransportRule")]
        public void CreateTransportRule([FromBodyAttribute] CreateTransportRuleArgs body)
        {
            _service.CreateTransportRule(body.credentials,body.rule);
        }

        [FromBodyAttribute]
        public class UpdateTransportRuleArgs
        {
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineTransportRule rule;
        }

        [HttpPost, Route("UpdateTransportRule")]
        public void UpdateTransportRule([FromBodyAttribute] UpdateTransportRuleArgs body)
        {
            _service.UpdateTransportRule(body.credentials,body.rule);
        }

        [FromBodyAttribute]
        public class RemoveTransportRuleArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("RemoveTransportRule")]
        public void RemoveTransportRule([FromBodyAttribute] RemoveTransportRuleArgs body)
        {
            _service.RemoveTransportRule(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class EnableTransportRuleArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("EnableTransportRule")]
        public void EnableTransportRule([FromBodyAttribute] EnableTransportRuleArgs body)
        {
            _service.EnableTransportRule(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class DisableTransportRuleArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("DisableTransportRule")]
        public void DisableTransportRule([FromBodyAttribute] DisableTransportRuleArgs body)
        {
            _service.DisableTransportRule(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class UpdateTransportRulePriorityArgs
        {
			public string identity { get; set; }

			public int priority;

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("UpdateTransportRulePriority")]
        public void UpdateTransportRulePriority([FromBodyAttribute] UpdateTransportRulePriorityArgs body)
        {
            _service.UpdateTransportRulePriority(body.identity,body.priority,body.credentials);
        }

        [FromBodyAttribute]
        public class GetExchangeOnlineDynamicDistributionGroupsArgs
        {
			public ExchangeOnlineCredentials credentials;

			public string identity { get; set; }
        }

        [HttpPost, Route("GetExchangeOnlineDynamicDistributionGroups")]
        public System.Array GetExchangeOnlineDynamicDistributionGroups([FromBodyAttribute] GetExchangeOnlineDynamicDistributionGroupsArgs body)
        {
            return _service.GetExchangeOnlineDynamicDistributionGroups(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class CreateExchangeOnlineDynamicDistributionGroupArgs
        {
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineDynamicDistributionGroup group;
        }

        [HttpPost, Route("CreateExchangeOnlineDynamicDistributionGroup")]
        public void CreateExchangeOnlineDynamicDistributionGroup([FromBodyAttribute] CreateExchangeOnlineDynamicDistributionGroupArgs body)
        {
            _service.CreateExchangeOnlineDynamicDistributionGroup(body.credentials,body.group);
        }

        [FromBodyAttribute]
        public class UpdateExchangeOnlineDynamicDistributionGroupArgs
        {
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineDynamicDistributionGroup group;
        }

        [HttpPost, Route("UpdateExchangeOnlineDynamicDistributionGroup")]
        public void UpdateExchangeOnlineDynamicDistributionGroup([FromBodyAttribute] UpdateExchangeOnlineDynamicDistributionGroupArgs body)
        {
            _service.UpdateExchangeOnlineDynamicDistributionGroup(body.credentials,body.group);
        }

        [FromBodyAttribute]
        public class RemoveExchangeOnlineDynamicDistributionGroupArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("RemoveExchangeOnlineDynamicDistributionGroup")]
        public void RemoveExchangeOnlineDynamicDistributionGroup([FromBodyAttribute] RemoveExchangeOnlineDynamicDistributionGroupArgs body)
        {
            _service.RemoveExchangeOnlineDynamicDistributionGroup(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class GetDynamicDistributionGroupMailTipArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetDynamicDistributionGroupMailTip")]
        public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip([FromBodyAttribute] GetDynamicDistributionGroupMailTipArgs body)
        {
            return _service.GetDynamicDistributionGroupMailTip(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class UpdateDynamicDistributionGroupMailTipArgs
        {
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineDynamicDistributionGroupMailTip group;
        }

        [HttpPost, Route("UpdateDynamicDistributionGroupMailTip")]
        public void UpdateDynamicDistributionGroupMailTip([FromBodyAttribute] UpdateDynamicDistributionGroupMailTipArgs body)
        {
            _service.UpdateDynamicDistributionGroupMailTip(body.credentials,body.group);
        }

        [FromBodyAttribute]
        public class GetDynamicDistributionGroupDeliveryManagementArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetDynamicDistributionGroupDeliveryManagement")]
        public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement([FromBodyAttribute] GetDynamicDistributionGroupDeliveryManagementArgs body)
        {
            return _service.GetDynamicDistributionGroupDeliveryManagement(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class UpdateDynamicDistributionGroupDeliveryManagementArgs
        {
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineDynamicDistributionGroupDeliveryManagement group;
        }

        [HttpPost, Route("UpdateDynamicDistributionGroupDeliveryManagement")]
        public void UpdateDynamicDistributionGroupDeliveryManagement([FromBodyAttribute] UpdateDynamicDistributionGroupDeliveryManagementArgs body)
        {
            _service.UpdateDynamicDistributionGroupDeliveryManagement(body.credentials,body.group);
        }

        [FromBodyAttribute]
        public class GetDynamicDistributionGroupDelegationArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetDynamicDistributionGroupDelegation")]
        public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation([FromBodyAttribute] GetDynamicDistributionGroupDelegationArgs body)
        {
            return _service.GetDynamicDistributionGroupDelegation(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class UpdateDynamicDistributionGroupDelegationArgs
        {
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineDynamicDistributionGroupDelegation group;
        }

        [HttpPost, Route("UpdateDynamicDistributionGroupDelegation")]
        public void UpdateDynamicDistributionGroupDelegation([FromBodyAttribute] UpdateDynamicDistributionGroupDelegationArgs body)
        {
            _service.UpdateDynamicDistributionGroupDelegation(body.credentials,body.group);
        }

        [FromBodyAttribute]
        public class GetDynamicDistributionGroupMessageApprovalArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetDynamicDistributionGroupMessageApproval")]
        public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval([FromBodyAttribute] GetDynamicDistributionGroupMessageApprovalArgs body)
        {
            return _service.GetDynamicDistributionGroupMessageApproval(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class UpdateDynamicDistributionGroupMessageApprovalArgs
        {
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineDynamicDistributionGroupMessageApproval group;
        }

        [HttpPost, Route("UpdateDynamicDistributionGroupMessageApproval")]
        public void UpdateDynamicDistributionGroupMessageApproval([FromBodyAttribute] UpdateDynamicDistributionGroupMessageApprovalArgs body)
        {
            _service.UpdateDynamicDistributionGroupMessageApproval(body.credentials,body.group);
        }

        [FromBodyAttribute]
        public class GetDynamicDistributionGroupEmailOptionsArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetDynamicDistributionGroupEmailOptions")]
        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions([FromBodyAttribute] GetDynamicDistributionGroupEmailOptionsArgs body)
        {
            return _service.GetDynamicDistributionGroupEmailOptions(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class UpdateDynamicDistributionGroupEmailOptionsArgs
        {
			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineDynamicDistributionGroupEmailOptions group;
        }

        [HttpPost, Route("UpdateDynamicDistributionGroupEmailOptions")]
        public void UpdateDynamicDistributionGroupEmailOptions([FromBodyAttribute] UpdateDynamicDistributionGroupEmailOptionsArgs body)
        {
            _service.UpdateDynamicDistributionGroupEmailOptions(body.credentials,body.group);
        }

        [FromBodyAttribute]
        public class AddMailboxPermissionFullAccessArgs
        {
			public string accessForIdentity { get; set; }

			public string accessByIdentity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("AddMailboxPermissionFullAccess")]
        public void AddMailboxPermissionFullAccess([FromBodyAttribute] AddMailboxPermissionFullAccessArgs body)
        {
            _service.AddMailboxPermissionFullAccess(body.accessForIdentity,body.accessByIdentity,body.credentials);
        }

        [FromBodyAttribute]
        public class IsMailboxPermissionFullAccessExistArgs
        {
			public string accessForIdentity { get; set; }

			public string accessByIdentity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("IsMailboxPermissionFullAccessExist")]
        public bool IsMailboxPermissionFullAccessExist([FromBodyAttribute] IsMailboxPermissionFullAccessExistArgs body)
        {
            return _service.IsMailboxPermissionFullAccessExist(body.accessForIdentity,body.accessByIdentity,body.credentials);
        }

        [FromBodyAttribute]
        public class GetExchangeOnlineMailboxUsageAndLimitOnlyArgs
        {
			public string mailboxName { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetExchangeOnlineMailboxUsageAndLimitOnly")]
        public double GetExchangeOnlineMailboxUsageAndLimitOnly([FromBodyAttribute] GetExchangeOnlineMailboxUsageAndLimitOnlyArgs body)
        {
            return _service.GetExchangeOnlineMailboxUsageAndLimitOnly(body.mailboxName,body.credentials);
        }

        [FromBodyAttribute]
        public class AddAipLabelAndProtectDocumentArgs
        {
			public byte[] document { get; set; }

			public string fileExtension { get; set; }

			public System.Guid labelId;

			public CustomPermissions customPermissions;
        }

        [HttpPost, Route("AddAipLabelAndProtectDocument")]
        public byte[] AddAipLabelAndProtectDocument([FromBodyAttribute] AddAipLabelAndProtectDocumentArgs body)
        {
            return _service.AddAipLabelAndProtectDocument(body.document,body.fileExtension,body.labelId,body.customPermissions);
        }

        [FromBodyAttribute]
        public class ContactExistWithEmailArgs
        {
			public string email { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("ContactExistWithEmail")]
        public bool ContactExistWithEmail([FromBodyAttribute] ContactExistWithEmailArgs body)
        {
            return _service.ContactExistWithEmail(body.email,body.credentials);
        }

        [FromBodyAttribute]
        public class GetMailContactsArgs
        {
			public ExchangeOnlineCredentials credentials;

			public long filter;
        }

        [HttpPost, Route("GetMailContacts")]
        public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact[] GetMailContacts([FromBodyAttribute] GetMailContactsArgs body)
        {
            return _service.GetMailContacts(body.credentials,body.filter);
        }

        [FromBodyAttribute]
        public class RemoveContactArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("RemoveContact")]
        public void RemoveContact([FromBodyAttribute] RemoveContactArgs body)
        {
            _service.RemoveContact(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class CreateContactArgs
        {
			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineCreateContact newContact;
        }

        [HttpPost, Route("CreateContact")]
        public void CreateContact([FromBodyAttribute] CreateContactArgs body)
        {
            _service.CreateContact(body.credentials,body.newContact);
        }

        [FromBodyAttribute]
        public class GetContactArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetContact")]
        public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact GetContact([FromBodyAttribute] GetContactArgs body)
        {
            return _service.GetContact(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class SetContactArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContact contact;
        }

        [HttpPost, Route("SetContact")]
        public void SetContact([FromBodyAttribute] SetContactArgs body)
        {
            _service.SetContact(body.identity,body.credentials,body.contact);
        }

        [FromBodyAttribute]
        public class GetContactMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetContactMailFlow")]
        public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow GetContactMailFlow([FromBodyAttribute] GetContactMailFlowArgs body)
        {
            return _service.GetContactMailFlow(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class SetContactMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow contactFlow;
        }

        [HttpPost, Route("SetContactMailFlow")]
        public void SetContactMailFlow([FromBodyAttribute] SetContactMailFlowArgs body)
        {
            _service.SetContactMailFlow(body.identity,body.credentials,body.contactFlow);
        }

        [HttpGet, Route("TestConnection")]
        public bool TestConnection()
        {
            return _service.TestConnection();
        }

        [FromBodyAttribute]
        public class EnableMailboxArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("EnableMailbox")]
        public void EnableMailbox([FromBodyAttribute] EnableMailboxArgs body)
        {
            _service.EnableMailbox(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class DisableMailboxArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("DisableMailbox")]
        public void DisableMailbox([FromBodyAttribute] DisableMailboxArgs body)
        {
            _service.DisableMailbox(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class GetMailboxOofSettingsArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetMailboxOofSettings")]
        public ExchangeOnlineOutOfOffice GetMailboxOofSettings([FromBodyAttribute] GetMailboxOofSettingsArgs body)
        {
            return _service.GetMailboxOofSettings(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class SetMailboxOofSettingsArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineOutOfOffice settings;
        }

        [HttpPost, Route("SetMailboxOofSettings")]
        public void SetMailboxOofSettings([FromBodyAttribute] SetMailboxOofSettingsArgs body)
        {
            _service.SetMailboxOofSettings(body.credentials,body.identity,body.settings);
        }

        [FromBodyAttribute]
        public class GetMailboxMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetMailboxMailFlow")]
        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow([FromBodyAttribute] GetMailboxMailFlowArgs body)
        {
            return _service.GetMailboxMailFlow(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class SetMailboxMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineMailboxMailFlow mailFlow;
        }

        [HttpPost, Route("SetMailboxMailFlow")]
        public void SetMailboxMailFlow([FromBodyAttribute] SetMailboxMailFlowArgs body)
        {
            _service.SetMailboxMailFlow(body.identity,body.credentials,body.mailFlow);
        }

        [FromBodyAttribute]
        public class GetExchangeOnlineMailboxArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetExchangeOnlineMailbox")]
        public ExchangeOnlineMailbox GetExchangeOnlineMailbox([FromBodyAttribute] GetExchangeOnlineMailboxArgs body)
        {
            return _service.GetExchangeOnlineMailbox(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class GetRetentionPolicyTagArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetRetentionPolicyTag")]
        public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag([FromBodyAttribute] GetRetentionPolicyTagArgs body)
        {
            return _service.GetRetentionPolicyTag(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class CreateRetentionPolicyTagArgs
        {
			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag;
        }

        [HttpPost, Route("CreateRetentionPolicyTag")]
        public void CreateRetentionPolicyTag([FromBodyAttribute] CreateRetentionPolicyTagArgs body)
        {
            _service.CreateRetentionPolicyTag(body.credentials,body.tag);
        }

        [FromBodyAttribute]
        public class UpdateRetentionPolicyTagArgs
        {
			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag;
        }

        [HttpPost, Route("UpdateRetentionPolicyTag")]
        public void UpdateRetentionPolicyTag([FromBodyAttribute] UpdateRetentionPolicyTagArgs body)
        {
            _service.UpdateRetentionPolicyTag(body.credentials,body.tag);
        }

        [FromBodyAttribute]
        public class RemoveRetentionPolicyTagArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("RemoveRetentionPolicyTag")]
        public void RemoveRetentionPolicyTag([FromBodyAttribute] RemoveRetentionPolicyTagArgs body)
        {
            _service.RemoveRetentionPolicyTag(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class GetRetentionPolicyArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetRetentionPolicy")]
        public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy GetRetentionPolicy([FromBodyAttribute] GetRetentionPolicyArgs body)
        {
            return _service.GetRetentionPolicy(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class CreateRetentionPolicyArgs
        {
			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy;
        }

        [HttpPost, Route("CreateRetentionPolicy")]
        public void CreateRetentionPolicy([FromBodyAttribute] CreateRetentionPolicyArgs body)
        {
            _service.CreateRetentionPolicy(body.credentials,body.policy);
        }

        [FromBodyAttribute]
        public class UpdateRetentionPolicyArgs
        {
			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy;
        }

        [HttpPost, Route("UpdateRetentionPolicy")]
        public void UpdateRetentionPolicy([FromBodyAttribute] UpdateRetentionPolicyArgs body)
        {
            _service.UpdateRetentionPolicy(body.credentials,body.policy);
        }

        [FromBodyAttribute]
        public class RemoveRetentionPolicyArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("RemoveRetentionPolicy")]
        public void RemoveRetentionPolicy([FromBodyAttribute] RemoveRetentionPolicyArgs body)
        {
            _service.RemoveRetentionPolicy(body.identity,body.credentials);
        }

        [FromBodyAttribute]
        public class DeleteDistributionGroupArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("DeleteDistributionGroup")]
        public void DeleteDistributionGroup([FromBodyAttribute] DeleteDistributionGroupArgs body)
        {
            _service.DeleteDistributionGroup(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class GetDistributionGroupGeneralSettingsArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetDistributionGroupGeneralSettings")]
        public TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings([FromBodyAttribute] GetDistributionGroupGeneralSettingsArgs body)
        {
            return _service.GetDistributionGroupGeneralSettings(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class SetDistributionGroupGeneralSettingsArgs
        {
			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings;
        }

        [HttpPost, Route("SetDistributionGroupGeneralSettings")]
        public void SetDistributionGroupGeneralSettings([FromBodyAttribute] SetDistributionGroupGeneralSettingsArgs body)
        {
            _service.SetDistributionGroupGeneralSettings(body.credentials,body.newSettings);
        }

        [FromBodyAttribute]
        public class GetDistributionGroupEmailAdressesArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetDistributionGroupEmailAdresses")]
        public System.Collections.Generic.List<TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses([FromBodyAttribute] GetDistributionGroupEmailAdressesArgs body)
        {
            return _service.GetDistributionGroupEmailAdresses(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class SetDistributionGroupEmailAdressesArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineEmailAddress[] addresses;
        }

        [HttpPost, Route("SetDistributionGroupEmailAdresses")]
        public void SetDistributionGroupEmailAdresses([FromBodyAttribute] SetDistributionGroupEmailAdressesArgs body)
        {
            _service.SetDistributionGroupEmailAdresses(body.credentials,body.identity,body.addresses);
        }

        [FromBodyAttribute]
        public class CheckEmailAdressesAvailabilityArgs
        {
			public string address { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("CheckEmailAdressesAvailability")]
        public bool CheckEmailAdressesAvailability([FromBodyAttribute] CheckEmailAdressesAvailabilityArgs body)
        {
            return _service.CheckEmailAdressesAvailability(body.credentials,body.address);
        }

        [FromBodyAttribute]
        public class GetExchangeOnlineDistributionGroupArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetExchangeOnlineDistributionGroup")]
        public ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup([FromBodyAttribute] GetExchangeOnlineDistributionGroupArgs body)
        {
            return _service.GetExchangeOnlineDistributionGroup(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class UpdateDistributionGroupMemberOfArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMemberUpdate[] updates;
        }

        [HttpPost, Route("UpdateDistributionGroupMemberOf")]
        public void UpdateDistributionGroupMemberOf([FromBodyAttribute] UpdateDistributionGroupMemberOfArgs body)
        {
            _service.UpdateDistributionGroupMemberOf(body.credentials,body.identity,body.updates);
        }

        [FromBodyAttribute]
        public class GetDistributionGroupPermissionsArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetDistributionGroupPermissions")]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions([FromBodyAttribute] GetDistributionGroupPermissionsArgs body)
        {
            return _service.GetDistributionGroupPermissions(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class SetDistributionGroupPermissionsArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions permissions;
        }

        [HttpPost, Route("SetDistributionGroupPermissions")]
        public void SetDistributionGroupPermissions([FromBodyAttribute] SetDistributionGroupPermissionsArgs body)
        {
            _service.SetDistributionGroupPermissions(body.credentials,body.identity,body.permissions);
        }

        [FromBodyAttribute]
        public class GetDistributionGroupMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetDistributionGroupMailFlow")]
        public TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow([FromBodyAttribute] GetDistributionGroupMailFlowArgs body)
        {
            return _service.GetDistributionGroupMailFlow(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class SetDistributionGroupMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow mailFlow;
        }

        [HttpPost, Route("SetDistributionGroupMailFlow")]
        public void SetDistributionGroupMailFlow([FromBodyAttribute] SetDistributionGroupMailFlowArgs body)
        {
            _service.SetDistributionGroupMailFlow(body.credentials,body.identity,body.mailFlow);
        }

        [FromBodyAttribute]
        public class GetAccountArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("GetAccount")]
        public ExchangeOnlineAccount GetAccount([FromBodyAttribute] GetAccountArgs body)
        {
            return _service.GetAccount(body.credentials,body.identity);
        }
    }
}
