/*
 * Builds a read-only email security picture for one domain of an organization. It first normalizes
 * the domain name and checks that the organization lists it, then looks up the hosting package
 * that owns the domain. The SPF, DKIM and DMARC state and the open tickets are read only when a
 * package id above zero was found. The routing findings are always read afterwards and are paired
 * with the tickets already placed in the result, so ticket reading has to come first. Each part
 * catches its own exception, logs it through the task manager and adds a note, and the remaining
 * parts still run.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.Servers;
using Microsoft.Extensions.Logging;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.Providers.Base.HostedSolution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using TalleRex.EnterpriseServer.Code.Tasks;

namespace TalleRex.EnterpriseServer.Code.DnsServers.External
{
    /// <summary>
    /// The read side of the Email security and routing health view. It gathers
    /// the SPF, DKIM and DMARC state, the open email security tickets and the
    /// routing findings for one domain of an organization.
    /// </summary>
    public sealed class EmailSecurityFindingsService : IEmailSecurityFindingsService
    {
        /// <summary>
        /// The controllers are wrapped in Defer and reached through Value at each call, so each is
        /// only touched when a step actually uses it.
        /// </summary>
        private readonly Defer<IOrganizationController> _organizationController;

        private readonly Defer<IServerController> _serverController;

        private readonly Defer<IConnectWiseController> _connectWiseController;

        private readonly IEmailRoutingProfileService _routingProfileService;

        /// <summary>
        /// The task manager used to record an error when one part of the
        /// findings cannot be read.
        /// </summary>
        private readonly ITaskManager _taskManager;

        public EmailSecurityFindingsService(
            Defer<IOrganizationController> organizationController,
            Defer<IServerController> serverController,
            Defer<IConnectWiseController> connectWiseController,
            IEmailRoutingProfileService routingProfileService,
            ITaskManager taskManager)
        {
            _organizationController = organizationController;
            _serverController = serverController;
            _connectWiseController = connectWiseController;
            _routingProfileService = routingProfileService;
            _taskManager = taskManager;
        }

        /// <summary>
        /// Returns a result object in every case: missing or unknown domains come back early with a
        /// note rather than as an exception.
        /// </summary>
        public async Task<DomainEmailSecurityFindings> GetDomainEmailSecurityFindingsAsync(
            int orgItemId, string domain)
        {
            // A null domain becomes empty; for example " Mail.Example.COM. " becomes
            // "mail.example.com", and that normalized form is used for every later lookup and
            // stored as the result's Domain.
            string name = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
            DomainEmailSecurityFindings result = new DomainEmailSecurityFindings
            {
                Domain = name,
                OrgItemId = orgItemId,
            };

            if (name.Length == 0)
            {
                result.Notes.Add("A domain name is required.");
                return result;
            }

            // The domain has to belong to the organization being read.
            List<OrganizationDomainName> domains = _organizationController.Value.GetOrganizationDomains(
                orgItemId, false);
            // A null domain list leaves registered null, which is reported the same way as a
            // domain missing from the list; the name comparison ignores case.
            OrganizationDomainName? registered = domains?.FirstOrDefault(delegate (OrganizationDomainName d)
            {
                return string.Equals(d.DomainName, name, StringComparison.OrdinalIgnoreCase);
            });
            if (registered == null)
            {
                result.Notes.Add("The domain is not registered in this organization.");
                return result;
            }

            // DomainFound is set once the organization check passes and is not cleared by any
            // later failure, so it can be true while other parts carry error notes.
            result.DomainFound = true;

            // The hosting space package the domain belongs to.
            int packageId = 0;
            // packageId stays 0 both when the hosting domain is missing and when the read throws,
            // and either way the auth state and ticket steps below are skipped.
            try
            {
                DomainInfo? domainInfo = _serverController.Value.GetDomain(name);
                if (domainInfo == null)
                {
                    result.Notes.Add("The domain was not found in the hosting space.");
                }
                else
                {
                    packageId = domainInfo.PackageId;
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Domain email security findings: the hosting domain could not be read");
                result.Notes.Add("Hosting domain information unavailable: " + ex.Message);
            }

            // Without a package the SPF, DKIM and DMARC fields and OpenTickets keep whatever
            // values the result object starts with.
            if (packageId > 0)
            {
                FillMailAuthState(result, packageId, registered.DomainId, name);
                // Runs before the routing step because Match reads result.OpenTickets to link
                // findings to tickets.
                await FillOpenTicketsAsync(result, packageId, registered.DomainId)
                    .ConfigureAwait(false);
            }

            await FillRoutingFindingsAsync(result, orgItemId, name).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Reads the SPF, DKIM and DMARC state kept for the domain.
        ///
        /// A failure is recorded and that part of the card stays empty: a
        /// findings picture with a missing state is better than no picture.
        /// </summary>
        private void FillMailAuthState(
            DomainEmailSecurityFindings result, int packageId, int domainId, string name)
        {
            try
            {
                DomainTxtRecords? txt = _serverController.Value.GetDomainTxtRecords(
                    packageId, domainId, name);
                // A null record set leaves the three states as they were and adds no note, unlike
                // a thrown exception.
                if (txt == null)
                {
                    return;
                }

                result.SpfState = txt.SpfState;
                result.DkimState = txt.DkimState;
                result.DmarcState = txt.DmarcState;
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Domain email security findings: the SPF, DKIM and DMARC state could not be read");
                result.Notes.Add("SPF, DKIM and DMARC state unavailable: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the open IT email security tickets linked to the domain, so the
        /// findings card can show a ticket whose cause is already being worked.
        /// </summary>
        private async Task FillOpenTicketsAsync(
            DomainEmailSecurityFindings result, int packageId, int domainId)
        {
            try
            {
                // The request asks for every config row of the package, and the filtering by
                // domain happens below.
                IEnumerable<ConnectWiseDomainEmailSecurityConfig> tickets =
                    await _connectWiseController.Value.GetConnectWiseDomainsEmailSecurityConfig(
                        packageId, false).ConfigureAwait(false);

                // Keeps only rows for this domain whose ticket is not closed, sorted by issue type
                // and then ticket id; a row with a null TicketId is kept with id 0.
                result.OpenTickets = (tickets ?? Enumerable.Empty<ConnectWiseDomainEmailSecurityConfig>())
                    .Where(delegate (ConnectWiseDomainEmailSecurityConfig r)
                    {
                        return r.DomainId == domainId && !r.IsTicketClosed;
                    })
                    .OrderBy(delegate (ConnectWiseDomainEmailSecurityConfig r) { return r.IssueType; })
                    .ThenBy(delegate (ConnectWiseDomainEmailSecurityConfig r) { return r.TicketId; })
                    .Select(delegate (ConnectWiseDomainEmailSecurityConfig r)
                    {
                        return new DomainEmailSecurityTicket
                        {
                            IssueType = r.IssueType,
                            TicketId = r.TicketId ?? 0,
                            CreatedDate = r.CreatedDate,
                        };
                    })
                    .ToList();
            }
            catch (Exception ex)
            {
                // On failure OpenTickets is not assigned here, so the routing step pairs findings
                // with the value the result already held.
                _taskManager.WriteError(ex, "Domain email security findings: the open email security tickets could not be read");
                result.Notes.Add("Open email security tickets unavailable: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the routing findings from the email routing profile of the
        /// domain and pairs them with the open tickets.
        /// </summary>
        private async Task FillRoutingFindingsAsync(
            DomainEmailSecurityFindings result, int orgItemId, string name)
        {
            try
            {
                // The routing profile is read with the original orgItemId and the normalized name,
                // independent of whether a hosting package was found.
                EmailRoutingProfile profile = await _routingProfileService
                    .GetEmailRoutingProfileAsync(orgItemId, name)
                    .ConfigureAwait(false);

                // Called after FillOpenTicketsAsync so that each finding can list the tickets
                // already open for its cause.
                result.RoutingFindings = Match(profile.BypassFindings, result.OpenTickets);
                // Each routing note is prefixed with "Routing: " to tell it apart from the notes
                // of the other steps.
                foreach (string note in profile.Notes)
                {
                    result.Notes.Add("Routing: " + note);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteError(ex, "Domain email security findings: the routing findings could not be read");
                result.Notes.Add("Routing findings unavailable: " + ex.Message);
            }
        }

        /// <summary>
        /// Pairs each routing cause with the open IT email security tickets that
        /// carry the same cause.
        /// </summary>
        internal static List<DomainRoutingFinding> Match(
            IEnumerable<EmailRoutingBypassFinding> findings,
            IReadOnlyCollection<DomainEmailSecurityTicket> openTickets)
        {
            // Produces one finding per input finding, in input order; a null findings sequence
            // yields an empty list.
            return (findings ?? Enumerable.Empty<EmailRoutingBypassFinding>())
                .Select(delegate (EmailRoutingBypassFinding f)
                {
                    return new DomainRoutingFinding
                    {
                        Code = f.Code,
                        IssueType = f.IssueType,
                        Message = f.Message,
                        Remediation = f.Remediation,
                        OpenTicketIds = f.IssueType == null
                            ? new List<int>()
                            : openTickets
                                .Where(delegate (DomainEmailSecurityTicket t)
                                {
                                    // For example, with open tickets (issue A, id 7), (issue A, id
                                    // 7) and (issue B, id 9), a finding of issue A gets [7] after
                                    // Distinct, in the order the tickets appear.
                                    return t.IssueType == f.IssueType.Value;
                                })
                                .Select(delegate (DomainEmailSecurityTicket t) { return t.TicketId; })
                                .Distinct()
                                .ToList(),
                    };
                })
                .ToList();
        }
    }
}
