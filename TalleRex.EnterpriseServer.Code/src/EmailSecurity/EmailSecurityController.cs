/*
 * Connects hosting packages to a remote email security service and keeps the local database in
 * step with it. Most public methods follow the same path: GetServiceId finds the package's
 * EmailSecurity service, ResourceGroupDisabled treats service id 0 as "no service", and GetServer
 * builds a fresh EmailSecurityProxy that carries out the remote call. Domains, mailboxes, aliases
 * and daily journal (recipient protection report) settings are read or changed through that proxy.
 * Routes are stored through the data provider and tied to a domain by comparing the route's
 * destinations with the domain's destinations on the service. Quota checks count the entries
 * already present on the service and return negative codes when the limit is reached. Reading a
 * journal report also writes its enabled flag back to the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using TalleRex.Base;
using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Security;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailServers;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Providers;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Mail;

namespace TalleRex.EnterpriseServer.Code.EmailSecurity;

/// <summary>
/// All state is read-only and set in the constructor, so one instance holds no per-call data and
/// can serve many calls. Each remote operation builds its own proxy through GetServer.
/// </summary>
public class EmailSecurityController : IEmailSecurityController
{
    private readonly ApiEnviromentHelper _apiEnviromentHelper;
    private readonly IDataProvider _dataProvider;
    /// <summary>
    /// Each Defer-wrapped controller is reached through .Value at the point of use, never in the
    /// constructor.
    /// </summary>
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IMailServerController> _mailServerController;
    private readonly Defer<IOrganizationController> _organizationController;
    private readonly Defer<IPackageController> _packageController;
    private readonly SecurityContext _securityContext;
    private readonly Defer<IServerController> _serverController;
    private readonly ITaskManager _taskManager;
    private readonly Defer<IUserController> _userController;
    /// <summary>
    /// GetDomainInfo writes this value into DomainInfo.EmailSecurityPassword for domains that
    /// already exist on the service. UpdateDomain treats a submitted password equal to it as "no
    /// new password", so an unedited form never sends it to the service.
    /// </summary>
    private readonly string defaultPassword = "5)^KN$w/:9rH";

    /// <summary>
    /// Only stores the injected dependencies. Nothing is resolved or called here.
    /// </summary>
    public EmailSecurityController(
        ApiEnviromentHelper apiEnviromentHelper,
        SecurityContext securityContext,
        Defer<IPackageController> packageController,
        Defer<IServerController> serverController,
        Defer<IUserController> userController,
        Defer<IExchangeServerController> exchangeServerController,
        Defer<IExchangeOnlineController> exchangeOnlineController,
        Defer<IMailServerController> mailServerController,
        Defer<IOrganizationController> organizationController,
        ITaskManager taskManager,
        IDataProvider dataProvider
    )
    {
        _apiEnviromentHelper = apiEnviromentHelper;
        _dataProvider = dataProvider;
        _taskManager = taskManager;
        _securityContext = securityContext;
        _packageController = packageController;
        _serverController = serverController;
        _userController = userController;
        _exchangeServerController = exchangeServerController;
        _exchangeOnlineController = exchangeOnlineController;
        _mailServerController = mailServerController;
        _organizationController = organizationController;
    }

    /// <summary>
    /// Returns true when the package has no EmailSecurity service, because GetServiceId then
    /// returns 0.
    /// </summary>
    public bool EmailSecurityResourceGroupDisabled(int packageId)
    {
        var serviceId = GetServiceId(packageId);
        return ResourceGroupDisabled(serviceId);
    }

    /// <summary>
    /// Returns null when the package has no service. Otherwise it builds the expected MX host set
    /// from the service setting "ExternalFQDN", which CheckDomainMx and GetDomainsInfo also use as
    /// the target MX.
    /// </summary>
    public ExternalFQDN GetEmailSecurityServiceMXRecord(int packageId)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return null;
        }

        var server = GetServer(serviceId);

        return new ExternalFQDN(_serverController.Value.GetServiceSettings(serviceId)["ExternalFQDN"]);
    }

    /// <summary>
    /// A domain counts as protected when the service returns at least one Domain-role user for
    /// exactly that name. A null or empty result gives false.
    /// </summary>
    public bool IsDomainEmailSecurityEnabled(int packageId, string domain)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return false;
        }

        var server = GetServer(serviceId);

        var users = server.GetUsers(EmailSecurityUserRole.Domain, null, [domain]);

        return users != null && users.Length != 0;
    }

    /// <summary>
    /// Decides whether a domain's current MX records are acceptable and returns (valid, message),
    /// where the message is empty when valid. Two cases apply. When there is no attached route, or
    /// the route enables SpamExperts, the MX must equal the service's ExternalFQDN, or ExternalFQDN
    /// must be empty. Otherwise the route's MxHosts are the target.
    /// </summary>
    public (bool, string) CheckDomainMx(ExternalFQDN domainMx, EmailSecurityRoute attachedEmailRoute,
        ExternalFQDN externalFQDN)
    {
        var valid = false;
        var message = string.Empty;

        if (attachedEmailRoute == null || attachedEmailRoute.EnableSpamExperts)
        {
            if (externalFQDN.Count == 0)
            {
                valid = true;
            }
            else if (externalFQDN == domainMx)
            {
                valid = true;
            }
            else
            {
                // Builds "<current MX> should be <expected>". The current part is left blank when
                // the domain has no MX records.
                message = (domainMx.Count == 0 ? "" : domainMx.ToString()) + " should be " + externalFQDN;
            }
        }
        else
        {
            // Every domain MX entry must appear among the route hosts, so the domain's set must be
            // a subset. For example, route hosts {a, b} accept domain MX {a} but reject {a, c} or
            // an empty set. A route with no MxHosts accepts anything.
            var mxHosts = new ExternalFQDN(attachedEmailRoute.MxHosts);

            if (mxHosts.Count == 0 || (domainMx.Count > 0 && domainMx.Items.All(x => mxHosts.Items.Any(h => x == h))))
            {
                valid = true;
            }
            else
            {
                message = (domainMx.Count == 0 ? "" : domainMx.ToString()) + " should be " + mxHosts;
            }
        }

        return new ValueTuple<bool, string>(valid, message);
    }

    /// <summary>
    /// Adds the Security, ValidMX and MXToolTip columns to a domain table and fills them per row.
    /// The table must already have DomainName, MX, RouteId and RouteName columns, and must not
    /// already contain the three added columns, because DataTable.Columns.Add throws on a duplicate
    /// name.
    /// </summary>
    public void GetDomainsInfo(int packageId, DataTable t)
    {
        t.Columns.Add("Security", typeof(bool));
        t.Columns.Add("ValidMX", typeof(bool));
        t.Columns.Add("MXToolTip", typeof(string));

        // Defaults are written before the service check, so a package without the service still
        // gets false and empty values rather than DBNull.
        foreach (DataRow dataRow in t.Rows)
        {
            dataRow["Security"] = false;
            dataRow["ValidMX"] = false;
            dataRow["MXToolTip"] = "";
        }

        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);

        // All candidate routes for the package are loaded once. Each row below is matched against
        // this list.
        var emailSecurityRoutesByPackageId = GetEmailSecurityRoutesByPackageId(packageId);

        var component = new ExternalFQDN(_serverController.Value.GetServiceSettings(serviceId)["ExternalFQDN"]);

        var names = new List<string>();

        foreach (DataRow dataRow in t.Rows)
        {
            names.Add(dataRow["DomainName"].ToString());
        }

        // One batched lookup returns the Domain-role users for every domain name in the table.
        // Membership is then tested per row.
        var users = server.GetUsers(EmailSecurityUserRole.Domain, null, names.ToArray());

        if (users != null)
        {
            foreach (DataRow dataRow in t.Rows)
            {
                // Usernames of Domain-role users are domain names, compared case-insensitively.
                dataRow["Security"] = users.Any(d => string.Compare(d.username, dataRow["DomainName"].ToString(), true) == 0);

                var externalFQDN = new ExternalFQDN(dataRow["MX"]);
                // This is one remote call per row, needed to learn where the service currently
                // delivers mail for the domain.
                var domainDestinations = server.GetDomainDestinations(dataRow["DomainName"].ToString());

                EmailSecurityRoute attachedEmailRoute = null;

                // The loop does not stop at the first match. When several routes have the same
                // destinations, the last one in the list sets RouteId, RouteName and the route
                // used for the MX check.
                foreach (var route in emailSecurityRoutesByPackageId)
                {
                    if (!route.CompareDestinations(domainDestinations))
                    {
                        continue;
                    }

                    dataRow["RouteId"] = route.ID;
                    dataRow["RouteName"] = route.Name;
                    attachedEmailRoute = route;
                }

                // With no attached route, the service's ExternalFQDN is the expected MX.
                var (valid, message) = CheckDomainMx(externalFQDN, attachedEmailRoute, component);

                dataRow["ValidMX"] = valid;

                if (!valid)
                {
                    dataRow["MXToolTip"] = message;
                }
            }
        }
    }

    /// <summary>
    /// Turns protection for a domain on or off on the service according to domain.EmailSecurity. It
    /// returns 0 when done or when the package lacks the EmailSecurity group, -4001 when the domain
    /// quota is used up, and -4003 when disabling is blocked by existing Email-role users. It
    /// throws when the service rejects the add or when a new domain has no route destinations.
    /// </summary>
    public int UpdateDomain(DomainInfo domain)
    {
        var packageId = domain.PackageId;
        var packageContext = _packageController.Value.GetPackageContext(packageId, false);

        if (!packageContext.Groups.ContainsKey("EmailSecurity"))
        {
            return 0;
        }

        var serviceId = GetServiceId(packageId);
        var server = GetServer(serviceId);

        _taskManager.WriteParameter("EmailSecurity requested", domain.EmailSecurity);
        _taskManager.WriteParameter("EmailSecurityRouteId", domain.EmailSecurityRouteId);

        var package = _packageController.Value.GetPackage(packageId);
        var user = _userController.Value.GetUser(package.UserId);

        // Destinations come from the route whose ID matches the selected route id. An unknown id
        // leaves destinations null, which counts as no valid destinations.
        var destinations = GetEmailSecurityRoutesByPackageId(packageId)
            .FirstOrDefault(r => r.ID == domain.EmailSecurityRouteId)?.Destinations;

        var validDestinations = destinations != null && destinations.Length > 0;

        if (domain.EmailSecurity)
        {
            // A negative quota means unlimited.
            var domainsQuota = packageContext.Quotas["EmailSecurity.Domains"].QuotaAllocatedValue;
            var domainsUsedValue = 0;

            var domains = _serverController.Value.GetDomains(domain.PackageId);

            if (domains != null)
            {
                // The domain being saved is excluded from the count, so re-saving an already
                // protected domain does not count against itself. For example, with a quota of 3,
                // if the other two package domains are protected, used is 2 and the save proceeds.
                // If three others are protected, it returns -4001.
                var users = server.GetUsers(EmailSecurityUserRole.Domain, null, domains?.Select(d => d.DomainName).Where(d => string.Compare(d, domain.DomainName, true) != 0).ToArray());

                if (users != null)
                {
                    domainsUsedValue = users.Length;
                }
            }

            if (domainsQuota >= 0 && domainsUsedValue >= domainsQuota)
            {
                return -4001;
            }

            var emailSecurityEmail = domain.EmailSecurityEmail;

            // The domain's contact email falls back to the package owner's email.
            if (string.IsNullOrEmpty(emailSecurityEmail))
            {
                emailSecurityEmail = user.Email;
            }

            var emailSecurityPassword = domain.EmailSecurityPassword;

            if (emailSecurityPassword == defaultPassword)
            {
                emailSecurityPassword = null;
            }

            // Whether a Domain-role user already exists decides between creating the domain on the
            // service and updating its user.
            var emailSecurityUser = server.GetUser(null, domain.DomainName);

            if (emailSecurityUser == null)
            {
                // A new domain cannot be created without somewhere to deliver mail, so this fails
                // before anything is sent to the service.
                if (!validDestinations)
                {
                    _taskManager.WriteError("EMAIL_SECURITY_NO_DESTINATIONS", domain.DomainName, domain.EmailSecurityRouteId.ToString(CultureInfo.InvariantCulture));
                    throw new Exception(
                        $"Cannot enable Email Security for '{domain.DomainName}': email route {domain.EmailSecurityRouteId} has no delivery destinations in package {packageId}. " +
                        "Select a valid email route and try again.");
                }

                var addDomainResult = server.AddDomain(domain.DomainName, emailSecurityPassword, emailSecurityEmail, destinations);

                // NotAdded is accepted as well as 0, so adding a domain the service already knows
                // does not fail the update.
                if (addDomainResult.Status != 0 && addDomainResult.Status != EmailSecurityStatus.NotAdded)
                {
                    throw new Exception(addDomainResult.Result);
                }
            }
            else
            {
                // When the email is unchanged, only a newly typed password is sent. When the email
                // changed, SetDomainUser sends both, and the password may be null if it was left
                // unedited.
                if (emailSecurityUser.email == emailSecurityEmail)
                {
                    if (!string.IsNullOrEmpty(emailSecurityPassword))
                    {
                        server.SetDomainUserPassword(domain.DomainName, emailSecurityPassword);
                    }
                }
                else
                {
                    server.SetDomainUser(domain.DomainName, emailSecurityPassword, emailSecurityEmail);
                }
            }

            // Admin contact and contact email are reasserted on every enable, for both new and
            // existing domains.
            server.SetDomainAdminContact(domain.DomainName, domain.EmailSecurityAdminContact);
            server.SetDomainContact(domain.DomainName, emailSecurityEmail);

            // Always (re)assert the delivery destination. An empty route is ignored,
            // so an already-provisioned domain keeps its current routing.
            if (validDestinations)
            {
                server.SetDomainDestinations(domain.DomainName, destinations);
            }
            else
            {
                _taskManager.WriteWarning("EMAIL_SECURITY_DESTINATIONS_NOT_CHANGED", domain.DomainName, domain.EmailSecurityRouteId.ToString(CultureInfo.InvariantCulture));
            }
        }
        else
        {
            // These are Email-role users under this domain. While any remain, the domain is not
            // removed.
            var users = server.GetUsers(EmailSecurityUserRole.Email, domain.DomainName);

            // Check any email security users associated with this domain.
            if (users != null && users.Length > 0)
            {
                return -4003;
            }

            _taskManager.Write("EMAIL_SECURITY_DOMAIN_DISABLE", domain.DomainName);
            server.DeleteDomain(domain.DomainName);
        }

        return 0;
    }

    /// <summary>
    /// Removes the domain from the service unless EmailSecurityDomainPolicy.ShouldPurgeProtection
    /// says protection must be kept. In that case it only logs the skip. The null-conditional in
    /// the log tolerates a null domain there, but the later steps dereference domain.
    /// </summary>
    public void DeleteDomain(DomainInfo domain)
    {
        if (!EmailSecurityDomainPolicy.ShouldPurgeProtection(domain))
        {
            _taskManager.Write("EMAIL_SECURITY_DOMAIN_DELETE_SKIPPED_POINTER", domain?.DomainName ?? string.Empty);
            return;
        }

        var serviceId = GetServiceId(domain.PackageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);

        _taskManager.Write("EMAIL_SECURITY_DOMAIN_DELETE", domain.DomainName);
        server.DeleteDomain(domain.DomainName);
    }

    /// <summary>
    /// Fills DomainInfo from the service: protection state, contact email, the fixed password
    /// marker, the admin contact, the current destinations, and the route whose destinations match.
    /// Nothing is written when the package has no service.
    /// </summary>
    public void GetDomainInfo(DomainInfo domain)
    {
        var packageId = domain.PackageId;

        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);

        var user = server.GetUser(null, domain.DomainName);

        if (user != null)
        {
            domain.EmailSecurity = true;
            domain.EmailSecurityEmail = user.email;
            domain.EmailSecurityPassword = defaultPassword;

            // The admin contact is copied only when the service answers OK. Any other status
            // leaves the field as it was.
            var result = server.GetDomainAdminContact(domain.DomainName);

            if (result.Status == EmailSecurityStatus.OK)
            {
                domain.EmailSecurityAdminContact = result.Result;
            }
        }

        // Destinations are read and stored even when the domain has no user on the service.
        var destinations = server.GetDomainDestinations(domain.DomainName);

        domain.EmailSecurityDestinations = destinations;

        var emailSecurityRoutes = GetEmailSecurityRoutesByPackageId(packageId);

        // As in GetDomainsInfo, the last route with matching destinations wins.
        foreach (var route in emailSecurityRoutes)
        {
            if (!route.CompareDestinations(destinations))
            {
                continue;
            }

            domain.EmailSecurityRouteId = route.ID;
            domain.EmailSecurityRouteName = route.Name;
        }

    }

    /// <summary>
    /// A variant for callers that already hold the route list, such as when listing many domains.
    /// It skips the admin contact lookup and logs any exception to the task log instead of
    /// throwing, so one failing domain does not stop the caller.
    /// </summary>
    public void GetDomainInfo(DomainInfo domain, List<EmailSecurityRoute> emailSecurityRoutes)
    {
        try
        {
            var serviceId = GetServiceId(domain.PackageId);
            if (ResourceGroupDisabled(serviceId))
            {
                return;
            }

            var server = GetServer(serviceId);

            var user = server.GetUser(null, domain.DomainName);

            if (user != null)
            {
                domain.EmailSecurity = true;
                domain.EmailSecurityEmail = user.email;
                domain.EmailSecurityPassword = defaultPassword;
            }

            var destinations = server.GetDomainDestinations(domain.DomainName);

            domain.EmailSecurityDestinations = destinations;

            foreach (var route in emailSecurityRoutes)
            {
                if (!route.CompareDestinations(destinations))
                {
                    continue;
                }

                domain.EmailSecurityRouteId = route.ID;
                domain.EmailSecurityRouteName = route.Name;
            }
        }
        catch (Exception ex)
        {
            _taskManager.WriteError(ex, $"Get email security domain info for: '{domain.DomainName}'");
        }
    }

    /// <summary>
    /// Checks by Mailbox-role username, which is the full address. A null or empty result gives
    /// false.
    /// </summary>
    public bool IsEmailSecurityEnabled(int packageId, string mailboxEmailAddress)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return false;
        }

        var server = GetServer(serviceId);

        var users = server.GetUsers(EmailSecurityUserRole.Mailbox, null, [mailboxEmailAddress]);

        return users != null && users.Length != 0;
    }

    /// <summary>
    /// Only ever sets Security to true. A mailbox without protection keeps whatever value it
    /// already had.
    /// </summary>
    public void GetMailboxInfo(int packageId, ExchangeAccount account, ExchangeMailbox mailbox)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);

        var users = server.GetUsers(EmailSecurityUserRole.Mailbox, null, [account.PrimaryEmailAddress]);

        if (users != null && users.Length != 0)
        {
            mailbox.Security = true;
        }
    }

    /// <summary>
    /// Same as the Exchange overload, but the mail account's Name is the address.
    /// </summary>
    public void GetMailboxInfo(int packageId, MailAccount account)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);

        var users = server.GetUsers(EmailSecurityUserRole.Mailbox, null, [account.Name]);

        if (users != null && users.Length != 0)
        {
            account.Security = true;
        }
    }

    /// <summary>
    /// Adds or removes the Exchange Online mailbox address on the service. It returns 0 on success
    /// or when the package lacks the group, and -4002 when the mailbox quota is reached.
    /// </summary>
    public int UpdateMailbox(int packageId, ExchangeOnlineAccount account, bool security)
    {
        var packageContext = _packageController.Value.GetPackageContext(packageId, false);

        if (!packageContext.Groups.ContainsKey("EmailSecurity"))
        {
            return 0;
        }

        var serviceId = GetServiceId(packageId);
        var server = GetServer(serviceId);

        if (security)
        {
            var emailsQuota = packageContext.Quotas["EmailSecurity.Emails"].QuotaAllocatedValue;
            // The used count covers every protected mailbox in the package's organizations and is
            // not reduced by this account. If the count fails it comes back as int.MaxValue, which
            // makes any non-negative quota return -4002.
            var emailsUsedValue = GetEmailSecurityQuotaUsedValue(server, packageId);

            if (emailsQuota >= 0 && emailsUsedValue >= emailsQuota)
            {
                return -4002;
            }

            // The address is split at '@' into local part and domain. An address without '@' makes
            // emailParts[1] throw IndexOutOfRangeException.
            var emailParts = account.PrimaryEmailAddress.Split('@');
            var result = server.AddEmail(emailParts[0], emailParts[1]);

            // Status 0 and NotAdded both count as success, so enabling an already protected
            // address is harmless.
            if (result.Status != 0 && result.Status != EmailSecurityStatus.NotAdded)
            {
                throw new Exception(result.Result);
            }
        }
        else
        {
            server.DeleteEmail(account.PrimaryEmailAddress);
        }

        return 0;
    }

    /// <summary>
    /// Same flow as the Exchange Online overload, for on-premises Exchange accounts.
    /// </summary>
    public int UpdateMailbox(int packageId, ExchangeAccount account, bool security)
    {
        var packageContext = _packageController.Value.GetPackageContext(packageId, false);

        if (!packageContext.Groups.ContainsKey("EmailSecurity"))
        {
            return 0;
        }

        var serviceId = GetServiceId(packageId);
        var server = GetServer(serviceId);

        if (security)
        {
            var emailsQuota = packageContext.Quotas["EmailSecurity.Emails"].QuotaAllocatedValue;
            var emailsUsedValue = GetEmailSecurityQuotaUsedValue(server, packageId);

            if (emailsQuota >= 0 && emailsUsedValue >= emailsQuota)
            {
                return -4002;
            }

            var emailParts = account.PrimaryEmailAddress.Split('@');
            var result = server.AddEmail(emailParts[0], emailParts[1]);

            if (result.Status != 0 && result.Status != EmailSecurityStatus.NotAdded)
            {
                throw new Exception(result.Result);
            }
        }
        else
        {
            server.DeleteEmail(account.PrimaryEmailAddress);
        }

        return 0;
    }

    /// <summary>
    /// The on/off flag comes from account.Security. The quota count here covers the package's plain
    /// mail accounts, not Exchange mailboxes.
    /// </summary>
    public int UpdateMailbox(int packageId, MailAccount account)
    {
        var packageContext = _packageController.Value.GetPackageContext(packageId, false);

        if (!packageContext.Groups.ContainsKey("EmailSecurity"))
        {
            return 0;
        }

        var serviceId = GetServiceId(packageId);
        var server = GetServer(serviceId);

        if (account.Security)
        {
            var emailsQuota = packageContext.Quotas["EmailSecurity.Emails"].QuotaAllocatedValue;

            var emailsUsedValue = 0;

            var mailAccounts = _mailServerController.Value.GetMailAccounts(packageId, false);

            if (mailAccounts != null)
            {
                // Every other mail account in the package is looked up on the service, leaving out
                // this one. So re-enabling an already protected account is not counted against the
                // quota.
                var emailSecurityUsers = server.GetUsers(EmailSecurityUserRole.Mailbox, null, mailAccounts?.Select(m => m.Name).Where(m => string.Compare(m, account.Name, true) != 0).ToArray());

                if (emailSecurityUsers != null)
                {
                    emailsUsedValue = emailSecurityUsers.Length;
                }
            }

            if (emailsQuota >= 0 && emailsUsedValue >= emailsQuota)
            {
                return -4002;
            }

            var emailParts = account.Name.Split('@');
            var result = server.AddEmail(emailParts[0], emailParts[1]);

            if (result.Status != 0 && result.Status != EmailSecurityStatus.NotAdded)
            {
                throw new Exception(result.Result);
            }
        }
        else
        {
            server.DeleteEmail(account.Name);
        }

        return 0;
    }

    /// <summary>
    /// Removes the mailbox address from the service. It does nothing when the package has no
    /// service, and does not check the EmailSecurity group.
    /// </summary>
    public void DeleteMailbox(int packageId, ExchangeAccount account)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);
        server.DeleteEmail(account.PrimaryEmailAddress);
    }

    /// <summary>
    /// Same as above, with the address passed directly.
    /// </summary>
    public void DeleteMailbox(int packageId, string account)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);
        server.DeleteEmail(account);
    }

    /// <summary>
    /// Marks each Exchange mailbox on the page with its protection and journal state. The journal
    /// lookup is one remote call per item, and it also rewrites that account's journal flag in the
    /// database.
    /// </summary>
    public void GetMailboxesInfo(int itemId, int packageId, ExchangeAccountsPaged result)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);

        var names = new List<string>();

        foreach (var account in result.PageItems)
        {
            names.Add(account.PrimaryEmailAddress);
        }

        // One batched Mailbox-role lookup covers the whole page.
        var users = server.GetUsers(EmailSecurityUserRole.Mailbox, null, names.ToArray());

        if (users != null)
        {
            foreach (var item in result.PageItems)
            {
                item.Security = users.Any(a => string.Compare(a.username, item.PrimaryEmailAddress, true) == 0);
                item.DailyJournalEmailEnabled = IsDailyJournalEmailEnabled(server, itemId, packageId, item.PrimaryEmailAddress);

            }
        }
    }

    /// <summary>
    /// Exchange Online counterpart of GetMailboxesInfo. A null page is allowed and ignored, but
    /// only after the service check.
    /// </summary>
    public void GetExchangeOnlineMailboxesInfo(int itemId, int packageId, ExchangeOnlineMailboxesPaged result)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        if (result == null)
        {
            return;
        }

        var server = GetServer(serviceId);

        var names = result.Items.Select(x => x.PrimaryEmailAddress).ToArray();

        var users = server.GetUsers(EmailSecurityUserRole.Mailbox, null, names)?.ToList();

        if (users != null)
        {
            foreach (var item in result.Items)
            {
                // The match is case-insensitive in the current culture, unlike the culture-free
                // overload used for on-premises rows.
                item.EmailSecurityEnabled = users.Exists(a => string.Compare(a.username, item.PrimaryEmailAddress, true, CultureInfo.CurrentCulture) == 0);
                item.DailyJournalEmailEnabled = IsDailyJournalEmailEnabled(server, itemId, packageId, item.PrimaryEmailAddress);
            }
        }
    }

    /// <summary>
    /// An address belongs to the organization either through an Exchange account found by email
    /// address and confirmed under itemId, or through a matching user principal name within itemId.
    /// A non-positive itemId or a blank address gives false straight away.
    /// </summary>
    private bool MailboxBelongsToOrganization(int itemId, string emailAddress)
    {
        if (itemId <= 0 || string.IsNullOrWhiteSpace(emailAddress))
        {
            return false;
        }

        var accountId = _dataProvider.GetExchangeAccountIdByEmailAddress(emailAddress);
        if (accountId > 0 && _organizationController.Value.GetAccount(itemId, accountId, false) != null)
        {
            return true;
        }

        // The reader is disposed at the end of the method. Read() is true when at least one
        // matching row exists.
        using var accounts = _dataProvider.GetExchangeAccountByUserPrincipalName(emailAddress, itemId);
        return accounts.Read();
    }

    public bool MailboxEmailSecurityEnabled(int itemId, int packageId, string emailAddress)
    {
        // The mailbox must belong to the organization.
        if (!MailboxBelongsToOrganization(itemId, emailAddress))
        {
            return false;
        }

        // The service is only consulted after ownership is confirmed.
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return false;
        }

        var server = GetServer(serviceId);
        var users = server.GetUsers(EmailSecurityUserRole.Mailbox, null, [emailAddress])?.ToList();
        // This requires an exact case-insensitive username match, not just a non-empty result.
        return users != null && users.Exists(a => string.Compare(a.username, emailAddress, true, CultureInfo.CurrentCulture) == 0);
    }

    public bool MailboxDailyJournalEmailEnabled(int itemId, int packageId, string emailAddress)
    {
        // Same guard as MailboxEmailSecurityEnabled.
        if (!MailboxBelongsToOrganization(itemId, emailAddress))
        {
            return false;
        }

        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return false;
        }

        var server = GetServer(serviceId);
        // This goes to the service, and through GetRecipientProtectionReport it also refreshes the
        // stored journal flag.
        return IsDailyJournalEmailEnabled(server, itemId, packageId, emailAddress);
    }

    /// <summary>
    /// Builds one row per dictionary entry (account id to address) with protection state from the
    /// service and journal state from the database only. An empty list is returned when the package
    /// has no service.
    /// </summary>
    public List<EmailSecurityMailboxData> GetMailboxesInfoReport(int itemId, int packageId,
        Dictionary<int, string> primaryEmailAddresses)
    {
        var result = new List<EmailSecurityMailboxData>();

        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return result;
        }

        var server = GetServer(serviceId);

        // Journal flags are read once for the whole organization, and each row below is matched by
        // AccountID.
        var accountsJournalEmailEnabled = _dataProvider.GetExchangeAccountDailyJournalEmailEnabled(itemId);

        // Addresses are sent in batches of 50. For example, 120 entries give batches starting at
        // 0, 50 and 100, of sizes 50, 50 and 20. A failing batch is logged and skipped, and later
        // batches still run.
        for (var i = 0; i < primaryEmailAddresses.Count; i += 50)
        {
            try
            {
                var configurations = primaryEmailAddresses
                    .Skip(i)
                    .Take(50);

                // Blank addresses are left out of the request. They still produce rows below, with
                // EmailSecurityEnabled false.
                var users = server.GetUsers(
                    EmailSecurityUserRole.Mailbox,
                    null,
                    configurations.Where(x => !string.IsNullOrWhiteSpace(x.Value)).Select(x => x.Value).ToArray());

                // A null reply is replaced with an empty array, so every address in the batch
                // still gets a row marked unprotected.
                users ??= new EmailSecurityUser[0];

                foreach (var configuration in configurations)
                {
                    // Each row is built in its own try, so one bad entry is logged without
                    // dropping the rest of the batch.
                    try
                    {
                        var accountJournalEmailEnabled = accountsJournalEmailEnabled
                            .FirstOrDefault(x => x.AccountID == configuration.Key);

                        result.Add(new()
                        {
                            AccountId = configuration.Key,
                            PrimaryEmailAddress = configuration.Value,
                            EmailSecurityEnabled = !string.IsNullOrWhiteSpace(configuration.Value) && users.Any(a => string.Compare(a.username, configuration.Value, true) == 0),
                            DailyJournalEmailEnabled = accountJournalEmailEnabled != null,
                        });
                    }
                    catch (Exception e)
                    {
                        _taskManager.WriteError(e);
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e);
            }
        }

        return result;
    }

    /// <summary>
    /// Marks each row of a mail account table by its ItemName column. Unlike GetDomainsInfo, it
    /// adds the Security column only when missing, so it can run on the same table more than once.
    /// </summary>
    public void GetMailboxesInfo(int packageId, DataTable t)
    {
        if (t.Columns["Security"] == null)
        {
            t.Columns.Add("Security", typeof(bool));
        }

        foreach (DataRow dataRow in t.Rows)
        {
            dataRow["Security"] = false;
        }

        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);

        var names = new List<string>();

        foreach (DataRow dataRow in t.Rows)
        {
            names.Add(dataRow["ItemName"].ToString());
        }

        // The table's ItemName values are used as Mailbox-role usernames.
        var users = server.GetUsers(EmailSecurityUserRole.Mailbox, null, names.ToArray());

        if (users != null)
        {
            foreach (DataRow dataRow in t.Rows)
            {
                dataRow["Security"] =
                    users.Any(d => string.Compare(d.username, dataRow["ItemName"].ToString(), true) == 0);
            }
        }
    }

    /// <summary>
    /// Returns a login ticket from the service for a package's domain or email address. It returns
    /// null for demo accounts, non-positive package ids, a domain from another package, an address
    /// whose domain is not in the package, or a package without the service.
    /// </summary>
    public EmailSecurityResult GetAuthticket(int packageId, EmailSecurityUserRole role, string id)
    {
        if (_securityContext.CheckAccount(DemandAccount.NotDemo) < 0)
        {
            return null;
        }

        if (packageId <= 0)
        {
            return null;
        }

        string username = null;

        if (role == EmailSecurityUserRole.Domain)
        {
            // For the Domain role, id is a numeric domain id. A non-numeric id parses to 0.
            var domain = _serverController.Value.GetDomain(EsCodeCommonUtils.ParseInt(id, 0), false);
            if (domain == null)
            {
                return null;
            }

            // Ownership check: the domain must belong to the requested package.
            if (packageId != domain.PackageId)
            {
                return null;
            }

            username = domain.DomainName;
        }

        if (role == EmailSecurityUserRole.Email)
        {
            // For the Email role, id is a full address whose domain part must be one of the
            // package's domains.
            if (!EmailDomainBelongsToPackage(packageId, id))
            {
                return null;
            }

            username = id;
        }

        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return null;
        }

        var server = GetServer(serviceId);
        return server.GetAuthticket(username);
    }

    /// <summary>
    /// Requires exactly one '@' with non-blank parts on both sides. For example, "a@b@c" splits
    /// into three parts and gives false. The domain part is then matched case-insensitively against
    /// the package's domain names.
    /// </summary>
    private bool EmailDomainBelongsToPackage(int packageId, string emailAddress)
    {
        var parts = emailAddress?.Split('@');
        if (parts == null || parts.Length != 2 || string.IsNullOrWhiteSpace(parts[0]) || string.IsNullOrWhiteSpace(parts[1]))
        {
            return false;
        }

        var domains = _serverController.Value.GetDomains(packageId);
        return domains != null
               && domains.Any(d => string.Equals(d.DomainName, parts[1], StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Moves protection and the journal report from an old primary address to a new one. The order
    /// is: remove the old address, disable its report, remove the server aliases that pointed to
    /// it, then add the new address and enable its report with the old frequency. Errors are
    /// logged, not thrown.
    /// </summary>
    public void SyncEmailSecuritySettingsPrimaryEmailChanged(int packageId, int itemId, string oldPrimaryEmail,
        string newPrimaryEmail)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        try
        {
            // Addresses that differ only in letter case are treated as the same and left alone.
            if (string.Equals(oldPrimaryEmail, newPrimaryEmail, StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            var server = GetServer(serviceId);

            var oldParts = oldPrimaryEmail.Split('@');
            var oldLocalPart = oldParts[0];
            var oldDomain = oldParts[1];

            var newParts = newPrimaryEmail.Split('@');
            var newLocalPart = newParts[0];
            var newDomain = newParts[1];

            // Both states are read from the old address before anything is removed, because the
            // removals below would change what these lookups return.
            var emailSecurityEnabled = IsEmailSecurityEnabled(packageId, oldPrimaryEmail);

            if (emailSecurityEnabled)
            {
                server.DeleteEmail(oldPrimaryEmail);
            }

            // This lookup also writes the old address's journal flag to the database.
            var recipientProtectionReport = GetRecipientProtectionReport(itemId, packageId, oldPrimaryEmail);

            var recipientProtectionReportEnabled = recipientProtectionReport?.IsEnabled ?? false;

            if (recipientProtectionReportEnabled)
            {
                server.DisableRecipientProtectionReport(oldDomain, oldLocalPart);
            }

            // When neither feature was on, nothing on the service refers to the old address, so
            // the alias cleanup and re-add are skipped.
            if (!emailSecurityEnabled && !recipientProtectionReportEnabled)
            {
                return;
            }

            // Only the aliases whose target is the old primary address are collected, and they are
            // listed before the new address is added.
            var primaryEmailAliasesAtServer =
                GetEmailAliases(packageId, oldDomain)
                    .Where(x => string.Equals(oldPrimaryEmail, x.Email, StringComparison.InvariantCultureIgnoreCase))
                    .Select(x => x.Alias)
                    .ToList();

            foreach (var alias in primaryEmailAliasesAtServer)
            {
                try
                {
                    // Only local parts are sent. Each alias is removed in its own try so one
                    // failure does not stop the others.
                    RemoveEmailAlias(packageId, oldDomain, oldLocalPart, alias.Split('@')[0]);
                }
                catch (Exception e)
                {
                    _taskManager.WriteError(e, $"Error on removing alias:'{alias}' of primary email '{oldPrimaryEmail}'.");
                }
            }

            if (emailSecurityEnabled)
            {
                server.AddEmail(newLocalPart, newDomain);
            }

            if (recipientProtectionReportEnabled)
            {
                // The new report reuses the frequency of the old one.
                server.EnableDailyRecipientProtectionReportWithServiceSettings(newDomain, newLocalPart, newPrimaryEmail, recipientProtectionReport.Frequency);
            }
        }
        catch (Exception e)
        {
            _taskManager.WriteError(e, "Error on sync email security settings primary email changed.");
        }
    }

    /// <summary>
    /// Tests a connection to the service with the given settings. With useExistingPassword the
    /// stored password is reused, but only if schema, url and user all match the stored values.
    /// </summary>
    public bool TestConnection(int serviceId, string schema, string url, string user, string password, bool useExistingPassword = false)
    {
        if (useExistingPassword)
        {
            var stored = _serverController.Value.GetServiceSettingsNoOverlay(serviceId);

            // The comparison is case-insensitive, and a missing stored value or a null argument
            // both count as empty.
            bool Same(string key, string value) =>
                string.Equals(stored?[key] ?? string.Empty, value ?? string.Empty, StringComparison.OrdinalIgnoreCase);

            // If any of the three differs, the test runs with an empty password, so a stored
            // password is never sent to a changed target. For example, a url differing only in
            // letter case still reuses it.
            password = Same("schema", schema) && Same("url", url) && Same("user", user)
                ? stored?["password"] ?? string.Empty
                : string.Empty;
        }

        var server = GetServer(serviceId);
        return server.TestConnection(schema, url, user, password);
    }

    /// <summary>
    /// A new proxy is created and configured for the service on every call, so no proxy state is
    /// shared between calls.
    /// </summary>
    public EmailSecurityProxy GetServer(int serviceId)
    {
        var proxy = new EmailSecurityProxy();

        ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId);

        // Settings are copied into a new array and assigned back, so the proxy holds its own array
        // rather than the one set by ServiceProviderHelper.Init.
        var newSettings = new List<string>(proxy.Settings);

        proxy.Settings = newSettings.ToArray();

        return proxy;
    }

    /// <summary>
    /// Returns 0 when the package has no EmailSecurity service.
    /// </summary>
    private int GetServiceId(int packageId)
    {
        return _packageController.Value.GetPackageServiceId(packageId, "EmailSecurity");
    }

    /// <summary>
    /// The only sign of a disabled or missing EmailSecurity group is a service id of 0.
    /// </summary>
    private bool ResourceGroupDisabled(int serviceId)
    {
        return serviceId == 0;
    }

    /// <summary>
    /// True when three things hold together: the submitted route points to a different smart host
    /// or username than the stored one (compared case-insensitively), the stored route has a
    /// password, and the submission asks to keep the stored password.
    /// </summary>
    internal static bool KeepsThePasswordOfAnotherSmartHost(EmailSecurityRoute route, EmailSecurityRoute dbRoute)
    {
        // The secret belongs to the stored route. Keeping it would authenticate the
        // submitter against another submission service, so the edit is refused.
        return !(string.Equals(route.Route, dbRoute.Route, StringComparison.OrdinalIgnoreCase)
                 && string.Equals(route.AuthUsername, dbRoute.AuthUsername, StringComparison.OrdinalIgnoreCase))
                && !string.IsNullOrEmpty(dbRoute.AuthPassword)
                && SecretFields.Keeps(route, nameof(EmailSecurityRoute.AuthPassword));
    }

    /// <summary>
    /// Creates a route when ID is 0, otherwise updates the stored one. It returns -107 when a
    /// non-administrator touches a system-level route (UserId 0) and -3951 when an edit would carry
    /// the stored password to another host or user. Otherwise it returns the data provider's
    /// result.
    /// </summary>
    public int SetEmailSecurityRoute(EmailSecurityRoute route)
    {
        if (route.ID == 0)
        {
            if (route.UserId == 0 && !_securityContext.User.IsInRole("Administrator"))
            {
                return -107;
            }

            // Create seeds from nothing, so a leftover placeholder can never be stored.
            SecretFields.KeepExisting(route, default(EmailSecurityRoute));
            return _dataProvider.AddEmailSecurityRoute(route);
        }

        var dbRoute = GetEmailSecurityRoute(route.ID);

        if (dbRoute.UserId == 0 && !_securityContext.User.IsInRole("Administrator"))
        {
            return -107;
        }

        // Computed once before the check so the KeepExisting call below uses the same answer.
        var sameTarget = string.Equals(route.Route, dbRoute.Route, StringComparison.OrdinalIgnoreCase)
                         && string.Equals(route.AuthUsername, dbRoute.AuthUsername, StringComparison.OrdinalIgnoreCase);

        if (KeepsThePasswordOfAnotherSmartHost(route, dbRoute))
        {
            return -3951;
        }

        // KeepExisting gets the stored route only when host and username are unchanged. Otherwise
        // it gets null.
        SecretFields.KeepExisting(route, () => sameTarget ? dbRoute : null);
        return _dataProvider.UpdateEmailSecurityRoute(route);
    }

    /// <summary>
    /// Reports whether a route is still in use. It returns OK when unused or when another route has
    /// the same destinations. It returns NotAdded with a comma-separated list of affected domains
    /// when in use, and Error with the exception text on any failure.
    /// </summary>
    public EmailSecurityResult CheckUseEmailSecurityRoute(int id)
    {
        try
        {
            var route = GetEmailSecurityRouteInternal(id);

            var affectedDomains = new List<string>();

            // Routes with UserId above 1 are treated as user routes. UserId 0 or 1 goes to the
            // system-wide scan in the else branch.
            if (route.UserId > 1)
            {
                var routePackageId = route.UserId;
                // The route's UserId is passed to GetPackages, and each resulting package is
                // inspected.
                var routePackages = _packageController.Value.GetPackages(routePackageId);

                var inUseByAnotherRoute = false;

                // Packages without the service are skipped. The loop stops at the first package
                // where no other route has the same destinations. So inUseByAnotherRoute ends true
                // only when every inspected package has such a route, and false when none was
                // inspected.
                foreach (var package in routePackages)
                {
                    if (GetServiceId(package.PackageId) <= 0)
                    {
                        continue;
                    }

                    inUseByAnotherRoute = GetEmailSecurityRoutesByPackageId(package.PackageId).Any(r => route.ID != r.ID && r.CompareDestinations(route.Destinations));

                    if (!inUseByAnotherRoute)
                    {
                        break;
                    }
                }

                if (inUseByAnotherRoute)
                {
                    return new EmailSecurityResult(EmailSecurityStatus.OK);
                }

                foreach (var package in routePackages)
                {
                    var serviceId = GetServiceId(package.PackageId);

                    if (serviceId == 0)
                    {
                        continue;
                    }

                    var server = GetServer(serviceId);

                    var domainsPackage = _serverController.Value.GetDomains(package.PackageId);

                    if (domainsPackage == null)
                    {
                        continue;
                    }

                    // Domains that store this route id count as affected even if the service no
                    // longer routes them through it.
                    foreach (var domain in domainsPackage
                                 .Where(d => d.EmailSecurityRouteId == id)
                                 .Select(d => d.DomainName))
                    {
                        affectedDomains.Add(domain);
                    }

                    // Every domain of the package that exists on the service is checked for
                    // destinations equal to the route's. A domain may appear twice in the list,
                    // once from its stored id and once from this check.
                    var users = server.GetUsers(EmailSecurityUserRole.Domain, null,
                        domainsPackage.Select(d => d.DomainName).ToArray());

                    if (users == null)
                    {
                        continue;
                    }

                    foreach (var user in users)
                    {
                        var destinations = server.GetDomainDestinations(user.username);

                        if (route.CompareDestinations(destinations))
                        {
                            affectedDomains.Add(user.username);
                        }
                    }
                }
            }
            else
            {
                // System routes: if another system-level route has the same destinations, this one
                // is not needed.
                var system_routes = GetEmailSecurityRoutes(0, true);

                if (system_routes.Any(r => route.ID != r.ID && r.CompareDestinations(route.Destinations)))
                {
                    return new EmailSecurityResult(EmailSecurityStatus.OK);
                }

                var servers = _serverController.Value.GetServers();

                // Virtual servers are skipped. Every EmailSecurity service on a real server is
                // asked for all its domains, using a null filter, and each domain's destinations
                // are compared with the route's.
                foreach (var server in servers)
                {
                    if (server.VirtualServer)
                    {
                        continue;
                    }

                    var services =
                        _serverController.Value.GetServicesByServerIdGroupName(server.ServerId, "EmailSecurity");

                    foreach (var service in services)
                    {
                        var serviceId = service.ServiceId;

                        var esServer = GetServer(serviceId);

                        var users = esServer.GetUsers(EmailSecurityUserRole.Domain, null, null);

                        if (users == null)
                        {
                            continue;
                        }

                        foreach (var user in users)
                        {
                            var destinations = esServer.GetDomainDestinations(user.username);

                            if (route.CompareDestinations(destinations))
                            {
                                affectedDomains.Add(user.username);
                            }
                        }
                    }
                }

                // Domains of package 1 that store this route id are also counted.
                var domainsSystem = _serverController.Value.GetDomains(1);

                if (domainsSystem != null)
                {
                    affectedDomains.AddRange(domainsSystem
                        .Where(d => d.EmailSecurityRouteId == id)
                        .Select(d => d.DomainName));
                }
            }

            if (!affectedDomains.Any())
            {
                return new EmailSecurityResult(EmailSecurityStatus.OK);
            }

            return new EmailSecurityResult(EmailSecurityStatus.NotAdded, string.Join(", ", affectedDomains.ToArray()));
        }
        catch (Exception ex)
        {
            using (_taskManager.StartTask("EmailSecurity", "CheckUseEmailSecurityRoute"))
            {
                _taskManager.WriteError(ex);

                return new EmailSecurityResult
                {
                    Result = ex.ToString(),
                    Status = EmailSecurityStatus.Error,
                };
            }
        }
    }

    /// <summary>
    /// Throws for a system-level route when the caller is not an administrator. Otherwise it
    /// deletes the route only when CheckUseEmailSecurityRoute reports OK, and returns that check's
    /// result unchanged when the route is in use or the check failed.
    /// </summary>
    public EmailSecurityResult DeleteEmailSecurityRoute(int id)
    {
        var route = GetEmailSecurityRoute(id);

        if (route.UserId == 0 && !_securityContext.User.IsInRole("Administrator"))
        {
            throw new Exception("You can't edit System Level route");
        }

        var checkUsingResult = CheckUseEmailSecurityRoute(id);
        if (checkUsingResult.Status != EmailSecurityStatus.OK)
        {
            return checkUsingResult;
        }

        _dataProvider.DeleteEmailSecurityRoute(id);

        return new EmailSecurityResult(EmailSecurityStatus.OK);
    }

    /// <summary>
    /// No security check here. It returns null for non-positive ids.
    /// </summary>
    public EmailSecurityRoute GetEmailSecurityRouteInternal(int id)
    {
        if (id <= 0)
        {
            return null;
        }

        return ObjectUtils.FillObjectFromDataReader<EmailSecurityRoute>(_dataProvider.GetEmailSecurityRoute(id));
    }

    /// <summary>
    /// Reading route 0 also requires a system administrator. Demo accounts get null.
    /// </summary>
    public EmailSecurityRoute GetEmailSecurityRoute(int id)
    {
        var demand = DemandAccount.NotDemo;
        if (id == 0)
        {
            demand |= DemandAccount.SysAdmins;
        }

        if (_securityContext.CheckAccount(demand) < 0)
        {
            return null;
        }

        return GetEmailSecurityRouteInternal(id);
    }

    /// <summary>
    /// UserID 0 lists system routes and requires a system administrator. For any other user,
    /// system-level routes are never included, whatever the caller passed.
    /// </summary>
    public List<EmailSecurityRoute> GetEmailSecurityRoutes(int UserID, bool includeSystemLevel)
    {
        var demand = DemandAccount.NotDemo;

        if (UserID == 0)
        {
            demand |= DemandAccount.SysAdmins;
        }

        if (_securityContext.CheckAccount(demand) < 0)
        {
            return null;
        }

        if (UserID != 0)
        {
            includeSystemLevel = false;
        }

        return ObjectUtils.CreateListFromDataReader<EmailSecurityRoute>(
            _dataProvider.GetEmailSecurityRoutes(UserID, includeSystemLevel));
    }

    /// <summary>
    /// Unchecked version for internal lookups. It passes includeSystemLevel through as given.
    /// </summary>
    private List<EmailSecurityRoute> GetEmailSecurityRoutesInternal(int userId, bool includeSystemLevel)
    {
        return ObjectUtils.CreateListFromDataReader<EmailSecurityRoute>(
            _dataProvider.GetEmailSecurityRoutes(userId, includeSystemLevel));
    }

    /// <summary>
    /// Reads the route bound to an Exchange or Mail service through its settings. The
    /// "EmailSecurity" flag must parse as true and "EmailSecurityRoutes" must hold a positive route
    /// id, otherwise it returns null.
    /// </summary>
    private EmailSecurityRoute GetEmailSecurityRouteByServiceId(int serviceId)
    {
        if (serviceId == 0)
        {
            return null;
        }

        var dictionary = _serverController.Value.GetServiceSettings(serviceId);
        if (dictionary == null)
        {
            return null;
        }

        var emailSecurity = EsCodeCommonUtils.ParseBool(dictionary["EmailSecurity"], false);
        if (!emailSecurity)
        {
            return null;
        }

        var routeId = EsCodeCommonUtils.ParseInt(dictionary["EmailSecurityRoutes"], 0);

        // No route bound to the service.
        if (routeId <= 0)
        {
            return null;
        }

        return GetEmailSecurityRouteInternal(routeId);
    }

    /// <summary>
    /// Collects the routes a package may use, in this order: the route bound to its Exchange
    /// service, then the one bound to its Mail service, then, when allowed, the owner's own routes
    /// together with system-level ones. It returns null for non-positive ids or demo accounts.
    /// </summary>
    public List<EmailSecurityRoute> GetEmailSecurityRoutesByPackageId(int packageId)
    {
        if (packageId <= 0)
        {
            return null;
        }

        if (_securityContext.CheckAccount(DemandAccount.NotDemo) < 0)
        {
            return null;
        }

        var result = new List<EmailSecurityRoute>();
        var exchangeServiceId =
            _packageController.Value.GetPackageServiceId(packageId, "Exchange");
        var mailServiceId =
            _packageController.Value.GetPackageServiceId(packageId, "Mail");

        var outboundGuideline = GetEmailSecurityRouteByServiceId(exchangeServiceId);
        var inboundGuideline = GetEmailSecurityRouteByServiceId(mailServiceId);

        if (outboundGuideline != null)
        {
            result.Add(outboundGuideline);
        }

        if (inboundGuideline != null)
        {
            result.Add(inboundGuideline);
        }

        var packageContext = _packageController.Value.GetPackageContext(packageId, false);

        // Convert.ToBoolean treats a null quota value as false and any non-zero value as true.
        var inboundCustomerRoutesAllowed = Convert.ToBoolean(packageContext.Quotas["EmailSecurity.InboundCustomerRoutesAllowed"]?.QuotaAllocatedValue);

        // Owner routes are added when inbound customer routes are allowed or the sender-based
        // routing quota is non-zero.
        if (inboundCustomerRoutesAllowed || packageContext.Quotas["Exchange2013.SenderBasedRoutingDomains"]?.QuotaAllocatedValue != 0)
        {
            var package = _packageController.Value.GetPackage(packageId);
            var routes = GetEmailSecurityRoutesInternal(package.UserId, true);

            if (routes != null)
            {
                result.AddRange(routes);
            }
        }

        return result;
    }

    /// <summary>
    /// Turns on the mailbox's daily journal report on the service and records it in the database.
    /// It returns 0 on success or when the package has no service or group, -4004 when the journal
    /// quota is reached, and -4007 when the service lacks journal licences. Other statuses throw.
    /// </summary>
    public int EnableDailyJournalEmail(int itemId, int packageId, string mailboxEmailAddress, EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
    {
        var serviceId = GetServiceId(packageId);

        _taskManager.Write($"ServiceId: {serviceId}");

        if (ResourceGroupDisabled(serviceId))
        {
            _taskManager.Write("ResourceGroup Disabled");
            return 0;
        }

        var server = GetServer(serviceId);

        var packageContext = _packageController.Value.GetPackageContext(packageId, false);

        if (!packageContext.Groups.ContainsKey("EmailSecurity"))
        {
            _taskManager.Write("Email security group doesn't exist");
            return 0;
        }

        var dailyJournalEmailsQuota = packageContext.Quotas["EmailSecurity.DailyJournalEmails"].QuotaAllocatedValue;
        // The address being enabled is excluded from the count, so re-enabling it does not count
        // against itself. For example, a quota of 2 with two other enabled accounts returns -4004.
        var dailyJournalEmailsUsageValue = GetDailyJournalEmailQuotaUsedValue(packageId, mailboxEmailAddress);

        _taskManager.Write($"QuotaLimit: {dailyJournalEmailsQuota}, QuotaUsage: {dailyJournalEmailsUsageValue}");

        if (dailyJournalEmailsQuota >= 0 && dailyJournalEmailsUsageValue >= dailyJournalEmailsQuota)
        {
            return -4004;
        }

        _taskManager.Write($"Address: {mailboxEmailAddress}");

        // The address must contain '@'. The part after it is passed to the proxy as the domain.
        var localPart = mailboxEmailAddress.Split('@')[0];
        var serverName = mailboxEmailAddress.Split('@')[1];

        var result = server.EnableDailyRecipientProtectionReportWithServiceSettings(serverName, localPart, mailboxEmailAddress, frequency);

        if (result.Status == EmailSecurityStatus.NotEnoughJournalRecipientLicense)
        {
            return -4007;
        }

        // NotChanged counts as success, so enabling an already enabled report still records true.
        if (result.Status != EmailSecurityStatus.OK && result.Status != EmailSecurityStatus.NotChanged)
        {
            throw new Exception(result.Result);
        }

        _dataProvider.UpdateExchangeAccountDailyJournalEmailEnabled(itemId, mailboxEmailAddress, true);

        return 0;
    }

    /// <summary>
    /// Disables the report and records false in the database. Unlike enabling, it checks no group
    /// or quota and returns 0 when the package has no service.
    /// </summary>
    public int DisableDailyJournalEmail(int itemId, int packageId, string mailboxEmailAddress)
    {
        var serviceId = GetServiceId(packageId);

        if (ResourceGroupDisabled(serviceId))
        {
            return 0;
        }

        var server = GetServer(serviceId);
        var localPart = mailboxEmailAddress.Split('@')[0];
        var serverName = mailboxEmailAddress.Split('@')[1];

        var result = server.DisableRecipientProtectionReport(serverName, localPart);

        if (result.Status == EmailSecurityStatus.NotEnoughJournalRecipientLicense)
        {
            return -4007;
        }

        if (result.Status != EmailSecurityStatus.OK && result.Status != EmailSecurityStatus.NotChanged)
        {
            throw new Exception(result.Result);
        }

        _dataProvider.UpdateExchangeAccountDailyJournalEmailEnabled(itemId, mailboxEmailAddress, false);

        return 0;
    }

    /// <summary>
    /// Public entry point. It returns null when the package has no service, and otherwise reads the
    /// report, which also refreshes the stored flag.
    /// </summary>
    public EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, int packageId, string mailboxEmailAddress)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return null;
        }

        var server = GetServer(serviceId);

        return GetRecipientProtectionReport(server, itemId, packageId, mailboxEmailAddress);
    }

    public bool IsDailyJournalEmailEnabled(int itemId, int packageId, string mailboxEmailAddress)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return false;
        }

        var server = GetServer(serviceId);

        return IsDailyJournalEmailEnabled(server, itemId, packageId, mailboxEmailAddress);
    }

    /// <summary>
    /// Every read writes the enabled state back to the database, so even pure lookups change stored
    /// data. A null report is stored as false.
    /// </summary>
    private EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(EmailSecurityProxy server, int itemId, int packageId, string mailboxEmailAddress)
    {
        var enabled = false;
        var localPart = mailboxEmailAddress.Split('@')[0];
        var serverName = mailboxEmailAddress.Split('@')[1];

        var recipientProtectionReport = server.GetRecipientProtectionReport(serverName, localPart);

        if (recipientProtectionReport != null)
        {
            enabled = recipientProtectionReport.IsEnabled;
        }

        _dataProvider.UpdateExchangeAccountDailyJournalEmailEnabled(itemId, mailboxEmailAddress, enabled);

        return recipientProtectionReport;
    }

    /// <summary>
    /// A null report counts as disabled.
    /// </summary>
    private bool IsDailyJournalEmailEnabled(EmailSecurityProxy server, int itemId, int packageId, string mailboxEmailAddress)
    {
        var recipientProtectionReport = GetRecipientProtectionReport(server, itemId, packageId, mailboxEmailAddress);

        if (recipientProtectionReport == null)
        {
            return false;
        }

        return recipientProtectionReport.IsEnabled;
    }

    /// <summary>
    /// Answers from the database only, with no service call. Addresses are compared after
    /// upper-casing both sides, and rows with an empty address are ignored.
    /// </summary>
    public bool IsDailyJournalEmailEnabledDbCheckOnly(int itemId, string mailboxEmailAddress)
    {
        var accountJournalEmailEnabled = _dataProvider.GetExchangeAccountDailyJournalEmailEnabled(itemId);

        return accountJournalEmailEnabled.Any(x =>
            !string.IsNullOrEmpty(x.PrimaryEmailAddress) &&
            x.PrimaryEmailAddress.ToUpper() == mailboxEmailAddress.ToUpper());
    }

    /// <summary>
    /// The setting must parse as a boolean "true". Any other value, or an unparsable one, gives
    /// false. Note that the indexer is read without a key check.
    /// </summary>
    public bool IsDailyJournalEmailsSettingsEnabled(int packageId)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return false;
        }

        var dictionary = _serverController.Value.GetServiceSettings(serviceId);

        return Boolean.TryParse(dictionary["enabledailyjournalemails"], out var result) && result;
    }

    /// <summary>
    /// Daily is returned when the package has no service, or the setting is missing or not an
    /// integer. Any other integer is cast to the enum without checking that it names a defined
    /// value.
    /// </summary>
    public EmailSecurityRecipientProtectionReportFrequencyEnum GetDailyJournalEmailsSettingsFrequency(int packageId)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return EmailSecurityRecipientProtectionReportFrequencyEnum.Daily;
        }

        var dictionary = _serverController.Value.GetServiceSettings(serviceId);

        if (dictionary.ContainsKey("frequency") && Int32.TryParse(dictionary["frequency"], out var frequency))
        {
            return (EmailSecurityRecipientProtectionReportFrequencyEnum)frequency;
        }

        return EmailSecurityRecipientProtectionReportFrequencyEnum.Daily;
    }

    /// <summary>
    /// Counts the protected mailboxes in a package: primary addresses of on-premises and Exchange
    /// Online mailboxes across all its organizations, sent in one Mailbox-role lookup. On any error
    /// it logs and returns int.MaxValue, so quota checks see the limit as reached.
    /// </summary>
    public int GetEmailSecurityQuotaUsedValue(EmailSecurityProxy server, int packageId)
    {
        using (_taskManager.StartTask("EMAIL_SECURITY", "EMAIL_SECURITY_QUOTA_USED_VALUE", packageId))
        {

            try
            {
                var usedValue = 0;
                var names = new List<string>();

                var organizations = _organizationController.Value.GetOrganizations(packageId, false);

                foreach (var organization in organizations)
                {
                    var mailBoxes = _exchangeServerController.Value.GetExchangeMailboxes(organization.Id);
                    if (mailBoxes != null && mailBoxes.Count > 0)
                    {
                        names.AddRange(mailBoxes.Select(m => m.PrimaryEmailAddress));
                    }

                    var exchangeOnlineMailBoxes = _exchangeOnlineController.Value.GetExchangeOnlineAccounts(organization.Id, "");
                    if (exchangeOnlineMailBoxes != null && exchangeOnlineMailBoxes.Count > 0)
                    {
                        names.AddRange(exchangeOnlineMailBoxes.Select(m => m.PrimaryEmailAddress));
                    }
                }

                if (names.Count > 0)
                {
                    // Distinct uses the default, case-sensitive comparer, so addresses differing
                    // only in case are sent separately.
                    var users = server.GetUsers(EmailSecurityUserRole.Mailbox, null, names.Distinct().ToArray());

                    if (users != null)
                    {
                        usedValue = users.Length;
                    }
                }

                return usedValue;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return int.MaxValue;
            }
        }
    }

    /// <summary>
    /// Returns 0 when the package has no service.
    /// </summary>
    public int GetEmailSecurityQuotaUsedValue(int packageId)
    {
        var serviceId = GetServiceId(packageId);
        if (ResourceGroupDisabled(serviceId))
        {
            return 0;
        }

        var server = GetServer(serviceId);

        return GetEmailSecurityQuotaUsedValue(server, packageId);
    }

    /// <summary>
    /// Adds up the database rows marked journal-enabled across the package's organizations,
    /// skipping the given addresses case-insensitively. A null exclusion list is treated as empty.
    /// Errors return int.MaxValue so quota checks fail closed.
    /// </summary>
    public int GetDailyJournalEmailQuotaUsedValue(int packageId, params string[] excludedPrimaryEmailAddresses)
    {
        using (_taskManager.StartTask("EMAIL_SECURITY", "DAILY_JOURNAL_EMAIL_QUOTA_USED_VALUE", packageId))
        {
            try
            {
                var usedValue = 0;

                var organizations = _organizationController.Value.GetOrganizations(packageId, false);

                foreach (var organization in organizations)
                {
                    usedValue += _dataProvider.GetExchangeAccountDailyJournalEmailEnabled(organization.Id)
                        .Where(o => !(excludedPrimaryEmailAddresses ?? [])
                            .Select(o1 => o1.ToLower())
                            .Contains(o.PrimaryEmailAddress.ToLower()))
                        .Count();
                }

                return usedValue;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex);
                return int.MaxValue;
            }
        }
    }

    /// <summary>
    /// Brings the service in line with a mailbox's alias list, in three steps. First it disables
    /// journaling for removed aliases. Then it syncs the server's alias entries on the primary
    /// address's domain. Then it sets journaling for each alias by domain. Each step logs its own
    /// errors and continues, and only an error outside them is logged and rethrown.
    /// </summary>
    public void SyncEmailSecurityForEmailAlias(int packageId, int itemId, string primaryEmail, List<string> aliases, List<string> aliasToRemove = null)
    {
        try
        {
            var serviceId = GetServiceId(packageId);

            if (ResourceGroupDisabled(serviceId))
            {
                return;
            }

            var server = GetServer(serviceId);

            // The domains of the primary address and of removed aliases count too, so the last
            // alias of a domain is still removed there.
            var domains = aliases.Concat(aliasToRemove ?? new List<string>()).Append(primaryEmail).Select(x => x.Split('@')[1]).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            var accounts = server.GetUsers(EmailSecurityUserRole.Domain, null, domains.ToArray())?.ToList();

            if (accounts == null || accounts.Count == 0)
            {
                _taskManager.Write("No domains with enabled email. Domains:'" + string.Join(",", domains.ToArray()) + "'");
                return;
            }

            // Only domains that exist as Domain-role users on the service are worked on below.
            var relatedDomainsWithEnabledEmailSecurity = domains.Where(x => accounts.Any(f => string.Equals(f.username, x, StringComparison.InvariantCultureIgnoreCase))).ToList();

            var parts = primaryEmail.Split('@');
            var localPart = parts[0];
            var serverName = parts[1];

            // Both states are taken from the primary address and decide how aliases are handled.
            var emailSecurityEnabled = IsEmailSecurityEnabled(packageId, primaryEmail);

            var recipientProtectionReport = GetRecipientProtectionReport(itemId, packageId, primaryEmail);

            var recipientProtectionReportEnabled = recipientProtectionReport?.IsEnabled ?? false;

            var emailSecurityAndRecipientProtectionReportAreDisabled = !emailSecurityEnabled && !recipientProtectionReportEnabled;

            try
            {
                if (aliasToRemove is not null && aliasToRemove.Count > 0)
                {
                    // The outer loop does not filter aliases by domain, so each removed alias is
                    // disabled once for every protected domain. Repeats are harmless because
                    // NotChanged counts as success.
                    foreach (var serverEmailSecurity in relatedDomainsWithEnabledEmailSecurity)
                    {
                        foreach (var alias in aliasToRemove)
                        {
                            try
                            {
                                DisableDailyJournalEmail(itemId, packageId, alias);
                            }
                            catch (Exception e)
                            {
                                _taskManager.WriteError(e, $"Error on disable daily journal email for alias '{alias}' of primary email '{primaryEmail}'.");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Error on sync aliases for primary email of primary email '{primaryEmail}'.");
            }

            try
            {
                // Server-side alias entries are only kept on the primary address's own domain, and
                // only when that domain is protected.
                if (relatedDomainsWithEnabledEmailSecurity.Any(x => string.Equals(x, serverName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    var primaryEmailAliasesAtServer =
                        GetEmailAliases(packageId, serverName)
                            .Where(x => string.Equals(primaryEmail, x.Email, StringComparison.InvariantCultureIgnoreCase))
                            .Select(x => x.Alias)
                            .ToList();

                    // When the primary has neither protection nor a report, every alias the server
                    // holds for it is removed.
                    if (emailSecurityAndRecipientProtectionReportAreDisabled)
                    {
                        foreach (var alias in primaryEmailAliasesAtServer)
                        {
                            try
                            {
                                RemoveEmailAlias(packageId, serverName, localPart, alias.Split('@')[0]);
                            }
                            catch (Exception e)
                            {
                                _taskManager.WriteError(e, $"Error on removing alias:'{alias}' of primary email '{primaryEmail}'.");
                            }
                        }
                    }
                    else
                    {
                        // Aliases are matched to the primary domain by an ordinal, case-sensitive
                        // substring test on "@" plus the domain.
                        var aliasAtPrimaryDomain = aliases.Where(x => x.Contains("@" + serverName));

                        // Aliases that are in the list but not yet on the server are added.
                        foreach (var alias in aliasAtPrimaryDomain.ToList().Where(x => !primaryEmailAliasesAtServer.Any(c => string.Equals(c, x, StringComparison.InvariantCultureIgnoreCase))))
                        {
                            try
                            {
                                AddEmailAlias(packageId, serverName, localPart, alias.Split('@')[0]);
                            }
                            catch (Exception e)
                            {
                                _taskManager.WriteError(e, $"Error on adding alias:'{alias}' of primary email '{primaryEmail}'.");
                            }
                        }

                        // Server aliases no longer in the list are removed. Together with the add
                        // loop, this leaves the server's set equal to the list.
                        foreach (var alias in primaryEmailAliasesAtServer.Where(p => !aliasAtPrimaryDomain.Any(c => string.Equals(c, p, StringComparison.InvariantCultureIgnoreCase))).ToList())
                        {
                            try
                            {
                                RemoveEmailAlias(packageId, serverName, localPart, alias.Split('@')[0]);
                            }
                            catch (Exception e)
                            {
                                _taskManager.WriteError(e, $"Error on removing alias:'{alias}' of primary email '{primaryEmail}'.");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Error on sync aliases for primary email '{primaryEmail}'.");
            }

            try
            {
                var isPrimaryEmailAliasOnRelatedDomain = false;
                var disabledPrimaryEmailAliasOnRelatedDomain = false;

                // For each protected domain, its aliases get journaling when the primary's report
                // is on and the domain is not the primary one. Otherwise journaling is disabled.
                foreach (var domain in relatedDomainsWithEnabledEmailSecurity)
                {
                    var isPrimaryDomain = string.Equals(domain, serverName, StringComparison.InvariantCultureIgnoreCase);

                    foreach (var alias in aliases.Where(x => x.ToLower().Contains("@" + domain.ToLower().Trim())))
                    {
                        try
                        {
                            if (recipientProtectionReportEnabled && !isPrimaryDomain)
                            {
                                var result = EnableDailyJournalEmail(itemId, packageId, alias, recipientProtectionReport.Frequency);

                                if (result == -4004)
                                {
                                    _taskManager.WriteWarning("DAILY JOURNAL EMAILS QUOTA LIMIT is reached.");
                                    // Reaching the journal quota stops only this domain's aliases.
                                    // The next domain is still processed.
                                    break;
                                }
                            }
                            else
                            {
                                DisableDailyJournalEmail(itemId, packageId, alias);

                                // This records that an alias on the primary domain was disabled,
                                // for the check after the loop.
                                if (isPrimaryDomain)
                                {
                                    disabledPrimaryEmailAliasOnRelatedDomain = true;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _taskManager.WriteError(e, $"Error on updating journaling for alias '{alias}' of primary email '{primaryEmail}'.");
                        }
                    }

                    if (isPrimaryEmailAliasOnRelatedDomain)
                    {
                        break;
                    }
                }

                // Disabling the reports of aliases on the primary domain may take the
                // primary mailbox's own report down too. Re-enable it if it is left off.
                if (recipientProtectionReportEnabled && disabledPrimaryEmailAliasOnRelatedDomain
                    && !IsDailyJournalEmailEnabled(itemId, packageId, primaryEmail))
                {
                    // Re-enabling reuses the primary report's frequency.
                    _taskManager.WriteWarning($"Daily journal email of '{primaryEmail}' was off after disabling its aliases' reports, re-enabling it.");
                    EnableDailyJournalEmail(itemId, packageId, primaryEmail, recipientProtectionReport.Frequency);
                }
            }
            catch (Exception e)
            {
                _taskManager.WriteError(e, $"Error on sync aliases for primary email of primary email '{primaryEmail}'.");
            }
        }
        catch (Exception e)
        {
            // Errors from the setup lookups land here and are rethrown after logging.
            _taskManager.WriteError(e);
            throw;
        }
    }

    /// <summary>
    /// When the package has no service it returns a NonExistent result with a message instead of
    /// throwing. Otherwise the proxy's answer is passed through unchanged.
    /// </summary>
    public EmailSecurityDomainLists GetDomainLists(int packageId, string domain)
    {
        var serviceId = GetServiceId(packageId);

        if (ResourceGroupDisabled(serviceId))
        {
            return new EmailSecurityDomainLists
            {
                Status = EmailSecurityStatus.NonExistent,
                Message = "The email security service is not enabled for this hosting space."
            };
        }

        var server = GetServer(serviceId);

        return server.GetDomainLists(domain);

    }

    /// <summary>
    /// Adds or removes one address on a domain list, chosen by listType and add. The proxy result
    /// is returned as is, and a NonExistent status signals a package without the service.
    /// </summary>
    public EmailSecurityResult ChangeDomainListEntry(int packageId, string domain, EmailSecurityListType listType, string address, bool add)
    {
        var serviceId = GetServiceId(packageId);

        if (ResourceGroupDisabled(serviceId))
        {
            return new EmailSecurityResult(EmailSecurityStatus.NonExistent, "The email security service is not enabled for this hosting space.");
        }

        var server = GetServer(serviceId);

        return server.ChangeDomainListEntry(domain, listType, address, add);
    }

    /// <summary>
    /// Same pattern: a NonExistent result when there is no service, otherwise the proxy's mail log
    /// search result.
    /// </summary>
    public EmailSecurityMailLogResult SearchMailLog(int packageId, EmailSecurityMailLogQuery query)
    {
        var serviceId = GetServiceId(packageId);

        if (ResourceGroupDisabled(serviceId))
        {
            return new EmailSecurityMailLogResult
            {
                Status = EmailSecurityStatus.NonExistent,
                Message = "The email security service is not enabled for this hosting space."
            };
        }

        var server = GetServer(serviceId);

        return server.SearchMailLog(query);
    }

    /// <summary>
    /// Returns an empty list when the package has no service.
    /// </summary>
    public List<EmailSecurityEmailAlias> GetEmailAliases(int packageId, string domain)
    {
        var serviceId = GetServiceId(packageId);

        if (ResourceGroupDisabled(serviceId))
        {
            return [];
        }

        var server = GetServer(serviceId);

        return server.GetEmailAlias(domain).ToList();
    }

    /// <summary>
    /// Only the part before '@' of each argument is sent, so callers may pass a full address or a
    /// bare local part. For example, "john" and "john@x" both send "john". NotAdded counts as
    /// success, so adding an existing alias does not throw.
    /// </summary>
    public void AddEmailAlias(int packageId, string domain, string primaryEmail, string emailAlias)
    {
        var serviceId = GetServiceId(packageId);

        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);

        var primaryEmailParts = primaryEmail.Split('@');
        var aliasEmailParts = emailAlias.Split('@');

        var result = server.AddEmailAlias(domain, primaryEmailParts[0], aliasEmailParts[0]);

        if (result.Status != 0 && result.Status != EmailSecurityStatus.NotAdded)
        {
            throw new Exception(result.Result);
        }
    }

    /// <summary>
    /// Mirror of AddEmailAlias. NonExistent counts as success, so removing an alias that is already
    /// gone does not throw.
    /// </summary>
    public void RemoveEmailAlias(int packageId, string domain, string primaryEmail, string emailAlias)
    {
        var serviceId = GetServiceId(packageId);

        if (ResourceGroupDisabled(serviceId))
        {
            return;
        }

        var server = GetServer(serviceId);

        var primaryEmailParts = primaryEmail.Split('@');
        var aliasEmailParts = emailAlias.Split('@');

        var result = server.RemoveEmailAlias(domain, primaryEmailParts[0], aliasEmailParts[0]);

        if (result.Status != 0 && result.Status != EmailSecurityStatus.NonExistent)
        {
            throw new Exception(result.Result);
        }
    }
}
