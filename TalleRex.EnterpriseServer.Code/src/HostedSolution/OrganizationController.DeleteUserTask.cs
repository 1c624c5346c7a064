using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.Providers.Base.FTP;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System.Linq;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using ItemNotFoundException = System.Management.Automation.ItemNotFoundException;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.OrganizationTasks;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Deleting a user in the background (one-time schedules of SCHEDULE_TASK_DELETE_USER, which DeleteUserTask runs)
/// and an FTP account's last logon.
/// </summary>
public partial class OrganizationController
{
    private const string CreateOrganizationUserTaskId = "SCHEDULE_TASK_CREATE_ORGANIZATION_USER";

    #region Deleting a user in the background

    /// <summary>
    /// Schedules the account's deletion: a one-time DeleteUserTask schedule in the organization's space whose
    /// parameters carry the delete options as DeleteUserTask reads them back. Returns the schedule id, -1 when the
    /// organization or the account is not found. DeletedBy defaults to the signed-in user (the portal pages leave it unset).
    /// </summary>
    public int SetDeletedUser(DeleteUserTaskExecuteDataModel data)
    {
        var org = GetOrganization(data.ItemId);
        if (org == null)
            return -1;

        var account = GetAccount(data.ItemId, data.AccountId);
        if (account == null)
            return -1;

        var deletedBy = data.DeletedBy != 0 ? data.DeletedBy : _securityContext.User.UserId;
        var parameters = new[]
        {
            ScheduleParameter(DeleteUserTask.ItemIdParam, data.ItemId),
            ScheduleParameter(DeleteUserTask.AccountIdParam, data.AccountId),
            ScheduleParameter(DeleteUserTask.ArchiveParam, data.EnableExchangeOnpremiseMailboxArchive),
            ScheduleParameter(DeleteUserTask.ArchiveOnlineMailboxParam, data.EnableExchangeOnlineMailboxArchive),
            ScheduleParameter(DeleteUserTask.ArchiveOnlineArchiveMailboxParam, data.EnableExchangeOnlineArchiveMailboxArchive),
            ScheduleParameter(DeleteUserTask.EmailForwardsXmlParam, ObjectUtils.Serialize(data.Forwards ?? new List<TalleRex.EnterpriseServer.Base.HostedSolution.ExchangeMailForwarding>())),
            ScheduleParameter(DeleteUserTask.OnlineEmailForwardsXmlParam, ObjectUtils.Serialize(data.ForwardsOnline ?? new List<TalleRex.Providers.HostedSolution.ExchangeOnlineMailForwarding>())),
            ScheduleParameter(DeleteUserTask.DeletedByIdParam, deletedBy),
            ScheduleParameter(DeleteUserTask.DeletedAccountLinkParam, data.DeletedAccountLink),
            ScheduleParameter(DeleteUserTask.OneDriveNewOwner, data.OneDriveNewOwner),
            ScheduleParameter(DeleteUserTask.OneDriveRetentionDays, data.OneDriveRetentionDays),
            ScheduleParameter(DeleteUserTask.LeaveO365Param, data.LeaveO365User),
            ScheduleParameter(DeleteUserTask.DeleteFromRemoteAdParam, data.DeleteFromRemoteAd),
            ScheduleParameter(DeleteUserTask.DeleteUserPasswords, data.DeleteUserPasswords),
            ScheduleParameter(DeleteUserTask.IgnoreDeletePersonalFolderSettingsParam, data.IgnoreDeletePersonalFolderSettings),
            ScheduleParameter(DeleteUserTask.IsDeletePersonalFolderParam, data.IsDeletePersonalFolder),
            ScheduleParameter(DeleteUserTask.PFDriveLetterParam, data.PFDriveLetter),
            ScheduleParameter(DeleteUserTask.PFReassignToNewAccountIdParam, data.PFReassignToNewAccountId),
            ScheduleParameter(DeleteUserTask.IsArchiveUserParam, data.IsArchiveUser),
            ScheduleParameter(DeleteUserTask.MailboxArchivingFromScratchParam, data.MailboxArchivingFromScratch),
            ScheduleParameter(DeleteUserTask.ArchiveMailboxArchivingFromScratchParam, data.ArchiveMailboxArchivingFromScratch),
            ScheduleParameter(DeleteUserTask.DeleteBoundPeerUserParam, data.DeleteBoundPeerUser),
            ScheduleParameter(DeleteUserTask.ReleaseThirdPartyLicensesParam, data.ReleaseThirdPartyLicenses),
            ScheduleParameter(DeleteUserTask.DeleteThirdPartyAccountsParam, data.DeleteThirdPartyAccounts)
        };

        var name = $"{(data.IsArchiveUser ? "Archive" : "Delete")} user {account.DisplayName ?? account.AccountName}";
        return _schedulerController.Value.CreateOneTimeTask(org.PackageId, DeleteUserTask.TaskId, name, parameters);
    }

    /// <summary>
    /// The running DeleteUserTask of the account (task id SCHEDULE_TASK_DELETE_USER, the account in its ACCOUNT_ID
    /// parameter, found as OrgUserDeferredOnOffTask finds a running create-user task); null when none runs.
    /// </summary>
    public BackgroundTask GetDeletedOrArchivedUserTask(int accountId)
    {
        return RunningOrganizationUserTask(DeleteUserTask.TaskId, accountId);
    }

    private BackgroundTask RunningOrganizationUserTask(string taskId, int accountId)
    {
        var id = accountId.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
        return _serviceProvider.GetRequiredService<ITaskController>().GetProcessTasks(BackgroundTaskStatus.Running)
            .FirstOrDefault(t => t.TaskId == taskId && t.Params.Any(p => p.Name == DeleteUserTask.AccountIdParam && p.Value?.ToString() == id));
    }

    #endregion

    #region Creating a user in the background

    /// <summary>
    /// Schedules the rest of a new user's creation (mailbox, licences, groups ...): a one-time
    /// SCHEDULE_TASK_CREATE_ORGANIZATION_USER schedule whose DATA parameter holds the model as JSON and ACCOUNT_ID the
    /// account (CreateOrganizationUserTask reads both back and runs CreateUserTaskExecute). Returns the schedule id,
    /// -1 when the organization is not found.
    /// </summary>
    public int SetCreateNewUserTask(CreateUserTaskExecuteDataModel data)
    {
        var org = GetOrganization(data.ItemId);
        if (org == null)
            return -1;

        var parameters = new[]
        {
            ScheduleParameter("ACCOUNT_ID", data.AccountId),
            ScheduleParameter("DATA", JsonConvert.SerializeObject(data))
        };
        var packageId = data.PackageId > 0 ? data.PackageId : org.PackageId;
        return _schedulerController.Value.CreateOneTimeTask(packageId, CreateOrganizationUserTaskId, $"Create user {data.DisplayName ?? data.AccountName}", parameters);
    }

    /// <summary>
    /// Carries out a deferred switch (OrgUserDeferredOnOffTask): switching on with creation data runs the deferred
    /// creation (CreateUserTaskExecute), without it enables the account in the directory; switching off disables it.
    /// </summary>
    public async Task ExecuteOrgUserDeferredOnOff(int accountId, bool activate, CreateUserTaskExecuteDataModel data)
    {
        var account = GetAccountById(accountId) ?? throw new ItemNotFoundException("Account not found");

        if (activate && data != null)
            await CreateUserTaskExecute(data);
        else if (activate)
            EnableUser(account.ItemId, account.AccountName);
        else
            DisableUser(account.ItemId, account.AccountName);
    }

    #endregion

    #region FTP accounts

    /// <summary>
    /// The FTP account's last logon as its space's organization directory records it: the FTP controller's
    /// GetUserLastLogonDate (FTP accounts are organization users); ftpSettings is not needed for that lookup.
    /// </summary>
    public Task<DateTimeOffset?> GetUserLastLogonDate(FtpAccount ftpAccount, StringDictionary ftpSettings)
    {
        return _serviceProvider.GetRequiredService<IFtpServerController>().GetUserLastLogonDate(ftpAccount);
    }

    #endregion

    private static ScheduleTaskParameterInfo ScheduleParameter(string parameterId, object value)
    {
        return new ScheduleTaskParameterInfo
        {
            ParameterId = parameterId,
            DataType = value is bool ? ScheduleTaskParameterType.Boolean : ScheduleTaskParameterType.String,
            ParameterValue = Convert.ToString(value, global::System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty
        };
    }
}
