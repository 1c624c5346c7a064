/*
 * Synchronizes ManageEngine Service Desk Plus requests with ConnectWise tickets for every
 * organization of a package, then mails Excel reports of what happened. Run checks the global
 * ManageEngine and ConnectWise settings, and RunSyncProcess then handles one organization at a
 * time. For each organization it builds both API clients and creates ConnectWise tickets for
 * in-progress requests of the configured technician that have no link row. It reports requests
 * whose link is closed, then updates each open link from whichever side changed after the stored
 * UTC sync mark. Link rows and note link rows in storage are the shared state, and the mark is
 * pushed a few seconds ahead after each create or field copy so the sync's own writes do not look
 * new next time. Field values pass through the mapping table in both directions, descriptions are
 * converted between HTML and Markdown, and one admin letter and one letter per opted-in
 * organization are sent at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using ConnectWiseProxy.GeneratedProxy;
using Markdig;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.ManageEngine;
using TalleRex.EnterpriseServer.Base.ManageEngine.Mapping;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.EnterpriseServer.Code.ManageEngine.Api;
using TalleRex.EnterpriseServer.Code.ManageEngine.Api.Models;
using TalleRex.EnterpriseServer.Code.ManageEngine.Models;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.HostedSolution;
using ReverseMarkdown;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;

namespace TalleRex.EnterpriseServer.Code.ManageEngine
{
    /// <summary>
    /// Fields are only assigned in the constructor and never reassigned, so nothing carries over
    /// between runs. Each organization's API clients, link lists and report items are created
    /// inside RunSyncProcess and passed down as arguments.
    /// </summary>
    public class ServiceDeskConnectWiseSyncLogic : IServiceDeskConnectWiseSyncLogic
    {
        /// <summary>
        /// Attachment file name used for both the admin letter and every customer letter.
        /// </summary>
        private const string ReportName = "ServiceDeskConnectWiseSyncReport.xlsx";
        /// <summary>
        /// Worksheet name passed to GenerateExcelReportGeneral for every generated workbook.
        /// </summary>
        private const string ReportSheetName = "Requests Sync Report";
        /// <summary>
        /// Seconds added to the stored sync mark so our own write-back, stamped slightly after the
        /// mark is taken, still reads as older than the mark on the next run. Example: mark set at
        /// 10:00:00 becomes 10:00:05, and a ConnectWise edit stamped 10:00:02 by our own update is
        /// then treated as already synced.
        /// </summary>
        private const int MostRecentUpdateDelayInApplications = 5;
        /// <summary>
        /// Discussion note text written to a ConnectWise ticket that is auto-closed because its
        /// Service Desk request can no longer be loaded.
        /// </summary>
        private const string CwTicketAutoClosedByCYNEDEXRequestNotFound = "Ticket Auto-Closed by CYNEDEX. ManageEngine request no longer exists.";
        /// <summary>
        /// Discussion note text written to a ConnectWise ticket that is auto-closed because the
        /// request's technician no longer matches the configured technician email.
        /// </summary>
        private const string CwTicketAutoClosedByCYNEDEXTechnicianUnassigned = "Ticket Auto-Closed by CYNEDEX. Request Technician is unassigned.";

        /// <summary>
        /// Used for progress and warning output, for cancellation through InterruptionPoint, and to
        /// pass TopTask into the index import after a ticket is created.
        /// </summary>
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Each Defer field is read through .Value at its point of use; the constructor only stores
        /// it.
        /// </summary>
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
        private readonly Defer<IManageEngineSdpController> _manageEngineSdpController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IManageEngineSdpApiOAuthCachedService> _manageEngineSdpApiOAuthCachedService;
        private readonly Defer<IMailHelper> _mailHelper;
        /// <summary>
        /// Called once for each ticket created in ConnectWise, after its link row and notes exist.
        /// </summary>
        private readonly IAzureIndexTicketImporter _azureIndexTicketImporter;
        /// <summary>
        /// Receives the generated Excel bytes before each letter is sent, for both the admin report
        /// and each customer report.
        /// </summary>
        private readonly IReportBlobService _reportBlobService;
        /// <summary>
        /// Used only by ConvertMarkdownToHtml, which handles the ConnectWise-to-Service Desk
        /// direction (descriptions and notes).
        /// </summary>
        private readonly MarkdownPipeline _markdownPipeline;
        /// <summary>
        /// Used only by ConvertHtmlToMarkdown, which handles the Service Desk-to-ConnectWise
        /// direction (ticket descriptions).
        /// </summary>
        private readonly Converter _reverseMarkdownConverter;

        /// <summary>
        /// Serivce desk connect wise sync logic
        /// </summary>
        /// <param name="taskManager"></param>
        /// <param name="packageController"></param>
        /// <param name="organizationController"></param>
        /// <param name="userController"></param>
        /// <param name="connectWisePolicy"></param>
        /// <param name="manageEngineSdpController"></param>
        /// <param name="exchangeServerController"></param>
        /// <param name="manageEngineSdpApiOAuthCachedService"></param>
        /// <param name="mailHelper"></param>
        public ServiceDeskConnectWiseSyncLogic(
            ITaskManager taskManager,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IUserController> userController,
            Defer<IConnectWisePolicy> connectWisePolicy,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IManageEngineSdpController> manageEngineSdpController,
            Defer<IManageEngineSdpApiOAuthCachedService> manageEngineSdpApiOAuthCachedService,
            Defer<IMailHelper> mailHelper,
            IAzureIndexTicketImporter azureIndexTicketImporter,
            IReportBlobService reportBlobService)
        {
            // Only assignments happen here; no injected service is called while the object is
            // being built.
            _taskManager = taskManager;
            _packageController = packageController;
            _organizationController = organizationController;
            _userController = userController;
            _connectWisePolicy = connectWisePolicy;
            _exchangeServerController = exchangeServerController;
            _manageEngineSdpController = manageEngineSdpController;
            _manageEngineSdpApiOAuthCachedService = manageEngineSdpApiOAuthCachedService;
            _mailHelper = mailHelper;
            _azureIndexTicketImporter = azureIndexTicketImporter;
            _reportBlobService = reportBlobService;

            // Soft line breaks become <br> so single newlines typed in ConnectWise survive into
            // Service Desk HTML.
            _markdownPipeline = new MarkdownPipelineBuilder()
                .UseSoftlineBreakAsHardlineBreak()
                .Build();

            // Unknown HTML tags are passed through unchanged instead of being dropped or raising
            // an error.
            var reverseMarkdownConfig = new Config
            {
                UnknownTags = Config.UnknownTagsOption.Bypass,
                ListBulletChar = '*',
            };
            // With '*' as the bullet character, a Service Desk HTML list such as
            // <ul><li>a</li></ul> reaches ConnectWise as a "* a" line.
            _reverseMarkdownConverter = new Converter(reverseMarkdownConfig);
        }

        /// <summary>
        /// Run
        /// </summary>
        public async Task Run(ServiceDeskConnectWiseSyncTaskInputDataModel inputData)
        {
            // The owner of the input package is the task user; it selects the admin mail template
            // and is the fallback owner for customer letters without a package owner.
            var user = _packageController.Value.GetPackageOwner(inputData.PackageId);
            _taskManager.WriteParameter("user", user.Username);
            // These global Service Desk Plus settings supply the API domain and accounts server
            // URL shared by every organization's client.
            var manageEngineSdpSettings = _manageEngineSdpController.Value.GetManageEngineSdpPolicySettingsInternal();
            // A failed check ends the run after logging, with no sync, report or letter.
            if (!VerifyManageEngineSdpSettings(manageEngineSdpSettings))
            {
                return;
            }
            // The tuple carries the settings object so it is loaded only once and reused for every
            // organization's ConnectWise client.
            var verifyCwSettingsResult = VerifyConnectWiseSettings();
            if (!verifyCwSettingsResult.IsSettingsVerified)
            {
                return;
            }
            // The sync runs synchronously to completion; it returns only organizations that were
            // verified and processed without an unhandled error.
            var reportData = RunSyncProcess(inputData, manageEngineSdpSettings, verifyCwSettingsResult.ConnectWiseSettings);
            // The admin letter goes first, and its errors are logged and swallowed inside the
            // method, so customer letters are still attempted.
            await GenerateReportAndSendLetterForAdminAsync(user, inputData, reportData);
            // Customer letters use the same report data, one letter per organization that has a
            // notify address.
            await GenerateReportAndSendLetterForCustomersAsync(user, reportData);
        }

        /// <summary>
        /// Verify Manage Engine Sdp Settings
        /// </summary>
        /// <param name="manageEngineSdpSettings"></param>
        /// <returns></returns>
        private bool VerifyManageEngineSdpSettings(ManageEngineSdpPolicySettingsModel manageEngineSdpSettings)
        {
            // Any exception is logged and rethrown, and Run has no catch, so it ends the whole
            // task.
            try
            {
                // A null settings object is treated the same as a disabled integration.
                if (manageEngineSdpSettings == null || !manageEngineSdpSettings.IntegrationEnabled)
                {
                    _taskManager.Write("ManageEngine Service Desk Plus integration disabled.");
                    return false;
                }

                // Both URLs are required because every organization's ManageEngineSdpApiClient is
                // built from them.
                if (string.IsNullOrWhiteSpace(manageEngineSdpSettings.ApiDomainUrl) || string.IsNullOrWhiteSpace(manageEngineSdpSettings.AccountsServerUrl))
                {
                    _taskManager.WriteWarning("One of required integration settings are empty: Api Domain Url, Acocunts Server Url.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on verify Manage Enginge Sdp settings.");
                throw;
            }
        }

        /// <summary>
        /// VerifyConnectWiseSettings
        /// </summary>
        /// <returns></returns>
        private (bool IsSettingsVerified, ConnectWisePolicySettingsModel ConnectWiseSettings) VerifyConnectWiseSettings()
        {
            try
            {
                // The same settings instance is verified and then returned, so the caller uses
                // exactly what was checked.
                var connectWiseSettings = _connectWisePolicy.Value.GetSettings();
                // The policy decides validity; this method only adds error logging and rethrows,
                // which ends Run.
                var result = _connectWisePolicy.Value.VerifyConnectWiseSettings(connectWiseSettings);
                return (result, connectWiseSettings);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on verify ConnectWise settings.");
                throw;
            }
        }

        /// <summary>
        /// RunSyncProcess
        /// </summary>
        /// <param name="inputData"></param>
        /// <param name="manageEngineSdpSettings"></param>
        /// <param name="connectWiseSettings"></param>
        /// <returns></returns>
        private IEnumerable<ServiceDeskConnectWiseSyncReportData> RunSyncProcess(
            ServiceDeskConnectWiseSyncTaskInputDataModel inputData,
            ManageEngineSdpPolicySettingsModel manageEngineSdpSettings,
            ConnectWisePolicySettingsModel connectWiseSettings)
        {
            // Holds one entry per organization that passed verification and finished both passes;
            // skipped or failed organizations add nothing.
            var reportData = new List<ServiceDeskConnectWiseSyncReportData>();

            // Organizations of the task's package; each is processed in turn and fully
            // independently of the others.
            var organizations = _organizationController.Value.GetOrganizations(inputData.PackageId, true);
            _taskManager.Write($"Organizations Count: {organizations.Count}.");

            foreach (var org in organizations)
            {
                // Lets the task manager cancel between organizations; the cancellation is rethrown
                // below rather than swallowed like other errors.
                _taskManager.InterruptionPoint();
                // Progress line written before any per-organization work, so a later warning can
                // be matched to its organization.
                _taskManager.Write($"Start for Organization Id:'{org.Id}'. Org Name:'{org.Name}'.");

                // Exceptions from anywhere in this organization's work, including a rethrow from
                // the verify step, are caught by the handlers below.
                try
                {
                    // Per-organization settings hold the Service Desk credentials, technician
                    // email, ConnectWise company, board name, close status and notify address.
                    var generalSettings = _organizationController.Value.GetOrganizationGeneralSettings(org.Id, true);
                    // An organization that fails verification is skipped quietly and gets no
                    // report entry, so it also gets no customer letter.
                    if (!VerifyOrganizationSettingsForSync(org.Id, generalSettings))
                    {
                        continue;
                    }

                    // Task.Run keeps the async mapping load off the caller's synchronization
                    // context while blocking for its result.
                    var manageEngineSdpConnectWiseMapping = Task.Run(async () => await _manageEngineSdpController.Value.GetManageEngineSdpConnectWiseMapping(org.Id)).GetAwaiter().GetResult();
                    // The organization's own package owner; it appears in the report columns and
                    // is the recipient account for the customer letter.
                    var packageOwner = _packageController.Value.GetPackageOwner(org.PackageId);

                    // A customer letter is sent only when the organization has a non-blank notify
                    // address.
                    var sendReportToCustomer = !string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpEmailAddressToNotify);
                    var sendReportToCustomerEmail = generalSettings.ManageEngineSdpEmailAddressToNotify;

                    // Items are appended by the two passes below; the counts shown in letters come
                    // from this object.
                    var reportDataItem = new ServiceDeskConnectWiseSyncReportData
                    {
                        Organization = org,
                        PackageOwner = packageOwner,
                        SendReportToCustomer = sendReportToCustomer,
                        SendReportToCustomerEmail = sendReportToCustomerEmail,
                    };

                    // A new client is built per organization because the credentials come from
                    // that organization's settings, while the cached OAuth service is shared.
                    var manageEngineSdpApiClient = new ManageEngineSdpApiClient(
                        _manageEngineSdpApiOAuthCachedService.Value,
                        manageEngineSdpSettings.ApiDomainUrl,
                        manageEngineSdpSettings.AccountsServerUrl,
                        generalSettings.ManageEngineSdpClientRefreshToken,
                        generalSettings.ManageEngineSdpClientId,
                        generalSettings.ManageEngineSdpClientSecret,
                        generalSettings.ManageEngineSdpPortalUrlName
                        );
                    // The ConnectWise credentials are global, but the client is still built per
                    // organization and used only inside this iteration.
                    var connectWiseApiClient = new ConnectWiseApiClient(
                        connectWiseSettings.ApiUrl,
                        connectWiseSettings.CompanyId,
                        connectWiseSettings.PublicKey,
                        connectWiseSettings.PrivateKey,
                        connectWiseSettings.ClientId,
                        _userController);

                    // The board is looked up once and reused for both the create pass and the
                    // update pass.
                    var connectWiseApiBoardData = connectWiseApiClient.GetBoardData(generalSettings.ManageEngineSdpSyncConnectWiseBoardName);
                    // A missing board is only logged; creates then fall back to ConnectWise
                    // defaults because every board-based field becomes null.
                    if (connectWiseApiBoardData == null)
                    {
                        _taskManager.WriteWarning($"Cannot find ConnectWise Service Board:'{generalSettings.ManageEngineSdpSyncConnectWiseBoardName}'.");
                    }

                    // A null result from storage is treated as no links at all.
                    var manageEngineSdpConnectWiseTickets = _manageEngineSdpController.Value.GetManageEngineSdpConnectWiseTickets(org.Id)?.ToList() ?? new List<ManageEngineSdpConnectWiseTicket>();

                    // Split once so new-request detection and updates see the same snapshot; links
                    // closed during this run are not reloaded.
                    var manageEngineSdpOpenConnectWiseTickets = manageEngineSdpConnectWiseTickets.Where(x => !x.IsTicketClosed).ToList();
                    var manageEngineSdpClosedConnectWiseTickets = manageEngineSdpConnectWiseTickets.Where(x => x.IsTicketClosed).ToList();

                    // New requests are handled first; a link created here is not in the open list
                    // loaded above, so the new ticket is not updated again in this run.
                    reportDataItem.Items.AddRange(RunSyncProcessAddNewRequestsToConnectWise(
                        org,
                        generalSettings,
                        manageEngineSdpApiClient,
                        connectWiseApiClient,
                        connectWiseApiBoardData,
                        manageEngineSdpOpenConnectWiseTickets,
                        manageEngineSdpClosedConnectWiseTickets,
                        manageEngineSdpConnectWiseMapping,
                        inputData
                        ));

                    // Only the links that were open when the organization started are checked for
                    // updates.
                    reportDataItem.Items.AddRange(RunSyncProcessUpdateExistingRequestsAndTickets(
                        org,
                        generalSettings,
                        manageEngineSdpApiClient,
                        connectWiseApiClient,
                        connectWiseApiBoardData,
                        manageEngineSdpOpenConnectWiseTickets,
                        manageEngineSdpConnectWiseMapping
                        ));

                    // Counted after both passes so links closed in this run are excluded.
                    reportDataItem.NumberOfTicketsOpenInConnectWise = GetNumberOfOpenTickets(org);

                    // Added only after both passes returned; an exception before this point leaves
                    // the organization out.
                    reportData.Add(reportDataItem);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation must reach the task manager, so it is not turned into a warning
                    // like other failures.
                    throw;
                }
                catch (Exception ex)
                {
                    // A failing organization is left out of the report entirely; the other
                    // organizations still run.
                    _taskManager.WriteWarning($"Failed to run sync process for organization id: '{org.Id}'. Exception:'{ex}'.");
                }
            }
            // Can be empty when no organization qualifies; the letter methods handle that.
            return reportData;
        }

        /// <summary>
        /// GetNumberOfOpenTickets
        /// </summary>
        /// <param name="org"></param>
        /// <returns></returns>
        private int GetNumberOfOpenTickets(Organization org)
        {
            // Storage is queried again instead of reusing the lists from the start of the
            // organization, so this count reflects links closed during the run.
            try
            {
                // A null result becomes an empty list, giving a count of 0.
                var manageEngineSdpConnectWiseOpenTickets = _manageEngineSdpController.Value.GetManageEngineSdpConnectWiseTickets(org.Id, null, false)?.ToList() ?? new List<ManageEngineSdpConnectWiseTicket>();
                return manageEngineSdpConnectWiseOpenTickets?.Count() ?? 0;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Failed to count open tickets. OrgId:'{org.Id}', Org:'{org.Name}'.");
                // A failed count is logged and reported as 0 so that the organization's report
                // entry is still produced.
                return 0;
            }
        }

        /// <summary>
        /// VerifyOrganizationSettingsForSync
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="generalSettings"></param>
        /// <returns></returns>
        private bool VerifyOrganizationSettingsForSync(int orgId, OrganizationGeneralSettings generalSettings)
        {
            // Checks run in order and stop at the first failure, so only one reason is logged per
            // organization.
            try
            {
                // Missing settings mean the organization was never configured for this sync.
                if (generalSettings == null)
                {
                    _taskManager.Write("General settings doesn't exists.");
                    return false;
                }

                // The per-organization switch is checked before the credentials, so a disabled
                // organization logs no credential warning.
                if (!generalSettings.ManageEngineSdpSyncEnabled)
                {
                    _taskManager.Write("'Manage Engine Sdp Sync' option disabled.");
                    return false;
                }

                // All three OAuth values are passed to the Service Desk client, so any blank one
                // stops the sync.
                if (string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpClientId) ||
                    string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpClientSecret) ||
                    string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpClientRefreshToken))
                {
                    _taskManager.WriteWarning("One of required integration settings are empty: Client Id, Client Secret or Client Refresh Token.");
                    return false;
                }

                // The technician email selects which requests are fetched and later decides
                // whether a linked request counts as still assigned.
                if (string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpSyncTechnicianEmailId))
                {
                    _taskManager.WriteWarning("One of required sync settings are empty: Technician Email.");
                    return false;
                }

                // The company id is used for new tickets and contact lookups, and the board name
                // is used for the board lookup.
                if (string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpSyncConnectWiseCompanyId) ||
                    string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpSyncConnectWiseBoardName))
                {
                    _taskManager.WriteWarning("One of required connect wise sync settings are empty: Company id, Board Name.");
                    return false;
                }

                // The token check is done by the controller; a false result skips the organization
                // without another log line here.
                if (!_manageEngineSdpController.Value.VerifyManageEngineSdpClientRefreshToken(orgId, true))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Failed to verify organization settings. Org Id:'{orgId}'. Exception:'{ex}'.");
                // The rethrow reaches RunSyncProcess's per-organization catch, so the organization
                // is skipped and a second warning is written.
                throw;
            }
        }

        /// <summary>
        /// RunSyncProcessAddNewRequestsToConnectWise
        /// </summary>
        /// <param name="org"></param>
        /// <param name="generalSettings"></param>
        /// <param name="manageEngineSdpApiClient"></param>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="connectWiseApiBoardData"></param>
        /// <param name="manageEngineSdpConnectWiseTickets"></param>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="inputData"></param>
        /// <returns></returns>
        private IEnumerable<ServiceDeskConnectWiseSyncReportDataItem> RunSyncProcessAddNewRequestsToConnectWise(
            Organization org,
            OrganizationGeneralSettings generalSettings,
            ManageEngineSdpApiClient manageEngineSdpApiClient,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiBoardData connectWiseApiBoardData,
            IEnumerable<ManageEngineSdpConnectWiseTicket> manageEngineSdpConnectWiseTickets,
            IEnumerable<ManageEngineSdpConnectWiseTicket> closedManageEngineSdpConnectWiseTickets,
            IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping,
            ServiceDeskConnectWiseSyncTaskInputDataModel inputData)
        {
            // This pass only creates tickets or reports requests with closed links; it never
            // changes an existing link.
            _taskManager.Write("Start sync of new requests from Manage Engine.");
            var reportDataItems = new List<ServiceDeskConnectWiseSyncReportDataItem>();
            try
            {
                // Only requests in progress and assigned to the configured technician email are
                // fetched.
                var requests = manageEngineSdpApiClient.GetRequests(new ManageEngineSdpGetRequestsModel
                {
                    TechnicianEmailId = generalSettings.ManageEngineSdpSyncTechnicianEmailId,
                    StatusInProgress = true,
                });
                // A null result is logged as a count of 0.
                _taskManager.Write($"Total requests count:{requests?.Count() ?? 0}");

                // No requests means nothing to create or report for this organization.
                if (requests == null || !requests.Any())
                {
                    return reportDataItems;
                }

                // New requests.
                var newRequests = requests.Where(x => !manageEngineSdpConnectWiseTickets.Any(m => m.RequestId == x.Id) && !closedManageEngineSdpConnectWiseTickets.Any(m => m.RequestId == x.Id)).ToList();

                // Requests closed in CW but still open in Service Desk — they must NOT get a brand-new ticket.
                var reopenRequests = requests.Where(x => !manageEngineSdpConnectWiseTickets.Any(m => m.RequestId == x.Id) && closedManageEngineSdpConnectWiseTickets.Any(m => m.RequestId == x.Id)).ToList();
                // Each reopen candidate produces a report item instead of a new ticket, unless its
                // closed ConnectWise ticket has disappeared.
                foreach (var request in reopenRequests)
                {
                    // The newest closed link (highest id) is taken when a request was linked more
                    // than once.
                    var closedLink = closedManageEngineSdpConnectWiseTickets.Where(m => m.RequestId == request.Id).OrderByDescending(m => m.Id).First();
                    // First() is safe because a reopen candidate has at least one closed link with
                    // its request id.
                    var reportDataItem = BuildClosedInConnectWiseOpenInServiceDeskReportItem(org, connectWiseApiClient, closedLink, request, manageEngineSdpConnectWiseMapping);
                    if (reportDataItem == null)
                    {
                        // The closed ConnectWise ticket no longer exists — the request is synced as a new one.
                        newRequests.Add(request);
                        continue;
                    }
                    reportDataItems.Add(reportDataItem);
                }
                // Counts only reopen items so far, since reportDataItems has not yet received any
                // create items.
                _taskManager.Write($"Requests closed in ConnectWise but open in Service Desk count:{reportDataItems.Count}");

                // The count includes requests moved in from the reopen loop because their
                // ConnectWise ticket was gone.
                _taskManager.Write($"Requests to sync count:{newRequests.Count}");
                // With no requests to create, only the reopen items are returned.
                if (!newRequests.Any())
                {
                    return reportDataItems;
                }

                // Requests are created one after another; a failure inside one is recorded on its
                // own item and does not stop the rest.
                foreach (var request in newRequests)
                {
                    var reportDataItem = RunSyncProcessAddRequestToConnectWise(
                        org,
                        generalSettings,
                        manageEngineSdpApiClient,
                        connectWiseApiClient,
                        connectWiseApiBoardData,
                        request,
                        manageEngineSdpConnectWiseMapping,
                        inputData
                        );
                    if (reportDataItem == null)
                    {
                        continue;
                    }
                    // Both successful and failed creates are reported; a failed one carries an
                    // error message and no ticket id.
                    reportDataItems.Add(reportDataItem);
                }
            }
            catch (ManageEngineSdpApiException apiEx) when (apiEx.IsUnauthorized)
            {
                // Credentials are broken — every remaining call in this org would fail the same way.
                _taskManager.WriteWarning($"ManageEngine auth failure during new request sync — " +
                    $"Please verify/regenerate credentials. " +
                    $"OrgId:'{org.Id}', Org:'{org.Name}'. Exception:'{apiEx}'.");
            }
            catch (Exception ex)
            {
                // Reaching this catch stops the remaining requests of this pass but keeps the
                // items already collected; the update pass still runs afterwards.
                _taskManager.WriteWarning($"Failed on sync of new requests from Manage Engine. OrgId:'{org.Id}', Org:'{org.Name}'. Exception:'{ex}'.");
            }
            // Returned both on success and after a caught failure.
            return reportDataItems;
        }

        /// <summary>
        /// RunSyncProcessAddRequestToConnectWise
        /// </summary>
        /// <param name="org"></param>
        /// <param name="generalSettings"></param>
        /// <param name="manageEngineSdpApiClient"></param>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="connectWiseApiBoardData"></param>
        /// <param name="request"></param>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="inputData"></param>
        /// <returns></returns>
        private ServiceDeskConnectWiseSyncReportDataItem RunSyncProcessAddRequestToConnectWise(
            Organization org,
            OrganizationGeneralSettings generalSettings,
            ManageEngineSdpApiClient manageEngineSdpApiClient,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiBoardData connectWiseApiBoardData,
            ManageEngineSdpRequest request,
            IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping,
            ServiceDeskConnectWiseSyncTaskInputDataModel inputData)
        {
            // One call creates one ticket, one link row, two cross-reference notes and an index
            // import.
            _taskManager.Write($"Start add request with id '{request.Id}' to ConnectWise.");
            // Filled before any API call, so a failed create still reports the request id and
            // subject.
            var reportDataItem = new ServiceDeskConnectWiseSyncReportDataItem
            {
                RequestId = request.Id,
                TicketName = request.Subject,
                Action = ServiceDeskConnectWiseSyncReportDataItemAction.Create,
                SourceApplication = ServiceDeskConnectWiseSyncReportApplication.ManageEngineSdp,
                DestinationApplication = ServiceDeskConnectWiseSyncReportApplication.ConnectWise,
            };
            try
            {
                // The full request is loaded for the description, urgency, priority, requester,
                // category and status used below; the list entry supplies only the id and subject
                // here.
                var manageEngineSdpFullRequest = manageEngineSdpApiClient.GetRequest(request.Id);
                // A blank Service Desk description is sent as a single space; other descriptions
                // are converted from HTML to Markdown.
                var connectWiseTicket = new ConnectWiseApiCreateTicketModel
                {
                    CompanyIdentifier = generalSettings.ManageEngineSdpSyncConnectWiseCompanyId,
                    Summary = manageEngineSdpFullRequest.Subject,
                    InitialDescription = string.IsNullOrWhiteSpace(manageEngineSdpFullRequest.Description) ? " " : ConvertHtmlToMarkdown(manageEngineSdpFullRequest.Description),
                    DueDate = manageEngineSdpFullRequest.DueByTime,
                    Severity = BuildConnectWiseTicketSeverity(manageEngineSdpConnectWiseMapping, manageEngineSdpFullRequest.Urgency),
                    PriorityName = BuildConnectWiseTicketPriority(manageEngineSdpConnectWiseMapping, manageEngineSdpFullRequest.Priority),
                    BoardName = connectWiseApiBoardData?.BoardInfo?.Name,
                    ContactEmailAddress = BuildConnectWiseTicketContactEmailAddressForCreateOperation(connectWiseApiClient, generalSettings.ManageEngineSdpSyncConnectWiseCompanyId, manageEngineSdpFullRequest.Requester),
                    TypeName = BuildConnectWiseTicketTypeForCreateOperation(connectWiseApiBoardData, manageEngineSdpFullRequest.Category),
                    SubTypeName = BuildConnectWiseTicketTypeSubTypeForCreateOperation(connectWiseApiBoardData, manageEngineSdpFullRequest.Category, manageEngineSdpFullRequest.SubCategory),
                    ItemName = BuildConnectWiseTicketTypeSubTypeItemForCreateOperation(connectWiseApiBoardData, manageEngineSdpFullRequest.Category, manageEngineSdpFullRequest.SubCategory, manageEngineSdpFullRequest.Item),
                    StatusName = BuildConnectWiseTicketStatusForCreateOperation(connectWiseApiBoardData, manageEngineSdpConnectWiseMapping, manageEngineSdpFullRequest.Status),
                };

                // The id ConnectWise returns is used for the link row, the cross-reference notes,
                // the report item and the index import.
                var ticketId = connectWiseApiClient.CreateTicket(connectWiseTicket);
                // ItemId holds the organization id, and the first mark is taken right after
                // creation.
                var manageEngineSdpConnectWiseTicket = new ManageEngineSdpConnectWiseTicket
                {
                    RequestId = request.Id,
                    TicketId = ticketId,
                    MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(MostRecentUpdateDelayInApplications),
                    CreatedDate = DateTime.Now,
                    UpdatedDate = DateTime.Now,
                    ItemId = org.Id,
                };
                // The link row is saved right after ticket creation so that a failure in the later
                // steps still leaves the ticket linked and it is not created twice.
                manageEngineSdpConnectWiseTicket.Id = _manageEngineSdpController.Value.AddManageEngineSdpConnectWiseTicket(manageEngineSdpConnectWiseTicket);

                // Both note helpers only log failures, so a missing note never undoes the create;
                // this text starts with the prefix that the notes sync filters out, so it never
                // comes back to Service Desk.
                AddTicketNote(connectWiseApiClient, ticketId, $"Autogenerated from Service Desk Request: {manageEngineSdpFullRequest.DisplayId}.");
                // Gives Service Desk users the ConnectWise ticket number; it is written after the
                // link row is stored.
                AddRequestNote(manageEngineSdpApiClient, manageEngineSdpFullRequest.Id, $"Connectwise Ticket Number: #{ticketId} Autogenerated.");

                // The notes just written changed both records, so the mark is moved past them to
                // stop the next run from seeing an update.
                manageEngineSdpConnectWiseTicket.MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(MostRecentUpdateDelayInApplications);
                manageEngineSdpConnectWiseTicket.UpdatedDate = DateTime.Now;
                // Saves the new mark on the same link row that was created above.
                _manageEngineSdpController.Value.UpdateManageEngineSdpConnectWiseTicket(manageEngineSdpConnectWiseTicket);

                // Set only after creation and link storage succeed, so a failed create leaves
                // TicketId at its default.
                reportDataItem.TicketId = ticketId;
                // Waits synchronously on the index import; a failure there only marks this item
                // with an error, because the ticket and link already exist.
                _azureIndexTicketImporter.ImportTicket(ticketId, inputData.SkipAfterHours, _taskManager.TopTask).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Failed to add request with id '{request.Id}' to ConnectWise. " +
                    $"OrgId:'{org.Id}', Org:'{org.Name}'. Exception:'{ex}'.");

                // Only the message is kept for the report; the full exception is already in the
                // task log.
                reportDataItem.ErrorMessage = ex.Message;
            }
            // Never null: both success and failure return this item.
            return reportDataItem;
        }

        /// <summary>
        /// Builds the report item for a Service Desk request that is closed in ConnectWise but
        /// still open in Service Desk. Returns null when the closed ConnectWise ticket no longer
        /// exists and the request should sync as a new one.
        /// </summary>
        private ServiceDeskConnectWiseSyncReportDataItem BuildClosedInConnectWiseOpenInServiceDeskReportItem(
            Organization org,
            ConnectWiseApiClient connectWiseApiClient,
            ManageEngineSdpConnectWiseTicket closedLink,
            ManageEngineSdpRequest request,
            IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping)
        {
            // The direction is ConnectWise to Service Desk, because the report explains
            // ConnectWise state that Service Desk does not show.
            var reportDataItem = new ServiceDeskConnectWiseSyncReportDataItem
            {
                RequestId = request.Id,
                TicketId = closedLink.TicketId,
                TicketName = request.Subject,
                Action = ServiceDeskConnectWiseSyncReportDataItemAction.ClosedInConnectWiseOpenInServiceDesk,
                SourceApplication = ServiceDeskConnectWiseSyncReportApplication.ConnectWise,
                DestinationApplication = ServiceDeskConnectWiseSyncReportApplication.ManageEngineSdp,
            };

            try
            {
                // The false flag differs from the update path's true; its meaning lives in the
                // client, so callers here keep the value they were given.
                var connectWiseTicket = connectWiseApiClient.TryGetTicket(closedLink.TicketId, out _, false);
                if (connectWiseTicket == null)
                {
                    // The closed CW ticket is gone — it does not block creating a fresh ticket.
                    _taskManager.Write($"ConnectWise ticket '{closedLink.TicketId}' of closed link no longer exists. " +
                        $"A new ticket will be created for request '{request.Id}'.");
                    return null;
                }
                // Keeps the request subject when present and falls back to the ticket summary only
                // when the subject is null.
                reportDataItem.TicketName ??= connectWiseTicket.Summary;

                // May be null when ConnectWise returns no status; the reason texts below then show
                // empty quotes.
                var connectWiseStatus = connectWiseTicket.Status?.Name;
                // A blank Service Desk status is worded as "an open status" in the reasons.
                var serviceDeskStatus = string.IsNullOrWhiteSpace(request.Status) ? "an open status" : $"'{request.Status}'";

                // An open ticket behind a closed link is never resynced by this run, so it is only
                // reported.
                if (!connectWiseTicket.IsClosed)
                {
                    reportDataItem.Reason = $"ConnectWise ticket is open (status '{connectWiseStatus}') but it no longer syncs: it was closed earlier " +
                        $"(closed in ConnectWise and reopened, or the request was unassigned from the technician and assigned back). Service Desk shows {serviceDeskStatus}.";
                    return reportDataItem;
                }

                // The ticket is still closed in CW.
                var mappedOpenStatus = string.IsNullOrWhiteSpace(connectWiseStatus) ? null : GetManageEngineMappingValue(manageEngineSdpConnectWiseMapping, ManageEngineSdpMappingFieldType.Status, connectWiseStatus);
                // Three outcomes follow: no mapping, a mapping that matches the current Service
                // Desk status, or a mapping that differs from it.
                if (mappedOpenStatus == null)
                {
                    // Without a mapping the sync could never have moved the request into a closed
                    // status.
                    reportDataItem.Reason = $"ConnectWise status '{connectWiseStatus}' has no Service Desk status mapping. Service Desk shows {serviceDeskStatus}.";
                }
                else if (string.Equals(mappedOpenStatus.Trim(), request.Status?.Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // Matching is trimmed and case-insensitive, so "Resolved " equals "resolved".
                    reportDataItem.Reason = $"ConnectWise status '{connectWiseStatus}' maps to Service Desk status '{mappedOpenStatus}', which Service Desk treats as open.";
                }
                else
                {
                    // The ticket closed and its mapped status differs from what Service Desk
                    // shows.
                    reportDataItem.Reason = $"ConnectWise status '{connectWiseStatus}' maps to Service Desk status '{mappedOpenStatus}' but Service Desk shows {serviceDeskStatus}: " +
                        $"the status update failed or the request was reopened in Service Desk.";
                }
            }
            catch (Exception ex)
            {
                // The item is still returned with a reason, so a request whose check failed is not
                // created again as a new ticket.
                _taskManager.WriteWarning($"Failed to check closed link for request '{request.Id}', ticket '{closedLink.TicketId}'. " +
                    $"OrgId:'{org.Id}', Org:'{org.Name}'. Exception:'{ex}'.");
                reportDataItem.Reason = "Could not check the ConnectWise ticket: " + ex.Message;
            }
            return reportDataItem;
        }

        /// <summary>
        /// RunSyncProcessUpdateExistingRequestsAndTickets
        /// </summary>
        /// <param name="org"></param>
        /// <param name="generalSettings"></param>
        /// <param name="manageEngineSdpApiClient"></param>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="connectWiseApiBoardData"></param>
        /// <param name="manageEngineSdpConnectWiseTickets"></param>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <returns></returns>
        private IEnumerable<ServiceDeskConnectWiseSyncReportDataItem> RunSyncProcessUpdateExistingRequestsAndTickets(
            Organization org,
            OrganizationGeneralSettings generalSettings,
            ManageEngineSdpApiClient manageEngineSdpApiClient,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiBoardData connectWiseApiBoardData,
            IEnumerable<ManageEngineSdpConnectWiseTicket> manageEngineSdpConnectWiseTickets,
            IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping)
        {
            // Each open link is checked independently, and only in the direction of the side that
            // changed last.
            _taskManager.Write("Start sync of existing requests and tickets.");
            var reportDataItems = new List<ServiceDeskConnectWiseSyncReportDataItem>();
            // A null list is logged as 0 and then returns an empty result.
            _taskManager.Write($"Existing manage engine sdp connect wise tickets count:{manageEngineSdpConnectWiseTickets?.Count() ?? 0}");

            if (manageEngineSdpConnectWiseTickets == null || !manageEngineSdpConnectWiseTickets.Any())
            {
                return reportDataItems;
            }

            // Links are processed one by one; ordinary per-item errors are caught inside
            // RunSyncProcessUpdateRequestAndTicket and come back as error items.
            foreach (var manageEngineSdpConnectWiseTicket in manageEngineSdpConnectWiseTickets)
            {
                try
                {
                    var itemReportDataItem = RunSyncProcessUpdateRequestAndTicket(
                        org,
                        generalSettings,
                        manageEngineSdpApiClient,
                        connectWiseApiClient,
                        connectWiseApiBoardData,
                        manageEngineSdpConnectWiseTicket,
                        manageEngineSdpConnectWiseMapping);
                    // A null result means there was nothing to report, for example no change on
                    // either side or a link closed without a report line.
                    if (itemReportDataItem != null)
                    {
                        reportDataItems.Add(itemReportDataItem);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is passed up through RunSyncProcess to the task manager.
                    throw;
                }
                catch (ManageEngineSdpApiException apiEx) when (apiEx.IsUnauthorized)
                {
                    // Credentials are now broken — stop this org's run.
                    _taskManager.WriteWarning($"Skipping remaining ticket updates " +
                        $"due to ManageEngine auth failure — Please verify/regenerate credentials. " +
                        $"OrgId:'{org.Id}', Org:'{org.Name}', " +
                        $"Request Id '{manageEngineSdpConnectWiseTicket.RequestId}', Ticket Id '{manageEngineSdpConnectWiseTicket.TicketId}'. {apiEx.Message}");
                    // Breaks out after the first unauthorized error; items already processed keep
                    // their report entries.
                    break;
                }
            }
            return reportDataItems;
        }

        /// <summary>
        /// RunSyncProcessUpdateRequestAndTicket
        /// </summary>
        /// <param name="org"></param>
        /// <param name="generalSettings"></param>
        /// <param name="manageEngineSdpApiClient"></param>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="connectWiseApiBoardData"></param>
        /// <param name="manageEngineSdpConnectWiseTicket"></param>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <returns></returns>
        private ServiceDeskConnectWiseSyncReportDataItem RunSyncProcessUpdateRequestAndTicket(
            Organization org,
            OrganizationGeneralSettings generalSettings,
            ManageEngineSdpApiClient manageEngineSdpApiClient,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiBoardData connectWiseApiBoardData,
            ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket,
            IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping)
        {
            // The link row's own id is logged, not the request id or ticket id.
            _taskManager.Write($"Start check if updating required for item with id '{manageEngineSdpConnectWiseTicket.Id}'.");
            // Source and destination stay unset here and are filled in once the side that changed
            // last is known.
            var reportDataItem = new ServiceDeskConnectWiseSyncReportDataItem
            {
                RequestId = manageEngineSdpConnectWiseTicket.RequestId,
                TicketId = manageEngineSdpConnectWiseTicket.TicketId,
                Action = ServiceDeskConnectWiseSyncReportDataItemAction.Update,
            };
            try
            {
                // Stays null only when Service Desk answers "not found" for this request id.
                ManageEngineSdpRequest manageEngineSdpApiFullRequest;
                try
                {
                    // A missing request is turned into null so the verify step auto-closes the
                    // ticket; any other API error propagates.
                    manageEngineSdpApiFullRequest = manageEngineSdpApiClient.GetRequest(manageEngineSdpConnectWiseTicket.RequestId);
                }
                catch (ManageEngineSdpApiException apiEx) when (apiEx.IsNotFound)
                {
                    // Null is the signal for the request-not-found auto-close in the verify step.
                    manageEngineSdpApiFullRequest = null;
                }

                // The verify step both checks and acts: it may auto-close the ticket and close the
                // link before returning.
                var verifyRequestResult = VerifyManageEngineRequestBeforeUpdate(org, generalSettings, connectWiseApiClient, manageEngineSdpConnectWiseTicket, manageEngineSdpApiFullRequest);
                // Item1 false means the item was handled (auto-closed, skipped or failed) and
                // Item2 is its report item, which may be null when nothing needs reporting.
                if (!verifyRequestResult.Item1)
                {
                    return verifyRequestResult.Item2;
                }

                // The true flag here differs from the false used in the closed-link and auto-close
                // paths; the client defines its meaning.
                var connectWiseApiFullTicket = connectWiseApiClient.TryGetTicket(manageEngineSdpConnectWiseTicket.TicketId, out var connectWiseApiError, true);
                // A missing or forbidden ticket closes the link without a report item, so it no
                // longer counts as open on later runs.
                if (connectWiseApiFullTicket == null)
                {
                    // ConnectWise ticket missing or inaccessible: log and close the link.
                    _taskManager.Write($"ConnectWise ticket not found or access forbidden — marking as closed. " +
                        $"OrgId:'{org.Id}', Org:'{org.Name}', Request Id '{manageEngineSdpConnectWiseTicket.RequestId}', " +
                        $"Ticket Id '{manageEngineSdpConnectWiseTicket.TicketId}'. " +
                        $"{(connectWiseApiError != null ? $"CW Message: {ConnectWiseApiClient.ParseApiExceptionMessage(connectWiseApiError)}" : string.Empty)}");
                    // The link is closed without moving the sync mark; closed links are not loaded
                    // into the update pass again.
                    manageEngineSdpConnectWiseTicket.IsTicketClosed = true;
                    manageEngineSdpConnectWiseTicket.UpdatedDate = DateTime.Now;
                    _manageEngineSdpController.Value.UpdateManageEngineSdpConnectWiseTicket(manageEngineSdpConnectWiseTicket);
                    return null;
                }

                // The stored mark is UTC from DateTime.UtcNow; the two application timestamps are
                // compared against it directly, so both must be UTC for the freshness test to
                // hold.
                var sourceApplication = GetSourceApplicationForUpdate(manageEngineSdpConnectWiseTicket.MostRecentUpdateDateUtc, manageEngineSdpApiFullRequest.LastUpdatedTime, connectWiseApiFullTicket.LastUpdated.HasValue ? connectWiseApiFullTicket.LastUpdated.Value.DateTime : null);
                // Null means neither side changed since the mark, or neither side has a date; no
                // fields are copied in that case.
                if (sourceApplication == null)
                {
                    // ConnectWise may have closed the ticket while the request remained open in ManageEngine.
                    // Without this close-only path, the mapping keeps checking the same closed ticket forever.
                    if (connectWiseApiFullTicket.IsClosed)
                    {
                        // This closes the link without writing to either system and without a
                        // report item.
                        MarkLinkClosedBecauseConnectWiseTicketClosed(org, manageEngineSdpConnectWiseTicket, connectWiseApiFullTicket);
                    }
                    return null;
                }
                // From here on the request is known to be non-null, because the verify step
                // returns early when it is null.
                reportDataItem.SourceApplication = sourceApplication.Value;

                // Every copied field comes from the side that changed last, so one run never
                // merges fields from both sides.
                if (sourceApplication == ServiceDeskConnectWiseSyncReportApplication.ManageEngineSdp)
                {
                    // The report name comes from the source record: the request subject here, the
                    // ticket summary in the other branch.
                    reportDataItem.TicketName = manageEngineSdpApiFullRequest.Subject;
                    reportDataItem.DestinationApplication = ServiceDeskConnectWiseSyncReportApplication.ConnectWise;
                    // Any failure in the update is rethrown, recorded as an error item by the
                    // outer catch, and the mark is not moved, so the link is retried next run.
                    RunSyncProcessUpdateTicketAtConnectWise(
                        generalSettings,
                        connectWiseApiClient,
                        connectWiseApiBoardData,
                        manageEngineSdpConnectWiseTicket,
                        connectWiseApiFullTicket,
                        manageEngineSdpApiFullRequest,
                        manageEngineSdpConnectWiseMapping);
                }
                else
                {
                    // ConnectWise changed last, so the request fields and the ConnectWise notes
                    // are copied to Service Desk.
                    reportDataItem.TicketName = connectWiseApiFullTicket.Summary;
                    reportDataItem.DestinationApplication = ServiceDeskConnectWiseSyncReportApplication.ManageEngineSdp;
                    RunSyncProcessUpdateTicketAtManageEngine(
                        manageEngineSdpApiClient,
                        manageEngineSdpConnectWiseTicket,
                        connectWiseApiClient,
                        connectWiseApiFullTicket,
                        manageEngineSdpApiFullRequest,
                        manageEngineSdpConnectWiseMapping);
                }

                // Closing the link happens only here and is saved together with the new mark
                // below.
                switch (sourceApplication)
                {
                    // Only a ConnectWise-sourced update closes the link; a ticket closed in
                    // ConnectWise but overwritten from Service Desk stays linked so the next run
                    // can catch it.
                    case ServiceDeskConnectWiseSyncReportApplication.ConnectWise when connectWiseApiFullTicket.IsClosed:
                        _taskManager.Write($"ConnectWise ticket '{connectWiseApiFullTicket.Id}' is closed (status '{connectWiseApiFullTicket.Status?.Name}'). Marking link as closed " +
                            $"after the update. OrgId:'{org.Id}', Request Id '{manageEngineSdpConnectWiseTicket.RequestId}'.");
                        // The flag is saved by the update call below, so the link is closed only
                        // when the field copy succeeded.
                        manageEngineSdpConnectWiseTicket.IsTicketClosed = true;
                        break;
                }

                // The mark is saved after both sides were written, with the delay, so those writes
                // read as older than the mark next time.
                manageEngineSdpConnectWiseTicket.MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(MostRecentUpdateDelayInApplications);
                // UpdatedDate uses local time, while the mark stays in UTC.
                manageEngineSdpConnectWiseTicket.UpdatedDate = DateTime.Now;
                // A single save stores both the new mark and any closed flag set above.
                _manageEngineSdpController.Value.UpdateManageEngineSdpConnectWiseTicket(manageEngineSdpConnectWiseTicket);
            }
            catch (OperationCanceledException)
            {
                // Cancellation passes through without becoming an error item.
                throw;
            }
            catch (ManageEngineSdpApiException apiEx) when (apiEx.IsUnauthorized)
            {
                // Re-throw so the item loop can abort the whole org run.
                throw;
            }
            catch (Exception ex)
            {
                // All other failures become an error item for this link; the mark stays where it
                // was, so the same link is tried again next run.
                _taskManager.WriteWarning($"Failed to update between ConnectWise and Manage Engine. " +
                    $"OrgId:'{org.Id}', Org:'{org.Name}', " +
                    $"Request Id '{manageEngineSdpConnectWiseTicket.RequestId}', Ticket Id '{manageEngineSdpConnectWiseTicket.TicketId}'. Exception:'{ex}'.");

                // The report item returned below carries this message in the Error Message column.
                reportDataItem.ErrorMessage = ex.Message;
            }
            return reportDataItem;
        }

        /// <summary>
        /// Closes the link only when ConnectWise reports the ticket closed and neither side has
        /// changed since the mark; it neither reports nor moves the mark.
        /// </summary>
        private void MarkLinkClosedBecauseConnectWiseTicketClosed(
            Organization org,
            ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket,
            ConnectWiseApiTicket connectWiseTicket)
        {
            _taskManager.Write($"ConnectWise ticket '{connectWiseTicket.Id}' is closed (status '{connectWiseTicket.Status?.Name}'). Marking link as closed. " +
                $"OrgId:'{org.Id}', Org:'{org.Name}', Request Id '{manageEngineSdpConnectWiseTicket.RequestId}'.");

            // The mark is left as it was because no fields were copied.
            manageEngineSdpConnectWiseTicket.IsTicketClosed = true;
            manageEngineSdpConnectWiseTicket.UpdatedDate = DateTime.Now;
            _manageEngineSdpController.Value.UpdateManageEngineSdpConnectWiseTicket(manageEngineSdpConnectWiseTicket);
        }

        /// <summary>
        /// VerifyManageEngineRequestBeforeUpdate
        /// </summary>
        /// <param name="generalSettings"></param>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="manageEngineSdpConnectWiseTicket"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        private (bool, ServiceDeskConnectWiseSyncReportDataItem) VerifyManageEngineRequestBeforeUpdate(
            Organization org,
            OrganizationGeneralSettings generalSettings,
            ConnectWiseApiClient connectWiseApiClient,
            ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket,
            ManageEngineSdpRequest request)
        {
            // The action starts as technician-unassigned and is switched to request-not-found only
            // when the request is null.
            var reportDataItem = new ServiceDeskConnectWiseSyncReportDataItem
            {
                RequestId = manageEngineSdpConnectWiseTicket.RequestId,
                TicketId = manageEngineSdpConnectWiseTicket.TicketId,
                TicketName = request?.Subject,
                Action = ServiceDeskConnectWiseSyncReportDataItemAction.AutoCloseTechnicianUnassigned,
                SourceApplication = ServiceDeskConnectWiseSyncReportApplication.ManageEngineSdp,
                DestinationApplication = ServiceDeskConnectWiseSyncReportApplication.ConnectWise,
            };
            // Returns true only when the request exists and is still assigned to the configured
            // technician; the caller continues with field sync only in that case.
            try
            {
                // Null comes from a not-found response in RunSyncProcessUpdateRequestAndTicket.
                if (request == null)
                {
                    // The action is switched so the report separates a missing request from an
                    // unassigned one.
                    reportDataItem.Action = ServiceDeskConnectWiseSyncReportDataItemAction.AutoCloseRequestNotFound;
                    _taskManager.Write($"ManageEngine request not found. " +
                        $"Related ticket at ConnectWise will be closed. " +
                        $"OrgId:'{org.Id}', Org:'{org.Name}', " +
                        $"Request Id '{manageEngineSdpConnectWiseTicket.RequestId}', Ticket Id: {manageEngineSdpConnectWiseTicket.TicketId}.");
                    // The auto-close result is returned unchanged, and its first value is always
                    // false.
                    return AutoCloseConnectWiseTicket(org, generalSettings, connectWiseApiClient, manageEngineSdpConnectWiseTicket, reportDataItem, CwTicketAutoClosedByCYNEDEXRequestNotFound);
                }

                // Technician match is trimmed and case-insensitive; a request with no technician
                // or no email counts as unassigned.
                if (request.Technician == null ||
                    string.IsNullOrWhiteSpace(request.Technician.EmailId) ||
                    !string.Equals(request.Technician.EmailId.Trim(), generalSettings.ManageEngineSdpSyncTechnicianEmailId.Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    // The configured email is known to be non-blank because organization
                    // verification rejects a blank technician email.
                    _taskManager.Write($"Request with id: {request.Id} is unassigned from our technician. " +
                        $"Related ticket at ConnectWise will be closed. Ticket Id: {manageEngineSdpConnectWiseTicket.TicketId}.");
                    // Uses the technician-unassigned note text and keeps the action set when the
                    // item was built.
                    return AutoCloseConnectWiseTicket(org, generalSettings, connectWiseApiClient, manageEngineSdpConnectWiseTicket, reportDataItem, CwTicketAutoClosedByCYNEDEXTechnicianUnassigned);
                }
                // The null report item is ignored because the caller continues with the update.
                return (true, null);
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning($"Failed to verify Manage Engine Request before update. " +
                    $"OrgId:'{org.Id}', Org:'{org.Name}', " +
                    $"Request Id '{manageEngineSdpConnectWiseTicket.RequestId}', Ticket Id '{manageEngineSdpConnectWiseTicket.TicketId}'. Exception:'{ex}'.");

                // Returning false makes the caller stop this link and report the error; the link
                // stays open, so the check runs again next time.
                reportDataItem.ErrorMessage = ex.Message;
                // The error item keeps the auto-close action chosen earlier.
                return (false, reportDataItem);
            }
        }

        /// <summary>
        /// AutoCloseConnectWiseTicket
        /// </summary>
        /// <param name="org"></param>
        /// <param name="generalSettings"></param>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="manageEngineSdpConnectWiseTicket"></param>
        /// <param name="reportItem"></param>
        /// <param name="closeNoteText">Reason note added to the closed ConnectWise ticket.</param>
        /// <returns></returns>
        private (bool, ServiceDeskConnectWiseSyncReportDataItem) AutoCloseConnectWiseTicket(
            Organization org,
            OrganizationGeneralSettings generalSettings,
            ConnectWiseApiClient connectWiseApiClient,
            ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket,
            ServiceDeskConnectWiseSyncReportDataItem reportItem,
            string closeNoteText)
        {
            // Missing ticket, ticket already closed, missing close status and a successful close
            // all return false so the caller never continues to a field update.
            var connectWiseTicketResult = connectWiseApiClient.TryGetTicket(manageEngineSdpConnectWiseTicket.TicketId, out var connectWiseTicketError, false);
            // The ticket summary fills the report name only when the request subject was
            // unavailable, for example when the request no longer exists.
            reportItem.TicketName ??= connectWiseTicketResult?.Summary;

            // Three outcomes close the link without a report line: a missing or forbidden ticket
            // here, and an already closed ticket below.
            if (connectWiseTicketResult == null)
            {
                // The ticket no longer exists or is inaccessible.
                // Mark our link as closed so the next sync stops retrying this ticket.
                _taskManager.Write($"ConnectWise ticket not found or access forbidden — marking as closed. " +
                    $"OrgId:'{org.Id}', Org:'{org.Name}', Request Id '{manageEngineSdpConnectWiseTicket.RequestId}', " +
                    $"Ticket Id '{manageEngineSdpConnectWiseTicket.TicketId}'. " +
                    $"{(connectWiseTicketError != null ? $"CW Message: {ConnectWiseApiClient.ParseApiExceptionMessage(connectWiseTicketError)}" : string.Empty)}");
                // The mark is not moved because nothing was written to either system.
                manageEngineSdpConnectWiseTicket.IsTicketClosed = true;
                manageEngineSdpConnectWiseTicket.UpdatedDate = DateTime.Now;
                _manageEngineSdpController.Value.UpdateManageEngineSdpConnectWiseTicket(manageEngineSdpConnectWiseTicket);
                // A null report item means nothing is reported for this ticket.
                return (false, null);
            }

            // Checked before the close status setting, so a closed ticket needs no configured
            // status.
            if (connectWiseTicketResult.IsClosed)
            {
                // Ticket is already closed (e.g. an earlier sync run auto-closed it).
                // Just mirror that state locally and move on.
                _taskManager.Write($"Ticket with id:'{connectWiseTicketResult.Id}' is already closed.");
                // Only the link is updated; ConnectWise is not touched.
                manageEngineSdpConnectWiseTicket.IsTicketClosed = true;
                manageEngineSdpConnectWiseTicket.UpdatedDate = DateTime.Now;
                _manageEngineSdpController.Value.UpdateManageEngineSdpConnectWiseTicket(manageEngineSdpConnectWiseTicket);
                return (false, null);
            }

            // Without a configured close status the ticket stays open and the link stays open, so
            // the same error is reported on every run until it is set.
            if (string.IsNullOrWhiteSpace(generalSettings.ManageEngineSdpSyncCwUnassignedRequestAutoCloseStatusName))
            {
                // The same status name setting is used for both the request-not-found and the
                // technician-unassigned auto-close.
                var message = "Unassigned Request Auto-Close Status Name is empty at Organization General Settings";
                _taskManager.WriteWarning(message);
                reportItem.ErrorMessage = message;
                // The link is left open, so this error appears in every report until the setting
                // is filled in.
                return (false, reportItem);
            }

            // Statuses are matched against the ticket's own board, not the configured sync board,
            // trimmed and case-insensitive.
            var autoCloseStatus = connectWiseApiClient
                .GetBoardStatuses(connectWiseTicketResult.Board.Id)
                .FirstOrDefault(x => string.Equals(x.Name.Trim(), generalSettings.ManageEngineSdpSyncCwUnassignedRequestAutoCloseStatusName.Trim(), StringComparison.InvariantCultureIgnoreCase));
            // A status name missing from the ticket's board leaves both the ticket and the link
            // open, so the report shows the error on each run.
            if (autoCloseStatus == null)
            {
                // The message names the ticket's board, which can differ from the configured sync
                // board.
                var message = $"Status of ticket is not updated. Cannot find related status " +
                    $"'{generalSettings.ManageEngineSdpSyncCwUnassignedRequestAutoCloseStatusName}' at board '{connectWiseTicketResult.Board.Name}'.";
                _taskManager.WriteWarning(message);
                reportItem.ErrorMessage = message;
                return (false, reportItem);
            }

            // The ticket is moved to the configured status; this method does not check whether
            // that status actually closes the ticket.
            connectWiseApiClient.UpdateTicketStatus(connectWiseTicketResult.Id, autoCloseStatus.Id);
            // The link is closed right after the status change and before the note, so a failing
            // note does not cause another close attempt.
            manageEngineSdpConnectWiseTicket.IsTicketClosed = true;
            manageEngineSdpConnectWiseTicket.UpdatedDate = DateTime.Now;
            _manageEngineSdpController.Value.UpdateManageEngineSdpConnectWiseTicket(manageEngineSdpConnectWiseTicket);

            // A failure here is thrown to the verify step's catch, which reports it as an error
            // while the link stays closed.
            connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
            {
                TicketId = connectWiseTicketResult.Id,
                Text = closeNoteText,
                MarkAsDiscussion = true,
            });
            // A successful close returns the item so the auto-close is reported.
            return (false, reportItem);
        }

        /// <summary>
        /// RunSyncProcessUpdateTicketAtConnectWise
        /// </summary>
        /// <param name="generalSettings"></param>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="connectWiseApiBoardData"></param>
        /// <param name="manageEngineSdpConnectWiseTicket"></param>
        /// <param name="connectWiseTicket"></param>
        /// <param name="manageEngineSdpRequest"></param>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        private void RunSyncProcessUpdateTicketAtConnectWise(
            OrganizationGeneralSettings generalSettings,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiBoardData connectWiseApiBoardData,
            ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket,
            ConnectWiseApiTicket connectWiseTicket,
            ManageEngineSdpRequest manageEngineSdpRequest,
            IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping)
        {
            // Service Desk changed last, so its request fields overwrite the ticket.
            _taskManager.Write($"Start updating ticket with id '{manageEngineSdpConnectWiseTicket.TicketId}' at ConnectWise.");
            try
            {
                // Unlike the create path, the requester email is sent without checking for an
                // active ConnectWise contact, and the board is named from settings, not from the
                // looked-up board data.
                var connectWiseTicketModel = new ConnectWiseApiUpdateTicketModel
                {
                    Id = manageEngineSdpConnectWiseTicket.TicketId,
                    Summary = manageEngineSdpRequest.Subject,
                    InitialDescription = ConvertHtmlToMarkdown(manageEngineSdpRequest.Description),
                    DueDate = manageEngineSdpRequest.DueByTime,
                    ContactEmailAddress = manageEngineSdpRequest.Requester?.EmailId,
                    Severity = BuildConnectWiseTicketSeverity(manageEngineSdpConnectWiseMapping, manageEngineSdpRequest.Urgency),
                    PriorityName = BuildConnectWiseTicketPriority(manageEngineSdpConnectWiseMapping, manageEngineSdpRequest.Priority),
                    BoardName = generalSettings.ManageEngineSdpSyncConnectWiseBoardName,
                    TypeName = null, // Type\Subtype names are from different contexts, therefore they are cleared.
                    SubTypeName = null,
                    ItemName = connectWiseTicket.Item?.Name,
                    StatusName = BuildConnectWiseTicketStatusForUpdateOperation(connectWiseApiBoardData, manageEngineSdpConnectWiseMapping, manageEngineSdpRequest.Status),
                };
                // The field update runs first; if it throws, the description call is skipped.
                connectWiseApiClient.UpdateTicket(connectWiseTicketModel);
                // The description is written in a separate call after the main update.
                connectWiseApiClient.UpdateTicketInitialDescription(connectWiseTicketModel.Id, connectWiseTicketModel.InitialDescription);
            }
            catch (Exception ex)
            {
                // Rethrown so the caller records the error and leaves the mark unchanged.
                _taskManager.WriteWarning($"Failed to update ticket with id '{manageEngineSdpConnectWiseTicket.TicketId}'. Exception:'{ex}'.");
                throw;
            }
        }

        /// <summary>
        /// RunSyncProcessUpdateTicketAtManageEngine
        /// </summary>
        /// <param name="manageEngineSdpApiClient"></param>
        /// <param name="manageEngineSdpConnectWiseTicket"></param>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="connectWiseTicket"></param>
        /// <param name="manageEngineSdpRequest"></param>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        private void RunSyncProcessUpdateTicketAtManageEngine(
            ManageEngineSdpApiClient manageEngineSdpApiClient,
            ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWiseApiTicket connectWiseTicket,
            ManageEngineSdpRequest manageEngineSdpRequest,
            IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping)
        {
            // ConnectWise changed last, so its ticket fields and notes overwrite the request.
            _taskManager.Write($"Start updating request with id '{manageEngineSdpConnectWiseTicket.RequestId}' at Manage Engine.");
            try
            {
                // The ticket description is read with its own API call instead of from the ticket
                // model already loaded.
                var connectWiseTicketInitialDescription = connectWiseApiClient.GetTicketInitialDescription(connectWiseTicket.Id);
                // The raw ConnectWise status name is kept for both the mapping and the
                // unmapped-status retry check.
                var ticketStatusName = connectWiseTicket.Status?.Name;
                // Category, subcategory and item are copied from the current request, so this
                // update never changes them.
                var manageEngineSdpRequestToUpdate = new ManageEngineSdpRequest
                {
                    Id = manageEngineSdpConnectWiseTicket.RequestId,
                    Subject = connectWiseTicket.Summary,
                    Description = ConvertMarkdownToHtml(connectWiseTicketInitialDescription),
                    DueByTime = BuildManageEngineDueDate(connectWiseTicket.DueDate, manageEngineSdpRequest),
                    Urgency = BuildManageEngineRequestUrgency(manageEngineSdpConnectWiseMapping, connectWiseTicket.Severity),
                    Priority = BuildManageEngineRequestPriority(manageEngineSdpConnectWiseMapping, connectWiseTicket.PriorityName),
                    Status = BuildManageEngineRequestStatus(manageEngineSdpConnectWiseMapping, ticketStatusName),
                    Category = manageEngineSdpRequest.Category,
                    SubCategory = manageEngineSdpRequest.SubCategory,
                    Item = manageEngineSdpRequest.Item,
                };
                // A blank status counts as known; only a non-blank status without any mapping may
                // trigger the retry below.
                var statusIsKnown = string.IsNullOrWhiteSpace(ticketStatusName) ||
                    GetManageEngineMappingValue(manageEngineSdpConnectWiseMapping, ManageEngineSdpMappingFieldType.Status, ticketStatusName) != null;
                // The first attempt sends the mapped status or, when there is no mapping, the
                // ConnectWise status name as it is.
                try
                {
                    // A failure that does not meet the retry condition below goes straight to the
                    // outer catch and is rethrown.
                    manageEngineSdpApiClient.UpdateRequest(manageEngineSdpRequestToUpdate);
                }
                catch (ManageEngineSdpApiException statusEx) when (!statusIsKnown && !statusEx.IsUnauthorized && !statusEx.IsNotFound &&
                    !string.Equals(manageEngineSdpRequestToUpdate.Status, manageEngineSdpRequest.Status, StringComparison.InvariantCultureIgnoreCase))
                {
                    // ManageEngine does not accept a status it has not been configured with. Keep the
                    // request's current status instead of failing the whole update.
                    _taskManager.WriteWarning($"Manage Engine rejected unmapped status:'{manageEngineSdpRequestToUpdate.Status}' for request id '{manageEngineSdpConnectWiseTicket.RequestId}'. " +
                        $"The current status '{manageEngineSdpRequest.Status}' is kept. Add a Status mapping for it. Exception:'{statusEx.Message}'.");
                    // For example, the ConnectWise status "Waiting Vendor" with no mapping is
                    // first sent as is; if Service Desk rejects it, the request's current status
                    // is sent instead.
                    manageEngineSdpRequestToUpdate.Status = manageEngineSdpRequest.Status;
                    // Second attempt with the current Service Desk status; if it fails too, the
                    // exception propagates.
                    manageEngineSdpApiClient.UpdateRequest(manageEngineSdpRequestToUpdate);
                }

                // Notes are copied only after the request update succeeded, and only from
                // ConnectWise to Service Desk.
                RunSyncProcessUpdateTicketNotesAtManageEngine(connectWiseApiClient, manageEngineSdpApiClient, manageEngineSdpConnectWiseTicket);
            }
            catch (Exception ex)
            {
                // Rethrown so the caller records the error and leaves the mark unchanged, meaning
                // the whole copy is retried next run.
                _taskManager.WriteWarning($"Failed to update request with id '{manageEngineSdpConnectWiseTicket.RequestId}'. Exception:'{ex}'.");
                throw;
            }
        }

        /// <summary>
        /// RunSyncProcessUpdateTicketNotesAtManageEngine
        /// </summary>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="manageEngineSdpApiClient"></param>
        /// <param name="manageEngineSdpConnectWiseTicket"></param>
        private void RunSyncProcessUpdateTicketNotesAtManageEngine(
            ConnectWiseApiClient connectWiseApiClient,
            ManageEngineSdpApiClient manageEngineSdpApiClient,
            ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket)
        {
            // Discussion notes and time entries are each kept in step with their own set of note
            // link rows.
            _taskManager.Write($"Start updating request notes for request id '{manageEngineSdpConnectWiseTicket.RequestId}' at Manage Engine.");
            try
            {
                // Discussion notes are synced before time entries; the first failure stops the
                // second pass.
                Task.Run(async () => await RunSyncProcessUpdateRequestNotesByCwNotesEntries(connectWiseApiClient, manageEngineSdpApiClient, manageEngineSdpConnectWiseTicket)).GetAwaiter().GetResult();
                // Time entries are copied the same way as discussion notes, using time-entry link
                // rows.
                Task.Run(async () => await RunSyncProcessUpdateRequestNotesByCwTimeEntriesNotes(connectWiseApiClient, manageEngineSdpApiClient, manageEngineSdpConnectWiseTicket)).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // Rethrown to RunSyncProcessUpdateTicketAtManageEngine, which logs again and
                // rethrows to the caller.
                _taskManager.WriteWarning($"Failed to update request notes for request id '{manageEngineSdpConnectWiseTicket.RequestId}'. Exception:'{ex}'.");
                throw;
            }
        }

        /// <summary>
        /// RunSyncProcessUpdateRequestNotesByCwNotesEntries
        /// </summary>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="manageEngineSdpApiClient"></param>
        /// <param name="manageEngineSdpConnectWiseTicket"></param>
        private async Task RunSyncProcessUpdateRequestNotesByCwNotesEntries(
            ConnectWiseApiClient connectWiseApiClient,
            ManageEngineSdpApiClient manageEngineSdpApiClient,
            ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket)
        {
            // Each failure is logged and rethrown, so a single failure ends note sync for this
            // link.
            try
            {
                // The add, update and remove steps below all compare the same two lists loaded
                // next.
                _taskManager.Write("Update request notes by Cw notes entries.");
                // False is the counterpart of the true flag used for time entries, so these are
                // the discussion-note link rows.
                var manageEngineSdpConnectWiseTicketNotes = await _manageEngineSdpController.Value.GetManageEngineSdpConnectWiseTicketNotes(manageEngineSdpConnectWiseTicket.Id, false);
                // Notes for the linked ticket; the true flag's meaning lies in the client.
                var connectWiseTicketNotes = await connectWiseApiClient.GetTicketNotes(manageEngineSdpConnectWiseTicket.TicketId, true);

                // connectWiseTicketNotes contains ticket Description as first element.
                _taskManager.Write($"Total notes count:{connectWiseTicketNotes.Count()}.");
                // The first ConnectWise note is the ticket description, which travels through the
                // request description instead, and the note this sync wrote at creation must not
                // echo back into Service Desk. Both are dropped before diffing so they are never
                // added, and any earlier link to them would be removed.
                connectWiseTicketNotes = connectWiseTicketNotes.Skip(1).Where(n => !n.Text.StartsWith("Autogenerated from Service Desk Request:", StringComparison.InvariantCultureIgnoreCase));
                // The Skip/Where query is lazy, so this Count and each later use enumerate the
                // filtered notes again.
                _taskManager.Write($"Total notes count after filter:{connectWiseTicketNotes.Count()}");

                // A note is new when no stored link row carries its ConnectWise id; duplicate ids
                // in the stored rows are tolerated because only existence is checked here.
                var notesToAdd = connectWiseTicketNotes.Where(c => !manageEngineSdpConnectWiseTicketNotes.Any(m => m.TicketNoteId == c.Id)).ToList();
                // New notes are added to Service Desk before updates and removals run.
                _taskManager.Write($"Total new notes to add: {notesToAdd.Count}");
                // Each added note gets its own link row right after the Service Desk call, so a
                // failure partway through leaves earlier notes linked.
                foreach (var connectWiseTicketNote in notesToAdd)
                {
                    // The author is the member name, or the creator when that is null; the note is
                    // visible to the requester and notifies the technician.
                    var manageEngineSdpRequestNote = new ManageEngineSdpRequestNote
                    {
                        RequestId = manageEngineSdpConnectWiseTicket.RequestId,
                        Description = BuildRequestNoteHtmlDescription(
                            connectWiseTicketNote.MemberName ?? connectWiseTicketNote.CreatedBy,
                            connectWiseTicketNote.DateCreated,
                            connectWiseTicketNote.Text
                            ),
                        AddToLinkedRequests = false,
                        NotifyTechnician = true,
                        ShowToRequester = true,
                    };
                    // The returned Service Desk note id is stored so later edits and removals can
                    // target the same note.
                    var manageEngineSdpRequestNoteId = manageEngineSdpApiClient.AddRequestNote(manageEngineSdpRequestNote);
                    // The mark is placed a few seconds ahead so the note just copied is not seen
                    // as edited on the next run.
                    await _manageEngineSdpController.Value.AddManageEngineSdpConnectWiseTicketNote(new ManageEngineSdpConnectWiseTicketNote
                    {
                        ManageEngineSdpConnectWiseTicketId = manageEngineSdpConnectWiseTicket.Id,
                        TicketNoteId = connectWiseTicketNote.Id,
                        RequestNoteId = manageEngineSdpRequestNoteId,
                        MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(MostRecentUpdateDelayInApplications),
                        IsTimeEntryNote = false,
                    });
                }

                // A note is updated only when a link row with its ConnectWise id exists.
                var notesToUpdate = connectWiseTicketNotes.Where(c => manageEngineSdpConnectWiseTicketNotes.Any(m => c.Id == m.TicketNoteId)).ToList();
                _taskManager.Write($"Total existing notes to update: {notesToUpdate.Count}");
                foreach (var noteToUpdate in notesToUpdate)
                {
                    // A note without an edit time is skipped because freshness cannot be judged.
                    if (!noteToUpdate.LastUpdated.HasValue)
                    {
                        _taskManager.Write($"Last update date don't exist for note id: '{noteToUpdate.Id}'.");
                        continue;
                    }

                    // Safe to take the first row because the update set was built only from notes
                    // that have a matching stored row.
                    var manageEngineSdpConnectWiseTicketNote = manageEngineSdpConnectWiseTicketNotes.First(x => x.TicketNoteId == noteToUpdate.Id);
                    // Notes whose ConnectWise edit time is earlier than the stored mark were
                    // written by this sync or already copied; only later edits are pushed again.
                    if (noteToUpdate.LastUpdated.Value.DateTime < manageEngineSdpConnectWiseTicketNote.MostRecentUpdateDateUtc)
                    {
                        // For example, a mark of 10:00:05 and a note edited at 10:00:02 counts as
                        // up to date.
                        _taskManager.Write($"Note id: '{noteToUpdate.Id}' is up to date.");
                        continue;
                    }
                    // Each update has its own catch, so one failed note does not stop the others.
                    try
                    {
                        // The whole note body is rebuilt and replaces the Service Desk note text.
                        var manageEngineSdpRequestNote = new ManageEngineSdpRequestNote
                        {
                            Id = manageEngineSdpConnectWiseTicketNote.RequestNoteId,
                            RequestId = manageEngineSdpConnectWiseTicket.RequestId,
                            Description = BuildRequestNoteHtmlDescription(
                            noteToUpdate.MemberName ?? noteToUpdate.CreatedBy,
                            noteToUpdate.DateCreated,
                            noteToUpdate.Text
                            ),
                            AddToLinkedRequests = false,
                            NotifyTechnician = true,
                            ShowToRequester = true,
                        };
                        // Writes to the Service Desk note id stored in the link row.
                        manageEngineSdpApiClient.UpdateRequestNote(manageEngineSdpRequestNote);

                        // The mark is moved only after the Service Desk update succeeded.
                        manageEngineSdpConnectWiseTicketNote.MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(MostRecentUpdateDelayInApplications);
                        // Saves the new mark for this note link only.
                        await _manageEngineSdpController.Value.UpdateManageEngineSdpConnectWiseTicketNote(manageEngineSdpConnectWiseTicketNote);
                    }
                    catch (Exception exNoteUpdate)
                    {
                        // After logging, the link row is removed so the note is treated as new
                        // next run.
                        _taskManager.WriteWarning($"Failed to update request note. Maybe it doesn't exist anymore. '{manageEngineSdpConnectWiseTicketNote.RequestNoteId}'. Exception:'{exNoteUpdate}'.");
                        // When the Service Desk note cannot be updated the link row is dropped, so
                        // on the next run the ConnectWise note counts as new and is added again as
                        // a fresh request note.
                        await _manageEngineSdpController.Value.RemoveManageEngineSdpConnectWiseTicketNote(manageEngineSdpConnectWiseTicket.Id, manageEngineSdpConnectWiseTicketNote.Id);
                    }
                }

                // Stored rows whose ConnectWise note vanished, or was filtered out above, are
                // removed from both Service Desk and the link table.
                var notesToRemove = manageEngineSdpConnectWiseTicketNotes.Where(m => !connectWiseTicketNotes.Any(c => c.Id == m.TicketNoteId)).ToList();
                // Removal runs last, after the add and update steps.
                _taskManager.Write($"Total existing notes to remove: {notesToRemove.Count}");
                // Each removal is tried once and the link row is then deleted whatever the
                // outcome.
                foreach (var noteToRemove in notesToRemove)
                {
                    try
                    {
                        // Only the note id and request id are needed to delete the Service Desk
                        // note.
                        manageEngineSdpApiClient.RemoveRequestNote(new ManageEngineSdpRequestNote
                        {
                            Id = noteToRemove.RequestNoteId,
                            RequestId = manageEngineSdpConnectWiseTicket.RequestId,
                        });
                    }
                    catch (Exception exNoteRemove)
                    {
                        // A failed delete is only logged; the removal of the link row below still
                        // runs.
                        _taskManager.WriteWarning($"Failed to remove request note. Maybe it doesn't exist anymore. '{noteToRemove.RequestNoteId}'. Exception:'{exNoteRemove}'.");
                    }
                    // The link row is removed even when the Service Desk delete failed, so a
                    // failed removal is not retried on later runs.
                    await _manageEngineSdpController.Value.RemoveManageEngineSdpConnectWiseTicketNote(manageEngineSdpConnectWiseTicket.Id, noteToRemove.Id);
                }
            }
            catch (Exception ex)
            {
                // Rethrown so the time-entry pass is skipped and the error reaches the caller.
                _taskManager.WriteWarning($"Failed to update request notes by Cw notes entries. '{manageEngineSdpConnectWiseTicket.RequestId}'. Exception:'{ex}'.");
                throw;
            }
        }

        /// <summary>
        /// RunSyncProcessUpdateRequestNotesByCwTimeEntriesNotes
        /// </summary>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="manageEngineSdpApiClient"></param>
        /// <param name="manageEngineSdpConnectWiseTicket"></param>
        private async Task RunSyncProcessUpdateRequestNotesByCwTimeEntriesNotes(
            ConnectWiseApiClient connectWiseApiClient,
            ManageEngineSdpApiClient manageEngineSdpApiClient,
            ManageEngineSdpConnectWiseTicket manageEngineSdpConnectWiseTicket)
        {
            // Same add, update and remove steps as for discussion notes, applied to ConnectWise
            // time entries.
            try
            {
                // Unlike discussion notes, no leading item and no note prefix are filtered out of
                // time entries.
                _taskManager.Write("Update request notes by Cw time entries notes.");
                // The flag loads only time-entry links here, so discussion-note links and
                // time-entry links are diffed separately and never remove each other.
                var manageEngineSdpConnectWiseTicketNotes = await _manageEngineSdpController.Value.GetManageEngineSdpConnectWiseTicketNotes(manageEngineSdpConnectWiseTicket.Id, true);
                // Time entries of the linked ticket; each one becomes one Service Desk note.
                var connectWiseTicketTimeEntriesNotes = await connectWiseApiClient.GetTimeEntries(manageEngineSdpConnectWiseTicket.TicketId, true);

                // Logged before any change is made.
                _taskManager.Write($"Total time entries notes count:{connectWiseTicketTimeEntriesNotes.Count()}.");

                // A time entry is new when no time-entry link row carries its id.
                var notesToAdd = connectWiseTicketTimeEntriesNotes.Where(c => !manageEngineSdpConnectWiseTicketNotes.Any(m => m.TicketNoteId == c.Id)).ToList();
                _taskManager.Write($"Total new time entries notes to add: {notesToAdd.Count}");
                // Each added entry gets a link row right after its Service Desk note is created.
                foreach (var connectWiseTicketTimeEntriesNote in notesToAdd)
                {
                    // The author is the member name, or the entering user when that is null; the
                    // date is the entry's start time and the text is its notes.
                    var manageEngineSdpRequestNote = new ManageEngineSdpRequestNote
                    {
                        RequestId = manageEngineSdpConnectWiseTicket.RequestId,
                        Description = BuildRequestNoteHtmlDescription(
                            connectWiseTicketTimeEntriesNote.MemberName ?? connectWiseTicketTimeEntriesNote.EnteredBy,
                            connectWiseTicketTimeEntriesNote.TimeStart,
                            connectWiseTicketTimeEntriesNote.Notes
                            ),
                        AddToLinkedRequests = false,
                        NotifyTechnician = true,
                        ShowToRequester = true,
                    };
                    // The returned Service Desk note id is kept for later edits and removals.
                    var manageEngineSdpRequestNoteId = manageEngineSdpApiClient.AddRequestNote(manageEngineSdpRequestNote);
                    // IsTimeEntryNote true places this row among time-entry links for later runs.
                    await _manageEngineSdpController.Value.AddManageEngineSdpConnectWiseTicketNote(new ManageEngineSdpConnectWiseTicketNote
                    {
                        ManageEngineSdpConnectWiseTicketId = manageEngineSdpConnectWiseTicket.Id,
                        TicketNoteId = connectWiseTicketTimeEntriesNote.Id,
                        RequestNoteId = manageEngineSdpRequestNoteId,
                        MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(MostRecentUpdateDelayInApplications),
                        IsTimeEntryNote = true,
                    });
                }

                // Existing entries are matched to link rows by ConnectWise id.
                var notesToUpdate = connectWiseTicketTimeEntriesNotes.Where(c => manageEngineSdpConnectWiseTicketNotes.Any(m => c.Id == m.TicketNoteId)).ToList();
                _taskManager.Write($"Total existing time entries notes to update: {notesToUpdate.Count}");
                foreach (var noteToUpdate in notesToUpdate)
                {
                    // Entries without an edit time are skipped.
                    if (!noteToUpdate.LastUpdated.HasValue)
                    {
                        _taskManager.Write($"Last update date don't exist for note id: '{noteToUpdate.Id}'.");
                        continue;
                    }

                    // First() is safe because the update set only contains entries with a matching
                    // row.
                    var manageEngineSdpConnectWiseTicketNote = manageEngineSdpConnectWiseTicketNotes.First(x => x.TicketNoteId == noteToUpdate.Id);
                    // Same freshness rule as for discussion notes: only time entries edited after
                    // the stored mark are pushed again.
                    if (noteToUpdate.LastUpdated.Value.DateTime < manageEngineSdpConnectWiseTicketNote.MostRecentUpdateDateUtc)
                    {
                        _taskManager.Write($"Note id: '{noteToUpdate.Id}' is up to date.");
                        continue;
                    }
                    // Each entry update has its own catch, so one failure does not stop the rest.
                    try
                    {
                        var manageEngineSdpRequestNote = new ManageEngineSdpRequestNote
                        {
                            Id = manageEngineSdpConnectWiseTicketNote.RequestNoteId,
                            RequestId = manageEngineSdpConnectWiseTicket.RequestId,
                            Description = BuildRequestNoteHtmlDescription(
                            noteToUpdate.MemberName ?? noteToUpdate.EnteredBy,
                            noteToUpdate.TimeStart,
                            noteToUpdate.Notes
                            ),
                            AddToLinkedRequests = false,
                            NotifyTechnician = true,
                            ShowToRequester = true,
                        };
                        // Replaces the whole Service Desk note body with the rebuilt text.
                        manageEngineSdpApiClient.UpdateRequestNote(manageEngineSdpRequestNote);

                        // Moved only after the Service Desk update succeeded.
                        manageEngineSdpConnectWiseTicketNote.MostRecentUpdateDateUtc = DateTime.UtcNow.AddSeconds(MostRecentUpdateDelayInApplications);
                        await _manageEngineSdpController.Value.UpdateManageEngineSdpConnectWiseTicketNote(manageEngineSdpConnectWiseTicketNote);
                    }
                    catch (Exception exNoteUpdate)
                    {
                        // The link row is dropped so the entry is added as a new note on the next
                        // run.
                        _taskManager.WriteWarning($"Failed to update request note. Maybe it doesn't exist anymore. '{manageEngineSdpConnectWiseTicketNote.RequestNoteId}'. Exception:'{exNoteUpdate}'.");
                        await _manageEngineSdpController.Value.RemoveManageEngineSdpConnectWiseTicketNote(manageEngineSdpConnectWiseTicket.Id, manageEngineSdpConnectWiseTicketNote.Id);
                    }
                }

                // Rows whose time entry no longer exists in ConnectWise are removed.
                var notesToRemove = manageEngineSdpConnectWiseTicketNotes.Where(m => !connectWiseTicketTimeEntriesNotes.Any(c => c.Id == m.TicketNoteId)).ToList();
                _taskManager.Write($"Total existing notes to remove: {notesToRemove.Count}");
                // Each removal is tried once, and the link row is deleted afterwards either way.
                foreach (var noteToRemove in notesToRemove)
                {
                    try
                    {
                        manageEngineSdpApiClient.RemoveRequestNote(new ManageEngineSdpRequestNote
                        {
                            Id = noteToRemove.RequestNoteId,
                            RequestId = manageEngineSdpConnectWiseTicket.RequestId,
                        });
                    }
                    catch (Exception exNoteRemove)
                    {
                        // Logged only; the link row below is still deleted.
                        _taskManager.WriteWarning($"Failed to remove request note. Maybe it doesn't exist anymore. '{noteToRemove.RequestNoteId}'. Exception:'{exNoteRemove}'.");
                    }
                    // Removes the link row whether the Service Desk delete succeeded or not.
                    await _manageEngineSdpController.Value.RemoveManageEngineSdpConnectWiseTicketNote(manageEngineSdpConnectWiseTicket.Id, noteToRemove.Id);
                }
            }
            catch (Exception ex)
            {
                // Rethrown to the note sync wrapper, which logs and rethrows again.
                _taskManager.WriteWarning($"Failed to update request notes by Cw time entries notes. '{manageEngineSdpConnectWiseTicket.RequestId}'. Exception:'{ex}'.");
                throw;
            }
        }

        /// <summary>
        /// Formats request note
        /// </summary>
        /// <param name="username"></param>
        /// <param name="date"></param>
        /// <param name="notes"></param>
        /// <returns></returns>
        private string BuildRequestNoteHtmlDescription(string username, DateTimeOffset date, string notes)
        {
            // Builds author, date and converted text, each separated by <br/>, for example
            // "user<br/>03/03/2024 02:05 PM<br/><p>text</p>".
            var result = new StringBuilder();
            // A blank author is left out, so the note starts with the date.
            if (!string.IsNullOrWhiteSpace(username))
            {
                result.Append(username).Append("<br/>");
            }
            // Formatted in server local time with a 12-hour clock, for example 14:05 on 3 March
            // 2024 becomes "03/03/2024 02:05 PM" when the server runs on UTC.
            result.Append(date.ToLocalTime().ToString("dd/MM/yyyy hh:mm tt")).Append("<br/>");
            // Blank text leaves only the author and date lines.
            if (!string.IsNullOrWhiteSpace(notes))
            {
                result.Append(ConvertMarkdownToHtml(notes));
            }
            // The same format is used for both discussion notes and time entries.
            return result.ToString();
        }

        /// <summary>
        /// AddRequestNote
        /// </summary>
        /// <param name="manageEngineSdpApiClient"></param>
        /// <param name="requestId"></param>
        /// <param name="note"></param>
        private void AddRequestNote(ManageEngineSdpApiClient manageEngineSdpApiClient, long requestId, string note)
        {
            // Failures are only logged, so a missing cross-reference note never fails ticket
            // creation.
            try
            {
                var manageEngineSdpRequestNote = new ManageEngineSdpRequestNote
                {
                    RequestId = requestId,
                    Description = note,
                    AddToLinkedRequests = false,
                    NotifyTechnician = true,
                    ShowToRequester = true,
                };
                manageEngineSdpApiClient.AddRequestNote(manageEngineSdpRequestNote);
            }
            catch (Exception ex)
            {
                // The request id in the message identifies which request lacks the
                // cross-reference.
                _taskManager.WriteWarning($"Failed to add comment to request with id:'{requestId}'. Exception:'{ex}'.");
            }
        }

        /// <summary>
        /// AddTicketNote
        /// </summary>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="ticketId"></param>
        /// <param name="note"></param>
        private void AddTicketNote(ConnectWiseApiClient connectWiseApiClient, int ticketId, string note)
        {
            // Failures are only logged, so ticket creation still counts as successful.
            try
            {
                var connectWiseApiAddTicketNoteModel = new ConnectWiseApiAddTicketNoteModel
                {
                    TicketId = ticketId,
                    Text = note,
                    MarkAsDiscussion = true,
                };
                // The note is marked as a discussion note, so it is read back by the notes sync,
                // where its prefix is filtered out.
                connectWiseApiClient.AddTicketNote(connectWiseApiAddTicketNoteModel);
            }
            catch (Exception ex)
            {
                // Logged only; the caller continues.
                _taskManager.WriteWarning($"Failed to add comment to ticket with id:'{ticketId}'. Exception:'{ex}'.");
            }
        }

        /// <summary>
        /// GetSourceApplicationForUpdate
        /// </summary>
        /// <param name="mostRecentUpdateDateUtc"></param>
        /// <param name="requestLastUpdate"></param>
        /// <param name="ticketLastUpdate"></param>
        /// <returns></returns>
        private ServiceDeskConnectWiseSyncReportApplication? GetSourceApplicationForUpdate(DateTime mostRecentUpdateDateUtc, DateTime? requestLastUpdate, DateTime? ticketLastUpdate)
        {
            // For example, with a mark of 10:00:05, a request updated at 09:59 and a ticket
            // updated at 10:30, ConnectWise is the source; if both changed after the mark, the
            // later one overwrites the other.
            if (requestLastUpdate == null && ticketLastUpdate == null)
            {
                // Returning null means no source, so no field copy happens for this link in this
                // run.
                _taskManager.Write("Last update dates don't exist for both applications.");
                return null;
            }

            // Lifted comparisons with null are false, so when either side has no date this check
            // never reports "up to date" and the code falls through to pick a source.
            if (requestLastUpdate < mostRecentUpdateDateUtc && ticketLastUpdate < mostRecentUpdateDateUtc)
            {
                // Both sides older than the mark means the last run already copied every change.
                _taskManager.Write("Everything is up to date in both applications");
                return null;
            }

            // Lifted comparisons with null are false, so a missing date never wins: request 10:05
            // vs ticket null gives ConnectWise, request null vs ticket 10:05 also gives
            // ConnectWise. Ties (equal timestamps) go to ConnectWise as well.
            return requestLastUpdate > ticketLastUpdate ? ServiceDeskConnectWiseSyncReportApplication.ManageEngineSdp : ServiceDeskConnectWiseSyncReportApplication.ConnectWise;
        }

        /// <summary>
        /// Returns the ConnectWise value for a ManageEngine field, if such a mapping exists.
        /// </summary>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="fieldType"></param>
        /// <param name="fromValue"></param>
        /// <returns></returns>
        private static string GetConnectWiseMappingValue(
            IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping,
            ManageEngineSdpMappingFieldType fieldType,
            string fromValue)
        {
            // 1. Prefer a bidirectional mapping.
            var mapping = manageEngineSdpConnectWiseMapping.FirstOrDefault(x =>
                x.MappingType == ManageEngineSdpMappingType.BiDirectional &&
                x.FieldType == fieldType &&
                string.Equals(x.FromValue.Trim(), fromValue.Trim(), StringComparison.InvariantCultureIgnoreCase));

            // A bidirectional match is read forward: the Service Desk value is FromValue and the
            // ConnectWise value is ToValue.
            if (mapping != null)
            {
                return mapping.ToValue;
            }

            // 2. Fall back to a one-way SD -> CW mapping.
            mapping = manageEngineSdpConnectWiseMapping.FirstOrDefault(x =>
                x.MappingType == ManageEngineSdpMappingType.ManageEngineSdpToConnectWise &&
                x.FieldType == fieldType &&
                string.Equals(x.FromValue.Trim(), fromValue.Trim(), StringComparison.InvariantCultureIgnoreCase));

            // A one-way Service Desk-to-ConnectWise row is used only when no bidirectional row
            // matches.
            if (mapping != null)
            {
                return mapping.ToValue;
            }

            // Null means no mapping; each caller decides whether to drop the value or pass it
            // through.
            return null;
        }

        /// <summary>
        /// BuildConnectWiseTicketSeverity
        /// </summary>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="requestUrgency"></param>
        /// <returns></returns>
        private ConnectWiseApiTicketSeverity? BuildConnectWiseTicketSeverity(IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping, string requestUrgency)
        {
            // A blank urgency sends no severity, leaving the ticket's severity to ConnectWise.
            if (string.IsNullOrWhiteSpace(requestUrgency))
            {
                return null;
            }

            // For example, a Severity row mapping " High" to "High" matches the urgency "high"
            // after trimming, ignoring case.
            var ticketSeverity = GetConnectWiseMappingValue(manageEngineSdpConnectWiseMapping, ManageEngineSdpMappingFieldType.Severity, requestUrgency);
            // An unmapped urgency is warned about and sends no severity.
            if (ticketSeverity == null)
            {
                _taskManager.WriteWarning($"Cannot find Connect Wise Severity mapping for Request Urgency:'{requestUrgency}'.");
                return null;
            }
            // Enum.TryParse is case-sensitive here, so the mapping value must match the enum name
            // exactly.
            if (!Enum.TryParse(ticketSeverity, out ConnectWiseApiTicketSeverity result))
            {
                _taskManager.WriteWarning($"Cannot convert severity value: '{ticketSeverity}' to Connect Wise Severity (Low, Medium, High).");
                return null;
            }
            // Only values that parse as enum names reach ConnectWise.
            return result;
        }

        /// <summary>
        /// BuildConnectWiseTicketPriority
        /// </summary>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="requestPriority"></param>
        /// <returns></returns>
        private string BuildConnectWiseTicketPriority(IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping, string requestPriority)
        {
            // A blank priority sends no priority name.
            if (string.IsNullOrWhiteSpace(requestPriority))
            {
                return null;
            }

            // Unlike status, an unmapped priority is never passed through.
            var ticketPriority = GetConnectWiseMappingValue(manageEngineSdpConnectWiseMapping, ManageEngineSdpMappingFieldType.Priority, requestPriority);
            if (ticketPriority == null)
            {
                _taskManager.WriteWarning($"Cannot find Connect Wise Priority mapping for Request Priority:'{requestPriority}'.");
                return null;
            }
            // The mapped name is sent without checking it exists in ConnectWise.
            return ticketPriority;
        }

        /// <summary>
        /// BuildConnectWiseTicketStatus
        /// </summary>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="requestStatus"></param>
        /// <returns></returns>
        private string BuildConnectWiseTicketStatus(IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping, string requestStatus)
        {
            // A blank request status gives no status.
            if (string.IsNullOrWhiteSpace(requestStatus))
            {
                return null;
            }

            // The mapped value wins over the raw name when both would fit.
            var ticketStatus = GetConnectWiseMappingValue(manageEngineSdpConnectWiseMapping, ManageEngineSdpMappingFieldType.Status, requestStatus);
            if (ticketStatus == null)
            {
                _taskManager.Write($"Connect Wise Status mapping for Request Status:'{requestStatus}' doesn't exists. The status will be passed as is.");
                // An unmapped Service Desk status is passed through as is, so a status with the
                // same name on both sides needs no mapping.
                return requestStatus;
            }
            // Returned unchecked; the create and update wrappers check it against the board.
            return ticketStatus;
        }

        /// <summary>
        /// BuildConnectWiseTicketContactEmailAddressForCreateOperation
        /// </summary>
        /// <param name="connectWiseApiClient"></param>
        /// <param name="connectWiseCompanyIdentifier"></param>
        /// <param name="requester"></param>
        /// <returns></returns>
        private string BuildConnectWiseTicketContactEmailAddressForCreateOperation(ConnectWiseApiClient connectWiseApiClient, string connectWiseCompanyIdentifier, ManageEngineSdpRequestUser requester)
        {
            // No requester or a blank email sends no contact.
            if (requester == null || string.IsNullOrWhiteSpace(requester.EmailId))
            {
                return null;
            }
            // The contact is looked up within the organization's configured ConnectWise company.
            var connectWiseCompanyContact = connectWiseApiClient.GetCompanyContactByEmail(connectWiseCompanyIdentifier, requester.EmailId);
            // An inactive or unknown contact returns null so ConnectWise applies its default
            // contact.
            if (connectWiseCompanyContact == null || connectWiseCompanyContact.Inactive)
            {
                _taskManager.WriteWarning($"Cannot find active contact by email:'{requester.EmailId}' at ConnectWise. The default value will be used.");
                return null;
            }
            // The request's email is sent as it is, not the contact record's own value.
            return requester.EmailId;
        }

        /// <summary>
        /// BuildConnectWiseTicketTypeForCreateOperation
        /// </summary>
        /// <param name="boardData"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        private string BuildConnectWiseTicketTypeForCreateOperation(ConnectWiseApiBoardData boardData, string category)
        {
            // Without board data no type can be checked, so none is sent.
            if (boardData == null || boardData.TypeSubTypeItemAssociations == null)
            {
                return null;
            }
            // A blank category sends no type.
            if (string.IsNullOrWhiteSpace(category))
            {
                return null;
            }
            // The category must equal a board type name, ignoring case but not trimmed; no mapping
            // table is used.
            if (!boardData.TypeSubTypeItemAssociations.Any(x => string.Equals(x.TypeName, category, StringComparison.InvariantCultureIgnoreCase)))
            {
                _taskManager.WriteWarning($"Cannot find service board type:'{category}' at ConnectWise. The default value will be used.");
                return null;
            }
            // The Service Desk category becomes the ConnectWise type as it is.
            return category;
        }

        /// <summary>
        /// BuildConnectWiseTicketTypeSubTypeForCreateOperation
        /// </summary>
        /// <param name="boardData"></param>
        /// <param name="category"></param>
        /// <param name="subCategory"></param>
        /// <returns></returns>
        private string BuildConnectWiseTicketTypeSubTypeForCreateOperation(ConnectWiseApiBoardData boardData, string category, string subCategory)
        {
            // Same guard as for the type; without board data no subtype is sent.
            if (boardData == null || boardData.TypeSubTypeItemAssociations == null)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(category) || string.IsNullOrWhiteSpace(subCategory))
            {
                return null;
            }
            // The subtype must exist together with the same type in one association row, so a
            // subtype under another type does not count.
            if (!boardData.TypeSubTypeItemAssociations.Any(x =>
                    string.Equals(x.TypeName, category, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(x.SubTypeName, subCategory, StringComparison.InvariantCultureIgnoreCase)))
            {
                _taskManager.WriteWarning($"Cannot find service board sub-type:'{subCategory}' at ConnectWise. The default value will be used.");
                return null;
            }
            // Sent only when category and subcategory both match one association.
            return subCategory;
        }

        /// <summary>
        /// BuildConnectWiseTicketTypeSubTypeItemForCreateOperation
        /// </summary>
        /// <param name="boardData"></param>
        /// <param name="category"></param>
        /// <param name="subCategory"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        private string BuildConnectWiseTicketTypeSubTypeItemForCreateOperation(ConnectWiseApiBoardData boardData, string category, string subCategory, string item)
        {
            // Without board data no item is sent.
            if (boardData == null || boardData.TypeSubTypeItemAssociations == null)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(category) || string.IsNullOrWhiteSpace(subCategory) || string.IsNullOrWhiteSpace(item))
            {
                return null;
            }
            // All three names must match in the same association row.
            if (!boardData.TypeSubTypeItemAssociations.Any(x =>
                    string.Equals(x.TypeName, category, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(x.SubTypeName, subCategory, StringComparison.InvariantCultureIgnoreCase) &&
                    string.Equals(x.ItemName, item, StringComparison.InvariantCultureIgnoreCase)))
            {
                _taskManager.WriteWarning($"Cannot find service board item:'{item}' at ConnectWise. The default value will be used.");
                return null;
            }
            // The Service Desk item becomes the ConnectWise item name as it is.
            return item;
        }

        /// <summary>
        /// BuildConnectWiseTicketStatusForCreateOperation
        /// </summary>
        /// <param name="boardData"></param>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="requestStatus"></param>
        /// <returns></returns>
        private string BuildConnectWiseTicketStatusForCreateOperation(ConnectWiseApiBoardData boardData, IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping, string requestStatus)
        {
            // Without board statuses no status is sent on create, and ConnectWise applies its own
            // default.
            if (boardData == null || boardData.Statuses == null)
            {
                return null;
            }
            // A blank request status sends no status.
            if (string.IsNullOrWhiteSpace(requestStatus))
            {
                return null;
            }
            // The mapped value or the raw request status is checked against the board next.
            var connectWiseTicketStatus = BuildConnectWiseTicketStatus(manageEngineSdpConnectWiseMapping, requestStatus);
            // On create, a status missing from the board is dropped so ConnectWise applies its
            // default.
            if (!boardData.Statuses.Any(x => string.Equals(x.Name, connectWiseTicketStatus, StringComparison.InvariantCultureIgnoreCase)))
            {
                _taskManager.WriteWarning($"Cannot find service board status:'{connectWiseTicketStatus}' at ConnectWise. The default value will be used.");
                return null;
            }
            // Only a status that exists on the board is sent.
            return connectWiseTicketStatus;
        }

        /// <summary>
        /// Update-time status choice: maps the Service Desk status to ConnectWise and checks it
        /// against the sync board when board statuses are known, returning null to keep the
        /// ticket's current status.
        /// </summary>
        private string BuildConnectWiseTicketStatusForUpdateOperation(ConnectWiseApiBoardData boardData, IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping, string requestStatus)
        {
            // A blank request status gives null, which leaves the status unchanged.
            var connectWiseTicketStatus = BuildConnectWiseTicketStatus(manageEngineSdpConnectWiseMapping, requestStatus);
            // On update with no board data the mapped status is sent unchecked; a status missing
            // from the board is dropped so the current ticket status is kept.
            if (string.IsNullOrWhiteSpace(connectWiseTicketStatus) || boardData?.Statuses == null)
            {
                return connectWiseTicketStatus;
            }
            // The board comparison ignores case but does not trim.
            if (!boardData.Statuses.Any(x => string.Equals(x.Name, connectWiseTicketStatus, StringComparison.InvariantCultureIgnoreCase)))
            {
                _taskManager.WriteWarning($"Cannot find service board status:'{connectWiseTicketStatus}' at ConnectWise. The current ticket status is kept. Add a Status mapping for it.");
                return null;
            }
            // A status found on the board is sent.
            return connectWiseTicketStatus;
        }

        /// <summary>
        /// GetManageEngineMappingValue
        /// </summary>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="fieldType"></param>
        /// <param name="fromValue"></param>
        /// <returns></returns>
        private static string GetManageEngineMappingValue(IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping, ManageEngineSdpMappingFieldType fieldType, string fromValue)
        {
            // 1. Prefer a bidirectional mapping, read in reverse.
            var mapping = manageEngineSdpConnectWiseMapping.FirstOrDefault(x =>
                x.MappingType == ManageEngineSdpMappingType.BiDirectional &&
                x.FieldType == fieldType &&
                string.Equals(x.ToValue.Trim(), fromValue.Trim(), StringComparison.InvariantCultureIgnoreCase));

            // A bidirectional row is read in reverse: the ConnectWise value is matched against
            // ToValue and FromValue is returned.
            if (mapping != null)
            {
                // For example, a row "High" to "Priority 1" turns the ConnectWise value "priority
                // 1" into "High".
                return mapping.FromValue;
            }

            // 2. Fall back to a one-way CW -> SD mapping.
            mapping = manageEngineSdpConnectWiseMapping.FirstOrDefault(x =>
                x.MappingType == ManageEngineSdpMappingType.ConnectWiseToManageEngineSdp &&
                x.FieldType == fieldType &&
                string.Equals(x.FromValue.Trim(), fromValue.Trim(), StringComparison.InvariantCultureIgnoreCase));

            // A one-way ConnectWise-to-Service Desk row stores the ConnectWise value as FromValue.
            if (mapping != null)
            {
                // ToValue of a one-way row is the Service Desk value.
                return mapping.ToValue;
            }

            // Null means unmapped; status callers then pass the raw value through, while others
            // drop it.
            return null;
        }

        /// <summary>
        /// BuildManageEngineRequestUrgency
        /// </summary>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="ticketSeverity"></param>
        /// <returns></returns>
        private string BuildManageEngineRequestUrgency(IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping, ConnectWiseApiTicketSeverity? ticketSeverity)
        {
            // No ConnectWise severity sends no urgency.
            if (!ticketSeverity.HasValue)
            {
                return null;
            }

            // The enum name, such as "High", is the value looked up in the Severity mappings.
            var requestUrgency = GetManageEngineMappingValue(manageEngineSdpConnectWiseMapping, ManageEngineSdpMappingFieldType.Severity, ticketSeverity.Value.ToString());
            if (requestUrgency == null)
            {
                _taskManager.WriteWarning($"Cannot find Request Urgency mapping for Connect Wise Severity:'{ticketSeverity.Value}'.");
                return null;
            }
            // The mapped urgency is sent without further checks.
            return requestUrgency;
        }

        /// <summary>
        /// BuildManageEngineRequestPriority
        /// </summary>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="ticketPriority"></param>
        /// <returns></returns>
        private string BuildManageEngineRequestPriority(IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping, string ticketPriority)
        {
            // A blank ticket priority sends no request priority.
            if (string.IsNullOrWhiteSpace(ticketPriority))
            {
                return null;
            }

            // Reverse lookup in the Priority mappings.
            var requestPriority = GetManageEngineMappingValue(manageEngineSdpConnectWiseMapping, ManageEngineSdpMappingFieldType.Priority, ticketPriority);
            if (requestPriority == null)
            {
                _taskManager.WriteWarning($"Cannot find Request Priority mapping for Connect Wise Priority:'{ticketPriority}'.");
                return null;
            }
            return requestPriority;
        }

        /// <summary>
        /// BuildManageEngineRequestStatus
        /// </summary>
        /// <param name="manageEngineSdpConnectWiseMapping"></param>
        /// <param name="ticketStatus"></param>
        /// <returns></returns>
        private string BuildManageEngineRequestStatus(IEnumerable<ManageEngineSdpConnectWiseMapping> manageEngineSdpConnectWiseMapping, string ticketStatus)
        {
            // A blank ticket status sends no request status.
            if (string.IsNullOrWhiteSpace(ticketStatus))
            {
                return null;
            }

            // Reverse lookup in the Status mappings.
            var requestStatus = GetManageEngineMappingValue(manageEngineSdpConnectWiseMapping, ManageEngineSdpMappingFieldType.Status, ticketStatus);
            if (requestStatus == null)
            {
                _taskManager.Write($"Request Status mapping for Connect Wise Status:'{ticketStatus}' doesn't exist. The status will be passed as it is.");
                // Passing the raw name through is what allows the unmapped-status retry in the
                // request update.
                return ticketStatus;
            }
            return requestStatus;
        }

        /// <summary>
        /// BuildManageEngineDueDate
        /// </summary>
        /// <param name="dueDate"></param>
        /// <param name="requestFullDetails"></param>
        /// <returns></returns>
        private static DateTimeOffset? BuildManageEngineDueDate(DateTimeOffset? dueDate, ManageEngineSdpRequest requestFullDetails)
        {
            // A missing due date, request or creation time sends no due date.
            if (dueDate == null || requestFullDetails == null || requestFullDetails.CreatedTime == null)
            {
                return null;
            }
            // The due date is moved to 23:59:59 local time on the same calendar day. Example: a
            // ConnectWise due date of 5 June becomes 5 June 23:59:59; if the request was created
            // later than that, no due date is sent.
            var manageEngineSdpRequestDueDate = new DateTime(dueDate.Value.Year, dueDate.Value.Month, dueDate.Value.Day, 23, 59, 59, DateTimeKind.Local);
            // Comparing with the creation time keeps a due date from falling before the request
            // was created.
            if (manageEngineSdpRequestDueDate <= requestFullDetails.CreatedTime.Value)
            {
                return null;
            }
            // Returned as local 23:59:59 on the ConnectWise calendar day.
            return manageEngineSdpRequestDueDate;
        }

        /// <summary>
        /// GenerateReportAndSendLetterForAdminAsync
        /// </summary>
        /// <param name="user"></param>
        /// <param name="inputData"></param>
        /// <param name="reportData"></param>
        private async Task GenerateReportAndSendLetterForAdminAsync(UserInfo user, ServiceDeskConnectWiseSyncTaskInputDataModel inputData, IEnumerable<ServiceDeskConnectWiseSyncReportData> reportData)
        {
            // All failures are logged and swallowed so customer letters still run.
            try
            {
                // The admin address comes from the task input, not from organization settings.
                if (string.IsNullOrWhiteSpace(inputData.EmailAddressToNotify))
                {
                    _taskManager.WriteWarning("Email to notify is empty. No letter will be sent for admin.");
                    return;
                }

                // The admin letter and its upload are skipped when no address is set or the
                // template is disabled.
                var isServiceDeskConnectWiseSyncTaskLetterEnabled = _userController.Value.GetMailTemplate(user.UserId, "ServiceDeskConnectWiseSyncTaskLetter").Enable;
                if (!isServiceDeskConnectWiseSyncTaskLetterEnabled)
                {
                    _taskManager.WriteWarning("Mail template for admin level disabled. Letters will not be sended.");
                    return;
                }

                // One workbook covering every processed organization.
                var syncReport = GenerateSyncReport(reportData);
                // Uploaded under the task user's id before the letter is sent; the same bytes are
                // attached below.
                await ReportBlobUploadHelper.TryUploadAsync(
                    _reportBlobService,
                    user.UserId,
                    syncReport,
                    "manage-engine-sync",
                    "manage-engine-sync-admin");

                // Each count is summed over all processed organizations.
                var mailTemplateModel = new ServiceDeskConnectWiseSyncTaskLetter
                {
                    User = user,
                    NumberOfItemsFailedToSync = reportData?.Sum(x => x.NumberOfItemsFailedToSync) ?? 0,
                    NumberOfTicketsCreatedAtConnectWise = reportData?.Sum(x => x.NumberOfTicketsCreatedAtConnectWise) ?? 0,
                    NumberOfTicketsUpdatedAtConnectWise = reportData?.Sum(x => x.NumberOfTicketsUpdatedAtConnectWise) ?? 0,
                    NumberOfRequestsUpdatedAtServiceDesk = reportData?.Sum(x => x.NumberOfRequestsUpdatedAtServiceDesk) ?? 0,
                    NumberOfTicketsOpenInConnectWise = reportData?.Sum(x => x.NumberOfTicketsOpenInConnectWise) ?? 0,
                    NumberOfTicketsClosedInConnectWiseOpenInServiceDesk = reportData?.Sum(x => x.NumberOfTicketsClosedInConnectWiseOpenInServiceDesk) ?? 0,
                };
                // The hashtable feeds the mail template's placeholders.
                var templateHashtable = mailTemplateModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                // A new list holds just the single workbook attachment.
                var attachments = new List<Attachment>();
                // The workbook is attached under the fixed report file name.
                _mailHelper.Value.AddExcelAttachment(attachments, ReportName, syncReport);

                // Sent on behalf of the task user to the address from the task input.
                _mailHelper.Value.SendMessageWithAttachedReport(user, "ServiceDeskConnectWiseSyncTaskLetter", inputData.EmailAddressToNotify, attachments, templateHashtable);
            }
            catch (Exception ex)
            {
                // Logged as an error, but the task continues.
                _taskManager.WriteError(ex, "Error on GenerateReportAndSendLetterForAdmin.");
            }
        }

        /// <summary>
        /// GenerateReportAndSendLetterForCustomersAsync
        /// </summary>
        /// <param name="user"></param>
        /// <param name="reportData"></param>
        private async Task GenerateReportAndSendLetterForCustomersAsync(UserInfo user, IEnumerable<ServiceDeskConnectWiseSyncReportData> reportData)
        {
            // The outer catch handles failures before the loop; each organization has its own
            // catch inside.
            try
            {
                // No organizations means no customer letters.
                if (reportData == null || !reportData.Any())
                {
                    return;
                }

                // Organizations are handled one by one; one failure does not stop the others.
                foreach (var reportDataItem in reportData)
                {
                    try
                    {
                        // Organizations without a notify address are skipped here.
                        if (!reportDataItem.SendReportToCustomer)
                        {
                            continue;
                        }
                        
                        // The template switch of the package owner is checked, falling back to the
                        // task user when the owner is missing.
                        var isServiceDeskConnectWiseSyncTaskLetterCustomerLevelEnabled = _userController.Value.GetMailTemplate((reportDataItem.PackageOwner ?? user).UserId, "ServiceDeskConnectWiseSyncTaskLetterCustomerLevel").Enable;
                        if (!isServiceDeskConnectWiseSyncTaskLetterCustomerLevelEnabled)
                        {
                            _taskManager.WriteWarning($"Mail template for customer level disabled. Letters will not be sended. Org Id:'{reportDataItem.Organization.Id}'.");
                            continue;
                        }

                        // Each customer gets a report with only their own organization's rows.
                        var report = GenerateSyncReport(new List<ServiceDeskConnectWiseSyncReportData>() { reportDataItem });
                        // Also used as the recipient account when the template check passed.
                        var reportOwner = reportDataItem.PackageOwner ?? user;
                        // The same display name labels the uploaded report and the letter.
                        var organizationDisplayName = _organizationController.Value.GetOrganizationDisplayNameForReports(reportDataItem.Organization.Id);
                        // Stored under the owner's id with the organization id and display name.
                        await ReportBlobUploadHelper.TryUploadAsync(
                            _reportBlobService,
                            reportOwner.UserId,
                            report,
                            "manage-engine-sync",
                            reportDataItem.Organization.Id,
                            organizationDisplayName,
                            "manage-engine-sync");

                        // Counts come from this organization only.
                        var mailTemplateModel = new ServiceDeskConnectWiseSyncTaskLetterCustomerLevel
                        {
                            User = reportOwner,
                            OrganizationName = organizationDisplayName,
                            NumberOfItemsFailedToSync = reportDataItem.NumberOfItemsFailedToSync,
                            NumberOfTicketsCreatedAtConnectWise = reportDataItem.NumberOfTicketsCreatedAtConnectWise,
                            NumberOfTicketsUpdatedAtConnectWise = reportDataItem.NumberOfTicketsUpdatedAtConnectWise,
                            NumberOfRequestsUpdatedAtServiceDesk = reportDataItem.NumberOfRequestsUpdatedAtServiceDesk,
                            NumberOfTicketsOpenInConnectWise = reportDataItem.NumberOfTicketsOpenInConnectWise,
                            NumberOfTicketsClosedInConnectWiseOpenInServiceDesk = reportDataItem.NumberOfTicketsClosedInConnectWiseOpenInServiceDesk,
                        };
                        var templateHashtable = mailTemplateModel.GetTemplateHashtable(_userController.Value, _organizationController.Value);
                        var attachments = new List<Attachment>();
                        _mailHelper.Value.AddExcelAttachment(attachments, ReportName, report);

                        // Sent to the organization's notify address, not to the owner's account
                        // email.
                        _mailHelper.Value.SendMessageWithAttachedReport(reportOwner, "ServiceDeskConnectWiseSyncTaskLetterCustomerLevel", reportDataItem.SendReportToCustomerEmail, attachments, templateHashtable);
                    }
                    catch (Exception exReport)
                    {
                        // Logged with the organization id, then the loop continues.
                        _taskManager.WriteError(exReport, $"Error on GenerateReportAndSendLetterForCustomers. Org Id:'{reportDataItem.Organization.Id}'.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-organization loop.
                _taskManager.WriteError(ex, "Error on GenerateReportAndSendLetterForCustomers.");
            }
        }

        /// <summary>
        /// GenerateSyncReport
        /// </summary>
        /// <param name="reportData"></param>
        /// <returns></returns>
        private byte[] GenerateSyncReport(IEnumerable<ServiceDeskConnectWiseSyncReportData> reportData)
        {
            // Rows are ordered by customer username, organization name, then request id as text,
            // so "100" sorts before "99".
            var excelData = PrepareReportExcelDataForSyncReport(reportData).AsEnumerable()
                .OrderBy(c => c.CustomerUsername)
                .ThenBy(c => c.OrganizationName)
                .ThenBy(r => r.RequestId);

            // Pixel graphics and a font from the Exchange controller are used to measure cell text
            // widths.
            var graphics = _exchangeServerController.Value.GetSimpleGraphics(global::System.Drawing.GraphicsUnit.Pixel);
            // The same font is used to measure the header and every data row.
            var boldFont = _exchangeServerController.Value.GetSimpleFont();

            // Eleven columns, in the same order as the cells built for each row.
            var fieldNames = new List<string>() {
                "Customer",
                "Customer Name",
                "Organization Name",
                "Request Id",
                "ConnectWise Ticket Id",
                "Ticket Name",
                "Action",
                "Source Application",
                "Destination Application",
                "Error Message",
                "Reason",
            };
            // Row 1 is the header, so data rows start at 2.
            var rowIndex = (uint)1;
            // itemsWidth starts from the header widths.
            var headerRow = _exchangeServerController.Value.SingleRow(graphics, boldFont, out var itemsWidth, rowIndex++, fieldNames.ToArray());

            // Rows are collected in sorted order.
            var rows = new List<Row>();
            foreach (var excelDataItem in excelData)
            {
                // Cell values follow the header order exactly.
                var cells = new List<string>() {
                    excelDataItem.CustomerUsername,
                    excelDataItem.CustomerName,
                    excelDataItem.OrganizationName,
                    excelDataItem.RequestId,
                    excelDataItem.TicketId,
                    excelDataItem.TicketName,
                    excelDataItem.Action,
                    excelDataItem.SourceApplication,
                    excelDataItem.DestinationApplication,
                    excelDataItem.ErrorMessage,
                    excelDataItem.Reason,
                };
                // Row cells may span several lines; their widths come back in cellsItemsWidth.
                var row = _exchangeServerController.Value.SingleRowMultiLineCellValues(graphics, boldFont, out var cellsItemsWidth, rowIndex++, cells.ToArray());
                // Each row's widths are merged into itemsWidth before the workbook is built.
                _exchangeServerController.Value.MergeColumnInfo(itemsWidth, cellsItemsWidth);
                rows.Add(row);
            }

            // Returns the workbook bytes for upload and attachment.
            return _exchangeServerController.Value.GenerateExcelReportGeneral(ReportSheetName, headerRow, rows.ToArray(), itemsWidth);
        }

        /// <summary>
        /// PrepareReportExcelDataForSyncReport
        /// </summary>
        /// <param name="reportData"></param>
        /// <returns></returns>
        private List<ServiceDeskConnectWiseSyncReportExcelData> PrepareReportExcelDataForSyncReport(IEnumerable<ServiceDeskConnectWiseSyncReportData> reportData)
        {
            // An empty result still yields a workbook with only the header.
            var result = new List<ServiceDeskConnectWiseSyncReportExcelData>();
            // Null or empty input returns an empty list.
            if (reportData == null || !reportData.Any())
            {
                return result;
            }

            // Each organization has its own catch, so one bad entry leaves out only its rows.
            foreach (var reportDataItem in reportData)
            {
                // Failures are logged with the organization id.
                try
                {
                    // Organizations with no items add no rows, so an admin report can hold only
                    // the header.
                    if (reportDataItem.Items == null || !reportDataItem.Items.Any())
                    {
                        continue;
                    }

                    // PackageOwner is used without a null check here; a failure skips just this
                    // organization's rows.
                    var customerUsername = reportDataItem.PackageOwner.UserName;
                    // A missing last name gives a trailing space, for example "Ann ".
                    var customerName = (reportDataItem.PackageOwner.FirstName ?? string.Empty) + " " + (reportDataItem.PackageOwner.LastName ?? string.Empty);
                    // The raw organization name is used here, not the report display name.
                    var organizationName = reportDataItem.Organization.Name;
                    // One Excel row per report item.
                    foreach (var item in reportDataItem.Items)
                    {
                        // Ids are written as invariant-culture text, and enum values through their
                        // descriptions.
                        result.Add(new ServiceDeskConnectWiseSyncReportExcelData
                        {
                            CustomerUsername = customerUsername,
                            CustomerName = customerName,
                            OrganizationName = organizationName,
                            RequestId = item.RequestId.ToString(CultureInfo.InvariantCulture),
                            TicketId = item.TicketId.ToString(CultureInfo.InvariantCulture),
                            TicketName = item.TicketName,
                            Action = item.Action.GetDescription(),
                            SourceApplication = item.SourceApplication.GetDescription(),
                            DestinationApplication = item.DestinationApplication.GetDescription(),
                            ErrorMessage = item.ErrorMessage,
                            Reason = item.Reason,
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Logged; the other organizations still add their rows.
                    _taskManager.WriteError(ex, $"Error on PrepareReportExcelDataForSyncReport for org id: '{reportDataItem.Organization.Id}'.");
                }
            }
            return result;
        }

        /// <summary>
        /// ConvertMarkdownToHtml
        /// </summary>
        /// <param name="markdown"></param>
        private string ConvertMarkdownToHtml(string markdown)
        {
            // Blank or whitespace input is returned as it is.
            if (string.IsNullOrWhiteSpace(markdown))
            {
                // Blank input is returned unchanged, so null stays null.
                return markdown;
            }

            // Any conversion error falls back to the raw text.
            try
            {
                // Soft line breaks become <br> through the pipeline built in the constructor.
                return Markdig.Markdown.ToHtml(markdown, _markdownPipeline);
            }
            catch (Exception ex)
            {
                // The full Markdown is written to the log.
                _taskManager.WriteWarning($"Error converting Markdown to HTML. The original Markdown will be returned unchanged. Markdown:'{markdown}'. Exception:'{ex}'.");
                // On a conversion error the raw text is returned so the sync still goes ahead.
                return markdown;
            }
        }

        /// <summary>
        /// ConvertHtmlToMarkdown
        /// </summary>
        /// <param name="html"></param>
        private string ConvertHtmlToMarkdown(string html)
        {
            // Blank or whitespace input is returned as it is.
            if (string.IsNullOrWhiteSpace(html))
            {
                // Blank input is returned unchanged, so null stays null.
                return html;
            }

            // Any conversion error falls back to the raw HTML.
            try
            {
                // Unknown tags pass through, and list bullets use '*'.
                return _reverseMarkdownConverter.Convert(html);
            }
            catch (Exception ex)
            {
                // The full HTML is written to the log.
                _taskManager.WriteWarning($"Error converting HTML to Markdown. The original HTML will be returned unchanged. Html:'{html}'. Exception:'{ex}'.");
                // The raw HTML is returned so the ticket update still goes ahead.
                return html;
            }
        }
    }
}
