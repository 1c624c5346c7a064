using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AuditLog;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage
{
    /// <summary>
    ///   Reads the Microsoft 365 unified audit log for one mailbox of a customer's tenant: who read or
    ///   changed the mail of a mailbox, when, and from which address. This is the record behind a
    ///   mailbox-compromise investigation (forwarding rules, inbox rules, delegates, sends).
    ///
    ///   It reads the audit log through a Microsoft Graph audit query. A query takes several minutes on
    ///   the service side, so one call of this read starts the query, waits up to 20 seconds for it and
    ///   answers; while it is still running the answer carries the query id, and the read asks to be
    ///   called again with that id. <c>Search-UnifiedAuditLog</c> is the fallback only when no Graph
    ///   audit query could be used.
    ///
    ///   A row is read for what it can answer: its time, who ran it, from which address, what it did.
    /// </summary>
    public sealed class MailAuditService : IMailAuditService
    {
        private readonly Func<TimeSpan, Task> _delay;
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
        private readonly Defer<IOrganizationController> _organizationController;

        private readonly ITaskManager _taskManager;
        private readonly Func<DateTime> _utcNow;

        /// <summary>
        ///   The operations a mailbox audit search may ask for.
        /// </summary>
        public static readonly string[] AllowedOperations =
        {
            "MailItemsAccessed", "Send", "SendAs", "SendOnBehalf", "HardDelete", "SoftDelete",
            "MoveToDeletedItems", "MoveToJunkEmail", "UserSubmission", "New-InboxRule", "Set-InboxRule",
            "Remove-InboxRule", "Disable-InboxRule", "UpdateInboxRules", "Set-Mailbox",
            "Add-MailboxPermission", "Add-RecipientPermission"
        };

        /// <summary>
        ///   The operations of a search that does not ask for one: everything a mailbox is changed or used
        ///   by, and not the reads and syncs that one mailbox logs for every read (MailItemsAccessed).
        ///   A search that should count the reads asks for MailItemsAccessed by name.
        /// </summary>
        public static readonly string[] DefaultOperations =
            AllowedOperations.Where(x => x != "MailItemsAccessed").ToArray();

        /// <summary summary="the default window of a search, in days">One week</summary>
        public const int DefaultDaysBack = 7;

        /// <summary summary="the longest window of a search, in days">Thirty days</summary>
        public const int MaxDaysBack = 30;

        /// <summary summary="the retention of the audit log this read relies on">
        ///   Audit Standard keeps the unified audit log for 180 days.
        /// </summary>
        public const int MaxRangeDays = 180;

        /// <summary summary="the most events one search gathers and lists">
        ///   The noise of one mailbox is why the defaults leave the reads out; what this keeps is what was
        ///   asked for, in one page, newest first.
        /// </summary>
        public const int MaxEvents = 200;

        /// <summary summary="the how many affected items of one event are listed">
        ///   The counts (AffectedItems, OperationCount) are kept beside the list.
        /// </summary>
        public const int MaxListedAffectedItems = 10;

        private static readonly TimeSpan PollEvery = TimeSpan.FromSeconds(4);
        private static readonly TimeSpan PollFor = TimeSpan.FromSeconds(20);

        public MailAuditService(Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IOrganizationController> organizationController, ITaskManager taskManager,
            Func<DateTime> utcNow = null, Func<TimeSpan, Task> delay = null)
        {
            _microsoftOnlineServicesController = microsoftOnlineServicesController;
            _exchangeOnlineController = exchangeOnlineController;
            _organizationController = organizationController;
            _taskManager = taskManager;
            // The clock and the delay can be replaced, so the window and the polling run without
            // real time passing.
            _utcNow = utcNow ?? (() => DateTime.UtcNow);
            _delay = delay ?? (span => Task.Delay(span));
        }

        public async Task<MailAuditSearchResult> SearchMailOperationsAsync(int orgItemId, string mailbox,
            string[] operations, int daysBack, string queryId, DateTime? fromUtc = null, DateTime? toUtc = null)
        {
            var result = new MailAuditSearchResult {OrgItemId = orgItemId};
            mailbox = mailbox?.Trim();
            queryId = string.IsNullOrWhiteSpace(queryId) ? null : queryId.Trim();
            if (string.IsNullOrEmpty(mailbox) || !EmailTriageRules.IsValidAddress(mailbox))
            {
                return Refuse(result, "The mailbox must be an email address (user principal name) of the organization.");
            }

            var requested = (operations ?? Array.Empty<string>()).Where(x => !string.IsNullOrWhiteSpace(x))
                .Select(x => x.Trim()).ToList();
            if (requested.Count == 0)
            {
                result.Notes.Add("MailItemsAccessed was not searched (it is left out unless asked for: one mailbox logs it for every read and sync, and it fills the event limit). Ask for it by name to include it.");
            }

            // With no operations asked for, the defaults are used; these leave out
            // MailItemsAccessed, as the note above says.
            IEnumerable<string> asked = requested.Count == 0 ? DefaultOperations : requested.ToArray();
            var names = new List<string>();
            foreach (string name in asked)
            {
                // Names match case-insensitively but are stored in the spelling of
                // AllowedOperations, so the query receives the canonical name.
                string operation = AllowedOperations.FirstOrDefault(x => x.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (operation == null)
                {
                    // One unknown name refuses the whole search rather than dropping that name.
                    return Refuse(result, $"The operation '{name}' is not one this read asks for. Allowed: {string.Join(", ", AllowedOperations)}.");
                }

                // Duplicates, including ones differing only in case, are sent once.
                if (!names.Contains(operation))
                {
                    names.Add(operation);
                }
            }

            // A query id must parse as a GUID before it is sent anywhere; anything else is
            // refused.
            if (queryId != null && !Guid.TryParse(queryId, out _))
            {
                return Refuse(result, "The queryId must be the id returned by an earlier call of this read.");
            }

            // The read-only state is read before the Graph attempt because it only decides whether
            // the fallback may run afterwards.
            bool readOnlyTenant = ReadOnlyTenantGuard.IsReadOnlyTenant(_organizationController.Value, _taskManager, orgItemId, "mail operations audit");
            // The mailbox domain must be one of the organization's own domains, so a search cannot
            // name a mailbox of another tenant.
            if (!EmailTriageTenant.Domains(_organizationController.Value, orgItemId)
                    .Contains(EmailTriageRules.DomainOf(mailbox)))
            {
                return Refuse(result, "The mailbox is not in one of this organization's domains.");
            }

            (DateTime from, DateTime to) = ResolveWindow(_utcNow(), daysBack, fromUtc, toUtc, result.Notes, out string windowRefusal);
            if (windowRefusal != null)
            {
                return Refuse(result, windowRefusal);
            }

            result.ToUtc = to;
            result.FromUtc = from;
            result.Source = "graph-audit-query";
            IMicrosoftOnlineServicesController graph = _microsoftOnlineServicesController.Value;
            try
            {
                // A query id of an earlier answer is polled again; otherwise a query is started
                // and this call joins it.
                bool continuing = queryId != null;
                if (queryId == null)
                {
                    AuditLogQuery started = graph.StartTenantMailAuditQuery(orgItemId, mailbox, names.ToArray(), from, to);
                    queryId = started.Id;
                    result.Status = started.Status;
                }

                result.QueryId = queryId;
                // Polls start at zero and step by PollEvery, so with 4 and 20 seconds the status
                // is read at 0, 4, 8, 12, 16 and 20 seconds: six reads and five delays at most.
                for (var waited = TimeSpan.Zero;; waited += PollEvery)
                {
                    AuditLogQuery state = graph.GetTenantAuditLogQueryStatus(orgItemId, queryId);
                    result.Status = state.Status;
                    // The ownership check runs once, on the first status read of a resumed id,
                    // before any records are fetched; a query this call started itself is not
                    // checked.
                    if (waited == TimeSpan.Zero && continuing && !IsQueryOfThisRead(state, mailbox))
                    {
                        // The foreign id is not handed back, so the caller cannot keep polling it
                        // through this read.
                        result.QueryId = null;
                        return Refuse(result, "The queryId is not an audit query this read started for this mailbox. Start a new search without a queryId.");
                    }

                    // The loop ends only on a terminal status or once PollFor has passed; a status
                    // that is neither keeps polling until then.
                    if (IsDone(state.Status) || waited >= PollFor)
                    {
                        if (string.Equals(state.Status, "succeeded", StringComparison.OrdinalIgnoreCase))
                        {
                            // One page of at most MaxEvents records is read; a next-page token
                            // only marks the answer as truncated and is never followed.
                            AuditLogRecordsPage page = graph.GetTenantAuditLogQueryRecordsPage(orgItemId, queryId, MaxEvents, string.Empty);
                            AuditLogRecord[] records = page?.Records ?? Array.Empty<AuditLogRecord>();
                            // Records are ordered newest first after the page is read, so the
                            // order does not depend on the order the service returned them in.
                            result.Events = records.Select(Map).OrderByDescending(x => x.TimeUtc).ToList();
                            result.Truncated = !string.IsNullOrEmpty(page?.NextPageToken);
                            result.Complete = true;
                            if (result.Truncated)
                            {
                                result.Notes.Add($"More than {MaxEvents} events matched; narrow the operations or the days.");
                            }

                            return result;
                        }

                        // Failed or cancelled ends the loop and falls through to the Exchange
                        // Online search below; a still-running query returns with its id instead.
                        if (IsDone(state.Status))
                        {
                            result.Notes.Add($"The audit query ended as '{state.Status}'; the Exchange Online audit search was used instead.");
                            break;
                        }

                        // An unfinished query is answered without events but with its id, so the
                        // caller can resume it; nothing is searched in the fallback meanwhile.
                        result.Complete = false;
                        result.Notes.Add(
                            $"The audit query is still {state.Status}; Microsoft usually needs a few minutes (5 to 9 on real tenants). " +
                            $"Call this read again with queryId {queryId} every minute or two until it is complete; the first answer is almost never final.");
                        return result;
                    }

                    await _delay(PollEvery);
                }
            }
            catch (Exception ex)
            {
                _taskManager.WriteWarning(ex, $"Mail audit: the Graph audit query failed for organization {orgItemId}, falling back to Search-UnifiedAuditLog");
                result.Notes.Add("The Graph audit query could not be used (" + EmailTriageRules.PublicMessage(ex, MaxEvents) + "); the Exchange Online audit search was used instead.");
            }

            // The Exchange Online audit search is the fallback when no Graph query could be used;
            // it is not available on a read-only tenant, and the message then says why.
            if (readOnlyTenant)
            {
                return Refuse(result, "The Graph audit query could not be used, and the Exchange Online audit search is not available on a read-only tenant (its Microsoft 365 application has no Exchange Online access). " + string.Join(" ", result.Notes));
            }

            return Fallback(result, orgItemId, mailbox, names, from, to);
        }

        /// <summary>
        ///   The window of a search. Without a range the last <paramref name="daysBack"/> days of the
        ///   instant of the search are covered; with one the range is taken as it was asked for, its end
        ///   cut at now and its start moved to at most <see cref="MaxRangeDays"/> days back.
        ///   A range that cannot be searched (the start is not before its end) comes back as a refusal.
        /// </summary>
        internal static (DateTime FromUtc, DateTime ToUtc) ResolveWindow(DateTime now, int daysBack,
            DateTime? fromUtc, DateTime? toUtc, List<string> notes, out string refusal)
        {
            refusal = null;
            // A daysBack of zero or less means the default of 7 days; a larger value is capped at
            // 30, so 45 becomes 30.
            int days = daysBack <= 0 ? DefaultDaysBack : Math.Min(daysBack, MaxDaysBack);
            if (!fromUtc.HasValue && !toUtc.HasValue)
            {
                // With no range the window ends at the instant of the search, for example now
                // minus 7 days up to now.
                return (now.AddDays(-days), now);
            }

            // A given end is normalised to UTC and cut at now, so a future end still searches up
            // to the present.
            DateTime end = toUtc.HasValue ? EmailTriageRules.AsUtc(toUtc.Value) : now;
            if (end > now)
            {
                end = now;
                notes.Add("The end of the range was in the future; it was cut at now.");
            }

            // Without fromUtc the start is daysBack before the end, not before now: toUtc of the
            // 10th with 7 days gives the 3rd.
            DateTime start = fromUtc.HasValue ? EmailTriageRules.AsUtc(fromUtc.Value) : end.AddDays(-days);
            if (fromUtc.HasValue && daysBack > 0)
            {
                notes.Add("daysBack was ignored because fromUtc was given.");
            }

            // The start is clamped to 180 days before now, regardless of the end, so the window
            // never reaches past retention.
            DateTime oldest = now.AddDays(-MaxRangeDays);
            if (start < oldest)
            {
                start = oldest;
                notes.Add($"Audit records are kept {MaxRangeDays} days at most here (Audit Standard keeps 180 days); the start of the range was moved to {start:yyyy-MM-dd HH:mm} UTC.");
            }

            // A start at or after the end is refused; this also catches an end older than 180
            // days, whose start was moved past it.
            if (start >= end)
            {
                refusal = "The start of the range (fromUtc) must be before its end (toUtc) and in the past; both are UTC.";
                return (start, end);
            }

            return (start, end);
        }

        /// <summary>
        ///   The Exchange Online audit search for the mailbox and the operations asked for; at most
        ///   <see cref="MaxEvents"/> of its records are kept, newest first.
        /// </summary>
        private MailAuditSearchResult Fallback(MailAuditSearchResult result, int orgItemId, string mailbox,
            IEnumerable<string> operations, DateTime from, DateTime to)
        {
            result.Source = "unified-audit-log";
            result.QueryId = null;
            try
            {
                var logs = _exchangeOnlineController.Value.GetUnifiedAuditLogs(orgItemId, new GetUnifiedAuditLogsRequest
                {
                    StartDate = from,
                    EndDate = to,
                    UserIds = new List<string> { mailbox },
                    Operations = operations.ToList()
                }) ?? new List<ExchangeOnlineUnifiedAuditLog>();
                // The fallback sorts all returned logs newest first and then keeps MaxEvents, so
                // the newest 200 survive, unlike Graph, where the service chooses the page.
                result.Events = logs.Select(MapUnified).OrderByDescending(x => x.TimeUtc).Take(MaxEvents).ToList();
                result.Truncated = logs.Count > MaxEvents;
                result.Complete = true;
                result.Status = "succeeded";
                // A count of 5000 or more signals that the search hit its cap, so older records
                // may be missing even when fewer than 200 are shown.
                if (logs.Count >= 5000)
                {
                    result.Notes.Add("Search-UnifiedAuditLog returns at most 5,000 records; narrow the operations or the days.");
                }
            }
            catch (Exception ex)
            {
                return Refuse(result, "Neither the Graph audit query nor the Exchange Online audit search could be used: " + EmailTriageRules.PublicMessage(ex, 300));
            }

            return result;
        }

        /// <summary>
        ///   A query resumed by id is this read's own only when it is one this read started, for this
        ///   one mailbox: its display name (the read's own prefix) and its single user filter (the
        ///   mailbox this call was asked about) are what prove it. Otherwise the status poll of someone
        ///   else's query would read another mailbox's audit log once that query succeeded.
        /// </summary>
        internal static bool IsQueryOfThisRead(AuditLogQuery query, string mailbox)
        {
            // Only a query whose display name carries this read's prefix and whose user filter is
            // this one mailbox is accepted; any other shape is refused.
            if (query?.DisplayName != null && query.DisplayName.StartsWith("Mail operations audit", StringComparison.Ordinal))
            {
                string[] filters = query.UserPrincipalNameFilters;
                // Zero filters or more than one would span other mailboxes, so only a single
                // filter that equals the mailbox counts.
                if (filters != null && filters.Length == 1)
                {
                    return string.Equals(query.UserPrincipalNameFilters[0], mailbox, StringComparison.OrdinalIgnoreCase);
                }

                return false;
            }

            return false;
        }

        private static bool IsDone(string status)
        {
            return string.Equals(status, "succeeded", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(status, "failed", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(status, "cancelled", StringComparison.OrdinalIgnoreCase);
        }

        private static T Refuse<T>(T result, string reason) where T : EmailTriageResultBase
        {
            result.Available = false;
            result.Reason = reason;
            return result;
        }

        internal static MailAuditEvent Map(AuditLogRecord record)
        {
            JObject data = record.AuditData;
            var item = new MailAuditEvent
            {
                TimeUtc = record.CreatedDateTime.UtcDateTime,
                Operation = record.Operation ?? string.Empty,
                User = record.UserPrincipalName ?? record.UserId ?? string.Empty,
                ClientIp = FirstNonEmpty(record.ClientIp, ClientIpOf(data)) ?? string.Empty,
                Mailbox = MailboxOf(record.Operation, data, record.ObjectId),
                ResultStatus = Str(data, "ResultStatus") ?? string.Empty
            };
            AddFacts(item, data);
            return item;
        }

        internal static MailAuditEvent MapUnified(ExchangeOnlineUnifiedAuditLog log)
        {
            JObject data = null;
            if (!string.IsNullOrWhiteSpace(log.AuditData))
            {
                // Unparsable audit data leaves data null, and the event is still listed with only
                // its row fields.
                try
                {
                    data = JObject.Parse(log.AuditData);
                }
                catch
                {
                    // the event is mapped without its audit data
                }
            }

            var item = new MailAuditEvent
            {
                TimeUtc = log.CreationDate.Kind == DateTimeKind.Unspecified
                    ? DateTime.SpecifyKind(log.CreationDate, DateTimeKind.Utc)
                    : log.CreationDate.ToUniversalTime(),
                Operation = log.Operations ?? string.Empty,
                User = Str(data, "UserId") ?? log.UserIds ?? string.Empty,
                ClientIp = ClientIpOf(data) ?? string.Empty,
                Mailbox = MailboxOf(log.Operations, data, Str(data, "ObjectId")),
                ResultStatus = Str(data, "ResultStatus") ?? string.Empty
            };
            AddFacts(item, data);
            return item;
        }

        /// <summary>
        ///   The facts every event carries that are not fields of the row: the logon type, the client
        ///   string, the folders and the message id. On a read the affected items are the messages that
        ///   were read, and on mailbox changes the parameters are what changed.
        /// </summary>
        private static void AddFacts(MailAuditEvent item, JObject data)
        {
            if (data == null)
            {
                return;
            }

            // The first keys win in Facts here; later AddIfAny calls never overwrite a key set by
            // this loop.
            foreach (string key in new[] { "ClientInfoString", "LogonType", "ExternalAccess", "ItemSubject", "Subject" })
            {
                string value = Str(data, key);
                if (!string.IsNullOrEmpty(value))
                {
                    item.Facts[key] = EmailTriageRules.Truncate(value, 300) ?? string.Empty;
                }
            }

            // OperationCount is kept as its JSON text, so a number or a string both pass through.
            if (data["OperationCount"] != null)
            {
                item.Facts["OperationCount"] = data["OperationCount"].ToString();
            }

            if (data["Folders"] is JArray folders)
            {
                item.Facts["Folders"] = string.Join(", ",
                    folders.Select(f => Str(f as JObject, "Path")).Where(x => !string.IsNullOrEmpty(x))
                        .Take(MaxListedAffectedItems));
            }

            // A nested item subject only fills ItemSubject when the top-level keys did not already
            // set it.
            if (data["Item"] is JObject affectedItem)
            {
                AddIfAny(item, "ItemSubject", Str(affectedItem, "Subject"));
            }

            if (data["AffectedItems"] is JArray affected)
            {
                item.Facts["AffectedItems"] = affected.Count.ToString();
                AddAffectedItemFacts(item, affected);
            }
            else if (data["AffectedItems"] is JValue affectedSummary && affectedSummary.Type != JTokenType.Null)
            {
                // A single value is kept as it stands.
                item.Facts["AffectedItems"] = affectedSummary.ToString();
            }

            AddIfAny(item, "DestFolder", FolderPath(data["DestFolder"]));
            AddIfAny(item, "Folder", FolderPath(data["Folder"]));
            foreach (string key in new[]
                     { "InternetMessageId", "SubmissionType", "SubmissionContentType", "SubmissionState", "SubmitterId", "SubmissionId",
                       "P1Sender", "P2Sender" })
            {
                AddIfAny(item, key, Str(data, key));
            }

            if (data["Recipients"] is JArray recipients)
            {
                // Only the first 20 recipients are joined; a plain string is used when the field
                // is not an array.
                AddIfAny(item, "Recipients", string.Join(", ", recipients.Select(r => r.ToString()).Where(x => !string.IsNullOrEmpty(x)).Take(20)));
            }
            else
            {
                AddIfAny(item, "Recipients", Str(data, "Recipients"));
            }

            // The name-value pairs of the change, on mailbox changes, are what an investigation is
            // about: a forwarding address, an inbox rule, a grantee.
            if (data["Parameters"] is JArray parameters)
            {
                int listed = 0;
                var parameterValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // Entries that are not objects, with no name or a null value, are skipped; an
                // empty value is kept so a clearing change still shows.
                foreach (JObject parameter in parameters.OfType<JObject>())
                {
                    string name = Str(parameter, "Name");
                    string value = Str(parameter, "Value");
                    if (string.IsNullOrEmpty(name) || value == null)
                    {
                        continue;
                    }

                    // The dictionary gets every pair, with the last occurrence of a name winning,
                    // while only the first 20 pairs are listed as facts.
                    parameterValues[name] = value;
                    if (++listed <= 20)
                    {
                        item.Facts[$"param:{name}"] = EmailTriageRules.Truncate(value, 300) ?? string.Empty;
                    }
                }

                // The forwarding and rule facts read the full dictionary, so they work even when
                // their parameter was past the twentieth.
                AddForwardingFacts(item, parameterValues);
                AddInboxRuleFacts(item, parameterValues);
            }
        }

        /// <summary>
        ///   A read or a write may name several messages: the first few are listed, and when there
        ///   are more a fact says how many of them were listed.
        /// </summary>
        private static void AddAffectedItemFacts(MailAuditEvent item, JArray affected)
        {
            int numbered = 0;
            foreach (JObject affectedItem in affected.OfType<JObject>())
            {
                // Only items that yielded a subject, id or folder are numbered, so the listed
                // numbers stay consecutive with gaps skipped.
                if (numbered == MaxListedAffectedItems)
                {
                    break;
                }

                string subject = Str(affectedItem, "Subject");
                string internetMessageId = Str(affectedItem, "InternetMessageId");
                string folder = FolderPath(affectedItem["ParentFolder"]);
                if (string.IsNullOrEmpty(subject) && string.IsNullOrEmpty(internetMessageId) &&
                    string.IsNullOrEmpty(folder))
                {
                    continue;
                }

                numbered++;
                AddIfAny(item, $"Item{numbered}.Subject", subject);
                AddIfAny(item, $"Item{numbered}.InternetMessageId", internetMessageId);
                AddIfAny(item, $"Item{numbered}.Folder", folder);
            }

            // The listing note is added only when the cap was reached and there were more items;
            // skipped empty items can leave fewer than ten listed without it.
            if (affected.Count > MaxListedAffectedItems && numbered == MaxListedAffectedItems)
            {
                item.Facts["AffectedItemsListed"] = $"the first {MaxListedAffectedItems} of {affected.Count}";
            }
        }

        /// <summary>
        ///   Forwarding is in three mailbox parameters: its address, its Exchange recipient twin and
        ///   whether a copy is kept. The value may be the empty placeholder, which is what a change
        ///   to clear a setting logs.
        /// </summary>
        private static void AddForwardingFacts(MailAuditEvent item, Dictionary<string, string> parameters)
        {
            foreach (string name in new[] { "ForwardingSmtpAddress", "ForwardingAddress" })
            {
                if (!parameters.TryGetValue(name, out string value))
                {
                    continue;
                }

                // A blank or $null value is shown as (cleared), so a removal of forwarding is
                // still reported.
                string target = IsEmptyParameter(value) ? "(cleared)" : value.Trim();
                // When both parameters are present, ForwardingSmtpAddress is checked first and its
                // target is kept, since AddIfAny never overwrites.
                AddIfAny(item, "ForwardingTarget", target);
            }

            // The keep-copy flag is only reported alongside a forwarding target.
            if (item.Facts.ContainsKey("ForwardingTarget") &&
                parameters.TryGetValue("DeliverToMailboxAndForward", out string keepCopy))
            {
                AddIfAny(item, "DeliverToMailboxAndForward", keepCopy.Trim());
            }
        }

        /// <summary>
        ///   An inbox rule change carries the rule's conditions and actions as mailbox parameters:
        ///   a rule that hides mail (MarkAsRead, DeleteMessage, a move to another folder) or
        ///   copies the mail out (ForwardTo, RedirectTo, ForwardAsAttachmentTo) is a persistence
        ///   technique, the rest describe what it watches for.
        /// </summary>
        private static void AddInboxRuleFacts(MailAuditEvent item, Dictionary<string, string> parameters)
        {
            // Rule facts are added only for operations ending in -InboxRule; UpdateInboxRules does
            // not match and gets none.
            if (!(item.Operation ?? string.Empty).EndsWith("-InboxRule", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            AddIfAny(item, "RuleName", FirstParameter(parameters, "Name", "Identity"));
            AddIfAny(item, "RuleFrom", FirstParameter(parameters, "From"));
            AddIfAny(item, "RuleSubjectContains", FirstParameter(parameters, "SubjectContainsWords"));
            AddIfAny(item, "RuleSubjectOrBodyContains", FirstParameter(parameters, "SubjectOrBodyContainsWords"));
            AddIfAny(item, "RuleMoveToFolder", FirstParameter(parameters, "MoveToFolder"));
            AddIfAny(item, "RuleForwardTo", FirstParameter(parameters, "ForwardTo"));
            AddIfAny(item, "RuleRedirectTo", FirstParameter(parameters, "RedirectTo"));
            AddIfAny(item, "RuleForwardAsAttachmentTo", FirstParameter(parameters, "ForwardAsAttachmentTo"));
            AddIfAny(item, "RuleDeleteMessage", FirstParameter(parameters, "DeleteMessage"));
            AddIfAny(item, "RuleMarkAsRead", FirstParameter(parameters, "MarkAsRead"));
            AddIfAny(item, "RuleStopProcessingRules", FirstParameter(parameters, "StopProcessingRules"));
        }

        private static string FirstParameter(Dictionary<string, string> parameters, params string[] names)
        {
            foreach (string name in names)
            {
                // A name that is blank or $null is passed over, so RuleName falls back to Identity
                // when Name is empty.
                if (parameters.TryGetValue(name, out string value) && !IsEmptyParameter(value))
                {
                    return value.Trim();
                }
            }

            return null;
        }

        private static bool IsEmptyParameter(string value)
        {
            // $null is matched case-insensitively after trimming, so " $NULL " also counts as
            // empty.
            return string.IsNullOrWhiteSpace(value) || string.Equals(value.Trim(), "$null", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        ///   A folder as Exchange logs it: an object with its Id and its display path, or the path
        ///   as a plain string.
        /// </summary>
        private static string FolderPath(JToken folder)
        {
            JObject f = folder as JObject;
            // A null token and a JSON null give no path; any other non-object token is used as its
            // text.
            return f != null ? Str(f, "Path") : (folder == null || folder.Type == JTokenType.Null ? null : folder.ToString());
        }

        internal static string ClientIpOf(JObject data)
        {
            return FirstNonEmpty(Str(data, "ClientIP"), Str(data, "ClientIPAddress"));
        }

        private static string FirstNonEmpty(params string[] values)
        {
            return values.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x));
        }

        /// <summary>
        ///   Where an operation names the mailbox owner, that is kept. On a submission the submitter
        ///   is taken before the user and the object id.
        /// </summary>
        private static string MailboxOf(string operation, JObject data, string objectId)
        {
            // The mailbox owner is preferred whenever the audit data carries it, for any
            // operation.
            string mailbox = Str(data, "MailboxOwnerUPN");
            if (!string.IsNullOrEmpty(mailbox))
            {
                return mailbox;
            }

            if (string.Equals(operation, "UserSubmission", StringComparison.OrdinalIgnoreCase))
            {
                return FirstNonEmpty(Str(data, "SubmitterId"), Str(data, "UserId"), objectId) ?? string.Empty;
            }

            return objectId ?? string.Empty;
        }

        private static void AddIfAny(MailAuditEvent item, string key, string value)
        {
            // The first value for a key is kept and later ones are ignored; values are cut at 300
            // characters.
            if (!string.IsNullOrEmpty(value) && !item.Facts.ContainsKey(key))
            {
                item.Facts[key] = EmailTriageRules.Truncate(value, 300) ?? string.Empty;
            }
        }

        private static string Str(JObject o, string name)
        {
            JToken token = o?[name];
            // A missing key and a JSON null both give null, so callers treat them alike.
            return token == null || token.Type == JTokenType.Null ? null : token.ToString();
        }
    }
}
