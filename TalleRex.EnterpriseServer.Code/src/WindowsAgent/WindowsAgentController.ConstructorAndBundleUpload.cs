using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Base.Extensions;
using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Cryptography;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.IpBanApi;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;
using TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Reports;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Auth;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.Providers.Base.Exceptions;
using Newtonsoft.Json;
using NodaTime;


namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public WindowsAgentController(SecurityContext securityContext,
            Defer<IWindowsAgentService> windowsAgentService, Defer<IAzureIoTController> azureIoTController,
            Defer<IUserController> userController, Defer<IPackageController> packageController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IMailHelper> mailHelper,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<ISchedulerController> schedulerController, Defer<IAzureSubscriptionsController> azureSubscriptionsController,
            Defer<IOrganizationController> organizationController, Defer<IFilesController> filesController,
            Defer<ISystemController> systemController, ITaskManager taskManager,
            Defer<IServerController> serverController, Defer<IDevicesLocalUsersReportLogic> devicesLocalUsersReportLogic,
            Defer<IBackgroundController> backgroundController, IDbContextFactory dbContextFactory,
            IDataProvider dataProvider, WindowsAgentDataProvider windowsAgentDataProvider, AzureIoTHub azureIoTHub,
            IClock clock, ICryptoController cryptoController, Defer<IIpBanService> ipBanService, Defer<IAuthController> authController,
            IReportBlobService reportBlobService, Defer<IDeviceStatsService> deviceStatsService,
            Defer<IConnectWiseController> connectWiseController, IBackupReportAiSummaryService backupReportAiSummaryService,
            Defer<IDeviceDiagnosticBundleService> deviceDiagnosticBundleService,
            Defer<IDeviceDiagnosticAnalysisService> deviceDiagnosticAnalysisService,
            Defer<IDeviceAutoDeepDiveService> deviceAutoDeepDiveService,
            Defer<IDeviceDiagnosisTicketService> deviceDiagnosisTicketService,
            Defer<IDiagnosticBundlePublicLinkService> diagnosticBundlePublicLinkService)
        {
            _securityContext = securityContext;
            _windowsAgentService = windowsAgentService;
            _azureIoTController = azureIoTController;
            _userController = userController;
            _packageController = packageController;
            _exchangeServerController = exchangeServerController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _schedulerController = schedulerController;
            _azureSubscriptionsController = azureSubscriptionsController;
            _organizationController = organizationController;
            _filesController = filesController;
            _systemController = systemController;
            _taskManager = taskManager;
            _mailHelper = mailHelper;
            _serverController = serverController;
            _devicesLocalUsersReportLogic = devicesLocalUsersReportLogic;
            _backgroundController = backgroundController;
            _dbContextFactory = dbContextFactory;
            _dataProvider = dataProvider;
            _windowsAgentDataProvider = windowsAgentDataProvider;
            _azureIoTHub = azureIoTHub;
            _clock = clock;
            _cryptoController = cryptoController;
            _ipBanService = ipBanService;
            _authController = authController;
            _reportBlobService = reportBlobService;
            _deviceStatsService = deviceStatsService;
            _connectWiseController = connectWiseController;
            _backupReportAiSummaryService = backupReportAiSummaryService;
            _deviceDiagnosticBundleService = deviceDiagnosticBundleService;
            _deviceDiagnosticAnalysisService = deviceDiagnosticAnalysisService;
            _deviceAutoDeepDiveService = deviceAutoDeepDiveService;
            _deviceDiagnosisTicketService = deviceDiagnosisTicketService;
            _diagnosticBundlePublicLinkService = diagnosticBundlePublicLinkService;
        }

        /// <summary>
        /// Building DownloadAgentUrl to the agent package file
        /// </summary>
        public string GetDownloadAgentUrl()
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "GET_DOWNLOAD_URL"))
            {
                try
                {
                    var version = GetAgentPackageVersion();
                    var packageName = FormatPackageName(version);
                    var latestVersion = GetAgentLatestVersionByPackageName(packageName);

                    // The folder comes from the latest version looked up by package name, while
                    // the file name is rebuilt from the configured version. With a configured
                    // "1.2.3", the file is always Agent-Autopilot-1.2.3.0.exe.
                    return $@"https://agentrepository.example/autopilot/{latestVersion}/Agent-Autopilot-{FormatPackageVersion(version)}.exe";
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Formatting package version to latest version for updated files
        /// </summary>
        /// <param name="packageVersion"> the version of the package</param>
        /// <returns></returns>
        private static string FormatPackageVersion(string packageVersion)
        {
            var version = packageVersion.ToCharArray();
            version = [.. version.Append('0')];
            
            return string.Join('.',version);
        }

        /// <summary>
        /// Getting package version from settings
        /// </summary>
        /// <returns></returns>
        private string GetAgentPackageVersion()
        {
            // A missing setting, or one with no value, falls back to the key's default value.
            var agentPackageVersion = GetWinAgentSettingsDefault().GetValue(WinAgentSettingsKey.AgentPackage.Name)?.Value ?? WinAgentSettingsKey.AgentPackage.DefaultValue;

            // The dots are stripped, so a setting of "1.2.3" yields "123". Both the package name
            // and FormatPackageVersion depend on this digit-only form.
            return agentPackageVersion.Replace(".", string.Empty, StringComparison.InvariantCulture).Trim();
        }

        /// <summary>
        /// With a version of "123" this gives "tallerexdesktopagent123", the name the
        /// latest-version lookup expects.
        /// </summary>
        private static string FormatPackageName(string packageVersion) => string.Format(CultureInfo.InvariantCulture, "tallerexdesktopagent{0}", packageVersion);

        /// <summary>
        /// Sets the device's update-in-process flag once the caller has been checked for the
        /// right to change the device.
        /// </summary>
        public void SetUpdateInProcess(Guid guid, bool value, int? orgItemId = null)
        {
            // The access check runs before the write, so a caller who may not change the device
            // leaves its flag untouched.
            _securityContext.CheckDeviceMutationAccess(guid, orgItemId);

            _windowsAgentDataProvider.SetUpdateInProcess(guid, value, orgItemId);
        }

        /// <summary>
        /// Emails a device's log archive to the user who opened the Send Logs request it answers.
        /// The request must be open for the device. The request is closed when the mail is
        /// accepted, so a failed send can be taken again.
        /// </summary>
        /// <param name="guid">The device's hardware id. The caller's org must administer it.</param>
        /// <param name="file">The log bundle archive.</param>
        /// <param name="mailRequestGuid">The request the agent answers, or null when it predates requests.</param>
        /// <param name="orgItemId">The device's organization.</param>
        public void SendLogsEmail(Guid guid, byte[] file, Guid? mailRequestGuid, int? orgItemId = null)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "SEND_LOGS"))
            {
                try
                {
                // This resolves the device inside the caller's organization before any request
                // lookup. A device outside the caller's reach therefore fails before anything else
                // is read.
                var device = GetDeviceLiteOrgAware(guid, orgItemId);

                _taskManager.WriteParameter("MailRequestGuid", mailRequestGuid);

                // Every check happens before MarkUsed, so a request that failed one stays open.
                DeviceLogMailRequestStore requestStore = new(_dbContextFactory);
                // With a null request guid, only an open request not tied to a guid can match. The
                // two messages tell the case with no request apart from a stale or unknown one.
                DeviceLogMailRequestsEntity mailRequest = requestStore.FindOpen(device.Id, mailRequestGuid, DateTime.UtcNow) ?? throw new BasePanelException(mailRequestGuid == null ? $"No Send Logs request is open for device {device.Name}: its logs are mailed only when asked for in the panel." : $"The Send Logs request {mailRequestGuid} of device {device.Name} is answered or expired, or was never made.");
                // The attachment is checked after the request is found and before anything is
                // mailed. A bad archive leaves the request open.
                DeviceLogMailRequestStore.CheckAttachment(file);

                _taskManager.WriteParameter("RequestId", mailRequest.Id);

                // The mail goes to the request's stored address. The requesting user is still
                // needed for the template, the HTML choice and the secondary CC.
                UserInfoInternal user = _userController.Value.GetUser(mailRequest.RequestedByUserId) ?? throw new BasePanelException($"The user {mailRequest.RequestedByUserId} who asked for the logs of device {device.Name} no longer exists.");
                bool isHtml = user.HtmlMail;
                MailTemplateItem template = _userController.Value.GetMailTemplate(user.UserId, "WinAgentLogs");

                var subject = template.Subject;
                var body = user.HtmlMail ? template.HtmlBody : template.TextBody;
                MailPriority priority = template.Priority;
                var from = template.From;
                var to = mailRequest.Email;
                // Null entries are dropped, semicolons become commas, and entries that are blank
                // after trimming are removed. With a template CC of "a;b" and no secondary email,
                // cc is "a,b". With neither, it is empty.
                var cc = string.Join(",", new[]{template.CC, user.SecondaryEmail}
                    .Where(o => o != null)
                    .Select(o => o.Replace(";", ",").Trim())
                    .Where(o => o != string.Empty));

                TemplateHashtable ht = new(user, _userController.Value, _organizationController.Value)
                {
                    { "UserName", user.FirstName },
                    { "DeviceName", device.Name },

                    // A log, not a diagnostic bundle.
                    { "IsBundle", false },

                    { "Profile", DiagnosticCollectionProfile.AgentLogs.ToString() }
                };

                subject = _packageController.Value.EvaluateTemplate(subject, ht);
                body = _packageController.Value.EvaluateTemplate(body, ht);

                // The archive is named after the device, so a device named PC1 sends
                // "PC1-Logs.zip".
                Attachment[] attachments = [new Attachment(new MemoryStream(file), $"{device.Name}-Logs.zip")];

                    var result = _mailHelper.Value.SendMessage(from, to, cc, subject, body, _userController.Value.GetUserGlobalMailCSSSettings(user.UserId), priority,
                    isHtml, attachments, template.AipLabelId, null, null);

                    // SendMessage reports refusal through a negative code, not an exception.
                    // Throwing here skips MarkUsed.
                    if (result < 0)
                    {
                        throw BusinessErrorCodes.Exception(result);
                    }

                    // Only a mail the server accepted closes the request: a failed send leaves
                    // it open, so the bundle can be uploaded again when the user retries.
                    requestStore.MarkUsed(mailRequest.Id, DateTime.UtcNow);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    throw;
                }
            }
        }

        #region Diagnostic bundle workflow

        /// <summary>
        /// Begins a bundle upload for a device in the caller's reach and returns the ticket
        /// the agent uploads against.
        /// </summary>
        public async Task<DiagnosticBundleUploadTicket> BeginDiagnosticBundleUpload(
            Guid deviceGuid,
            DiagnosticBundleUploadBeginRequest request,
            int? orgItemId = null)
        {
            var device = GetDeviceLiteOrgAware(deviceGuid, orgItemId);

            var ticket = await _deviceDiagnosticBundleService.Value.BeginUploadAsync(
                deviceGuid,
                request,
                orgItemId: device.ItemId);

            return ticket;
        }

        /// <summary>
        /// Confirms a bundle upload, then queues the diagnosis in the scheduler when the
        /// bundle asked for it — or, when it did not or the queueing failed, sends the
        /// notification mail immediately. Returns false when the upload could not be completed.
        /// </summary>
        public async Task<bool> CompleteDiagnosticBundleUpload(
            Guid deviceGuid,
            DiagnosticBundleUploadCompleteRequest request)
        {
            // When the upload is not completed, no delivery is claimed and no mail or diagnosis
            // follows.
            var result = await _deviceDiagnosticBundleService.Value.CompleteUploadAsync(deviceGuid, request);
            if (!result)
            {
                return false;
            }

            // Only the caller that claims the delivery acts on it; the others get null.
            var delivery = await _deviceDiagnosticBundleService.Value.ClaimDeliveryAsync(request.BundleGuid);
            if (delivery == null)
            {
                return true;
            }

            if (delivery.GenerateDiagnosis)
            {
                // A refused or failed queueing still mails the requester, only without a
                // diagnosis.
                if (!QueueDiagnosisInScheduler(delivery))
                {
                    await SendBundleReadyEmailAsync(request.BundleGuid);
                }
            }
            else
            {
                await SendBundleReadyEmailAsync(request.BundleGuid);
            }

            return true;
        }

        /// <summary>
        /// Registers the diagnosis as a one-time task in the package of the device's
        /// organization. Returns whether the task was created; the caller falls back to
        /// mailing at completion when it was not.
        /// </summary>
        private bool QueueDiagnosisInScheduler(DiagnosticBundleDelivery delivery)
        {
            try
            {
                // A delivery without an org id takes the device's item id, so the task lands in
                // the package of the device's organization.
                var orgItemId = delivery.OrgItemId ?? GetDeviceLite(delivery.DeviceId).ItemId;
                var packageId = _exchangeServerController.Value.GetOrganization(orgItemId, false).PackageId;

                var parameters = new[]
                {
                    new ScheduleTaskParameterInfo
                    {
                        DataType = ScheduleTaskParameterType.Integer,
                        ParameterId = "BUNDLE_ID",
                        ParameterValue = delivery.BundleId.ToString(CultureInfo.InvariantCulture)
                    }
                };

                // The task carries only the bundle id as an integer parameter. The last two
                // arguments are passed as 1800 and 0.
                var createResultCode = _schedulerController.Value.CreateOneTimeTask(
                    packageId,
                    "SCHEDULE_TASK_DIAGNOSE_BUNDLE",
                    "Diagnose bundle " + delivery.BundleId.ToString(CultureInfo.InvariantCulture),
                    parameters,
                    1800,
                    0);

                // Only a positive result counts as created. Zero and negative codes both fall
                // through to the log and false.
                if (createResultCode > 0)
                {
                    return true;
                }

                // Zero or a negative business error code: what refused the queueing is worth a line.
                TalleRex.Base.Log.Log.WriteError(
                    $"Could not queue the diagnosis of bundle {delivery.BundleId}; no diagnosis will run for it.",
                    new InvalidOperationException($"CreateOneTimeTask returned {createResultCode.ToString(CultureInfo.InvariantCulture)}."));

                return false;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing organization or device, is logged and turned
                // into false, so the caller falls back to mailing.
                TalleRex.Base.Log.Log.WriteError(
                    $"Could not queue the diagnosis of bundle {delivery.BundleId}; no diagnosis will run for it.",
                    ex);

                return false;
            }
        }

        /// <summary>
        /// The background job behind a requested diagnosis: runs the analysis, audits it,
        /// takes care of the device's ticket when no user requested it, then sends the
        /// notification mail. A failed analysis does not keep the mail from going out.
        /// </summary>
        public async Task DiagnoseAndNotifyDiagnosticBundleBackgroundTask(
            Guid bundleGuid,
            int bundleId,
            int deviceId,
            int? orgItemId,
            int? requestedByUserId,
            string complaint)
        {
            using (_taskManager.StartTask("WINDOWS_AGENT", "DIAGNOSE_BUNDLE", deviceId))
            {
                DeviceDiagnosticAnalysisInfo analysis = null;
                // The analysis result stays null on failure. The audit, the ticket step and the
                // mail all go on with null.
                try
                {
                    analysis = await _deviceDiagnosticAnalysisService.Value
                        .AnalyseAsync(bundleId, orgItemId, requestedByUserId, complaint, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex,
                        $"Diagnostic bundle {bundleGuid} could not be analysed. The bundle is " +
                        "stored and the notification mail will be sent without a diagnosis.");
                }
                finally
                {
                    // This sits in finally, so every run is audited, whether it succeeded or
                    // failed.
                    WriteDiagnosisAudit(bundleId, "ON_ARRIVAL", analysis);
                }

                // Without a requesting user, a ticket is ensured for the analysis unless a
                // requesting ticket already took note of it.
                if (requestedByUserId == null && await _deviceDiagnosisTicketService.Value
                        .NoteRequestingTicketAsync(bundleId, analysis) == false)
                {
                    await _deviceDiagnosisTicketService.Value.EnsureTicketForAnalysisAsync(analysis);
                }

                // The mail is sent last, after the ticket step. SendBundleReadyEmailAsync catches
                // its own errors, so a mail failure does not fail the task.
                await SendBundleReadyEmailAsync(bundleGuid);
            }
        }

        /// <summary>
        /// Audits one analysis run — success or failure — through the task manager's
        /// parameters. Only identifiers, counts and the model reach it.
        /// </summary>
        private void WriteDiagnosisAudit(int bundleId,
            string via,
            DeviceDiagnosticAnalysisInfo analysis)
        {
            // Audit failures are only logged, so they never cut short the diagnosis job.
            try
            {
                _taskManager.WriteParameter("BundleId", bundleId);
                _taskManager.WriteParameter("Via", via);

                // BundleId and Via are written even for a failed analysis, so a failed run still
                // leaves a record.
                if (analysis == null)
                {
                    return;
                }

                // The rest only exist when the call returned a row.
                _taskManager.WriteParameter("AnalysisId", analysis.Id);
                _taskManager.WriteParameter("DeviceId", analysis.DeviceId);
                _taskManager.WriteParameter("Status", analysis.Status);
                _taskManager.WriteParameter("ModelName", analysis.ModelName);
                _taskManager.WriteParameter("PromptVersion", analysis.PromptVersion);
                _taskManager.WriteParameter("InputTokens", analysis.InputTokens);
                _taskManager.WriteParameter("OutputTokens", analysis.OutputTokens);
                _taskManager.WriteParameter("DurationMs", analysis.DurationMs);
            }
            catch (Exception ex)
            {
                TalleRex.Base.Log.Log.WriteError($"Failed to audit the analysis of diagnostic bundle {bundleId}", ex);
            }
        }

        /// <summary>
        /// Sends the "diagnostic bundle ready" mail through the WinAgentLogs mail template,
        /// with the device, the download link, the link's expiry, and the diagnosis as
        /// template hashtable entries. Blocks the template does not place are injected
        /// before the global footer.
        /// </summary>
        private async Task SendBundleReadyEmailAsync(Guid bundleGuid)
        {
            try
            {
                // Null means there is nothing to announce for this bundle, so no mail is sent.
                var notice = await _deviceDiagnosticBundleService.Value.PrepareReadyNoticeAsync(bundleGuid);
                if (notice == null)
                {
                    return;
                }

                // Without a requesting user, the mail goes to user id 1.
                var userId = notice.RequestedByUserId ?? 1;
                var user = _userController.Value.GetUserInternally(userId);
                if (user == null)
                {
                    // A vanished requester is a logged event, not an exception trace.
                    _taskManager.WriteWarning(
                        $"Diagnostic bundle {bundleGuid}: requester {userId} no longer exists, so " +
                        "no mail was sent.");
                    return;
                }

                var template = _userController.Value.GetMailTemplate(user.UserId, "WinAgentLogs");
                if (template == null)
                {
                    _taskManager.WriteWarning(
                        $"Diagnostic bundle {bundleGuid}: the WinAgentLogs mail " +
                        "template is not configured, so no mail was sent.");
                    return;
                }

                var isHtml = user.HtmlMail;
                var analysis = await GetDiagnosisForMailAsync(notice);

                // The link block is injected when the template places neither link token,
                // the diagnosis block when it places no #Diagnosis#.
                var bundlesBlock = BuildBundleLinksBlock(notice, isHtml);
                var diagnosis = BuildDiagnosisBlock(analysis, isHtml);

                var ht = CreateBundleMailHashtable(user, _userController.Value, _organizationController.Value);   
                ht["UserName"] = user.FirstName;
                ht["DeviceName"] = notice.DeviceName;
                ht["IsBundle"] = true;
                ht["Profile"] = notice.Profile.ToString();
                ht["BundleLinks"] = bundlesBlock;
                ht["Diagnosis"] = diagnosis;
                ht["DownloadLink"] = notice.DownloadUrl;
                // LinkExpires is set only when there is a download link. Format "u" renders the
                // expiry as, for example, "2030-01-02 03:04:05Z".
                ht["LinkExpires"] = notice.DownloadUrl == null ? null : notice.LinkExpiresAtUtc.ToString("u", CultureInfo.InvariantCulture);
                ht["DiagnosticsLink"] = notice.DiagnosticsPageUrl;

                var body = isHtml ? template.HtmlBody : template.TextBody;
                var injected = new List<string>();
                // The link block is injected only when the template places neither #BundleLinks#
                // nor #DownloadLink#. A template using either one keeps its own layout.
                if (!PlacesToken(body, "BundleLinks") && !PlacesToken(body, "DownloadLink"))
                {
                    injected.Add("#BundleLinks#");
                }
                if (!PlacesToken(body, "Diagnosis"))
                {
                    injected.Add("#Diagnosis#");
                }
                // Injected tokens are still plain "#Token#" text at this point. They are filled in
                // by the EvaluateTemplate call on the body below, so the insertion must come
                // before that call.
                body = InsertBeforeFooter(body, injected, isHtml);

                var subject = _packageController.Value.EvaluateTemplate(template.Subject, ht);
                var to = notice.SendTo;
                var from = template.From;
                var cc = string.Join(",", new[] { template.CC, user.SecondaryEmail }
                    .Where(o => o != null)
                    .Select(o => o.Replace(";", ",").Trim())
                    .Where(o => o != string.Empty));
                var priority = template.Priority;
                // The body is evaluated only after injection, so the inserted tokens receive the
                // hashtable values.
                var result = _mailHelper.Value.SendMessage(from, to, cc, subject, _packageController.Value.EvaluateTemplate(body, ht), _userController.Value.GetUserGlobalMailCSSSettings(userId),
                    priority, isHtml, null, template.AipLabelId, null, null);
                // A refused mail only logs a warning, because the bundle itself is already stored.
                if (result < 0)
                {
                    _taskManager.WriteWarning(
                        $"Diagnostic bundle {bundleGuid}: the mail to {to} was refused " +
                        $"with code {result}. The bundle is available in the panel.");
                }
            }
            catch (Exception ex)
            {
                // Every failure here is logged and swallowed, so the callers' completion and
                // background flows never fail because of the mail.
                _taskManager.WriteError(ex,
                    $"Diagnostic bundle {bundleGuid} was stored but the notification mail failed.");
            }
        }

        /// <summary>
        /// The template hashtable the notification mail ships with. User is set, so the
        /// recipient's organization settings are available to the template.
        /// </summary>
        internal static TemplateHashtable CreateBundleMailHashtable(UserInfo user,
            IUserController userController,
            IOrganizationController organizationController)
        {
            // This takes a UserInfo, while SendLogsEmail builds its hashtable through the
            // user-taking constructor.
            return new TemplateHashtable(userController, organizationController)
            {
                User = user
            };
        }

        /// <summary>
        /// Places the token blocks in a template body directly before the first global-footer
        /// token. Without a footer token they are appended at the end; an empty body becomes
        /// the blocks alone.
        /// </summary>
        internal static string InsertBeforeFooter(string body, IReadOnlyList<string> tokens, bool isHtml)
        {
            // With no tokens to place, the body is returned unchanged, even when it is null.
            if (tokens == null || tokens.Count == 0)
            {
                return body;
            }

            // For HTML, each token is wrapped in its own div. For text, each gets a CRLF before
            // and after. ["#A#","#B#"] in HTML becomes "<div>#A#</div><div>#B#</div>".
            var block = isHtml ? string.Concat(tokens.Select(t => "<div>" + t + "</div>"))
                : string.Concat(tokens.Select(t => "\r\n" + t + "\r\n"));

            if (string.IsNullOrEmpty(body))
            {
                return block;
            }

            const string footerToken = GlobalFooterToken;
            // Only the first footer token matters, and the match ignores case. The blocks go
            // directly before it.
            var index = body.IndexOf(footerToken, StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
            {
                return body.Insert(index, block);
            }

            return body + block;
        }

        private static bool PlacesToken(string body, string token)
        {
            // The match ignores case and requires the surrounding '#' marks. A null body places
            // nothing, so every block gets injected.
            return body != null && body.IndexOf("#" + token + "#",
                StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private async Task<DeviceDiagnosticAnalysisInfo> GetDiagnosisForMailAsync(DiagnosticBundleReadyNotice notice)
        {
            try
            {
                // A failed read gives null, so the mail goes out without the diagnosis block
                // instead of not going out.
                return await _deviceDiagnosticAnalysisService.Value.GetLatestForBundleAsync(
                    notice.BundleId,
                    notice.OrgItemId);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex,
                    $"Diagnostic bundle {notice.BundleId}: the diagnosis could not be read for " +
                    "the notification mail. The mail will be sent without it.");

                return null;
            }
        }

        #endregion
    }
}
