/*
 * Runs a scheduled devices report for one package: it reads the task's parameters, fetches device
 * statuses grouped by report category, builds report rows, reconciles ConnectWise PM tickets,
 * builds an Excel file, uploads it and mails it to the listed recipients and the schedule's
 * notification group. Ticket handling shares two pieces of state. One is the lazily built
 * ConnectWise client, whose factory also fills _connectWisePolicySettings; that field must be set
 * before GetTicketSettings runs. The other is the DevicesStatusFiltered result, which
 * SplitTicketDevices changes in place so that categories requested only for tickets stay out of
 * the report and the email.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.Notifications;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using ConnectWisePolicySettingsModel = TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWisePolicySettingsModel;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks
{
    /// <summary>
    /// Scheduler task whose entry point is DoWorkAsync. The internal static helpers hold the pure
    /// decision rules (which categories to request, how devices are split, which tickets to create
    /// or move), so they can be called without a task manager or a ConnectWise connection.
    /// </summary>
    public class DevicesReportTask : SchedulerTask
    {
        /// <summary>
        /// Note texts added to a ticket when it is auto-closed. GetAutoCloseNote picks one per
        /// StatusType and uses a generic text for any other value.
        /// </summary>
        private const string WindowsUpdateSlaNotMet_AutoClosedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. Sla not met.";
        private const string WindowsUpdateEndOfServicing_AutoClosedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. End of servicing.";
        private const string WindowsUpdateWindowsIsntActivated_AutoClosedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. Windows operating system is not activated.";
        /// <summary>
        /// Stored as the local status when a ConnectWise lookup returns no ticket, so the row is
        /// closed with a readable reason instead of an empty status.
        /// </summary>
        private const string TicketNotFoundStatus = "Not found in ConnectWise";
        /// <summary>
        /// Upper bound for the locally stored status text, applied by TruncateStatus: a
        /// 60-character ConnectWise status name is saved as its first 50 characters.
        /// </summary>
        private const int StatusMaxLength = 50;

        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
		private readonly Defer<IReportBlobService> _reportBlobService;

        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IWindowsAgentController> _windowsAgentController;
        private readonly Defer<IWindowsAgentService> _windowsAgentService;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
        /// <summary>
        /// Built on first use by GetConnectWiseApiClient. Its Value is null when the ConnectWise
        /// settings fail verification, and CreateTickets checks for that before any ticket work
        /// starts.
        /// </summary>
        private readonly Lazy<ConnectWiseApiClient> _connectWiseApiClient;
        /// <summary>
        /// Not readonly because GetConnectWiseApiClient assigns it. It stays null until
        /// _connectWiseApiClient.Value has been evaluated once, so GetTicketSettings can only be
        /// used after that first evaluation.
        /// </summary>
        private Lazy<ConnectWisePolicySettingsModel> _connectWisePolicySettings;
        private readonly Defer<INotificationGroupProcessor> _notificationGroupProcessor;
        private readonly IAzureIndexTicketImporter _azureIndexTicketImporter;
        private readonly Defer<IPasswordsController> _passwordsController;

        /// <summary>
        /// Lowest and highest StatusType numbers written to ConnectWiseTickets.Type: SlaNotMet is 1
        /// and EndOfService is 3, so stored types span 1 to 3.
        /// </summary>
        internal const int MinStoredType = (int)DevicesReportTask.StatusType.SlaNotMet;
        internal const int MaxStoredType = (int)DevicesReportTask.StatusType.EndOfService;

        /// <summary>
        /// Only stores the injected services. The ConnectWise client is wrapped in a Lazy, so
        /// policy settings are read and verified only when ticket work first needs the client.
        /// </summary>
        public DevicesReportTask(Defer<IPackageController> packageController,
            Defer<IWindowsAgentController> windowsAgentController, Defer<IUserController> userController,
            ITaskManager taskManager, Defer<IOrganizationController> organizationController, Defer<IMailHelper> mailHelper,
            Defer<IWindowsAgentService> windowsAgentService, IDbContextFactory dbContextFactory,
            Defer<IConnectWisePolicy> connectWisePolicy, Defer<INotificationGroupProcessor> notificationGroupProcessor,
            IAzureIndexTicketImporter azureIndexTicketImporter,
			Defer<IReportBlobService> reportBlobService, Defer<IPasswordsController> passwordsController
			)
        {
            _organizationController = organizationController;
            _taskManager = taskManager;
            _packageController = packageController;
            _windowsAgentController = windowsAgentController;
            _userController = userController;
            _mailHelper = mailHelper;
            _windowsAgentService = windowsAgentService;
            _dbContextFactory = dbContextFactory;
            _connectWisePolicy = connectWisePolicy;
            // Passing the method group delays the settings read and verification until
            // CreateTickets first reads .Value. After that, every use shares the same client or
            // the same null.
            _connectWiseApiClient = new Lazy<ConnectWiseApiClient>(GetConnectWiseApiClient);
            _notificationGroupProcessor = notificationGroupProcessor;
            _azureIndexTicketImporter = azureIndexTicketImporter;
            _reportBlobService = reportBlobService;
            this._passwordsController = passwordsController;
        }

        /// <summary>
        /// Reads the parameters, requests statuses for the union of report and ticket categories,
        /// splits off ticket-only devices, builds the per-category rows, reconciles tickets, then
        /// generates, uploads and sends the file. Cancellation is rethrown. Any other failure is
        /// logged, and "End DevicesReportTask" is still written.
        /// </summary>
        public override async Task DoWorkAsync()
        {
            _taskManager.Write("Start DevicesReportTask");
            try
            {
                // The top task carries the schedule's parameters, its PackageId and its
                // ScheduleId. Every value below is read from it.
                var task = _taskManager.TopTask;

                // Parameters read with a plain .ToString(), like this one, must exist. A missing
                // one raises an exception that the outer catch logs, and the run then ends without
                // a report.
                var emails = task.GetParamValue(DevicesReportParametersTask.EMAIL.ToString()).ToString();
                _taskManager.WriteParameter("email(s)", emails);
                var subject = task.GetParamValue(DevicesReportParametersTask.SUBJECT.ToString()).ToString();
                _taskManager.WriteParameter("subject", subject);
                var additionalText = task.GetParamValue(DevicesReportParametersTask.ADDITIONAL_TEXT.ToString()).ToString();
                _taskManager.WriteParameter("additional text", additionalText);

                var user = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("user", user.Username);

                var showDriveInfo = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.SHOW_DRIVE_INFO.ToString()).ToString());
                _taskManager.WriteParameter("showDriveInfo", showDriveInfo);

                // HIDE_TPM may be absent, and the null-conditional call with FalseString makes a
                // missing value read as false instead of throwing.
                var hideTpm = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.HIDE_TPM.ToString())?.ToString() ?? bool.FalseString);
                _taskManager.WriteParameter("hideTpm", hideTpm);

                var deviceUnknownLocations = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.DEVICE_UNKNOWN_LOCATIONS.ToString()).ToString());
                _taskManager.WriteParameter("deviceUnknownLocations", deviceUnknownLocations);

                var windowsIsNotActivated = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.WINDOWS_IS_NOT_ACTIVATED.ToString()).ToString());
                _taskManager.WriteParameter("windowsIsNotActivated", windowsIsNotActivated);

                var includeAll = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.ALL.ToString()).ToString());
                _taskManager.WriteParameter("includeAll", includeAll);

                var allDevices = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.ALL_DEVICES.ToString()).ToString());
                _taskManager.WriteParameter("allDevices", allDevices);

                var groupByLocation = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.GROUP_BY_LOCATION.ToString())?.ToString() ?? bool.FalseString);
                _taskManager.WriteParameter("groupByLocation", groupByLocation);

                var createPMTicketSlaNotMet = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.CREATE_PM_TICKET_SLA_NOT_MET.ToString()).ToString());
                _taskManager.WriteParameter("createPMTicketSlaNotMet", createPMTicketSlaNotMet);

                var createPMTicketEndOfServicing = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.CREATE_PM_TICKET_END_OF_SERVICING.ToString()).ToString());
                _taskManager.WriteParameter("createPMTicketEndOfServicing", createPMTicketEndOfServicing);

                var createPMTicketWindowsIsNotActivated = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.CREATE_PM_TICKET_WINDOWS_IS_NOT_ACTIVATED.ToString()).ToString());
                _taskManager.WriteParameter("createPMTicketWindowsIsNotActivated", createPMTicketWindowsIsNotActivated);

                var includeUnmanagedDevices = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.UNMANAGED_DEVICES.ToString()).ToString());
                _taskManager.WriteParameter("includeUnmanagedDevices", includeUnmanagedDevices);
                // The raw flag is logged first and then forced on by includeAll, so the log shows
                // what the schedule stored, not the effective value.
                includeUnmanagedDevices |= includeAll;

                var win11Compatible = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.WINDOWS11_COMPATIBLE.ToString()).ToString());
                _taskManager.WriteParameter("win11Compatible", win11Compatible);

                var includes = new List<DevicesReportParametersTask>();
                // ALL_DEVICES enters the report categories only when the user asked for it.
                // GetTicketIncludes requests it separately for ticket matching.
                includes.AddIfTrue(DevicesReportParametersTask.ALL_DEVICES, allDevices); // Force including all devices if 'All Devices' is selected

                
                // Passed on to the Azure index ticket importer for each new ticket. A missing
                // parameter reads as false.
                var skipAfterHours = Convert.ToBoolean(task.GetParamValue(DevicesReportParametersTask.NOT_ESCALATE_AFTER_HOURS.ToString())?.ToString() ?? bool.FalseString);
                _taskManager.WriteParameter("skipAfterHours", skipAfterHours);

                // With includeAll every known category is reported. Otherwise each category is
                // added only when its parameter exists and converts to true.
                if(includeAll)
                    includes.AddRange(DevicesReportParametersTaskValues.GetParametersValues);
                else
                {
                    foreach(var item in DevicesReportParametersTaskValues.GetParametersValues)
                    {
                        var paramValue = task.GetParamValue(item.ToString());
                        // OS_VERSION_LESS_THAN holds a version text rather than a flag, so it is
                        // added without Convert.ToBoolean, which would throw on a value like "10".
                        // It is removed again below when no version is given.
                        var addToList = item == DevicesReportParametersTask.OS_VERSION_LESS_THAN || paramValue != null && Convert.ToBoolean(paramValue);
                        includes.AddIfTrue(item, addToList);
                        _taskManager.WriteParameter(item.ToString(), addToList.ToString());
                    }
                }

                var minPlatformStr = task.GetParamValue(DevicesReportParametersTask.OS_VERSION_LESS_THAN.ToString())?.ToString();
                
                // No minimum version means the OS-version category cannot be filtered, so it is
                // dropped, and null is passed as the version below.
                if(string.IsNullOrEmpty(minPlatformStr))
                    includes.Remove(DevicesReportParametersTask.OS_VERSION_LESS_THAN);
                // Unmanaged devices are not part of the status query. They are fetched by
                // GetUnmanagedDevices and given to the Excel generator through
                // includeUnmanagedDevices.
                if (includes.Contains(DevicesReportParametersTask.UNMANAGED_DEVICES))
                    includes.Remove(DevicesReportParametersTask.UNMANAGED_DEVICES);

                // Ticket categories are requested even when they are not reported. Union also
                // drops duplicates, so a category that is both reported and ticketed is queried
                // once.
                var ticketIncludes = GetTicketIncludes(createPMTicketSlaNotMet, createPMTicketEndOfServicing, createPMTicketWindowsIsNotActivated);
                var includesToRequest = includes.Union(ticketIncludes).ToList();

                _taskManager.WriteParameter("START GET_DEVICES_STATUSES:", DateTime.Now);
                // The version text is normalised for the status query. "10" has no dot and becomes
                // Version(10, 0); "10.0.19045" is parsed directly. Text that cannot be parsed
                // throws, and the outer catch logs it. The call blocks on .Result.
                var filterDevices = _windowsAgentController.Value.GetDevicesStatusFiltered(task.PackageId, includesToRequest,
                    string.IsNullOrEmpty(minPlatformStr)
                        ? null
                        : !minPlatformStr.Contains(".")
                            ? new Version(int.Parse(minPlatformStr), 0)
                            : new Version(minPlatformStr), win11Compatible).Result;
                _taskManager.WriteParameter("FINISHED GET_DEVICES_STATUSES:", DateTime.Now);

                // This must run before any report rows are built. It takes the ticket device
                // lists, then empties or removes the categories that were requested only for
                // tickets, so they never reach the report rows, the Excel file or the letter.
                var ticketDevices = SplitTicketDevices(filterDevices, includes, ticketIncludes);

                _taskManager.WriteParameter("START GET_DEVICES_REPORT:", DateTime.Now);

                var devicesReports = new Dictionary<DevicesReportParametersTask, List<DeviceReportBase>>();
                // The IDs from every remaining category are deduplicated so the
                // saved-BitLocker-key lookup runs once for the whole run, not once per category.
                var allDeviceIds = filterDevices.Devices.Values.SelectMany(d => d).Select(d => d.ID).Distinct().ToArray();
                var bitLockerDeviceIds = _passwordsController.Value.GetDeviceIdsWithSavedBitLockerKeys(allDeviceIds);
                foreach (var include in includes)
                {
                    // Categories with no devices get no entry in devicesReports, so the generator
                    // receives only non-empty row lists.
                    if (filterDevices.Devices.ContainsKey(include) && filterDevices.Devices[include].Count >= 1)
                    {
                        var devicesReport = _windowsAgentService.Value.GetDevicesReport(filterDevices.Devices[include].ToArray(), bitLockerDeviceIds, showDriveInfo, hideTpm, groupByLocation);
                        devicesReports[include] = devicesReport.ToList();
                    }
                }

                _taskManager.WriteParameter("FINISHED GET_DEVICES_REPORT:", DateTime.Now);

                // A device listed in several categories appears here once per category.
                // CreateTickets reduces these rows to one per device ID.
                var reportedDevices = devicesReports.Values.SelectMany(list => list).ToList();

                try
                {
                    // A ticket failure is logged and the report is still generated and sent.
                    // Cancellation is rethrown so the whole task stops.
                    await CreateTickets(reportedDevices, ticketDevices, createPMTicketSlaNotMet, createPMTicketEndOfServicing, createPMTicketWindowsIsNotActivated, skipAfterHours);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Creating ConnectWise PM tickets failed. The report is still sent.");
                }

                // Returns an empty array when unmanaged devices are not wanted, so the generator
                // always gets a non-null array.
                var unmanagedDevices = await GetUnmanagedDevices(includeUnmanagedDevices, task.PackageId);

                _taskManager.WriteParameter("START GENERATE_DEVICES_REPORT:", DateTime.Now);
                var data = _windowsAgentController.Value.GenerateExcelByDevicesReportData(filterDevices, includes, showDriveInfo, hideTpm, groupByLocation,
                    devicesReports, includeUnmanagedDevices, unmanagedDevices);
                _taskManager.WriteParameter("FINISHED GENERATE_DEVICES_REPORT:", DateTime.Now);

                // Both values use the current local date, e.g. "2024-05-01" and
                // "DevicesReport_AllOrgs_2024-05-01.xlsx". They are computed separately, so a run
                // that crosses midnight can give the two different dates.
                var periodTitle = $"{DateTime.Now.Date:yyyy-MM-dd}";
                var reportFileName = $"DevicesReport_AllOrgs_{DateTime.Now.Date:yyyy-MM-dd}.xlsx";

                // Only non-empty files are uploaded. Mail sending below does not depend on this
                // check.
                if (data != null && data.Length > 0)
				{
					await ReportBlobUploadHelper.TryUploadAsync(
						_reportBlobService.Value,
						user.UserId,
						data,
						"devices",
						"devices");
				}

				// The same bytes go to the direct recipients and to the notification group. The
				// ScheduleId selects the group inside SendMessage.
				await SendMessage(user, emails, periodTitle, reportFileName, data.ToArray(), filterDevices, includes, subject, additionalText, task.ScheduleId);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }
            _taskManager.Write("End DevicesReportTask");
        }

        /// <summary>
        /// Collects unmanaged devices from every organization of the package. Each organization is
        /// asked for a single page of int.MaxValue items, with the status filter set to All and MDM
        /// and mobile devices shown. An organization whose query fails is logged as a warning and
        /// skipped, and the others are still added.
        /// </summary>
        private async Task<ManagedDeviceInfo[]> GetUnmanagedDevices(bool include, int packageId)
        {
            if (!include)
                return [];

            List<ManagedDeviceInfo> unmanagedDevices = new();
            var organizations = _organizationController.Value.GetOrganizations(packageId, true);
            foreach (var org in organizations)
            {
                try
                {
                    unmanagedDevices.AddRange((await _windowsAgentController.Value.GetUnmanagedDevices(new UnmanagedDevicesFilterPaged()
                    {
                        OrgItemId = org.Id,
                        Deleted = false,
                        FilterValue = null,
                        PageIndex = 0,
                        PageSize = int.MaxValue,
                        Status = UnmanagedDevicesFilter.All,
                        ShowMdm = true,
                        ShowMobile = true
                    })).Items);

                }
                catch(Exception ex)
                {
                    _taskManager.WriteWarning(ex.ToString());
                    continue;
                }
            }
            return unmanagedDevices.ToArray();
        }

        /// <summary>
        /// Reconciles stored open tickets and creates new ones for the devices gathered by
        /// SplitTicketDevices. Devices are matched to reports, missing reports are built, and each
        /// device is handled by ProcessDeviceTickets with one shared database context.
        /// </summary>
        private async Task CreateTickets(
            List<DeviceReportBase> reportedDevices,
            TicketDeviceSource ticketDevices,
            bool createPMTicketSlaNotMet,
            bool createPMTicketEndOfServicing,
            bool createPMTicketWindowsIsNotActivated,
            bool skipAfterHours)
        {
            // Reading .Value here triggers GetConnectWiseApiClient, which also fills
            // _connectWisePolicySettings. Returning on null skips all ticket work when the
            // ConnectWise settings fail verification.
            if (_connectWiseApiClient.Value is null)
                return;

            // Controls only which types may be created. Open tickets of every type are still
            // checked, moved or closed, whatever these flags say.
            var enabledTypes = new HashSet<StatusType>();
            if (createPMTicketSlaNotMet)
                enabledTypes.Add(StatusType.SlaNotMet);
            if (createPMTicketEndOfServicing)
                enabledTypes.Add(StatusType.EndOfService);
            if (createPMTicketWindowsIsNotActivated)
                enabledTypes.Add(StatusType.WindowsNotActivated);

            // One context is shared by every device in the loop and disposed when this method
            // returns.
            using var context = _dbContextFactory.Create();

            // Merges both lists into one entry per device ID and keeps the first occurrence, e.g.
            // device 7 in both AllDevices and ProblemDevices keeps its AllDevices entry.
            var devicesById = ticketDevices.AllDevices
                .Concat(ticketDevices.ProblemDevices)
                .GroupBy(d => d.ID)
                .ToDictionary(g => g.Key, g => g.First());

            // Loads every open ticket row and then keeps only those whose device is part of this
            // run, so a ticket for a device outside the package is left untouched.
            var openTickets = await context.ConnectWiseTickets.Where(t => !t.IsTicketClosed).ToListAsync();
            var openTicketsByDevice = openTickets
                .Where(t => devicesById.ContainsKey(t.DeviceId))
                .GroupBy(t => t.DeviceId)
                .ToDictionary(g => g.Key, g => g.ToList());

            var reportsById = DistinctDeviceReports(reportedDevices);
            // Devices that have a problem or an open ticket but no report row get one here. This
            // happens, for example, when their category was requested only for tickets and removed
            // from the report. These rows are built without BitLocker IDs, drive info, TPM hiding
            // or location grouping.
            var supplementalDeviceIds = ticketDevices.ProblemDevices.Select(d => d.ID)
                .Concat(openTicketsByDevice.Keys)
                .Distinct()
                .Where(id => !reportsById.ContainsKey(id) && devicesById.ContainsKey(id))
                .ToArray();
            if (supplementalDeviceIds.Length > 0)
            {
                var supplementalReports = DistinctDeviceReports(_windowsAgentService.Value.GetDevicesReport(
                    supplementalDeviceIds.Select(id => devicesById[id]).ToArray(),
                    new HashSet<int>(), false, false, false));
                foreach (var report in supplementalReports)
                    reportsById[report.Key] = report.Value;
            }

            // Caches the organization owner per ItemID across devices. A null owner is also
            // cached, so a missing organization or user is looked up only once.
            var ownersByItemId = new Dictionary<int, UserInfo>();
            // Ordering by Id gives a repeatable processing order. A failure on one device is
            // logged and the loop moves on to the next device.
            foreach (var device in reportsById.Values.OrderBy(d => d.Id))
            {
                try
                {
                    openTicketsByDevice.TryGetValue(device.Id, out var deviceOpenTickets);
                    devicesById.TryGetValue(device.Id, out var deviceInfo);
                    await ProcessDeviceTickets(context, device, deviceInfo, deviceOpenTickets ?? new List<ConnectWiseTicketsEntity>(), enabledTypes, ownersByItemId, skipAfterHours);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"PM tickets could not be processed for device {device.Id} ({device.DeviceName}).");
                }
            }
        }

        /// <summary>
        /// Checks each stored open ticket of the device against ConnectWise and the current issues,
        /// saves the local changes, then creates tickets for issues that are enabled and still have
        /// no live ticket.
        /// </summary>
        private async Task ProcessDeviceTickets(
            EnterpriseServerContext context,
            DeviceReportBase device,
            DeviceInfo deviceInfo,
            List<ConnectWiseTicketsEntity> openTickets,
            HashSet<StatusType> enabledTypes,
            Dictionary<int, UserInfo> ownersByItemId,
            bool skipAfterHours)
        {
            // Issue flags come from the report row: both update issues compare the row's
            // UpdatesStatus text, and activation is read from the operating system info.
            var issues = new Dictionary<StatusType, bool>
            {
                [StatusType.EndOfService] = IsStatusMatch(device.UpdatesStatus, DeviceMissingUpdatesStatus.EndOfServicing),
                [StatusType.WindowsNotActivated] = IsWindowsNotActivated(device),
                [StatusType.SlaNotMet] = IsStatusMatch(device.UpdatesStatus, DeviceMissingUpdatesStatus.MissingCriticalUpdates)
            };

            // Types that still have a live ticket. GetTypesToCreate skips them, so no second
            // ticket of the same type is opened.
            var stillOpen = new HashSet<StatusType>();

            foreach (var ticket in openTickets)
            {
                // The stored integer is cast back. A value outside 1 to 3 gets
                // TicketTypeSettings.None below and has no issue entry.
                var type = (StatusType)ticket.Type;
                var lookup = await _connectWiseApiClient.Value.LookupTicketAsync(ticket.TicketId);

                // The API member cannot see the ticket, so its state is unknown. The ticket stays
                // open locally and blocks a duplicate.
                if (lookup.Outcome == ConnectWiseTicketLookupOutcome.Forbidden)
                {
                    _taskManager.WriteWarning($"ConnectWise ticket {ticket.TicketId} for device {device.Id} is not visible to the API member. It is left unchanged.");
                    stillOpen.Add(type);
                    continue;
                }

                // The ticket is gone or closed in ConnectWise, so it is closed locally with the
                // remote status name or "Not found in ConnectWise". It is not added to stillOpen,
                // so a new ticket may be created if the issue persists.
                if (lookup.Ticket is null || lookup.Ticket.IsClosed)
                {
                    ticket.IsTicketClosed = true;
                    ticket.Status = TruncateStatus(lookup.Ticket?.Status?.Name ?? TicketNotFoundStatus);
                    continue;
                }

                var settings = GetTicketSettings(type);
                // The issue still exists, so the ticket stays open. The local status changes only
                // when ShouldMoveToDispatcher allows the move and the ConnectWise update returns
                // true.
                if (issues.TryGetValue(type, out var hasIssue) && hasIssue)
                {
                    stillOpen.Add(type);
                    if (ShouldMoveToDispatcher(settings.MoveToDispatcherEnabled, settings.MoveToDispatcherDays,
                            ticket.CreatedDate, DateTimeOffset.Now, lookup.Ticket.Status?.Name, settings.DispatcherStatus) &&
                        _connectWiseApiClient.Value.UpdateTicketStatusToNamedStatus(ticket.TicketId, settings.DispatcherStatus))
                    {
                        ticket.Status = TruncateStatus(settings.DispatcherStatus);
                        _taskManager.Write($"Moved ConnectWise ticket {ticket.TicketId} for device {device.Id} ({type}) to '{settings.DispatcherStatus}'.");
                    }

                    continue;
                }

                // The issue has cleared. With auto-close on, a successful close ends the work for
                // this ticket. Any other outcome falls through and keeps the ticket counted as
                // open.
                if (settings.AutoCloseEnabled && AutoCloseTicket(ticket, type, settings.AutoCloseStatus))
                    continue;

                // The issue cleared but the ticket could not be closed either (auto-close is off or it failed);
                // keep it as is so a new ticket is not opened on top of it.
                stillOpen.Add(type);
            }

            // Closes and status changes are saved before any creation. CreatePmTicket saves again
            // after each new ticket row it adds.
            await context.SaveChangesAsync();

            // Types come back in EndOfService, WindowsNotActivated, SlaNotMet order, so one device
            // can receive up to two tickets, or three when no End of servicing ticket is made.
            foreach (var type in GetTypesToCreate(issues, enabledTypes, stillOpen))
                await CreatePmTicket(context, device, deviceInfo, type, ownersByItemId, skipAfterHours);
        }

        /// <summary>
        /// Returns true only when ConnectWise accepted the status change. The tracked entity is
        /// then marked closed and a discussion note is added. The entity changes are saved later by
        /// the caller's SaveChangesAsync.
        /// </summary>
        private bool AutoCloseTicket(ConnectWiseTicketsEntity ticket, StatusType type, string autoCloseStatus)
        {
            // A blank status name is treated as a failed close, and the caller then keeps the
            // ticket counted as open.
            if (string.IsNullOrWhiteSpace(autoCloseStatus))
            {
                _taskManager.WriteWarning($"Auto-Close is on for {type} tickets but no Auto-Close status name is set. Ticket {ticket.TicketId} is left open.");
                return false;
            }

            if (!_connectWiseApiClient.Value.UpdateTicketStatusToNamedStatus(ticket.TicketId, autoCloseStatus))
                return false;

            ticket.Status = TruncateStatus(autoCloseStatus);
            ticket.IsTicketClosed = true;
            _connectWiseApiClient.Value.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
            {
                TicketId = ticket.TicketId,
                Text = GetAutoCloseNote(type),
                MarkAsDiscussion = true
            });
            return true;
        }

        /// <summary>
        /// Opens one ConnectWise ticket for a device and issue type, records it locally and hands
        /// it to the Azure index importer. It returns early, without a ticket, when the device or
        /// the organization owner's ConnectWise company cannot be found.
        /// </summary>
        private async Task CreatePmTicket(
            EnterpriseServerContext context,
            DeviceReportBase device,
            DeviceInfo deviceInfo,
            StatusType type,
            Dictionary<int, UserInfo> ownersByItemId,
            bool skipAfterHours)
        {
            // A device that has a report row but no DeviceInfo in this run has no ItemID, so its
            // organization cannot be resolved.
            if (deviceInfo is null)
            {
                _taskManager.WriteWarning($"No {type} ticket for device {device.Id}: the device is not in this package's device list.");
                return;
            }

            // The first lookup for an ItemID fetches the organization and its owner. Later devices
            // of the same organization reuse the cached result, including a cached null.
            if (!ownersByItemId.TryGetValue(deviceInfo.ItemID, out var organizationUser))
            {
                var organization = _organizationController.Value.GetOrganization(deviceInfo.ItemID);
                organizationUser = organization is null ? null : _userController.Value.GetUser(organization.UserId);
                ownersByItemId[deviceInfo.ItemID] = organizationUser;
            }

            // The company identifier is trimmed, and a null or blank value stops creation with a
            // warning.
            var companyId = organizationUser?.ConnectWiseCompanyId?.Trim();
            if (string.IsNullOrEmpty(companyId))
            {
                _taskManager.WriteWarning($"No {type} ticket for device {device.Id} ({device.DeviceName}): the organization owner has no ConnectWise company.");
                return;
            }

            var settings = GetTicketSettings(type);

            // The contact email is the account's primary address, falling back to its user
            // principal name when that is blank.
            var deviceUser = await GetLatestDeviceUser(context, device.Id);
            var userEmail = deviceUser?.Account?.PrimaryEmailAddress;
            if (string.IsNullOrWhiteSpace(userEmail))
                userEmail = deviceUser?.Account?.UserPrincipalName;

            // Null when there is no email or the lookup fails. The ticket is then created without
            // a contact or contact email.
            var contact = FindCompanyContact(companyId, userEmail);
            var operatingSystem = device.DeviceReportInfo?.SystemInfo?.OperatingSystem;

            // The ContactEmailAddress is set only together with a found contact, so an unmatched
            // email is never sent alone.
            var model = new ConnectWiseApiCreateTicketModel
            {
                Summary = BuildTicketSummary(type, device.DeviceName),
                InitialDescription = BuildTicketDescription(
                    GetTicketReason(type),
                    device.OrganizationName,
                    device.DeviceName,
                    operatingSystem?.Caption,
                    operatingSystem?.DisplayVersion,
                    operatingSystem?.BuildNumber,
                    operatingSystem?.MachineName,
                    deviceUser?.Account?.DisplayName ?? deviceUser?.Name,
                    userEmail),
                CompanyIdentifier = companyId,
                BoardName = settings.BoardName,
                TypeName = settings.TypeName,
                SubTypeName = settings.SubTypeName,
                BudgetHours = settings.BudgetHours,
                ContactId = contact?.Id,
                ContactEmailAddress = contact is null ? null : userEmail
            };

            var newTicketId = _connectWiseApiClient.Value.CreateTicket(model);
            _taskManager.Write($"Created ConnectWise ticket {newTicketId} for device {device.Id} ({type}).");

            // Each new ticket is saved at once. If a later type fails for the same device, the
            // tickets already created stay recorded and will be found as open on the next run.
            await context.ConnectWiseTickets.AddAsync(new ConnectWiseTicketsEntity
            {
                TicketId = newTicketId,
                DeviceId = device.Id,
                Type = (int)type,
                CreatedDate = DateTimeOffset.Now
            });
            await context.SaveChangesAsync();

            // Runs after the local save, with the schedule's top task and the after-hours flag
            // read in DoWorkAsync.
            await _azureIndexTicketImporter.ImportTicket(newTicketId, skipAfterHours, _taskManager.TopTask);
        }

        /// <summary>
        /// Picks the device user row to name in the ticket. Ordering descending by the boolean puts
        /// rows with a linked account (true) first, then the most recent heartbeat wins. Returns
        /// null when the device has no user rows. AsNoTracking is used because the row is only
        /// read.
        /// </summary>
        private static async Task<DeviceUsersEntity> GetLatestDeviceUser(EnterpriseServerContext context, int deviceId)
        {
            return await context.DeviceUsers
                .AsNoTracking()
                .Include(u => u.Account)
                .Where(u => u.DeviceId == deviceId)
                .OrderByDescending(u => u.AccountID != null)
                .ThenByDescending(u => u.LastHeartbeat)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// A blank email skips the API call. A failed lookup is logged as a warning and returns
        /// null, so ticket creation goes on without a contact.
        /// </summary>
        private ConnectWiseApiCompanyContact FindCompanyContact(string companyId, string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return null;

            try
            {
                return _connectWiseApiClient.Value.GetCompanyContactByEmail(companyId, email);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"ConnectWise contact lookup for '{email}' failed, the ticket is opened without a contact: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Maps a type to its nine policy values: board, type, subtype, budget hours, dispatcher
        /// move flag, days and status, and auto-close flag and status. It reads
        /// _connectWisePolicySettings.Value, so it needs the client Lazy to have run first. Unknown
        /// types get None.
        /// </summary>
        private TicketTypeSettings GetTicketSettings(StatusType type)
        {
            var connectWiseSettings = _connectWisePolicySettings.Value;
            switch (type)
            {
                case StatusType.SlaNotMet:
                    return new TicketTypeSettings(
                        connectWiseSettings.TicketWindowsUpdateSlaNotMetBoardName,
                        connectWiseSettings.TicketWindowsUpdateSlaNotMetTypeName,
                        connectWiseSettings.TicketWindowsUpdateSlaNotMetSubTypeName,
                        connectWiseSettings.TicketWindowsUpdateSlaNotMetBudgetHours,
                        connectWiseSettings.WindowsUpdateSlaNotMetMoveToDispatcherAfterXDaysEnabled,
                        connectWiseSettings.WindowsUpdateSlaNotMetMoveToDispatcherAfterXDays,
                        connectWiseSettings.TicketWindowsUpdateSlaNotMetDispatcherStatusName,
                        connectWiseSettings.TicketWindowsUpdateSlaNotMetAutoCloseEnabled,
                        connectWiseSettings.TicketWindowsUpdateSlaNotMetAutoCloseStatusName);
                case StatusType.EndOfService:
                    return new TicketTypeSettings(
                        connectWiseSettings.TicketWindowsUpdateEndOfServicingBoardName,
                        connectWiseSettings.TicketWindowsUpdateEndOfServicingTypeName,
                        connectWiseSettings.TicketWindowsUpdateEndOfServicingSubTypeName,
                        connectWiseSettings.TicketWindowsUpdateEndOfServicingBudgetHours,
                        connectWiseSettings.WindowsUpdateEndOfServicingMoveToDispatcherAfterXDaysEnabled,
                        connectWiseSettings.WindowsUpdateEndOfServicingMoveToDispatcherAfterXDays,
                        connectWiseSettings.TicketWindowsUpdateEndOfServicingDispatcherStatusName,
                        connectWiseSettings.TicketWindowsUpdateEndOfServicingAutoCloseEnabled,
                        connectWiseSettings.TicketWindowsUpdateEndOfServicingAutoCloseStatusName);
                case StatusType.WindowsNotActivated:
                    return new TicketTypeSettings(
                        connectWiseSettings.TicketWindowsUpdateWindowsIsntActivatedBoardName,
                        connectWiseSettings.TicketWindowsUpdateWindowsIsntActivatedTypeName,
                        connectWiseSettings.TicketWindowsUpdateWindowsIsntActivatedSubTypeName,
                        connectWiseSettings.TicketWindowsUpdateWindowsIsntActivatedBudgetHours,
                        connectWiseSettings.WindowsUpdateWindowsIsntActivatedMoveToDispatcherAfterXDaysEnabled,
                        connectWiseSettings.WindowsUpdateWindowsIsntActivatedMoveToDispatcherAfterXDays,
                        connectWiseSettings.TicketWindowsUpdateWindowsIsntActivatedDispatcherStatusName,
                        connectWiseSettings.TicketWindowsUpdateWindowsIsntActivatedAutoCloseEnabled,
                        connectWiseSettings.TicketWindowsUpdateWindowsIsntActivatedAutoCloseStatusName);
                default:
                    return TicketTypeSettings.None;
            }
        }

        /// <summary>
        /// Provides the first line of the ticket description. BuildTicketDescription adds the full
        /// stop and a blank line after it.
        /// </summary>
        private static string GetTicketReason(StatusType type)
        {
            switch (type)
            {
                case StatusType.SlaNotMet:
                    return "The ticket was opened because the device updates status is 'SLA Not Met'";
                case StatusType.EndOfService:
                    return "The ticket was opened because the device updates status is 'End of Servicing'";
                case StatusType.WindowsNotActivated:
                    return "The ticket was opened because the Windows operating system was not activated on the device";
                default:
                    return "The ticket was opened by the Devices Report";
            }
        }

        private static string GetAutoCloseNote(StatusType type)
        {
            switch (type)
            {
                case StatusType.SlaNotMet:
                    return WindowsUpdateSlaNotMet_AutoClosedByCYNEDEX;
                case StatusType.EndOfService:
                    return WindowsUpdateEndOfServicing_AutoClosedByCYNEDEX;
                case StatusType.WindowsNotActivated:
                    return WindowsUpdateWindowsIsntActivated_AutoClosedByCYNEDEX;
                default:
                    return "Ticket Auto-Closed by CYNEDEX.";
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison of the row's status text with the service's text for
        /// the given status.
        /// </summary>
        private bool IsStatusMatch(string deviceStatus, DeviceMissingUpdatesStatus status)
        {
            return string.Equals(deviceStatus, _windowsAgentService.Value.UpdatesStatusToString(status));
        }

        /// <summary>
        /// Missing OS info or an empty activation status counts as activated. Otherwise the status
        /// must equal "NOT ACTIVATED" ignoring case, e.g. "Not Activated" gives true and
        /// "Activated" gives false.
        /// </summary>
        private bool IsWindowsNotActivated(DeviceReportBase device)
        {
            if (device?.DeviceReportInfo?.SystemInfo?.OperatingSystem != null
                && !string.IsNullOrEmpty(device.DeviceReportInfo.SystemInfo.OperatingSystem.WindowsActivationStatus))
            {
                return string.Equals(device.DeviceReportInfo.SystemInfo.OperatingSystem.WindowsActivationStatus, "NOT ACTIVATED", StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        /// <summary>
        /// ALL_DEVICES is always included so that every device of the package is known when open
        /// tickets are matched, e.g. (true, false, true) gives ALL_DEVICES, NOT_MEETING_SLA and
        /// WINDOWS_IS_NOT_ACTIVATED.
        /// </summary>
        internal static List<DevicesReportParametersTask> GetTicketIncludes(
            bool createPMTicketSlaNotMet,
            bool createPMTicketEndOfServicing,
            bool createPMTicketWindowsIsNotActivated)
        {
            var ticketIncludes = new List<DevicesReportParametersTask> { DevicesReportParametersTask.ALL_DEVICES };
            ticketIncludes.AddIfTrue(DevicesReportParametersTask.NOT_MEETING_SLA, createPMTicketSlaNotMet);
            ticketIncludes.AddIfTrue(DevicesReportParametersTask.OS_END_OF_SERVICING, createPMTicketEndOfServicing);
            ticketIncludes.AddIfTrue(DevicesReportParametersTask.WINDOWS_IS_NOT_ACTIVATED, createPMTicketWindowsIsNotActivated);
            return ticketIncludes;
        }

        /// <summary>
        /// Devices under ALL_DEVICES go to AllDevices, and devices under the other ticket
        /// categories go to ProblemDevices. It changes filtered.Devices in place. A category that
        /// is not reported becomes an empty list when it is a known parameter value, and is removed
        /// otherwise. For example, with report [NOT_MEETING_SLA] and tickets [ALL_DEVICES,
        /// NOT_MEETING_SLA], ALL_DEVICES is emptied or removed and the SLA list stays.
        /// </summary>
        internal static TicketDeviceSource SplitTicketDevices(
            DevicesStatusFiltered filtered,
            ICollection<DevicesReportParametersTask> reportIncludes,
            IEnumerable<DevicesReportParametersTask> ticketIncludes)
        {
            var problemDevices = new List<DeviceInfo>();
            var allDevices = new List<DeviceInfo>();
            var allDevicesInclude = DevicesReportParametersTaskValues.GetParametersValues;

            foreach (var include in ticketIncludes)
            {
                // Categories the status query did not return are skipped and stay absent.
                if (!filtered.Devices.TryGetValue(include, out var devices))
                    continue;

                if (include == DevicesReportParametersTask.ALL_DEVICES)
                    allDevices.AddRange(devices);
                else
                    problemDevices.AddRange(devices);

                if (!reportIncludes.Contains(include))
                {
                    if (allDevicesInclude.Contains(include))
                        filtered.Devices[include] = new List<DeviceInfo>();
                    else
                        filtered.Devices.Remove(include);
                }
            }

            return new TicketDeviceSource(problemDevices, allDevices);
        }

        /// <summary>
        /// Keeps the first usable row per device ID and skips null rows, IDs of zero or less and
        /// rows without DeviceReportInfo. For example, rows for device 5 from two categories keep
        /// the first one.
        /// </summary>
        internal static Dictionary<int, DeviceReportBase> DistinctDeviceReports(IEnumerable<DeviceReportBase> reports)
        {
            var reportsById = new Dictionary<int, DeviceReportBase>();
            foreach (var report in reports)
            {
                if (report == null
                    || report.Id <= 0
                    || report.DeviceReportInfo == null
                    || reportsById.ContainsKey(report.Id))
                {
                    continue;
                }

                reportsById.Add(report.Id, report);
            }

            return reportsById;
        }

        /// <summary>
        /// Returns the types to open, in the fixed order EndOfService, WindowsNotActivated,
        /// SlaNotMet. A type is added only when it is enabled, has an issue and is not covered.
        /// Each added type counts as covered. Checking EndOfService before SlaNotMet lets the
        /// suppression rule below see it: with both issues present, enabled and nothing open, the
        /// result is [EndOfService].
        /// </summary>
        internal static List<StatusType> GetTypesToCreate(
            IReadOnlyDictionary<StatusType, bool> issues,
            ICollection<StatusType> enabledTypes,
            IEnumerable<StatusType> openTypes)
        {
            var covered = new HashSet<StatusType>(openTypes);
            var toCreate = new List<StatusType>();
            foreach (var type in new[] { StatusType.EndOfService, StatusType.WindowsNotActivated, StatusType.SlaNotMet })
            {
                if (!enabledTypes.Contains(type) || covered.Contains(type) || !issues.TryGetValue(type, out bool hasIssue) || !hasIssue)
                    continue;

                // A device can carry both an SLA 'Not Met' and an 'End of servicing' status; the same underlying problem.
                if (type == StatusType.SlaNotMet && covered.Contains(StatusType.EndOfService))
                    continue;

                toCreate.Add(type);
                covered.Add(type);
            }

            return toCreate;
        }

        /// <summary>
        /// True when the move is enabled, a day count and a dispatcher status are set, more whole
        /// days than the limit have passed, and the current status differs. TimeSpan.Days
        /// truncates: with a limit of 3, a ticket 3 days 20 hours old stays and one 4 days old
        /// moves. Statuses are compared trimmed and ignoring case, and a null current status counts
        /// as different.
        /// </summary>
        internal static bool ShouldMoveToDispatcher(
            bool enabled,
            int? days,
            DateTimeOffset createdDate,
            DateTimeOffset now,
            string currentStatus,
            string dispatcherStatus)
        {
            if (!enabled || days is null || string.IsNullOrWhiteSpace(dispatcherStatus))
                return false;

            if ((now - createdDate).Days <= days.Value)
                return false;

            return !string.Equals(currentStatus?.Trim(), dispatcherStatus.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// For example, (SlaNotMet, "PC-01") gives "Windows Update - SLA Not Met: PC-01". A type
        /// outside the three known values uses its enum text.
        /// </summary>
        internal static string BuildTicketSummary(StatusType type, string deviceName)
        {
            var typeName = type switch
            {
                StatusType.SlaNotMet => "SLA Not Met",
                StatusType.EndOfService => "End of Servicing",
                StatusType.WindowsNotActivated => "Windows is not Activated",
                _ => type.ToString()
            };

            return "Windows Update - " + typeName + ": " + deviceName;
        }

        /// <summary>
        /// The reason, a full stop and a blank line come first, then one "label: value" line per
        /// field. Blank values read "Unknown", and the build number has report colour markers
        /// removed first.
        /// </summary>
        internal static string BuildTicketDescription(
            string reason,
            string organizationName,
            string deviceName,
            string osName,
            string osVersion,
            string buildNumber,
            string machineName,
            string userName,
            string userEmail)
        {
            return reason + ".\n\n" +
                $"Organization: {ValueOrUnknown(organizationName)}\n" +
                $"Device name: {ValueOrUnknown(deviceName)}\n" +
                $"Machine name: {ValueOrUnknown(machineName)}\n" +
                $"Operating system: {ValueOrUnknown(osName)}\n" +
                $"OS version: {ValueOrUnknown(osVersion)}\n" +
                $"Build number: {ValueOrUnknown(StripReportFormatting(buildNumber))}\n" +
                $"Last signed-in user: {ValueOrUnknown(userName)}\n" +
                $"User email: {ValueOrUnknown(userEmail)}";
        }

        /// <summary>
        /// Removes the Excel generator's Red and Green markers from a value so they do not show in
        /// ticket text. Null and empty values are returned unchanged.
        /// </summary>
        internal static string StripReportFormatting(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return value
                .Replace(ExcelReportGenerator.Red, string.Empty)
                .Replace(ExcelReportGenerator.Green, string.Empty);
        }

        /// <summary>
        /// A null or whitespace value becomes "Unknown". Any other value is trimmed, e.g. " PC-01 "
        /// becomes "PC-01".
        /// </summary>
        private static string ValueOrUnknown(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? "Unknown" : value.Trim();
        }

        /// <summary>
        /// Null and strings of at most 50 characters are returned unchanged. Longer strings keep
        /// their first 50 characters.
        /// </summary>
        private static string TruncateStatus(string status)
        {
            return status is not null && status.Length > StatusMaxLength
                ? status.Substring(0, StatusMaxLength)
                : status;
        }

        /// <summary>
        /// Called once by the client Lazy. It fetches the policy settings and stores them for
        /// GetTicketSettings before verifying them, so the settings are set even when null is
        /// returned.
        /// </summary>
        private ConnectWiseApiClient GetConnectWiseApiClient()
        {
            _connectWisePolicySettings = new(_connectWisePolicy.Value.GetSettings());
            if (_connectWisePolicy.Value.VerifyConnectWiseSettings(_connectWisePolicySettings.Value) == false)
                return null;

            return new(
                _connectWisePolicySettings.Value.ApiUrl,
                _connectWisePolicySettings.Value.CompanyId,
                _connectWisePolicySettings.Value.PublicKey,
                _connectWisePolicySettings.Value.PrivateKey,
                _connectWisePolicySettings.Value.ClientId,
                _userController
                );
        }

        /// <summary>
        /// Holds the two device lists made by SplitTicketDevices: ProblemDevices from the problem
        /// categories and AllDevices from ALL_DEVICES.
        /// </summary>
        internal sealed class TicketDeviceSource
        {
            public TicketDeviceSource(List<DeviceInfo> problemDevices, List<DeviceInfo> allDevices)
            {
                ProblemDevices = problemDevices;
                AllDevices = allDevices;
            }

            public List<DeviceInfo> ProblemDevices { get; }

            public List<DeviceInfo> AllDevices { get; }
        }

        /// <summary>
        /// Immutable per-type ticket settings. None has no board or type names and disables both
        /// the dispatcher move and auto-close, so unknown stored types are never moved or
        /// auto-closed.
        /// </summary>
        private sealed class TicketTypeSettings
        {
            public TicketTypeSettings(
                string boardName,
                string typeName,
                string subTypeName,
                double? budgetHours,
                bool moveToDispatcherEnabled,
                int? moveToDispatcherDays,
                string dispatcherStatus,
                bool autoCloseEnabled,
                string autoCloseStatus)
            {
                BoardName = boardName;
                TypeName = typeName;
                SubTypeName = subTypeName;
                BudgetHours = budgetHours;
                MoveToDispatcherEnabled = moveToDispatcherEnabled;
                MoveToDispatcherDays = moveToDispatcherDays;
                DispatcherStatus = dispatcherStatus;
                AutoCloseEnabled = autoCloseEnabled;
                AutoCloseStatus = autoCloseStatus;
            }

            public string BoardName { get; }
            public string TypeName { get; }
            public string SubTypeName { get; }
            public double? BudgetHours { get; }
            public bool MoveToDispatcherEnabled { get; }
            public int? MoveToDispatcherDays { get; }
            public string DispatcherStatus { get; }
            public bool AutoCloseEnabled { get; }
            public string AutoCloseStatus { get; }

            public static readonly TicketTypeSettings None = new(null, null, null, null, false, null, null, false, null);
        }

        /// <summary>
        /// These numbers are stored in ConnectWiseTickets.Type and cast back when tickets are read,
        /// so renumbering would misread existing rows.
        /// </summary>
        internal enum StatusType
        {
            SlaNotMet = 1,
            WindowsNotActivated = 2,
            EndOfService = 3
        }

        /// <summary>
        /// Fills the "DevicesReportLetter" template for the package owner and mails it with the
        /// Excel attachment to the given addresses, when there are any. It then always sends the
        /// same content to the schedule's notification group.
        /// </summary>
        private async Task SendMessage(
            UserInfo user,
            string email,
            string periodTitle,
            string reportFileName,
            byte[] reportData,
            DevicesStatusFiltered filterDevices,
            List<DevicesReportParametersTask> includes,
            string subjectReport,
            string additionalText,
            int scheduleId)
        {
            _taskManager.WriteParameter("SendMessage to ", email);

            var attachments = new List<Attachment>();
            _mailHelper.Value.AddExcelAttachment(attachments, reportFileName, reportData);

            var template = _userController.Value.GetMailTemplate(user.UserId, "DevicesReportLetter");

            var from = template.From;
            var cc = template.CC;
            // A subject set on the schedule overrides the template's subject. A null template
            // subject becomes an empty string.
            var subject = string.IsNullOrEmpty(subjectReport) ? template.Subject ?? string.Empty : subjectReport;
            var isHtml = user.HtmlMail;
            // The owner's HtmlMail preference selects both the template body and the isHtml flag
            // used for sending.
            var body = isHtml ? template.HtmlBody : template.TextBody;
            MailPriority priority = template.Priority;

            // The template table combines the letter model with the provider title, the logo URL
            // and the owner under "user". Both body and subject are evaluated against it.
            var devicesReport = DevicesReportLetterExtension.GetModel(includes, filterDevices, periodTitle, additionalText, isHtml);
            var templateTable = devicesReport.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            templateTable.AddProviderTitle(user.Id);
            templateTable.AddLogoUrl(user.Id);
            templateTable.Add("user", user);

            body = _packageController.Value.EvaluateTemplate(body, templateTable);
            subject = _packageController.Value.EvaluateTemplate(subject, templateTable);

            _taskManager.WriteParameter("from", from);
            _taskManager.WriteParameter("cc", cc);
            _taskManager.WriteParameter("email", email);
            _taskManager.WriteParameter("subject", subject);
            _taskManager.WriteParameter("body", body);

            string css = _userController.Value.GetUserGlobalMailCSSSettings(user.UserId);
            // Stays 0 when no address is given, so the final log line then shows 0 even though
            // nothing was sent directly.
            int res = 0;
            if (!string.IsNullOrEmpty(email))
            {
                res = _mailHelper.Value.SendMessage(from, email, cc, subject, body, css, priority, isHtml, attachments.ToArray(), template.AipLabelId);

                // A result of 0 is logged as success. Any other code is logged as an error
                // together with the code.
                if (res == 0)
                {
                    _taskManager.Write("SendMessage OK");
                }
                else
                {
                    _taskManager.WriteError("SendMessage error ", "error code", res.ToString());
                }
            }

            // A new attachment list is built so the group send gets its own Attachment objects,
            // not the ones passed to the first send.
            attachments = new List<Attachment>();
            _mailHelper.Value.AddExcelAttachment(attachments, reportFileName, reportData);
            await SendNotificationGroupMessage(scheduleId, from, cc, subject, body, css, priority, isHtml, attachments, template.AipLabelId, email);

            _taskManager.WriteParameter("", res);
            _taskManager.WriteParameter("End SendMessage to ", email);
        }

        /// <summary>
        /// Sends the message through the schedule's notification group. The manual addresses are
        /// split into a recipients list, or passed as null when blank. A failure is only logged as
        /// a warning without the exception details, so it never stops the task.
        /// </summary>
        private async Task SendNotificationGroupMessage(
            int scheduleId,
            string from,
            string cc,
            string subject,
            string body,
            string css,
            MailPriority priority,
            bool isHtml,
            List<Attachment> attachments,
            string aipLabelId,
            string manualEmails = null)
        {
            try
            {
                var recipients = string.IsNullOrWhiteSpace(manualEmails) ? null : ReportEmailHelper.SplitRecipients(manualEmails);
                await _notificationGroupProcessor.Value.SendMessage(scheduleId, from, cc, string.Empty, subject, body, css, priority, isHtml,
                    attachments.ToArray(), aipLabelId, recipients, null, null);
            }
            catch (Exception)
            {
                _taskManager.WriteWarning("Error sending notification group message");
            }
        }
    }
}
