/*
 * Builds an email routing profile for one domain of an organization and records problems from the
 * wrapped lookups as notes instead of failing. After the name is normalized and found among the
 * organization's domains, the live MX and DNSSEC lookups start. While they run, the email security
 * route and the Exchange Online connectors, DKIM and Direct Send state are read synchronously. The
 * MX result is then compared with the expected hosts, gateway IPs are resolved for gateway routes,
 * and EmailRoutingBypassAnalyzer adds connector details and findings. FillEmailSecurity must run
 * before the comparison and gateway resolution because it sets the expected hosts and route flags
 * they read.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.DomainsReport;
using TalleRex.EnterpriseServer.Code.EmailSecurity;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;


namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    public sealed class EmailRoutingProfileService : IEmailRoutingProfileService
    {
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IServerController> _serverController;
        private readonly Defer<IEmailSecurityController> _emailSecurityController;
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly IExternalDnsResolver _resolver;
        private readonly IGatewayConnectorService _gatewayConnectorService;
        private readonly ITaskManager _taskManager;

        public EmailRoutingProfileService(
            Defer<IOrganizationController> organizationController,
            Defer<IServerController> serverController,
            Defer<IEmailSecurityController> emailSecurityController,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            IExternalDnsResolver resolver,
            IGatewayConnectorService gatewayConnectorService,
            ITaskManager taskManager)
        {
            _taskManager = taskManager;
            _organizationController = organizationController;
            _serverController = serverController;
            _emailSecurityController = emailSecurityController;
            _exchangeOnlineController = exchangeOnlineController;
            _resolver = resolver;
            _gatewayConnectorService = gatewayConnectorService;
        }

        /// <summary>
        /// The early returns happen before DomainFound is set and leave only the normalized name,
        /// the org id and a note.
        /// </summary>
        public async Task<EmailRoutingProfile> GetEmailRoutingProfileAsync(int orgItemId, string domain)
        {
            // Example: " Mail.Example.COM. " becomes "mail.example.com"; a null domain becomes an
            // empty name that is rejected below.
            string name = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
            EmailRoutingProfile profile = new EmailRoutingProfile { Domain = name, OrgItemId = orgItemId };

            if (name.Length == 0)
            {
                profile.Notes.Add("A domain name is required.");
                return profile;
            }

            // Matches case-insensitively; a null domain list from the controller is handled like
            // an unregistered domain.
            OrganizationDomainName domainInfo = _organizationController.Value.GetOrganizationDomains(orgItemId, false)
                ?.FirstOrDefault(d => string.Equals(d.DomainName, name, StringComparison.OrdinalIgnoreCase));
            if (domainInfo is null)
            {
                profile.Notes.Add("The domain is not registered in this organization.");
                return profile;
            }

            profile.DomainFound = true;

            // Both DNS lookups start here and are awaited later, so they overlap with the
            // controller calls below.
            Task<ExternalDnsLookupResult> mxTask = _resolver.ResolveAsync(name, DnsRecordType.MX, null);
            Task<DnssecStatusResult> dnssecTask = _resolver.GetDnssecStatusAsync(name);

            FillEmailSecurity(profile, name);
            // Null when reading the connector list threw, which makes the analyzer skip connector
            // details and the gateway and Direct Send checks.
            ExchangeOnlineInboundConnector[] connectors = FillExchangeOnline(profile, orgItemId, domainInfo.DomainId, name);

            ExternalDnsLookupResult mx = await mxTask.ConfigureAwait(false);
            if (mx.Success)
            {
                // Hosts are put in MX preference order, lowercased and stripped of the trailing
                // dot so they compare with the expected hosts; on failure LiveMxHosts is left
                // unchanged and the error becomes a note.
                profile.LiveMxHosts = mx.Records.OrderBy(r => r.MxPriority).Select(r => r.RecordData.TrimEnd('.').ToLowerInvariant()).ToList();
            }
            else
            {
                profile.Notes.Add("Live MX lookup failed: " + mx.Error);
            }

            profile.MxMatchesRoute = MxMatches(profile.ExpectedMxHosts, profile.LiveMxHosts);
            // Requires both lists non-empty, so an unknown route or a failed lookup gives no
            // mismatch note.
            if (profile.ExpectedMxHosts.Count > 0 && profile.LiveMxHosts.Count > 0 && !profile.MxMatchesRoute)
            {
                profile.Notes.Add("Live MX hosts do not match the hosts the email security route expects; mail may bypass filtering.");
            }

            // Stays null unless the domain is protected, gateway-routed and has expected MX hosts;
            // null makes the analyzer skip every gateway connector check.
            IReadOnlyCollection<string> gatewayIps = null;
            if (profile.SpamExpertsProtected && profile.GatewayRoute && profile.ExpectedMxHosts.Count > 0)
            {
                try
                {
                    gatewayIps = _gatewayConnectorService.ResolveGatewayIps(profile.ExpectedMxHosts);
                    if (gatewayIps is null)
                    {
                        profile.Notes.Add("The email security gateway IPs could not be resolved; connector coverage was not checked.");
                    }
                }
                catch (Exception ex)
                {
                    // A resolution failure is logged and noted but does not stop the profile;
                    // gatewayIps stays null.
                    _taskManager.WriteError(ex, "Email routing profile: the email security gateway IPs could not be resolved");
                    profile.Notes.Add("The email security gateway IPs could not be resolved: " + ex.Message);
                }
            }

            EmailRoutingBypassAnalyzer.Apply(profile, connectors, gatewayIps);

            DnssecStatusResult dnssec = await dnssecTask.ConfigureAwait(false);
            profile.Dnssec = dnssec.State;

            return profile;
        }

        /// <summary>
        /// True when every live host is among the expected hosts, ignoring case; extra expected
        /// hosts are allowed. Example: expected {mx1, mx2} with live {mx1} matches, live {mx1, mx3}
        /// does not, and an empty list on either side never matches.
        /// </summary>
        public static bool MxMatches(IReadOnlyCollection<string> expected, IReadOnlyCollection<string> live)
        {
            return expected.Count > 0 && live.Count > 0
                && live.All(h => expected.Contains(h, StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Any exception is logged and noted, keeping whatever fields were set before it.
        /// </summary>
        private void FillEmailSecurity(EmailRoutingProfile profile, string name)
        {
            try
            {
                DomainInfo domain = _serverController.Value.GetDomain(name);
                if (domain is null)
                {
                    // Nothing else is read here, so ExpectedMxHosts stays empty and the later MX
                    // and gateway checks are skipped.
                    profile.Notes.Add("The domain was not found in the hosting space.");
                    return;
                }

                profile.SpamExpertsProtected = domain.EmailSecurity;
                profile.EmailSecurityRouteName = domain.EmailSecurityRouteName;
                profile.RouteDestinations = (domain.EmailSecurityDestinations ?? Array.Empty<string>()).ToList();
                profile.SpamExpertsAdminContact = domain.EmailSecurityAdminContact;

                EmailSecurityRoute route = domain.EmailSecurityRouteId > 0
                    ? _emailSecurityController.Value.GetEmailSecurityRoute(domain.EmailSecurityRouteId)
                    : null;
                // A domain without a route, including one with a route id of zero or less, is
                // treated as a gateway route.
                profile.GatewayRoute = route is null || GatewayConnectorRules.IsSpamExpertsRoute(route);

                if (profile.GatewayRoute)
                {
                    // Gateway routes expect the package's service MX hosts; only trailing dots are
                    // removed, and case differences are absorbed by the case-insensitive
                    // MxMatches.
                    ExternalFQDN mx = _emailSecurityController.Value.GetEmailSecurityServiceMXRecord(domain.PackageId);
                    if (mx?.Items is not null)
                    {
                        profile.ExpectedMxHosts.AddRange(mx.Items.Select(h => h.TrimEnd('.')));
                    }
                }
                else if (route is not null && !string.IsNullOrWhiteSpace(route.MxHosts))
                {
                    // Hosts are separated by commas, semicolons or spaces and empty pieces are
                    // dropped, so "mx1.example.net., MX2.example.net" gives mx1.example.net and
                    // mx2.example.net.
                    profile.ExpectedMxHosts.AddRange(
                        route.MxHosts.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(h => h.Trim().TrimEnd('.').ToLowerInvariant()));
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Email routing profile: the email security information could not be read");
                profile.Notes.Add("Email security information unavailable: " + ex.Message);
            }
        }

        /// <summary>
        /// Three separate try blocks keep one failing call from stopping the others. A null list
        /// from the controller becomes an empty array, which unlike a thrown error still lets the
        /// Direct Send check run.
        /// </summary>
        private ExchangeOnlineInboundConnector[] FillExchangeOnline(EmailRoutingProfile profile, int orgItemId, int domainId, string name)
        {
            IExchangeOnlineController controller = _exchangeOnlineController.Value;
            ExchangeOnlineInboundConnector[] connectors = null;

            try
            {
                connectors = controller.GetInboundConnectorList(orgItemId) ?? Array.Empty<ExchangeOnlineInboundConnector>();
                // Each entry reads like "Inbound (enabled, restricted to sender IPs)" or "Inbound
                // (disabled)".
                profile.InboundConnectors = connectors.Select(c =>
                    $"{c.Name} ({(c.Enabled ? "enabled" : "disabled")}{(c.RestrictDomainsToIPAddresses ? ", restricted to sender IPs" : string.Empty)})").ToList();
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Email routing profile: the Exchange Online inbound connectors could not be read");
                profile.Notes.Add("Exchange Online inbound connectors unavailable: " + ex.Message);
            }

            try
            {
                profile.DkimSigningEnabled = controller.GetDkimSigningConfigEnabled(orgItemId, domainId, name);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Email routing profile: the Exchange Online DKIM signing state could not be read");
                profile.Notes.Add("Exchange Online DKIM signing state unavailable: " + ex.Message);
            }

            try
            {
                profile.DirectSendEnabled = controller.IsOrganizationDirectSendEnabled(orgItemId, true);
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Email routing profile: the Exchange Online Direct Send state could not be read");
                profile.Notes.Add("Exchange Online Direct Send state unavailable: " + ex.Message);
            }

            return connectors;
        }
    }
}
