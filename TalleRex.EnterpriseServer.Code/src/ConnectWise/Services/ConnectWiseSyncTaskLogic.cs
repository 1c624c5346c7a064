/*
 * Runs one ConnectWise sync task for a hosting package. Run loads the package owner, stops early
 * when every sync option in the input is disabled, checks the ConnectWise settings and loads the
 * organization service levels. It then hands all of these to RunSyncProcess and passes the report
 * rows it returns to GenerateReportsAndSendLetterForAdminAsync. Most dependencies come in wrapped
 * in Defer and are read through .Value where they are used. The constants hold ticket titles,
 * auto-close notes, report file names and limits, and one per-instance cache keeps licence lookups
 * keyed by an integer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Azure;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.RegionalData;
using TalleRex.EnterpriseServer.Code.Reports;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using NodaTime;
using ConnectWisePolicySettingsModel = TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWisePolicySettingsModel;


namespace TalleRex.EnterpriseServer.Code.ConnectWise.Services
{
    /// <summary>    
    /// This class is responsible for implementing the logic necessary to synchronize the security
    /// status information of the Client and Customer Organizations BRILALIN Control has visibility of
    /// into the ConnectWise Ticketing and CRM system. In a word it sends tickets and updates,
    /// opportunities and opportunity details, keeps contacts up to date and monitors the Partner Center
    /// for license changes so we can notify you when your customers have changed their licenses with Microsoft.
    /// </summary>
    [SuppressMessage("ReSharper", "StringCompareToIsCultureSpecific")]
    public partial class ConnectWiseSyncTaskLogic : IConnectWiseSyncTaskLogic
    {
        #region Constructors

        /// <summary>
        /// Stores each injected dependency in the matching readonly field. No argument is checked
        /// or called here. The Defer-wrapped ones are only reached later through .Value, as Run
        /// does with the package and organization controllers.
        /// </summary>
        public ConnectWiseSyncTaskLogic(
            ITaskManager taskManager,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IUserController> userController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IConnectWiseController> connectWiseController,
            Defer<IConnectWisePolicy> connectWisePolicy,
            Defer<ICountriesController> countriesController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IMailHelper> mailHelper,
            Defer<IAzureIndexTicketImporter> azureIndexTicketImporter,
            Defer<IAzureBusConnector> azureBusConnector,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            IClock clock,
            Defer<IServerController> serverController,
            ISystemController systemController,
            IDbContextFactory dbContextFactory,
            IReportBlobService reportBlobService,
            Defer<ISecurityComplianceService> securityComplianceService,
            Defer<IAzureIndexClient> azureIndexClient
        )
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _organizationController = organizationController;
            _userController = userController;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _connectWiseController = connectWiseController;
            _connectWisePolicy = connectWisePolicy;
            _countriesController = countriesController;
            _exchangeServerController = exchangeServerController;
            _mailHelper = mailHelper;
            _azureIndexTicketImporter = azureIndexTicketImporter;
            _azureBusConnector = azureBusConnector;
            _exchangeOnlineController = exchangeOnlineController;
            _clock = clock;
            _serverController = serverController;
            _systemController = systemController;
            _dbContextFactory = dbContextFactory;
            _reportBlobService = reportBlobService;
            _securityComplianceService = securityComplianceService;
            _azureIndexClient = azureIndexClient;
        }

        #endregion

        #region Constants

        /// <summary>
        /// Fixed texts for ticket summaries, notes and report names. Any code that finds an
        /// existing ticket by its title or summary relies on these strings staying the same between
        /// runs.
        /// </summary>
        private const string InfoMessage_MicrosoftIncidentAutoClosed = "Incident Auto-Closed by ConnectWise";
        private const string PortalSecurityLevel_CaptionIdentifierStartWith = "portal_security_level_";
        private const string ReportName_SyncContacts = "ConnectWiseSyncContactsReport.xlsx";
        private const string ReportName_SyncTickets = "ConnectWiseSyncTicketsReport.xlsx";
        private const string TicketName_AppleCertificateExpired = "Apple MDM Push Certificate is Expired";
        private const string TicketName_AppleCertificateExpiringSoon = "Apple MDM Push Certificate is Expiring Soon";
        private const string ExpiringAppleCertificateTicket_AutoClosedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. Certificate is renewed.";
        private const string TicketName_AppleVppTokenExpired = "Apple VPP Token is Expired";
        private const string TicketName_AppleVppTokenExpiringSoon = "Apple VPP Token is Expiring Soon";
        private const string ExpiringAppleVppTokenTicket_AutoClosedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. VPP Token is renewed.";
        private const string ExpiringAppleVppTokenTicket_AutoClosedRemovedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. VPP Token no longer exists in Intune.";
        /// <summary>
        /// A composite format string with one {0} placeholder. Whoever uses it must fill it with a
        /// value, such as through string.Format, before the result is a usable address.
        /// </summary>
        private const string MicrosoftDefender_SecurityRecommendationsUrl = "https://security.microsoft.com/security-recommendations?tid={0}";
        /// <summary>
        /// An hour count of 48. Judging by the name, it sets how far back resolved settings are
        /// looked for; the hour unit comes only from the name.
        /// </summary>
        private const int SecurityComplianceBaseLinePolicy_SyncResolvedSettingsDuringLastXHours = 48;
        private const string SecurityComplianceBaseLinePolicyTicket_AutoClosedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. Setting is matching.";
        private const string EmailSecurityAlertSourceOffice365 = "microsoftDefenderForOffice365";
        private const string EmailSecurityAlertSourceCloudApp = "microsoftDefenderForCloudApps";
        private const string OversizedMailboxTicketSummary = "Oversized Mailbox";
        private const int DelayBeforeLocationsReload = 5000;
        private const int MostRecentUpdateDelayInApplications = 10;
        /// <summary>
        /// The suffix is written in mixed case. Whether a domain like contoso.onmicrosoft.com
        /// matches it depends on the comparison used where it is checked, for example a
        /// case-insensitive EndsWith.
        /// </summary>
        private const string ExcludeDomainsEndWith = ".OnMicrosoft.com";
        private const string SslConnectErrorMessage = "The SSL connection could not be established";
        private const string EmailSecurityAlert_AutoClosed = "Alert Auto-Closed by ConnectWise";
        private const string EmailSecurityAlertTicket_AutoClosedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. Alert is resolved.";
        private const string GlobalAdminWithoutMfaTicket_AutoClosedMfaEnabledByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. MFA is now enforced for this user.";
        private const string GlobalAdminWithoutMfaTicket_AutoClosedRoleRemovedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. User is no longer a Global Admin or the account no longer exists.";
        /// <summary>
        /// The upper bound, 100, on an opportunity name's length. A longer generated name has to be
        /// cut to fit before it is sent.
        /// </summary>
        private const int OpportunityNameMaxLength = 100;
        /// <summary>
        /// This status text and the next one contain a non-ASCII dash. Any report or comparison
        /// that uses them has to keep that exact character.
        /// </summary>
        private const string SharePointOnlineStorageNoDefaultContactStatus = "Skipped — no default contact in ConnectWise";
        private const string SharePointOnlineStorageNoSalesRepStatus = "Skipped — no sales rep in ConnectWise";

        #endregion

        #region Variables

        /// <summary>
        /// Keyed by an integer id. The nullable value lets an entry record that the lookup found no
        /// licence, so a null result can also be cached. ConcurrentDictionary allows reads and
        /// writes from several threads without outside locking. The cache lives as long as this
        /// instance, so entries made in one run are still there in later runs on the same object.
        /// </summary>
        private readonly ConcurrentDictionary<int, AzureADLicenseEnum?> _azureAdLicenseCache = new();

        #endregion

        #region Fields

        /// <summary>
        /// The task manager, system controller, clock, database context factory and report blob
        /// service are stored directly. The remaining dependencies sit behind Defer and are only
        /// reached through .Value.
        /// </summary>
        private readonly ITaskManager _taskManager;
        private readonly ISystemController _systemController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IConnectWiseController> _connectWiseController;
        private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
        private readonly Defer<ICountriesController> _countriesController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IAzureIndexTicketImporter> _azureIndexTicketImporter;
        private readonly Defer<IAzureIndexClient> _azureIndexClient;
        private readonly Defer<IAzureBusConnector> _azureBusConnector;
        private readonly Defer<IMailHelper> _mailHelper;
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly IClock _clock;
        private readonly Defer<IServerController> _serverController;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly IReportBlobService _reportBlobService;
        private readonly Defer<ISecurityComplianceService> _securityComplianceService;

        #endregion

        #region ConnectWise Service Connection Check

        /// <summary>
        /// Entry point of the task. The steps run in order: resolve the owner, check the option
        /// flags, verify settings, load service levels, sync, then report. A step that returns
        /// early skips everything after it.
        /// </summary>
        public async Task Run(ConnectWiseSyncTaskInputDataModel inputData)
        {
            // Load package owner
            UserInfo user = _packageController.Value.GetPackageOwner(inputData.PackageId);
            // Records the owner's user name as a task parameter before any other check, so even a
            // run that stops at the next step shows whose package it was.
            _taskManager.WriteParameter("user", user.Username);

            // All sixteen Disable flags must be true to stop here. If any one is false, for
            // example only DisableSyncContacts is false, the run goes on to settings verification.
            // A new sync option needs its flag added to this condition, or a run with only that
            // option enabled would stop here.
            if (inputData.DisableSyncIncidents && inputData.DisableSyncSecurityRecommendations
                    && inputData.DisableSyncContacts
                    && inputData.DisableSyncRiskyUsers
                    && inputData.DisableSyncRiskySignIns
                    && inputData.DisableSyncRiskDetections
                    && inputData.DisableSyncExpiringAppleCertificates
                    && inputData.DisableSyncExpiringAppleVppTokens
                    && inputData.DisableSyncSecurityComplianceBaselinePolicy
                    && inputData.DisableSyncEmailSecurityAlerts
                    && inputData.DisableSyncDomainsDkimSignature
                    && inputData.DisableSyncDomainsDkimRecordsDoesNotExist
                    && inputData.DisableSyncDomainsSpfRecordsDoesNotExist
                    && inputData.DisableSyncDomainsDmarcRecordsDoesNotExist
                    && inputData.DisableSyncDomainsWithNonCompliantDmarcRecord
                    && inputData.DisableSyncGlobalAdminsWithoutMfa)
            {
                // Only this early exit writes an explanation from inside Run. It returns before
                // any settings check, service-level query, sync or report.
                _taskManager.Write("All Sync options are disabled.");
                return;
            }

            (bool isSuccess, ConnectWisePolicySettingsModel connectWiseSettings) connectWiseSettings =
                VerifyConnectWiseSettings();
            // If verification fails, the method returns without writing anything of its own,
            // building a report or sending a letter. The settings model is used only when
            // isSuccess is true.
            if (!connectWiseSettings.isSuccess)
            {
                return;
            }

            // Service levels are loaded once per run and keyed by Id, so the sync can look each
            // one up directly. Enumerable.ToDictionary throws ArgumentException if two levels
            // share an Id.
            Dictionary<int, OrganizationServiceLevel> orgServiceLevels =
                (await _organizationController.Value.GetOrganizationServiceLevels()).ToDictionary(x => x.Id);
            // RunSyncProcess is called synchronously within this async method. It gets the owner,
            // the original input flags, the verified settings and the service-level map, and its
            // returned list is the only data passed on to reporting.
            List<ConnectWiseSyncTaskReportData> CWReportData = RunSyncProcess(user, inputData,
                connectWiseSettings.connectWiseSettings, orgServiceLevels);

            // Awaited last, so reports and the letter are produced only after the sync has
            // returned its rows. The list is passed exactly as RunSyncProcess returned it.
            await GenerateReportsAndSendLetterForAdminAsync(user, inputData, CWReportData);
        }

        #endregion
    }
}
