/*
 * Unpacks the parameters of a scheduled user-deletion task and hands them, as one
 * DeleteUserTaskExecuteDataModel, to OrganizationController.DeleteUserTaskExecute, which does the
 * actual deletion. Each value is read from TaskManager.TopTask by its key constant and converted
 * to its target type. The two forwarding lists arrive as serialized text and are deserialized with
 * ObjectUtils. Any exception from reading, converting or executing is logged with
 * TaskManager.WriteError and not rethrown, and the task does not remove its own schedule.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Code.Common.Controllers;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.DomainLookup.Zones;
using TalleRex.Providers.HostedSolution;

namespace TalleRex.EnterpriseServer
{
    public class DeleteUserTask : SchedulerTask
    {
        /// <summary>
        /// Identifier string for this task type, exposed as a public constant.
        /// </summary>
        public const string TaskId = "SCHEDULE_TASK_DELETE_USER";

        /// <summary>
        /// Parameter keys: DoWork looks up each value by these exact strings, so whatever schedules
        /// the task must store its parameters under the same names.
        /// </summary>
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


        public override void DoWork()
        {
            try
            {
                // A null parameter value converts to 0 for the integer reads and to false for the
                // boolean reads. Text that is not a number, or is not "True" or "False", makes
                // Convert throw FormatException, which the catch below logs.
                int accountId = Convert.ToInt32(TaskManager.TopTask.GetParamValue(AccountIdParam));
                int itemId = Convert.ToInt32(TaskManager.TopTask.GetParamValue(ItemIdParam));
                bool enableForceArchive = Convert.ToBoolean(TaskManager.TopTask.GetParamValue(ArchiveParam));
                bool enableExchangeOnlineMailboxArchive = Convert.ToBoolean(TaskManager.TopTask.GetParamValue(ArchiveOnlineMailboxParam));
                // Unlike the other reads, these two call ToString() directly, so a missing
                // forwarding parameter throws NullReferenceException and the deletion is logged
                // and skipped.
                List<ExchangeMailForwarding> forwards = ObjectUtils.Deserialize<List<ExchangeMailForwarding>>(TaskManager.TopTask.GetParamValue(EmailForwardsXmlParam).ToString());
                List<ExchangeOnlineMailForwarding> forwardsOnline = ObjectUtils.Deserialize<List<ExchangeOnlineMailForwarding>>(TaskManager.TopTask.GetParamValue(OnlineEmailForwardsXmlParam).ToString());
                int deletedBy = Convert.ToInt32(TaskManager.TopTask.GetParamValue(DeletedByIdParam));
                string deletedAccountLink = Convert.ToString(TaskManager.TopTask.GetParamValue(DeletedAccountLinkParam));
                bool leaveO365User = Convert.ToBoolean(TaskManager.TopTask.GetParamValue(LeaveO365Param));
                bool deleteFromRemoteAd = Convert.ToBoolean(TaskManager.TopTask.GetParamValue(DeleteFromRemoteAdParam));
                bool ignoreDeletePersonalFolderSettings = Convert.ToBoolean(TaskManager.TopTask.GetParamValue(IgnoreDeletePersonalFolderSettingsParam));
                bool isDeletePersonalFolder = Convert.ToBoolean(TaskManager.TopTask.GetParamValue(IsDeletePersonalFolderParam));
                string pfDriveLetter = Convert.ToString(TaskManager.TopTask.GetParamValue(PFDriveLetterParam));
                string pfReassignToNewAccountId = Convert.ToString(TaskManager.TopTask.GetParamValue(PFReassignToNewAccountIdParam));
                bool isArchiveUser = Convert.ToBoolean(TaskManager.TopTask.GetParamValue(IsArchiveUserParam));

                // All parsing finishes before this call, so a bad parameter stops the task before
                // any deletion step starts.
                OrganizationController.DeleteUserTaskExecute(new DeleteUserTaskExecuteDataModel
                {
                    AccountId = accountId,
                    ItemId = itemId,
                    EnableForceArchive = enableForceArchive,
                    EnableExchangeOnlineMailboxArchive = enableExchangeOnlineMailboxArchive,
                    Forwards = forwards,
                    ForwardsOnline = forwardsOnline,
                    DeletedBy = deletedBy,
                    DeletedAccountLink = deletedAccountLink,
                    LeaveO365User = leaveO365User,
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
                // Errors are written to the task log and swallowed, so DoWork returns normally
                // even when the deletion fails.
                TaskManager.WriteError(ex);
            }
        }
    }
}
