/*
 * Reads the settings for deleting one organization user from the top task's parameters and
 * converts each to its type. It passes them together in a single DeleteUserTaskExecuteDataModel to
 * the organization controller. The public constants are the parameter keys this task reads, so the
 * values must be stored under exactly these names. Any exception, whether from conversion or from
 * the deletion itself, is written to the task log and not rethrown.
 */
using System;
using System.Collections.Generic;
using TalleRex.Core.Common.HostedSolution;
using TalleRex.CoreEnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Extensions;

namespace TalleRex.EnterpriseServer
{
    public class DeleteUserTask : SchedulerTask
    {
        public const string TaskId = "SCHEDULE_TASK_DELETE_USER";

        public const string ItemIdParam = "ITEM_ID";
        public const string AccountIdParam = "ACCOUNT_ID";
        public const string ArchiveParam = "ARCHIVE";
        public const string ArchiveOnlineMailboxParam = "ARCHIVE_ONLINE_MAILBOX";
        public const string EmailForwardsXmlParam = "EMAIL_FORWARDINGS_XML";
        public const string OnlineEmailForwardsXmlParam = "ONLINE_EMAIL_FORWARDINGS_XML";
        public const string DeletedByIdParam = "DELETED_BY_ID";
        public const string DeletedAccountLinkParam = "DELETED_ACCOUNT_LINK";
        public const string LeaveO365Param = "LEAVE_O365";
        public const string DeleteFromRemoteAdParam = "DELETE_FROM_REMOTE_AD";
        public const string IgnoreDeletePersonalFolderSettingsParam = "IGNORE_DELETE_PERSONAL_FOLDER_SETTINGS";
        public const string IsDeletePersonalFolderParam = "IS_DELETE_PERSONAL_FOLDER";
        public const string PFDriveLetterParam = "PF_DRIVE_LETTER";
        public const string PFReassignToNewAccountIdParam = "PF_REASSIGN_TO_NEW_ACCOUNT_ID";
        public const string IsArchiveUserParam = "IS_ARCHIVE_USER";

        private readonly Lazy<IOrganizationController> _organizationController;
        private readonly Lazy<ITaskManager> _taskManager;

        public DeleteUserTask(Lazy<IOrganizationController> organizationController, Lazy<ITaskManager> taskManager)
        {
            _taskManager = taskManager;
            _organizationController = organizationController;
        }

        public override void DoWork()
        {
            try
            {
                // Convert.ToInt32 and Convert.ToBoolean turn a null value into 0 or false, so a
                // missing number or flag does not throw. A non-numeric or non-boolean string does
                // throw, and the catch below logs it.
                var accountId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(AccountIdParam));
                var itemId = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(ItemIdParam));

                var archive = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue(ArchiveParam));
                var archiveOnlineMailbox = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue(ArchiveOnlineMailboxParam));

                // The forwarding lists arrive as XML strings. ToString is called directly, so a
                // null parameter value throws here and the deletion is never started.
                var forwards = ObjectUtils.Deserialize<List<ExchangeMailForwarding>>(_taskManager.Value.TopTask.GetParamValue(EmailForwardsXmlParam).ToString());
                var forwardsOnline = ObjectUtils.Deserialize<List<ExchangeOnlineMailForwarding>>(_taskManager.Value.TopTask.GetParamValue(OnlineEmailForwardsXmlParam).ToString());

                var deletedBy = Convert.ToInt32(_taskManager.Value.TopTask.GetParamValue(DeletedByIdParam));
                // Convert.ToString turns a null value into an empty string, so missing text
                // parameters arrive as empty strings.
                var deletedAccountLink = Convert.ToString(_taskManager.Value.TopTask.GetParamValue(DeletedAccountLinkParam));

                var leaveO365 = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue(LeaveO365Param));
                var deleteFromRemoteAd = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue(DeleteFromRemoteAdParam));

                var ignoreDeletePersonalFolderSettings = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue(IgnoreDeletePersonalFolderSettingsParam));

                var isDeletePersonalFolder = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue(IsDeletePersonalFolderParam));
                var pfDriveLetter = Convert.ToString(_taskManager.Value.TopTask.GetParamValue(PFDriveLetterParam));
                // The reassign target id is passed on as text, not converted to a number.
                var pfReassignToNewAccountId = Convert.ToString(_taskManager.Value.TopTask.GetParamValue(PFReassignToNewAccountIdParam));

                var isArchiveUser = Convert.ToBoolean(_taskManager.Value.TopTask.GetParamValue(IsArchiveUserParam));

                // Every value is read before this call, so a bad parameter stops the task before
                // any part of the deletion begins. Note the renamings: ARCHIVE becomes
                // EnableForceArchive, ARCHIVE_ONLINE_MAILBOX becomes
                // EnableExchangeOnlineMailboxArchive, and LEAVE_O365 becomes LeaveO365User.
                _organizationController.Value.DeleteUserTaskExecute(new DeleteUserTaskExecuteDataModel()
                {
                    AccountId = accountId,
                    ItemId = itemId,
                    EnableForceArchive = archive,
                    EnableExchangeOnlineMailboxArchive = archiveOnlineMailbox,
                    Forwards = forwards,
                    ForwardsOnline = forwardsOnline,
                    DeletedBy = deletedBy,
                    DeletedAccountLink = deletedAccountLink,
                    LeaveO365User = leaveO365,
                    DeleteFromRemoteAd = deleteFromRemoteAd,
                    IgnoreDeletePersonalFolderSettings = ignoreDeletePersonalFolderSettings,
                    IsDeletePersonalFolder = isDeletePersonalFolder,
                    PFDriveLetter = pfDriveLetter,
                    PFReassignToNewAccountId = pfReassignToNewAccountId,
                    IsArchiveUser = isArchiveUser
                });
            }
            catch (Exception ex)
            {
                _taskManager.Value.WriteError(ex);
            }
        }
    }
}
