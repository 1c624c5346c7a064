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
        public class UpdateRetentionPolicyArgs
        {
			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy;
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
            _service.RemoveRetentionPolicy(body.credentials, body.identity);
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
        public TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings([FromBodyAttribute] GetDistributionGroupGeneralSettingsArgs body)
        {
            return _service.GetDistributionGroupGeneralSettings(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class SetDistributionGroupGeneralSettingsArgs
        {
			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings;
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
        public System.Collections.Generic.List<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses([FromBodyAttribute] GetDistributionGroupEmailAdressesArgs body)
        {
            return _service.GetDistributionGroupEmailAdresses(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class SetDistributionGroupEmailAdressesArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public System.Collections.Generic.List<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress> addresses;
        }

        [HttpPost, Route("SetDistributionGroupEmailAdresses")]
        public void SetDistributionGroupEmailAdresses([FromBodyAttribute] SetDistributionGroupEmailAdressesArgs body)
        {
            _service.SetDistributionGroupEmailAdresses(body.credentials, body.identity, body.addresses);
        }

        [FromBodyAttribute]
        public class CheckEmailAdressesAvailabilityArgs
        {
			public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress address { get; set; }

			public ExchangeOnlineCredentials credentials;
        }

        [HttpPost, Route("CheckEmailAdressesAvailability")]
        public bool CheckEmailAdressesAvailability([FromBodyAttribute] CheckEmailAdressesAvailabilityArgs body)
        {
            return _service.CheckEmailAdressesAvailability(body.credentials, body.address);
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

			public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineDistributionGroupMemberOfUpdate updates;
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
        public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions([FromBodyAttribute] GetDistributionGroupPermissionsArgs body)
        {
            return _service.GetDistributionGroupPermissions(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class SetDistributionGroupPermissionsArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineDistributionGroupPermissions permissions;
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
        public TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow([FromBodyAttribute] GetDistributionGroupMailFlowArgs body)
        {
            return _service.GetDistributionGroupMailFlow(body.credentials,body.identity);
        }

        [FromBodyAttribute]
        public class SetDistributionGroupMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupMailFlow mailFlow;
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

        [HttpPost, Route("SetMailboxMailFlow")]
        public void SetMailboxMailFlow([FromBodyAttribute] SetMailboxMailFlowArgs body)
        {
            _service.SetMailboxMailFlow(body.credentials, body.identity, body.mailFlow);
        }


        [FromBodyAttribute]
        public class SetMailboxMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public ExchangeOnlineMailboxMailFlow mailFlow;
        }


        [HttpPost, Route("AddContactToPstFolder")]
        public void AddContactToPstFolder([FromBodyAttribute] AddContactToPstFolderArgs body)
        {
            _service.AddContactToPstFolder(body.pstFileName,body.folderIdFromPst,body.folderClass,body.contact);
        }


        [FromBodyAttribute]
        public class AddContactToPstFolderArgs
        {
			public string pstFileName { get; set; }

			public string folderIdFromPst { get; set; }

			public string folderClass { get; set; }

			public byte[] contact { get; set; }
        }


        [HttpPost, Route("CreateContact")]
        public void CreateContact([FromBodyAttribute] CreateContactArgs body)
        {
            _service.CreateContact(body.credentials,body.newContact);
        }


        [FromBodyAttribute]
        public class CreateContactArgs
        {
			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineCreateContact newContact;
        }


        [HttpPost, Route("GetMailboxMailFlow")]
        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow([FromBodyAttribute] GetMailboxMailFlowArgs body)
        {
            return _service.GetMailboxMailFlow(body.credentials, body.identity);
        }


        [FromBodyAttribute]
        public class GetMailboxMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;
        }


        [HttpPost, Route("GetExchangeOnlineMailboxUsageAndLimitOnly")]
        public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxUsageLimitOnly GetExchangeOnlineMailboxUsageAndLimitOnly([FromBodyAttribute] GetExchangeOnlineMailboxUsageAndLimitOnlyArgs body)
        {
            return _service.GetExchangeOnlineMailboxUsageAndLimitOnly(body.credentials, body.mailboxName);
        }


        [FromBodyAttribute]
        public class GetExchangeOnlineMailboxUsageAndLimitOnlyArgs
        {
			public string mailboxName { get; set; }

			public ExchangeOnlineCredentials credentials;
        }


        [HttpPost, Route("GetMailContacts")]
        public System.Collections.Generic.List<TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsTableItem> GetMailContacts([FromBodyAttribute] GetMailContactsArgs body)
        {
            return _service.GetMailContacts(body.credentials,body.filter);
        }


        [FromBodyAttribute]
        public class GetMailContactsArgs
        {
			public ExchangeOnlineCredentials credentials;

			public long filter;
        }


        [HttpPost, Route("AddCalendarToPstFolder")]
        public void AddCalendarToPstFolder([FromBodyAttribute] AddCalendarToPstFolderArgs body)
        {
            _service.AddCalendarToPstFolder(body.pstFileName,body.folderIdFromPst,body.folderClass,body.calendar);
        }


        [FromBodyAttribute]
        public class AddCalendarToPstFolderArgs
        {
			public string pstFileName { get; set; }

			public string folderIdFromPst { get; set; }

			public string folderClass { get; set; }

			public byte[] calendar { get; set; }
        }


        [HttpPost, Route("SetContactMailFlow")]
        public void SetContactMailFlow([FromBodyAttribute] SetContactMailFlowArgs body)
        {
            _service.SetContactMailFlow(body.credentials, body.identity, body.contactFlow);
        }


        [FromBodyAttribute]
        public class SetContactMailFlowArgs
        {
			public string identity { get; set; }

			public ExchangeOnlineCredentials credentials;

			public TalleRex.Providers.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow contactFlow;
        }


        [HttpPost, Route("AddTaskToPstFolder")]
        public void AddTaskToPstFolder([FromBodyAttribute] AddTaskToPstFolderArgs body)
        {
            _service.AddTaskToPstFolder(body.pstFileName,body.folderIdFromPst,body.folderClass,body.task);
        }


        [FromBodyAttribute]
        public class AddTaskToPstFolderArgs
        {
			public string pstFileName { get; set; }

			public string folderIdFromPst { get; set; }

			public string folderClass { get; set; }

			public byte[] task { get; set; }
        }


        [HttpPost, Route("WriteExportMailboxProcessItem")]
        public void WriteExportMailboxProcessItem([FromBodyAttribute] WriteExportMailboxProcessItemArgs body)
        {
            _service.WriteExportMailboxProcessItem(body.processInfoFile, body.uidOfItem);
        }


        [FromBodyAttribute]
        public class WriteExportMailboxProcessItemArgs
        {
			public string uidOfItem { get; set; }

			public FileNameContainer processInfoFile;
        }


        [HttpPost, Route("AddAipLabelAndProtectDocument")]
        public byte[] AddAipLabelAndProtectDocument([FromBodyAttribute] AddAipLabelAndProtectDocumentArgs body)
        {
            return _service.AddAipLabelAndProtectDocument(body.document, body.labelId, body.customPermissions, body.fileExtension);
        }


        [FromBodyAttribute]
        public class AddAipLabelAndProtectDocumentArgs
        {
			public byte[] document { get; set; }

			public string fileExtension { get; set; }

			public System.Guid labelId;

			public CustomPermissions customPermissions;
        }


        [HttpPost, Route("GetFolderIdFromPst")]
        public string GetFolderIdFromPst([FromBodyAttribute] GetFolderIdFromPstArgs body)
        {
            return _service.GetFolderIdFromPst(body.pstFileName,body.primaryPstMailboxFolder,body.foldersChanges,body.fcFolder);
        }


        [FromBodyAttribute]
        public class GetFolderIdFromPstArgs
        {
			public string pstFileName { get; set; }

			public string primaryPstMailboxFolder { get; set; }

			public EwsFolderChange[] foldersChanges { get; set; }

			public EwsFolder fcFolder;
        }


        [HttpPost, Route("CreateFoldersInPst")]
        public void CreateFoldersInPst([FromBodyAttribute] CreateFoldersInPstArgs body)
        {
            _service.CreateFoldersInPst(body.pstFileName,body.folders,body.foldersChanges,body.primaryPstMailboxFolder);
        }


        [FromBodyAttribute]
        public class CreateFoldersInPstArgs
        {
			public string pstFileName { get; set; }

			public EwsFolder[] folders { get; set; }

			public EwsFolderChange[] foldersChanges { get; set; }

			public string primaryPstMailboxFolder { get; set; }
        }


        [HttpPost, Route("AddItemsToPst")]
        public void AddItemsToPst([FromBodyAttribute] AddItemsToPstArgs body)
        {
            _service.AddItemsToPst(body.pstFileName,body.mapiMessages);
        }


        [FromBodyAttribute]
        public class AddItemsToPstArgs
        {
			public string pstFileName { get; set; }

			public MessageForSavingToPst[] mapiMessages { get; set; }
        }


        [HttpPost, Route("GetExportMailboxProcessStateHash")]
        public System.Collections.Generic.HashSet<string> GetExportMailboxProcessStateHash([FromBodyAttribute] GetExportMailboxProcessStateHashArgs body)
        {
            return _service.GetExportMailboxProcessStateHash(body.processInfoFilePath,body.processState);
        }


        [FromBodyAttribute]
        public class GetExportMailboxProcessStateHashArgs
        {
			public string processInfoFilePath { get; set; }

			public int processState;
        }

    }
}
