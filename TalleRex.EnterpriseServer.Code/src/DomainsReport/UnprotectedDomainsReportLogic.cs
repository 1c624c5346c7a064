/*
 * Builds an Excel report of domains and their email security state, and keeps ConnectWise tickets
 * in step with the issues found. GenerateReportExcel calls PrepareReportData, which walks either
 * one Exchange organization's domains or every package under a given package, and runs
 * ProcessDomainReportItem for each domain. That step reads MX, TXT, DKIM and DMARC data, checks
 * inbound connectors against the email security gateway and may rewrite the DMARC record to a
 * configured baseline. It also records both the checks that ran and the issues they found. After
 * all domains are done, RunCwTicketsCreation turns those two lists into a per-package plan of
 * tickets to create, verify or close. In test mode, DMARC changes and ticket actions are listed on
 * a second sheet instead of being made; the mode and that list are instance fields reset at the
 * start of each GenerateReportExcel call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.ExchangeServer;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.DomainLookup;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Code.DomainsReport
{
    /// <summary>
    /// Carries per-run state in _testMode and _ticketPreview, so two report runs on one instance
    /// must not overlap. Most collaborators sit behind Defer wrappers and are reached through Value
    /// at each use.
    /// </summary>
    public class UnprotectedDomainsReportLogic : IUnprotectedDomainsReportLogic
    {
        /// <summary>
        /// Domains whose name ends with this suffix, compared ignoring case, are dropped only in
        /// the per-package walk of PrepareReportData. For example, contoso.onmicrosoft.com is
        /// dropped while contoso.com stays.
        /// </summary>
        private const string ExcludeDomainsEndWith = ".OnMicrosoft.com";
        /// <summary>
        /// Note text that CloseConnectWiseTicket adds to a Non-Compliant DMARC ticket after moving
        /// it to the configured status.
        /// </summary>
        private const string NonCompliantDmarcDnsRecord_AutoClosedByCYNEDEX = "Ticket Auto-Closed by CYNEDEX. DMARC is corrected.";

        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IEmailSecurityController> _emailSecurityController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IPackageController> _packageController;
        private readonly Defer<IServerController> _serverController;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IConnectWiseController> _connectWiseController;
        private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
        /// <summary>
        /// Assigned inside GetConnectWiseApiClient when _connectWiseApiClient is first read, so it
        /// stays null until a DMARC ticket close needs the client.
        /// </summary>
        private Lazy<ConnectWisePolicySettingsModel> _connectWisePolicySettings;
        /// <summary>
        /// Built on first use by GetConnectWiseApiClient and read only in CloseConnectWiseTicket;
        /// the email security ticket sync builds its own client in RunCwTicketsCreation.
        /// </summary>
        private readonly Lazy<ConnectWiseApiClient> _connectWiseApiClient;
        private readonly IGatewayConnectorService _gatewayConnectorService;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        /// <summary>
        /// Note text that RunCwAutoCloseDomainsWithIncorrectEmailSecurityConfigurationTickets adds
        /// after it moves a ticket to the auto-close status.
        /// </summary>
        private const string CwDomainWithIncorrectEmailSecurityConfigurationTicket_AutoClosedByCYNEDEX =
            "Ticket auto-closed by CYNEDEX. Email security configuration is fixed.";

        /// <summary>
        /// Set at the start of each GenerateReportExcel call. When true, DMARC corrections and
        /// ticket actions go into _ticketPreview instead of being carried out, and ticket rows are
        /// not marked closed.
        /// </summary>
        private bool _testMode;
        /// <summary>
        /// Held-back actions of the current run. The list is cleared at the start of
        /// GenerateReportExcel and rendered as a sheet only in test mode.
        /// </summary>
        private readonly List<TicketPreviewItem> _ticketPreview = new List<TicketPreviewItem>();

        public UnprotectedDomainsReportLogic(ITaskManager taskManager, 
            Defer<IUserController> userController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IPackageController> packageController,
            Defer<IServerController> serverController,
            Defer<IEmailSecurityController> emailSecurityController,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            IDbContextFactory dbContextFactory,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IOrganizationController> organizationController,
            Defer<IConnectWiseController> connectWiseController, 
            Defer<IConnectWisePolicy> connectWisePolicy,
            IGatewayConnectorService gatewayConnectorService)
        {
            _gatewayConnectorService = gatewayConnectorService;
            _exchangeOnlineController = exchangeOnlineController;
            _taskManager = taskManager;
            _userController = userController;
            _packageController = packageController;
            _serverController = serverController;
            _emailSecurityController = emailSecurityController;
            _exchangeServerController = exchangeServerController;
            _dbContextFactory = dbContextFactory;
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _organizationController = organizationController;
            _connectWiseController = connectWiseController;
            _connectWisePolicy = connectWisePolicy;
            // The client is created lazily, so constructing this class reads no ConnectWise
            // settings.
            _connectWiseApiClient = new Lazy<ConnectWiseApiClient>(GetConnectWiseApiClient);
        }

        /// <summary>
        /// Collects one report item per checked domain and, as a side effect, runs the ConnectWise
        /// ticket sync once at the end. With organizationId above 0, it reads that organization's
        /// domains from the database and ignores packageId. Otherwise it walks every package
        /// returned for packageId, grouped by owner. Three lists go through every
        /// ProcessDomainReportItem call: the report rows, the issues found and the checks that ran.
        /// </summary>
        private List<UnprotectedDomainsReportItem> PrepareReportData(bool enableDmarcRecordAutoCorrection, 
                                                                     bool enableMxRecordsMismatchTicketCreation,
                                                                     bool enableRejectListMisconfigurationTicketCreation,
                                                                     bool enableEnhancedFilterMisconfigurationTicketCreation,
                                                                     bool enableNoConnectorExistsTicketCreation,
                                                                     int packageId,
                                                                     int organizationId)
        {
            var result = new List<UnprotectedDomainsReportItem>();
            // Issues found and checks that ran are kept apart. A ticket may be auto-closed only
            // for a check that ran and found nothing, and telling that case apart needs both
            // lists.
            var cwDomainsDoNotEmailSecurityConfiguration = new List<ConnectWiseUnprotectDomainInfo>();
            var checkedDomainIssues = new List<CheckedDomainIssue>();

            // Gateway connectors are read once for the whole report, not once per domain.
            List<EmailRouteConnectorsEntity> emailRouteConnectors;
            using (var scope = _dbContextFactory.Create())
                emailRouteConnectors = scope.EmailRouteConnectors.ToList();

            // In organization mode, the domain ids come from the ExchangeOrganizationDomains link
            // rows for that item. The instant alias, domain pointer and suffix filters of the
            // package walk are not applied on this path.
            if (organizationId > 0)
            {
                var orgDomainIds = new List<int?>();
                using (var enterpriseContext = _dbContextFactory.Create())
                {
                    // Nullable ids, matched against DomainID by Contains in the next query.
                    orgDomainIds = enterpriseContext.ExchangeOrganizationDomains
                        .Where(x => x.ItemID == organizationId)
                        .Select(x => (int?)x.DomainID)
                        .ToList();

                    // Projected to DomainInfo in the query and then grouped in memory by
                    // PackageId, so the package-level lookups below run once per package. Missing
                    // related items map to 0 or null, and ServerId maps to "0". Later code
                    // therefore tests ZoneItemId > 0 rather than null.
                    var domains = enterpriseContext.Domains
                                .Include(x => x.ZoneItem).ThenInclude(z => z.Service).ThenInclude(s => s.Server)
                                .Include(x => x.WebSite)
                                .Include(x => x.MailDomain)
                                .Include(x => x.SenderBasedRoutingDomains)
                                .Where(x => orgDomainIds.Contains(x.DomainID))
                                .Select(x => new DomainInfo
                                {
                                    DomainId = x.DomainID,
                                    PackageId = x.PackageID,
                                    ZoneItemId = x.ZoneItemID ?? 0,
                                    DomainItemId = x.DomainItemID ?? 0,
                                    DomainName = x.DomainName,
                                    HostingAllowed = x.HostingAllowed,
                                    WebSiteId = x.WebSiteID ?? 0,
                                    MailDomainId = x.MailDomainID ?? 0,
                                    WebSiteName = x.WebSite != null ? x.WebSite.ItemName : null,
                                    MailDomainName = x.MailDomain != null ? x.MailDomain.ItemName : null,
                                    ZoneName = x.ZoneItem != null ? x.ZoneItem.ItemName : null,
                                    EmailSecurityRouteId = x.SenderBasedRoutingDomains.Select(s => s.RouteId).FirstOrDefault(),
                                    ServerId = x.ZoneItem != null && x.ZoneItem.Service != null ? (x.ZoneItem.Service.ServerID.ToString()) : "0",
                                    ServerName = x.ZoneItem != null && x.ZoneItem.Service != null && x.ZoneItem.Service.Server != null
                                                ? x.ZoneItem.Service.Server.ServerName
                                                : "",
                                    IsSubDomain = x.IsSubDomain,
                                    IsInstantAlias = x.IsInstantAlias,
                                    IsDomainPointer = x.IsDomainPointer,
                                    InstantAliasId = x.InstantAliasId,
                                    CreationDate = x.CreationDate,
                                    ExpirationDate = x.ExpirationDate,
                                    LastUpdateDate = x.LastUpdateDate,
                                    RegistrarName = x.RegistrarName,
                                    IsDisableExpirationNotifications = x.IsDisableExpirationNotifications,
                                    WhoisLastRefreshedDate = x.WhoisLastRefreshedDate,
                                    IsUseForInstanceAliasHostnames = x.IsUseForInstanceAliasHostnames,
                                    AllowHypervHostnames = x.AllowHypervHostnames,
                                    AllowHypervForAllCustomers = x.AllowHypervForAllCustomers,
                                    Status = (DomainStatus)x.Status,
                                    CwDisableTicketCreationDkimDnsMissing = x.CwDisableTicketCreationDkimDnsMissing,
                                    CwDisableTicketCreationSpfDnsMissing = x.CwDisableTicketCreationSpfDnsMissing,
                                    CwDisableTicketCreationDmarcDnsMissing = x.CwDisableTicketCreationDmarcDnsMissing,
                                    CwDisableTicketCreationDkimSignatureNotConfigured = x.CwDisableTicketCreationDkimSignatureNotConfigured,
                                    ExcludeDomainFromDmarcAutoCorrection = x.ExcludeDomainFromDmarcAutoCorrection,
                                    CwDisableTicketCreationDmarcRecordIsNonCompliant = x.CwDisableTicketCreationDmarcRecordIsNonCompliant
                                })
                                .ToList()
                                .GroupBy(x => x.PackageId);

                    // For each package, the owner, the EmailSecurity group flag, the service MX,
                    // the routes and the MOS and Exchange Online flags are read once and shared by
                    // all of its domains. These lookups have no per-package try. An error here
                    // leaves PrepareReportData before the ticket sync runs.
                    foreach (var domainsByPackage in domains)
                    {
                        var currentPackageId = domainsByPackage.Key;
                        var currentPackage = _packageController.Value.GetPackage(currentPackageId);
                        var customer = _userController.Value.GetUser(currentPackage.UserId);
                        var isEmailSecurityServiceExist = _packageController.Value.GetPackageContext(currentPackageId, false)
                            .Groups.ContainsKey("EmailSecurity");
                        var emailSecurityServiceMx = _emailSecurityController.Value.GetEmailSecurityServiceMXRecord(currentPackageId);
                        var emailSecurityRoutes = _emailSecurityController.Value.GetEmailSecurityRoutesByPackageId(currentPackageId);
                        var isMosExists = CheckIfPackageHaveMOSService(currentPackageId);
                        var isExchangeOnlineExists = CheckIfPackageHaveExchangeOnline(currentPackageId);

                        foreach (var domain in domainsByPackage)
                        {
                            ProcessDomainReportItem(domain, currentPackageId, customer.UserName, currentPackage.PackageName,
                            isMosExists, 
                            isExchangeOnlineExists, 
                            isEmailSecurityServiceExist,
                            emailSecurityServiceMx,
                            emailSecurityRoutes,
                            enableDmarcRecordAutoCorrection,
                            enableMxRecordsMismatchTicketCreation,
                            enableRejectListMisconfigurationTicketCreation,
                            enableEnhancedFilterMisconfigurationTicketCreation, 
                            enableNoConnectorExistsTicketCreation,
                            emailRouteConnectors, 
                            result, cwDomainsDoNotEmailSecurityConfiguration, checkedDomainIssues);                        
                        }
                    }
                }
            }
            else
            {
                // The packages are grouped by owner so that the task log reads per customer, with
                // counts for customers, packages and domains.
                var packages = _packageController.Value.GetPackagePackages(packageId, true);
                var usersPackages = packages.GroupBy(p => p.UserId).ToList();
                _taskManager.Write($"Customers Count:{usersPackages.Count}");
                foreach (var userPackages in usersPackages)
                {
                    // Called once per customer, before any of that customer's work.
                    _taskManager.InterruptionPoint();
                    var userId = userPackages.Key;
                    var user = _userController.Value.GetUser(userId);

                    _taskManager.Write($"Start for Customer:'{(user).UserName}'");
                    // Errors are caught at two levels. A failing package is logged and the next
                    // package runs. A failure outside the package loop skips the rest of that
                    // customer only.
                    try
                    {
                        _taskManager.Write($"Packages Count:{(userPackages.Count())}");
                        foreach (var package in userPackages)
                        {
                            _taskManager.Write($"Start for Package:'{package.PackageName}'");
                            try
                            {
                                // The same per-package values as in organization mode, read inside
                                // this package's try so a failing lookup skips only this package.
                                var isEmailSecurityServiceExist =
                                    _packageController.Value.GetPackageContext(package.PackageId, false)
                                        .Groups.ContainsKey("EmailSecurity");
                                var emailSecurityServiceMx =
                                    _emailSecurityController.Value
                                        .GetEmailSecurityServiceMXRecord(package.PackageId);
                                var emailSecurityRoutes =
                                    _emailSecurityController.Value
                                        .GetEmailSecurityRoutesByPackageId(package.PackageId);

                                var isMosExists = CheckIfPackageHaveMOSService(package.PackageId);
                                var isExchangeOnlineExists = CheckIfPackageHaveExchangeOnline(package.PackageId);

                                // Instant aliases and domain pointers are removed before the first
                                // count, and the suffix filter runs before the second. For
                                // example, 5 domains with 1 pointer and 1 name ending in
                                // .onmicrosoft.com log 4 and then 3.
                                var domains = _serverController.Value.GetDomainsWithMx(package.PackageId, false)
                                    .Where(x => !x.IsInstantAlias && !x.IsDomainPointer).ToList();

                                _taskManager.Write($"Domains Count:{domains.Count}");

                                domains = domains
                                    .Where(x => !x.DomainName.EndsWith(ExcludeDomainsEndWith,
                                        StringComparison.InvariantCultureIgnoreCase)).ToList();

                                _taskManager.Write(
                                    $"Domains Count after excluding '{ExcludeDomainsEndWith}': {domains.Count}");

                                foreach (var domain in domains)
                                {
                                    _taskManager.Write($"Checking domain :'{domain.DomainName}'");
                                    ProcessDomainReportItem(domain, package.PackageId, user.UserName, package.PackageName,
                                    isMosExists, 
                                    isExchangeOnlineExists, 
                                    isEmailSecurityServiceExist,
                                    emailSecurityServiceMx,
                                    emailSecurityRoutes,
                                    enableDmarcRecordAutoCorrection,
                                    enableMxRecordsMismatchTicketCreation,
                                    enableRejectListMisconfigurationTicketCreation,
                                    enableEnhancedFilterMisconfigurationTicketCreation, 
                                    enableNoConnectorExistsTicketCreation,
                                    emailRouteConnectors, 
                                    result, cwDomainsDoNotEmailSecurityConfiguration, checkedDomainIssues);
                                }
                            }
                            catch (Exception exception)
                            {
                                _taskManager.WriteError(exception);
                            }

                            _taskManager.Write($"End for Package:'{package.PackageName}'");
                        }
                    }
                    catch (Exception exception)
                    {
                        _taskManager.WriteError(exception);
                    }
                    _taskManager.Write($"End for Customer:'{(user).UserName}'");
                }
            }

            // Runs once, after every domain of every package, with all issues and checks together.
            // It returns at once when no check ran.
            RunCwTicketsCreation(cwDomainsDoNotEmailSecurityConfiguration, checkedDomainIssues);

            return result;
        }

        /// <summary>
        /// Checks one domain and appends its report row to result; the issues found go to
        /// connectWiseSyncDomains and the checks run go to checkedDomainIssues. A row is added only
        /// when the package has the Email Security service, so domains of other packages never
        /// appear in the report. Any exception is logged with the domain name and drops the whole
        /// domain: no row, no issues and no checks are recorded for it.
        /// </summary>
        private void ProcessDomainReportItem(DomainInfo domain,
            int packageId,
            string customerName,
            string packageName,
            bool isMosExists,
            bool isExchangeOnlineExists,
            bool isEmailSecurityServiceExist,
            ExternalFQDN emailSecurityServiceMx,
            List<EmailSecurityRoute> emailSecurityRoutes,
            bool enableDmarcRecordAutoCorrection,
            bool enableMxRecordsMismatchTicketCreation,
            bool enableRejectListMisconfigurationTicketCreation,
            bool enableEnhancedFilterMisconfigurationTicketCreation,
            bool enableNoConnectorExistsTicketCreation,
            List<EmailRouteConnectorsEntity> emailRouteConnectors,
            List<UnprotectedDomainsReportItem> result,
            List<ConnectWiseUnprotectDomainInfo> connectWiseSyncDomains,
            List<CheckedDomainIssue> checkedDomainIssues)
        {
            try
            {
                _taskManager.Write($"Checking domain :'{domain.DomainName}'");
                // Blank MX values are dropped and the rest are joined with commas into one
                // ExternalFQDN. For example, mx1.example.com and mx2.example.com become
                // "mx1.example.com,mx2.example.com".
                var dnsMxRecords = _serverController.Value.GetDomainDnsRecords(domain.DomainId, DnsRecordType.MX)
                    .Where(r => !string.IsNullOrWhiteSpace(r.Value)).ToList();
                var domainMxRecordsFqdn = new ExternalFQDN(string.Join(",", dnsMxRecords.Select(x => x.Value)));

                var reportItem = new UnprotectedDomainsReportItem
                {
                    CustomerName = customerName,
                    SpaceName = packageName,
                    DomainName = domain.DomainName,
                    DomainMXRecords = domainMxRecordsFqdn,
                    IsEmailSecurityServiceExist = isEmailSecurityServiceExist,
                    EmailSecurityServiceMXRecords = emailSecurityServiceMx,
                };

                if (isEmailSecurityServiceExist)
                {
                    // Called for its effect on domain. The route name, the destinations and the
                    // EmailSecurity flag are read from domain right after this call.
                    _emailSecurityController.Value.GetDomainInfo(domain, emailSecurityRoutes);
                    reportItem.EmailRouteName = domain.EmailSecurityRouteName;
                    reportItem.EmailRouteDestinations = domain.EmailSecurityDestinations;
                    // The route attached to the domain, matched by id among the package routes. It
                    // is null when the domain has no route or its id is not in the list.
                    var attachedRoute = emailSecurityRoutes.FirstOrDefault(x => x.ID == domain.EmailSecurityRouteId);
                    // For example, a domain with EmailSecurity set and no attached route counts as
                    // enabled. With an attached route, it counts only if IsSpamExpertsRoute
                    // accepts that route.
                    reportItem.IsEmailSecurityServiceEnabled =
                        domain.EmailSecurity && (attachedRoute == null || GatewayConnectorRules.IsSpamExpertsRoute(attachedRoute));

                    // Gateway connector checks need both the Email Security service and the Exchange Online domain.
                    if (attachedRoute != null)
                    {
                        // A fresh context finds the organization linked to this domain.
                        // FirstOrDefault yields 0 when there is no link, and then no connector
                        // data, checks or issues are recorded for the domain.
                        using (var enterpriseContext = _dbContextFactory.Create())
                        {
                            var organizationId = enterpriseContext.ExchangeOrganizationDomains
                                .Where(x => x.DomainID == domain.DomainId)
                                .Select(x => x.ItemID)
                                .FirstOrDefault();

                            if (organizationId != 0)
                            {
                                // Filled only when a route is attached and the domain has an
                                // organization; otherwise the gateway columns keep their defaults.
                                reportItem.DirectSendEnabled = _exchangeOnlineController.Value.IsOrganizationDirectSendEnabled(organizationId, false);

                                // The organization's inbound connectors. The same array feeds the
                                // connector count, the gateway evaluation and
                                // CheckGatewayConnector.
                                var connectors = _exchangeOnlineController.Value.GetInboundConnectorList(organizationId);
                                var mosaRoutedConnectors = emailRouteConnectors
                                    .Where(x => x.EmailRouteId == attachedRoute.ID);

                                // Keeps the inbound connectors whose Identity equals a
                                // ConnectorIdentity stored for the attached route.
                                // NumberOfConnectors therefore counts only connectors known for
                                // that route.
                                var mosaConnectors = connectors.Select(eoc => eoc)
                                    .Join(mosaRoutedConnectors,
                                        eoc => eoc.Identity,
                                        erc => erc.ConnectorIdentity,
                                        (eoc, erc) => eoc)
                                    .ToList();
                                reportItem.NumberOfConnectors = mosaConnectors.Count;

                                // The expected gateway IPs come from the route and the service MX.
                                // EvaluateGatewayColumns fills three gateway columns of the row,
                                // and its Connector is later used for the enhanced-filter ticket
                                // text.
                                var expectedGatewayIps =
                                    _gatewayConnectorService.GetExpectedMxHostIps(attachedRoute, emailSecurityServiceMx);

                                var evaluation = GatewayConnectorRules.EvaluateGatewayColumns(connectors, expectedGatewayIps);
                                reportItem.MXHostIPsInRejectList = evaluation.GatewayIpAllowed;
                                reportItem.MXHostIPsInEnhancedFilters = evaluation.MxRecordAllowed;
                                reportItem.EnhancedFilterMatch = evaluation.EnhancedFilermatch;

                                // Issues found on this domain and checks that ran on it are kept
                                // locally. They are appended to the shared lists only after every
                                // check has finished without an exception.
                                var cwDomainToSyncConnectWiseTicket = new List<ConnectWiseUnprotectDomainInfo>();
                                var cwDomainEmailSecurityIssueTypes =
                                    new List<ConnectWiseDomainEmailSecurityConfigType>();

                                // When the MX check is enabled, it is recorded as run. An issue is
                                // added, with the result's Status in its details, when the
                                // result's Exists is false. A null service MX is passed as an
                                // empty ExternalFQDN.
                                if (enableMxRecordsMismatchTicketCreation)
                                {
                                    var mismatch = _emailSecurityController.Value.CheckDomainMx(
                                        reportItem.DomainMXRecords,
                                        attachedRoute,
                                        emailSecurityServiceMx ?? new ExternalFQDN());
                                    cwDomainEmailSecurityIssueTypes.Add(
                                        ConnectWiseDomainEmailSecurityConfigType.MX_RECORDS_MISMATCH);

                                    if (!mismatch.Exists)
                                        cwDomainToSyncConnectWiseTicket.Add(
                                            new ConnectWiseUnprotectDomainInfo(
                                                domain.DomainId, packageId,
                                                ConnectWiseDomainEmailSecurityConfigType.MX_RECORDS_MISMATCH,
                                                reportItem.DomainName, customerName, $"MX records: {mismatch.Status}"));
                                }

                                // Either flag enables the gateway connector checks;
                                // CheckGatewayConnector decides which of the two checks it
                                // records.
                                if (enableRejectListMisconfigurationTicketCreation || enableNoConnectorExistsTicketCreation)
                                {
                                    CheckGatewayConnector(domain, packageId, customerName,
                                        attachedRoute, emailSecurityServiceMx, connectors,
                                        enableRejectListMisconfigurationTicketCreation,
                                        enableNoConnectorExistsTicketCreation,
                                        cwDomainToSyncConnectWiseTicket,
                                        cwDomainEmailSecurityIssueTypes);
                                }

                                // The enhanced-filter check counts as run only when the evaluation
                                // gave a definite answer. When EnhancedFilterMatch is null, no
                                // check is recorded, so an existing ticket for this issue is
                                // neither verified nor auto-closed.
                                if (enableEnhancedFilterMisconfigurationTicketCreation)
                                {
                                    if (reportItem.EnhancedFilterMatch != null)
                                    {
                                        cwDomainEmailSecurityIssueTypes.Add(
                                            ConnectWiseDomainEmailSecurityConfigType.ENHANCED_FILTERS_MISMATCH);

                                        if (reportItem.EnhancedFilterMatch == false)
                                        {
                                            // The ticket details list the evaluated connector's
                                            // sender IPs and Enhanced Filtering IPs, with null
                                            // arrays shown as empty lists.
                                            var evaluatedConnector = evaluation.Connector;
                                            cwDomainToSyncConnectWiseTicket.Add(
                                                new ConnectWiseUnprotectDomainInfo(
                                                    domain.DomainId, packageId,
                                                    ConnectWiseDomainEmailSecurityConfigType.ENHANCED_FILTERS_MISMATCH,
                                                    reportItem.DomainName, customerName,
                                                    $"Connector '{evaluatedConnector.Name}' sender IPs: {string.Join(", ", evaluatedConnector.SenderIPAddresses ?? Array.Empty<string>())}. " +
                                                    $"Enhanced Filtering IPs: {string.Join(", ", evaluatedConnector.EFSkipIPs ?? Array.Empty<string>())}."));
                                        }
                                    }
                                }

                                connectWiseSyncDomains.AddRange(cwDomainToSyncConnectWiseTicket);
                                // Each check that ran becomes a CheckedDomainIssue for this
                                // package and domain, whether or not it found an issue.
                                checkedDomainIssues.AddRange(cwDomainEmailSecurityIssueTypes.Select(issueType =>
                                    new CheckedDomainIssue(packageId,
                                        new DomainIssueKey(domain.DomainId, issueType))));
                            }
                        }
                    }

                    // TXT, SPF, DMARC and DKIM data are read before the DMARC step because
                    // CorrectDmarcRecord works on DomainTxtDmarcRecords.
                    PopulateDomainTxtAndDkimRecords(reportItem, packageId, domain.DomainId, domain.DomainName);

                    // Correction needs the enable flag, a DNS zone item for the domain (ZoneItemId
                    // above 0) and no per-domain exclusion.
                    if (enableDmarcRecordAutoCorrection && domain.ZoneItemId > 0 && !domain.ExcludeDomainFromDmarcAutoCorrection)
                    {
                        CorrectDmarcRecord(reportItem, domain.DomainId);
                    }

                    // Compliance is classified after any correction, so the row shows the record
                    // as changed. The ConnectWise ticket lookup that follows depends on this
                    // result.
                    PopulateDmarcPolicyCompliance(reportItem);
                    PopulateConnectWiseTicketInformation(domain.DomainId, domain.CwDisableTicketCreationDmarcRecordIsNonCompliant, reportItem);

                    // The O365 and Exchange Online columns are filled only when the package has
                    // the Microsoft Online Services service. Otherwise they stay null and print as
                    // blank cells.
                    if (isMosExists)
                    {
                        PopulateDomainO365AndEoInfo(isExchangeOnlineExists, reportItem, packageId,
                            domain.DomainId, domain.DomainName);
                    }

                    result.Add(reportItem);
                }
            }
            catch (Exception ex)
            {
                // The message names the domain, so one failing domain can be found in the task log
                // while the remaining domains are still checked.
                _taskManager.WriteError(ex, $"Error on checking domain:'{domain.DomainName}'");
            }
        }

        /// <summary>
        /// Runs the whole check and returns the workbook bytes, with rows sorted by customer name.
        /// In test mode the workbook gets a second sheet listing every held-back action; otherwise
        /// it has one sheet. The test flag and the preview list are reset first, so they reflect
        /// only this call.
        /// </summary>
        public byte[] GenerateReportExcel(bool enableDmarcRecordAutoCorrection,
                                          bool enableMxRecordsMismatchTicketCreation, 
                                          bool enableRejectListMisconfigurationTicketCreation,
                                          bool enableEnhancedFilterMisconfigurationTicketCreation,
                                          bool enableNoConnectorExistsTicketCreation,
                                          int packageId,
                                          int organizationId,
                                          bool testMode = false)
        {
            _testMode = testMode;
            _ticketPreview.Clear();
            if (_testMode)
                _taskManager.Write("TEST MODE: no ConnectWise ticket, ticket row or DNS record will be changed.");

            var result = PrepareReportData(enableDmarcRecordAutoCorrection, enableMxRecordsMismatchTicketCreation,
                                             enableRejectListMisconfigurationTicketCreation,
                                             enableEnhancedFilterMisconfigurationTicketCreation,
                                             enableNoConnectorExistsTicketCreation, packageId, organizationId);
            // OrderBy is a stable sort, so the domains of one customer keep the order in which
            // they were checked.
            var domains = result.OrderBy(c => c.CustomerName).ToList();

            // The same graphics and font objects are passed to every row builder here and to the
            // preview sheet.
            var g = _exchangeServerController.Value.GetSimpleGraphics(GraphicsUnit.Pixel);
            var font = _exchangeServerController.Value.GetSimpleFont();

            // These are the names of the two columns that can be shaded red. They are used in the
            // header array and to find each column's cell position, so renaming one place renames
            // both.
            const string o365MailConnectorColumn = "O365 Mail Connector";
            const string enhancedFilteringColumn = "Enhanced Filtering";
            string[] columnHeaders = new string[]
            {
              "Customer Name",
              "Space Name",
              "Domain Name",
              "Email Security Service Exist",
              "Email Security Enabled",
              "MX Records Equal",
              "Domain MX",
              "Email Security Service MX",
              "Email Route Name",
              "Email Route Destinations",
              "O365 domain",
              o365MailConnectorColumn,
              enhancedFilteringColumn,
              "Domain DKIM Signature Status",
              "Domain DKIM",
              "Domain SPF",
              "Domain DMARC",
              "DKIM Live State",
              "SPF Live State",
              "DMARC Live State",
              "DMARC Policy Compliance",
              "ConnectWise - Ticket Number",
              "ConnectWise - Ticket Status",
              "Direct Send Enabled",
              "MX Host IPs in Reject List",
              "MX Host IPs in Enhanced Filters",
              "Number of Connectors",
              "Enhanced Filter Match"
            };

            // Row indexes start at 1 for the header, and each data row takes the next index.
            uint rowIndex = 1;

            var headerRow = _exchangeServerController.Value.SingleRow(g, font, out var headerColInfo, rowIndex++, columnHeaders);
            var dynamicRows = new List<Row>();

            foreach (var c in domains)
            {
                // The values must follow columnHeaders position by position. Nullable flags print
                // blank when no check set them, so a blank cell means "not checked" and No means
                // "checked and false". The DKIM column shows TXT DKIM records and falls back to
                // CNAME DKIM records only when there are no TXT ones.
                var row = _exchangeServerController.Value.SingleRowMultiLineCellValues(g, font, out var currentColInfo, rowIndex++, new string[]
                {
                c.CustomerName,
                c.SpaceName,
                c.DomainName,
                BoolToYesNo(c.IsEmailSecurityServiceExist),
                BoolToYesNo(c.IsEmailSecurityServiceEnabled),
                BoolToYesNo(c.MxRecordsEqual),
                c.DomainMXRecords == null ? string.Empty : string.Join("\n", c.DomainMXRecords.Items),
                c.EmailSecurityServiceMXRecords == null ? string.Empty : string.Join("\n", c.EmailSecurityServiceMXRecords.Items),
                c.EmailRouteName,
                c.EmailRouteDestinations == null || c.EmailRouteDestinations.Length == 0 ? string.Empty : string.Join("\n", c.EmailRouteDestinations),
                BoolToYesNo(c.IsO365Domain),
                c.O365MailConnector == null ? "" : c.O365MailConnector.GetValueOrDefault() ? "Yes" : "No",
                c.EnhancedFiltering == null ? "" : c.EnhancedFiltering.GetValueOrDefault() ? "Yes" : "No",
                c.DomainDkimSignatureStatus == null ? "" : c.DomainDkimSignatureStatus.GetValueOrDefault() ? "Yes" : "No",
                (c.DomainTxtDkimRecords == null || c.DomainTxtDkimRecords.Count == 0 ? (c.DomainCnameDkimRecords == null || c.DomainCnameDkimRecords.Count == 0 ? string.Empty : string.Join("\n", c.DomainCnameDkimRecords)) : string.Join("\n", c.DomainTxtDkimRecords)),
                c.DomainTxtSpfRecords == null || c.DomainTxtSpfRecords.Count == 0 ? string.Empty : string.Join("\n", c.DomainTxtSpfRecords),
                c.DomainTxtDmarcRecords == null || c.DomainTxtDmarcRecords.Count == 0 ? string.Empty : string.Join("\n", c.DomainTxtDmarcRecords),
                c.DkimLiveState?.ToString() ?? string.Empty,
                c.SpfLiveState?.ToString() ?? string.Empty,
                c.DmarcLiveState?.ToString() ?? string.Empty,
                DmarcComplianceText(c.DomainDmarcRecordPolicyCompliance),
                c.ConnectWiseTicketNumber?.ToString() ?? string.Empty,
                c.ConnectWiseTicketStatus,
                BoolToYesNo(c.DirectSendEnabled),
                BoolToYesNo(c.MXHostIPsInRejectList),
                BoolToYesNo(c.MXHostIPsInEnhancedFilters),
                c.NumberOfConnectors.ToString(),
                BoolToYesNo(c.EnhancedFilterMatch)
                });

                // Every cell gets the wrap-text style first, and the two connector cells are then
                // restyled by header position. For example, O365 Mail Connector is header index
                // 11, so a row with O365MailConnector false gets a red cell at index 11. A null
                // value keeps the default style.
                var cells = row.Elements<Cell>().ToArray();
                foreach (var cell in cells)
                    cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_WRAP_TEXT;

                if (c.O365MailConnector == false)
                    cells[Array.IndexOf(columnHeaders, o365MailConnectorColumn)].StyleIndex =
                        OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_RED_BACKGROUND;

                if (c.EnhancedFiltering == false)
                    cells[Array.IndexOf(columnHeaders, enhancedFilteringColumn)].StyleIndex =
                        OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_RED_BACKGROUND;

                // Each row's column info is merged into the header's, so headerColInfo ends up
                // covering every row when the sheet is built.
                _exchangeServerController.Value.MergeColumnInfo(headerColInfo, currentColInfo);
                dynamicRows.Add(row);
            }

            // In test mode a second sheet, built from _ticketPreview, is added. Its names are
            // filled in just before it is built.
            if (_testMode)
                return _exchangeServerController.Value.GenerateExcelReportGeneral(
                    new List<GenerateExcelReportGeneralSheetModel>
                    {
                        new GenerateExcelReportGeneralSheetModel
                        {
                            SheetName = "Unprotected Domains List",
                            HeaderRow = headerRow,
                            DataRows = dynamicRows.ToArray(),
                            ColumnInfo = headerColInfo
                        },
                        BuildTicketPreviewSheet(g, font)
                    });

            return _exchangeServerController.Value.GenerateExcelReportGeneral(
                "Unprotected Domains List",
                headerRow,
                dynamicRows.ToArray(),
                headerColInfo);
        }

        /// <summary>
        /// Prints a plain bool as Yes or No.
        /// </summary>
        private string BoolToYesNo(bool value)
        {
            return value ? "Yes" : "No";
        }

        /// <summary>
        /// Null prints as an empty cell rather than No, which keeps "not checked" visible in the
        /// sheet.
        /// </summary>
        private string BoolToYesNo(bool? value)
        {
            return value.HasValue ? BoolToYesNo(value.Value) : string.Empty;
        }

        /// <summary>
        /// True when both strings are non-blank and are equal, ignoring case, once every whitespace
        /// character is removed. For example, "v=DMARC1; p=reject" matches "V=DMARC1;p=REJECT". A
        /// blank baseline never matches, so with no baseline every live record classifies as
        /// NonCompliant.
        /// </summary>
        internal static bool DmarcMatchesBaseline(string record, string baseline)
        {
            if (string.IsNullOrWhiteSpace(record) || string.IsNullOrWhiteSpace(baseline))
                return false;

            return string.Equals(RemoveWhitespace(record), RemoveWhitespace(baseline), StringComparison.OrdinalIgnoreCase);
        }

        private static string RemoveWhitespace(string value)
        {
            // Drops every character for which char.IsWhiteSpace is true, including tabs and line
            // breaks, not only spaces.
            return new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Returns Missing for null or no records, and Compliant only for exactly one record that
        /// matches the baseline; anything else is NonCompliant. For example, two records that both
        /// equal the baseline still give NonCompliant. The null list left by a failed TXT read
        /// gives Missing.
        /// </summary>
        internal static DomainDmarcRecordPolicyCompliance ClassifyDmarc(IList<string> dmarcRecords, string dmarcBaseline)
        {
            if (dmarcRecords == null || dmarcRecords.Count == 0)
                return DomainDmarcRecordPolicyCompliance.Missing;

            if (dmarcRecords.Count == 1 && DmarcMatchesBaseline(dmarcRecords[0], dmarcBaseline))
                return DomainDmarcRecordPolicyCompliance.Compliant;

            return DomainDmarcRecordPolicyCompliance.NonCompliant;
        }

        /// <summary>
        /// NonCompliant prints as "Non-Compliant", and every other value prints as its enum name.
        /// </summary>
        internal static string DmarcComplianceText(DomainDmarcRecordPolicyCompliance compliance)
        {
            return compliance == DomainDmarcRecordPolicyCompliance.NonCompliant
                ? "Non-Compliant"
                : compliance.ToString();
        }

        /// <summary>
        /// Copies the parsed TXT and DKIM results into the row. A failure is only a warning and
        /// leaves the record lists null, which later shows blank cells, classifies DMARC as Missing
        /// and stops DMARC correction.
        /// </summary>
        private void PopulateDomainTxtAndDkimRecords(UnprotectedDomainsReportItem reportItem, int packageId, int domainId, string domainName)
        {
            try
            {
                var txtRecords = _serverController.Value.GetDomainTxtRecords(packageId, domainId, domainName);
                reportItem.DomainTxtDkimRecords = txtRecords.DkimRecords;
                reportItem.DomainTxtSpfRecords = txtRecords.SpfRecords;
                reportItem.DomainTxtDmarcRecords = txtRecords.DmarcRecords;
                reportItem.DomainCnameDkimRecords = txtRecords.CnameDkimRecords;
                reportItem.DkimLiveState = txtRecords.DkimState;
                reportItem.SpfLiveState = txtRecords.SpfState;
                reportItem.DmarcLiveState = txtRecords.DmarcState;
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(
                    $"Exception on parsing TXT records for DomainId: {domainId}, DomainName: {domainName}. Exception: {ex}.");
            }
        }

        /// <summary>
        /// Brings the domain to a single DMARC record equal to the configured baseline. It handles
        /// three cases: no record, several records, or one record that differs. Each real change
        /// sets DomainTxtDmarcRecords to the baseline, so the later classification gives Compliant,
        /// and then tries to close the Non-Compliant DMARC ticket. A single record that already
        /// matches is left alone. In test mode each case only adds a preview row.
        /// </summary>
        private void CorrectDmarcRecord(UnprotectedDomainsReportItem reportItem, int domainId)
        {
            var dmarcRecords = reportItem.DomainTxtDmarcRecords;

            // The baseline this report enforces. Without one there is nothing to
            // compare against, so the live record is reported as read.
            var dmarcBaseline = _userController.Value.GetUserSettings(1, UserSettings.SECURITY_COMPLIANCE_POLICY)
                [UserSettings.SECURITY_COMPLIANCE_POLICY_DEFAULT_DMARC_RECORD_VALUE];
            // Trim plus the blank test treats a baseline made only of whitespace the same as a
            // missing one.
            if (string.IsNullOrWhiteSpace(dmarcBaseline?.Trim()))
                return;

            // If the TXT read failed, DomainTxtDmarcRecords is null and nothing is corrected.
            if (dmarcRecords == null)
                return;

            // No DMARC record at all: the baseline is added as _dmarc TXT.
            if (dmarcRecords.Count == 0)
            {
                if (_testMode)
                {
                    AddDmarcPreview(reportItem, domainId, $"Add the baseline DMARC record: {dmarcBaseline}");
                    return;
                }

                _serverController.Value.AddDnsZoneRecord(domainId, "_dmarc", DnsRecordType.TXT, dmarcBaseline);
                reportItem.DomainTxtDmarcRecords = new List<string> { dmarcBaseline };
                CloseConnectWiseTicket(domainId);
                return;
            }

            // Keeps the zone records that are TXT, carry the domain's DMARC name according to
            // IsDmarcRecordName, and whose data exactly equals one of the live values. Only these
            // records are deleted or updated below.
            var allDmarc = _serverController.Value.GetDnsZoneRecords(domainId)
                .Where(r => r.RecordType == DnsRecordType.TXT &&
                            r.RecordData != null &&
                            ServerController.IsDmarcRecordName(r.RecordName, reportItem.DomainName) &&
                            dmarcRecords.Contains(r.RecordData))
                .ToList();

            // With several live records, the matched zone records are deleted and the baseline is
            // then added under _dmarc. In test mode the preview lists every live value, separated
            // by " | ".
            if (dmarcRecords.Count > 1)
            {
                if (_testMode)
                {
                    AddDmarcPreview(reportItem, domainId,
                        $"Replace {dmarcRecords.Count} DMARC records ({string.Join(" | ", dmarcRecords)}) with the baseline: {dmarcBaseline}");
                    return;
                }

                // When no live record is held in this zone, nothing is changed and a warning names
                // the domain.
                if (allDmarc.Count == 0)
                {
                    _taskManager.WriteWarning(
                        $"DMARC auto-correction skipped for '{reportItem.DomainName}': its DMARC records were not found in the TalleRex DNS zone.");
                    return;
                }

                // Each removed record and the new value are written as task parameters before the
                // DNS change, so the log keeps the old data.
                _taskManager.Write($"DMARC auto-correction for '{reportItem.DomainName}': removing {allDmarc.Count} DMARC record(s) and applying the baseline.");
                foreach (var removed in allDmarc)
                    _taskManager.WriteParameter("Removed DMARC record", removed.RecordData);
                _taskManager.WriteParameter("New DMARC record", dmarcBaseline);

                _serverController.Value.DeleteDnsZoneRecords(domainId, allDmarc);
                _serverController.Value.AddDnsZoneRecord(domainId, "_dmarc", DnsRecordType.TXT, dmarcBaseline);
                reportItem.DomainTxtDmarcRecords = new List<string> { dmarcBaseline };
                CloseConnectWiseTicket(domainId);
                return;
            }

            // With one live record that differs from the baseline, the first matched zone record
            // is updated in place under its own name.
            if (!DmarcMatchesBaseline(dmarcRecords[0], dmarcBaseline))
            {
                if (_testMode)
                {
                    AddDmarcPreview(reportItem, domainId,
                        $"Change the DMARC record '{dmarcRecords[0]}' to the baseline: {dmarcBaseline}");
                    return;
                }

                // When the record is not found in this zone, the correction is skipped with a
                // warning and the row keeps the live value.
                var dmarcRecord = allDmarc.FirstOrDefault();
                if (dmarcRecord == null)
                {
                    _taskManager.WriteWarning(
                        $"DMARC auto-correction skipped for '{reportItem.DomainName}': its DMARC record was not found in the TalleRex DNS zone.");
                    return;
                }

                _serverController.Value.UpdateDnsZoneRecord(domainId, dmarcRecord.RecordName, dmarcRecord.RecordData,
                    dmarcRecord.RecordName, DnsRecordType.TXT, dmarcBaseline);
                reportItem.DomainTxtDmarcRecords = new List<string> { dmarcBaseline };
                CloseConnectWiseTicket(domainId);
                return;
            }
        }

        /// <summary>
        /// Reads the baseline again. A null value becomes empty, which matches no record, so any
        /// present record is then NonCompliant.
        /// </summary>
        private void PopulateDmarcPolicyCompliance(UnprotectedDomainsReportItem reportItem)
        {
            var dmarcBaseline = _userController.Value.GetUserSettings(1,
                UserSettings.SECURITY_COMPLIANCE_POLICY)[
                UserSettings.SECURITY_COMPLIANCE_POLICY_DEFAULT_DMARC_RECORD_VALUE] ?? string.Empty;
            reportItem.DomainDmarcRecordPolicyCompliance =
                ClassifyDmarc(reportItem.DomainTxtDmarcRecords, dmarcBaseline);
        }

        /// <summary>
        /// The open ticket's number and status are shown only when the integration is on, DMARC
        /// ticket creation is not disabled for this domain and the record is NonCompliant. A failed
        /// status read keeps the ticket number and leaves the status blank.
        /// </summary>
        private void PopulateConnectWiseTicketInformation(int domainId, bool dmarcTicketCreationDisabled, UnprotectedDomainsReportItem reportItem)
        {
            if (!_connectWisePolicy.Value.IsConnectWiseIntegrationEnabled()
                || dmarcTicketCreationDisabled
                || reportItem.DomainDmarcRecordPolicyCompliance != DomainDmarcRecordPolicyCompliance.NonCompliant)
            {
                return;
            }

            var ticket = _connectWiseController.Value.GetConnectWiseDomainNonCompliantDmarcRecordsOpenTicket(domainId);
            if (ticket == null) return;

            reportItem.ConnectWiseTicketNumber = ticket.TicketId;

            try
            {
                // A null TicketId is sent as 0.
                var boardStatusInfo = _connectWiseController.Value.GetTicketStatus(ticket.TicketId ?? 0);
                reportItem.ConnectWiseTicketStatus = boardStatusInfo?.Name;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex,
                    $"Error on reading the status of Non-Compliant DMARC ticket '{ticket.TicketId}' for DomainId: {domainId}.");
            }
        }

        /// <summary>
        /// Closes the open Non-Compliant DMARC ticket after a correction. It does nothing in test
        /// mode, when the integration is off, when no open ticket row exists, or when
        /// AutoCloseNonCompliantDmarcTicket is off. Any error is logged and does not undo the DNS
        /// change already made.
        /// </summary>
        private void CloseConnectWiseTicket(int domainId)
        {
            if (_testMode || !_connectWisePolicy.Value.IsConnectWiseIntegrationEnabled()) return;

            var ticket = _connectWiseController.Value.GetConnectWiseDomainNonCompliantDmarcRecordsOpenTicket(domainId);
            if (ticket == null) return;

            try
            {
                var connectWisePolicySettings = _connectWisePolicy.Value.GetSettings();
                if (!connectWisePolicySettings.AutoCloseNonCompliantDmarcTicket) return;

                // When the ticket no longer exists in ConnectWise, only the stored row is marked
                // closed.
                var cwTicket = _connectWiseApiClient.Value.GetTicket(ticket.TicketId ?? 0);
                if (cwTicket == null)
                {
                    _taskManager.WriteWarning($"Cannot find ticket by ConnectWise ticketId: {ticket.TicketId}. Ticket probably fully removed.");
                    ticket.IsTicketClosed = true;
                    // The async row update runs on the thread pool and is waited on, because this
                    // method is synchronous.
                    Task.Run(async () => await _connectWiseController.Value.UpdateConnectWiseDomainNonCompliantDmarcRecord(ticket)).Wait();
                    return;
                }

                // A ticket whose current board status has ClosedStatus set is not touched in
                // ConnectWise; only its row is marked closed.
                var statusList = _connectWiseApiClient.Value.GetBoardStatuses(cwTicket.Board.Id);
                var cwTicketCurrentStatus = statusList.Find(x => x.Id == cwTicket.Status.Id);
                if (cwTicketCurrentStatus != null && cwTicketCurrentStatus.ClosedStatus)
                {
                    ticket.IsTicketClosed = true;
                    Task.Run(async () => await _connectWiseController.Value.UpdateConnectWiseDomainNonCompliantDmarcRecord(ticket)).Wait();
                    return;
                }

                int? statusId = null;
                // The configured status name is matched against the board's statuses after
                // trimming, ignoring case. With no name configured, nothing is changed and no
                // warning is written.
                if (!string.IsNullOrWhiteSpace(connectWisePolicySettings.AutoCloseNonCompliantDmarcTicketStatusName))
                {
                    var cwClosedStatus = statusList.FirstOrDefault(x => string.Equals(x.Name.Trim(), connectWisePolicySettings.AutoCloseNonCompliantDmarcTicketStatusName.Trim(),
                        StringComparison.InvariantCultureIgnoreCase));
                    if (cwClosedStatus != null)
                    {
                        statusId = cwClosedStatus.Id;
                        // The order is: status change in ConnectWise, then the stored row, then a
                        // discussion note. A failure at any step stops the steps after it.
                        _connectWiseApiClient.Value.UpdateTicketStatus(ticket.TicketId ?? 0, statusId);
                        ticket.IsTicketClosed = true;

                        Task.Run(async () => await _connectWiseController.Value.UpdateConnectWiseDomainNonCompliantDmarcRecord(ticket)).Wait();

                        _connectWiseApiClient.Value.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                        {
                            TicketId = ticket.TicketId ?? 0,
                            Text = NonCompliantDmarcDnsRecord_AutoClosedByCYNEDEX,
                            MarkAsDiscussion = true
                        });
                    }
                    else
                    {
                        _taskManager.WriteWarning($"Status of ticket will not be updated. Cannot find related status " +
                                                  $"'{connectWisePolicySettings.AutoCloseNonCompliantDmarcTicketStatusName}' at board '{cwTicket.Board.Name}'.");
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on auto-closing Non-Compliant DMARC ticket with id '{ticket.TicketId}'.");
            }
        }

        /// <summary>
        /// Runs on the first read of _connectWiseApiClient.Value. It returns null when the settings
        /// fail verification, and Lazy keeps that null for the life of the instance.
        /// </summary>
        private ConnectWiseApiClient GetConnectWiseApiClient()
        {
            _connectWisePolicySettings = new Lazy<ConnectWisePolicySettingsModel>(_connectWisePolicy.Value.GetSettings());

            if (!_connectWisePolicy.Value.VerifyConnectWiseSettings(_connectWisePolicySettings.Value))
                return null;

            return new ConnectWiseApiClient(_connectWisePolicySettings.Value.ApiUrl,
                _connectWisePolicySettings.Value.CompanyId,
                _connectWisePolicySettings.Value.PublicKey,
                _connectWisePolicySettings.Value.PrivateKey,
                _connectWisePolicySettings.Value.ClientId,
                _userController);
        }

        /// <summary>
        /// Fills the DKIM status, the connector columns and the O365 domain flag. It needs an
        /// organization linked to the domain and O365 settings set up for it, and returns early
        /// with a log line otherwise. Each lookup has its own try, so one failing lookup leaves the
        /// others filled.
        /// </summary>
        private void PopulateDomainO365AndEoInfo(bool isExchangeOnlineExists, UnprotectedDomainsReportItem reportItem, int packageId, int domainId, string domainName)
        {
            try
            {
                using var scope = _dbContextFactory.Create();
                var orgItemId = scope.ExchangeOrganizationDomains
                    .Where(x => x.DomainID == domainId).Select(x => x.ItemID).FirstOrDefault();

                // FirstOrDefault yields 0 when no link row exists for the domain.
                if (orgItemId == 0)
                {
                    _taskManager.Write($"Can't find ExchangeOrganizationDomains by domainId:'{domainId}'. O365 and ExchangeOnline information will not be populated.");
                    return;
                }

                _taskManager.Write($"DomainId: {domainId}, DomainName: {domainName} associated with ItemId={orgItemId}.");

                if (!_organizationController.Value.IsO365SettingsSetUp(orgItemId))
                {
                    _taskManager.Write($"O365 settings doesn't setup for package id:'{packageId}'. Org id:'{orgItemId}'.");
                    return;
                }

                // The DKIM status and connector columns need Exchange Online in the package;
                // without it they stay null and print blank.
                if (isExchangeOnlineExists)
                {
                    try
                    {
                        reportItem.DomainDkimSignatureStatus =
                            _exchangeOnlineController.Value.GetDkimSigningConfigEnabled(orgItemId, domainId, domainName);
                    }
                    catch (Exception ex1)
                    {
                        _taskManager.WriteWarning($"GetDkimSigningConfigEnabled error" + ex1);
                    }

                    try
                    {
                        var inboundConnector =
                            _exchangeOnlineController.Value.GetExchangeOnlineInboundConnectorByDomainName(orgItemId, domainId, domainName);

                        // O365MailConnector is set whenever the lookup returns. EnhancedFiltering
                        // stays null when there is no connector, and is true only when the
                        // connector lists at least one EF skip IP.
                        reportItem.O365MailConnector = inboundConnector != null;
                        if (inboundConnector != null)
                            reportItem.EnhancedFiltering = inboundConnector.EFSkipIPs?.Any() ?? false;
                    }
                    catch (Exception ex2)
                    {
                        _taskManager.WriteWarning($"GetExchangeOnlineInboundConnectorByDomainName error" + ex2);
                    }
                }
                
                try
                {
                    _taskManager.Write($"IsO365Domain(domainId: {domainId})");

                    // The O365 domain flag is read even when the package has no Exchange Online,
                    // and is true whenever GetO365Domain returns an object.
                    reportItem.IsO365Domain = _microsoftOnlineServicesController.Value.GetO365Domain(orgItemId, domainId) != null;
                }
                catch (Exception ex3)
                {
                    _taskManager.WriteWarning($"IsO365Domain error" + ex3);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on PopulateDomainO365Info. DomainId:'{domainId}'. DomainName:'{domainName}'.");
            }
        }

        /// <summary>
        /// A service id of 0 or below means the package has no Microsoft Online Services service.
        /// </summary>
        private bool CheckIfPackageHaveMOSService(int packageId)
        {
            var serviceId = _packageController.Value.GetPackageServiceId(packageId, "MicrosoftOnlineServices");
            if (serviceId <= 0)
            {
                _taskManager.Write($"MOS service doesn't exist for package id:'{packageId}'.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Logs packages without Exchange Online, so blank DKIM and connector cells can be traced
        /// in the task log.
        /// </summary>
        private bool CheckIfPackageHaveExchangeOnline(int packageId)
        {
            if (!_exchangeOnlineController.Value.IsExchangeOnlineExists(packageId))
            {
                _taskManager.Write($"Exchange Online doesn't exist for package id:'{packageId}'.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides what must happen to ConnectWise tickets in one package, by domain + issue only.
        /// It touches no API.
        /// </summary>
        internal static TicketActionPlan PlanTicketActions(
            IEnumerable<ConnectWiseDomainEmailSecurityConfig> openTickets,
            IEnumerable<DomainIssueKey> issuesFound,
            IEnumerable<DomainIssueKey> checksRun)
        {
            // For example, take rows (5, MX) and (5, Reject), found issues (5, MX) and (7, MX),
            // and checks run (5, MX), (5, Reject) and (7, MX). Then ToAdd is (7, MX), ToVerify
            // holds the (5, MX) row and ToAutoClose holds the (5, Reject) row. Null inputs act as
            // empty, duplicate found keys collapse, and several rows with one key all go to the
            // same list.
            var plan = new TicketActionPlan();
            var tickets = (openTickets ?? Enumerable.Empty<ConnectWiseDomainEmailSecurityConfig>()).ToList();
            var openKeys = new HashSet<DomainIssueKey>(tickets.Select(KeyOf));
            var foundKeys = new HashSet<DomainIssueKey>(
                (issuesFound ?? Enumerable.Empty<DomainIssueKey>()).Distinct());
            var ranKeys = new HashSet<DomainIssueKey>(checksRun ?? Enumerable.Empty<DomainIssueKey>());

            // Every row passed in counts as existing, so a found issue that has a row with the
            // same key gets no new ticket here. The verify step recreates it when every such
            // ticket turns out to be gone or closed.
            plan.ToAdd.AddRange(foundKeys.Where(key => !openKeys.Contains(key)));
            plan.ToVerify.AddRange(tickets.Where(ticket => foundKeys.Contains(KeyOf(ticket))));
            // Only a check that really ran may close a ticket.
            plan.ToAutoClose.AddRange(tickets
                .Where(ticket => ranKeys.Contains(KeyOf(ticket)) && !foundKeys.Contains(KeyOf(ticket))));

            return plan;
        }

        /// <summary>
        /// A stored row is matched by domain id and issue type only; its package id and ticket id
        /// play no part.
        /// </summary>
        private static DomainIssueKey KeyOf(ConnectWiseDomainEmailSecurityConfig ticket)
        {
            return new DomainIssueKey(ticket.DomainId, ticket.IssueType);
        }

        /// <summary>
        /// Returns the verification result together with the settings. A failure is logged here and
        /// rethrown to RunCwTicketsCreation, which logs it again and stops the sync.
        /// </summary>
        private (bool, ConnectWisePolicySettingsModel) VerifyConnectWiseSettings()
        {
            try
            {
                var settings = _connectWisePolicy.Value.GetSettings();
                return (_connectWisePolicy.Value.VerifyConnectWiseSettings(settings), settings);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on verify ConnectWise settings.");
                throw;
            }
        }

        /// <summary>
        /// Starts the ticket sync when at least one check ran and the ConnectWise settings verify.
        /// A new API client is built from the verified settings for this sync. Any error is logged,
        /// and the report is still returned.
        /// </summary>
        private void RunCwTicketsCreation(List<ConnectWiseUnprotectDomainInfo> invalidDomains,
            List<CheckedDomainIssue> checkedIssues)
        {
            try
            {
                if (checkedIssues == null || checkedIssues.Count == 0) return;

                var (valid, connectWisePolicySettings) = VerifyConnectWiseSettings();
                if (!valid) return;

                var connectWiseApiClient = new ConnectWiseApiClient(connectWisePolicySettings.ApiUrl,
                    connectWisePolicySettings.CompanyId,
                    connectWisePolicySettings.PublicKey,
                    connectWisePolicySettings.PrivateKey,
                    connectWisePolicySettings.ClientId,
                    _userController);

                RunCwSyncDomainsWithIncorrectEmailSecurityConfiguration(connectWiseApiClient, connectWisePolicySettings, invalidDomains, checkedIssues);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on sync cw tickets for domains with incorrect email security configuration.");
            }
        }

        /// <summary>
        /// Syncs tickets package by package, for every package that had a check run. The issue
        /// count is logged before the loop. An error outside the per-package work is logged and
        /// ends the loop; the end line is always written.
        /// </summary>
        private void RunCwSyncDomainsWithIncorrectEmailSecurityConfiguration(ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            List<ConnectWiseUnprotectDomainInfo> invalidDomains,
            List<CheckedDomainIssue> checkedIssues)
        {
            _taskManager.Write("Start CW sync for domains with incorrect email security configuration.");
            _taskManager.Write($"Auto-Close Enabled: {connectWisePolicySettings.TicketEmailSecurityConfigurationAutoCloseEnabled}");
            _taskManager.Write($"Auto-Close Status: {connectWisePolicySettings.TicketEmailSecurityConfigurationAutoCloseStatusName}");

            try
            {
                // A null issue list is treated as empty, so packages whose checks all passed still
                // reach auto-close.
                if (invalidDomains == null) invalidDomains = new List<ConnectWiseUnprotectDomainInfo>();
                _taskManager.Write($"Domains with incorrect email security configuration count:{invalidDomains.Count}");

                foreach (var packageId in checkedIssues.Select(x => x.PackageId).Distinct().ToList())
                {
                    List<ConnectWiseUnprotectDomainInfo> packageInvalidDomains;
                    List<DomainIssueKey> packageChecks;
                    var user = _packageController.Value.GetPackageOwner(packageId);
                    // A package whose owner has no ConnectWise company id is skipped entirely: no
                    // tickets are created, verified or closed for it.
                    if (string.IsNullOrWhiteSpace(user.ConnectWiseCompanyId))
                    {
                        _taskManager.Write($"CW company id doesn't setup for customer with id:{user.UserId}. PackageId:{packageId}.");
                        continue;
                    }
                    
                    // Issues and checks are cut down to this package before the plan, so one
                    // package's tickets are never closed by another package's checks.
                    packageInvalidDomains = invalidDomains.Where(x => x.PackageId == packageId).ToList();

                    packageChecks = checkedIssues
                        .Where(x => x.PackageId == packageId)
                        .Select(x => x.Key)
                        .ToList();

                    // Each package is synced to completion before the next one starts; the async
                    // work is waited on because the caller is synchronous.
                    Task.Run(async () => await RunCwSyncDomainsWithIncorrectEmailSecurityConfigurationForPackage(packageId,
                        user.ConnectWiseCompanyId,
                        connectWiseApiClient,
                        connectWisePolicySettings,
                        packageInvalidDomains,
                        packageChecks)).Wait();
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on CW sync for domains with incorrect email security configuration.");
            }
            finally
            {
                _taskManager.Write("End CW sync for domains with incorrect email security configuration.");
            }
        }

        /// <summary>
        /// Loads the stored ticket rows of the package with isTicketClosed null and plans against
        /// them using this package's found issues and checks. Creation runs first, then
        /// verification of rows whose issue is still found, then auto-close of rows whose check ran
        /// clean. An exception is logged and ends the work for this package only.
        /// </summary>
        private async Task RunCwSyncDomainsWithIncorrectEmailSecurityConfigurationForPackage(int packageId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            List<ConnectWiseUnprotectDomainInfo> invalidDomains,
            List<DomainIssueKey> checksRun)
        {
            _taskManager.Write($"Start CW sync for domains with incorrect email security configuration for packageId: {packageId}.");

            try
            {
                var cwDomainsIncorrectEmailSecurityConfigList = await _connectWiseController.Value
                    .GetConnectWiseDomainsEmailSecurityConfig(packageId, isTicketClosed: null);

                var plan = PlanTicketActions(cwDomainsIncorrectEmailSecurityConfigList,
                    invalidDomains.Select(x => x.Key),
                    checksRun);
                _taskManager.Write($"Domains with incorrect email security configuration to Sync Count: {plan.ToAdd.Count}.");

                foreach (var key in plan.ToAdd)
                {
                    // First cannot fail, because every ToAdd key comes from invalidDomains. If two
                    // issues share a key, the first one's details go into the ticket.
                    var invalidDomain = invalidDomains.First(x => x.Key == key);
                    await RunCwSyncDomainWithIncorrectEmailSecurityConfigurationAddingToConnectWise(packageId,
                        customerConnectWiseCompanyId,
                        connectWiseApiClient,
                        connectWisePolicySettings,
                        invalidDomain);
                }

                // The rows to verify were chosen before the tickets above were created, so new
                // tickets are not verified in the same run.
                await RunCwDomainsWithIncorrectEmailSecurityConfigurationTicketsVerify(packageId,
                    customerConnectWiseCompanyId,
                    connectWiseApiClient,
                    connectWisePolicySettings,
                    plan.ToVerify, invalidDomains);

                await RunCwAutoCloseDomainsWithIncorrectEmailSecurityConfigurationTickets(connectWisePolicySettings, connectWiseApiClient,
                    plan.ToAutoClose);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on CW sync for domains with incorrect email security configuration for packageId: {packageId}.");
            }
            finally
            {
                _taskManager.Write($"End CW sync for domains with incorrect email security configuration for packageId: {packageId}.");
            }
        }

        /// <summary>
        /// Moves tickets whose check ran and found nothing to the configured status, but only when
        /// auto-close is enabled in the policy. Each ticket is handled in its own try, so one
        /// failure does not stop the rest.
        /// </summary>
        private async Task RunCwAutoCloseDomainsWithIncorrectEmailSecurityConfigurationTickets(ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseApiClient connectWiseApiClient, IEnumerable<ConnectWiseDomainEmailSecurityConfig> connectWiseDomainsIncorrectEmailSecurityConfiguration)
        {
            if (!connectWisePolicySettings.TicketEmailSecurityConfigurationAutoCloseEnabled)
            {
                return;
            }

            _taskManager.Write($"Number of tickets for auto-close: {connectWiseDomainsIncorrectEmailSecurityConfiguration?.Count() ?? 0}.");
            if (connectWiseDomainsIncorrectEmailSecurityConfiguration == null ||
                !connectWiseDomainsIncorrectEmailSecurityConfiguration.Any()) return;

            _taskManager.Write("Start auto-close tickets.");

            try
            {
                foreach (var connectWiseDomainIncorrectEmailSecurityConfiguration in connectWiseDomainsIncorrectEmailSecurityConfiguration)
                {
                    try
                    {
                        // A ticket that returns 404 or 403 comes back as null; its row is then
                        // marked closed, except in test mode.
                        var cwTicket = CwGetTicketWithHandleExceptions(connectWiseApiClient, connectWiseDomainIncorrectEmailSecurityConfiguration.TicketId ?? 0);
                        if (cwTicket == null)
                        {
                            _taskManager.WriteWarning($"Cannot find ticket by ConnectWise ticketId: {connectWiseDomainIncorrectEmailSecurityConfiguration.TicketId}. Ticket probably fully removed.");
                            if (_testMode) continue;
                            connectWiseDomainIncorrectEmailSecurityConfiguration.IsTicketClosed = true;
                            await _connectWiseController.Value.UpdateConnectWiseDomainEmailSecurityConfig(connectWiseDomainIncorrectEmailSecurityConfiguration);
                            continue;
                        }

                        // A ticket already closed in ConnectWise only has its row updated.
                        if (cwTicket.IsClosed)
                        {
                            _taskManager.Write($"Ticket with id:'{connectWiseDomainIncorrectEmailSecurityConfiguration.TicketId}' is already closed.");
                            if (_testMode) continue;
                            connectWiseDomainIncorrectEmailSecurityConfiguration.IsTicketClosed = true;
                            await _connectWiseController.Value.UpdateConnectWiseDomainEmailSecurityConfig(connectWiseDomainIncorrectEmailSecurityConfiguration);
                            continue;
                        }

                        var statusList = connectWiseApiClient.GetBoardStatuses(cwTicket.Board.Id);

                        // With no status name configured, statusId stays null and is passed to
                        // UpdateTicketStatus as it is.
                        int? statusId = null;
                        if (!string.IsNullOrWhiteSpace(connectWisePolicySettings.TicketEmailSecurityConfigurationAutoCloseStatusName))
                        {
                            var cwClosedStatus = statusList.FirstOrDefault(x => string.Equals(x.Name.Trim(), connectWisePolicySettings.TicketEmailSecurityConfigurationAutoCloseStatusName.Trim(),
                                StringComparison.InvariantCultureIgnoreCase));

                            if (cwClosedStatus != null)
                            {
                                statusId = cwClosedStatus.Id;
                            }
                            else
                            {
                                _taskManager.WriteWarning($"Status of ticket will not be updated. Cannot find related status " +
                                                          $"'{connectWisePolicySettings.TicketEmailSecurityConfigurationAutoCloseStatusName}' at board '{cwTicket.Board.Name}'.");
                                // When the configured status is not on the ticket's board, the
                                // ticket is skipped, and its row stays open, so it is tried again
                                // on the next run.
                                continue;
                            }
                        }

                        if (_testMode)
                        {
                            AddTicketPreview(connectWiseDomainIncorrectEmailSecurityConfiguration, PreviewAction.Close);
                            continue;
                        }

                        // The order is: status change, then the row marked closed, then a
                        // discussion note.
                        connectWiseApiClient.UpdateTicketStatus(connectWiseDomainIncorrectEmailSecurityConfiguration.TicketId ?? 0, statusId);
                        connectWiseDomainIncorrectEmailSecurityConfiguration.IsTicketClosed = true;
                        await _connectWiseController.Value.UpdateConnectWiseDomainEmailSecurityConfig(connectWiseDomainIncorrectEmailSecurityConfiguration);

                        connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                        {
                            TicketId = connectWiseDomainIncorrectEmailSecurityConfiguration.TicketId ?? 0,
                            Text = CwDomainWithIncorrectEmailSecurityConfigurationTicket_AutoClosedByCYNEDEX,
                            MarkAsDiscussion = true
                        });
                    }
                    catch (Exception ex)
                    {
                        _taskManager.WriteError(ex, $"Error on auto-close ticket with id:'{connectWiseDomainIncorrectEmailSecurityConfiguration.TicketId}'.");
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Error on Auto-Close tickets.");
            }
            finally
            {
                _taskManager.Write("End of auto-close tickets.");
            }
        }

        /// <summary>
        /// Checks the tickets whose issue is still found. Rows are grouped by domain and issue
        /// type, and each ticket is read from ConnectWise. Gone or closed tickets have their rows
        /// marked closed. When a group has no ticket still open and the issue is still found, a new
        /// ticket is created with reCreate set.
        /// </summary>
        private async Task RunCwDomainsWithIncorrectEmailSecurityConfigurationTicketsVerify(int packageId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            IEnumerable<ConnectWiseDomainEmailSecurityConfig> cwDomainsIncorrectEmailSecurityConfigList,
            IEnumerable<ConnectWiseUnprotectDomainInfo> invalidDomains)
        {
            var cwDomainsEmailSecurityConfigurationOpenTicketsToVerify = cwDomainsIncorrectEmailSecurityConfigList?
                .ToList() ?? new List<ConnectWiseDomainEmailSecurityConfig>();

            _taskManager.Write($"ConnectWise Domains with incorrect email security configuration Tickets to Verify Count: {cwDomainsEmailSecurityConfigurationOpenTicketsToVerify.Count}.");

            if (cwDomainsEmailSecurityConfigurationOpenTicketsToVerify.Count == 0)
            {
                _taskManager.Write("All domains tickets are already verified.");
                return;
            }

            // For example, a group of two rows whose tickets are both closed in ConnectWise gets
            // both rows marked closed and one new ticket.
            foreach (var ticketGroup in cwDomainsEmailSecurityConfigurationOpenTicketsToVerify.GroupBy(KeyOf))
            {
                // This is null when the key is not among the found issues; then no number is
                // recorded and no ticket is recreated.
                var invalidDomain = invalidDomains.FirstOrDefault(x => x.Key == ticketGroup.Key);
                var anyStillOpen = false;

                foreach (var cwDomainIncorrectEmailSecurityConfig in ticketGroup)
                {
                    // Each ticket is verified on its own, so one failure or one closed ticket in a
                    // group never stops the others.
                    try
                    {
                        var cwTicket = CwGetTicketWithHandleExceptions(connectWiseApiClient,
                            cwDomainIncorrectEmailSecurityConfig.TicketId ?? 0);

                        if (cwTicket == null || cwTicket.IsClosed)
                        {
                            _taskManager.Write($"Ticket with id:'{cwDomainIncorrectEmailSecurityConfig.TicketId}' is doesn't exist or closed.");
                            if (_testMode) continue;
                            cwDomainIncorrectEmailSecurityConfig.IsTicketClosed = true;
                            await _connectWiseController.Value
                                .UpdateConnectWiseDomainEmailSecurityConfig(cwDomainIncorrectEmailSecurityConfig);
                            continue;
                        }

                        anyStillOpen = true;

                        if (invalidDomain != null)
                        {
                            // Stores the open ticket's id and status on the found issue.
                            invalidDomain.CwTicketNumber = cwTicket.Id.ToString();
                            invalidDomain.CwTicketStatus = cwTicket.Status?.Name;
                        }

                        if (_testMode)
                        {
                            if (invalidDomain != null) AddTicketPreview(invalidDomain, PreviewAction.AlreadyOpen, cwDomainIncorrectEmailSecurityConfig.TicketId);
                            else AddTicketPreview(cwDomainIncorrectEmailSecurityConfig, PreviewAction.AlreadyOpen);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed read counts as still open, so an error never leads to a
                        // duplicate ticket.
                        anyStillOpen = true;
                        _taskManager.WriteError(ex, $"Error on verify domain with incorrect email security configuration ticket with id:'{cwDomainIncorrectEmailSecurityConfig.TicketId}'. " +
                                                            $"Domain Id:'{cwDomainIncorrectEmailSecurityConfig.DomainId}'.");
                    }
                }

                // When no ticket of the group is still open and the issue is still found,
                // a new ticket is created for it.
                if (!anyStillOpen && invalidDomain != null)
                {
                    await RunCwSyncDomainWithIncorrectEmailSecurityConfigurationAddingToConnectWise(packageId,
                        customerConnectWiseCompanyId,
                        connectWiseApiClient,
                        connectWisePolicySettings,
                        invalidDomain, reCreate: true);
                }
            }
        }

        /// <summary>
        /// Returns null, with a warning, when ConnectWise answers 404 or 403, so callers treat the
        /// ticket as gone. Any other API error, and any other exception, reaches the caller.
        /// </summary>
        private ConnectWiseApiTicket CwGetTicketWithHandleExceptions(ConnectWiseApiClient connectWiseApiClient, int ticketId)
        {
            try
            {
                return connectWiseApiClient.GetTicket(ticketId);
            }
            catch (ConnectWiseProxy.GeneratedProxy.ApiException exception)
            {
                if (exception.StatusCode == 404 ||
                    exception.StatusCode == 403)
                {
                    _taskManager.WriteWarning($"Ticket with id:'{ticketId}' is doesn't exist anymore or access is forbidden. " +
                                                      $"ConnectWise Exception:{ConnectWiseApiClient.ParseApiExceptionMessage(exception)}");
                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// In test mode this only adds a Create or Re-create preview row. Otherwise it creates the
        /// ticket from the policy's board, type, subtype, priority and budget hours, then stores a
        /// row with the new ticket id, IsTicketClosed false and the local time. Errors are logged
        /// with the domain id.
        /// </summary>
        private async Task RunCwSyncDomainWithIncorrectEmailSecurityConfigurationAddingToConnectWise(int packageId,
            string customerConnectWiseCompanyId,
            ConnectWiseApiClient connectWiseApiClient,
            ConnectWisePolicySettingsModel connectWisePolicySettings,
            ConnectWiseUnprotectDomainInfo invalidDomain, bool reCreate = false)
        {
            if (_testMode)
            {
                AddTicketPreview(invalidDomain, reCreate ? PreviewAction.ReCreate : PreviewAction.Create);
                return;
            }

            try
            {
                var ticketModel = new ConnectWiseApiCreateTicketModel
                {
                    Summary = BuildTicketSummary(invalidDomain),
                    InitialDescription = BuildTicketDescription(invalidDomain),
                    CompanyIdentifier = customerConnectWiseCompanyId,
                    BoardName = connectWisePolicySettings.TicketEmailSecurityConfigurationBoardName,
                    TypeName = connectWisePolicySettings.TicketEmailSecurityConfigurationTypeName,
                    SubTypeName = connectWisePolicySettings.TicketEmailSecurityConfigurationSubTypeName,
                    PriorityName = GetEmailSecurityConfigurationPriorityName(connectWisePolicySettings),
                    BudgetHours = connectWisePolicySettings.TicketEmailSecurityConfigurationBudgetHours
                };

                // The row is stored only after CreateTicket returns an id.
                var ticketId = connectWiseApiClient.CreateTicket(ticketModel, out _);

                var newConfigForInsert = new ConnectWiseDomainEmailSecurityConfig
                {
                    PackageId = packageId,
                    TicketId = ticketId,
                    DomainId = invalidDomain.DomainId,
                    IssueType = invalidDomain.IssueType,
                    IsTicketClosed = false,
                    CreatedDate = DateTime.Now
                };

                await _connectWiseController.Value.AddConnectWiseDomainEmailSecurityConfiguration(newConfigForInsert);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on adding domain with email security configuration with id:'{invalidDomain.DomainId}'.");
            }
        }

        /// <summary>
        /// Uses the configured email security priority, or TicketIncidentPriorityHigh when that
        /// setting is blank.
        /// </summary>
        private static string GetEmailSecurityConfigurationPriorityName(ConnectWisePolicySettingsModel connectWisePolicySettings)
        {
            return string.IsNullOrWhiteSpace(connectWisePolicySettings.TicketEmailSecurityConfigurationPriorityName)
                ? connectWisePolicySettings.TicketIncidentPriorityHigh
                : connectWisePolicySettings.TicketEmailSecurityConfigurationPriorityName;
        }

        /// <summary>
        /// The summary is the issue label plus the domain name, for example "MX Records Mismatch -
        /// example.com"; an unknown type gets a generic label.
        /// </summary>
        private static string BuildTicketSummary(ConnectWiseUnprotectDomainInfo invalidDomain)
        {
            return invalidDomain.IssueType switch
            {
                ConnectWiseDomainEmailSecurityConfigType.MX_RECORDS_MISMATCH => "MX Records Mismatch - " + invalidDomain.DomainName,
                ConnectWiseDomainEmailSecurityConfigType.REJECT_LIST_MISCONFIGURATION => "Reject List Misconfiguration - " + invalidDomain.DomainName,
                ConnectWiseDomainEmailSecurityConfigType.ENHANCED_FILTERS_MISMATCH => "Enhanced Filter Misconfiguration - " + invalidDomain.DomainName,
                ConnectWiseDomainEmailSecurityConfigType.NO_O365_MAIL_CONNECTOR => "No O365 Mail Connector - " + invalidDomain.DomainName,
                _ => "Domain email security configuration - " + invalidDomain.DomainName
            };
        }

        /// <summary>
        /// The issue text is picked by type, and the issue's details, when not blank, are appended
        /// as a last "Details:" line ending in a line break.
        /// </summary>
        private static string BuildTicketDescription(ConnectWiseUnprotectDomainInfo invalidDomain)
        {
            var description = invalidDomain.IssueType switch
            {
                ConnectWiseDomainEmailSecurityConfigType.MX_RECORDS_MISMATCH => BuildMXRecordsMismatchTicketDescription(invalidDomain.DomainName, invalidDomain.CustomerName),
                ConnectWiseDomainEmailSecurityConfigType.REJECT_LIST_MISCONFIGURATION => BuildRejectListMisconfigurationTicketDescription(invalidDomain.DomainName, invalidDomain.CustomerName),
                ConnectWiseDomainEmailSecurityConfigType.ENHANCED_FILTERS_MISMATCH => BuildEnhancedFilterMisconfigurationTicketDescription(invalidDomain.DomainName, invalidDomain.CustomerName),
                ConnectWiseDomainEmailSecurityConfigType.NO_O365_MAIL_CONNECTOR => BuildNoConnectorTicketDescription(invalidDomain.DomainName, invalidDomain.CustomerName),
                _ => NoIssueTypeFoundDescription(invalidDomain.DomainName, invalidDomain.CustomerName)
            };

            return string.IsNullOrWhiteSpace(invalidDomain.Details)
                ? description
                : $"{description}Details: {invalidDomain.Details}{Environment.NewLine}";
        }

        /// <summary>
        /// Each of these builders writes three lines: domain name, customer name and issue.
        /// </summary>
        private static string NoIssueTypeFoundDescription(string domainName, string customerName)
        {
            var res = new StringBuilder();
            res.AppendLine($"Domain Name: {domainName}");
            res.AppendLine($"Customer Name: {customerName}");
            res.AppendLine("Issue: Some not handled Domain Email Security Configuration was happen.");
            return res.ToString();
        }

        private static string BuildNoConnectorTicketDescription(string domainName, string customerName)
        {
            var res = new StringBuilder();
            res.AppendLine($"Domain Name: {domainName}");
            res.AppendLine($"Customer Name: {customerName}");
            res.AppendLine("Issue: Exchange Online is active and Email Security is enabled, but no O365 Mail Connector is present.");
            return res.ToString();
        }

        private static string BuildMXRecordsMismatchTicketDescription(string domainName, string customerName)
        {
            var res = new StringBuilder();
            res.AppendLine($"Domain Name: {domainName}");
            res.AppendLine($"Customer Name: {customerName}");
            res.AppendLine("Issue: Domain’s MX Records do not match the expected MX Hosts.");
            return res.ToString();
        }

        private static string BuildRejectListMisconfigurationTicketDescription(string domainName, string customerName)
        {
            var res = new StringBuilder();
            res.AppendLine($"Domain Name: {domainName}");
            res.AppendLine($"Customer Name: {customerName}");
            res.AppendLine("Issue: Connector’s Reject List does not include all expected MX Host IPs.");
            return res.ToString();
        }

        private static string BuildEnhancedFilterMisconfigurationTicketDescription(string domainName, string customerName)
        {
            var res = new StringBuilder();
            res.AppendLine($"Domain Name: {domainName}");
            res.AppendLine($"Customer Name: {customerName}");
            res.AppendLine("Issue: Enhanced Filtering list does not match the Connector’s Reject List.");
            return res.ToString();
        }

        /// <summary>
        /// Checks that an inbound connector accepts mail from the email security gateway
        /// and that its reject list holds every gateway IP. A missing connector and a
        /// misconfigured reject list are reported as separate issues.
        /// </summary>
        private void CheckGatewayConnector(DomainInfo domain, int packageId, string customerName,
            EmailSecurityRoute attachedRoute,
            ExternalFQDN emailSecurityServiceMx, ExchangeOnlineInboundConnector[] connectors,
            bool enableRejectListMisconfigurationTicketCreation,
            bool enableNoConnectorExistsTicketCreation,
            List<ConnectWiseUnprotectDomainInfo> domainIssues,
            List<ConnectWiseDomainEmailSecurityConfigType> domainChecks)
        {
            // When the route does not have EnableSpamExperts set, neither check is recorded, so
            // existing tickets for either issue are left as they are.
            if (!attachedRoute.EnableSpamExperts)
            {
                _taskManager.Write($"Domain '{domain.DomainName}': reject list and connector checks skipped, " +
                                   $"route '{attachedRoute.Name}' does not have Spam Experts enabled.");
                return;
            }

            // A null service MX gives no hosts, and ResolveGatewayIps then decides the result.
            var mxHosts = emailSecurityServiceMx?.Items ?? new List<string>();
            var gatewayIps = _gatewayConnectorService.ResolveGatewayIps(mxHosts);
            // When the IPs cannot be resolved, neither check is recorded, so no ticket is
            // auto-closed on an unknown result.
            if (gatewayIps == null)
            {
                _taskManager.WriteWarning($"Domain '{domain.DomainName}': reject list and connector checks skipped, " +
                                          $"the email security gateway IPs could not be resolved ({string.Join(", ", mxHosts)}).");
                return;
            }

            var gatewayDetails = $"{string.Join(", ", mxHosts)}: {string.Join(", ", gatewayIps)}";
            var found = GatewayConnectorRules.FindGatewayConnector(connectors, gatewayIps);

            // The no-connector check is recorded whenever it is enabled and the IPs were resolved;
            // an issue is added when no connector was found.
            if (enableNoConnectorExistsTicketCreation)
            {
                domainChecks.Add(ConnectWiseDomainEmailSecurityConfigType.NO_O365_MAIL_CONNECTOR);
                if (found == null)
                {
                    domainIssues.Add(new ConnectWiseUnprotectDomainInfo(
                        domain.DomainId, packageId,
                        ConnectWiseDomainEmailSecurityConfigType.NO_O365_MAIL_CONNECTOR,
                        domain.DomainName, customerName,
                        $"No enabled inbound connector accepts mail from the email security gateway ({gatewayDetails})."));
                }
            }

            // The reject-list check runs, and is recorded, only when a connector was found. With
            // no connector, an existing reject-list ticket is neither verified nor auto-closed.
            if (enableRejectListMisconfigurationTicketCreation && found != null)
            {
                domainChecks.Add(ConnectWiseDomainEmailSecurityConfigType.REJECT_LIST_MISCONFIGURATION);
                if (found.Value.MissingIps.Count > 0)
                {
                    domainIssues.Add(new ConnectWiseUnprotectDomainInfo(
                        domain.DomainId, packageId,
                        ConnectWiseDomainEmailSecurityConfigType.REJECT_LIST_MISCONFIGURATION,
                        domain.DomainName, customerName,
                        $"Connector '{found.Value.Connector.Name}' is missing the gateway IPs " +
                        $"{string.Join(", ", found.Value.MissingIps)} (expected {gatewayDetails})."));
                }
            }
        }

        /// <summary>
        /// A preview row built from a found issue carries its names, summary and details. SpaceName
        /// is filled in later by FillPreviewNames, and the log line shows the action in lower case,
        /// such as "would re-create".
        /// </summary>
        private void AddTicketPreview(ConnectWiseUnprotectDomainInfo issue, string action, int? existingTicketId = null)
        {
            _ticketPreview.Add(new TicketPreviewItem
            {
                PackageId = issue.PackageId,
                DomainId = issue.DomainId,
                CustomerName = issue.CustomerName,
                DomainName = issue.DomainName,
                Issue = IssueName(issue.IssueType),
                Action = action,
                Summary = BuildTicketSummary(issue),
                Details = issue.Details,
                ExistingTicketId = existingTicketId
            });

            _taskManager.Write($"TEST MODE: would {action.ToLowerInvariant()} '{IssueName(issue.IssueType)}' ticket for '{issue.DomainName}'.");
        }

        /// <summary>
        /// A preview row built from a stored ticket row carries only ids; FillPreviewNames looks up
        /// its names before the sheet is built.
        /// </summary>
        private void AddTicketPreview(ConnectWiseDomainEmailSecurityConfig ticket, string action)
        {
            _ticketPreview.Add(new TicketPreviewItem
            {
                PackageId = ticket.PackageId,
                DomainId = ticket.DomainId,
                Issue = IssueName(ticket.IssueType),
                Action = action,
                ExistingTicketId = ticket.TicketId
            });

            _taskManager.Write($"TEST MODE: would {action.ToLowerInvariant()} ticket {ticket.TicketId} " +
                               $"('{IssueName(ticket.IssueType)}', domain id {ticket.DomainId}).");
        }

        /// <summary>
        /// A DMARC preview takes its names from the report row, so FillPreviewNames finds nothing
        /// to look up for it; its PackageId stays 0.
        /// </summary>
        private void AddDmarcPreview(UnprotectedDomainsReportItem reportItem, int domainId, string change)
        {
            _ticketPreview.Add(new TicketPreviewItem
            {
                DomainId = domainId,
                CustomerName = reportItem.CustomerName,
                SpaceName = reportItem.SpaceName,
                DomainName = reportItem.DomainName,
                Issue = "DMARC record",
                Action = PreviewAction.CorrectDmarc,
                Details = change
            });

            _taskManager.Write($"TEST MODE: would correct DMARC for '{reportItem.DomainName}': {change}");
        }

        /// <summary>
        /// Gives the readable label for each known issue type and falls back to the enum name, used
        /// in preview rows and log lines.
        /// </summary>
        internal static string IssueName(ConnectWiseDomainEmailSecurityConfigType issueType)
        {
            return issueType switch
            {
                ConnectWiseDomainEmailSecurityConfigType.MX_RECORDS_MISMATCH => "MX Records Mismatch",
                ConnectWiseDomainEmailSecurityConfigType.REJECT_LIST_MISCONFIGURATION => "Reject List Misconfiguration",
                ConnectWiseDomainEmailSecurityConfigType.ENHANCED_FILTERS_MISMATCH => "Enhanced Filter Misconfiguration",
                ConnectWiseDomainEmailSecurityConfigType.NO_O365_MAIL_CONNECTOR => "No O365 Mail Connector",
                _ => issueType.ToString()
            };
        }

        /// <summary>
        /// Whatever the report would hold back (a ConnectWise ticket, its ticket row, or a
        /// baseline DMARC record on disk) listed in one place, so a preview run can be
        /// checked before it is let loose on the customers.
        /// </summary>
        private GenerateExcelReportGeneralSheetModel BuildTicketPreviewSheet(Graphics g, global::System.Drawing.Font f)
        {
            // Names are filled in first because the rows are sorted by customer name, domain name
            // and issue.
            FillPreviewNames();

            var columnHeaders = new[]
            {
                "Customer Name", "Space Name", "Domain Name", "Issue", "Would", "Ticket Summary", "Details", "Existing Ticket Number"
            };

            uint rowIndex = 1;
            var headerRow = _exchangeServerController.Value.SingleRow(g, f, out var headerColInfo, rowIndex++, columnHeaders);
            var dynamicRows = new List<Row>();

            // Missing names are null and sort before every other value.
            foreach (var item in _ticketPreview.OrderBy(x => x.CustomerName).ThenBy(x => x.DomainName).ThenBy(x => x.Issue))
            {
                var row = _exchangeServerController.Value.SingleRowMultiLineCellValues(g, f, out var currentColInfo, rowIndex++, new[]
                {
                    item.CustomerName ?? string.Empty, item.SpaceName ?? string.Empty, item.DomainName ?? string.Empty,
                    item.Issue ?? string.Empty, item.Action ?? string.Empty, item.Summary ?? string.Empty, item.Details ?? string.Empty,
                    item.ExistingTicketId?.ToString() ?? string.Empty
                });

                foreach (var cell in row.Elements<Cell>())
                    cell.StyleIndex = OpenXMLUtils.CELL_STYLE_DEFAULT_WITH_WRAP_TEXT;

                _exchangeServerController.Value.MergeColumnInfo(headerColInfo, currentColInfo);
                dynamicRows.Add(row);
            }

            // Logs how many held-back actions the preview sheet lists.
            _taskManager.Write($"TEST MODE: {_ticketPreview.Count} held-back action(s) listed on the 'ConnectWise Ticket Preview' sheet.");

            return new GenerateExcelReportGeneralSheetModel
            {
                SheetName = "ConnectWise Ticket Preview",
                HeaderRow = headerRow,
                DataRows = dynamicRows.ToArray(),
                ColumnInfo = headerColInfo
            };
        }

        /// <summary>
        /// Fills the names a preview row lacks, looked up by package and domain Id.
        /// </summary>
        private void FillPreviewNames()
        {
            // These caches keep one lookup per package or domain. A null result is cached too, so
            // a failed lookup is not repeated. Customer names are keyed by package id.
            var packages = new Dictionary<int, string>();
            var customers = new Dictionary<int, string>();
            var domains = new Dictionary<int, string>();

            foreach (var item in _ticketPreview)
            {
                try
                {
                    if (item.SpaceName == null)
                    {
                        if (!packages.TryGetValue(item.PackageId, out var name))
                        {
                            name = _packageController.Value.GetPackage(item.PackageId)?.PackageName;                            
                            packages[item.PackageId] = name;
                        }
                        item.SpaceName = name;
                    }

                    if (item.CustomerName == null)
                    {
                        if (!customers.TryGetValue(item.PackageId, out var name))
                        {
                            name = _packageController.Value.GetPackageOwner(item.PackageId)?.Username;                            
                            customers[item.PackageId] = name;
                        }
                        item.CustomerName = name;
                    }

                    // A DomainId of 0 or below is not looked up.
                    if (item.DomainName == null && item.DomainId > 0)
                    {
                        if (!domains.TryGetValue(item.DomainId, out var name))
                        {
                            name = _serverController.Value.GetDomain(item.DomainId, false)?.DomainName;
                            domains[item.DomainId] = name;
                        }
                        item.DomainName = name;
                    }
                }
                catch (Exception ex)
                {
                    // An error on one preview row is logged with its domain id, and the other rows
                    // are still filled.
                    _taskManager.WriteError(ex, $"TEST MODE: could not read the names for the preview row of domain id {item.DomainId}.");
                }
            }
        }

        /// <summary>
        /// One issue found on one domain. Key leaves out PackageId and Details, so matching against
        /// stored ticket rows is by domain and issue type only.
        /// </summary>
        private class ConnectWiseUnprotectDomainInfo
        {
            public ConnectWiseUnprotectDomainInfo(int domainId, int packageId,
                ConnectWiseDomainEmailSecurityConfigType issueType,
                string domainName, string customerName, string details = null)
            {
                PackageId = packageId;
                DomainId = domainId;
                DomainName = domainName;
                CustomerName = customerName;
                IssueType = issueType;
                Details = details;
            }

            /// <summary>
            /// The package the issue was found in.
            /// </summary>
            public int PackageId { get; }
            public int DomainId { get; set; }
            public string DomainName { get; }
            public string CustomerName { get; }
            public ConnectWiseDomainEmailSecurityConfigType IssueType { get; }
            public string Details { get; }
            public string CwTicketNumber { get; set; }
            public string CwTicketStatus { get; set; }

            /// <summary>
            /// A new key is built on each read, and it compares by value with the keys of stored
            /// rows.
            /// </summary>
            public DomainIssueKey Key => new DomainIssueKey(DomainId, IssueType);
        }

        /// <summary>
        /// As a record struct, it compares by value, so HashSet lookups and == in the ticket plan
        /// match on domain id and issue type.
        /// </summary>
        internal readonly record struct DomainIssueKey(int DomainId, ConnectWiseDomainEmailSecurityConfigType IssueType);

        /// <summary>
        /// A (package, domain, issue) check that really ran.
        /// </summary>
        private readonly record struct CheckedDomainIssue(int PackageId, DomainIssueKey Key);

        /// <summary>
        /// Which tickets of a package get created, verified or closed, by domain and
        /// issue, never by the ticket text.
        /// </summary>
        internal sealed class TicketActionPlan
        {
            /// <summary>
            /// Found issues with no stored row of the same key; each gets a new ticket.
            /// </summary>
            public List<DomainIssueKey> ToAdd { get; } = new List<DomainIssueKey>();
            /// <summary>
            /// Stored rows whose issue is still found; their tickets are read and recreated if
            /// every ticket for the key is gone or closed.
            /// </summary>
            public List<ConnectWiseDomainEmailSecurityConfig> ToVerify { get; } =
                new List<ConnectWiseDomainEmailSecurityConfig>();
            /// <summary>
            /// Stored rows whose check ran and found nothing; they are closed only if the policy
            /// enables auto-close.
            /// </summary>
            public List<ConnectWiseDomainEmailSecurityConfig> ToAutoClose { get; } =
                new List<ConnectWiseDomainEmailSecurityConfig>();
        }

        /// <summary>
        /// One line of the preview sheet. Fields a source does not know stay null and are filled by
        /// FillPreviewNames or printed as blank.
        /// </summary>
        internal sealed class TicketPreviewItem
        {
            public int PackageId { get; set; }
            public int DomainId { get; set; }
            public string CustomerName { get; set; }
            public string SpaceName { get; set; }
            public string DomainName { get; set; }
            public string Issue { get; set; }
            public string Action { get; set; }
            public string Summary { get; set; }
            public string Details { get; set; }
            public int? ExistingTicketId { get; set; }
        }

        /// <summary>
        /// These values appear in the preview sheet's Would column and, in lower case, in the
        /// test-mode log lines.
        /// </summary>
        internal static class PreviewAction
        {
            public const string Create = "Create";
            public const string ReCreate = "Re-create";
            public const string AlreadyOpen = "Already open";
            public const string Close = "Close";
            public const string CorrectDmarc = "Correct DMARC";
        }
    }
}
