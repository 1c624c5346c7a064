/*
 * Runs as a scheduled job over the packages visible to the schedule's effective user. For their
 * domains it refreshes WHOIS expiration data and collects four lists: domains that are expiring,
 * domains with no dates at all, domains with invalid DNS, and domains whose MX value does not
 * match the email security gateway. DoWorkAsync drives the run in order. It reads the schedule
 * parameters, makes a first pass that looks up top-level domains, and makes a second pass that
 * lets subdomains and pointers inherit the data of their checked parent. When enabled, invalid-DNS
 * domains are then synced with ConnectWise tickets before the admin summary mail is built, because
 * the sync writes ticket numbers and statuses onto the same objects the mail renders. If the
 * effective user is an administrator, notifications are on and expiring domains exist,
 * per-customer mails follow; most steps log their own errors so one failing domain, package,
 * ticket or mail does not stop the rest.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading;
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Code.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.ConnectWise.Models;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.SchedulerTasks.Helpers;
using Newtonsoft.Json;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.DomainRegistrar;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.PublicLinks;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using DomainWithMxInfo = TalleRex.EnterpriseServer.Base.Servers.DomainInfo;

namespace TalleRex.EnterpriseServer.Code.SchedulerTasks;

/// <summary>
///     Domain expiration task. This task checks domains with expired period.
/// </summary>
public class DomainExpirationTask : SchedulerTask
{
    #region ConnectWise constants.

    /// <summary>
    /// Note text posted as a discussion entry on a ConnectWise ticket, right after the auto-close
    /// pass has set the ticket's status and marked its stored record closed.
    /// </summary>
    private const string CwDomainWithIncorrectNameServersTicket_AutoClosedByCYNEDEX =
        "Ticket auto-closed by CYNEDEX. DNS server settings are fixed.";

    #endregion

    /// <summary>
    /// Used only by GetUserPackages, to read the package list for administrator runs.
    /// </summary>
    private readonly IDataProvider _dataProvider;

    private readonly Defer<IDomainRegistrarController> _domainRegistrarController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;

    /// <summary>
    /// Supplies the user whose DOMAIN_POLICY settings give the WHOIS refresh interval; that user is
    /// read from the security context, not from the schedule's effective user.
    /// </summary>
    private readonly SecurityContext _securityContext;

    private readonly Defer<IServerController> _serverController;
    /// <summary>
    /// Source of the running schedule (TopTask) and its parameters, sink for every log line,
    /// warning and error, and the target of the InterruptionPoint checks made between packages and
    /// domains.
    /// </summary>
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;

    private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
    private readonly Defer<IConnectWiseController> _connectWiseController;
    /// <summary>
    /// Called once for each newly created ticket, after its record has been stored; the async call
    /// is blocked on.
    /// </summary>
    private readonly IAzureIndexTicketImporter _azureIndexTicketImporter;

    private readonly Defer<IEmailSecurityController> _emailSecurityController;

    /// <summary>
    /// Used only for the live NS lookups that fill empty NS values in the external name-server
    /// section of the mail.
    /// </summary>
    private readonly Defer<IExternalDnsResolver> _externalDnsResolver;

    /// <summary>
    /// Only stores the collaborators; none of them is called or checked for null here.
    /// </summary>
    public DomainExpirationTask(
        Defer<IUserController> userController,
        Defer<IServerController> serverController,
        Defer<IPackageController> packageController,
        ITaskManager taskManager,
        Defer<IOrganizationController> organizationController,
        Defer<IMailHelper> mailHelper,
        IDataProvider dataProvider,
        Defer<IDomainRegistrarController> domainRegistrarController,
        SecurityContext securityContext,
        Defer<IConnectWisePolicy> connectWisePolicy,
        Defer<IConnectWiseController> connectWiseController,
        IAzureIndexTicketImporter azureIndexTicketImporter,
        Defer<IEmailSecurityController> emailSecurityController,
        Defer<IExternalDnsResolver> externalDnsResolver)
    {
        _externalDnsResolver = externalDnsResolver;
        _domainRegistrarController = domainRegistrarController;
        _dataProvider = dataProvider;
        _userController = userController;
        _serverController = serverController;
        _packageController = packageController;
        _taskManager = taskManager;
        _organizationController = organizationController;
        _mailHelper = mailHelper;
        _securityContext = securityContext;
        _connectWisePolicy = connectWisePolicy;
        _connectWiseController = connectWiseController;
        _azureIndexTicketImporter = azureIndexTicketImporter;
        _emailSecurityController = emailSecurityController;
    }

    /// <summary>
    /// Pause after each processed top-level domain, in milliseconds as Thread.Sleep takes them; the
    /// short value applies when the WHOIS XML API setting is on, the long one for standard WHOIS.
    /// </summary>
    private const int DomainLookupTimeout_WhoisXMLAPI = 30;
    private const int DomainLookupTimeout_StandardWhois = 3000;

    /// <summary>
    ///     Checks domains expiration and sends notifications.
    /// </summary>
    public override async Task DoWorkAsync()
    {
        // Awaiting an already completed task continues at once, and there is no other await, so
        // the whole run executes synchronously on the calling thread and blocks it during the
        // sleeps.
        await Task.CompletedTask;

        // Catches everything except cancellation, so a failed run is logged rather than thrown;
        // inner try blocks keep the ConnectWise sync and each mail isolated from one another.
        try
        {
            // Running schedule whose parameter values drive every switch below; values read
            // through Convert.ToBoolean turn a null into false.
            var scheduleTask = _taskManager.TopTask;

            // Maps package id, not user id, to the package owner. It is filled with TryAdd, so the
            // first owner seen for a package is kept; it later names customers in the mail and
            // groups the customer notices.
            var domainUsers = new Dictionary<int, UserInfo>();
            // Top-level domains handled in the first pass. It removes repeats of domains met under
            // more than one package, and it is the only list GetCheckedParentDomain searches for
            // parents.
            var checkedDomains = new List<DomainInfo>();
            var expiredDomains = new List<DomainInfo>();
            var nonExistenDomains = new List<DomainInfo>();
            // Every domain of every package, subdomains and pointers included, kept before the
            // top-level filter so the second pass can let them inherit their parent's WHOIS data.
            var allPackageDomains = new List<DomainInfo>();
            var domainsWithInvalidDns = new List<DomainInfo>();
            var domainsWithInvalidMx = new List<DomainWithMxInfo>();

            var daysBeforeNotify = 0;
            // int.TryParse leaves 0 when the value is missing or not a number. With 0,
            // CheckDomainExpiration lists only domains whose whole days left are negative: expired
            // 30 hours ago (Days -1) is listed, expired 10 hours ago (Days 0) is not.
            int.TryParse((string)scheduleTask.GetParamValue("DAYS_BEFORE"), out daysBeforeNotify);

            var sendEmailNotifcation = Convert.ToBoolean(scheduleTask.GetParamValue("ENABLE_NOTIFICATION"));
            var includeNonExistenDomains = Convert.ToBoolean(scheduleTask.GetParamValue("INCLUDE_NONEXISTEN_DOMAINS"));
            var includeExternalNsDomains = Convert.ToBoolean(scheduleTask.GetParamValue("INCLUDE_EXTERNAL_NS_DOMAINS"));
            var mailTo = (string)scheduleTask.GetParamValue("MAIL_TO");
            var webPortalUrl = (string)scheduleTask.GetParamValue("WEB_PORTAL_URL");

            var forcedLookupPeriodDays = 0;
            // Same TryParse fallback. A value of 0 limits the forced re-lookup to expiration dates
            // from today's midnight onward.
            int.TryParse((string)scheduleTask.GetParamValue("POST_EXPIRY_FORCED_LOOKUP_PERIOD_DAYS"), out forcedLookupPeriodDays);

            var enableExpiredForcedLookup = Convert.ToBoolean(scheduleTask.GetParamValue("ENABLE_FORCED_LOOKUP_EXPIRED_DOMAINS"));

            // These six switches are read through ScheduleTaskParametersHelper with a default of
            // false, unlike the Convert.ToBoolean reads above.
            var includeEnabledDomainsWithIncorrectNameServers = ScheduleTaskParametersHelper.GetBoolParameter(
                scheduleTask,
                "INCLUDE_ENABLED_DOMAINS_WITH_INCORRECT_NAMESERVERS",
                _taskManager,
                false);
            var includeDomainsWithIncorrectMxRecords = ScheduleTaskParametersHelper.GetBoolParameter(
                scheduleTask,
                "INCLUDE_DOMAINS_WITH_INCORRECT_MX_RECORDS",
                _taskManager,
                false);
            var enableCwTicketsForDomainsWithIncorrectNameServers = ScheduleTaskParametersHelper.GetBoolParameter(
                scheduleTask,
                "ENABLE_CW_TICKETS_FOR_DOMAINS_WITH_WRONG_NAMESRVRS",
                _taskManager,
                false);
            var excludeSubdomainsFromCwTicketCreation = ScheduleTaskParametersHelper.GetBoolParameter(
                scheduleTask,
                "EXCLUDE_SUBDOMAINS_FROM_CW_TICKET_CREATION",
                _taskManager,
                false);
            // Passed down to the ticket importer for every ConnectWise ticket created in this run.
            var skipAfterHours = ScheduleTaskParametersHelper.GetBoolParameter(
                scheduleTask,
                "NOT_ESCALATE_AFTER_HOURS",
                _taskManager,
                false);
            // Controls only whether a log line is written when a package's quota turns WHOIS off;
            // the skip itself happens either way.
            var logNsLookupDisabled = ScheduleTaskParametersHelper.GetBoolParameter(
                scheduleTask,
                "LOG_NS_LOOKUP_DISABLED",
                _taskManager,
                false);

            // Chooses both the WHOIS backend passed to WhoisAndUpdateDomainInfo and the length of
            // the pause between domains.
            var useWhoisXmlApi = _serverController.Value.GetUseWhoisXmlApiSettingValue();

            var domainLookupTimeout = useWhoisXmlApi ? DomainLookupTimeout_WhoisXMLAPI : DomainLookupTimeout_StandardWhois;

            // Interval, in whole calendar days, that CheckIfNeedToRunWhoisCheck compares against
            // each domain's last WHOIS refresh.
            var numberOfDaysBetweenDomainRefresh = GetNumberOfDaysBetweenDomainRefresh();

            // Records the resolved settings in the task log, so a run can be matched to the values
            // it used.
            _taskManager.WriteParameter("daysBeforeNotify", daysBeforeNotify);
            _taskManager.WriteParameter("sendEmailNotifcation", sendEmailNotifcation);
            _taskManager.WriteParameter("includeNonExistenDomains", includeNonExistenDomains);
            _taskManager.WriteParameter("includeExternalNsDomains", includeExternalNsDomains);
            _taskManager.WriteParameter("mailTo", mailTo);
            _taskManager.WriteParameter("webPortalUrl", webPortalUrl);
            _taskManager.WriteParameter("useWhoisXMLAPI", useWhoisXmlApi);
            _taskManager.WriteParameter("numberOfDaysBetweenDomainRefresh", numberOfDaysBetweenDomainRefresh);
            _taskManager.WriteParameter(
                "INCLUDE_ENABLED_DOMAINS_WITH_INCORRECT_NAMESERVERS",
                includeEnabledDomainsWithIncorrectNameServers);
            _taskManager.WriteParameter("INCLUDE_DOMAINS_WITH_INCORRECT_MX_RECORDS", includeDomainsWithIncorrectMxRecords);
            _taskManager.WriteParameter(
                "ENABLE_CW_TICKETS_FOR_DOMAINS_WITH_WRONG_NAMESRVRS",
                enableCwTicketsForDomainsWithIncorrectNameServers);
            _taskManager.WriteParameter("EXCLUDE_SUBDOMAINS_FROM_CW_TICKET_CREATION", excludeSubdomainsFromCwTicketCreation);
            _taskManager.WriteParameter("NOT_ESCALATE_AFTER_HOURS", skipAfterHours);
            _taskManager.WriteParameter("LOG_NS_LOOKUP_DISABLED", logNsLookupDisabled);

            // Stops before any lookup. With notifications on, an empty recipient would leave the
            // admin summary and error mails with no address, so the run only warns.
            if (sendEmailNotifcation && string.IsNullOrEmpty(mailTo))
            {
                _taskManager.WriteWarning("The e-mail message has not been sent because 'Mail To' is empty.");
                return;
            }

            // Effective user of the schedule. Its role decides the package scope, and its settings
            // pick the mail templates, format, CSS and footer.
            var user = _userController.Value.GetUser(scheduleTask.EffectiveUserId);

            // search period and notify
            foreach (var package in GetUserPackages(user.UserId, user.Role, out var getDomainsRecursive))
            {
                // Check between packages where the task manager can interrupt the run.
                _taskManager.InterruptionPoint();

                // Skips .onmicrosoft.com names and instant aliases. Ordering by name length puts
                // example.com (11 characters) ahead of shop.example.com (16), so a parent is
                // processed before the names under it.
                var packageDomains = _serverController.Value.GetDomainsWithMx(package.PackageId, getDomainsRecursive)
                    .Where(d => !d.DomainName.EndsWith(".onmicrosoft.com", StringComparison.OrdinalIgnoreCase))
                    .Where(d => !d.IsInstantAlias)
                    .OrderBy(s => s.DomainName.Length) // by ascending length order for avoid double domain registration checks of sub-subdomains/dnspointer 
                    .ToList();

                allPackageDomains.AddRange(packageDomains);

                // Only domains that are neither subdomains nor pointers get WHOIS checks in this
                // pass; the others wait for the second pass.
                packageDomains = packageDomains.Where(x => x is { IsSubDomain: false, IsDomainPointer: false }).ToList();

                var packageUser = _userController.Value.GetUser(package.UserId);
                domainUsers.TryAdd(package.PackageId, packageUser);

                var packageContext = _packageController.Value.GetPackageContext(package.PackageId);
                // If the package context has the DNS.DisableNsLookup quota, WHOIS is skipped for
                // every domain of the package. Those domains still go through the expiration and
                // MX checks using their stored data.
                var isDisableNsLookup = packageContext.HasQuota("DNS.DisableNsLookup");

                // Email security routes and the gateway FQDN from the service's ExternalFQDN
                // setting are read once per package and reused for every domain's MX check below.
                var packageEmailSecurityRoutes = _emailSecurityController.Value.GetEmailSecurityRoutesByPackageId(package.PackageId);
                var emailSecurityServiceId = _packageController.Value.GetPackageServiceId(package.PackageId, "EmailSecurity");
                var emailSecurityServiceSettings = _serverController.Value.GetServiceSettings(emailSecurityServiceId);
                var esgFqdn = new ExternalFQDN(emailSecurityServiceSettings["ExternalFQDN"]);

                foreach (var domain in packageDomains)
                {
                    _taskManager.InterruptionPoint();

                    // A domain id already handled under an earlier package is skipped. It is
                    // therefore looked up only once and stays attributed to that first package in
                    // every result list.
                    if (checkedDomains.Any(x => x.DomainId == domain.DomainId))
                    {
                        continue;
                    }

                    checkedDomains.Add(domain);

                    // A non-null id means the domain is also held by the local registrar. The flag
                    // shows as IsLocalRegistration in the mail, and the same id decides below
                    // whether the registrar is asked for a fresh expiry before WHOIS.
                    var isARegisteredDomain = _domainRegistrarController.Value.GetRegistredDomainIdByCynedexDomainId(domain.DomainId);
                    if (isARegisteredDomain != null)
                    {
                        domain.IsLocalRegistration = true;
                    }

                    // isDisableNsLookup = quota(DNS.DisableNsLookup is set for these domains), 
                    // which means these domains should not go through the whois check regardless of other settings
                    if (isDisableNsLookup)
                    {
                        if (logNsLookupDisabled)
                        {
                            _taskManager.Write(domain.DomainName + ": WHOIS check skipped — 'Disable DNS Name Server Lookup' is enabled in the hosting plan");
                        }
                    }
                    else
                    {
                        // ====================================================================
                        // WHOIS LOOKUP STRATEGY
                        // ====================================================================
                        // Parent domain already checked in this run → inherit its
                        // dates without calling WHOIS.
                        var parentDomain = GetCheckedParentDomain(checkedDomains, domain);
                        // Inheritance applies only when a checked parent exists and the domain has
                        // no website. A domain with a website falls through to the else-if and its
                        // own refresh test.
                        if (parentDomain != null && domain.WebSiteId == 0)
                        {
                            // Counts as different only on values the parent actually has. A parent
                            // with an expiration date against a domain with none differs; a parent
                            // with no expiration date and no registrar never differs, whatever the
                            // domain holds.
                            var isParentWhoisInfoDifferent =
                                parentDomain.ExpirationDate != null && parentDomain.ExpirationDate != domain.ExpirationDate
                                || !string.IsNullOrEmpty(parentDomain.RegistrarName) && parentDomain.RegistrarName != domain.RegistrarName;

                            if (isParentWhoisInfoDifferent
                                || CheckIfNeedToRunWhoisCheck(domain, numberOfDaysBetweenDomainRefresh, daysBeforeNotify))
                            {
                                // Copies the parent's creation date, expiration date and registrar
                                // onto the domain instead of querying WHOIS for it.
                                _serverController.Value.UpdateDomainWhoisData(domain, 
                                    parentDomain.CreationDate, 
                                    parentDomain.ExpirationDate, 
                                    parentDomain.RegistrarName);
                            }
                        }
                        else if (CheckIfNeedToRunWhoisCheck(domain, numberOfDaysBetweenDomainRefresh, daysBeforeNotify))
                        {
                            // For locally registered domains, the registrar is refreshed first and
                            // its Expires value is handed to the WHOIS update. Otherwise, or when
                            // the refresh returns null, null is passed.
                            var registration = isARegisteredDomain != null
                                ? _domainRegistrarController.Value.RefreshDomainInfoByName(domain.PackageId, domain.DomainName)?.Expires
                                : null;
                            _serverController.Value.WhoisAndUpdateDomainInfo(
                                domain, registration,
                                false, 
                                useWhoisXmlApi);
                        }
                    }

                    // Domains flagged ExcludeFromCheckResults still get WHOIS and MX checks, but
                    // they never enter the expiring or non-existent lists.
                    if (!domain.ExcludeFromCheckResults)
                    {
                        // A threshold of 1 means the domain expires in less than one whole day, or
                        // has already expired. Such domains get a forced re-lookup before the
                        // expiring-list check below.
                        if (CheckDomainExpiration(domain.ExpirationDate, 1))
                        {
                            // The condition reads forced lookup enabled and (expiring today or
                            // expired no more than forcedLookupPeriodDays ago). With a period of
                            // 0, an expiration date of yesterday fails the second part and is not
                            // looked up again.
                            if (enableExpiredForcedLookup && (domain.ExpirationDate.Value.Date == DateTime.Today ||
                                domain.ExpirationDate >= DateTime.Today.Date.AddDays(-forcedLookupPeriodDays)))
                            {
                                // Repeats the registrar refresh, so the forced lookup gets the
                                // registrar's current expiry.
                                var registration = isARegisteredDomain != null
                                    ? _domainRegistrarController.Value.RefreshDomainInfoByName(domain.PackageId, domain.DomainName)?.Expires
                                    : null;
                                // The domain info returned here decides whether a second call is
                                // needed.
                                var updatedDomain = _serverController.Value.WhoisAndUpdateDomainInfo(
                                    domain, registration,
                                    false,
                                    useWhoisXmlApi);

                                // If the domain is still within the one-day threshold after the
                                // lookup, the call is repeated with the extra fifth argument set
                                // to true.
                                if (CheckDomainExpiration(updatedDomain.ExpirationDate, 1))
                                {
                                    _serverController.Value.WhoisAndUpdateDomainInfo(
                                        domain, registration, false, useWhoisXmlApi, true);
                                }
                            }
                        }
                        // A domain is listed when its whole days left, truncated toward zero, fall
                        // below DAYS_BEFORE. With 30, expiring in 10 days 5 hours (Days 10) is
                        // listed, expiring in 30 days 2 hours (Days 30) is not, and expired
                        // domains with negative Days are listed. A null date is never listed.
                        if (CheckDomainExpiration(domain.ExpirationDate, daysBeforeNotify))
                        {
                            expiredDomains.Add(domain);
                        }

                        // Having neither a creation nor an expiration date after the lookups
                        // counts as non-existent. The second pass removes entries that have a
                        // checked parent.
                        if (domain.ExpirationDate == null && domain.CreationDate == null)
                        {
                            nonExistenDomains.Add(domain);
                        }
                    }

                    // The MX check runs for every processed domain with a stored MX value, whether
                    // or not WHOIS ran and whether or not the domain is excluded from check
                    // results.
                    if (!string.IsNullOrWhiteSpace(domain.Mx))
                    {
                        var domainMxEsgFQDn = new ExternalFQDN(domain.Mx);
                        // domainEsr is null when no package route has the domain's
                        // EmailSecurityRouteId, and that null is passed to CheckDomainMx as is.
                        var domainEsr = packageEmailSecurityRoutes.FirstOrDefault(x => x.ID == domain.EmailSecurityRouteId);
                        // A result whose Exists is false puts the domain in the incorrect-MX list.
                        if (!_emailSecurityController.Value.CheckDomainMx(domainMxEsgFQDn, domainEsr, esgFqdn).Exists)
                        {
                            domainsWithInvalidMx.Add(domain);
                        }
                    }

                    // The pause follows every domain that reaches this point, including those
                    // whose lookup was skipped, and holds the calling thread.
                    _taskManager.InterruptionPoint();
                    Thread.Sleep(domainLookupTimeout);
                }

                // Invalid-DNS candidates come from a separate GetDomains call per package, so they
                // can include subdomains the WHOIS loop skipped. Repeats across packages are
                // removed after both passes.
                domainsWithInvalidDns.AddRange(GetDomainsWithInvalidDns(package.PackageId, getDomainsRecursive));
            }

            // subdomains and domain pointers inherit whois info of their checked parent domain
            var uncheckedDomains = allPackageDomains
                .Where(x => !checkedDomains.Any(z => z.DomainId == x.DomainId && z.ExpirationDate != null))
                .GroupBy(p => p.DomainId)
                .Select(g => g.First())
                .ToList();

            // uncheckedDomains holds every collected domain except checked ones that already have
            // an expiration date: subdomains, pointers, and top-level domains still without a
            // date. Each id appears once, in its first occurrence.
            foreach (var domain in uncheckedDomains)
            {
                _taskManager.InterruptionPoint();

                // Takes the shortest checked name that this name ends with after a dot, so a
                // sub-subdomain inherits from the registered domain rather than from an
                // intermediate subdomain.
                var parentDomain = GetCheckedParentDomain(checkedDomains, domain);
                // Without a checked parent nothing changes, and a top-level domain with no dates
                // keeps its place in the non-existent list.
                if (parentDomain == null)
                {
                    continue;
                }

                // Same inheritance test as in the first pass: domains with a website keep their
                // own data.
                if (domain.WebSiteId == 0)
                {
                    var isParentWhoisInfoDifferent =
                        parentDomain.ExpirationDate != null && parentDomain.ExpirationDate != domain.ExpirationDate
                        || !string.IsNullOrEmpty(parentDomain.RegistrarName) && parentDomain.RegistrarName != domain.RegistrarName;

                    if (isParentWhoisInfoDifferent
                        || CheckIfNeedToRunWhoisCheck(domain, numberOfDaysBetweenDomainRefresh, daysBeforeNotify))
                    {
                        _serverController.Value.UpdateDomainWhoisData(domain,
                            parentDomain.CreationDate,
                            parentDomain.ExpirationDate,
                            parentDomain.RegistrarName);
                    }
                }

                // Any domain with a checked parent leaves the non-existent list, even when it has
                // a website and received no parent data.
                var nonExistenDomain = nonExistenDomains.FirstOrDefault(x => domain.DomainId == x.DomainId);
                if (nonExistenDomain != null)
                {
                    nonExistenDomains.Remove(nonExistenDomain);
                }
            }

            // remove dublicates
            expiredDomains = expiredDomains
                .GroupBy(p => p.DomainId)
                .Select(g => g.First())
                .ToList();

            // The same domain can be collected from more than one package; keeping the first entry
            // per DomainId leaves one row per domain.
            domainsWithInvalidDns = domainsWithInvalidDns
                .GroupBy(p => p.DomainId)
                .Select(g => g.First())
                .ToList();

            // Domains already reported as non-existent are left out of the invalid-DNS list. Such
            // a domain appears in only one mail section and gets no ticket.
            var nonExistentDomainsIds = nonExistenDomains.Select(d => d.DomainId).ToList();
            domainsWithInvalidDns = domainsWithInvalidDns.Where(d => !nonExistentDomainsIds.Contains(d.DomainId)).ToList();

            // Prepare invalid DNS domains to sync for handling CW Tickets.
            var invalidDnsDomainsToCwTicketsSync = domainsWithInvalidDns
                .Select(x => new ConnectWiseDomainExpirationInfo
                {
                    DomainId = x.DomainId,
                    PackageId = x.PackageId,
                    DomainName = x.DomainName,
                    DnsToolTip = x.DnsToolTip,
                    IsSubDomain = x.IsSubDomain
                })
                .ToList();

            // The sync must run before the mail. It writes ConnectWise ticket numbers and statuses
            // onto the objects in invalidDnsDomainsToCwTicketsSync, and the admin mail renders
            // those same objects. With the switch off, nothing is written and the ticket columns
            // render empty.
            if (enableCwTicketsForDomainsWithIncorrectNameServers)
            {
                try
                {
                    // VerifyConnectWiseSettings logs and rethrows failures, which the catch below
                    // turns into one error line. Settings that fail verification skip the sync
                    // without a message.
                    var (isVerified, cwSettings) = VerifyConnectWiseSettings();

                    if (isVerified)
                    {
                        // One API client, built from the policy's credentials, serves every
                        // package's ticket calls in this run.
                        var connectWienApiClient = new ConnectWiseApiClient(
                            cwSettings.ApiUrl, 
                            cwSettings.CompanyId, 
                            cwSettings.PublicKey, 
                            cwSettings.PrivateKey, 
                            cwSettings.ClientId, 
                            _userController);

                        RunCwSyncDomainsWithIncorrectNameServers(
                            connectWienApiClient, 
                            cwSettings, 
                            invalidDnsDomainsToCwTicketsSync, 
                            excludeSubdomainsFromCwTicketCreation, 
                            skipAfterHours);
                    }
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, "Error on sync cw tickets for domains with incorrect name servers.");
                }
            }

            // ============================================
            // send mail message
            try
            {
                // The admin summary is sent on every run that gets this far, even when all lists
                // are empty. The admin template is used (false) and no portal URL is passed, so
                // every access and billing link stays empty.
                SendMailMessage(
                    user,
                    expiredDomains,
                    domainUsers,
                    nonExistenDomains,
                    includeNonExistenDomains,
                    includeExternalNsDomains,
                    mailTo,
                    false,
                    null,
                    includeEnabledDomainsWithIncorrectNameServers,
                    invalidDnsDomainsToCwTicketsSync,
                    includeDomainsWithIncorrectMxRecords,
                    domainsWithInvalidMx);
            }
            catch (Exception ex)
            {
                // A failed summary triggers a short error mail to the same address. That helper
                // catches its own errors, so a second failure is only logged.
                _taskManager.WriteError(ex, $"Error on sending admin mail message. UserId: '{user.Id}'. MailTo: '{mailTo}'.");
                SendErrorMessageEmailToAdmin(user, mailTo, ex);
            }

            // if domain and task mail not null then send mail customer message
            if (expiredDomains.Count > 0 && sendEmailNotifcation && user.Role == UserRole.Administrator)
            {
                // Runs only for administrator runs with notifications enabled and at least one
                // expiring domain; the per-customer filters are applied inside.
                SendCustomerLevelEmails(user, expiredDomains, domainUsers, nonExistenDomains, domainsWithInvalidMx, 
                    includeNonExistenDomains, webPortalUrl, mailTo);
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation alone is rethrown; every other exception is logged and swallowed.
            throw;
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex);
        }
    }

    /// <summary>
    /// Searches only checked top-level domains. The leading dot stops suffix matches inside a
    /// label: shop.example.com matches example.com, but myexample.com does not. With example.com
    /// and b.example.com both checked, a.b.example.com gets example.com, the shorter name. Matching
    /// ignores case, and the domain's own id is excluded.
    /// </summary>
    private static DomainInfo GetCheckedParentDomain(List<DomainInfo> checkedDomains, DomainInfo domain)
    {
        return checkedDomains
            .Where(x => domain.DomainId != x.DomainId &&
                        domain.DomainName.ToLowerInvariant().EndsWith("." + x.DomainName.ToLowerInvariant()))
            .OrderBy(s => s.DomainName.Length) // by ascending length order for avoid double domain registration checks of sub-subdomains/dnspointer
            .FirstOrDefault();
    }

    /// <summary>
    /// Administrators get the list from GetAllPackages with recursion off; other users get
    /// GetMyPackages with recursion on. The flag goes back through the out parameter to
    /// GetDomainsWithMx and GetDomains.
    /// </summary>
    private IEnumerable<PackageInfo> GetUserPackages(int userId, UserRole userRole, out bool getDomainsRecursive)
    {
        List<PackageInfo> resellerPackages;

        if (userRole == UserRole.Administrator)
        {
            resellerPackages = ObjectUtils.CreateListFromDataReader<PackageInfo>(_dataProvider.GetAllPackages());
            getDomainsRecursive = false;
        }
        else
        {
            resellerPackages = _packageController.Value.GetMyPackages(userId);
            getDomainsRecursive = true;
        }

        return resellerPackages;
    }

    /// <summary>
    ///     Check expiration of domain. Returns true or false.
    /// </summary>
    /// <param name="date">Expiration date.</param>
    /// <param name="daysBeforeNotify">Number of days.</param>
    private bool CheckDomainExpiration(DateTime? date, int daysBeforeNotify)
    {
        // TimeSpan.Days truncates toward zero. With a threshold of 1: expiring in 0.6 days gives
        // 0, so true; expired 0.4 days ago gives 0, so true; expiring in 1.2 days gives 1, so
        // false. The difference is taken against DateTime.Now.
        return date != null && (date.Value - DateTime.Now).Days < daysBeforeNotify;
    }

    /// <summary>
    /// Keeps domains that have DNS enabled but not valid, and drops aliases, pointers and
    /// .onmicrosoft.com names. If GetDomains throws, the error is logged with the package id and an
    /// empty sequence is returned, so the run goes on.
    /// </summary>
    private IEnumerable<DomainInfo> GetDomainsWithInvalidDns(int packageId, bool getDomainsRecursive)
    {
        try
        {
            return _serverController
                .Value
                .GetDomains(packageId, getDomainsRecursive, true)
                .Where(d => !d.IsInstantAlias
                            && !d.IsDomainPointer
                            && d.DnsEnabled
                            && !d.DnsValid
                            && !d.DomainName.EndsWith(".onmicrosoft.com", StringComparison.OrdinalIgnoreCase));
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error on get domains with invalid DNS. Package Id:{packageId}.");
        }

        return Enumerable.Empty<DomainInfo>();
    }

    /// <summary>
    /// Builds and sends one domain report. The admin call passes the admin template and all lists;
    /// customer calls pass the customer-level template, a one-entry domainUsers and that customer's
    /// lists. Template, HTML or text format, CSS and footer all come from the task's effective
    /// user, even for customer mails.
    /// </summary>
    private void SendMailMessage(UserInfo user, IEnumerable<DomainInfo> domains, IReadOnlyDictionary<int, UserInfo> domainUsers, IEnumerable<DomainInfo> nonExistenDomains,
        bool includeNonExistenDomains, bool includeExternalNsDomains, string mailTo, bool customerLevelTemplate,
        string webPortalUrl, bool includeEnabledDomainsWithIncorrectNameServers,
        IEnumerable<ConnectWiseDomainExpirationInfo> domainsWithInvalidDns, bool includeDomainsWithIncorrectMxRecords,
        IEnumerable<DomainWithMxInfo> notMatchedMxDomains)
    {
        var template = _userController.Value.GetMailTemplate(user.UserId,
            customerLevelTemplate ? "DomainExpirationLetterCustomerLevel" : "DomainExpirationLetter");

        var body = user.HtmlMail ? template.HtmlBody : template.TextBody;
        var isHtml = user.HtmlMail;
        // For customer mails, the single entry in domainUsers is the recipient, whose name fills
        // every row. Otherwise each row looks up its owner by package id. In the rows below, past
        // dates read Expired, and a null expiration renders as an empty string and sorts first.
        var customerUser = customerLevelTemplate && domainUsers.Count > 0 ? domainUsers.First().Value : user;

        // domains
        var dataDomains = domains.Select(x => new
            {
                DomainName = x.DomainName,
                ExpirationDate = x.ExpirationDate < DateTime.Now ? "Expired" : x.ExpirationDate.ToString(),
                ExpirationDateOrdering = x.ExpirationDate,
                x.RegistrarName,
                Customer = GetCustomerName(customerLevelTemplate ? customerUser : domainUsers.GetValueOrDefault(x.PackageId)),
                IsDisabled = x.IsDisableExpirationNotifications ? "Yes" : "No",
                IsLocalRegistration = x.IsLocalRegistration ? "Yes" : "No",
                AccessURL = customerLevelTemplate && !string.IsNullOrWhiteSpace(webPortalUrl)
                    ? _serverController.Value.GenerateDomainAccessTokenLink(webPortalUrl, user.UserId, customerUser.Id, x.DomainId, DomainAccessTypeEnum.Summary)
                    : string.Empty,
                BillingURL = customerLevelTemplate
                    ? _serverController.Value.GenerateDomainAccessTokenLink(webPortalUrl, user.UserId, customerUser.Id, x.DomainId, DomainAccessTypeEnum.Billing)
                    : string.Empty
            })
            .OrderBy(x => x.ExpirationDateOrdering)
            .ThenBy(x => x.Customer)
            .ThenBy(x => x.DomainName)
            .ToList();

        // nonexistenDomains
        var dataNonExistenDomains = nonExistenDomains.Select(x => new
            {
                DomainName = x.DomainName,
                Customer = GetCustomerName(customerLevelTemplate ? customerUser : domainUsers.GetValueOrDefault(x.PackageId)),
                IsDisabled = x.IsDisableExpirationNotifications ? "Yes" : "No",
                IsLocalRegistration = x.IsLocalRegistration ? "Yes" : "No",
                AccessURL = customerLevelTemplate && !string.IsNullOrWhiteSpace(webPortalUrl)
                    ? _serverController.Value.GenerateDomainAccessTokenLink(webPortalUrl, user.UserId, customerUser.Id, x.DomainId, DomainAccessTypeEnum.Summary)
                    : string.Empty,
                BillingURL = customerLevelTemplate
                    ? _serverController.Value.GenerateDomainAccessTokenLink(webPortalUrl, user.UserId, customerUser.Id, x.DomainId, DomainAccessTypeEnum.Billing)
                    : string.Empty
            })
            .OrderBy(x => x.Customer)
            .ThenBy(x => x.DomainName)
            .ToList();

        // external ns domains
        var nonExistenDomainIds = new HashSet<int>(nonExistenDomains.Select(d => d.DomainId));
        // Filled only when the external name-server section is on. A DBNull DomainID becomes 0,
        // and an NS column that is empty or not a string triggers a live lookup through
        // ResolveNsWithHierarchy, one DNS walk per such row. Rows whose id is in the non-existent
        // list are dropped.
        var externalNsDomains = (includeExternalNsDomains
                ? _serverController.Value.GetExternalDnsDomains().Rows.Cast<DataRow>()
                : Enumerable.Empty<DataRow>())
            .Select(o => new
            {
                DomainId = o["DomainID"] != DBNull.Value ? Convert.ToInt32(o["DomainID"]) : 0,
                DomainName = o["DomainName"]?.ToString() ?? string.Empty,
                Username = o["Username"]?.ToString() ?? string.Empty,
                NS = o["NS"] is string ns && ns.Length > 0
                    ? ns
                    : ResolveNsWithHierarchy(o["DomainName"]?.ToString() ?? string.Empty)
            })
            .Where(o => !nonExistenDomainIds.Contains(o.DomainId))
            .ToList();

        // domains with invalid DNS
        var dataDomainsWithInvalidDns = domainsWithInvalidDns.Select(domain => new
            {
                domain.DomainName,
                Customer = GetCustomerName(customerLevelTemplate ? customerUser : domainUsers.GetValueOrDefault(domain.PackageId)),
                DnsServerName = domain.DnsToolTip ?? string.Empty,
                CwTicketNumber = domain.ConnectWiseTicketNumber ?? string.Empty,
                CwTicketStatus = domain.ConnectWiseTicketStatus ?? string.Empty
            })
            .OrderBy(x => x.Customer)
            .ThenBy(x => x.DomainName)
            .ToList();

        // Incorrect-MX rows keep the order they were collected in; unlike the other sections, they
        // are not sorted.
        var dataDomainsWithInvalidMx = notMatchedMxDomains.Select(domain => new
            {
                domain.DomainName,
                Customer = GetCustomerName(customerLevelTemplate ? customerUser : domainUsers.GetValueOrDefault(domain.PackageId)),
                IncorrectMxServerName = domain.Mx,
            })
            .ToList();

        // The table is built for customerUser, who is the admin for summary mails and the customer
        // for customer mails; each Include flag travels next to its list.
        var ht = new TemplateHashtable(customerUser, _userController.Value, _organizationController.Value)
        {
            ["Domains"] = dataDomains,
            ["IncludeNonExistenDomains"] = includeNonExistenDomains,
            ["NonExistenDomains"] = dataNonExistenDomains,
            ["IncludeExternalNsDomains"] = includeExternalNsDomains,
            ["ExternalNsDomains"] = externalNsDomains,
            ["IncludeEnabledDomainsWithIncorrectNameServers"] = includeEnabledDomainsWithIncorrectNameServers,
            ["DomainsWithInvalidDns"] = dataDomainsWithInvalidDns,
            ["IncludeDomainsWithIncorrectMxRecords"] = includeDomainsWithIncorrectMxRecords,
            ["DomainsWithInvalidMx"] = dataDomainsWithInvalidMx
        };

        // Logs each section as indented JSON; a serialization failure is ignored so it cannot
        // block the mail.
        try
        {
            var domainsLog = JsonConvert.SerializeObject(dataDomains, Formatting.Indented);
            _taskManager.WriteParameter("Domains", domainsLog);

            var includeNonExistenDomainsLog = JsonConvert.SerializeObject(includeNonExistenDomains, Formatting.Indented);
            _taskManager.WriteParameter("IncludeNonExistenDomains", includeNonExistenDomainsLog);

            var nonExistenDomainsLog = JsonConvert.SerializeObject(dataNonExistenDomains, Formatting.Indented);
            _taskManager.WriteParameter("NonExistenDomains", nonExistenDomainsLog);

            _taskManager.WriteParameter("DomainsWithInvalidDns", JsonConvert.SerializeObject(dataDomainsWithInvalidDns, Formatting.Indented));
            _taskManager.WriteParameter("DomainsWithInvalidMx", JsonConvert.SerializeObject(dataDomainsWithInvalidMx, Formatting.Indented));
        }
        catch (Exception)
        {
        }

        // The footer is stored in the table for the template and passed again, in both forms, to
        // SendMessage.
        var (globalMailFooterHtml, globalMailFooterText) = _userController.Value.GetUserGlobalMailFooterSettings(user.UserId);
        ht["GlobalFooter"] = isHtml ? globalMailFooterHtml : globalMailFooterText;

        body = _packageController.Value.EvaluateTemplate(body, ht);

        // The mail goes to mailTo alone; sender, CC, subject and priority come from the template.
        _mailHelper.Value.SendMessage(
            template.From,
            mailTo,
            template.CC,
            template.Subject,
            body,
            _userController.Value.GetUserGlobalMailCSSSettings(user.UserId),
            template.Priority,
            isHtml,
            null,
            null,
            globalMailFooterHtml,
            globalMailFooterText);

        _taskManager.Write("Mail message is sended");
    }

    /// <summary>
    /// Groups the admin run's results by customer user and mails each customer their own lists.
    /// </summary>
    private void SendCustomerLevelEmails(
        UserInfo user,
        IList<DomainInfo> expiredDomains,
        IReadOnlyDictionary<int, UserInfo> domainUsers,
        IList<DomainInfo> nonExistenDomains,
        IList<DomainWithMxInfo> notMatchedMxDomains,
        bool includeNonExistenDomains,
        string webPortalUrl, 
        string adminMailTo)
    {
        _taskManager.Write("Start sending customer notifications");
        try
        {
            var customerExpiredDomains = new Dictionary<int, List<DomainInfo>>();
            var customerNonExistenDomains = new Dictionary<int, List<DomainInfo>>();
            var customerMxDomains = new Dictionary<int, List<DomainWithMxInfo>>();

            // Filter domains that are not disabled for notifications
            var filteredExpiredDomains = expiredDomains.Where(x => !x.IsDisableExpirationNotifications).ToList();
            // Domains with notifications disabled are removed from the expired and non-existent
            // lists; MX entries are not filtered this way.
            var filteredNonExistenDomains = nonExistenDomains.Where(x => !x.IsDisableExpirationNotifications).ToList();

            // With no expired domains left nothing is sent, so non-existent or MX findings alone
            // never trigger a customer mail.
            if (filteredExpiredDomains.Count == 0)
            {
                return;
            }

            // domainUsers is keyed by package, so an owner of several packages arrives more than
            // once, and the branch below appends to that owner's lists. For example, user 7 owning
            // packages 10 and 11 ends up with both packages' domains in one set of lists.
            foreach (var domainUserItem in domainUsers)
            {
                var expiredDomainGroup = filteredExpiredDomains.Where(x => x.PackageId == domainUserItem.Key);
                var nonExistenDomainGroup = filteredNonExistenDomains.Where(x => x.PackageId == domainUserItem.Key);
                var mxDomainGroup = notMatchedMxDomains.Where(x => x.PackageId == domainUserItem.Key);

                if (customerExpiredDomains.ContainsKey(domainUserItem.Value.UserId))
                {
                    customerExpiredDomains[domainUserItem.Value.UserId] = customerExpiredDomains[domainUserItem.Value.UserId].Concat(expiredDomainGroup.ToList()).ToList();
                    customerNonExistenDomains[domainUserItem.Value.UserId] = customerNonExistenDomains[domainUserItem.Value.UserId].Concat(nonExistenDomainGroup.ToList()).ToList();
                    customerMxDomains[domainUserItem.Value.UserId] = customerMxDomains[domainUserItem.Value.UserId].Concat(mxDomainGroup.ToList()).ToList();
                    continue;
                }

                customerExpiredDomains.Add(domainUserItem.Value.UserId,
                    expiredDomainGroup.ToList());
                customerNonExistenDomains.Add(domainUserItem.Value.UserId,
                    nonExistenDomainGroup.ToList());
                customerMxDomains.Add(domainUserItem.Value.UserId,
                    mxDomainGroup.ToList());
            }

            foreach (var item in customerExpiredDomains)
            {
                try
                {
                    _taskManager.Write("Processing expired domains for customer: " +
                                       JsonConvert.SerializeObject(item, Formatting.Indented));
                    // Owners without expired domains are skipped here, whatever their other lists
                    // hold.
                    if (item.Value == null || item.Value.Count == 0)
                    {
                        continue;
                    }

                    // tenantId is the package id of the first expired domain, and that package's
                    // owner is the mail's customer. Organizations and override addresses are read
                    // only for that package.
                    var customerItem = domainUsers.First(x =>
                        x.Key == item.Value.First().PackageId);
                    _taskManager.Write("customerItem: " + JsonConvert.SerializeObject(customerItem, Formatting.Indented));

                    var tenantId = customerItem.Key;
                    var userInfo = customerItem.Value;

                    var orgs = _organizationController.Value.GetOrganizations(tenantId, false);
                    var csEmails = new List<string>();
                    foreach (var org in orgs)
                    {
                        _taskManager.Write("Org " + (org != null ? org.Name : null));
                        var orgSettings = _organizationController.Value.GetOrganizationGeneralSettings(org.Id);
                        _taskManager.Write($"Org Settings is null {orgSettings == null}");
                        // An organization that turns on the override and gives an address
                        // redirects the notice to that address.
                        if (orgSettings is {OverrideNotifyDomainExpirationNotification: true} && !string.IsNullOrEmpty(orgSettings.OverrideNotifyDomainExpirationNotificationEmail))
                        {
                            csEmails.Add(orgSettings.OverrideNotifyDomainExpirationNotificationEmail);
                        }
                    }

                    // Addresses are deduplicated ignoring case; when none is left, the package
                    // owner's own email is used.
                    csEmails = csEmails.Distinct(StringComparer.OrdinalIgnoreCase).ToList();

                    if (csEmails.Count == 0)
                    {
                        csEmails.Add(userInfo.Email);
                    }

                    foreach (var csEmail in csEmails)
                    {
                        _taskManager.Write("Sending notification to customer email: " + csEmail);
                        // One mail is sent per address. The one-entry dictionary makes userInfo
                        // the customer for every row. The external NS and invalid-DNS sections are
                        // off, and the MX list is passed with its Include flag false.
                        SendMailMessage(user, item.Value, new Dictionary<int, UserInfo>{{tenantId, userInfo}},
                            customerNonExistenDomains[item.Key], includeNonExistenDomains,
                            false, csEmail, true, webPortalUrl, false, Enumerable.Empty<ConnectWiseDomainExpirationInfo>(), false, customerMxDomains[item.Key]);
                    }
                }
                catch (Exception ex)
                {
                    // A failure for one customer is logged and reported to the admin address, and
                    // the loop moves on to the next customer.
                    _taskManager.WriteError(ex, $"Error on sending customer domain expiration emails for customer key {item.Key}");
                    SendErrorMessageEmailToAdmin(user, adminMailTo, ex);
                }
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on sending customer domain expiration emails");
        }
        finally
        {
            _taskManager.Write("End sending customers notifications.");
        }
    }

    /// <summary>
    /// Uses only the From and Subject of the admin template, with a plain body holding the
    /// exception message and stack trace. Errors while sending are logged and not rethrown, so
    /// callers can use it inside catch blocks.
    /// </summary>
    private void SendErrorMessageEmailToAdmin(UserInfo user, string email, Exception ex)
    {
        try
        {
            const string messageTypeName = "DomainExpirationLetter";
            var template = _userController.Value.GetMailTemplate(user.UserId, messageTypeName);
            var from = template.From;
            var subject = template.Subject;
            var body = $"Something went wrong on report generation. Please contact customer support. " +
                       $"Error: '{ex.Message}'. Stack Trace: '{ex.StackTrace}'.";

            _mailHelper.Value.SendMessage(from, email, subject, body);
        }
        catch (Exception sendMessageException)
        {
            _taskManager.WriteError(sendMessageException, $"Error on sending error message email " +
                                                          $"for userId:{user.UserId}. Email:'{email}'.");
        }
    }

    /// <summary>
    /// The rules apply in order; with an interval of 7: never refreshed gives true, and a last
    /// refresh 7 or more calendar days ago gives true. A missing expiration or registrar gives
    /// true, and an already expired domain gives true on every run. A domain expiring in fewer than
    /// 7 whole days gives true once per calendar day: refreshed yesterday is true, refreshed today
    /// is false. An interval of 0 makes the second rule true for every domain.
    /// </summary>
    private bool CheckIfNeedToRunWhoisCheck(DomainInfo domain, int numberOfDaysBetweenDomainRefresh, int daysBeforeNotify)
    {
        // refresh domain info if new or not updated in more than numberOfDaysBetweenDomainRefresh from settings
        var daysFromLastWhoisRefresh = domain.WhoisLastRefreshedDate == null ? 
            -1 : (DateTime.Now.Date - domain.WhoisLastRefreshedDate.Value.Date).Days;

        if (domain.WhoisLastRefreshedDate == null || daysFromLastWhoisRefresh >= numberOfDaysBetweenDomainRefresh)
        {
            return true;
        }

        // if no expiration date or registrar name, then refresh domain info
        if (domain.ExpirationDate == null || 
            string.IsNullOrEmpty(domain.RegistrarName))
        {
            return true;
        }

        // refresh domain info if already expired
        if (domain.ExpirationDate < DateTime.Now)
        {
            return true;
        }

        // if domain expires sooner than the refresh period, refresh domain info daily
        if (domain.ExpirationDate != null && 
            (domain.ExpirationDate.Value - DateTime.Now).Days < numberOfDaysBetweenDomainRefresh)
        {
            return daysFromLastWhoisRefresh >= 1;
        }

        return false;
    }

    /// <summary>
    /// Reads DOMAIN_POLICY for the security context user; a missing, empty or non-numeric value
    /// falls back to the library default.
    /// </summary>
    private int GetNumberOfDaysBetweenDomainRefresh()
    {
        var policy = _userController.Value.GetUserSettings(_securityContext.User.UserId,
            UserSettings.DOMAIN_POLICY);

        if (policy != null && !string.IsNullOrEmpty(policy[UserSettings.DOMAIN_POLICY_NUMBER_OF_DAYS_BETWEEN_DOMAIN_REFRESH]) && 
            int.TryParse(policy[UserSettings.DOMAIN_POLICY_NUMBER_OF_DAYS_BETWEEN_DOMAIN_REFRESH], out var value))
        {
            return value;
        }

        return UserSettings.DomainPolicy_NumberOfDaysBetweenDomainRefreshDefaultValue;
    }

    /// <summary>
    /// Returns the first and last name separated by one space, or an empty string for a missing
    /// owner.
    /// </summary>
    private string GetCustomerName(UserInfo userInfo)
    {
        return userInfo == null ? string.Empty : $"{userInfo.FirstName} {userInfo.LastName}";
    }

    /// <summary>
    /// Returns the policy settings together with the verification result; any exception is logged
    /// and rethrown to the caller's catch.
    /// </summary>
    private (bool isVerified, ConnectWisePolicySettingsModel cwSettings) VerifyConnectWiseSettings()
    {
        try
        {
            var settings = _connectWisePolicy.Value.GetSettings();

            var isVerified = _connectWisePolicy.Value.VerifyConnectWiseSettings(settings);

            return (isVerified, settings);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on verify ConnectWise settings.");
            throw;
        }
    }

    /// <summary>
    /// Optionally drops subdomains, groups the rest by package, and syncs one package at a time.
    /// Packages whose owner has no ConnectWise company id are skipped with a log line. Only
    /// packages with at least one listed domain are visited, so stored tickets are verified or
    /// auto-closed only for those packages.
    /// </summary>
    private void RunCwSyncDomainsWithIncorrectNameServers(
        ConnectWiseApiClient connectWiseApiClient,
        ConnectWisePolicySettingsModel connectWisePolicySettings,
        IEnumerable<ConnectWiseDomainExpirationInfo> invalidDnsDomains,
        bool excludeSubdomainsFromCwTicketCreation,
        bool skipAfterHours)
    {
        _taskManager.Write("Start CW sync for domains with incorrect name servers.");
        _taskManager.Write($"Auto-Close Enabled: {connectWisePolicySettings.TicketDomainIncorrectDnsServersAutoCloseEnabled}");
        _taskManager.Write("Auto-Close Status: " + connectWisePolicySettings.TicketDomainIncorrectDnsServersAutoCloseStatusName);
        try
        {
            _taskManager.Write($"Domains with incorrect name servers count:{invalidDnsDomains?.Count()}");
            if (invalidDnsDomains == null || !invalidDnsDomains.Any())
            {
                return;
            }

            foreach (var invalidDnsDomainsGroup in invalidDnsDomains
                         .Where(x => !excludeSubdomainsFromCwTicketCreation || !x.IsSubDomain)
                         .GroupBy(item => item.PackageId)
                         .ToDictionary(group => group.Key, group => group.ToList()))
            {
                var user = _packageController.Value.GetPackageOwner(invalidDnsDomainsGroup.Key);

                if (string.IsNullOrWhiteSpace(user.ConnectWiseCompanyId))
                {
                    _taskManager.Write($"CW company id doesn't setup for customer with id:{user.UserId}. PackageId:{invalidDnsDomainsGroup.Key}.");
                    continue;
                }

                // Wait blocks until the package's sync ends, so packages are never synced in
                // parallel. That method catches its own errors, so one package's failure does not
                // stop the others.
                Task.Run(async () => await RunCwSyncDomainsWithIncorrectNameServersForPackage(
                    invalidDnsDomainsGroup.Key,
                    user.ConnectWiseCompanyId,
                    connectWiseApiClient,
                    connectWisePolicySettings,
                    invalidDnsDomainsGroup.Value,
                    skipAfterHours)).Wait();
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, "Error on CW sync for domains with incorrect name servers.");
        }
        finally
        {
            _taskManager.Write("End CW sync for domains with incorrect name servers.");
        }
    }

    /// <summary>
    /// Splits the work three ways by comparing domain ids with the stored ticket records. Example:
    /// with invalid domains 1 and 2 and stored records for 2 and 3, a ticket is created for 1, the
    /// ticket for 2 is verified, and the one for 3 is auto-closed.
    /// </summary>
    private async Task RunCwSyncDomainsWithIncorrectNameServersForPackage(
        int packageId,
        string customerConnectWiseCompanyId,
        ConnectWiseApiClient connectWiseApiClient,
        ConnectWisePolicySettingsModel connectWisePolicySettings,
        IEnumerable<ConnectWiseDomainExpirationInfo> invalidDnsDomains,
        bool skipAfterHours)
    {
        _taskManager.Write($"Start CW sync for domains with incorrect name servers for packageId: {packageId}.");

        try
        {
            // Read before any ticket is created, so records added during this call are not part of
            // the verify or auto-close sets.
            var connectWiseDomainsIncorrectDnsServers = await _connectWiseController.Value.GetConnectWiseDomainsIncorrectDnsServers(packageId, false);

            var connectWiseDomainsIncorrectDnsServersIds = connectWiseDomainsIncorrectDnsServers.Select(x => x.DomainId).ToList();

            var invalidDnsDomainsToAdd = invalidDnsDomains
                .Where(x => !connectWiseDomainsIncorrectDnsServersIds.Contains(x.DomainId))
                .ToList();

            _taskManager.Write($"Domains with incorrect name servers to Sync Count: {invalidDnsDomainsToAdd.Count}.");

            RunCwSyncDomainsWithIncorrectNameServersAddingToConnectWise(
                packageId,
                customerConnectWiseCompanyId,
                connectWiseApiClient,
                connectWisePolicySettings,
                invalidDnsDomainsToAdd,
                skipAfterHours);

            var invalidDnsDomainsToAddIds = invalidDnsDomainsToAdd.Select(x => x.DomainId).ToHashSet();

            var invalidDnsDomainIds = invalidDnsDomains.Select(x => x.DomainId).ToHashSet();

            var cwTicketsToVerify = connectWiseDomainsIncorrectDnsServers
                .Where(x => invalidDnsDomainIds.Contains(x.DomainId) && !invalidDnsDomainsToAddIds.Contains(x.DomainId))
                .ToList();

            RunCwDomainsWithIncorrectNameServersTicketsVerify(
                packageId,
                customerConnectWiseCompanyId,
                connectWiseApiClient,
                connectWisePolicySettings,
                cwTicketsToVerify,
                invalidDnsDomains,
                skipAfterHours);

            // Records whose domain is not in this package's list are treated as fixed and go to
            // auto-close. This includes a subdomain dropped by
            // EXCLUDE_SUBDOMAINS_FROM_CW_TICKET_CREATION.
            var cwTicketsToAutoClose = connectWiseDomainsIncorrectDnsServers
                .Where(x => !invalidDnsDomainIds.Contains(x.DomainId) && !invalidDnsDomainsToAddIds.Contains(x.DomainId))
                .ToList();

            RunCwAutoCloseDomainsWithIncorrectNameServersTickets(connectWisePolicySettings, connectWiseApiClient, cwTicketsToAutoClose);
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error on CW sync for domains with incorrect name servers for packageId: {packageId}.");
        }
        finally
        {
            _taskManager.Write($"End CW sync for domains with incorrect name servers for packageId: {packageId}.");
        }
    }

    /// <summary>
    /// Creates one ticket per domain; each creation handles its own errors, so one failure does not
    /// stop the others.
    /// </summary>
    private void RunCwSyncDomainsWithIncorrectNameServersAddingToConnectWise(
        int packageId,
        string customerConnectWiseCompanyId,
        ConnectWiseApiClient connectWiseApiClient,
        ConnectWisePolicySettingsModel connectWisePolicySettings,
        IEnumerable<ConnectWiseDomainExpirationInfo> invalidDnsDomainsToAdd,
        bool skipAfterHours)
    {
        if (invalidDnsDomainsToAdd == null || !invalidDnsDomainsToAdd.Any())
        {
            _taskManager.Write("All domains with incorrect name servers are already synced.");
            return;
        }

        _taskManager.Write($"Start adding '{invalidDnsDomainsToAdd.Count()}' domains with incorrect name servers to ConnectWise.");

        foreach (var invalidDnsDomain in invalidDnsDomainsToAdd)
        {
            RunCwSyncDomainWithIncorrectNameServersAddingToConnectWise(
                packageId,
                customerConnectWiseCompanyId,
                connectWiseApiClient,
                connectWisePolicySettings,
                invalidDnsDomain,
                skipAfterHours);
        }
    }

    /// <summary>
    /// Creates the ticket, stores a record linking package, domain and ticket as open, writes the
    /// ticket number and status onto the shared domain object for the mail, then imports the
    /// ticket. The record is stored before the import, so an import failure leaves a record that
    /// the next run verifies instead of opening a second ticket.
    /// </summary>
    private void RunCwSyncDomainWithIncorrectNameServersAddingToConnectWise(
        int packageId,
        string customerConnectWiseCompanyId,
        ConnectWiseApiClient connectWiseApiClient,
        ConnectWisePolicySettingsModel connectWisePolicySettings,
        ConnectWiseDomainExpirationInfo invalidDnsDomain,
        bool skipAfterHours)
    {
        try
        {
            // Board, type, subtype and budget hours come from the policy; the priority uses the
            // fallback in GetDomainWithIncorrectNameServersPriorityName.
            var connectWiseApiCreateTicket = new ConnectWiseApiCreateTicketModel
            {
                Summary = BuildDomainWithIncorrectNameServersSummary(invalidDnsDomain),
                InitialDescription = BuildDomainWithIncorrectNameServersSummaryDescription(invalidDnsDomain),
                CompanyIdentifier = customerConnectWiseCompanyId,
                BoardName = connectWisePolicySettings.TicketDomainIncorrectDnsServersBoardName,
                TypeName = connectWisePolicySettings.TicketDomainIncorrectDnsServersTypeName,
                SubTypeName = connectWisePolicySettings.TicketDomainIncorrectDnsServersSubTypeName,
                PriorityName = GetDomainWithIncorrectNameServersPriorityName(connectWisePolicySettings),
                BudgetHours = connectWisePolicySettings.TicketDomainIncorrectDnsServersBudgetHours
            };

            int ticketId;

            string ticketStatusName;

            // CreateTicket returns the new ticket id and hands back its status name through the
            // out parameter.
            ticketId = connectWiseApiClient.CreateTicket(connectWiseApiCreateTicket, out ticketStatusName);

            var connectWiseDomainIncorrectDnsServers = new ConnectWiseDomainIncorrectDnsServers
            {
                PackageId = packageId,
                TicketId = ticketId,
                DomainId = invalidDnsDomain.DomainId,
                IsTicketClosed = false,
                CreatedDate = DateTime.Now
            };

            // Later runs read this record to decide whether to verify or auto-close the ticket.
            _connectWiseController.Value.AddConnectWiseDomainIncorrectDnsServers(connectWiseDomainIncorrectDnsServers);
            
            invalidDnsDomain.ConnectWiseTicketNumber = ticketId.ToString();
            invalidDnsDomain.ConnectWiseTicketStatus = ticketStatusName;
            
            // The async import is blocked on, so it finishes before the next domain is handled.
            _azureIndexTicketImporter.ImportTicket(ticketId, skipAfterHours, _taskManager.TopTask).GetAwaiter().GetResult();   
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Error on adding domain with incorrect name servers with id:'{invalidDnsDomain.DomainId}'.");
        }
    }

    private static string BuildDomainWithIncorrectNameServersSummary(ConnectWiseDomainExpirationInfo domain)
    {
        // A null domain yields an empty summary.
        return domain == null ? string.Empty : $"Incorrect DNS servers Settings - {domain.DomainName}";
    }

    private static string BuildDomainWithIncorrectNameServersSummaryDescription(ConnectWiseDomainExpirationInfo domain)
    {
        var description = new StringBuilder();

        // DnsToolTip fills the server-name line; a null value leaves the line empty after its
        // label.
        description.AppendLine($"Domain Name: {domain.DomainName}");
        description.AppendLine($"Server Name: {domain.DnsToolTip}");

        return description.ToString();
    }

    /// <summary>
    /// Uses the dedicated priority name unless it is empty or whitespace; otherwise it uses the
    /// policy's high incident priority.
    /// </summary>
    private static string GetDomainWithIncorrectNameServersPriorityName(ConnectWisePolicySettingsModel connectWisePolicySettings)
    {
        if (!string.IsNullOrWhiteSpace(connectWisePolicySettings.TicketDomainIncorrectDnsServersPriorityName))
        {
            return connectWisePolicySettings.TicketDomainIncorrectDnsServersPriorityName;
        }

        return connectWisePolicySettings.TicketIncidentPriorityHigh;
    }

    /// <summary>
    ///     Auto close tickets.
    /// </summary>
    /// <param name="connectWisePolicySettings">ConnectWise Policy Settings model.</param>
    /// <param name="connectWiseApiClient">ConnectWise API Client.</param>
    /// <param name="connectWiseDomainsIncorrectDnsServers">
    ///     ConnectWise Domains with Incorrect DNS servers to close.
    /// </param>
    private void RunCwAutoCloseDomainsWithIncorrectNameServersTickets(
        ConnectWisePolicySettingsModel connectWisePolicySettings,
        ConnectWiseApiClient connectWiseApiClient,
        IEnumerable<ConnectWiseDomainIncorrectDnsServers> connectWiseDomainsIncorrectDnsServers)
    {
        // With auto-close off, the records of fixed domains stay open and are looked at again on
        // later runs.
        if (!connectWisePolicySettings.TicketDomainIncorrectDnsServersAutoCloseEnabled)
        {
            return;
        }

        _taskManager.Write($"Number of tickets for auto-close: {connectWiseDomainsIncorrectDnsServers?.Count() ?? 0}.");

        if (connectWiseDomainsIncorrectDnsServers == null || !connectWiseDomainsIncorrectDnsServers.Any())
        {
            return;
        }

        _taskManager.Write("Start auto-close tickets.");

        try
        {
            foreach (var connectWiseDomainIncorrectDnsServer in connectWiseDomainsIncorrectDnsServers)
            {
                try
                {
                    // A ticket that is missing or forbidden in ConnectWise comes back null, and
                    // its record is closed without any API change.
                    var ticket = CwGetTicketWithHandleExceptions(connectWiseApiClient, connectWiseDomainIncorrectDnsServer.TicketId);

                    if (ticket == null)
                    {
                        _taskManager.WriteWarning($"Cannot find ticket by ConnectWise ticketId: {connectWiseDomainIncorrectDnsServer.TicketId}. Ticket probably fully removed.");

                        connectWiseDomainIncorrectDnsServer.IsTicketClosed = true;
                        _connectWiseController.Value.UpdateConnectWiseDomainIncorrectDnsServers(connectWiseDomainIncorrectDnsServer);

                        continue;
                    }

                    // A ticket already closed in ConnectWise needs only its stored record marked
                    // closed.
                    if (ticket.IsClosed)
                    {
                        _taskManager.Write($"Ticket with id:'{connectWiseDomainIncorrectDnsServer.TicketId}' is already closed.");

                        connectWiseDomainIncorrectDnsServer.IsTicketClosed = true;
                        _connectWiseController.Value.UpdateConnectWiseDomainIncorrectDnsServers(connectWiseDomainIncorrectDnsServer);

                        continue;
                    }

                    // The close status is looked up on the ticket's own board by trimmed name,
                    // ignoring case. A configured name that is not on that board skips the ticket
                    // and leaves the record open for the next run. With no name configured, null
                    // is passed as the status id.
                    var boardStatuses = connectWiseApiClient.GetBoardStatuses(ticket.Board.Id);

                    int? ticketStatusId = null;

                    if (!string.IsNullOrWhiteSpace(connectWisePolicySettings.TicketDomainIncorrectDnsServersAutoCloseStatusName))
                    {
                        var boardStatus = boardStatuses.FirstOrDefault(x =>
                            string.Equals(x.Name.Trim(), connectWisePolicySettings.TicketDomainIncorrectDnsServersAutoCloseStatusName.Trim(), StringComparison.InvariantCultureIgnoreCase));

                        if (boardStatus != null)
                        {
                            ticketStatusId = boardStatus.Id;
                        }
                        else
                        {
                            _taskManager.WriteWarning($"Status of ticket will not be updated. Cannot find related status " +
                                                      $"'{connectWisePolicySettings.TicketDomainIncorrectDnsServersAutoCloseStatusName}' at board '{ticket.Board.Name}'.");
                            continue;
                        }
                    }

                    // The status is updated first, then the stored record, then the note is added.
                    // If the note fails, the catch below logs it while the record already counts
                    // as closed.
                    connectWiseApiClient.UpdateTicketStatus(connectWiseDomainIncorrectDnsServer.TicketId, ticketStatusId);

                    connectWiseDomainIncorrectDnsServer.IsTicketClosed = true;
                    _connectWiseController.Value.UpdateConnectWiseDomainIncorrectDnsServers(connectWiseDomainIncorrectDnsServer);

                    connectWiseApiClient.AddTicketNote(new ConnectWiseApiAddTicketNoteModel
                    {
                        TicketId = connectWiseDomainIncorrectDnsServer.TicketId,
                        Text = CwDomainWithIncorrectNameServersTicket_AutoClosedByCYNEDEX,
                        MarkAsDiscussion = true
                    });
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex, $"Error on auto-close ticket with id:'{connectWiseDomainIncorrectDnsServer.TicketId}'.");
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
    ///     Verify tickets.
    /// </summary>
    /// <param name="packageId">Package Id.</param>
    /// <param name="customerConnectWiseCompanyId">Customer ConnectWise Company Id.</param>
    /// <param name="connectWiseApiClient">ConnectWise API Client.</param>
    /// <param name="connectWisePolicySettings">ConnectWise Policy Settings model.</param>
    /// <param name="connectWiseDomainsIncorrectDnsServers">
    ///     ConnectWise Domains with Incorrect DNS servers to verify.
    /// </param>
    /// <param name="invalidDnsDomains">Domains with incorrect name servers.</param>
    private void RunCwDomainsWithIncorrectNameServersTicketsVerify(
        int packageId,
        string customerConnectWiseCompanyId,
        ConnectWiseApiClient connectWiseApiClient,
        ConnectWisePolicySettingsModel connectWisePolicySettings,
        IEnumerable<ConnectWiseDomainIncorrectDnsServers> connectWiseDomainsIncorrectDnsServers,
        IEnumerable<ConnectWiseDomainExpirationInfo> invalidDnsDomains,
        bool skipAfterHours)
    {
        // Each stored ticket for a still-invalid domain is checked. A missing or closed ticket
        // gets its record marked closed, and a new ticket is opened because the domain is still
        // invalid. An open ticket's id and current status are copied onto the domain for the mail.
        _taskManager.Write($"ConnectWise Domains with incorrect name servers Tickets to Verify Count: {connectWiseDomainsIncorrectDnsServers.Count()}.");

        if (connectWiseDomainsIncorrectDnsServers == null || !connectWiseDomainsIncorrectDnsServers.Any())
        {
            _taskManager.Write("All domains tickets are already verified.");
            return;
        }

        foreach (var connectWiseDomainIncorrectDnsServers in connectWiseDomainsIncorrectDnsServers)
        {
            try
            {
                var ticket = CwGetTicketWithHandleExceptions(connectWiseApiClient, connectWiseDomainIncorrectDnsServers.TicketId);

                if (ticket == null || ticket.IsClosed)
                {
                    _taskManager.Write($"Ticket with id:'{connectWiseDomainIncorrectDnsServers.TicketId}' is doesn't exist or closed.");

                    connectWiseDomainIncorrectDnsServers.IsTicketClosed = true;
                    _connectWiseController.Value.UpdateConnectWiseDomainIncorrectDnsServers(connectWiseDomainIncorrectDnsServers);

                    var invalidDnsDomain = invalidDnsDomains.FirstOrDefault(x => x.DomainId == connectWiseDomainIncorrectDnsServers.DomainId);

                    if (invalidDnsDomain != null)
                    {
                        RunCwSyncDomainWithIncorrectNameServersAddingToConnectWise(
                            packageId,
                            customerConnectWiseCompanyId,
                            connectWiseApiClient,
                            connectWisePolicySettings,
                            invalidDnsDomain,
                            skipAfterHours);
                    }
                }
                else
                {
                    // Update cache.
                    var invalidDnsDomain = invalidDnsDomains.FirstOrDefault(x => x.DomainId == connectWiseDomainIncorrectDnsServers.DomainId);

                    if (invalidDnsDomain != null)
                    {
                        invalidDnsDomain.ConnectWiseTicketNumber = ticket.Id.ToString();
                        invalidDnsDomain.ConnectWiseTicketStatus = ticket.Status?.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, $"Error on verify domain with incorrect name servers ticket with id:'{connectWiseDomainIncorrectDnsServers.TicketId}'. " +
                                            $"Domain Id:'{connectWiseDomainIncorrectDnsServers.DomainId}'.");
            }
        }
    }

    /// <summary>
    /// Resolves NS records for the exact domain name.
    /// If NS is not found for the exact domain, it walks up the domain hierarchy
    /// and returns the first NS found.
    /// </summary>
    /// <param name="domainName">
    /// Domain name such as:
    /// app.tenant.onmicrosoft.com
    /// </param>
    /// <returns>
    /// NS servers of the nearest owning parent domain.
    /// </returns>
    /// <remarks>
    /// Example:
    ///
    /// Domain:
    /// app.tenant.onmicrosoft.com
    ///
    /// Lookup order:
    /// 1. app.tenant.onmicrosoft.com  -> no NS
    /// 2. tenant.onmicrosoft.com      -> no NS
    /// 3. onmicrosoft.com             -> NS found
    /// </remarks>
    private string ResolveNsWithHierarchy(string domainName)
    {
        // For a.b.example.com the walk queries a.b.example.com, then b.example.com, then
        // example.com. It stops once the remainder is a single label such as com, which is never
        // queried. A single-label input is queried once. The first level with any NS values
        // returns them joined; if none is found, the result is an empty string.
        if (string.IsNullOrWhiteSpace(domainName))
            return string.Empty;

        // Surrounding dots are trimmed and the name is lowercased before the walk.
        var current = domainName.Trim('.').ToLowerInvariant();

        while (!string.IsNullOrEmpty(current))
        {
            var ns = QueryNs(current);

            if (!string.IsNullOrEmpty(ns))
                return ns;

            var dot = current.IndexOf('.');
            if (dot < 0)
                break;

            current = current.Substring(dot + 1);

            if (!current.Contains('.'))
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// Queries NS servers for an exact domain/subdomain.
    ///
    /// IMPORTANT:
    /// Do NOT convert domain into eTLD+1 here.
    ///
    /// Example:
    /// Correct:
    /// app.tenant.onmicrosoft.com
    ///
    /// Incorrect:
    /// onmicrosoft.com
    /// </summary>
    private string QueryNs(string domainName)
    {
        // A failed lookup returns an empty string, so the walk moves on to the parent name; the
        // third argument is passed as null.
        var lookupResult = _externalDnsResolver.Value.Resolve(domainName, DnsRecordType.NS, null);
        if (!lookupResult.Success)
        {
            return string.Empty;
        }

        var values = lookupResult.Records
            .Select(r => r.RecordData)
            .Where(v => !string.IsNullOrWhiteSpace(v))
            .ToList();

        // Non-blank record data is joined with a comma and a space.
        return values.Count > 0 ? string.Join(", ", values) : string.Empty;
    }
    
    /// <summary>
    ///     CW get ticket with exceptions handling.
    /// </summary>
    /// <param name="connectWiseApiClient">ConnectWise API Client.</param>
    /// <param name="ticketId">Ticket Id.</param>
    /// <returns>ConnectWise API Ticket.</returns>
    private ConnectWiseApiTicket CwGetTicketWithHandleExceptions(
        ConnectWiseApiClient connectWiseApiClient,
        int ticketId)
    {
        // Only an ApiException with 404 NotFound or 403 Forbidden becomes null, with a warning.
        // Other API errors and all other exceptions reach the caller's catch.
        try
        {
            return connectWiseApiClient.GetTicket(ticketId);
        }
        catch (ApiException ex)
        {
            if (ex.StatusCode == (int)HttpStatusCode.NotFound || ex.StatusCode == (int)HttpStatusCode.Forbidden)
            {
                _taskManager.WriteWarning(
                    $"Ticket with id:'{ticketId}' is doesn't exist anymore or access is forbidden. " +
                    $"ConnectWise Exception:{ConnectWiseApiClient.ParseApiExceptionMessage(ex)}");
                return null;
            }

            throw;
        }
    }
}
