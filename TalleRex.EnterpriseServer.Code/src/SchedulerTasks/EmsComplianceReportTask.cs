/*
 * Runs a scheduled security compliance reporting job. It reads the task's parameters, gathers the
 * per-organization compliance data once, and mails Excel reports built from that data. In the
 * default mode one admin email sums up every organization, and each of its Excel files is also
 * uploaded through the report blob service. Each organization whose settings allow it then gets
 * its own customer and officer emails. A positive organization id switches to customer-level mode:
 * the admin email is skipped and each organization's report goes to the task's notify address.
 * Optional AI posture analysis PDFs are built from the same Excel generators, and each send and AI
 * step catches its own errors so that one failure does not stop the rest.
 */
using System.Net.Mail;
using System.Globalization;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.EmsComplianceReport;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

public class EmsComplianceReportTask : SchedulerTask
{
    /// <summary>
    /// These file names serve as both the email attachment names and the file names handed to the
    /// AI analysis, so the Excel files and the AI input are labelled the same way.
    /// </summary>
    private const string UsersMfaReportName = "UsersMfaReport.xlsx";
    private const string DevicesIntuneNotJoinedReportName = "DevicesIntuneNotJoinedReport.xlsx";
    private const string DevicesIntuneNotCompliantReportName = "DevicesIntuneNotCompliantReport.xlsx";
    private const string DevicesNotJoinedOfAzureAdReportName = "DevicesNotJoinedOfAzureADReport.xlsx";
    private const string EmsComplianceReportName = "SecurityComplianceReport.xlsx";
    private const string RiskyUsersReporName = "RiskyUsersReport.xlsx";
    private const string SecurityRecommendationsReportName = "SecurityRecommendationsReport.xlsx";
    private const string IncidentsReportName = "IncidentsReport.xlsx";

    //Defers
    private readonly Defer<IEmsComplianceReportLogic> _emsComplianceReportLogic;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<ISchedulerController> _schedulerController;
    /// <summary>
    /// Gives access to the running task (TopTask) and its parameters, and is the log sink for every
    /// Write, WriteWarning and WriteError call in this class.
    /// </summary>
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
    /// <summary>
    /// Used only in the finally block to delete the schedule after a run that asked for removal.
    /// </summary>
    private readonly IDataProvider _dataProvider;
    private readonly Defer<Notifications.INotificationGroupProcessor> _notificationGroupProcessor;
    private readonly Defer<Reports.IReportBlobService> _reportBlobService;
    private readonly Defer<EmsComplianceReport.AiSecurityAnalysis.ISecurityPostureAnalysisService>
        _securityPostureAnalysisService;

    /// <summary>
    /// Only stores the injected dependencies. No work is done until DoWorkAsync runs.
    /// </summary>
    public EmsComplianceReportTask(Defer<IOrganizationController> organizationController,
        Defer<IPackageController> packageController, ITaskManager taskManager, Defer<IUserController> userController,
        Defer<IMailHelper> mailHelper, Defer<IEmsComplianceReportLogic> emsComplianceReportLogic,
        Defer<ISchedulerController> schedulerController, Defer<IConnectWisePolicy> connectWisePolicy,
        IDataProvider dataProvider, Defer<Notifications.INotificationGroupProcessor> notificationGroupProcessor,
        Defer<Reports.IReportBlobService> reportBlobService,
        Defer<EmsComplianceReport.AiSecurityAnalysis.ISecurityPostureAnalysisService> securityPostureAnalysisService)
    {
        _securityPostureAnalysisService = securityPostureAnalysisService;
        _taskManager = taskManager;
        _organizationController = organizationController;
        _packageController = packageController;
        _userController = userController;
        _mailHelper = mailHelper;
        _emsComplianceReportLogic = emsComplianceReportLogic;
        _schedulerController = schedulerController;
        _connectWisePolicy = connectWisePolicy;
        _dataProvider = dataProvider;
        _notificationGroupProcessor = notificationGroupProcessor;
        _reportBlobService = reportBlobService;
    }

    /// <summary>
    /// Works in a fixed order: read and log the parameters, load the policy and the report data,
    /// send the admin email, then loop over the organizations for the customer and officer emails.
    /// The finally block always logs the end and may delete the schedule.
    /// </summary>
    public override async Task DoWorkAsync()
    {
        _taskManager.Write("Start SecurityComplianceReportTask");
        // Declared outside the try so that the finally block can read it. If reading the
        // parameters throws before this is assigned, it stays false and the schedule is kept.
        var removeScheduleAfterExecution = false;

        try
        {
            try
            {
                // The top task is the one this run executes. Its ScheduleId loads the schedule,
                // which is needed later to tell one-time runs from recurring ones and to route the
                // notification group message.
                BackgroundTask task = _taskManager.TopTask;
                ScheduleInfo schedule = _schedulerController.Value.GetSchedule(_taskManager.TopTask.ScheduleId);

                task.ItemName.SetItemName(_taskManager);

                // Each value is read under the parameter key as stored on the task, spelling
                // included. Renaming a key here without changing the stored key would silently
                // give the fallback value.
                var emailAddressToNotify =
                    ScheduleTaskParametersHelper.GetStringParameter(task, "EMAIL_ADDRESS_TO_NOTIFY", _taskManager);
                var includeMfaReport =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_MFA_REPORT", _taskManager);
                var includeMfaReportAllUsers =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_MFA_REPORT_ALL_USERS", _taskManager);
                var includeIntuneNotJoinedReport =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_INTUNE_NOT_JOINED_REPORT",
                        _taskManager);
                var includeIntuneNotCompliantReport =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_INTUNE_NOT_COMPLAINT_REPORT",
                        _taskManager);
                var includeNotJoinedOfAzureAdReport =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_NOT_JOINED_OF_AZURE_AD_REPORT",
                        _taskManager);
                var includeEmsComplianceReport =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_EMS_COMPLIANCE_REPORT", _taskManager);
                var includeRiskyUsersReport =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_RISKY_USERS_REPORT", _taskManager);
                // 30 is passed as the fallback value and is forwarded to the data generator as the
                // look-back window for risky data.
                var getRiskyDataStartWithinLastXDays =
                    ScheduleTaskParametersHelper.GetIntParameter(task, "GET_RISKY_DATA_START_WITHIN_LAST_X_DAYS",
                        _taskManager, 30);
                var includeSecurityRecommendationsReport =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_SECURITY_RECOMMENDATIONS_REPORT",
                        _taskManager);
                var includeIncidentsReport =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_INCIDENTS_REPORT", _taskManager);
                var baselinePolicySyncEnabled =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "BASELINE_POLICY_SYNC_ENABLED", _taskManager);
                var organizationId =
                    ScheduleTaskParametersHelper.GetIntParameter(task, "ORGANIZATION_ID", _taskManager);
                // Assigned here rather than declared, so the outer finally sees the value read
                // from the task.
                removeScheduleAfterExecution =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "REMOVE_SCHEDULE_AFTER_EXECUTION",
                        _taskManager);
                var includeAiSecurityAnalysis =
                    ScheduleTaskParametersHelper.GetBoolParameter(task, "INCLUDE_AI_SECURITY_ANALYSIS", _taskManager);

                // Echoes every parameter read above into the task log, so a run's inputs can be
                // checked afterwards.
                _taskManager.WriteParameter("EMAIL_ADDRESS_TO_NOTIFY", emailAddressToNotify);
                _taskManager.WriteParameter("INCLUDE_MFA_REPORT", includeMfaReport);
                _taskManager.WriteParameter("INCLUDE_MFA_REPORT_ALL_USERS", includeMfaReportAllUsers);
                _taskManager.WriteParameter("INCLUDE_INTUNE_NOT_JOINED_REPORT", includeIntuneNotJoinedReport);
                _taskManager.WriteParameter("INCLUDE_INTUNE_NOT_COMPLAINT_REPORT", includeIntuneNotCompliantReport);
                _taskManager.WriteParameter("INCLUDE_NOT_JOINED_OF_AZURE_AD_REPORT", includeNotJoinedOfAzureAdReport);
                _taskManager.WriteParameter("INCLUDE_EMS_COMPLIANCE_REPORT", includeEmsComplianceReport);
                _taskManager.WriteParameter("INCLUDE_RISKY_USERS_REPORT", includeRiskyUsersReport);
                _taskManager.WriteParameter("GET_RISKY_DATA_START_WITHIN_LAST_X_DAYS",
                    getRiskyDataStartWithinLastXDays);
                _taskManager.WriteParameter("INCLUDE_SECURITY_RECOMMENDATIONS_REPORT",
                    includeSecurityRecommendationsReport);
                _taskManager.WriteParameter("INCLUDE_INCIDENTS_REPORT", includeIncidentsReport);
                _taskManager.WriteParameter("BASELINE_POLICY_SYNC_ENABLED", baselinePolicySyncEnabled);
                _taskManager.WriteParameter("ORGANIZATION_ID", organizationId);
                _taskManager.WriteParameter("REMOVE_SCHEDULE_AFTER_EXECUTION", removeScheduleAfterExecution);
                _taskManager.WriteParameter("INCLUDE_AI_SECURITY_ANALYSIS", includeAiSecurityAnalysis);

                // The package owner is the sending identity for every email in this run, including
                // the per-organization ones. SendReport loads its mail template and CSS settings
                // from this user.
                var packageOwner = _packageController.Value.GetPackageOwner(task.PackageId);
                _taskManager.WriteParameter("user", packageOwner.Username);

                // Uses local server time and the DayOfWeek numbering, where Sunday is 0 and
                // Saturday is 6. It is compared later with the configured send day.
                var currentDayOfWeek = (int)DateTime.Now.DayOfWeek;
                // A positive ORGANIZATION_ID selects customer-level mode. Zero or a negative value
                // keeps the admin-plus-organizations mode.
                var isCustomerLevelReport = organizationId > 0;
                // Starts from the built-in default send day, which a loaded policy replaces below.
                int sendReportToCustomerAtDayOfWeek = UserSettings.SecurityCompliancePolicy_SendReportToCustomerAtDayOfWeek_DefaultValue;

                // Without a policy the thresholds are left at their default state and are still
                // passed to the data generator.
                EMSSecurityRecommendationsSeverityThresholds securityRecommendationsSeverityThresholds = new EMSSecurityRecommendationsSeverityThresholds();

                // When no policy exists, the default send day is kept, the thresholds stay unset,
                // a warning is logged, and null is later passed on as the policy to the AI
                // helpers, so they get no configured prompt.
                var policy = _userController.Value.GetSecurityCompliancePolicySettingsInternal();
                if (policy != null)
                {
                    sendReportToCustomerAtDayOfWeek = policy.SendReportToCustomerAtDayOfWeek;

                    securityRecommendationsSeverityThresholds.High =
                        policy?.RecommendationsSeverityHighThreshold;
                    securityRecommendationsSeverityThresholds.Medium = policy?.RecommendationsSeverityMediumThreshold;
                    securityRecommendationsSeverityThresholds.Low = policy?.RecommendationsSeverityLowThreshold;

                    _taskManager.WriteParameter(UserSettings.SECURITY_COMPLIANCE_POLICY_RECOMMENDATIONS_SEVERITY_HIGH_THRESHOLD,
                        policy?.RecommendationsSeverityHighThreshold);
                    _taskManager.WriteParameter(UserSettings.SECURITY_COMPLIANCE_POLICY_RECOMMENDATIONS_SEVERITY_MEDIUM_THRESHOLD,
                        policy?.RecommendationsSeverityMediumThreshold);
                    _taskManager.WriteParameter(UserSettings.SECURITY_COMPLIANCE_POLICY_RECOMMENDATIONS_SEVERITY_LOW_THRESHOLD,
                        policy?.RecommendationsSeverityLowThreshold);
                }
                else
                {
                    _taskManager.WriteWarning("Security Compliance Policy doesn't setup.");
                }

                // Read once per run. The admin reports use this flag directly, while the
                // per-organization reports also require the organization's package owner to have a
                // ConnectWise company id.
                var connectWiseIntegrationEnabled = _connectWisePolicy.Value.IsConnectWiseIntegrationEnabled();

                _taskManager.Write($"ConnectWise Integration Enabled: {connectWiseIntegrationEnabled}.");

                // Builds the list of per-organization data entries once. The admin section and the
                // customer loop both read this same list, so every report in one run reflects the
                // same snapshot.
                var emsComplianceReportData = _emsComplianceReportLogic.Value.GenerateReportData(
                    new EmsComplianceReportInputDataModel
                    {
                        PackageId = task.PackageId,
                        IncludeUsersMFAReport = includeMfaReport,
                        IncludeUsersMFAReportAllUsers = includeMfaReportAllUsers,
                        IncludeIntuneNotJoinedReport = includeIntuneNotJoinedReport,
                        IncludeIntuneNotCompliantReport = includeIntuneNotCompliantReport,
                        IncludeNotJoinedOfAzureAdReport = includeNotJoinedOfAzureAdReport,
                        IncludeEmsComplianceReport = includeEmsComplianceReport,
                        IncludeRiskyUsersReport = includeRiskyUsersReport,
                        GetRiskyDataStartWithinLastXDays = getRiskyDataStartWithinLastXDays,
                        IncludeSecurityRecommendationsReport = includeSecurityRecommendationsReport,
                        IncludeIncidentsReport = includeIncidentsReport,
                        BaselinePolicySyncEnabled = baselinePolicySyncEnabled,
                        SecurityRecommendationsSeverityThresholds = securityRecommendationsSeverityThresholds,
                        OrganizationId = organizationId,
                        IsCustomerLevelReport = isCustomerLevelReport
                    });

                // ---------- Generate report and send to admin ----------
                if (!string.IsNullOrWhiteSpace(emailAddressToNotify) && !isCustomerLevelReport)
                {
                    try
                    {
                        // The admin letter spans all organizations, so it carries no organization
                        // name.
                        var adminReportModel = new EmsComplianceReportLetter
                        {
                            User = packageOwner,
                            OrganizationName = string.Empty
                        };

                        // Collects every admin attachment, including the optional AI PDF, and is
                        // turned into an array only when the email is sent.
                        var attachments = new List<Attachment>();

                        if (includeMfaReport)
                        {
                            // Each admin file is uploaded before it is attached. If the generator
                            // returns null, both steps are skipped, but the summary count below is
                            // still computed and the section is still marked included.
                            var usersMfaReportData =
                                _emsComplianceReportLogic.Value.GenerateUsersMFAReportForAdmin(
                                    emsComplianceReportData);
                            if (usersMfaReportData != null)
                            {
                                await Reports.ReportBlobUploadHelper.TryUploadAsync(
                                    _reportBlobService.Value,
                                    packageOwner.UserId,
                                    usersMfaReportData,
                                    "ems-compliance",
                                    "ems-compliance-mfa");
                                _mailHelper.Value.AddExcelAttachment(attachments, UsersMfaReportName,
                                    usersMfaReportData);
                            }

                            adminReportModel.UsersMfaReportIncluded = true;
                            // Sums the non-compliant MFA user count across every organization. For
                            // example, organizations with 4, 0 and 3 give 7.
                            adminReportModel.NumberOfUsersWithNonCompliantMfa = emsComplianceReportData.Sum(x =>
                                x.UsersMFAReportData.NumberOfUsersWithNonCompliantMfa);
                        }

                        if (includeIntuneNotJoinedReport)
                        {
                            var devicesIntuneNotJoinedReportData =
                                _emsComplianceReportLogic.Value.GenerateDevicesReportForAdmin(
                                    emsComplianceReportData, DevicesReportParametersTask.NOT_JOINED_TO_INTUNE);
                            if (devicesIntuneNotJoinedReportData != null)
                            {
                                await Reports.ReportBlobUploadHelper.TryUploadAsync(
                                    _reportBlobService.Value,
                                    packageOwner.UserId,
                                    devicesIntuneNotJoinedReportData,
                                    "ems-compliance",
                                    "ems-compliance-devices-intune-not-joined");
                                _mailHelper.Value.AddExcelAttachment(attachments, DevicesIntuneNotJoinedReportName,
                                    devicesIntuneNotJoinedReportData);
                            }

                            adminReportModel.DevicesIntuneNotJoinedReportIncluded = true;
                            // Organizations with a null device list are skipped rather than
                            // counted as zero. For example, lists of 3, null and 2 devices give 5.
                            adminReportModel.NumberOfDevicesIntuneNotJoined = emsComplianceReportData
                                .Where(x => x.DevicesReportData.DevicesIntuneNotJoined != null)
                                .Select(x => x.DevicesReportData.DevicesIntuneNotJoined.Count).Sum();
                        }

                        if (includeIntuneNotCompliantReport)
                        {
                            var devicesIntuneNotCompliantReportData =
                                _emsComplianceReportLogic.Value.GenerateDevicesReportForAdmin(
                                    emsComplianceReportData, DevicesReportParametersTask.NOT_COMPLIANT_IN_INTUNE);
                            if (devicesIntuneNotCompliantReportData != null)
                            {
                                await Reports.ReportBlobUploadHelper.TryUploadAsync(
                                    _reportBlobService.Value,
                                    packageOwner.UserId,
                                    devicesIntuneNotCompliantReportData,
                                    "ems-compliance",
                                    "ems-compliance-devices-intune-not-compliant");
                                _mailHelper.Value.AddExcelAttachment(attachments, DevicesIntuneNotCompliantReportName,
                                    devicesIntuneNotCompliantReportData);
                            }

                            adminReportModel.DevicesIntuneNotComplainReportIncluded = true;
                            adminReportModel.NumberOfDevicesIntuneNotComplaint = emsComplianceReportData
                                .Where(x => x.DevicesReportData.DevicesIntuneNotCompliant != null)
                                .Select(x => x.DevicesReportData.DevicesIntuneNotCompliant.Count).Sum();
                        }

                        if (includeNotJoinedOfAzureAdReport)
                        {
                            var devicesNotJoinedOfAzureAdReportData =
                                _emsComplianceReportLogic.Value.GenerateDevicesReportForAdmin(
                                    emsComplianceReportData, DevicesReportParametersTask
                                        .NOT_JOINED_TO_AAD);
                            if (devicesNotJoinedOfAzureAdReportData != null)
                            {
                                await Reports.ReportBlobUploadHelper.TryUploadAsync(
                                    _reportBlobService.Value,
                                    packageOwner.UserId,
                                    devicesNotJoinedOfAzureAdReportData,
                                    "ems-compliance",
                                    "ems-compliance-devices-aad-not-joined");
                                _mailHelper.Value.AddExcelAttachment(attachments, DevicesNotJoinedOfAzureAdReportName,
                                    devicesNotJoinedOfAzureAdReportData);
                            }

                            adminReportModel.DevicesNotJoinedOfAzureAdReportIncluded = true;
                            adminReportModel.NumberOfDevicesNotJoinedOfAzureAd = emsComplianceReportData
                                .Where(x => x.DevicesReportData.DevicesNotJoinedOfAzureAd != null)
                                .Select(x => x.DevicesReportData.DevicesNotJoinedOfAzureAd.Count).Sum();
                        }

                        // When the compliance report is on, it also fills the Apple certificate
                        // counts, the incident totals, the recommendation totals and the Defender
                        // score averages for the admin letter.
                        if (includeEmsComplianceReport)
                        {
                            // true selects the admin form of the compliance workbook. The customer
                            // loop passes false for a single organization.
                            var emsComplianceReport =
                                _emsComplianceReportLogic.Value.GenerateEmsComplianceReport(
                                    emsComplianceReportData,
                                    true);
                            if (emsComplianceReport != null)
                            {
                                await Reports.ReportBlobUploadHelper.TryUploadAsync(
                                    _reportBlobService.Value,
                                    packageOwner.UserId,
                                    emsComplianceReport,
                                    "ems-compliance",
                                    "ems-compliance-report");
                                _mailHelper.Value.AddExcelAttachment(attachments, EmsComplianceReportName,
                                    emsComplianceReport);
                            }

                            adminReportModel.EmsComplianceReportIncluded = true;
                            // Counts organizations, not certificates, whose Apple push certificate
                            // is Expired. An organization with no additional data or no
                            // certificate is skipped.
                            adminReportModel.NumberOfIntuneAppleCertificatesExpired = emsComplianceReportData.Where(
                                x => x.EmsComplianceReportAdditionalData?.IntuneApplePushNotificationCertificate !=
                                     null &&
                                     x.EmsComplianceReportAdditionalData.IntuneApplePushNotificationCertificate
                                         .SecurityComplianceStatus ==
                                     SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum.Expired
                            ).Count();
                            adminReportModel.NumberOfIntuneAppleCertificatesExpiringSoon = emsComplianceReportData
                                .Where(x => x.EmsComplianceReportAdditionalData?.IntuneApplePushNotificationCertificate !=
                                            null &&
                                            x.EmsComplianceReportAdditionalData.IntuneApplePushNotificationCertificate
                                                .SecurityComplianceStatus ==
                                            SecurityComplianceAppleEnrollmentMDMPushCertificateStatusEnum
                                                .ExpiringSoon
                                ).Count();
                            adminReportModel.UnresolvedIncidentsCountIncluded = true;
                            // Each count is cast to long before summing, so the long overload of
                            // Sum is used for the total.
                            adminReportModel.NumberOfUnresolvedIncidents = emsComplianceReportData
                                .Where(x => x.IncidentsReportData?.UnresolvedIncidentsData != null)
                                .Select(x => (long)x.IncidentsReportData.UnresolvedIncidentsData.Count).Sum();
                            adminReportModel.SecurityRecommendationsCountIncluded = true;
                            // These totals use the unfiltered data. If the security
                            // recommendations report is also selected, its block below runs later
                            // and replaces them with totals from the admin-filtered data.
                            adminReportModel.NumberOfUnresolvedSecurityRecommendations = emsComplianceReportData
                                .Where(x => x.SecurityRecommendationsReportData != null)
                                .Sum(x => x.SecurityRecommendationsReportData.UnresolvedRecommendationsCount);
                            adminReportModel.NumberOfHighSeveritySecurityRecommendations = emsComplianceReportData
                                .Where(x => x.SecurityRecommendationsReportData != null)
                                .Sum(x => x.SecurityRecommendationsReportData.HighSeverityRecommendationsCount);
                            adminReportModel.NumberOfMediumSeveritySecurityRecommendations = emsComplianceReportData
                                .Where(x => x.SecurityRecommendationsReportData != null)
                                .Sum(x => x.SecurityRecommendationsReportData.MediumSeverityRecommendationsCount);
                            adminReportModel.NumberOfLowSeveritySecurityRecommendations = emsComplianceReportData
                                .Where(x => x.SecurityRecommendationsReportData != null)
                                .Sum(x => x.SecurityRecommendationsReportData.LowSeverityRecommendationsCount);
                            // Only organizations that have a Defender secure score take part in
                            // the averages, so one without a score does not pull the average down.
                            var defenderScores = emsComplianceReportData
                                .Where(x => x.EmsComplianceReportAdditionalData?.MicrosoftDefenderSecureScore != null)
                                .Select(x => x.EmsComplianceReportAdditionalData.MicrosoftDefenderSecureScore)
                                .ToList();
                            // Averaged across organizations and formatted with two decimals in the
                            // invariant culture, so the separator is always a dot. For example, 70
                            // and 81.5 give "75.75". With no scores the letter gets an empty
                            // string.
                            adminReportModel.MicrosoftDefenderSecureScoreAverage = defenderScores.Any()
                                ? defenderScores.Average(x => x.ScoreAverage)
                                    .ToString("F2", CultureInfo.InvariantCulture)
                                : string.Empty;
                            adminReportModel.MicrosoftDefenderIdentitySecureScoreAverage = defenderScores.Any()
                                ? defenderScores.Average(x => x.IdentityScoreAverage)
                                    .ToString("F2", CultureInfo.InvariantCulture)
                                : string.Empty;
                        }

                        if (includeRiskyUsersReport)
                        {
                            var riskyUsersReportData =
                                _emsComplianceReportLogic.Value.GenerateRiskyUsersReport(emsComplianceReportData);
                            if (riskyUsersReportData != null)
                            {
                                await Reports.ReportBlobUploadHelper.TryUploadAsync(
                                    _reportBlobService.Value,
                                    packageOwner.UserId,
                                    riskyUsersReportData,
                                    "ems-compliance",
                                    "ems-compliance-risky-users");
                                _mailHelper.Value.AddExcelAttachment(attachments, RiskyUsersReporName,
                                    riskyUsersReportData);
                            }
                        }

                        if (includeSecurityRecommendationsReport)
                        {
                            // The admin recommendations file and the counts below are both built
                            // from the admin-filtered subset, so the letter totals match the
                            // attached file rather than the raw data.
                            var securityRecommendationsReportFilteredData =
                                _emsComplianceReportLogic.Value.FilterSecurityReommendationsReportDataForAdmins(
                                    emsComplianceReportData);
                            var securityRecommendationsReportData = _emsComplianceReportLogic.Value
                                .GenerateSecurityRecommendationsReport(securityRecommendationsReportFilteredData,
                                    connectWiseIntegrationEnabled);
                            if (securityRecommendationsReportData != null)
                            {
                                await Reports.ReportBlobUploadHelper.TryUploadAsync(
                                    _reportBlobService.Value,
                                    packageOwner.UserId,
                                    securityRecommendationsReportData,
                                    "ems-compliance",
                                    "ems-compliance-security-recommendations");
                                _mailHelper.Value.AddExcelAttachment(attachments, SecurityRecommendationsReportName,
                                    securityRecommendationsReportData);
                            }

                            adminReportModel.SecurityRecommendationsCountIncluded = true;
                            // Overwrites any totals set by the compliance block above, because
                            // this block runs after it.
                            adminReportModel.NumberOfUnresolvedSecurityRecommendations =
                                securityRecommendationsReportFilteredData
                                    .Where(x => x.SecurityRecommendationsReportData != null)
                                    .Sum(x => x.SecurityRecommendationsReportData.UnresolvedRecommendationsCount);
                            adminReportModel.NumberOfHighSeveritySecurityRecommendations =
                                securityRecommendationsReportFilteredData
                                    .Where(x => x.SecurityRecommendationsReportData != null)
                                    .Sum(x => x.SecurityRecommendationsReportData.HighSeverityRecommendationsCount);
                            adminReportModel.NumberOfMediumSeveritySecurityRecommendations =
                                securityRecommendationsReportFilteredData
                                    .Where(x => x.SecurityRecommendationsReportData != null)
                                    .Sum(x => x.SecurityRecommendationsReportData.MediumSeverityRecommendationsCount);
                            adminReportModel.NumberOfLowSeveritySecurityRecommendations =
                                securityRecommendationsReportFilteredData
                                    .Where(x => x.SecurityRecommendationsReportData != null)
                                    .Sum(x => x.SecurityRecommendationsReportData.LowSeverityRecommendationsCount);
                        }

                        if (includeIncidentsReport)
                        {
                            // The same filter-then-count pattern as for recommendations: the
                            // unresolved incident total written here replaces the unfiltered total
                            // set in the compliance block.
                            var incidentsReportFilteredData =
                                _emsComplianceReportLogic.Value.FilterIncidentsReportDataForAdmins(
                                    emsComplianceReportData);
                            var incidentsReportData = _emsComplianceReportLogic.Value.GenerateIncidentsReport(
                                incidentsReportFilteredData,
                                connectWiseIntegrationEnabled);
                            if (incidentsReportData != null)
                            {
                                await Reports.ReportBlobUploadHelper.TryUploadAsync(
                                    _reportBlobService.Value,
                                    packageOwner.UserId,
                                    incidentsReportData,
                                    "ems-compliance",
                                    "ems-compliance-incidents");
                                _mailHelper.Value.AddExcelAttachment(attachments, IncidentsReportName,
                                    incidentsReportData);
                            }

                            adminReportModel.UnresolvedIncidentsCountIncluded = true;
                            adminReportModel.NumberOfUnresolvedIncidents = incidentsReportFilteredData
                                .Where(x => x.IncidentsReportData?.UnresolvedIncidentsData != null)
                                .Sum(x => (long)x.IncidentsReportData.UnresolvedIncidentsData.Count);
                        }

                        // The portfolio summary is appended after all the Excel attachments. It
                        // logs its own failures, so it never stops the admin email.
                        if (includeAiSecurityAnalysis)
                        {
                            await AddPortfolioSummary(attachments, packageOwner, emsComplianceReportData,
                                policy, includeMfaReport, includeIntuneNotJoinedReport,
                                includeIntuneNotCompliantReport, includeNotJoinedOfAzureAdReport,
                                includeEmsComplianceReport, includeRiskyUsersReport,
                                includeSecurityRecommendationsReport, includeIncidentsReport,
                                connectWiseIntegrationEnabled);
                        }

                        // Uses the admin template and passes false for sendToCustomer, so no
                        // notification group message follows the admin email.
                        await SendReport(packageOwner, emailAddressToNotify, adminReportModel, attachments.ToArray(),
                            true, false);
                    }
                    catch (Exception e)
                    {
                        // Failures in the admin section are logged and swallowed, so the
                        // per-organization loop below still runs.
                        _taskManager.WriteError(e, "Error on generation excel reports for admin.");
                    }
                }
                else
                {
                    // The AI summary can only travel in the admin email. When there is no notify
                    // address in admin mode, the skip is logged.
                    if (includeAiSecurityAnalysis && !isCustomerLevelReport)
                    {
                        _taskManager.WriteWarning(
                            "AI Security Portfolio Summary is selected, but the task has no email address to notify, so there is no report email to attach it to. Skipped.");
                    }
                }

                // ---------- Generate report and send to customer ----------

                foreach (var reportData in emsComplianceReportData)
                {
                    // Each organization is handled in its own try, so a failure is logged with
                    // that organization's id and the loop moves on to the next one.
                    try
                    {
                        bool sendReportToCustomer;
                        bool sendReportToOfficer;

                        if (isCustomerLevelReport)
                        {
                            sendReportToCustomer = true;
                            sendReportToOfficer = false;

                            // In customer-level mode the task's notify address overwrites the
                            // organization's customer address on the shared data entry. The later
                            // SendReport call reads that field, so the report goes to the task's
                            // address.
                            reportData.AzureSecuritySettings.EmsSettingsSendReportToCustomer = emailAddressToNotify;
                        }
                        else
                        {
                            sendReportToCustomer = false;
                            sendReportToOfficer = false;

                            // Outside customer-level mode, a recipient is used only when its
                            // enabled flag is set and its address is not blank. An enabled flag
                            // with an empty address sends nothing.
                            if (reportData.AzureSecuritySettings.EmsSettingsSendReportToCustomerEnabled &&
                                !string.IsNullOrWhiteSpace(reportData.AzureSecuritySettings
                                    .EmsSettingsSendReportToCustomer))
                            {
                                sendReportToCustomer = true;
                            }

                            if (reportData.AzureSecuritySettings.EmsSettingsSendReportToOfficerEnabled &&
                                !string.IsNullOrWhiteSpace(reportData.AzureSecuritySettings
                                    .EmsSettingsSendReportToOfficer))
                            {
                                sendReportToOfficer = true;
                            }
                        }

                        // Organizations with no recipient are skipped before any Excel file is
                        // generated for them.
                        if (!sendReportToCustomer && !sendReportToOfficer)
                        {
                            continue;
                        }

                        // Customer and officer each get their own list. The AI analysis is added
                        // only to the customer list, so it never reaches the officer.
                        var customerAttachments = new List<Attachment>();
                        var officerAttachments = new List<Attachment>();

                        // One letter model is shared by the customer and officer emails of this
                        // organization, so both show the same counts.
                        var reportModel = new EmsComplianceReportLetterCustomerLevel
                        {
                            User = reportData.PackageOwner,
                            OrganizationName = _organizationController.Value.GetOrganizationDisplayNameForReports(reportData.Organization.Id)
                        };
                        
                        if (includeMfaReport)
                        {
                            // The per-organization files are attached but, unlike the admin files,
                            // they are not uploaded to blob storage.
                            byte[] usersMfaReportData =
                                _emsComplianceReportLogic.Value.GenerateUsersMFAReportForCustomer(
                                    reportData.Organization, reportData.UsersMFAReportData.UsersData);
                            if (usersMfaReportData != null)
                            {
                                _mailHelper.Value.AddExcelAttachment(customerAttachments, UsersMfaReportName,
                                    usersMfaReportData);
                                _mailHelper.Value.AddExcelAttachment(officerAttachments, UsersMfaReportName,
                                    usersMfaReportData);
                            }

                            reportModel.UsersMfaReportIncluded = true;
                            reportModel.NumberOfUsersWithNonCompliantMfa =
                                reportData.UsersMFAReportData.NumberOfUsersWithNonCompliantMfa;
                        }

                        if (includeIntuneNotJoinedReport)
                        {
                            byte[] devicesIntuneNotJoinedReportData =
                                _emsComplianceReportLogic.Value.GenerateDevicesReportForCustomer(
                                    reportData.DevicesReportData.DevicesIntuneNotJoined, DevicesReportParametersTask
                                        .NOT_JOINED_TO_INTUNE);
                            if (devicesIntuneNotJoinedReportData != null)
                            {
                                _mailHelper.Value.AddExcelAttachment(customerAttachments, DevicesIntuneNotJoinedReportName,
                                    devicesIntuneNotJoinedReportData);
                                _mailHelper.Value.AddExcelAttachment(officerAttachments, DevicesIntuneNotJoinedReportName,
                                    devicesIntuneNotJoinedReportData);
                            }

                            reportModel.DevicesIntuneNotJoinedReportIncluded = true;
                            // A null device list counts as zero, so the letter still shows a
                            // number.
                            reportModel.NumberOfDevicesIntuneNotJoined =
                                reportData.DevicesReportData.DevicesIntuneNotJoined?.Count() ?? 0;
                        }

                        if (includeIntuneNotCompliantReport)
                        {
                            byte[] devicesIntuneNotCompliantReportData =
                                _emsComplianceReportLogic.Value.GenerateDevicesReportForCustomer(
                                    reportData.DevicesReportData.DevicesIntuneNotCompliant, DevicesReportParametersTask
                                        .NOT_COMPLIANT_IN_INTUNE);
                            if (devicesIntuneNotCompliantReportData != null)
                            {
                                _mailHelper.Value.AddExcelAttachment(customerAttachments,
                                    DevicesIntuneNotCompliantReportName, devicesIntuneNotCompliantReportData);
                                _mailHelper.Value.AddExcelAttachment(officerAttachments,
                                    DevicesIntuneNotCompliantReportName, devicesIntuneNotCompliantReportData);
                            }

                            reportModel.DevicesIntuneNotComplainReportIncluded = true;
                            reportModel.NumberOfDevicesIntuneNotComplaint =
                                reportData.DevicesReportData.DevicesIntuneNotCompliant?.Count() ?? 0;
                        }

                        if (includeNotJoinedOfAzureAdReport)
                        {
                            byte[] devicesNotJoinedOfAzureAdReportData =
                                _emsComplianceReportLogic.Value.GenerateDevicesReportForCustomer(
                                    reportData.DevicesReportData.DevicesNotJoinedOfAzureAd, DevicesReportParametersTask
                                        .NOT_JOINED_TO_AAD);
                            if (devicesNotJoinedOfAzureAdReportData != null)
                            {
                                _mailHelper.Value.AddExcelAttachment(customerAttachments,
                                    DevicesNotJoinedOfAzureAdReportName, devicesNotJoinedOfAzureAdReportData);
                                _mailHelper.Value.AddExcelAttachment(officerAttachments,
                                    DevicesNotJoinedOfAzureAdReportName, devicesNotJoinedOfAzureAdReportData);
                            }

                            reportModel.DevicesNotJoinedOfAzureAdReportIncluded = true;
                            reportModel.NumberOfDevicesNotJoinedOfAzureAd =
                                reportData.DevicesReportData.DevicesNotJoinedOfAzureAd?.Count() ?? 0;
                        }

                        if (includeEmsComplianceReport)
                        {
                            // Wraps the one organization in a list and passes false to get the
                            // customer form of the workbook.
                            byte[] emsCompliantReportData =
                                _emsComplianceReportLogic.Value.GenerateEmsComplianceReport(
                                    new List<EmsComplianceReportData> { reportData }, false);
                            if (emsCompliantReportData != null)
                            {
                                _mailHelper.Value.AddExcelAttachment(customerAttachments, EmsComplianceReportName,
                                    emsCompliantReportData);
                                _mailHelper.Value.AddExcelAttachment(officerAttachments, EmsComplianceReportName,
                                    emsCompliantReportData);
                            }

                            reportModel.EmsComplianceReportIncluded = true;
                            reportModel.UnresolvedIncidentsCountIncluded = true;
                            // A missing incidents block or list gives 0. The recommendation counts
                            // below default to 0 the same way.
                            reportModel.NumberOfUnresolvedIncidents =
                                reportData.IncidentsReportData?.UnresolvedIncidentsData?.Count ?? 0;
                            reportModel.SecurityRecommendationsCountIncluded = true;
                            reportModel.NumberOfUnresolvedSecurityRecommendations =
                                reportData.SecurityRecommendationsReportData?.UnresolvedRecommendationsCount ?? 0;
                            reportModel.NumberOfHighSeveritySecurityRecommendations =
                                reportData.SecurityRecommendationsReportData?.HighSeverityRecommendationsCount ?? 0;
                            reportModel.NumberOfMediumSeveritySecurityRecommendations =
                                reportData.SecurityRecommendationsReportData?.MediumSeverityRecommendationsCount ?? 0;
                            reportModel.NumberOfLowSeveritySecurityRecommendations =
                                reportData.SecurityRecommendationsReportData?.LowSeverityRecommendationsCount ?? 0;
                            // A missing score gives an empty string rather than "0.00". A present
                            // score is formatted like the admin average, with two decimals and a
                            // dot separator.
                            reportModel.MicrosoftDefenderSecureScoreAverage =
                                reportData.EmsComplianceReportAdditionalData?.MicrosoftDefenderSecureScore
                                    ?.ScoreAverage.ToString("F2", CultureInfo.InvariantCulture) ?? string.Empty;
                            reportModel.MicrosoftDefenderIdentitySecureScoreAverage =
                                reportData.EmsComplianceReportAdditionalData?.MicrosoftDefenderSecureScore
                                    ?.IdentityScoreAverage.ToString("F2", CultureInfo.InvariantCulture) ?? string.Empty;
                        }

                        if (includeRiskyUsersReport)
                        {
                            byte[] riskyUsersReportData =
                                _emsComplianceReportLogic.Value.GenerateRiskyUsersReport(
                                    new List<EmsComplianceReportData>
                                    {
                                        reportData
                                    });
                            if (riskyUsersReportData != null)
                            {
                                _mailHelper.Value.AddExcelAttachment(customerAttachments, RiskyUsersReporName,
                                    riskyUsersReportData);
                                _mailHelper.Value.AddExcelAttachment(officerAttachments, RiskyUsersReporName,
                                    riskyUsersReportData);
                            }
                        }

                        if (includeSecurityRecommendationsReport)
                        {
                            // ConnectWise columns are included for this organization only when the
                            // integration is enabled and its own package owner has a non-blank
                            // ConnectWise company id.
                            bool connectWiseAdditionalFieldsExists = connectWiseIntegrationEnabled &&
                                                                    reportData.PackageOwner != null &&
                                                                    !string.IsNullOrWhiteSpace(reportData.PackageOwner
                                                                        .ConnectWiseCompanyId);
                            byte[] securityRecommendationsReportData = _emsComplianceReportLogic.Value
                                .GenerateSecurityRecommendationsReport(new List<EmsComplianceReportData>
                                    {
                                        reportData
                                    },
                                    connectWiseAdditionalFieldsExists);
                            if (securityRecommendationsReportData != null)
                            {
                                _mailHelper.Value.AddExcelAttachment(customerAttachments,
                                    SecurityRecommendationsReportName, securityRecommendationsReportData);
                                _mailHelper.Value.AddExcelAttachment(officerAttachments,
                                    SecurityRecommendationsReportName, securityRecommendationsReportData);
                            }

                            // Writes the same per-organization values the compliance block may
                            // have set, so the order of the two blocks does not change the result
                            // here.
                            reportModel.SecurityRecommendationsCountIncluded = true;
                            reportModel.NumberOfUnresolvedSecurityRecommendations =
                                reportData.SecurityRecommendationsReportData?.UnresolvedRecommendationsCount ?? 0;
                            reportModel.NumberOfHighSeveritySecurityRecommendations =
                                reportData.SecurityRecommendationsReportData?.HighSeverityRecommendationsCount ?? 0;
                            reportModel.NumberOfMediumSeveritySecurityRecommendations =
                                reportData.SecurityRecommendationsReportData?.MediumSeverityRecommendationsCount ?? 0;
                            reportModel.NumberOfLowSeveritySecurityRecommendations =
                                reportData.SecurityRecommendationsReportData?.LowSeverityRecommendationsCount ?? 0;
                        }

                        if (includeIncidentsReport)
                        {
                            bool connectWiseAdditionalFieldsExists = connectWiseIntegrationEnabled &&
                                                                    reportData.PackageOwner != null &&
                                                                    !string.IsNullOrWhiteSpace(reportData.PackageOwner
                                                                        .ConnectWiseCompanyId);
                            byte[] incidentsReportData = _emsComplianceReportLogic.Value.GenerateIncidentsReport(
                                new List<EmsComplianceReportData>
                                {
                                    reportData
                                }, connectWiseAdditionalFieldsExists);
                            if (incidentsReportData != null)
                            {
                                _mailHelper.Value.AddExcelAttachment(customerAttachments, IncidentsReportName,
                                    incidentsReportData);
                                _mailHelper.Value.AddExcelAttachment(officerAttachments, IncidentsReportName,
                                    incidentsReportData);
                            }

                            reportModel.UnresolvedIncidentsCountIncluded = true;
                            reportModel.NumberOfUnresolvedIncidents =
                                reportData.IncidentsReportData?.UnresolvedIncidentsData?.Count ?? 0;
                        }

                        // The per-organization AI analysis runs only in customer-level mode. In
                        // admin mode the portfolio summary covers the AI part instead.
                        if (includeAiSecurityAnalysis && isCustomerLevelReport)
                        {
                            await AddCustomerPostureAnalysis(customerAttachments, packageOwner, reportData,
                                reportModel.OrganizationName, policy, includeMfaReport, includeIntuneNotJoinedReport,
                                includeIntuneNotCompliantReport, includeNotJoinedOfAzureAdReport,
                                includeEmsComplianceReport, includeRiskyUsersReport,
                                includeSecurityRecommendationsReport, includeIncidentsReport,
                                connectWiseIntegrationEnabled);
                        }

                        if (sendReportToCustomer)
                        {
                            // A recurring schedule mails the customer only on the organization's
                            // own send day, falling back to the policy day when that is unset. For
                            // example, a day of 1 sends only when the run falls on a Monday.
                            // One-time schedules send on every run.
                            if (schedule.ScheduleType != ScheduleType.OneTime)
                            {
                                if (reportData.AzureSecuritySettings.EmsSettingsSendReportToCustomerAtDayOfWeek
                                        .GetValueOrDefault(
                                            sendReportToCustomerAtDayOfWeek) == currentDayOfWeek)
                                {
                                    // Passing the schedule id lets SendReport also send the
                                    // notification group message after the customer email.
                                    await SendReport(packageOwner, reportData.AzureSecuritySettings.EmsSettingsSendReportToCustomer,
                                        reportModel,
                                        customerAttachments.ToArray(), false, true, schedule?.ScheduleId ?? 0);
                                }
                            }
                            else
                            {
                                await SendReport(packageOwner, reportData.AzureSecuritySettings.EmsSettingsSendReportToCustomer,
                                    reportModel,
                                    customerAttachments.ToArray(), false, true, schedule?.ScheduleId ?? 0);
                            }
                        }

                        // Officer emails ignore the send day and the schedule type, go out on
                        // every run, and trigger no notification group message.
                        if (sendReportToOfficer)
                        {
                            await SendReport(packageOwner, reportData.AzureSecuritySettings.EmsSettingsSendReportToOfficer,
                                reportModel,
                                officerAttachments.ToArray(), false, false);
                        }
                    }
                    catch (Exception e)
                    {
                        // Reads Organization.Id again for the log. If that value is itself
                        // missing, this line throws out of the loop into the outer catch.
                        _taskManager.WriteError(e,
                            $"Error on generation excel reports for customers. Org id:{reportData.Organization.Id}");
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the scheduler sees it. The finally block still runs
                // first.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure is logged and swallowed, so the task ends normally after the
                // finally block.
                _taskManager.WriteError(e);
            }
        }
        finally
        {
            // Runs after success, failure or cancellation alike.
            _taskManager.Write("End SecurityComplianceReportTask");

            if (removeScheduleAfterExecution)
            {
                // The schedule is deleted even when the run failed or was cancelled, as long as
                // the flag was read before that happened.
                _dataProvider.DeleteSchedule(1, _taskManager.TopTask.ScheduleId);
            }
        }
    }

    // Generates the AI security posture analysis of one organization and attaches it to its per-customer report.
    // Any failure is logged but never breaks the report.
    private async Task AddCustomerPostureAnalysis(List<Attachment> customerAttachments, UserInfo admin,
        EmsComplianceReportData r, string organizationDisplayName,
        TalleRex.EnterpriseServer.Base.Azure.SecurityCompliancePolicySettingsModel policy,
        bool includeMfaReport, bool includeIntuneNotJoinedReport,
        bool includeIntuneNotCompliantReport, bool includeNotJoinedOfAzureAdReport,
        bool includeEmsComplianceReport, bool includeRiskyUsersReport,
        bool includeSecurityRecommendationsReport, bool includeIncidentsReport, bool connectWiseIntegrationEnabled)
    {
        // The log line is written before the try, so the attempt is recorded even when analysis
        // generation fails.
        _taskManager.Write(
            $"AI Security Posture Analysis selected for organization '{organizationDisplayName}' (id {r.Organization.Id}).");
        try
        {
            // Uses the same ConnectWise rule as the per-organization Excel reports, so the AI
            // input has the same columns as the attached files.
            bool connectWiseAdditionalFieldsExists = connectWiseIntegrationEnabled
                                                     && r.PackageOwner != null
                                                     && !string.IsNullOrWhiteSpace(r.PackageOwner
                                                         .ConnectWiseCompanyId);
            // Passes a one-element list with forAdmin false, which meets BuildComplianceFiles'
            // need for exactly one organization in customer mode.
            var files = BuildComplianceFiles(new List<EmsComplianceReportData> { r }, false, includeMfaReport,
                includeIntuneNotJoinedReport, includeIntuneNotCompliantReport, includeNotJoinedOfAzureAdReport,
                includeEmsComplianceReport, includeRiskyUsersReport, includeSecurityRecommendationsReport,
                includeIncidentsReport, connectWiseAdditionalFieldsExists);
            // Falls back to the organization's own name when the display name is blank. The
            // identifiers include the package owner's user name, since only one organization is
            // involved.
            var pdf = await _securityPostureAnalysisService.Value.GenerateAsync(new EmsComplianceReport.AiSecurityAnalysis.SecurityPostureAnalysisRequest
            {
                IsCustomerLevel = true,
                ReportOwnerUserId = admin.UserId,
                CustomerName =
                    string.IsNullOrWhiteSpace(organizationDisplayName)
                        ? r.Organization.Name
                        : organizationDisplayName,
                CustomerIdentifiers = OrganizationIdentifiers(r, organizationDisplayName, true),
                ComplianceFiles = files,
                ConfiguredPrompt = policy?.AiCustomerPostureAnalysisPrompt
            });

            // Adds the PDF only to the customer list passed in. A null result just logs a warning.
            AttachAnalysis(customerAttachments, pdf, "customer report email");
        }
        catch (Exception e)
        {
            // The organization id is passed as a format argument for the message placeholder, and
            // the report is still sent without the PDF.
            _taskManager.WriteError(e,
                "AI Security Posture Analysis failed for organization {0}. The report is sent without it.",
                new[] { r.Organization.Id.ToString() });
        }
    }

    // Generates the AI portfolio summary across all organizations in the report
    // and attaches it to the admin Security Compliance report email.
    // Any failure is logged but never breaks the report.
    private async Task AddPortfolioSummary(List<Attachment> adminAttachments, UserInfo admin,
        List<EmsComplianceReportData> reportData,
        TalleRex.EnterpriseServer.Base.Azure.SecurityCompliancePolicySettingsModel policy,
        bool includeMfaReport, bool includeIntuneNotJoinedReport,
        bool includeIntuneNotCompliantReport, bool includeNotJoinedOfAzureAdReport,
        bool includeEmsComplianceReport, bool includeRiskyUsersReport,
        bool includeSecurityRecommendationsReport, bool includeIncidentsReport,
        bool connectWiseIntegrationEnabled)
    {
        // The log line is written before the try, so the attempt is recorded even when summary
        // generation fails.
        _taskManager.Write("AI Security Portfolio Summary selected.");
        try
        {
            // organizations marked 'Exclude from the portfolio summary' (EmsSettingsExcludeFromGlobalAiSummary) do not take part in the summary:
            // their compliance data is not included in the files handed to the AI
            var excludedFromSummary =
                reportData.Where(r => r.AzureSecuritySettings?.EmsSettingsExcludeFromGlobalAiSummary == true).ToList();
            // Organizations whose settings are null count as included, because only an explicit
            // true excludes them.
            var summaryData = reportData.Except(excludedFromSummary).ToList();

            // Looks up each display name once and keys it by the data entry. If the same entry
            // appears twice, ToDictionary throws, and the catch logs that as a summary failure.
            var displayNames = reportData.ToDictionary(r => r,
                r => _organizationController.Value.GetOrganizationDisplayNameForReports(r.Organization.Id));

            if (excludedFromSummary.Count > 0)
            {
                _taskManager.Write("AI Security Portfolio Summary: excluded organizations: " +
                                   string.Join(", ",
                                       excludedFromSummary.Select(r =>
                                           $"'{displayNames[r]}' (id {r.Organization.Id})")) + ".");
            }

            // If every organization is excluded, nothing is sent to the AI service, and the admin
            // email goes out without a PDF.
            if (summaryData.Count == 0)
            {
                _taskManager.WriteWarning(
                    "AI Security Portfolio Summary not generated: every organization in the report is excluded from it.");
                return;
            }

            // User names of the owners behind included organizations, compared without regard to
            // case. They decide which owner names may be listed as excluded.
            var includedOwners = new HashSet<string>(
                summaryData.Select(r => r.PackageOwner?.Username).Where(u => !string.IsNullOrWhiteSpace(u)),
                StringComparer.OrdinalIgnoreCase);
            // identifiers of organizations excluded from the portfolio summary
            var excludedIdentifiers = excludedFromSummary
                .SelectMany(r =>
                    OrganizationIdentifiers(r, displayNames[r],
                        r.PackageOwner != null && !includedOwners.Contains(r.PackageOwner.Username ?? string.Empty)))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
            // Builds the admin-form files from the included organizations only, with ConnectWise
            // columns driven by the global flag alone.
            var files = BuildComplianceFiles(summaryData, true, includeMfaReport, includeIntuneNotJoinedReport,
                includeIntuneNotCompliantReport, includeNotJoinedOfAzureAdReport, includeEmsComplianceReport,
                includeRiskyUsersReport, includeSecurityRecommendationsReport, includeIncidentsReport,
                connectWiseIntegrationEnabled);
            var pdf = await _securityPostureAnalysisService.Value.GenerateAsync(new EmsComplianceReport.AiSecurityAnalysis.SecurityPostureAnalysisRequest
            {
                IsCustomerLevel = false,
                ReportOwnerUserId = admin.UserId,
                PortfolioCustomerNames = summaryData.Select(r => displayNames[r]).ToList(),
                ExcludedIdentifiers = excludedIdentifiers,
                ComplianceFiles = files,
                ConfiguredPrompt = policy?.AiGlobalPortfolioSummaryPrompt
            });

            // The PDF goes onto the admin attachment list that the caller sends afterwards.
            AttachAnalysis(adminAttachments, pdf, "Security Compliance report email");
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "AI Security Portfolio Summary failed. The report is sent without it.");
        }
    }

    // Attaches the AI PDF to the given email and notes the action in the task log.
    private void AttachAnalysis(List<Attachment> attachments,
        EmsComplianceReport.AiSecurityAnalysis.SecurityPostureAnalysisPdf pdf, string emailName)
    {
        // A null PDF from the service is not an error. It is logged as a warning and nothing is
        // attached.
        if (pdf == null)
        {
            _taskManager.WriteWarning("No AI PDF to attach to the " + emailName + ".");
            return;
        }

        try
        {
            // Attachment failures are caught here, so a bad PDF never stops the email it was meant
            // for.
            _mailHelper.Value.AddPdfAttachment(attachments, pdf.FileName, pdf.Content);
            _taskManager.Write($"AI PDF '{pdf.FileName}' attached to the {emailName}.");
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "Attaching the AI PDF '{0}' to the {1} failed.", new[] { pdf.FileName, emailName });
        }
    }

    // Distinct, non-empty organization identifiers (display name, service provider name, OrganizationId and -
    // where allowed - the package owner user name). The package owner is reseller-level: include it only when
    // no included organization uses the same package owner.
    private static List<string> OrganizationIdentifiers(EmsComplianceReportData r, string displayName,
        bool includePackageOwner)
    {
        // Blank values are dropped, the rest are trimmed, and duplicates are removed without
        // regard to case, keeping the first. For example, display name "North Office", name "north
        // office " and id "north01" without the owner give ["North Office", "north01"].
        return new[]
            {
                displayName,
                r.Organization?.Name,
                r.Organization?.OrganizationId,
                includePackageOwner ? r.PackageOwner?.Username : null
            }
            .Where(v => !string.IsNullOrWhiteSpace(v))
            .Select(v => v.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    // Builds the compliance report files for the AI security posture analysis. In admin mode every generator
    // runs at all-organization scope (the whole estate); in customer mode the files cover the single organization.
    private List<EmsComplianceReport.AiSecurityAnalysis.ReportFileContent> BuildComplianceFiles(
        List<EmsComplianceReportData> data, bool forAdmin,
        bool includeMfaReport, bool includeIntuneNotJoinedReport,
        bool includeIntuneNotCompliantReport, bool includeNotJoinedOfAzureAdReport,
        bool includeEmsComplianceReport, bool includeRiskyUsersReport,
        bool includeSecurityRecommendationsReport, bool includeIncidentsReport, bool includeConnectWiseColumns)
    {
        // In customer mode the generators need exactly one organization in data, which the only
        // customer-mode caller supplies.
        IEmsComplianceReportLogic logic = _emsComplianceReportLogic.Value;
        var files = new List<EmsComplianceReport.AiSecurityAnalysis.ReportFileContent>();
        // Null when data does not hold exactly one entry. Only the customer-mode branches use it.
        EmsComplianceReportData single = data.Count == 1 ? data[0] : null;

        // Skips null or empty outputs, so a report that produced nothing is left out of the AI
        // input instead of being sent as an empty file.
        void Add(string name, byte[] content)
        {
            if (content != null && content.Length > 0)
            {
                files.Add(new EmsComplianceReport.AiSecurityAnalysis.ReportFileContent(name, content));
            }
        }

        // Each flag mirrors an Excel report the email itself includes, so the AI analysis sees the
        // same set of reports the recipient gets.
        if (includeMfaReport)
        {
            Add(UsersMfaReportName, forAdmin
                ? logic.GenerateUsersMFAReportForAdmin(data)
                : logic.GenerateUsersMFAReportForCustomer(single.Organization, single.UsersMFAReportData.UsersData));
        }

        if (includeIntuneNotJoinedReport)
        {
            Add(DevicesIntuneNotJoinedReportName, forAdmin
                ? logic.GenerateDevicesReportForAdmin(data, DevicesReportParametersTask.NOT_JOINED_TO_INTUNE)
                : logic.GenerateDevicesReportForCustomer(single.DevicesReportData.DevicesIntuneNotJoined,
                    DevicesReportParametersTask.NOT_JOINED_TO_INTUNE));
        }

        if (includeIntuneNotCompliantReport)
        {
            Add(DevicesIntuneNotCompliantReportName, forAdmin
                ? logic.GenerateDevicesReportForAdmin(data, DevicesReportParametersTask.NOT_COMPLIANT_IN_INTUNE)
                : logic.GenerateDevicesReportForCustomer(single.DevicesReportData.DevicesIntuneNotCompliant,
                    DevicesReportParametersTask.NOT_COMPLIANT_IN_INTUNE));
        }

        if (includeNotJoinedOfAzureAdReport)
        {
            Add(DevicesNotJoinedOfAzureAdReportName, forAdmin
                ? logic.GenerateDevicesReportForAdmin(data,
                    DevicesReportParametersTask.NOT_JOINED_TO_AAD)
                : logic.GenerateDevicesReportForCustomer(single.DevicesReportData.DevicesNotJoinedOfAzureAd,
                    DevicesReportParametersTask.NOT_JOINED_TO_AAD));
        }

        if (includeEmsComplianceReport)
        {
            // forAdmin doubles as the workbook's admin switch, matching the true and false passed
            // in the two email paths.
            Add(EmsComplianceReportName, logic.GenerateEmsComplianceReport(data, forAdmin));
        }

        if (includeRiskyUsersReport)
        {
            // The risky users generator takes the list as it is in both modes, so it gets every
            // organization in admin mode and one in customer mode.
            Add(RiskyUsersReporName, logic.GenerateRiskyUsersReport(data));
        }

        if (includeSecurityRecommendationsReport)
        {
            // In admin mode the recommendation data is filtered for admins before the report is
            // built, the same way as in the admin email. Customer mode uses the data unfiltered.
            Add(SecurityRecommendationsReportName, logic.GenerateSecurityRecommendationsReport(
                forAdmin ? logic.FilterSecurityReommendationsReportDataForAdmins(data) : data,
                includeConnectWiseColumns));
        }

        if (includeIncidentsReport)
        {
            // Incidents follow the same admin-filter rule as recommendations.
            Add(IncidentsReportName, logic.GenerateIncidentsReport(
                forAdmin ? logic.FilterIncidentsReportDataForAdmins(data) : data,
                includeConnectWiseColumns));
        }

        return files;
    }

    /// <summary>
    /// Sends one report email from the given user's template and, for a customer send on a known
    /// schedule, also notifies the schedule's notification group. Errors are logged, never thrown,
    /// so the caller's loop continues.
    /// </summary>
    private async Task SendReport(UserInfo user, string email, EmsComplianceReportLetterBase model,
        Attachment[] attachments, bool isAdminTemplate, bool sendToCustomer, int scheduleId = 0)
    {
        try
        {
            // The template is chosen by audience: the admin letter name or the customer-level
            // letter name. Officer emails use the customer-level template too.
            MailTemplateItem template =
                _userController.Value.GetMailTemplate(user.UserId,
                    isAdminTemplate ? "EmsComplianceReportLetter" : "EmsComplianceReportLetterCustomerLevel");

            string from = template.From;
            string cc = template.CC;
            global::System.Net.Mail.MailPriority priority = template.Priority;
            string subject = template.Subject;
            // The user's HtmlMail setting decides both which template body is used and the HTML
            // flag passed when sending.
            string body = user.HtmlMail ? template.HtmlBody : template.TextBody;

            // The letter model's values become template variables, and the same table fills both
            // the body and the subject.
            TemplateHashtable table = model.GetTemplateHashtable(_userController.Value, _organizationController.Value);
            string bodyText = _packageController.Value.EvaluateTemplate(body, table);
            subject = _packageController.Value.EvaluateTemplate(subject, table);

            // Semicolons in the address string become commas, so a list such as "one;two" is
            // passed as "one,two".
            _mailHelper.Value.SendMessage(from,
                email.Replace(";", ","), cc, subject, bodyText,
                _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority,
                user.HtmlMail, attachments, template.AipLabelId);

            // Only customer sends that carry a positive schedule id reach the notification group.
            // The group message gets the same subject and body but an empty attachment list, so no
            // report files go with it.
            if (sendToCustomer && scheduleId > 0)
            {
                await SendNotificationGroupMessage(scheduleId, from, cc, subject, bodyText, priority,
                    user.HtmlMail, new List<Attachment>(), template.AipLabelId, manualEmails: email);
            }
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "Error on sending report.");
        }
    }

    private async Task SendNotificationGroupMessage(int scheduleId, string from, string cc, string subject, string body,
        global::System.Net.Mail.MailPriority priority, bool isHtml,
        List<Attachment> attachments, string aipLabelId, string manualEmails = null)
    {
        try
        {
            // A blank address string becomes null. Otherwise the string is split into separate
            // recipients.
            var emails = string.IsNullOrWhiteSpace(manualEmails)
                ? null
                : ReportEmailHelper.SplitRecipients(manualEmails);

            // The empty strings are passed for two parameters that this task leaves unset, and the
            // attachment list is turned into an array at the call.
            await _notificationGroupProcessor.Value.SendMessage(scheduleId, from, cc, string.Empty, subject,
                body, string.Empty, priority,
                isHtml, attachments.ToArray(), aipLabelId, emails);
        }
        catch (Exception)
        {
            // Only a warning is logged, and the exception details are dropped, so a failed group
            // notification never affects the report email already sent.
            _taskManager.WriteWarning("Error sending notification group message");
        }
    }
}
