/*
 * Builds a mailbox storage usage report across the organizations of the task's package, syncs the
 * listed mailboxes with ConnectWise tickets, and mails the resulting Excel file. DoWorkAsync reads
 * its thresholds and flags from the top task and collects report rows per organization, using
 * Exchange Online presence and O365 licenses as inputs. It logs how long each phase took, then
 * converts, sorts and filters the rows. The filtered list goes to the ConnectWise sync first; a
 * narrower subset goes into the file, which is uploaded to blob storage and then attached to an
 * email sent in the package owner's context. Cancellation propagates to the caller, while any
 * other failure is logged and ends the run.
 */
using System.Diagnostics;
using System.Net.Mail;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class MailboxesSpaceReportTask : SchedulerTask
{
    private const string ReportName = "MailboxesSpaceReport.xlsx";

    private const string DefaultEmailToNotify = "support@provider.example";
    /// <summary>
    /// This is a percentage compared with UsageSizePercentage: with 85, a filtered run keeps
    /// mailboxes at 85% usage or more.
    /// </summary>
    private static readonly decimal DefaultUsageThreshold = 85;
    /// <summary>
    /// Default for AUTO_CLOSE_THRESHOLD, which is used only by the ConnectWise sync call.
    /// </summary>
    private static readonly decimal DefaultAutoCloseThreshold = 55;
    private const bool DefaulIncludeAllMailboxes = false;

    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IOrganizationController> _organizationController;

    private readonly Defer<IPackageController> _packageController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IConnectWiseSyncTaskLogic> _connectWiseSyncTaskLogic;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Defer<IReportBlobService> _reportBlobService;

    public MailboxesSpaceReportTask(
        Defer<IPackageController> packageController,
        Defer<IOrganizationController> organizationController,
        Defer<IConnectWiseSyncTaskLogic> connectWiseSyncTaskLogic,
        Defer<IExchangeServerController> exchangeServerController,
        Defer<IUserController> userController,
        ITaskManager taskManager,
        Defer<IMailHelper> mailHelper,
        Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
        Defer<IReportBlobService> reportBlobService)
    {
        _taskManager = taskManager;
        _packageController = packageController;
        _organizationController = organizationController;
        _exchangeServerController = exchangeServerController;
        _userController = userController;
        _mailHelper = mailHelper;
        _connectWiseSyncTaskLogic = connectWiseSyncTaskLogic;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _reportBlobService = reportBlobService;
    }

    public override async Task DoWorkAsync()
    {
        _taskManager.Write("Start MailboxesSpaceReportTask");
        try
        {
            var task = _taskManager.TopTask;
            task.ItemName.SetItemName(_taskManager);

            #region get task parameters
            // The default passed with each parameter is its fallback value; every resolved value
            // is then echoed to the task log.
            var emailToNotify = task.GetStringParameter("EMAIL_ADDRESS_TO_NOTIFY", _taskManager, DefaultEmailToNotify);
            var usageThreshold = task.GetDecimalParameter("USAGE_THRESHOLD", DefaultUsageThreshold, _taskManager);
            var includeAllMailboxes = task.GetBoolParameter("INCLUDE_ALL_MAILBOXES", _taskManager, DefaulIncludeAllMailboxes);
            var enableCreatingConnectWiseTickets = task.GetBoolParameter("ENABLE_CREATING_CONNECTWISE_TICKETS", _taskManager, false);
            var autoCloseThreshold = task.GetDecimalParameter("AUTO_CLOSE_THRESHOLD", DefaultAutoCloseThreshold, _taskManager);
            var notEscalateAfterHours = task.GetBoolParameter("NOT_ESCALATE_AFTER_HOURS", _taskManager, false);

            _taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailToNotify);
            _taskManager.WriteParameter("USAGE_THRESHOLD", usageThreshold);
            _taskManager.WriteParameter("INCLUDE_ALL_MAILBOXES", includeAllMailboxes);
            _taskManager.WriteParameter("ENABLE_CREATING_CONNECTWISE_TICKETS", enableCreatingConnectWiseTickets);
            _taskManager.WriteParameter("AUTO_CLOSE_THRESHOLD", autoCloseThreshold);
            _taskManager.WriteParameter("NOT_ESCALATE_AFTER_HOURS", notEscalateAfterHours);
            #endregion

            // The package owner is used as the email sender context, as the user for the ticket
            // sync and as the owner of the blob upload.
            var user = _packageController.Value.GetPackageOwner(task.PackageId);
            _taskManager.WriteParameter("user", user.Username);

            var exchangeServerController = _exchangeServerController.Value;

            var organizations = this._organizationController.Value.GetOrganizations(task.PackageId, true);
            _taskManager.Write($"Organizations Count: {organizations.Count}.");

            var reportDataFull = new List<MailboxesSpaceReportItemModel>();
            // One cache object is handed to every organization's resource group lookup, so
            // whatever it stores persists across the whole loop.
            var resourceGroupsCache = new Dictionary<string, List<O365ResourceGroup>>();
            // Each phase reads ElapsedMilliseconds and then restarts the stopwatch, so each total
            // sums only that phase over all organizations. When an organization throws, no restart
            // happens, and its elapsed time is added to the next organization's
            // CheckExchangeOnlineExists total.
            var performanceStopwatch = Stopwatch.StartNew();
            var totalCheckExchangeOnlineTime = 0L;
            var totalUserLicenseTime = 0L;
            var totalMailboxReportTime = 0L;
            var totalArchiveEnabledMailboxesTime = 0L;
            foreach (var organization in organizations)
            {
                _taskManager.InterruptionPoint();
                try
                {
                    var isExchangeOnlineExists = CheckExchangeOnlineExists(organization.Id, resourceGroupsCache);
                    totalCheckExchangeOnlineTime += performanceStopwatch.ElapsedMilliseconds;
                    performanceStopwatch.Restart();
                    var userLicenses = _microsoftOnlineServicesController.Value.GetUserO365LicensesWithoutOffers(organization.Id);
                    totalUserLicenseTime += performanceStopwatch.ElapsedMilliseconds;
                    performanceStopwatch.Restart();
                    long archiveEnabledMailboxesTime;
                    // The archive-mailbox time reported through the out parameter also falls
                    // inside totalMailboxReportTime, which is why the log line calls it
                    // "included".
                    reportDataFull.AddRange(exchangeServerController.GetExchangeMailboxesSpaceReport(organization.Id, isExchangeOnlineExists, userLicenses, out archiveEnabledMailboxesTime));
                    totalMailboxReportTime += performanceStopwatch.ElapsedMilliseconds;
                    totalArchiveEnabledMailboxesTime += archiveEnabledMailboxesTime;
                    performanceStopwatch.Restart();
                }
                catch (Exception e)
                {
                    // A failing organization is logged and contributes no rows, and the loop moves
                    // on to the next one.
                    _taskManager.WriteError(e,
                        $"Error get report items for organization id: {organization.Id}. Exception:{e.Message}");
                }
            }
            performanceStopwatch.Stop();
            _taskManager.Write($"CheckExchangeOnlineExists Time: {totalCheckExchangeOnlineTime:N0} ms.");
            _taskManager.Write($"GetUserO365LicensesWithoutOffers Time: {totalUserLicenseTime:N0} ms.");
            _taskManager.Write($"GetExchangeMailboxesSpaceReport Time: {totalMailboxReportTime:N0} ms.");
            _taskManager.Write($"included GetArchiveEnabledMailboxes Time: {totalArchiveEnabledMailboxesTime:N0} ms.");
            // Shared mailboxes are left out of both logged counts but stay in the data until the
            // file is built.
            _taskManager.Write($"Mailboxes Count Before Filtering: {reportDataFull.Count(x => x.AccountType != ExchangeAccountType.SharedMailbox)}.");
            // Rows are sorted by organization, then by display name, then with the highest usage
            // first.
            var reportDataFormatted = exchangeServerController.ConvertMailboxesSpaceItemsToExcelFormatted(reportDataFull)
                .OrderBy(x=>x.OrganizationName)
                .ThenBy(x=>x.DisplayName)
                .ThenByDescending(x=> x.UsageSizePercentage).ToList();

            if (!includeAllMailboxes)
            {
                // With a threshold of 85, a mailbox at 90% stays, and one at 70% stays only if an
                // open ticket exists for it. This way the sync below still sees mailboxes that
                // fell under the threshold but still have a ticket.
                reportDataFormatted = reportDataFormatted.Where(x => x.UsageSizePercentage >= usageThreshold || x.IsOpenTicketExist).ToList();
            }
            _taskManager.Write($"Mailboxes Count after Filtering: {reportDataFormatted.Count(x => x.AccountType != ExchangeAccountType.SharedMailbox)}.");

            // The sync receives the filtered list before the file-specific exclusions, so it also
            // sees shared mailboxes and rows marked ExcludeFromReport.
            await _connectWiseSyncTaskLogic.Value.RunSyncOverusedMailboxes(reportDataFormatted, user, enableCreatingConnectWiseTickets, usageThreshold, autoCloseThreshold, notEscalateAfterHours);

            _taskManager.Write("Generate Report File.");

            // The file leaves out shared mailboxes and rows flagged ExcludeFromReport or
            // IgnoreOversizedMailboxCondition, so it can be shorter than the list the sync
            // processed.
            var includedInReportFile = reportDataFormatted
                .Where(x => x.AccountType != ExchangeAccountType.SharedMailbox && !x.ExcludeFromReport && !x.IgnoreOversizedMailboxCondition).ToList();
            var reportFile = exchangeServerController.GenerateMailboxesSpaceReportFile(includedInReportFile);

            // The upload happens before the email is built; the same report bytes are then
            // attached.
            await ReportBlobUploadHelper.TryUploadAsync(_reportBlobService.Value, user.UserId, reportFile,
                "mailboxes-space", "mailboxes-space");

            var attachments = new List<Attachment>();
            _mailHelper.Value.AddExcelAttachment(attachments, ReportName, reportFile);

            _mailHelper.Value.SendMessageWithAttachedReport(user, "MailboxesSpaceReportLetter", emailToNotify,
                attachments);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown to the caller, whereas every other exception is only
            // logged. A failure before the send step therefore ends the task without an email.
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
        finally
        {
            _taskManager.Write("End MailboxesSpaceReportTask");
        }
    }

    /// <summary>
    /// Returns true when any of the organization's O365 resource groups is named exactly
    /// "ExchangeOnline" (a case-sensitive string comparison); an empty array gives false.
    /// </summary>
    private bool CheckExchangeOnlineExists(int itemId, Dictionary<string, List<O365ResourceGroup>> resourceGroupsCache)
    {
        var resourceGroups = _microsoftOnlineServicesController.Value.GetOrgUsersO365ResourceGroups(itemId, resourceGroupsCache);
        return Array.Exists(resourceGroups, r => r.Name == "ExchangeOnline");
    }
}
