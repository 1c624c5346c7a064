/*
 * Builds a unified audit log spreadsheet for the organizations under a parent package and emails
 * it: once to an administrator address, and once to each organization that has turned on its own
 * copy. Run resolves the package owner and hands off to a pipeline with three steps. It first
 * gathers report data for all organizations concurrently, then sends the admin letter, then the
 * customer letters, and both letter steps use the same collected list. Each organization's logs
 * come either from Exchange Online PowerShell records or from Graph API audit records, depending
 * on the LogVersion. That same choice later selects one of two spreadsheet layouts. Failures are
 * logged through the task manager per organization or per letter, so one failure does not stop the
 * rest, and non-empty reports are uploaded to blob storage before mailing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.SchedulerTasks;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using Spreadsheet = DocumentFormat.OpenXml.Spreadsheet;

namespace TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;

/// <summary>
/// Implements the scheduled report task. Every dependency is injected, and each Defer-wrapped one
/// is reached through its Value at the point of use, so the constructor only stores references.
/// </summary>
public class UnifiedAuditLogReportTaskLogic : IUnifiedAuditLogReportTaskLogic
{
    /// <summary>
    /// File name given to the Excel attachment in both the admin letter and each customer letter.
    /// </summary>
    private const string ReportName = "UnifiedAuditLogReport.xlsx";

    private readonly ITaskManager _taskManager;
    private readonly ISystemController _systemController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
    private readonly IMicrosoftOnlineServicesController _microsoftOnlineServicesController;
    private readonly IMicrosoftOnlineServiceUtils _microsoftOnlineUtils;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly IReportBlobService _reportBlobService;
    
    public UnifiedAuditLogReportTaskLogic(
        ITaskManager taskManager,
        Defer<IPackageController> packageController,
        Defer<IOrganizationController> organizationController,
        Defer<IExchangeOnlineController> exchangeOnlineController,
        Defer<IUserController> userController,
        Defer<IExchangeServerController> exchangeServerController,
        Defer<IMailHelper> mailHelper,
        ISystemController systemController,
        IMicrosoftOnlineServiceUtils microsoftOnlineUtils,
        IMicrosoftOnlineServicesController microsoftOnlineServicesController,
        IReportBlobService reportBlobService)
    {
        _taskManager = taskManager;
        _packageController = packageController;
        _organizationController = organizationController;
        _exchangeOnlineController = exchangeOnlineController;
        _userController = userController;
        _exchangeServerController = exchangeServerController;
        _mailHelper = mailHelper;
        _systemController = systemController;
        _microsoftOnlineUtils = microsoftOnlineUtils;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _reportBlobService = reportBlobService;
    }
    
    public async Task Run(UnifiedAuditLogReportInputDataModel inputData, LogVersion logVersion)
    {
        // The owner of the parent package acts as the admin user. Its mail template and user id
        // are used for the admin letter, and it is the fallback when an organization's own owner
        // is missing.
        var user = _packageController.Value.GetPackageOwner(inputData.ParentPackageId);
        _taskManager.WriteParameter("user", user.Username);
        // Day of week as an int, where Sunday is 0, taken from local time; it is passed down with
        // the schedule type to the customer letter step.
        var currentDayOfWeek = (int) DateTime.Now.DayOfWeek;
        await GenerateAndSendPowerReportAsync(inputData, user, currentDayOfWeek, logVersion);
    }

    /// <summary>
    /// GetReportData runs to completion before any letter is built, and both letter steps read the
    /// same list. Each organization's logs are therefore fetched once and reused for both the admin
    /// report and that organization's own report.
    /// </summary>
    private async Task GenerateAndSendPowerReportAsync(UnifiedAuditLogReportInputDataModel inputData, UserInfo user, int currentDayOfWeek, LogVersion logVersion)
    {
        _taskManager.Write("Start GenerateAndSendPowerShellReport.");
        var reportData = GetReportData(inputData, logVersion);

        //send letter for admin
        await GenerateReportAndSendLetterForAdminAsync(user, inputData.EmailToNotify, reportData, logVersion);

        //send letter for every customer with flag sending from customer settings
        await GenerateReportAndSendLetterForCustomersAsync(inputData.ScheduleType, currentDayOfWeek, user, reportData, logVersion);
    }

    /// <summary>
    /// Returns one entry per organization that passed the settings check and whose fetch did not
    /// throw. Organizations that fail are logged and left out, so the list can be shorter than the
    /// organization list, or empty.
    /// </summary>
    private List<UnifiedAuditLogReportData> GetReportData(UnifiedAuditLogReportInputDataModel inputData, LogVersion logVersion)
    {
        var reportData = new List<UnifiedAuditLogReportData>();

        var organizations = _organizationController.Value.GetOrganizations(inputData.ParentPackageId, true);
        _taskManager.Write($"Organizations Count: {organizations.Count}.");

        // The helper runs the lambda once per organization, possibly in parallel, which is why
        // every Add to reportData below is done under a lock on the list itself.
        var taskManagerForMultiActions = new TaskManagerForMultiActions(_taskManager, _systemController);
        taskManagerForMultiActions.RunActionsMultithreaded(organizations, o =>
        {
            _taskManager.InterruptionPoint();
            _taskManager.Write($"Start for Organization Id:'{o.Id}'. Org Name:'{o.Name}'.");
            try
            {
                // Organizations lacking a MOS service, O365 settings or Exchange Online are
                // skipped without an entry; the check logs which requirement was missing.
                if (!CheckIfOrganizationHaveAllSettingsToRetrieveAuditLogs(o.PackageId, o.Id))
                {
                    return;
                }

                var customerInfo = _packageController.Value.GetPackageOwner(o.PackageId);

                // These defaults mean no customer letter. They stay in force if the settings are
                // missing or reading them throws, since that failure is logged but does not skip
                // the organization.
                var sendReportToCustomer = false;
                var sendReportToCustomerEmail = string.Empty;

                try
                {
                    var organizationGeneralSettings = _organizationController.Value.GetOrganizationMicrosoft365SecuritySettings(o.Id);
                    if (organizationGeneralSettings != null)
                    {
                        // Sending needs both the enabled flag and a non-blank address. The address
                        // is stored even when sending is off, but only SendReportToCustomer
                        // decides whether a letter goes out.
                        sendReportToCustomer =
                            organizationGeneralSettings.SendUnifiedAuditLogReportEnabled &&
                            !string.IsNullOrWhiteSpace(organizationGeneralSettings.SendUnifiedAuditLogReportEmailAddressToNotify);

                        sendReportToCustomerEmail = organizationGeneralSettings.SendUnifiedAuditLogReportEmailAddressToNotify;
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on getting organization general settings for organization id:'{o.Id}'.");
                }

                if (logVersion == LogVersion.PowerShell)
                {
                    // Auditing counts as on only if the organization uses Exchange Online licenses
                    // and the service reports the unified audit log as enabled; && skips the
                    // second call when the first is false. When it is off, an entry is still added
                    // with the flag false and an empty log list.
                    var unifiedAuditLogEnabled = _exchangeOnlineController.Value.CheckExchangeOnlineLicensesUsing(o.Id) && _exchangeOnlineController.Value.IsUnifiedAuditLogEnabled(o.Id);

                    if(!unifiedAuditLogEnabled)
                    {
                        _taskManager.WriteWarning($"Unified Audit Log Disabled for organization id:'{o.Id}'.");
                    }

                    var unifiedAuditLogs = GetUnifiedAuditLogs(o.Id, unifiedAuditLogEnabled, inputData);

                    lock (reportData) reportData.Add(new UnifiedAuditLogReportData()
                    {
                        LogVersion = logVersion,
                        PackageOwner = customerInfo,
                        Organization = o,
                        SendReportToCustomer = sendReportToCustomer,
                        SendReportToCustomerEmail = sendReportToCustomerEmail,
                        IsUnifiedAuditLogEnabled = unifiedAuditLogEnabled,
                        UnifiedAuditLogs = unifiedAuditLogs,
                    });
                }
                else
                {
                    // The Graph path has no separate enabled check, so its entries are always
                    // marked enabled. A tenant with auditing off is caught instead by the message
                    // filter below, and it gets no entry.
                    var auditLogRecords = GetGraphApiAuditLogs(o.Id, inputData);

                    lock (reportData) reportData.Add(new UnifiedAuditLogReportData()
                    {
                        LogVersion = logVersion,
                        PackageOwner = customerInfo,
                        Organization = o,
                        SendReportToCustomer = sendReportToCustomer,
                        SendReportToCustomerEmail = sendReportToCustomerEmail,
                        IsUnifiedAuditLogEnabled = true,
                        AuditLogRecords = auditLogRecords,
                    });
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown rather than logged, so it ends the whole run instead of
                // being treated as one organization's error.
                throw;
            }
            catch (Exception exception) when (exception.ToString().Contains("AuditingDisabled", StringComparison.OrdinalIgnoreCase) 
                                              || exception.ToString().Contains("Auditing is not enabled", StringComparison.OrdinalIgnoreCase))
            {
                _taskManager.WriteWarning($"Unified Audit Log is disabled for this tenant. Organization id: '{o.Id}'.");
            }
            catch (Exception exception)
            {
                _taskManager.WriteError(exception, $"Error on get unified audit logs for organization id: '{o.Id}'.");
            }
        });

        return reportData;
    }
    
    /// <summary>
    /// Checks run in this order and stop at the first failure: a MOS service id above zero for the
    /// package, O365 settings on the organization, then Exchange Online on the package. Each
    /// failure is written as a plain log line, not a warning.
    /// </summary>
    private bool CheckIfOrganizationHaveAllSettingsToRetrieveAuditLogs(int packageId, int orgId)
    {
        var mosServiceId = _exchangeOnlineController.Value.GetMosServiceId(packageId);
        if (mosServiceId <= 0)
        {
            _taskManager.Write($"MOS service doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
            return false;
        }

        var o365SettingExists = _organizationController.Value.IsO365SettingsSetUp(orgId);
        if (!o365SettingExists)
        {
            _taskManager.Write($"O365 settings doesn't setup for package id:'{packageId}'. Org id:'{orgId}'.");
            return false;
        }

        var eoExists = _exchangeOnlineController.Value.IsExchangeOnlineExists(packageId);
        if (!eoExists)
        {
            _taskManager.Write($"Exchange Online doesn't exist for package id:'{packageId}'. Org id:'{orgId}'.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fetches Exchange Online audit records for one organization, then optionally removes
    /// duplicates and filters by keyword in memory. A disabled log returns an empty list without
    /// any remote call.
    /// </summary>
    private List<ExchangeOnlineUnifiedAuditLog> GetUnifiedAuditLogs(int itemId, bool isUnifiedAuditLogEnabled, UnifiedAuditLogReportInputDataModel inputData)
    {
        if (!isUnifiedAuditLogEnabled)
        {
            return new List<ExchangeOnlineUnifiedAuditLog>();
        }
        
        // The window runs from the start of the day GetDataStartWithinLastXDays days back through
        // the end of today; zero or a negative value falls back to one day. For example, with 7 on
        // a Wednesday the start is the previous Wednesday's start of day, and with 0 it is
        // yesterday's start. Operations and FreeText are passed through unchanged.
        var unifiedAuditLogs = _exchangeOnlineController.Value.GetUnifiedAuditLogs(itemId, new GetUnifiedAuditLogsRequest()
        {
            StartDate = inputData.GetDataStartWithinLastXDays > 0 ? DateTime.Now.AddDays(inputData.GetDataStartWithinLastXDays * -1).ResetTimeToStartOfDay() : DateTime.Now.AddDays(-1).ResetTimeToStartOfDay(),
            EndDate = DateTime.Now.ResetTimeToEndOfDay(),
            Operations = inputData.FilterByOperations,
            FreeText = inputData.FreeText,
        });

        // Null and empty results are treated the same and replaced by a new empty list, so callers
        // never receive null.
        if (unifiedAuditLogs == null || !unifiedAuditLogs.Any())
        {
            _taskManager.Write($"Count of audit logs:0.");
            return new List<ExchangeOnlineUnifiedAuditLog>();
        }

        _taskManager.Write($"Count of audit logs:{unifiedAuditLogs.Count}.");
        // ResultCount is read from the first record only and logged as the total the service
        // reports for the period. It can differ from the number of records actually returned.
        _taskManager.Write("Count of audit logs at O365 for selected period:" + unifiedAuditLogs[0].ResultCount + ".");

        if (inputData.RemoveDuplicates)
        {
            // Keeps the first record for each Identity in returned order; for example, records
            // with Identity A, B, A reduce to A, B.
            unifiedAuditLogs = unifiedAuditLogs.GroupBy(x => x.Identity).Select(x => x.First()).ToList();
            _taskManager.Write($"Count of audit logs after removing of duplicates:{unifiedAuditLogs.Count}.");
        }

        if (inputData.FilterByKeywords != null && inputData.FilterByKeywords.Count > 0)
        {
            // Records with blank AuditData are dropped. A record is kept when any keyword appears
            // in its AuditData, ignoring case; with keywords Delete and Move, AuditData containing
            // "HardDelete" is kept.
            unifiedAuditLogs = unifiedAuditLogs.Where(x => !string.IsNullOrWhiteSpace(x.AuditData) && inputData.FilterByKeywords.Any(f => x.AuditData.Contains(f, StringComparison.InvariantCultureIgnoreCase))).ToList();
            _taskManager.Write($"Count of audit logs after filter by keywords:{unifiedAuditLogs.Count}.");
        }

        return unifiedAuditLogs;
    }

    /// <summary>
    /// Graph counterpart of GetUnifiedAuditLogs. No date range is computed here; the whole input
    /// model goes to the controller, and only duplicate removal and keyword filtering are done
    /// locally.
    /// </summary>
    private AuditLogRecord[] GetGraphApiAuditLogs(int itemId, UnifiedAuditLogReportInputDataModel inputData)
    {
        var unifiedAuditLogsPerApiVersion = _microsoftOnlineServicesController.GetAuditLogRecords(itemId, inputData);

        if (unifiedAuditLogsPerApiVersion == null || unifiedAuditLogsPerApiVersion.Length == 0)
        {
            _taskManager.Write($"Count of audit logs:0.");
            return Array.Empty<AuditLogRecord>();
        }

        _taskManager.Write($"Count of audit logs:{unifiedAuditLogsPerApiVersion.Length}.");

        if (inputData.RemoveDuplicates)
        {
            // Duplicates are keyed on Id, keeping the first record for each Id.
            unifiedAuditLogsPerApiVersion = unifiedAuditLogsPerApiVersion.GroupBy(x => x.Id).Select(x => x.First()).ToArray();
            _taskManager.Write($"Count of audit logs after removing of duplicates:{unifiedAuditLogsPerApiVersion.Length}.");
        }

        if (inputData.FilterByKeywords is {Count: > 0})
        {
            // AuditData is an object here, so it is serialized to JSON for each keyword tested and
            // matched with ContainsCI. A keyword can therefore match JSON property names as well
            // as values, and records with null AuditData are dropped.
            unifiedAuditLogsPerApiVersion = unifiedAuditLogsPerApiVersion
                .Where(a => a.AuditData is not null && inputData.FilterByKeywords
                    .Any(f => Newtonsoft.Json.JsonConvert.SerializeObject(a.AuditData).ContainsCI(f))).ToArray();
            _taskManager.Write($"Count of audit logs after filter by keywords:{unifiedAuditLogsPerApiVersion.Length}.");
        }

        return unifiedAuditLogsPerApiVersion;
    }

    /// <summary>
    /// The whole method sits in one try, so any failure here is logged and the customer letters are
    /// still attempted afterwards.
    /// </summary>
    private async Task GenerateReportAndSendLetterForAdminAsync(UserInfo user, string emailToNotify, List<UnifiedAuditLogReportData> reportData, LogVersion logVersion)
    {
        try
        {
            // A blank admin address, or a disabled UnifiedAuditLogReportLetter template on the
            // admin user, ends the method before any report is built.
            if (string.IsNullOrWhiteSpace(emailToNotify))
            {
                _taskManager.WriteWarning("Email to notify is empty. No letter will be sent for admin.");
                return;
            }

            var mailTemplate = _userController.Value.GetMailTemplate(user.UserId, "UnifiedAuditLogReportLetter");
            if (!mailTemplate.Enable)
            {
                _taskManager.WriteWarning("Mail template for admin level disabled. Letters will not be sended.");
                return;
            }

            // The admin layout includes the customer and organization columns and covers every
            // organization in reportData.
            var report = GenerateReport(reportData, true, logVersion);

            // Upload is attempted only for a report with at least one byte; the mail below is sent
            // either way.
            if (report is {Length: > 0})
            {
                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService,
                    user.UserId,
                    report,
                    "unified-audit-log",
                    "unified-audit-log-admin");
            }

            // The count adds the PowerShell log counts and the Graph record counts over all
            // entries. Each entry fills only one of the two, so entries with 3 and 5 PowerShell
            // logs give 8 + 0 = 8. A null reportData makes the sum null, and ?? turns it into 0.
            var templateModel = new UnifiedAuditLogReportLetter
            {
                User = user,
                OrganizationName = string.Empty,
                NumberOfUnifiedAuditLogs = reportData?.Sum(x => x.UnifiedAuditLogs?.Count ?? 0) + reportData?.Sum(x => x.AuditLogRecords?.Length ?? 0) ?? 0
            };
            var templateHashtable = templateModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

            var attachments = new List<Attachment>();
            _mailHelper.Value.AddExcelAttachment(attachments, ReportName, report);

            _mailHelper.Value.SendMessageWithAttachedReport(user, "UnifiedAuditLogReportLetter", emailToNotify, attachments, templateHashtable);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on GenerateReportAndSendLetterForAdmin.");
        }
    }

    /// <summary>
    /// Sends one letter per organization that opted in, each with a report holding only that
    /// organization's rows. The inner try keeps one organization's failure from stopping the
    /// others, and the outer try covers the loop itself.
    /// </summary>
    private async Task GenerateReportAndSendLetterForCustomersAsync(ScheduleType scheduleType, int currentDayOfWeek, UserInfo user, List<UnifiedAuditLogReportData> reportData, LogVersion logVersion)
    {
        try
        {
            if (reportData != null)
            {
                foreach (var o in reportData)
                {
                    try
                    {
                        if (o.SendReportToCustomer)
                        {
                            // The template is looked up on the organization's package owner,
                            // falling back to the admin user when the owner is null. A disabled
                            // template skips only this organization.
                            var mailTemplate = _userController.Value.GetMailTemplate((o.PackageOwner ?? user).UserId, "UnifiedAuditLogReportLetterCustomerLevel");
                            if (!mailTemplate.Enable)
                            {
                                _taskManager.WriteWarning($"Mail template for customer level disabled. Letters will not be sended. Org Id:'{o.Organization.Id}'.");
                                continue;
                            }

                            // Wrapping the single entry in a one-item list lets it reuse the same
                            // report builders; false selects the customer layout, which has no
                            // customer or organization name columns.
                            var orgReportData = new List<UnifiedAuditLogReportData>(1) { o };

                            var report = GenerateReport(orgReportData, false, logVersion);

                            // The display name is read once and used both for the blob upload and
                            // as OrganizationName in the letter.
                            var orgDisplayName = o.Organization != null
                                ? _organizationController.Value.GetOrganizationDisplayNameForReports(o.Organization.Id)
                                : string.Empty;

                            if (report is {Length: > 0})
                            {
                                // Unlike the admin upload, customer uploads carry the organization
                                // id and display name alongside the owner's user id.
                                await ReportBlobUploadHelper.TryUploadAsync(
                                    _reportBlobService,
                                    (o.PackageOwner ?? user).UserId,
                                    report,
                                    "unified-audit-log",
                                    o.Organization.Id,
                                    orgDisplayName,
                                    "unified-audit-log");
                            }

                            // The count uses the PowerShell list when present, otherwise the Graph
                            // array length, otherwise 0.
                            var templateModel = new UnifiedAuditLogReportLetter
                            {
                                User = o.PackageOwner,
                                OrganizationName = orgDisplayName,
                                NumberOfUnifiedAuditLogs = o.UnifiedAuditLogs?.Count ?? o.AuditLogRecords?.Length ?? 0
                            };
                            var templateHashtable = templateModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);

                            var attachments = new List<Attachment>();
                            _mailHelper.Value.AddExcelAttachment(attachments, ReportName, report);
                            // The template owner is the package owner, or the admin user as
                            // fallback. The recipient is the address taken from the organization's
                            // security settings.
                            _mailHelper.Value.SendMessageWithAttachedReport(o.PackageOwner ?? user, "UnifiedAuditLogReportLetterCustomerLevel", o.SendReportToCustomerEmail, attachments, templateHashtable);
                        }
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Error on GenerateReportAndSendLetterForCustomers. Org Id:'{o.Organization?.Id}'.");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on GenerateReportAndSendLetterForCustomers.");
        }
    }

    /// <summary>
    /// Any LogVersion other than PowerShell gets the Graph layout. The entries must have been built
    /// with the same LogVersion, since each builder reads only the list that version fills.
    /// </summary>
    public byte[] GenerateReport(List<UnifiedAuditLogReportData> reportData, bool isAdminReport, LogVersion logVersion)
    {
        if (logVersion != LogVersion.PowerShell)
        {
            return GenerateReportFromGraphApiData(reportData, isAdminReport);
        }
        
        return GenerateReportFromPowershellData(reportData, isAdminReport);
    }

    private byte[] GenerateReportFromGraphApiData(List<UnifiedAuditLogReportData> reportData, bool isAdminReport)
    {
        // The column definitions go to the shared helper with the sheet name "Audit Log Report",
        // and the stream is rewound before its bytes are copied out.
        using var stream = ExcelAttachmentsHelper.GenerateExcelFileData(GenerateExcelReportData(reportData, isAdminReport), "Audit Log Report");

        stream.Seek(0, SeekOrigin.Begin);
        return stream.ToArray();
    }
    
    /// <summary>
    /// Builds the sheet column by column: each column owns a value list, and every record appends
    /// exactly one value to every column. The lists therefore stay equal in length, and index i
    /// across all of them forms row i.
    /// </summary>
    private IEnumerable<ExcelSheetColumn> GenerateExcelReportData(List<UnifiedAuditLogReportData> reportData, bool isAdminReport)
    {
        var customerUsername = new ExcelSheetColumn { Name = "Customer", Width = 20, Values = new List<string>() };
        var customerName = new ExcelSheetColumn { Name = "Customer name", Width = 30, Values = new List<string>() };
        var organizationName = new ExcelSheetColumn { Name = "Organization Name", Width = 30, Values = new List<string>() };
        var creationDate = new ExcelSheetColumn { Name = "Creation Date", Width = 20, Values = new List<string>() };
        var recordType = new ExcelSheetColumn { Name = "Record Type", Width = 20, Values = new List<string>() };
        var operation = new ExcelSheetColumn { Name = "Operation", Width = 30, Values = new List<string>() };
        var objectId = new ExcelSheetColumn { Name = "Object Id", Width = 30, Values = new List<string>() };
        var userPrincipalName = new ExcelSheetColumn { Name = "User Principal Name", Width = 30, Values = new List<string>() };
        var userId = new ExcelSheetColumn { Name = "User Id", Width = 30, Values = new List<string>() };
        var userType = new ExcelSheetColumn { Name = "User Type", Width = 20, Values = new List<string>() };
        var administrativeUnits = new ExcelSheetColumn { Name = "Administrative Units", Width = 30, Values = new List<string>() };
        var auditData = new ExcelSheetColumn { Name = "Audit Data", Width = 60, Values = new List<string>() };
        var clientIp = new ExcelSheetColumn { Name = "Client IP", Width = 20, Values = new List<string>() };
        var id = new ExcelSheetColumn { Name = "ID", Width = 41, Values = new List<string>() };
        var organizationId = new ExcelSheetColumn { Name = "Organization Id", Width = 40, Values = new List<string>() };
        var service = new ExcelSheetColumn { Name = "Service", Width = 30, Values = new List<string>() };
        
        foreach (var item in reportData)
        {
            // The null-forgiving operator relies on Graph-built entries, where GetReportData
            // always sets AuditLogRecords, though it may be empty.
            foreach (var auditLogRecord in item.AuditLogRecords!)
            {
                customerUsername.Values.Add((item.PackageOwner?.UserName ?? string.Empty).Trim());
                // With no package owner this yields a single space, because null concatenates as
                // an empty string.
                customerName.Values.Add((item.PackageOwner?.FirstName + " " + item.PackageOwner?.LastName));
                organizationName.Values.Add(item.Organization?.Name ?? "");
                // "g" gives the short date and time in the current culture.
                creationDate.Values.Add($"{auditLogRecord.CreatedDateTime:g}");
                recordType.Values.Add(auditLogRecord.AuditLogRecordType ?? "");
                operation.Values.Add(auditLogRecord.Operation ?? "");
                objectId.Values.Add(auditLogRecord.ObjectId ?? "");
                userPrincipalName.Values.Add(auditLogRecord.UserPrincipalName ?? "");
                userId.Values.Add(auditLogRecord.UserId ?? "");
                userType.Values.Add(auditLogRecord.UserType ?? "");
                administrativeUnits.Values.Add(auditLogRecord.AdministrativeUnits != null ? string.Join(", ", auditLogRecord.AdministrativeUnits) : string.Empty);
                // Audit data is written as indented JSON so the cell shows the nested structure
                // across several lines.
                auditData.Values.Add(Newtonsoft.Json.JsonConvert.SerializeObject(auditLogRecord.AuditData, Newtonsoft.Json.Formatting.Indented));
                clientIp.Values.Add(auditLogRecord.ClientIp ?? string.Empty);
                id.Values.Add(auditLogRecord.Id ?? "");
                organizationId.Values.Add(auditLogRecord.OrganizationId ?? "");
                service.Values.Add(auditLogRecord.Service ?? "");
            }
        }

        // The customer layout returns 12 columns starting at Creation Date. The admin layout adds
        // Customer, Customer name and Organization Name in front, for 15.
        if (!isAdminReport)
        {
            return new List<ExcelSheetColumn>
            {
                creationDate,
                recordType,
                operation,
                objectId,
                userPrincipalName,
                userId,
                userType,
                administrativeUnits,
                auditData,
                id,
                organizationId,
                service
            };    
        }

        return new List<ExcelSheetColumn>
        {
            customerUsername,
            customerName,
            organizationName,
            creationDate,
            recordType,
            operation,
            objectId,
            userPrincipalName,
            userId,
            userType,
            administrativeUnits,
            auditData,
            id,
            organizationId,
            service
        };
    }

    /// <summary>
    /// Builds the PowerShell layout row by row with measured column widths. Rows are sorted by
    /// customer username, then organization name, then creation date descending.
    /// </summary>
    private byte[] GenerateReportFromPowershellData(List<UnifiedAuditLogReportData> reportData, bool isAdminReport)
    {
        var data = PrepareReportExcelData(reportData).OrderBy(c => c.CustomerUsername).ThenBy(c => c.OrganizationName).ThenByDescending(c => c.CreationDate).ToList();

        // The row builders use this graphics context and font to measure text and produce column
        // widths.
        var simpleGraphics = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
        var simpleFont = _exchangeServerController.Value.GetSimpleFont();

        // Admin reports add three customer columns in front, giving 14 header fields; customer
        // reports have only the 11 data fields. Headers and values must keep the same order so
        // each value lands under its header.
        var headerFieldNames = new List<string>();
        if (isAdminReport)
        {
            headerFieldNames = new List<string> { "Customer", "Customer Name", "Organization Name" };
        }

        var dataFieldNames = new List<string>
        {
            "Creation Date",
            "Record Type",
            "Operations",
            "User Ids",
            "Item",
            "Audit Data",
            "Identity",
            "PS Computer Name",
            "Runspace Id",
            "Is Valid",
            "ObjectState"
        };

        // Row 1 is the header. rowIndex is post-incremented, so data rows start at 2 and stay
        // consecutive.
        uint rowIndex = 1;
        // columnInformation starts from the header's measured widths and is then updated by every
        // data row through MergeColumnInfo.
        var headerRow = _exchangeServerController.Value.SingleRow(simpleGraphics, simpleFont, out var columnInformation, rowIndex++, 
            headerFieldNames.Concat(dataFieldNames).ToArray());

        var customerRows = new List<Spreadsheet.Row>();
        foreach (var customerData in data)
        {
            var headerValues = new List<string>();
            if (isAdminReport)
            {
                headerValues = new List<string>
                {
                    customerData.CustomerUsername,
                    customerData.CustomerName,
                    customerData.OrganizationName
                };
            }

            var dataValues = new List<string>
            {
                customerData.CreationDate,
                customerData.RecordType,
                customerData.Operations,
                customerData.UserIds,
                customerData.Item,
                customerData.AuditData,
                customerData.Identity,
                customerData.PSComputerName,
                customerData.RunspaceId,
                customerData.IsValid,
                customerData.ObjectState
            };

            var row = _exchangeServerController.Value.SingleRowMultiLineCellValues(simpleGraphics, simpleFont, out var columnWidths, rowIndex++,
                    headerValues.Concat(dataValues).ToArray());
            // Indices are positions in the combined value list, so they shift by three between
            // layouts. In the admin layout 7 is Item, 8 Audit Data and 9 Identity; in the customer
            // layout 3 is User Ids, 4 Item, 5 Audit Data and 6 Identity. The measured widths for
            // these cells are replaced with values already held in columnInformation before the
            // merge.
            if (isAdminReport)
            {
                columnWidths[7] = columnInformation[9];
                columnWidths[7] = columnInformation[9];
                columnWidths[8] = columnInformation[8];
            }
            else
            {
                columnWidths[3] = columnInformation[6];
                columnWidths[4] = columnInformation[6];
                columnWidths[5] = columnInformation[5];
            }

            // Merging after each row lets columnInformation build up widths across all rows before
            // the workbook is generated.
            _exchangeServerController.Value.MergeColumnInfo(columnInformation, columnWidths);
            customerRows.Add(row);
        }

        // The header row, the data rows and the merged column information go to the shared
        // generator under the sheet name "Unified Audit Logs".
        return _exchangeServerController.Value.GenerateExcelReportGeneral("Unified Audit Logs", headerRow, customerRows.ToArray(), columnInformation, null);
    }
    
    /// <summary>
    /// Flattens entries into one row object per PowerShell log, repeating the owner and
    /// organization values on each row. Null or empty input gives an empty list.
    /// </summary>
    private List<UnifiedAuditLogReportDataExcel> PrepareReportExcelData(List<UnifiedAuditLogReportData> reportData)
    {
        var result = new List<UnifiedAuditLogReportDataExcel>();
        if (reportData is null || reportData.Count == 0)
        {
            return result;
        }

        foreach (var v in reportData)
        {
            try
            {
                var customerUsername = v.PackageOwner?.UserName;
                var customerName = (v.PackageOwner?.FirstName ?? string.Empty) + " " + (v.PackageOwner?.LastName ?? string.Empty);
                // The display name is fetched once per entry, not once per log, and is null when
                // the entry has no organization.
                var organizationName = v.Organization != null
                    ? _organizationController.Value.GetOrganizationDisplayNameForReports(v.Organization.Id)
                    : null;

                // An entry with a null UnifiedAuditLogs throws here. The catch logs it with the
                // organization id and moves on, so that entry contributes no rows while the others
                // are kept.
                foreach (var unifiedAuditLog in v.UnifiedAuditLogs!)
                {
                    result.Add(new UnifiedAuditLogReportDataExcel
                    {
                        CustomerUsername = customerUsername,
                        CustomerName = customerName,
                        OrganizationName = organizationName,
                        CreationDate = unifiedAuditLog.CreationDate.ToString("G"),
                        RecordType = unifiedAuditLog.RecordType ?? string.Empty,
                        Operations = unifiedAuditLog.Operations ?? string.Empty,
                        UserIds = unifiedAuditLog.UserIds ?? string.Empty,
                        Item = unifiedAuditLog.AuditDataObject?.Item ?? string.Empty,
                        AuditData = unifiedAuditLog.AuditData ?? string.Empty,
                        Identity = unifiedAuditLog.Identity ?? string.Empty,
                        PSComputerName = unifiedAuditLog.PSComputerName ?? string.Empty,
                        RunspaceId = unifiedAuditLog.RunspaceId.ToString(),
                        IsValid = unifiedAuditLog.IsValid.ToString(),
                        ObjectState = unifiedAuditLog.ObjectState ?? string.Empty
                    });
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on PrepareReportExcelData for org id: '{v.Organization?.Id}'.");
            }
        }

        return result;
    }
}
