/*
 * Reads and changes a domain's SpamExperts sender and recipient allow/block lists, and searches
 * the SpamExperts mail log, limited to one organization's own domains. Every list path goes
 * through Resolve, which checks the domain's shape, its membership in the organization, its
 * hosting space and its gateway protection; write paths also require a gateway route in the
 * routing profile. Writes then clean the entry and refuse the organization's own domains. Next
 * they read the current lists, and only then capture the before-state on the guarded-action
 * context and call Change. The mail log search normalizes the filters, clamps the time window to
 * the retention period and the count to a cap, then hands the raw lines to
 * SpamExpertsMailLogParser. The read methods report refusals and failed gateway calls in a result
 * with Available false and a Reason, while the write methods throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.DnsServers;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.DnsServers.External;
using TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.EmailSecurity;
using TalleRex.Providers.Base.HostedSolution;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.EmailSecurity
{
    /// <summary>
    /// SpamExperts as the filtering layer in front of a gateway-protected domain: the domain's alias-level
    /// sender/recipient allow/block lists, and its mail log.
    ///
    /// SpamExperts is the filtering layer only for gateway-protected domains; for other domains the
    /// Tenant Allow/Block List is used instead.
    /// </summary>
    public sealed partial class SpamExpertsTriageService : ISpamExpertsTriageService
    {
        /// <summary>
        /// Names of the guarded actions for block, allow and remove; RemoveAction's value is the
        /// name the Add result note tells the user to undo an entry with.
        /// </summary>
        public const string BlockAction = "BlockSpamExpertsAddress";
        public const string AllowAction = "AllowSpamExpertsAddress";
        public const string RemoveAction = "RemoveSpamExpertsListEntry";

        /// <summary>How far back the SpamExperts mail log is searched: the gateway's own retention.</summary>
        public const int MailLogRetentionDays = 30;

        /// <summary>
        /// Count used when the caller asks for zero or fewer messages; MaxMailLogMessages caps any
        /// larger request, so a request for 500 returns at most 200.
        /// </summary>
        public const int DefaultMailLogMessages = 50;
        public const int MaxMailLogMessages = 200;

        /// <summary>
        /// Matches only lowercase names of at least two dot-separated labels, each 1 to 63 letters,
        /// digits or hyphens with no hyphen at either end. So 'contoso.com' passes but
        /// 'Contoso.com', 'localhost' and 'a-.com' do not, which is why callers lowercase and trim
        /// trailing dots before testing. Overall length is checked separately against 253.
        /// </summary>
        private static readonly Regex DomainPattern = new Regex(
            @"^([a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?\.)+[a-z0-9]([a-z0-9-]{0,61}[a-z0-9])?$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Collaborators are reached through .Value at each use: organizations and their domains,
        /// DNS domain records, the SpamExperts gateway calls, and the routing profile that confirms
        /// mail flows through the gateway.
        /// </summary>
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IServerController> _serverController;
        private readonly Defer<IEmailSecurityController> _emailSecurityController;
        private readonly Defer<IEmailRoutingProfileService> _routingProfileService;
        private readonly IDbContextFactory _dbContextFactory;
        private readonly ITaskManager _taskManager;
        /// <summary>
        /// Clock for the mail log window; a test can pass a fixed time, otherwise the constructor
        /// falls back to DateTime.UtcNow.
        /// </summary>
        private readonly Func<DateTime> _utcNow;

        public SpamExpertsTriageService(
            Defer<IOrganizationController> organizationController,
            Defer<IServerController> serverController,
            Defer<IEmailSecurityController> emailSecurityController,
            Defer<IEmailRoutingProfileService> routingProfileService,
            IDbContextFactory dbContextFactory,
            ITaskManager taskManager,
            Func<DateTime> utcNow = null)
        {
            _organizationController = organizationController;
            _serverController = serverController;
            _emailSecurityController = emailSecurityController;
            _routingProfileService = routingProfileService;
            _dbContextFactory = dbContextFactory;
            _taskManager = taskManager;
            _utcNow = utcNow ?? (() => DateTime.UtcNow);
        }

        // ---- lists -----------------------------------------------------------------------

        public SpamExpertsListsResult GetLists(int orgItemId, string domain)
        {
            // The domain is normalized before any check, so ' Contoso.COM. ' is looked up and
            // reported as 'contoso.com'.
            var result = new SpamExpertsListsResult
            {
                OrgItemId = orgItemId,
                Domain = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant(),
            };

            // Resolve sets refusal on every path where it returns null, so the ?? 0 fallback is
            // never used as a package id: the refusal branch returns first. Reading does not
            // require a gateway route in the routing profile, only gateway protection of the DNS
            // record.
            int packageId = Resolve(orgItemId, result.Domain, requireGatewayRoute: false, out string refusal) ?? 0;
            if (refusal != null)
            {
                result.Available = false;
                result.Reason = refusal;
                return result;
            }

            try
            {
                // A null answer or any status other than Success is reported the same way as a
                // thrown error, with the gateway's message cut to 300 characters.
                EmailSecurityDomainLists lists = _emailSecurityController.Value.GetDomainLists(packageId, result.Domain);
                if (lists == null || lists.Status != EmailSecurityStatus.Success)
                {
                    result.Available = false;
                    result.Reason = "SpamExperts could not be queried for this domain: " + EmailTriageRules.Truncate(lists?.Message ?? "no answer", 300);
                    return result;
                }

                // Each list is sorted ignoring case and a missing list becomes empty, so a
                // successful read returns four non-null lists.
                result.SenderAllow = Sorted(lists.SenderAllow);
                result.SenderBlock = Sorted(lists.SenderBlock);
                result.RecipientAllow = Sorted(lists.RecipientAllow);
                result.RecipientBlock = Sorted(lists.RecipientBlock);
                result.Notes.Add("Recipient entries are the local part of the address only, as SpamExperts stores them.");
                result.Notes.Add("These are the gateway's own lists. Whether a particular message was held, and why, is in GetSpamExpertsMailLog.");
            }
            catch (Exception error)
            {
                // The full exception goes to the task log; the caller sees only the shortened
                // message.
                _taskManager.WriteError(error, "SpamExperts lists could not be read for organization " + orgItemId + ", domain " + result.Domain + ".");
                result.Available = false;
                result.Reason = "SpamExperts could not be queried for this domain: " + EmailTriageRules.Truncate(error.Message, 300);
            }

            return result;
        }

        // ---- mail log --------------------------------------------------------------------

        public SpamExpertsMailLogResult GetMailLog(int orgItemId, string sender, string recipient, string messageId, string subjectContains, DateTime? startUtc, DateTime? endUtc, bool onlyHeld, int maxMessages)
        {
            var result = new SpamExpertsMailLogResult { OrgItemId = orgItemId };

            // Only the organization's own domains are searched.
            Organization organization = _organizationController.Value.GetOrganization(orgItemId);
            if (organization == null)
            {
                return Refuse(result, "The organization was not found.");
            }

            // Domains that fail DomainPattern, for example uppercase or single-label names, are
            // dropped; the sorted list is both sent as the search scope and echoed back in the
            // result.
            var domains = EmailTriageTenant.Domains(_organizationController.Value, orgItemId)
                .Where(d => DomainPattern.IsMatch(d))
                .OrderBy(d => d)
                .ToList();
            if (domains.Count == 0)
            {
                return Refuse(result, "The organization has no domains, so there is nothing to search for.");
            }

            result.Domains = domains;

            // Blank turns empty or whitespace filters into null, meaning no filter; sender and
            // recipient are lowercased, while message id and subject keep their case.
            string senderFilter = Blank(sender)?.ToLowerInvariant();
            string recipientFilter = Blank(recipient)?.ToLowerInvariant();
            string messageIdFilter = Blank(messageId);
            string subjectFilter = Blank(subjectContains);

            // A recipient outside the organization's domains is refused unless the sender is one of them.
            if (recipientFilter != null)
            {
                string recipientDomain = recipientFilter.Contains('@') ? recipientFilter.Substring(recipientFilter.LastIndexOf('@') + 1) : string.Empty;
                string senderDomain = senderFilter == null ? null
                    : senderFilter.Contains('@') ? senderFilter.Substring(senderFilter.LastIndexOf('@') + 1) : senderFilter;

                if (!domains.Contains(recipientDomain) && !(senderDomain != null && domains.Contains(senderDomain)))
                {
                    return Refuse(result,
                        "'" + recipientFilter + "' is not an address of this organization (its domains: " + string.Join(", ", domains) + "). "
                        + "If it is the help desk the customer wrote to, search for the message the customer is asking about instead: its sender and the organization's recipient.");
                }
            }

            // The end defaults to now and a future end is pulled back to now; the start then
            // defaults to two days before that end.
            DateTime now = _utcNow();
            DateTime end = AsUtc(endUtc) ?? now;
            if (end > now)
            {
                end = now;
            }

            DateTime start = AsUtc(startUtc) ?? end.AddDays(-2);
            // Example: a start 45 days ago is moved to now minus 30 days and a note records the
            // cut. If the end itself is older, say 40 days ago, the start becomes later than the
            // end and the request is refused below.
            DateTime oldest = now.AddDays(-MailLogRetentionDays);
            if (start < oldest)
            {
                start = oldest;
                result.Notes.Add("The gateway log reaches back about " + MailLogRetentionDays + " days; the window was cut to start " + start.ToString("yyyy-MM-dd HH:mm") + " UTC.");
            }

            if (end <= start)
            {
                return Refuse(result, "The window is empty: it must end after it starts and fall within the last " + MailLogRetentionDays + " days.");
            }

            result.StartUtc = start;
            result.EndUtc = end;

            // Zero or negative asks for 50; other values are capped at 200, so 120 stays 120 and
            // 500 becomes 200.
            int limit = maxMessages <= 0 ? DefaultMailLogMessages : Math.Min(maxMessages, MaxMailLogMessages);

            // The search is scoped to the organization's own domains whatever the sender and
            // recipient filters say.
            var query = new EmailSecurityMailLogQuery
            {
                Domains = domains.ToArray(),
                Sender = senderFilter,
                Recipient = recipientFilter,
                MessageId = messageIdFilter,
                SubjectContains = subjectFilter,
                StartUtc = start,
                EndUtc = end,
                OnlyHeld = onlyHeld,
                MaxMessages = limit,
            };

            EmailSecurityMailLogResult search;
            try
            {
                // The search runs in the hosting space taken from the organization record, not
                // from a DNS lookup of each domain.
                search = _emailSecurityController.Value.SearchMailLog(organization.PackageId, query);
            }
            catch (Exception error)
            {
                _taskManager.WriteError(error, "The SpamExperts mail log could not be searched for organization " + orgItemId + ".");
                return Refuse(result, "The gateway's mail log could not be searched: " + EmailTriageRules.Truncate(error.Message, 300));
            }

            if (search == null || search.Status != EmailSecurityStatus.Success)
            {
                return Refuse(result, "The gateway's mail log could not be searched: " + EmailTriageRules.Truncate(search?.Message ?? "no answer", 300));
            }

            // The parser receives the organization's domains with the raw lines; its list is cut
            // here to the limit, keeping the first entries in the order it returned, and Truncated
            // tells the caller more matched.
            var parsed = SpamExpertsMailLogParser.Parse(search.Lines, domains);
            if (parsed.Count > limit)
            {
                result.Truncated = true;
                parsed = parsed.Take(limit).ToList();
                result.Notes.Add("More messages matched than the " + limit + " returned (newest first); narrow the filters or the window.");
            }

            result.Messages = parsed;

            // Partial means the gateway's log store stopped before finishing; the messages found
            // are still returned, with a note.
            if (search.Partial)
            {
                result.Notes.Add("The log store stopped early, so the answer may be incomplete; narrow the window.");
            }

            // At most one of these two hints is added: the no-match explanation when nothing
            // matched, otherwise the release instructions only if some message has the status
            // 'quarantined'.
            if (parsed.Count == 0)
            {
                result.Notes.Add("Nothing in the gateway log matched. Either the message never reached the gateway (look for the bounce the sender got, or a wrong MX record), "
                    + "it is older than the log's retention, or the filters are too narrow: the sender filter is the envelope sender, which can differ from the From header.");
            }
            else if (parsed.Any(m => m.Status == "quarantined"))
            {
                result.Notes.Add("Quarantined messages are released in the SpamExperts control panel (search the message id) or from the recipient's quarantine report: the admin API has no release call.");
            }

            return result;
        }

        // ---- protected-domain check ------------------------------------------------------

        public IReadOnlyList<string> GatewayProtectedDomains(int orgItemId)
        {
            // Any failure while reading is logged as a warning and yields an empty list, so a
            // caller cannot tell 'none protected' from 'could not be read'.
            try
            {
                Organization organization = _organizationController.Value.GetOrganization(orgItemId);
                if (organization == null)
                {
                    return Array.Empty<string>();
                }

                var protectedDomains = new List<string>();
                // A domain counts only if its DNS record exists, lives in the organization's
                // hosting space and passes the gateway check; results come out sorted.
                foreach (string domain in EmailTriageTenant.Domains(_organizationController.Value, orgItemId).OrderBy(d => d))
                {
                    DomainInfo dns = _serverController.Value.GetDomain(domain);
                    if (dns != null && dns.PackageId == organization.PackageId && IsGatewayProtected(dns))
                    {
                        protectedDomains.Add(domain);
                    }
                }

                return protectedDomains;
            }
            catch (Exception error)
            {
                _taskManager.WriteWarning(error, "The gateway-protected domains of organization " + orgItemId + " could not be read");
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// One gateway-protection test, used both here and by Resolve, delegating to
        /// SpamExpertsGateway.
        /// </summary>
        public static bool IsGatewayProtected(DomainInfo domain) => SpamExpertsGateway.IsProtected(domain);

        /// <summary>
        /// Marks a mail log result unavailable with the given reason and returns the same object,
        /// so callers can return it in one statement.
        /// </summary>
        private static SpamExpertsMailLogResult Refuse(SpamExpertsMailLogResult result, string reason)
        {
            result.Available = false;
            result.Reason = reason;
            return result;
        }

        /// <summary>
        /// Example: '  abc ' becomes 'abc', and '   ' or null becomes null.
        /// </summary>
        private static string Blank(string value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

        /// <summary>The search window is always UTC; a local time that reaches the service is converted.</summary>
        private static DateTime? AsUtc(DateTime? value) => value.HasValue
            ? (value.Value.Kind == DateTimeKind.Utc ? value.Value : (value.Value.Kind == DateTimeKind.Local ? value.Value.ToUniversalTime() : DateTime.SpecifyKind(value.Value, DateTimeKind.Utc)))
            : (DateTime?)null;

        // ---- writes ----------------------------------------------------------------------

        public GuardedActionResult Block(int orgItemId, string domain, string kind, string address, IGuardedActionContext context)
            => Add(orgItemId, domain, kind, address, allow: false, context);

        /// <summary>
        /// Block and Allow differ only in the allow flag passed to Add, which picks the allow or
        /// block list of the chosen kind.
        /// </summary>
        public GuardedActionResult Allow(int orgItemId, string domain, string kind, string address, IGuardedActionContext context)
            => Add(orgItemId, domain, kind, address, allow: true, context);

        public GuardedActionResult Remove(int orgItemId, string domain, string list, string address, IGuardedActionContext context)
        {
            // Inputs are validated and the domain resolved before the gateway is read, and the
            // before-state is captured only after every check has passed, right before the gateway
            // is changed. Any refusal throws, so nothing is captured or changed for a rejected
            // request.
            domain = CleanDomain(domain);
            // Remove names the list directly, so one call can take an entry off any of the four
            // lists.
            EmailSecurityListType listType = ParseList(list);
            int packageId = ResolveOrThrow(orgItemId, domain);
            string entry = CleanEntry(listType, domain, address);
            EnsureNotOwn(orgItemId, domain, listType, entry);

            EmailSecurityDomainLists lists = ReadLists(packageId, domain);
            // The entry must be on the gateway's list now; the comparison ignores case and
            // surrounding spaces.
            if (!Contains(lists, listType, entry))
            {
                throw new InvalidOperationException("The " + Describe(listType) + " of " + domain + " has no entry '" + entry + "'.");
            }

            // This check comes after the presence check, so an entry that is not there is reported
            // as missing rather than as not added by the tool.
            if (!AddedByThisTool(orgItemId, domain, listType, entry))
            {
                throw new InvalidOperationException("The entry '" + entry + "' on the " + Describe(listType) + " of " + domain + " was not added by the email triage tools, "
                    + "so this action does not remove it: a person removes it in the SpamExperts control panel. "
                    + "SpamExperts keeps no note on a list entry, so only entries this tool recorded adding are removed.");
            }

            // WasPresent is true here because the presence check above passed; OnOppositeList
            // stays false for removals.
            context.CaptureBeforeState(new ListBeforeState { Domain = domain, List = listType.ToString(), Address = entry, WasPresent = true });
            // For a removal only a Success status counts; PartialSuccess and an 'already exists'
            // reply are accepted only when adding.
            Change(packageId, domain, listType, entry, add: false);

            string done = "Removed '" + entry + "' from the " + Describe(listType) + " of " + domain + " at SpamExperts.";
            context.SetResult(done);
            return GuardedActionResult.Done(done, "SpamExperts applies list changes to new mail at once; messages already held stay as they are.");
        }

        private GuardedActionResult Add(int orgItemId, string domain, string kind, string address, bool allow, IGuardedActionContext context)
        {
            domain = CleanDomain(domain);
            // ParseKind maps an empty or missing kind to Sender: with allow true and kind
            // 'Recipient' the list is RecipientAllow, with allow false and kind null it is
            // SenderBlock.
            bool recipient = ParseKind(kind);
            EmailSecurityListType listType = recipient
                ? (allow ? EmailSecurityListType.RecipientAllow : EmailSecurityListType.RecipientBlock)
                : (allow ? EmailSecurityListType.SenderAllow : EmailSecurityListType.SenderBlock);

            int packageId = ResolveOrThrow(orgItemId, domain);
            string entry = CleanEntry(listType, domain, address);
            EnsureNotOwn(orgItemId, domain, listType, entry);

            EmailSecurityDomainLists lists = ReadLists(packageId, domain);
            // Both lists are read once, before any change, so the before-state records what the
            // gateway held when the action began.
            bool alreadyPresent = Contains(lists, listType, entry);
            bool onOppositeList = Contains(lists, Opposite(listType), entry);

            // The before-state is captured even when the entry is already present and nothing
            // changes, with WasPresent true in that case.
            context.CaptureBeforeState(new ListBeforeState
            {
                Domain = domain,
                List = listType.ToString(),
                Address = entry,
                WasPresent = alreadyPresent,
                OnOppositeList = onOppositeList,
            });

            var notes = new List<string>();
            // Being on the opposite list does not stop the add; it only adds a warning to the
            // result notes.
            if (onOppositeList)
            {
                notes.Add("The entry is also on the " + Describe(Opposite(listType)) + "; check which of the two SpamExperts applies first.");
            }

            // An entry already present returns Done without calling the gateway, carrying only the
            // opposite-list note if there is one.
            if (alreadyPresent)
            {
                string already = "'" + entry + "' is already on the " + Describe(listType) + " of " + domain + "; nothing was changed.";
                context.SetResult(already);
                return GuardedActionResult.Done(already, string.Join(" ", notes));
            }

            // Change throws if the gateway refuses, so SetResult below runs only after a
            // successful write.
            Change(packageId, domain, listType, entry, add: true);

            string done = "Added '" + entry + "' to the " + Describe(listType) + " of " + domain + " at SpamExperts.";
            context.SetResult(done);
            notes.Add("The entry can be undone with RemoveSpamExpertsListEntry. SpamExperts applies list changes to new mail at once; messages already held stay as they are.");
            return GuardedActionResult.Done(done, string.Join(" ", notes));
        }

        /// <summary>Resolves the organization's hosting space and refuses domains that are not the organization's own or not protected by the gateway.</summary>
        private int ResolveOrThrow(int orgItemId, string domain)
        {
            // Any refusal from Resolve becomes an InvalidOperationException with that message, so
            // write paths stop before touching the gateway.
            int? packageId = Resolve(orgItemId, domain, requireGatewayRoute: true, out string refusal);
            if (packageId == null)
            {
                throw new InvalidOperationException(refusal ?? "SpamExperts is not the filtering layer for this domain.");
            }

            return packageId.Value;
        }

        /// <returns>The package id, or null with <paramref name="refusal"/> explaining why not.</returns>
        private int? Resolve(int orgItemId, string domain, bool requireGatewayRoute, out string refusal)
        {
            // Checks run in order: shape of the name, membership in the organization's domains,
            // the DNS record's hosting space, the gateway flag, and for writes the routing
            // profile; the first failing check sets refusal and returns null.
            refusal = null;
            if (string.IsNullOrWhiteSpace(domain) || !DomainPattern.IsMatch(domain))
            {
                refusal = "The domain must be a domain name such as example.com.";
                return null;
            }

            Organization organization = _organizationController.Value.GetOrganization(orgItemId);
            // The domain must already be normalized: membership is an exact Contains test against
            // the organization's domain list.
            if (organization == null || !EmailTriageTenant.Domains(_organizationController.Value, orgItemId).Contains(domain))
            {
                refusal = "'" + domain + "' is not a domain of this organization.";
                return null;
            }

            DomainInfo dns = _serverController.Value.GetDomain(domain);
            // A DNS record held by another hosting space is refused like a missing one, so the
            // package id returned below matches the organization's.
            if (dns == null || dns.PackageId != organization.PackageId)
            {
                refusal = "'" + domain + "' was not found in the organization's hosting space.";
                return null;
            }

            if (!IsGatewayProtected(dns))
            {
                refusal = "SpamExperts is not the filtering layer for '" + domain + "': the domain is not protected by the email security gateway. Use the Tenant Allow/Block List instead.";
                return null;
            }

            if (requireGatewayRoute)
            {
                try
                {
                    // Runs the async profile lookup on the thread pool and blocks until it
                    // finishes, so this synchronous method waits without the task needing the
                    // caller's synchronization context to resume. Both flags on the profile must
                    // be set.
                    EmailRoutingProfile profile = global::System.Threading.Tasks.Task.Run(() => _routingProfileService.Value.GetEmailRoutingProfileAsync(orgItemId, domain)).GetAwaiter().GetResult();
                    if (!profile.SpamExpertsProtected || !profile.GatewayRoute)
                    {
                        refusal = "The routing profile says SpamExperts is not the filtering layer for '" + domain + "' (no gateway route). Use the Tenant Allow/Block List instead.";
                        return null;
                    }
                }
                catch (Exception error)
                {
                    // Any failure of the lookup is logged as a warning and becomes a refusal, so a
                    // write goes ahead only when the profile was read and confirms the route.
                    _taskManager.WriteWarning(error, "The routing profile of " + domain + " could not be read for a SpamExperts list change");
                    refusal = "The routing profile of '" + domain + "' could not be read, so it is not certain SpamExperts is the filtering layer; nothing was changed.";
                    return null;
                }
            }

            // Equal to organization.PackageId by the check above.
            return dns.PackageId;
        }

        private EmailSecurityDomainLists ReadLists(int packageId, string domain)
        {
            // Used only by the write paths: unlike GetLists, a failed read here throws, ending the
            // action before any before-state is captured.
            EmailSecurityDomainLists lists = _emailSecurityController.Value.GetDomainLists(packageId, domain);
            if (lists == null || lists.Status != EmailSecurityStatus.Success)
            {
                throw new InvalidOperationException("SpamExperts could not be read, so the list was not changed: " + EmailTriageRules.Truncate(lists?.Message ?? "no answer", 300));
            }

            return lists;
        }

        private void Change(int packageId, string domain, EmailSecurityListType listType, string entry, bool add)
        {
            string value = IsRecipient(listType) ? (entry + "@" + domain) : entry;
            EmailSecurityResult result = _emailSecurityController.Value.ChangeDomainListEntry(packageId, domain, listType, value, add);

            // PartialSuccess counts as done only for an add.
            bool ok = result != null
                && (result.Status == EmailSecurityStatus.Success || (add && result.Status == EmailSecurityStatus.PartialSuccess));

            // Adding an entry that is already there is not a failure: the team's target state holds.
            string reply = result?.Result ?? string.Empty;
            // The reply is searched ignoring case, so 'Entry ALREADY EXISTS' also counts; a null
            // result never qualifies.
            if (!ok && add && result != null && reply.IndexOf("already exists", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                ok = true;
            }

            if (!ok)
            {
                // The error carries the gateway's reply, or the status name when the reply is
                // empty, cut to 300 characters.
                throw new InvalidOperationException("SpamExperts refused the change to the " + Describe(listType) + " of " + domain + ": " + EmailTriageRules.Truncate(string.IsNullOrWhiteSpace(reply) ? result?.Status.ToString() : reply, 300));
            }
        }

        // ---- helpers ----------------------------------------------------------------------

        /// <summary>The before-state as it was stored: null when it cannot be read.</summary>
        private static ListBeforeState TryParse(string json)
        {
            // Blank input gives null without calling the deserializer, and malformed JSON is
            // caught as JsonException and also gives null, so a caller only has to test for null.
            try
            {
                return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<ListBeforeState>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Refuses a sender entry that is the organization's own domain or related to one.</summary>
        private void EnsureNotOwn(int orgItemId, string domain, EmailSecurityListType listType, string entry)
        {
            // Recipient entries are skipped because CleanEntry has already bound them to the
            // domain being changed.
            if (IsRecipient(listType))
            {
                // A recipient entry is a local part of the domain's own mailboxes.
                return;
            }

            // The sender's domain is compared with each own domain three ways. With own domain
            // 'contoso.com', 'contoso.com' and 'mail.contoso.com' are refused; with own domain
            // 'mail.contoso.com', 'contoso.com' is refused too. 'notcontoso.com' passes because
            // the suffix test includes the dot.
            string sender = entry.Contains('@') ? EmailTriageRules.DomainOf(entry) : entry.Trim().TrimEnd('.').ToLowerInvariant();
            foreach (string own in EmailTriageTenant.Domains(_organizationController.Value, orgItemId))
            {
                if (sender == own || sender.EndsWith("." + own, StringComparison.Ordinal) || own.EndsWith("." + sender, StringComparison.Ordinal))
                {
                    throw new InvalidOperationException("'" + entry + "' is the organization's own domain or related to one (" + own + "): the email triage tools never block or allow it. "
                        + "Blocking it would stop the organization's own mail, allowing it would be a spoofing hole.");
                }
            }
        }

        private static string CleanDomain(string domain)
        {
            // Example: ' Contoso.COM. ' becomes 'contoso.com'; anything that still fails
            // DomainPattern or exceeds 253 characters throws ArgumentException.
            string cleaned = (domain ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
            if (!DomainPattern.IsMatch(cleaned) || cleaned.Length > 253)
            {
                throw new ArgumentException("The domain must be a domain name such as example.com.", nameof(domain));
            }

            return cleaned;
        }

        /// <summary>A recipient entry becomes the local part of an address at the domain; a sender entry stays an address or a domain.</summary>
        private static string CleanEntry(EmailSecurityListType listType, string domain, string address)
        {
            // Trailing dots are trimmed and the value lowercased for both kinds, so entries reach
            // Contains and the gateway in one form.
            string entry = (address ?? string.Empty).Trim().TrimEnd('.').ToLowerInvariant();
            if (IsRecipient(listType))
            {
                string local = entry;
                if (entry.Contains('@'))
                {
                    if (!EmailTriageRules.IsValidAddress(entry) || EmailTriageRules.DomainOf(entry) != domain)
                    {
                        throw new ArgumentException("A recipient entry must be an address at " + domain + ".", nameof(address));
                    }

                    local = entry.Substring(0, entry.LastIndexOf('@'));
                }

                // This check also covers a bare local part, which never went through
                // IsValidAddress.
                if (local.Length == 0 || local.Length > 64 || local.Any(c => char.IsWhiteSpace(c) || c == '/' || c == '\\' || c == ',' || c == ';' || c == '<' || c == '>' || c == '"'))
                {
                    throw new ArgumentException("The recipient must be a mailbox of the domain, as an address or its local part.", nameof(address));
                }

                return local;
            }

            // A sender with '@' is kept as a full address; without one it must be a whole domain
            // name, so 'contoso.com' covers the domain and 'alice' alone is refused.
            if (entry.Contains('@'))
            {
                if (!EmailTriageRules.IsValidAddress(entry))
                {
                    throw new ArgumentException("The sender must be a valid email address or a domain name.", nameof(address));
                }

                return entry;
            }

            if (!DomainPattern.IsMatch(entry) || entry.Length > 253)
            {
                throw new ArgumentException("The sender must be a valid email address or a domain name.", nameof(address));
            }

            return entry;
        }

        private static bool ParseKind(string kind)
        {
            string value = kind?.Trim();
            // Case and surrounding spaces are ignored: ' recipient ' gives true; null, empty or
            // 'SENDER' give false; anything else throws.
            if (string.Equals(value, "Recipient", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (string.IsNullOrEmpty(value) || string.Equals(value, "Sender", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            throw new ArgumentException("The kind must be Sender or Recipient.", nameof(kind));
        }

        private static EmailSecurityListType ParseList(string list)
        {
            // Enum.TryParse also accepts numbers, so IsDefined rejects a numeric string that names
            // no member; names match ignoring case, so 'senderblock' works.
            if (Enum.TryParse(list?.Trim() ?? string.Empty, ignoreCase: true, out EmailSecurityListType listType) && Enum.IsDefined(typeof(EmailSecurityListType), listType))
            {
                return listType;
            }

            throw new ArgumentException("The list must be one of: SenderAllow, SenderBlock, RecipientAllow, RecipientBlock.", nameof(list));
        }

        private static bool IsRecipient(EmailSecurityListType listType) => listType == EmailSecurityListType.RecipientAllow || listType == EmailSecurityListType.RecipientBlock;

        /// <summary>
        /// Pairs each allow list with the block list of the same kind; the default arm is reached
        /// by RecipientBlock, as only defined members come from ParseList and Add.
        /// </summary>
        private static EmailSecurityListType Opposite(EmailSecurityListType listType) => listType switch
        {
            EmailSecurityListType.SenderAllow => EmailSecurityListType.SenderBlock,
            EmailSecurityListType.SenderBlock => EmailSecurityListType.SenderAllow,
            EmailSecurityListType.RecipientAllow => EmailSecurityListType.RecipientBlock,
            _ => EmailSecurityListType.RecipientAllow,
        };

        private static string Describe(EmailSecurityListType listType) => listType switch
        {
            EmailSecurityListType.SenderAllow => "sender allow list",
            EmailSecurityListType.SenderBlock => "sender block list",
            EmailSecurityListType.RecipientAllow => "recipient allow list",
            _ => "recipient block list",
        };

        /// <summary>
        /// Null lists count as empty; values are trimmed and compared ignoring case, so a stored '
        /// Alice ' matches the cleaned entry 'alice'. Recipient lists are compared against the
        /// local part CleanEntry produced.
        /// </summary>
        private static bool Contains(EmailSecurityDomainLists lists, EmailSecurityListType listType, string entry)
        {
            string[] values = listType switch
            {
                EmailSecurityListType.SenderAllow => lists.SenderAllow,
                EmailSecurityListType.SenderBlock => lists.SenderBlock,
                EmailSecurityListType.RecipientAllow => lists.RecipientAllow,
                _ => lists.RecipientBlock,
            };

            return (values ?? Array.Empty<string>()).Any(v => string.Equals(v?.Trim(), entry, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns a new list, empty for null input, ordered ignoring case.
        /// </summary>
        private static List<string> Sorted(string[] values) => (values ?? Array.Empty<string>()).OrderBy(v => v, StringComparer.OrdinalIgnoreCase).ToList();

        /// <summary>What a SpamExperts list change did to the entry, kept in the guarded action's before-state.</summary>
        public sealed class ListBeforeState
        {
            /// <summary>
            /// List holds the enum name of the changed list, such as 'SenderBlock', as written by
            /// ToString in Add and Remove.
            /// </summary>
            public string Domain { get; set; } = string.Empty;
            public string List { get; set; } = string.Empty;
            public string Address { get; set; } = string.Empty;
            /// <summary>
            /// True when the entry was already on the list before the action; Remove always sets it
            /// to true.
            /// </summary>
            public bool WasPresent { get; set; }

            /// <summary>The same entry was on the opposite list, which competes with this one.</summary>
            public bool OnOppositeList { get; set; }
        }
    }
}
