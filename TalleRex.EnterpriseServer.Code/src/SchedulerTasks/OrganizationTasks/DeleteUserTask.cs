/*
 * Deletes one organization user as a background job. DoWorkAsync reads every deletion option from
 * the top task's parameters into a DeleteUserTaskExecuteDataModel, logs it as indented JSON, and
 * awaits DeleteUserTaskExecute. When that fails with anything but cancellation, the error is
 * logged and RestoreUserStateAfterCancelDeleting is attempted for the same item and account. A
 * failure of that restore is logged separately. Whatever the outcome, the finally block tries to
 * delete the one-time schedule. OnCancel does the same schedule deletion and user-state restore
 * for a cancelled task.
 */
using System.Globalization;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

/// <summary>
///     Task to delete user in background
/// </summary>
public class DeleteUserTask : global::TalleRex.EnterpriseServer.Base.Scheduling.SchedulerTask
{
    /// <summary>
    ///     task id
    /// </summary>
    public const string TaskId = "SCHEDULE_TASK_DELETE_USER";

    // In parameters

    /// <summary>
    ///     Item id param
    /// </summary>
    public const string ItemIdParam = "ITEM_ID";

    /// <summary>
    ///     Id of the account
    /// </summary>
    public const string AccountIdParam = "ACCOUNT_ID";

    /// <summary>
    ///     Archive
    /// </summary>
    public const string ArchiveParam = "ARCHIVE";

    /// <summary>
    ///     Archive Online Mailbox
    /// </summary>
    public const string ArchiveOnlineMailboxParam = "ARCHIVE_ONLINE_MAILBOX";

    /// <summary>
    ///     Archive Online Archive Mailbox
    /// </summary>
    public const string ArchiveOnlineArchiveMailboxParam = "ARCHIVE_ONLINE_ARCHIVE_MAILBOX";

    /// <summary>
    ///     Email forwards xml param
    /// </summary>
    public const string EmailForwardsXmlParam = "EMAIL_FORWARDINGS_XML";

    /// <summary>
    ///     Online email forwards xml param
    /// </summary>
    public const string OnlineEmailForwardsXmlParam = "ONLINE_EMAIL_FORWARDINGS_XML";

    /// <summary>
    ///     Transfer files to another User
    /// </summary>
    public const string OneDriveNewOwner = "ONE_DRIVE_NEW_OWNER";

    /// <summary>
    ///     Specify how long User OneDrive data should be saved after deletion effective date
    /// </summary>
    public const string OneDriveRetentionDays = "ONE_DRIVE_RETENTION_DAYS";

    /// <summary>
    ///     Deleted by id param
    /// </summary>
    public const string DeletedByIdParam = "DELETED_BY_ID";

    /// <summary>
    ///     Deleted account link param
    /// </summary>
    public const string DeletedAccountLinkParam = "DELETED_ACCOUNT_LINK";

    /// <summary>
    ///     Leave as Microsoft 365 user
    /// </summary>
    public const string LeaveO365Param = "LEAVE_O365";

    /// <summary>
    ///     Delete AD User
    /// </summary>
    public const string DeleteFromRemoteAdParam = "DELETE_FROM_REMOTE_AD";

    /// <summary>
    ///     Delete User Passwords
    /// </summary>
    public const string DeleteUserPasswords = "DELETE_USER_PASSWORDS";

    /// <summary>
    ///     Ignore Delete PersonalFolder Settings
    /// </summary>
    public const string IgnoreDeletePersonalFolderSettingsParam = "IGNORE_DELETE_PERSONAL_FOLDER_SETTINGS";

    /// <summary>
    ///     Is Delete PersonalFolder
    /// </summary>
    public const string IsDeletePersonalFolderParam = "IS_DELETE_PERSONAL_FOLDER";

    /// <summary>
    ///     PF Drive letter
    /// </summary>
    public const string PFDriveLetterParam = "PF_DRIVE_LETTER";

    /// <summary>
    ///     PF Reassign NewAccount Id
    /// </summary>
    public const string PFReassignToNewAccountIdParam = "PF_REASSIGN_TO_NEW_ACCOUNT_ID";

    /// <summary>
    ///     Is ArchiveUser
    /// </summary>
    public const string IsArchiveUserParam = "IS_ARCHIVE_USER";

    /// <summary>
    ///     Mailbox archiving without reference to archiving policy
    /// </summary>
    public const string MailboxArchivingFromScratchParam = "MAILBOX_ARCHIVING_FROM_SCRATCH";

    /// <summary>
    ///     Archive mailbox archiving without reference to archiving policy
    /// </summary>
    public const string ArchiveMailboxArchivingFromScratchParam = "ARCHIVE_MAILBOX_ARCHIVING_FROM_SCRATCH";

    /// <summary>
    ///     Accounts of General and Organization-Wide Global Address list for peer User mailboxes
    /// </summary>
    public const string DeleteBoundPeerUserParam = "DELETE_BOUND_PEER_USER";

    /// <summary>
    ///     Release third party licenses
    /// </summary>
    public const string ReleaseThirdPartyLicensesParam = "RELEASE_THIRD_PARTY_LICENSES";

    /// <summary>
    ///     Delete third party accounts
    /// </summary>
    public const string DeleteThirdPartyAccountsParam = "DELETE_THIRD_PARTY_ACCOUNTS";

    /// <summary>
    /// Deferred, so the controller is only resolved when a deletion or restore actually uses Value.
    /// </summary>
    private readonly Defer<IOrganizationController> _organizationController;

    private readonly ITaskManager _taskManager;

    /// <inheritdoc />
    public DeleteUserTask(Defer<IOrganizationController> organizationController, ITaskManager taskManager)
    {
        _taskManager = taskManager;
        _organizationController = organizationController;
    }

    /// <inheritdoc />
    public override async Task DoWorkAsync()
    {
        await Task.CompletedTask;
        var backgroundTask = _taskManager.TopTask;
        try
        {
            _taskManager.Write("Start DeleteUserTask");

            // Convert.ToInt32 turns a missing (null) value into 0 and Convert.ToBoolean turns it
            // into false, so absent ids default to 0 and absent flags to false.
            var accountId = Convert.ToInt32(backgroundTask.GetParamValue(AccountIdParam), CultureInfo.InvariantCulture);
            var itemId = Convert.ToInt32(backgroundTask.GetParamValue(ItemIdParam), CultureInfo.InvariantCulture);
            var archive = Convert.ToBoolean(backgroundTask.GetParamValue(ArchiveParam), CultureInfo.InvariantCulture);
            var enableOnlineMailboxArchive = Convert.ToBoolean(backgroundTask.GetParamValue(ArchiveOnlineMailboxParam), CultureInfo.InvariantCulture);
            var enableOnlineArchiveMailboxArchive = Convert.ToBoolean(backgroundTask.GetParamValue(ArchiveOnlineArchiveMailboxParam), CultureInfo.InvariantCulture);
            // Unlike the Convert-based reads, both forwarding lists call ToString directly. A
            // missing value here throws NullReferenceException, which sends execution to the
            // restore path.
            var forwardList = ObjectUtils.Deserialize<List<TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeMailForwarding>>(backgroundTask.GetParamValue(EmailForwardsXmlParam).ToString());
            // Reads through _taskManager.TopTask directly, while the other parameters use the
            // backgroundTask captured above.
            var forwardListOnline = ObjectUtils.Deserialize<List<TalleRex.Providers.HostedSolution.ExchangeOnlineMailForwarding>>(_taskManager.TopTask.GetParamValue(OnlineEmailForwardsXmlParam).ToString());
            var deletedBy = Convert.ToInt32(backgroundTask.GetParamValue(DeletedByIdParam), CultureInfo.InvariantCulture);
            // Convert.ToString returns an empty string for a missing value, so string options such
            // as this one are never null.
            var deletedAccountLink = Convert.ToString(backgroundTask.GetParamValue(DeletedAccountLinkParam), CultureInfo.InvariantCulture);
            var onedriveNewOwner = Convert.ToString(backgroundTask.GetParamValue(OneDriveNewOwner), CultureInfo.InvariantCulture);
            var oneDriveRetentionDays = Convert.ToString(backgroundTask.GetParamValue(OneDriveRetentionDays), CultureInfo.InvariantCulture);
            // An empty or missing value becomes null; "30" becomes 30. A non-numeric text throws
            // FormatException.
            int? oneDriveRetentionDaysInt = string.IsNullOrEmpty(oneDriveRetentionDays) ? null : Convert.ToInt32(oneDriveRetentionDays, CultureInfo.InvariantCulture);
            var leaveO365User = Convert.ToBoolean(backgroundTask.GetParamValue(LeaveO365Param), CultureInfo.InvariantCulture);
            var deleteFromRemoteAd = Convert.ToBoolean(backgroundTask.GetParamValue(DeleteFromRemoteAdParam), CultureInfo.InvariantCulture);
            var ignoreDeletePersonalFolderSettings = Convert.ToBoolean(backgroundTask.GetParamValue(IgnoreDeletePersonalFolderSettingsParam), CultureInfo.InvariantCulture);
            var isDeletePersonalFolder = Convert.ToBoolean(backgroundTask.GetParamValue(IsDeletePersonalFolderParam), CultureInfo.InvariantCulture);
            var pfDriveLetter = Convert.ToString(backgroundTask.GetParamValue(PFDriveLetterParam), CultureInfo.InvariantCulture);
            var pfReassignToNewAccountId = Convert.ToString(backgroundTask.GetParamValue(PFReassignToNewAccountIdParam), CultureInfo.InvariantCulture);
            var isArchiveUser = Convert.ToBoolean(backgroundTask.GetParamValue(IsArchiveUserParam), CultureInfo.InvariantCulture);
            var deleteUserPasswords = Convert.ToBoolean(backgroundTask.GetParamValue(DeleteUserPasswords), CultureInfo.InvariantCulture);
            var mailboxArchivingFromScratch = Convert.ToBoolean(backgroundTask.GetParamValue(MailboxArchivingFromScratchParam), CultureInfo.InvariantCulture);
            var archiveMailboxArchivingFromScratch = Convert.ToBoolean(backgroundTask.GetParamValue(ArchiveMailboxArchivingFromScratchParam), CultureInfo.InvariantCulture);
            var deleteBoundPeerUser = Convert.ToBoolean(backgroundTask.GetParamValue(DeleteBoundPeerUserParam), CultureInfo.InvariantCulture);
            var releaseThirdPartyLicenses = Convert.ToBoolean(backgroundTask.GetParamValue(ReleaseThirdPartyLicensesParam), CultureInfo.InvariantCulture);
            var deleteThirdPartyAccounts = Convert.ToBoolean(backgroundTask.GetParamValue(DeleteThirdPartyAccountsParam), CultureInfo.InvariantCulture);

            var inputData = new DeleteUserTaskExecuteDataModel
            {
                AccountId = accountId,
                ItemId = itemId,
                EnableExchangeOnpremiseMailboxArchive = archive,
                EnableExchangeOnlineMailboxArchive = enableOnlineMailboxArchive,
                EnableExchangeOnlineArchiveMailboxArchive = enableOnlineArchiveMailboxArchive,
                Forwards = forwardList,
                ForwardsOnline = forwardListOnline,
                DeletedBy = deletedBy,
                DeletedAccountLink = deletedAccountLink,
                LeaveO365User = leaveO365User,
                DeleteFromRemoteAd = deleteFromRemoteAd,
                IgnoreDeletePersonalFolderSettings = ignoreDeletePersonalFolderSettings,
                IsDeletePersonalFolder = isDeletePersonalFolder,
                PFDriveLetter = pfDriveLetter,
                PFReassignToNewAccountId = pfReassignToNewAccountId,
                IsArchiveUser = isArchiveUser,
                OneDriveNewOwner = onedriveNewOwner,
                OneDriveRetentionDays = oneDriveRetentionDaysInt,
                DeleteUserPasswords = deleteUserPasswords,
                MailboxArchivingFromScratch = mailboxArchivingFromScratch,
                ArchiveMailboxArchivingFromScratch = archiveMailboxArchivingFromScratch,
                DeleteBoundPeerUser = deleteBoundPeerUser,
                ReleaseThirdPartyLicenses = releaseThirdPartyLicenses,
                DeleteThirdPartyAccounts = deleteThirdPartyAccounts
            };

            // Logged before the deletion starts, so the task log shows the exact inputs even when
            // the delete fails.
            _taskManager.WriteParameter("Input data", JsonConvert.SerializeObject(inputData, Formatting.Indented));

            // The one awaited call; exceptions it raises are handled by the catch blocks below.
            await _organizationController.Value.DeleteUserTaskExecute(inputData);
        }
        catch (OperationCanceledException)
        {
            // Cancellation skips the restore below and the End log line, but the finally block
            // still runs.
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
            // Nested so that a failing restore is logged with its own message instead of escaping
            // the catch block.
            try
            {
                // Re-read here because the ids parsed in the try block are scoped to it.
                var accountId = Convert.ToInt32(backgroundTask.GetParamValue(AccountIdParam));
                var itemId = Convert.ToInt32(backgroundTask.GetParamValue(ItemIdParam));
                _organizationController.Value.RestoreUserStateAfterCancelDeleting(itemId, accountId);
            }
            catch (Exception ex2)
            {
                _taskManager.WriteError(ex2, "Failed to restore user state after deletion failure");
            }
        }
        finally
        {
            // Runs on success, failure and cancellation alike.
            _taskManager.TryDeleteOneTimeSchedule(backgroundTask);
        }

        // Reached only when no exception escapes, so a cancelled run writes no End line.
        _taskManager.Write("End DeleteUserTask");
    }

    /// <inheritdoc />
    public override void OnCancel(global::TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask backgroundTask)
    {
        // The base handler runs first; then the schedule is removed and the user state restored.
        // Exceptions from the restore are not caught here.
        base.OnCancel(backgroundTask);
        _taskManager.TryDeleteOneTimeSchedule(backgroundTask);
        var accountId = Convert.ToInt32(backgroundTask.GetParamValue(AccountIdParam));
        var itemId = Convert.ToInt32(backgroundTask.GetParamValue(ItemIdParam));
        // Logged against the cancelled task's Guid rather than the top task.
        _taskManager.Write(backgroundTask.Guid, "Restore User state");
        _organizationController.Value.RestoreUserStateAfterCancelDeleting(itemId, accountId);
    }
}
