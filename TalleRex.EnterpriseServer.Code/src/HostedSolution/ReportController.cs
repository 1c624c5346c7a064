/*
 * Builds enterprise statistics reports over customers and their organizations, and turns report
 * data into Excel workbooks. GenerateEnterpriseSolutionStatisticsReport walks customers on several
 * threads. For each organization it fills a per-organization report through the users step,
 * PopulateSharePointItem and PopulateOrganizationStatisticsReport, in that order, and then merges
 * the lists and Has* flags into one shared result. The Generate…Excel methods lay out header, data
 * and totals rows through the Exchange server controller's row helpers. They return the workbook
 * bytes, or an empty array when a step throws. Errors are logged to the task manager and contained
 * per step, organization, customer or run, while OperationCanceledException is rethrown so that
 * cancellation stops the run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.SharePoint;
using TalleRex.EnterpriseServer.Code.SharePointOnline;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SensitivityLabels;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.HostedSolution
{
    /// <summary>
    /// Implements IReportController. Apart from injected services and two constants it has no
    /// fields, so a report run works only on objects created inside a call or passed in by the
    /// caller. In the multithreaded run, the threads share the general report, not any state of
    /// this controller.
    /// </summary>
    public class ReportController : IReportController
    {
        /// <summary>
        /// Account types loaded for the initial users data, covering plain users and both
        /// on-premises and remote mailbox types.
        /// </summary>
        internal static readonly ExchangeAccountType[] InitialUsersDataAccountTypes =
        [
            ExchangeAccountType.User,
            ExchangeAccountType.OnlineSharedMailbox,
            ExchangeAccountType.Mailbox,
            ExchangeAccountType.RoomMailbox,
            ExchangeAccountType.EquipmentMailbox,
            ExchangeAccountType.SharedMailbox,
            ExchangeAccountType.OnlineEquipmentMailbox,
            ExchangeAccountType.OnlineMailbox,
            ExchangeAccountType.OnlineRoomMailbox
        ];
        /// <summary>
        /// Appended to each licence description to form the Assigned and Used header pair in the
        /// organizations export. A licence described as "E3" gets "E3 (Assigned)" and "E3 (Used)".
        /// The leading space differs from fixed headers such as "Total users(Assigned)".
        /// </summary>
        private const string _assignedSuffix = " (Assigned)";
        private const string _usedSuffix = " (Used)";

        /// <summary>
        /// Used only by GetHostedSharePointServer to initialise SharePoint proxies.
        /// </summary>
        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        /// <summary>
        /// Runs the paged Exchange account query in AddInitialUsersDataFromOrganization.
        /// </summary>
        private readonly IDataProvider _dataProvider;
        /// <summary>
        /// Reached through .Value on each use. Besides Exchange statistics, it supplies the
        /// graphics, the font, the row builders and the workbook writer used by every Excel export
        /// in this class.
        /// </summary>
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IHostedSharePointServerController> _hostedSharePointServerController;
        private readonly Defer<IHostedSharePointServerEntController> _hostedSharePointServerEntController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        /// <summary>
        /// Its current user id scopes the Exchange account query in
        /// AddInitialUsersDataFromOrganization.
        /// </summary>
        private readonly SecurityContext _securityContext;
        private readonly Defer<IServerController> _serverController;
        private readonly ISystemController _systemController;
        /// <summary>
        /// Shared by all customer threads for logging, for the progress indicator and for the
        /// InterruptionPoint cancellation checks.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        /// <summary>
        /// Supplies the customer snapshot report schedules that fill the snapshot columns of each
        /// organization.
        /// </summary>
        private readonly ISchedulerController _schedulerController;
        /// <summary>
        /// Provides O365 licences, offers and the sensitivity label compliance check for the online
        /// statistics.
        /// </summary>
        private readonly IMicrosoftOnlineServicesController _microsoftOnlineServicesController;
        private readonly ISharePointOnlineController _sharePointOnlineController;

        /// <summary>
        /// Only stores the dependencies. No service is called and no .Value is read here.
        /// </summary>
        public ReportController(
            SecurityContext securityContext,
            Defer<IUserController> userController,
            Defer<IOrganizationController> organizationController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IPackageController> packageController,
            Defer<IHostedSharePointServerController> hostedSharePointServerController,
            Defer<IHostedSharePointServerEntController> hostedSharePointServerEntController,
            ITaskManager taskManager,

            IDataProvider dataProvider,
            Defer<IServerController> serverController,
            ISystemController systemController,
            ApiEnviromentHelper apiEnviromentHelper,
            ISchedulerController schedulerController,
            IMicrosoftOnlineServicesController microsoftOnlineServicesController,
            ISharePointOnlineController sharePointOnlineController
        )
        {
            _apiEnviromentHelper = apiEnviromentHelper;
            _schedulerController = schedulerController;
            _systemController = systemController;
            _serverController = serverController;
            _dataProvider = dataProvider;
            _hostedSharePointServerEntController = hostedSharePointServerEntController;
            _hostedSharePointServerController = hostedSharePointServerController;
            _securityContext = securityContext;
            _userController = userController;
            _organizationController = organizationController;
            _exchangeServerController = exchangeServerController;
            _packageController = packageController;
            _taskManager = taskManager;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _sharePointOnlineController = sharePointOnlineController;
        }

        /// <summary>
        /// Loads the Exchange accounts of the listed types for one organization item and appends
        /// one InitialUserData per account to the caller's list, without locking it. The package
        /// item must be an Organization, or the cast throws InvalidCastException. Any exception
        /// from the lookups propagates to the caller before anything is added.
        /// </summary>
        public void AddInitialUsersDataFromOrganization(
            int itemId,
            List<ExchangeUsersReport.InitialUserData> initialUserDatas)
        {
            var org = (Organization)_packageController.Value.GetPackageItem(itemId);
            // Resolved once and copied into every entry, together with the organization's own
            // ServiceId, PackageId and OrganizationId.
            var exchangeServiceId = GetExchangeServiceID(org.PackageId);

            // Starts at row 0 with int.MaxValue as the page size, so every matching account is
            // returned in one page.
            var dtOrganizationUsers = _dataProvider.GetExchangeAccountsPaged(
                _securityContext.User.UserId,
                itemId,
                OrganizationController.ToAccountTypesParameter(InitialUsersDataAccountTypes),
                null,
                null,
                null,
                0,
                int.MaxValue,
                false,
                -1,
                0);

            var users = new List<OrganizationUser>();
            // The second table of the result holds the accounts; every column, AzureObjectId among
            // them, is mapped by name.
            ObjectUtils.FillCollectionFromDataView(users, dtOrganizationUsers.Tables[1].DefaultView);


            // The projection is lazy and runs when AddRange enumerates it. Each user becomes one
            // entry that carries the organization-level ids alongside it.
            var initialUsersData = users.Select(u => new ExchangeUsersReport.InitialUserData
            {
                Organization = org,
                OrganizationItemId = itemId,
                OrganizationServiceId = org.ServiceId,
                User = u,
                ExchangeServiceId = exchangeServiceId,
                OrganizationId = org.OrganizationId,
                PackageId = org.PackageId
            });

            initialUserDatas.AddRange(initialUsersData);
        }

        /// <summary>
        /// Stores the mailbox statistics of one organization item under its item id, together with
        /// the given top reseller name. The dictionary is concurrent, so organizations can be added
        /// from different threads. If the statistics call throws, the exception propagates and the
        /// dictionary is left unchanged for that id.
        /// </summary>
        public void AddInitialOrganizationDataForOrganization(
            int itemId,
            string topReseller,
            ConcurrentDictionary<int, ExchangeUsersReport.InitialOrganizationData> initialOrganizationDatas)
        {
            var exchangeItemStatistics = _exchangeServerController.Value.GetMailboxesStatistics(itemId);

            ExchangeUsersReport.InitialOrganizationData initialUserData =
                new()
                {
                    OrganizationItemId = itemId,
                    ExchangeItemStatistics = exchangeItemStatistics,
                    TopReseller = topReseller
                };

            // The indexer overwrites any earlier entry for the same item id, so repeated calls
            // keep the last statistics.
            initialOrganizationDatas[itemId] = initialUserData;
        }

        /// <summary>
        /// Service id of the package's Exchange resource group. Used for the users seed data and
        /// for the public folder lookup.
        /// </summary>
        private int GetExchangeServiceID(int packageId)
        {
            return _packageController.Value.GetPackageServiceId(packageId, ResourceGroups.Exchange);
        }

        /// <summary>
        /// Builds the combined report for one owner, or for all customers when the owner is an
        /// administrator. The three flags choose the steps for each organization. Requesting the
        /// organization report also forces the users and SharePoint steps, because its totals read
        /// their results from the same per-organization report. Inside the run, errors are logged
        /// at step, organization, customer and run level, and the partly filled report is still
        /// returned. Only cancellation escapes.
        /// </summary>
        public EnterpriseSolutionStatisticsReport GenerateEnterpriseSolutionStatisticsReport(
            UserInfo packageOwner,
            bool generateUsersReport, bool generateSharePointReport, bool generateOrganizationReport)
        {
            _taskManager.Write("Start generate enterprise solution statistics report");

            // The single result shared by all customer threads. Threads write to it only through
            // AddItemsToList and the flag ORs below.
            var generalReport = new EnterpriseSolutionStatisticsReport();

            try
            {

                List<UserInfo> customersList = [];

                if (packageOwner.Role == UserRole.Administrator)
                {
                    // Administrators report on all customers returned for user id 1. Any other
                    // role reports only on its own account.
                    customersList = _userController.Value.GetUsers(1, true, false, false)
                        .ToList();
                }
                else
                {
                    customersList.Add(packageOwner);
                }

                _taskManager.Write($"Customers Count:{customersList.Count}");
                // Customers are processed on several threads. This dictionary keeps the progress
                // count from counting a customer twice, and it is keyed by Id.
                var processedCustomers = new ConcurrentDictionary<int, UserInfo>();
                // The maximum equals the customer count, so IndicatorCurrent, which is set from
                // the processed count, reaches it when the last customer finishes.
                _taskManager.IndicatorMaximum = customersList.Count;

                // Fetched once for the whole run. Each organization's snapshot schedule is then
                // found by matching its OrganizationId parameter.
                var orgSnapshotSchedules = _schedulerController
                    .GetSchedulersByTask(ScheduleTaskParamters.CustomerSnapshotReportTask.ScheduleTaskId);


                // Wraps the shared task manager and system controller. The same instance also
                // provides AddItemsToList, which merges each organization's results into the
                // general report.
                var taskManagerForMultiActions = new TaskManagerForMultiActions(_taskManager, _systemController);

                // The lambda runs concurrently. Results go into a per-organization report first
                // and are merged through AddItemsToList, so the shared general lists are not
                // written directly.
                taskManagerForMultiActions.RunActionsMultithreaded<UserInfo>(
                            customersList, c =>
                {
                    _taskManager.Write("Start for Customer:'" + c.UserName + "'");

                    try
                    {
                        // A customer with no organizations still logs a zero count and is still
                        // counted as processed.
                        var organizations = _organizationController.Value.GetAllOrganizationsByUserId(c.UserId);

                        _taskManager.Write($"Organizations Count:{organizations.Length}");
                        // Each organization has its own try block, so a failure is logged and the
                        // loop moves on to the customer's next organization.
                        foreach (var org in organizations)
                        {
                            _taskManager.Write($"Start for Organization Id:'{org.Id}'");
                            try
                            {
                                // A fresh report per organization keeps the step methods away from
                                // the shared general report. PopulateOrganizationStatisticsReport
                                // reads the users data and SharePoint items back from this same
                                // object.
                                var report = new EnterpriseSolutionStatisticsReport();

                                var package = _packageController.Value.GetPackage(org.PackageId);
                                var orgData = _organizationController.Value.GetOrganization(org.Id);
                                // The first schedule whose OrganizationID parameter equals
                                // orgData.OrganizationId wins. For example, a schedule with
                                // OrganizationID "acme" and MonthDay 15 gives true and 15 for
                                // organization acme. With no match, the snapshot fields become
                                // false, null recipients and day 0.
                                var orgSnapshotSchedule = orgSnapshotSchedules.Where(s =>
                                    s.Parameters.Any(p =>
                                        p.ParameterId == ScheduleTaskParamters.CustomerSnapshotReportTask.OrganizationID &&
                                        p.ParameterValue == orgData.OrganizationId)).FirstOrDefault();

                                // One BaseStatistics instance per organization. The users entry
                                // keeps this object itself, while SharePoint and organization
                                // items get field-by-field copies through PopulateBaseStatistics.
                                var baseStatistics = new BaseStatistics()
                                {
                                    HostingSpace = package.PackageName,
                                    OrganizationID = org.Name,
                                    OrganizationName =
                                        _organizationController.Value.GetOrganizationDisplayNameForReports(org
                                            .Id),
                                    ServiceLevelName = _organizationController.Value.GetOrganizationServiceLevelByOrgId(org.Id)?.Name ?? string.Empty,
                                    CustomerName = c.UserName,
                                    CustomerCreated = c.Created,
                                    ResellerName = _userController.Value.GetUser(c.OwnerId).UserName,
                                    TopResellerName = string.Empty,
                                    OrganizationCreated = org.CreatedDate,
                                    HostingSpaceCreated = package.PurchaseDate,
                                    SnapshotReportEnabled = orgSnapshotSchedule != null,
                                    SnapshotReportRecipients = orgSnapshotSchedule?.Parameters.FirstOrDefault(p =>
                                        p.ParameterId == ScheduleTaskParamters.CustomerSnapshotReportTask.Recipients)?.ParameterValue,
                                    SnapshotReportMonthDay = orgSnapshotSchedule?.MonthDay ?? 0,
                                };

                                // The users data also feeds the organization totals, so it is
                                // loaded whenever the organization report is requested.
                                if (generateUsersReport || generateOrganizationReport)
                                {
                                    _taskManager.Write(
                                        $"Populate Users List Data. Organization Id:'{org.Id}'");

                                    try
                                    {
                                        // The async call is blocked on with
                                        // GetAwaiter().GetResult(), so a failure surfaces as its
                                        // own exception type rather than as an AggregateException,
                                        // and is caught just below.
                                        var userData = _organizationController.Value.GetUsersListReportData(org.Id)
                                            .GetAwaiter().GetResult();

                                        // A null result adds no users entry. The organization step
                                        // then skips the user and mailbox totals for this
                                        // organization.
                                        if (userData is not null)
                                        {
                                            report.UsersReportData.Add(
                                                new OrganizationUsersReport()
                                                {
                                                    OrganizationId = org.Id,
                                                    BaseStatistics = baseStatistics,
                                                    ReportData = userData
                                                });
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Only logged. The SharePoint and organization steps for
                                        // the same organization still run.
                                        _taskManager.WriteError(ex);
                                    }
                                }

                                // SharePoint items are needed for the organization site collection
                                // totals as well.
                                if (generateSharePointReport || generateOrganizationReport)
                                {
                                    _taskManager.Write($"Populate SharePoint Data. Organization Id:'{org.Id}'");

                                    try
                                    {
                                        // Failures to list site collections or to reach the server
                                        // come out of PopulateSharePointItem as
                                        // ApplicationException and are logged here. A failure on a
                                        // single site collection is handled inside it.
                                        PopulateSharePointItem(org, report, baseStatistics);
                                    }
                                    catch (Exception ex)
                                    {
                                        _taskManager.WriteError(ex);
                                    }
                                }

                                if (generateOrganizationReport)
                                {
                                    _taskManager.Write(
                                        $"Populate Organizations Data. Organization Id:'{org.Id}'");

                                    try
                                    {
                                        // The customer's user id is passed so that the sensitivity
                                        // label settings are read from that customer's account.
                                        PopulateOrganizationStatisticsReport(org, report,
                                            baseStatistics, c.UserId);
                                    }
                                    catch (Exception ex)
                                    {
                                        _taskManager.WriteError(ex);
                                    }
                                }

                                // Items reach the general lists in the order the threads finish.
                                // The Excel exports sort by customer name before writing.
                                taskManagerForMultiActions.AddItemsToList(report.UsersReportData,
                                    generalReport.UsersReportData);
                                taskManagerForMultiActions.AddItemsToList(report.SharePointReport.Items,
                                    generalReport.SharePointReport.Items);
                                taskManagerForMultiActions.AddItemsToList(report.OrganizationReport.Items,
                                    generalReport.OrganizationReport.Items);

                                // The flags are ORed into the general report. Each one only ever
                                // changes from false to true across threads.
                                generalReport.OrganizationReport.HasOnPremExchange |=
                                    report.OrganizationReport.HasOnPremExchange;
                                generalReport.OrganizationReport.HasOnPremSharePoint |=
                                    report.OrganizationReport.HasOnPremSharePoint;
                                generalReport.OrganizationReport.HasExchangeOnline |=
                                    report.OrganizationReport.HasExchangeOnline;
                                generalReport.OrganizationReport.HasSharePointOnline |=
                                    report.OrganizationReport.HasSharePointOnline;
                                generalReport.OrganizationReport.HasSensitivityLabels |=
                                    report.OrganizationReport.HasSensitivityLabels;
                            }
                            catch (OperationCanceledException)
                            {
                                // Cancellation is rethrown past the organization, customer and run
                                // handlers, so it ends the whole report instead of being logged
                                // like other errors.
                                throw;
                            }
                            catch (Exception ex)
                            {
                                _taskManager.WriteError(ex);
                            }

                            // Written both after success and after a logged failure.
                            _taskManager.Write($"End for Organization Id:'{org.Id}'");
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // A failure while listing organizations, or outside an organization's own
                        // try block, skips that customer's remaining organizations.
                        _taskManager.WriteError(ex);
                    }

                    _taskManager.Write("End for Customer:'" + c.UserName + "'");
                    // Progress is bumped even when the customer failed, so the indicator still
                    // reaches the maximum.
                    if (!processedCustomers.ContainsKey(c.Id))
                    {
                        processedCustomers[c.Id] = c;
                        _taskManager.IndicatorCurrent = processedCustomers.Count;
                    }
                });
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Errors from the customer lookup, the schedule lookup or the multithreaded runner
                // are logged here, and the report built so far is still returned.
                _taskManager.WriteError(ex, "Error on generate enterprise solution statistics report");
            }

            _taskManager.Write("End generate enterprise solution statistics report");
            return generalReport;
        }

        /// <summary>
        /// Builds a users report for one organization that keeps only users without a manager.
        /// Unlike the enterprise report, its base statistics leave the service level and snapshot
        /// fields unset. If GetUsersListReportData returns null, reading Users throws, and that
        /// also ends in the null result.
        /// </summary>
        public async Task<OrganizationUsersReport> UsersWithoutManagerReport(Organization organization,
            UserInfo customer)
        {
            // Returns null when any step fails; the error is logged.
            OrganizationUsersReport report = null;

            try
            {
                var package = _packageController.Value.GetPackage(organization.PackageId);

                var baseStatistics = new BaseStatistics()
                {
                    HostingSpace = package.PackageName,
                    OrganizationID = organization.Name,
                    OrganizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(organization.Id),
                    CustomerName = customer.UserName,
                    CustomerCreated = customer.Created,
                    ResellerName = _userController.Value.GetUser(customer.OwnerId).UserName,
                    TopResellerName = string.Empty,
                    OrganizationCreated = organization.CreatedDate,
                    HostingSpaceCreated = package.PurchaseDate
                };

                var userData = await _organizationController.Value.GetUsersListReportData(organization.Id);
                // Only users with no manager who are not excluded, either personally or by
                // location, are kept in the report.
                userData.Users = userData.Users.Where(user =>
                        user.Manager == null && !user.ExcludeFromUsersWithoutManagerReport && !user.LocationExcludeFromManagerRequirement)
                    .ToArray();

                report = new OrganizationUsersReport()
                {
                    OrganizationId = organization.Id,
                    BaseStatistics = baseStatistics,
                    ReportData = userData
                };
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
            }

            return report;
        }

        /// <summary>
        /// Copies all thirteen BaseStatistics fields from the shared organization values into a
        /// SharePoint or organization item. A field added to BaseStatistics must also be added
        /// here, or those rows show its default value.
        /// </summary>
        private void PopulateBaseStatistics(BaseStatistics populateTo, BaseStatistics populateFrom)
        {
            populateTo.HostingSpace = populateFrom.HostingSpace;
            populateTo.OrganizationID = populateFrom.OrganizationID;
            populateTo.OrganizationName = populateFrom.OrganizationName;
            populateTo.ServiceLevelName = populateFrom.ServiceLevelName;
            populateTo.CustomerName = populateFrom.CustomerName;
            populateTo.CustomerCreated = populateFrom.CustomerCreated;
            populateTo.ResellerName = populateFrom.ResellerName;
            populateTo.TopResellerName = populateFrom.TopResellerName;
            populateTo.OrganizationCreated = populateFrom.OrganizationCreated;
            populateTo.HostingSpaceCreated = populateFrom.HostingSpaceCreated;
            populateTo.SnapshotReportEnabled = populateFrom.SnapshotReportEnabled;
            populateTo.SnapshotReportRecipients = populateFrom.SnapshotReportRecipients;
            populateTo.SnapshotReportMonthDay = populateFrom.SnapshotReportMonthDay;
        }

        private string BoolToEnabledDisabledString(bool value)
        {
            return value ? "Enabled" : "Disabled";
        }

        /// <summary>
        /// Same -1 convention for long quotas, such as the site collection storage limit.
        /// </summary>
        private string FormatQuotaAllocatedValue(long value)
        {
            // For example, 10240 prints as "10240" and -1 prints as "Unlimited". Used for the site
            // collection quota column.
            return value == -1 ? "Unlimited" : value.ToString();
        }

        /// <summary>
        /// -1 is the quota value meaning no limit. Any other value, including 0, is printed as is.
        /// </summary>
        private string FormatValueWithUnlimitedCheck(int value)
        {
            // For example, 50 prints "50", 0 prints "0" and -1 prints "Unlimited".
            return value == -1 ? "Unlimited" : value.ToString();
        }

        /// <summary>
        /// For example, 2.5 becomes "2.50" under a culture with two default decimals, such as
        /// en-US.
        /// </summary>
        private string FormatValueWithUnlimitedCheck(double value)
        {
            // The double overload formats finite values with "F". Only an exact -1 is treated as
            // unlimited.
            return value == -1 ? "Unlimited" : value.ToString("F");
        }

        /// <summary>
        /// Writes one sheet of web site pointer checks. Rows are sorted by customer and then by
        /// site, and grouped under customer caption rows. Returns the workbook bytes.
        /// </summary>
        public byte[] GenerateCheckWebSitePointersReportExcel(List<CheckWebsitePointersReportData> reportDatas)
        {
            _taskManager.Write("Generate Web site pointers Report Excel File");
            _taskManager.Write("Web Site Pointers count: " + reportDatas.Count);

            try
            {
                var graf = _exchangeServerController.Value.GetSimpleGraphics();
                var font = _exchangeServerController.Value.GetSimpleFont();
                var rowIndex = (uint)1;

                // The header helper moves rowIndex forward through ref and returns the starting
                // column widths through out.
                var headerRow = _exchangeServerController.Value.GenerateCheckWebSitePointersHeaderRow(ref rowIndex,
                    graf, font, out var columnWidths);

                var rows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();
                // Holds the customer name of the group being written. A change of name starts a
                // new group.
                var currentOrg = "";
                // Rows are grouped by customer. A customer caption row starts each group, and a
                // blank separator goes before every group after the first.
                foreach (var row in reportDatas.OrderBy(o => o.CustomerName).ThenBy(o => o.SiteName))
                {
                    if (currentOrg != row.CustomerName)
                    {
                        // rowIndex is 2 right after the header row, so the separator is skipped
                        // only before the first group.
                        if (rowIndex > 2)
                        {
                            // The separator row is built only to advance rowIndex and is not added
                            // to rows, so it leaves a gap in the sheet.
                            _exchangeServerController.Value.SingleRowMultiLineCellValues(graf, font, out columnWidths,
                                rowIndex++,
                                "");
                        }

                        // The caption row is built from the customer name alone.
                        rows.Add(_exchangeServerController.Value.SingleRowMultiLineCellValues(graf, font,
                            out columnWidths, rowIndex++, row.CustomerName));

                        currentOrg = row.CustomerName;
                    }

                    // Five cells per data row, in the order customer, site, public server address,
                    // current address and status. isGood prints as "good" or "not good".
                    var cellValues = new List<string>();
                    cellValues.Add(row.CustomerName);
                    cellValues.Add(row.SiteName);
                    cellValues.Add(row.PublicServerAddress);
                    cellValues.Add(row.CurrentAddress);
                    cellValues.Add(row.isGood ? "good" : "not good");
                    // Each row call overwrites columnWidths through out. The widths passed to the
                    // workbook writer therefore come from the last row call, or from the header
                    // when there are no data rows.
                    rows.Add(_exchangeServerController.Value.SingleRowMultiLineCellValues(graf, font, out columnWidths,
                        rowIndex++,
                        cellValues.ToArray()));
                }

                return _exchangeServerController.Value.GenerateExcelReportGeneral("Pointers List", headerRow,
                    rows.ToArray(), columnWidths);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on generate Web site pointers report excel file");
            }

            // An empty array signals failure to the caller; the details are in the task log.
            return new byte[0];
        }

        /// <summary>
        /// Writes the user lists of all organizations into one sheet, one customer block after
        /// another. A block that fails is logged together with its data and rolled back, so the
        /// sheet keeps only complete blocks. Returns an empty array if anything outside the blocks
        /// throws.
        /// </summary>
        public byte[] GenerateOrganizationsUsersReportExcel(List<OrganizationUsersReport> organizationUsersReportData)
        {
            _taskManager.Write("Generate Organizations Users Report Excel File");

            try
            {
                // OrderBy is stable, so organizations of the same customer keep their incoming
                // order.
                organizationUsersReportData = organizationUsersReportData.OrderBy(o => o.BaseStatistics.CustomerName)
                    .ToList();

                var graf = _exchangeServerController.Value.GetSimpleGraphics();
                var font = _exchangeServerController.Value.GetSimpleFont();
                var rowIndex = (uint)1;
                // The header helper advances rowIndex through ref and returns the starting column
                // widths, which the data blocks may widen.
                var headerRow =
                    _exchangeServerController.Value.GenerateUsersListFileHeaderRow(ref rowIndex, graf, font,
                        out var columnWidths, 0, true, true, true, true);

                var rows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();

                foreach (var organizationUserReport in organizationUsersReportData)
                {
                    // Each organization's rows are collected apart from the rest and committed in
                    // one step, so a failure part way through adds none of them.
                    var organizationRows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();
                    // Null entries are skipped before the index and widths are saved, so there is
                    // nothing to roll back for them.
                    if (organizationUserReport is null || organizationUserReport.ReportData is null)
                    {
                        continue;
                    }

                    // Saved so that a failed organization can roll back the row index and column
                    // widths it changed.
                    var currentOrganizationRowIndex = rowIndex;
                    var currentOrganizationColumnWidths = new List<double>();
                    // The widths are copied rather than referenced, because
                    // GenerateUsersListFileRowsData can widen columnWidths.
                    currentOrganizationColumnWidths.AddRange(columnWidths);

                    try
                    {
                        // Each block starts with a row labelled with the customer name, built by
                        // the total-row helper.
                        organizationRows.Add(_exchangeServerController.Value.GenerateUsersListTotalRow(ref rowIndex, graf,
                            font, "Customer: " + organizationUserReport.BaseStatistics.CustomerName));

                        // Moves rowIndex forward by the number of rows it produces, so the two
                        // separator rows after it continue from the right index.
                        organizationRows.AddRange(_exchangeServerController.Value.GenerateUsersListFileRowsData(
                            ref rowIndex, graf,
                            font, columnWidths,
                            organizationUserReport.ReportData, organizationUserReport.BaseStatistics,
                            true, true, true));

                        // Two blank rows separate one customer's block from the next.
                        organizationRows.Add(_exchangeServerController.Value.SingleRow(graf, font, out _,
                            rowIndex++,
                            string.Empty));

                        organizationRows.Add(_exchangeServerController.Value.SingleRow(graf, font, out _,
                            rowIndex++,
                            string.Empty));

                        // Reached only when every row of the block was built. This is the one
                        // point where the block joins the sheet.
                        rows.AddRange(organizationRows);
                    }
                    catch (Exception ex)
                    {
                        // With ?. a null BaseStatistics gives an empty customer name in the
                        // message instead of a second exception.
                        _taskManager.WriteError(ex,
                            $"Error on generate organizations users excel data for Customer '{organizationUserReport.BaseStatistics?.CustomerName}', OrgId: {organizationUserReport.OrganizationId}");
                        // The failing report data is written to the log to help reproduce the
                        // error.
                        _taskManager.Write(JsonConvert.SerializeObject(organizationUserReport.ReportData,
                            Formatting.Indented));
                        // For example, if rowIndex was 40 before the block and the failure came
                        // after the caption moved it to 41, it goes back to 40 and the next block
                        // starts there.
                        rowIndex = currentOrganizationRowIndex;
                        // Restores the widths saved before the block, undoing any widening done
                        // for its rows.
                        columnWidths = currentOrganizationColumnWidths;
                    }
                }

                // Only the kept blocks reach the workbook, with the widths as they stood after the
                // last successful block.
                return _exchangeServerController.Value.GenerateExcelReportGeneral("Users List", headerRow,
                    rows.ToArray(), columnWidths);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on generate organizations users report excel file");
            }

            return new byte[0];
        }

        /// <summary>
        /// Writes one row per SharePoint site collection, sorted by customer name, under an
        /// eleven-column header. Each data row must supply the same eleven values in header order.
        /// Returns an empty array when any step throws.
        /// </summary>
        public byte[] GenerateSharePointReportExcel(SharePointStatisticsReport SharePointReport)
        {
            _taskManager.Write("Generate SharePoint Report Excel File");

            try
            {
                var reportList = SharePointReport.Items.OrderBy(r => r.CustomerName).ToList();

                var graf = _exchangeServerController.Value.GetSimpleGraphics();
                var font = _exchangeServerController.Value.GetSimpleFont();
                var rowIndex = (uint)1;
                // Only the header's widths are kept. The data rows below discard theirs with out
                // _.
                var headerRow = _exchangeServerController.Value.SingleRow(graf, font, out var columnWidths, rowIndex++,
                    "Customer", "Customer Created", "Hosting Space",
                    "Hosting Space Created",
                    "Ogranization Name", "Organization Created", "Site Collection URL", "Site collection owner",
                    "Site collection created", "Site collection quota(Mb)", "Site collection size(Mb)");

                var exchangeMailboxesRows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();
                foreach (var item in reportList)
                {
                    // Dates use the "G" general format of the current culture. The size is divided
                    // by 1024 twice to match the Mb header, so 5,242,880 prints "5" and 1,572,864
                    // prints "1.5".
                    var row = _exchangeServerController.Value.SingleRow(graf, font, out _, rowIndex++, item.CustomerName,
                        item.CustomerCreated.ToString("G"), item.HostingSpace, item.HostingSpaceCreated.ToString("G"),
                        item.OrganizationName, item.OrganizationCreated.ToString("G"), item.SiteCollectionUrl,
                        item.SiteCollectionOwner, item.SiteCollectionCreated.ToString("G"),
                        FormatQuotaAllocatedValue(item.SiteCollectionQuota),
                        ((double)item.SiteCollectionSize / 1024 / 1024).ToString());

                    exchangeMailboxesRows.Add(row);
                }

                return _exchangeServerController.Value.GenerateExcelReportGeneral("SharePoint Data", headerRow,
                    exchangeMailboxesRows.ToArray(), columnWidths);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on generate SharePoint report excel file");
            }

            return new byte[0];
        }

        /// <summary>
        /// Creates a new proxy per call. PopulateSharePointItem creates one per organization and
        /// reuses it for all of that organization's site collections.
        /// </summary>
        private HostedSharePointServerProxy GetHostedSharePointServer(int serviceId)
        {
            HostedSharePointServerProxy proxy = new();
            // The proxy is set up for the given service id and is not usable before Init.
            ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);
            return proxy;
        }

        /// <summary>
        /// Looks up the package's service id for the SharePoint group named by the string argument.
        /// A failure surfaces in PopulateSharePointItem as "Could not get sharepoint server".
        /// </summary>
        private int GetHostedSharePointServiceId(int packageId)
        {
            return _packageController.Value.GetPackageServiceId(packageId, "Sharepoint  Server");
        }

        /// <summary>
        /// Adds one SharePointStatistics item per site collection of the organization to the
        /// per-organization report. Failures to list site collections or to reach the server are
        /// wrapped in ApplicationException and thrown to the caller. A failure on one site
        /// collection is logged and skips only that item.
        /// </summary>
        private void PopulateSharePointItem(Organization org, EnterpriseSolutionStatisticsReport report,
            BaseStatistics baseStatistics)
        {
            List<SharePointSiteCollection> siteCollections;
            HostedSharePointServerProxy sharePointServer;

            try
            {
                siteCollections = _hostedSharePointServerController.Value.GetSiteCollections(org.Id);
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Could not get site collections. OrgId: {org.Id}", ex);
            }


            // Organizations without site collections stop here, before any server lookup.
            if (siteCollections == null || siteCollections.Count == 0)
            {
                return;
            }

            try
            {
                // The service id and the proxy are resolved once per organization, and only after
                // at least one site collection exists.
                var spServiceId = GetHostedSharePointServiceId(org.PackageId);
                sharePointServer = GetHostedSharePointServer(spServiceId);

            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Could not get sharepoint server. PackageId: {org.PackageId}", ex);
            }

            foreach (var sc in siteCollections)
            {
                // Cancellation is checked per site collection, because each size query calls the
                // server.
                _taskManager.InterruptionPoint();
                try
                {
                    // Each item gets its own copy of the organization fields.
                    // PopulateOrganizationStatisticsReport later matches items on the copied
                    // OrganizationID.
                    var sharePointItem = new SharePointStatistics();
                    PopulateBaseStatistics(sharePointItem, baseStatistics);
                    sharePointItem.SiteCollectionUrl = sc.PhysicalAddress;
                    sharePointItem.SiteCollectionOwner = sc.OwnerName;
                    // MaxSiteStorage is kept raw. The export prints -1 as Unlimited through
                    // FormatQuotaAllocatedValue.
                    sharePointItem.SiteCollectionQuota = sc.MaxSiteStorage;
                    sharePointItem.SiteCollectionCreated = sc.CreatedDate;
                    // A failed size query logs the error and drops only that site collection from
                    // the report.
                    sharePointItem.SiteCollectionSize = sharePointServer.GetSiteCollectionSize(sc.PhysicalAddress);
                    // Added only after the size query succeeds, so no item is added without its
                    // size.
                    report.SharePointReport.Items.Add(sharePointItem);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                }
            }
        }

        /// <summary>
        /// Writes one row per organization plus a totals row. The column set depends on the flags
        /// ORed over all organizations and on the licence headers collected for the report. Header,
        /// data and totals rows must add the same number of cells, block by block, in the same
        /// order. For example, with only on-premises Exchange and one licence, the sheet has 12 + 9
        /// + 14 + 2 = 37 columns. Returns an empty array when any step throws.
        /// </summary>
        public byte[] GenerateOrganizationsReportExcel(OrganizationStatisticsReport organizationsReport)
        {
            _taskManager.Write("Generate Organizations Excel File");

            try
            {
                // Ordered by customer name only.
                var reportList = organizationsReport.Items.OrderBy(r => r.CustomerName).ToList();

                // Keyed by licence quota name, with the description as the value. Headers print
                // the values, while rows look up offers by the keys.
                var office365licensesHeaders = organizationsReport.Office365LicensesHeaders;
                var hasOnPremExchange = organizationsReport.HasOnPremExchange;
                var hasOnPremSharePoint = organizationsReport.HasOnPremSharePoint;
                var hasExchangeOnline = organizationsReport.HasExchangeOnline;
                var hasSharePointOnline = organizationsReport.HasSharePointOnline;
                var hasSensitivityLabels = organizationsReport.HasSensitivityLabels;

                var graf = _exchangeServerController.Value.GetSimpleGraphics();
                var font = _exchangeServerController.Value.GetSimpleFont();
                // Twelve fixed columns. The data and totals rows begin with the same number of
                // cells.
                var headerRows =
                    new List<string>
                    {
                        "Customer", "Customer Created", "Hosting Space", "Hosting Space Created",
                        "Organization Name", "Organization Service Level", "Organization Created",
                        "Snapshot Report is enabled", "Recipient emails", "Schedule (Day of Month)",
                        "Total users(Assigned)", "Total users(Used)"
                    };
                // The flags are ORs over all organizations. A column group appears if at least one
                // organization has the service, and every row then fills it, with zeros for
                // organizations that lack it.
                if (hasOnPremExchange)
                {
                    headerRows.AddRange(
                    [
                        "Total mailboxes(Assigned)", "Total mailboxes(Used)", "User mailboxes(Used)",
                        "Shared mailboxes(Used)", "Resource mailboxes(Used)", "Total mailboxes size(Mb)(Assigned)",
                        "Total mailboxes size(Mb)(Used)", "Total Public Folders size(Mb)(Assigned)",
                        "Total Public Folders size(Mb)(Used)"
                    ]);
                }
                if (hasExchangeOnline)
                {
                    headerRows.AddRange(
                    [
                        "Exchange Online mailboxes(Used)", "Exchange Online mailboxes size(Mb)(Used)"
                    ]);
                }
                if (hasOnPremSharePoint)
                {
                    headerRows.AddRange(
                    [
                        "Total SharePoint site collections(Assigned)", "Total SharePoint site collections(Used)",
                        "Total SharePoint site collections size(Mb)(Assigned)",
                        "Total SharePoint site collections size(Mb)(Used)"
                    ]);
                }

                if (hasSharePointOnline)
                {
                    headerRows.AddRange(
                    [
                        "SharePoint Online site collections(Used)", "SharePoint Online site collections size(Mb)(Used)"
                    ]);
                }

                headerRows.AddRange(
                [
                    "Cloud Folders(Assigned)", "Cloud Folders(Used)", "Cloud Folders MB(Assigned)",
                    "Cloud Folders MB(Used)",
                    "RDS Servers(Assigned)", "RDS Servers(Used)", "RDS Collections(Assigned)", "RDS Collections(Used)",
                    "RDS Users(Assigned)", "RDS Users(Used)", "Office 365 Domains(Assigned)", "Office 365 Domains(Used)",
                    "Office 365 Users(Assigned)", "Office 365 Users(Used)"
                ]);

                // Every licence seen in any organization gets an Assigned and Used header pair.
                // Data rows and the totals row loop over the keys of this same dictionary, so the
                // pairs stay aligned.
                foreach (var licenseName in office365licensesHeaders)
                {
                    headerRows.Add(licenseName.Value + _assignedSuffix);
                    headerRows.Add(licenseName.Value + _usedSuffix);
                }

                if (hasSensitivityLabels)
                {
                    headerRows.AddRange(
                    [
                        "Sensitivity Labels Status", "Sensitivity Labels"
                    ]);
                }

                // The header takes row 1, data rows start at row 2, and the totals row comes last.
                var rowIndex = (uint)1;
                // Column widths come from the header text only. Data and totals rows discard
                // theirs with out _.
                var headerRow = _exchangeServerController.Value
                    .SingleRow(graf, font, out var columnWidths, rowIndex++, headerRows.ToArray());

                var exchangeMailboxesRows = new List<DocumentFormat.OpenXml.Spreadsheet.Row>();
                foreach (var item in reportList)
                {
                    // Twelve values that match the fixed headers. The day cell is blank when
                    // snapshots are disabled. Enabled with day 15 gives "Yes", the recipients and
                    // "15".
                    var rowValues = new List<string>
                    {
                        item.CustomerName, item.CustomerCreated.ToString("G"), item.HostingSpace,
                        item.HostingSpaceCreated.ToString("G"),
                        item.OrganizationName, item.ServiceLevelName,
                        item.OrganizationCreated.ToString("G"), item.SnapshotReportEnabled ? "Yes" : "No",
                        item.SnapshotReportRecipients,
                        !item.SnapshotReportEnabled ? "" : item.SnapshotReportMonthDay.ToString(),
                        FormatValueWithUnlimitedCheck(item.TotalUsersAssigned), item.TotalUsers.ToString()
                    };
                    // Nine values under the Exchange headers. Used sizes are divided by 1024 twice
                    // with default formatting, so 3,145,728 prints "3", whereas the totals row
                    // below uses two decimals.
                    if (hasOnPremExchange)
                    {
                        rowValues.AddRange(
                        [
                            FormatValueWithUnlimitedCheck(item.TotalMailboxesAssigned),
                            item.TotalMailboxes.ToString(),
                            item.TotalMailboxesUser.ToString(),
                            item.TotalMailboxesShared.ToString(),
                            item.TotalMailboxesResource.ToString(),
                            FormatValueWithUnlimitedCheck(item.TotalMailboxesSizeAssigned),
                            ((double)item.TotalMailboxesSize / 1024 / 1024).ToString(),
                            FormatValueWithUnlimitedCheck(item.TotalPublicFoldersSizeAssigned),
                            ((double)item.TotalPublicFoldersSize / 1024 / 1024).ToString()
                        ]);
                    }

                    if (hasExchangeOnline)
                    {
                        rowValues.AddRange(
                        [
                            item.TotalExchangeOnlineMailboxes.ToString(),
                            item.TotalExchangeOnlineMailboxesSize.ToString()
                        ]);
                    }

                    // Four values. Assigned counts and sizes follow the -1 Unlimited rule, and the
                    // used size is divided by 1024 twice.
                    if (hasOnPremSharePoint)
                    {
                        rowValues.AddRange(
                        [
                            FormatValueWithUnlimitedCheck(item.TotalSharePointSiteCollectionsAssigned),
                            item.TotalSharePointSiteCollections.ToString(),
                            FormatValueWithUnlimitedCheck(item.TotalSharePointSiteCollectionsSizeAssigned),
                            ((double)item.TotalSharePointSiteCollectionsSize / 1024 / 1024).ToString()
                        ]);
                    }

                    // Two values: the site collection count, and the summed Diskspace divided by
                    // 1024 twice.
                    if (hasSharePointOnline)
                    {
                        rowValues.AddRange(
                        [
                            item.TotalSharePointOnlineSiteCollections.ToString(),
                            ((double)item.TotalSharePointOnlineSiteCollectionsSize / 1024 / 1024)
                                .ToString()
                        ]);
                    }

                    // Fourteen shared values, always present, in the same Assigned/Used order as
                    // their headers.
                    rowValues.AddRange(
                    [
                        FormatValueWithUnlimitedCheck(item.CloudFolders.Assigned), item.CloudFolders.Used.ToString(),
                        FormatValueWithUnlimitedCheck(item.CloudFoldersMB.Assigned),
                        item.CloudFoldersMB.Used.ToString(),
                        FormatValueWithUnlimitedCheck(item.RDSServers.Assigned), item.RDSServers.Used.ToString(),
                        FormatValueWithUnlimitedCheck(item.RDSCollections.Assigned),
                        item.RDSCollections.Used.ToString(),
                        FormatValueWithUnlimitedCheck(item.RDSUsers.Assigned), item.RDSUsers.Used.ToString(),
                        FormatValueWithUnlimitedCheck(item.Office365Domains.Assigned),
                        item.Office365Domains.Used.ToString(),
                        FormatValueWithUnlimitedCheck(item.Office365Users.Assigned),
                        item.Office365Users.Used.ToString()
                    ]);

                    // Organizations without a licence still emit two "0" cells, so that later
                    // columns keep their position.
                    foreach (var licenseName in office365licensesHeaders.Keys)
                    {
                        // Writes Assigned and then Used, the same order as the header pair for
                        // this key.
                        if (item.Office365LicenseOffers.ContainsKey(licenseName))
                        {
                            rowValues.Add(
                                FormatValueWithUnlimitedCheck(item.Office365LicenseOffers[licenseName].Quota.Assigned));
                            rowValues.Add(item.Office365LicenseOffers[licenseName].Quota.Used.ToString());
                        }
                        else
                        {
                            rowValues.Add("0");
                            rowValues.Add("0");
                        }
                    }

                    // Status and label names. SensitivityLabels may be null when the tenant
                    // returned no labels.
                    if (hasSensitivityLabels)
                    {
                        rowValues.Add(item.SensitivityLabelsStatus);
                        rowValues.Add(item.SensitivityLabels);
                    }

                    var row = _exchangeServerController.Value.SingleRow(graf, font, out _, rowIndex++, rowValues.ToArray());

                    exchangeMailboxesRows.Add(row);
                }

                // The totals row must line up cell for cell with headerRows. Ten blanks cover the
                // ten descriptive columns, then "Total:" sits in the Total users(Assigned) column
                // and the user sum sits in the Used column.
                var rowSummaryValues = new List<string>
                {
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty,
                    "Total:", reportList.Sum(x => x.TotalUsers).ToString()
                };
                var rowSummary = rowSummaryValues;
                // Each optional block below must add exactly as many cells as the matching header
                // block and data block, under the same flag. Otherwise every later column in the
                // totals row shifts.
                if (hasOnPremExchange)
                {
                    // Assigned cells stay empty because quotas are not summed. Used sizes are
                    // summed in Mb and formatted with "F": 1,572,864 and 524,288 bytes give 1.5 +
                    // 0.5, printed "2.00".
                    rowSummary.AddRange(
                    [
                        string.Empty,
                        reportList.Sum(x => x.TotalMailboxes).ToString(),
                        reportList.Sum(x => x.TotalMailboxesUser).ToString(),
                        reportList.Sum(x => x.TotalMailboxesShared).ToString(),
                        reportList.Sum(x => x.TotalMailboxesResource).ToString(),
                        string.Empty,
                        reportList.Sum(x => x.TotalMailboxesSize / 1024d / 1024).ToString("F"),
                        string.Empty,
                        reportList.Sum(x => x.TotalPublicFoldersSize / 1024d / 1024).ToString("F"),
                    ]);
                }

                // Count and size sums for the two Exchange Online columns.
                if (hasExchangeOnline)
                {
                    rowSummary.AddRange(
                    [
                        reportList.Sum(x => x.TotalExchangeOnlineMailboxes).ToString(),
                        reportList.Sum(x => x.TotalExchangeOnlineMailboxesSize).ToString()
                    ]);
                }

                // Four cells: a blank Assigned count, the used count sum, a blank Assigned size,
                // and the used size in Mb with two decimals.
                if (hasOnPremSharePoint)
                {
                    rowSummary.AddRange(
                    [
                        string.Empty,
                        reportList.Sum(x => x.TotalSharePointSiteCollections).ToString(),
                        string.Empty,
                        reportList.Sum(x => x.TotalSharePointSiteCollectionsSize / 1024d / 1024).ToString("F")
                    ]);
                }

                // The count sum, and the size sum in Mb with two decimals.
                if (hasSharePointOnline)
                {
                    rowSummary.AddRange(
                    [
                        reportList.Sum(x => x.TotalSharePointOnlineSiteCollections).ToString(),
                        reportList.Sum(x => x.TotalSharePointOnlineSiteCollectionsSize / 1024d / 1024).ToString("F")
                    ]);
                }

                // Fourteen cells: a blank in each Assigned column and the sum of each Used value.
                rowSummary.AddRange(
                [
                    string.Empty, reportList.Sum(x => x.CloudFolders.Used).ToString(), string.Empty,
                    reportList.Sum(x => x.CloudFoldersMB.Used).ToString(),
                    string.Empty, reportList.Sum(x => x.RDSServers.Used).ToString(), string.Empty,
                    reportList.Sum(x => x.RDSCollections.Used).ToString(), string.Empty,
                    reportList.Sum(x => x.RDSUsers.Used).ToString(), string.Empty,
                    reportList.Sum(x => x.Office365Domains.Used).ToString(), string.Empty,
                    reportList.Sum(x => x.Office365Users.Used).ToString()
                ]);

                // Lazy, so it is enumerated again over reportList for every licence key below.
                var licenses = reportList.Select(x => x.Office365LicenseOffers);
                // rowSummary and rowSummaryValues are the same list, so these licence cells follow
                // the shared columns added above. They must be iterated in the same key order as
                // the header and data rows, or the totals fall under the wrong licence.
                foreach (var licenseName in office365licensesHeaders.Keys)
                {
                    // The Assigned column of each licence pair is left blank in the totals, as for
                    // every other Assigned column.
                    rowSummaryValues.Add(string.Empty);
                    var licensesByName = licenses.Where(x => x.Keys.Contains(licenseName));

                    // An organization without a given licence has no key for it. Filtering first
                    // keeps the indexer from throwing KeyNotFoundException; when no organization
                    // has the licence, "0" is written, which matches the data rows.
                    if (licensesByName.Count() > 0)
                    {
                        // For example, a licence used 5 times in one organization and 3 times in
                        // another, and absent elsewhere, totals "8".
                        rowSummaryValues.Add(licensesByName.Sum(x => x[licenseName].Quota.Used).ToString());
                    }
                    else
                    {
                        rowSummaryValues.Add("0");
                    }
                }

                // Two blanks keep the totals row as wide as the header when the label columns
                // exist.
                if (hasSensitivityLabels)
                {
                    rowSummaryValues.Add(string.Empty);
                    rowSummaryValues.Add(string.Empty);
                }

                var summaryRow = _exchangeServerController.Value
                    .SingleRow(graf, font, out _, rowIndex++, rowSummaryValues.ToArray());

                exchangeMailboxesRows.Add(summaryRow);
                // The totals row is the last row of the sheet, after all data rows.
                return _exchangeServerController.Value.GenerateExcelReportGeneral("Organizations Data", headerRow,
                    exchangeMailboxesRows.ToArray(), columnWidths);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on generate CMR report excel file");
            }

            return [];
        }

        /// <summary>
        /// Builds one OrganizationStatisticsRepotItem for the organization, adds it to the
        /// per-organization report and sets that report's Has* flags. It reads totals from the
        /// users data and SharePoint items that earlier steps placed in report, so it must run
        /// after them. The quota lookups, the users totals and each online statistic fail on their
        /// own and are logged.
        /// </summary>
        private void PopulateOrganizationStatisticsReport(Organization org, EnterpriseSolutionStatisticsReport report,
            BaseStatistics baseStatistics, int userId)
        {
            // Starts from the organization's shared base statistics. All counts and sizes begin at
            // their defaults.
            var reportItem = new OrganizationStatisticsRepotItem();
            PopulateBaseStatistics(reportItem, baseStatistics);

            try
            {
                var packageCtx = _packageController.Value.GetPackageContext(org.PackageId, false);
                // A failure leaves all Has* flags false, which hides the service columns and skips
                // the online statistics for this organization.
                reportItem.HasOnPremExchange = packageCtx.Groups.ContainsKey(ResourceGroups.Exchange);
                // The group keys decide the flags: "SharePoint" for on-premises SharePoint and the
                // Exchange resource group for on-premises Exchange.
                reportItem.HasOnPremSharePoint = packageCtx.Groups.ContainsKey("SharePoint");
                var hasOnlineServices = packageCtx.Groups.ContainsKey("MicrosoftOnlineServices");
                reportItem.HasExchangeOnline = hasOnlineServices;
                // Both online flags come from a single resource group check, so one switch turns
                // on both the Exchange Online and SharePoint Online columns.
                reportItem.HasSharePointOnline = hasOnlineServices;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Get Package Context Error");
            }

            try
            {
                try
                {
                    var organizationStats = _organizationController.Value.GetOrganizationStatisticsByOrganization(org.Id, false);

                    // A null statistics object leaves every quota field at its default.
                    if (organizationStats is not null)
                    {
                        if (organizationStats.O365Offers != null)
                        {
                            foreach (var offer in organizationStats.O365Offers)
                            {
                                _taskManager.InterruptionPoint();
                                // Offers with no allocated quota are skipped, so they get neither
                                // a column nor a value. The same QuotaName appearing twice in one
                                // organization makes Add throw; the error is logged by the catch
                                // below, and the remaining statistics are then skipped.
                                if (offer.QuotaAllocatedValue > 0)
                                {
                                    reportItem.Office365LicenseOffers.Add(offer.QuotaName,
                                        new Office365LicenseOffer
                                        {
                                            Description = offer.QuotaDescription,
                                            Quota =
                                            {
                                                Assigned = offer.QuotaAllocatedValue,
                                                Used = offer.QuotaUsedValueCurrentOrganization
                                            }
                                        });
                                    // Registers the licence column on this organization's own
                                    // report. The caller copies only Items and the Has* flags into
                                    // the general report.
                                    report.OrganizationReport.AddOffice365LicenseHeader(offer.QuotaName, offer.QuotaDescription);
                                }
                            }
                        }

                        // Assigned values come from the Allocated… statistics and Used values from
                        // the …CurrentOrganization ones. An Assigned of -1 later prints as
                        // Unlimited.
                        reportItem.Office365Domains.Assigned = organizationStats.AllocatedO365Domains;
                        reportItem.Office365Domains.Used = organizationStats.O365DomainsCurrentOrganization;
                        reportItem.Office365Users.Assigned = organizationStats.AllocatedO365Users;
                        reportItem.Office365Users.Used = organizationStats.O365UsersCurrentOrganization;
                        reportItem.RDSServers.Assigned = organizationStats.AllocatedRdsServers;
                        reportItem.RDSServers.Used = organizationStats.CreatedRdsServersCurrentOrganization;
                        reportItem.RDSUsers.Assigned = organizationStats.AllocatedRdsUsers;
                        reportItem.RDSUsers.Used = organizationStats.CreatedRdsUsersCurrentOrganization;
                        reportItem.RDSCollections.Assigned = organizationStats.AllocatedRdsCollections;
                        reportItem.RDSCollections.Used = organizationStats.CreatedRdsCollectionsCurrentOrganization;
                        reportItem.CloudFolders.Assigned = organizationStats.AllocatedEnterpriseStorageFolders;
                        reportItem.CloudFolders.Used = organizationStats.CreatedEnterpriseStorageFoldersCurrentOrganization;
                        reportItem.CloudFoldersMB.Assigned = organizationStats.AllocatedEnterpriseStorageSpace;
                        reportItem.CloudFoldersMB.Used = organizationStats.UsedEnterpriseStorageSpaceCurrentOrganization;

                        reportItem.TotalSharePointSiteCollectionsAssigned =
                            organizationStats.AllocatedSharePointSiteCollections;
                        // The allocated size is truncated to a whole number by the cast to long.
                        reportItem.TotalSharePointSiteCollectionsSizeAssigned =
                            (long)organizationStats.AllocatedSharePointSiteCollectionsSize;

                        // Feeds the Total users(Assigned) column. TotalUsers itself comes from the
                        // users data further down.
                        reportItem.TotalUsersAssigned = organizationStats.AllocatedUsers;

                        // The Exchange quotas are read even for packages without on-premises
                        // Exchange. A failure here drops only the Exchange assigned values and
                        // anything set after it.
                        var exchangeOrganizationStats =
                            _exchangeServerController.Value.GetOrganizationStatisticsByOrganization(org.Id);
                        reportItem.TotalMailboxesAssigned = exchangeOrganizationStats.AllocatedMailboxes;
                        reportItem.TotalMailboxesSizeAssigned = exchangeOrganizationStats.AllocatedDiskSpace;
                        reportItem.TotalPublicFoldersSizeAssigned = exchangeOrganizationStats.AllocatedPublicFolders;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Get Organization Statistics Error");
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Could not get users from ofrganization. Org: {org.Id}", ex);
            }

            // Runs only when the users step stored data in this report.
            if (report.UsersReportData != null && report.UsersReportData.Count > 0)
            {
                try
                {
                    // Relies on the users step having run earlier for this same organization into
                    // the same per-organization report. When only the organization report is
                    // requested, generateOrganizationReport still enables that step.
                    var usersReport = report.UsersReportData.FirstOrDefault(x => x.OrganizationId == org.Id);

                    if (usersReport is not null)
                    {
                        var reportData = usersReport.ReportData;

                        // Counts every account returned by the users report data, not only
                        // mailboxes.
                        reportItem.TotalUsers = reportData.Users.Length;

                        // Only on-premises mailbox types are counted here. Remote types are
                        // counted in PopulateExchangeOnlineStatistics.
                        reportItem.TotalMailboxes = reportData.Users.Where(m => m.AccountType == ExchangeAccountType.Mailbox || m.AccountType == ExchangeAccountType.SharedMailbox ||
                                                                            m.AccountType == ExchangeAccountType.RoomMailbox || m.AccountType == ExchangeAccountType.EquipmentMailbox).Count();
                        reportItem.TotalMailboxesUser = reportData.Users.Where(m => m.AccountType == ExchangeAccountType.Mailbox).Count();
                        reportItem.TotalMailboxesShared = reportData.Users.Where(m => m.AccountType == ExchangeAccountType.SharedMailbox).Count();
                        reportItem.TotalMailboxesResource = reportData.Users.Where(m => m.AccountType == ExchangeAccountType.RoomMailbox || m.AccountType == ExchangeAccountType.EquipmentMailbox).Count();

                        // The mailbox size sums StorageUsage over every account in the users data,
                        // not only the mailbox types counted above.
                        foreach (var user in reportData.Users)
                        {
                            reportItem.TotalMailboxesSize += user.StorageUsage;
                        }

                        // Needs the usersReport found above, so the Exchange Online totals are
                        // skipped when users data is missing.
                        if (reportItem.HasExchangeOnline)
                        {
                            PopulateExchangeOnlineStatistics(org, reportItem, usersReport);
                        }
                    }

                    // Public folder size is read only when the organization has a global address
                    // list. Otherwise TotalPublicFoldersSize stays 0.
                    if (!string.IsNullOrEmpty(org.GlobalAddressList))
                    {
                        ExchangeServerProxy exchange;

                        try
                        {
                            var exchangeServiceId = GetExchangeServiceID(org.PackageId);
                            // Gets the Exchange server for the package's Exchange service and the
                            // organization's ServiceId.
                            exchange = _exchangeServerController.Value.GetExchangeServer(exchangeServiceId, org.ServiceId);
                        }
                        catch (Exception ex)
                        {
                            throw new ApplicationException(
                                $"Could not get exchange server. PackageId: {org.PackageId}", ex);
                        }

                        try
                        {
                            // The folder path is a backslash followed by the organization id, so
                            // organization acme is queried at "\acme".
                            reportItem.TotalPublicFoldersSize =
                                exchange.GetPublicFolderSize(org.OrganizationId, "\\" + org.OrganizationId);
                        }
                        catch (Exception ex)
                        {
                            throw new ApplicationException(
                                $"Could not get public folder size. OrgId: {org.OrganizationId}", ex);
                        }
                    }


                    try
                    {
                        // The stored disk space is overwritten with public folder size plus
                        // mailbox size, cast to int. Any failure here is wrapped and logged by the
                        // outer catch, and the row is still added.
                        var orgPackage = (Organization)_packageController.Value.GetPackageItem(org.Id);
                        // For example, 1,000 for public folders and 2,000 for mailboxes store
                        // 3,000.
                        orgPackage.DiskSpace = (int)(reportItem.TotalPublicFoldersSize +
                                                     reportItem.TotalMailboxesSize);
                        _packageController.Value.UpdatePackageItem(orgPackage);
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException($"Could not calcualate diskspace. Org Id: {org.Id}", ex);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Logs any wrapped failure from this block. When the public folder lookup
                    // fails, the disk space update is skipped too, but the SharePoint totals and
                    // the online steps below still run.
                    _taskManager.WriteError(ex);
                }
            }

            // Site collections are matched on OrganizationID. BaseStatistics sets that field from
            // org.Name, so this depends on org.Name and org.OrganizationId holding the same value.
            if (report.SharePointReport is not null && report.SharePointReport.Items.Count > 0)
            {
                var orgSharePointStats =
                    report.SharePointReport.Items.FindAll(stats =>
                        stats.OrganizationID == org.OrganizationId);
                // Assigns the count from the matched items even when it is zero.
                reportItem.TotalSharePointSiteCollections = orgSharePointStats.Count;

                foreach (var siteCollection in orgSharePointStats)
                {
                    // A sum of the raw SiteCollectionSize values. The export divides it by 1024
                    // twice.
                    reportItem.TotalSharePointSiteCollectionsSize += siteCollection.SiteCollectionSize;
                }
            }

            // Runs whenever the package has online services, whether or not users data exists.
            if (reportItem.HasSharePointOnline)
            {
                PopulateSharePointOnlineStatistics(org, reportItem);
            }

            if (reportItem.HasExchangeOnline)
            {
               // Runs only for organizations with online services and after the Exchange Online
               // step. It leaves SensitivityLabelsStatus empty when the check is switched off,
               // when there are no definitions, or when the definitions JSON deserializes to
               // nothing. An empty status is what keeps HasSensitivityLabels false below.
               PopulateSensitivityLabelsStatus(org, reportItem, userId);
            }

            // On the per-organization report these flags only move from false to true. The caller
            // ORs them into the general report.
            if (reportItem.HasOnPremExchange)
            {
                report.OrganizationReport.HasOnPremExchange = true;
            }
            if (reportItem.HasOnPremSharePoint)
            {
                report.OrganizationReport.HasOnPremSharePoint = true;
            }
            if (reportItem.HasExchangeOnline)
            {
                report.OrganizationReport.HasExchangeOnline = true;
            }
            if (reportItem.HasSharePointOnline)
            {
                report.OrganizationReport.HasSharePointOnline = true;
            }
            // A non-empty status, including "Not Checked" from the catch path, turns on the
            // sensitivity label columns for the whole export.
            if (!string.IsNullOrEmpty(reportItem.SensitivityLabelsStatus))
            {
                report.OrganizationReport.HasSensitivityLabels = true;
            }

            // Added even when some steps failed, so the organization still appears with whatever
            // values were filled.
            report.OrganizationReport.Items.Add(reportItem);
        }

        /// <summary>
        /// Counts Exchange Online mailboxes and sums their usage for one organization. It uses the
        /// users data already loaded plus the organization's O365 licences. Any failure other than
        /// cancellation is logged and keeps the totals set so far.
        /// </summary>
        private void PopulateExchangeOnlineStatistics(
            Organization org,
            OrganizationStatisticsRepotItem item,
            OrganizationUsersReport organizationUsersData
            )
        {
            try
            {
                _taskManager.Write($"Fetching Exchange Online statistics. Org Id:'{org.Id}'");

                // OnlineMailboxUsages is looked up by user principal name below. When it is null,
                // the size sum is skipped.
                var allUsers = organizationUsersData.ReportData.Users;
                var onlineUsageByUpn = organizationUsersData.ReportData.OnlineMailboxUsages;

                // Accounts with a remote mailbox type are always counted as Exchange Online
                // mailboxes.
                var exchangeMailboxes = allUsers.Where(u =>
                        u.AccountType == ExchangeAccountType.OnlineSharedMailbox
                        || u.AccountType == ExchangeAccountType.OnlineEquipmentMailbox
                        || u.AccountType == ExchangeAccountType.OnlineMailbox
                        || u.AccountType == ExchangeAccountType.OnlineRoomMailbox
                    )
                    .ToList();
                // Plain user accounts count as Exchange Online mailboxes only when one of their
                // O365 licences comes from an offer that includes the ExchangeOnline resource
                // group.
                var mailboxPlans = allUsers.Where(u => u.AccountType == ExchangeAccountType.User).ToList();

                // All O365 licences of the organization. Each one carries the AccountId of its
                // holder and an OfferId.
                var licenses = _microsoftOnlineServicesController.GetOrganizationO365Licenses(org.Id);
                var exchangeOnlineAccountIds = new HashSet<int>();
                var offerHasExchangeOnline = new Dictionary<string, bool>();
                foreach (var license in licenses)
                {
                    _taskManager.InterruptionPoint();

                    var offerId = license.OfferId;
                    // Licences without an offer id cannot be checked and are ignored.
                    if (offerId is null)
                    {
                        continue;
                    }

                    // Caches each offer lookup so that many licences of one offer cost a single
                    // GetO365Offer call. An offer that cannot be found is cached as false.
                    if (!offerHasExchangeOnline.TryGetValue(offerId, out var hasExchangeOnline))
                    {
                        var offer = _microsoftOnlineServicesController.GetO365Offer(offerId);
                        // An offer counts when any of its resource groups is named
                        // "ExchangeOnline". A null offer or a null group list gives false.
                        hasExchangeOnline = offer?.ResourceGroups?.Any(r => r.Name == "ExchangeOnline") ?? false;
                        offerHasExchangeOnline[offerId] = hasExchangeOnline;
                    }

                    if (!hasExchangeOnline)
                    {
                        continue;
                    }

                    // A HashSet, so an account with several qualifying licences is counted once.
                    exchangeOnlineAccountIds.Add(license.AccountId);
                }

                // For example, two OnlineMailbox accounts plus one User account licensed through
                // an ExchangeOnline offer give a total of 3. An unlicensed User adds nothing.
                var remoteMailboxes = mailboxPlans.Where(u => exchangeOnlineAccountIds.Contains(u.AccountId)).ToList();

                // A remote account that also holds an Exchange Online licence is counted once,
                // because only plain User accounts are checked against the licences.
                item.TotalExchangeOnlineMailboxes = exchangeMailboxes.Count + remoteMailboxes.Count;

                if (onlineUsageByUpn is not null)
                {
                    foreach (var user in allUsers)
                    {
                        // Usage keys are looked up in lower case. Users without a UPN, without
                        // usage data, or with an unparseable size add nothing.
                        var userPrincipalName = user.UserPrincipalName?.ToLowerInvariant();
                        // Sizes are added for every user with usage data, not only for those
                        // counted as Exchange Online mailboxes above.
                        if (userPrincipalName is not null && onlineUsageByUpn.TryGetValue(userPrincipalName, out var usage) && long.TryParse(usage.StorageUsageSize, out var storageUsageBytes))
                        {
                            item.TotalExchangeOnlineMailboxesSize += storageUsageBytes;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Get Exchange Online Statistics Error. Org Id:'{org.Id}'");
            }
        }

        /// <summary>
        /// Sets the SharePoint Online site collection count and size for one organization. A null
        /// or empty result leaves both at zero, and failures other than cancellation are logged.
        /// </summary>
        private void PopulateSharePointOnlineStatistics(Organization org, OrganizationStatisticsRepotItem item)
        {
            try
            {
                _taskManager.Write($"Fetching SharePoint Online statistics. Org Id:'{org.Id}'");

                var siteCollections = _sharePointOnlineController.GetAllSharePointOnlineSiteCollections(org.Id, false);

                if (siteCollections is { Length: > 0 })
                {
                    item.TotalSharePointOnlineSiteCollections = siteCollections.Length;
                    // Site collection Diskspace is summed as is. The export later divides this
                    // total by 1024 twice.
                    item.TotalSharePointOnlineSiteCollectionsSize = siteCollections.Sum(s => s.Diskspace);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Get SharePoint Online Statistics Error. Org Id:'{org.Id}'");
            }
        }

        /// <summary>
        /// Checks the organization's tenant labels against the label names required by the
        /// customer's compliance settings, and writes the outcome to the item. The check runs only
        /// when the enabled setting is "true" in any letter case and definitions exist.
        /// </summary>
        private void PopulateSensitivityLabelsStatus(
            Organization org,
            OrganizationStatisticsRepotItem item,
            int userId)
        {
            try
            {
                // The settings belong to the customer passed in as userId, so every organization
                // of one customer is checked against the same definitions.
                var settings = _userController.Value.GetUserSettings(userId, UserSettings.SECURITY_COMPLIANCE_POLICY);

                // Reading a missing setting key from this collection may throw. That exception,
                // like a bad JSON payload, ends in the catch and marks the status "Not Checked".
                if (!string.Equals(settings[UserSettings.SECURITY_COMPLIANCE_POLICY_SENSITIVITY_LABEL_COMPLIANCE_CHECK_ENABLED], "true", StringComparison.OrdinalIgnoreCase) )
                {
                    return;
                }

                var labelsDefinitionsJson = settings[UserSettings.SECURITY_COMPLIANCE_POLICY_SENSITIVITY_LABELS_DEFINITIONS_JSON];

                if (string.IsNullOrEmpty(labelsDefinitionsJson))
                {
                    return;
                }

                var definitions = JsonConvert.DeserializeObject<SensitivityLabelDefinition[]>(labelsDefinitionsJson);

                if (definitions is null || definitions.Length == 0)
                {
                    return;
                }

                // Definitions without a name are dropped before the compliance check.
                var requiredLabelNames = definitions.Select(d => d.Name).Where(n => !string.IsNullOrEmpty(n)).ToArray();

                _taskManager.Write($"Checking sensitivity labels compliance. " + $"Org Id:'{org.Id}'");

                // When every definition lacks a name, an empty name array is still passed to the
                // check.
                var complianceStatus = _microsoftOnlineServicesController
                    .CheckSensitivityLabelCompliance(org.Id, requiredLabelNames);

                // Either value is non-empty, which later turns on the label columns.
                item.SensitivityLabelsStatus = complianceStatus.IsCompliant ? "Compliant" : "Not Compliant";

                // For example, labels with display names Public and Confidential produce "Public,
                // Confidential".
                if (complianceStatus.TenantLabels is { Length: > 0 })
                {
                    // SensitivityLabels stays null when the tenant returns no labels. The status
                    // is still written.
                    item.SensitivityLabels = string.Join(", ", complianceStatus.TenantLabels.Select(l => l.DisplayName));
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Marking the status makes the failed check visible in the export and also enables
                // the label columns.
                item.SensitivityLabelsStatus = "Not Checked";
                _taskManager.WriteError(ex, $"Get Sensitivity Labels Status Error. " + $"Org Id:'{org.Id}'");
            }
        }
    }
}
