/*
 * Looks up Defender analyzed-email records for a NetworkMessageId through the Microsoft Online
 * Services controller, and runs guarded soft-delete and restore actions on the recipient copies
 * those records list. GetAnalyzedEmail turns the records into a report and never throws for a bad
 * id. Remediate resolves the message ids into message/recipient pairs, captures them as the
 * before-state and only then sends the soft delete. Restore looks up a recorded remediation of the
 * same normalized id set and keeps its copies that sat in an Inbox. It then asks Graph whether the
 * removal is recorded yet, and only then captures a new before-state and sends the move to Inbox.
 * Every time window and timestamp comes from the injected clock.
 */
using System.Globalization;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.EmailTriage;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.Base.Defer;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailRemediation;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;

public sealed partial class EmailRemediationService : IEmailRemediationService
{
    /// <summary>
    /// Caps the distinct normalized ids per Remediate or Restore call; NormalizeIds enforces it
    /// after blanks and duplicates are dropped.
    /// </summary>
    public const int MaxMessages = 100;
    /// <summary>
    /// Caps the recipient copies of one Remediate call; ResolvePairs checks it as records are
    /// added, before duplicates are merged.
    /// </summary>
    public const int MaxPairs = 500;
    /// <summary>
    /// Every Graph read asks for records from now minus this span up to now.
    /// </summary>
    public static readonly TimeSpan LookupWindow = TimeSpan.FromDays(30);
    /// <summary>
    /// Appears in the description sent with the soft delete, so the Action Center entry names the
    /// guarded action.
    /// </summary>
    public const string RemediateAction = "RemediateEmail";

    /// <summary>
    /// When the record count reaches this value, GetAnalyzedEmail adds a note that only the
    /// returned recipient records are listed.
    /// </summary>
    private const int ProviderRecordCap = 2000;

    /// <summary>
    /// Reached through Value at each Graph call.
    /// </summary>
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServices;
    private readonly IGuardedActionContext _actionContext;
    private readonly IDbContextFactory _dbContextFactory;
    private readonly ITaskManager _taskManager;
    /// <summary>
    /// Clock behind every lookup window, RequestedUtc stamp and minute count, so it can be
    /// replaced.
    /// </summary>
    private readonly Func<DateTime> _utcNow;

    public EmailRemediationService(
        Defer<IMicrosoftOnlineServicesController> microsoftOnlineServices,
        IGuardedActionContext actionContext,
        IDbContextFactory dbContextFactory,
        ITaskManager taskManager,
        Func<DateTime>? utcNow = null)
    {
        _microsoftOnlineServices = microsoftOnlineServices;
        _actionContext = actionContext;
        _dbContextFactory = dbContextFactory;
        _taskManager = taskManager;
        // Without an injected clock the service reads the real UTC time.
        _utcNow = utcNow ?? (() => DateTime.UtcNow);
    }

    public AnalyzedEmailResult GetAnalyzedEmail(int orgItemId, string networkMessageId)
    {
        AnalyzedEmailResult result = new AnalyzedEmailResult { OrgItemId = orgItemId };

        // An id that is not a GUID is reported through Reason, with Available still false. A valid
        // one is rewritten to the lowercase hyphenated form, so "{AB12...}" and "ab12..." reach
        // Graph as the same id.
        if (!TryNormalizeId(networkMessageId, out string normalized))
        {
            result.Reason = "The networkMessageId must be a GUID, as in the NetworkMessageId of the Defender alert, the hunting tables or the message trace.";
            return result;
        }

        result.NetworkMessageId = normalized;

        DateTime now = _utcNow();
        AnalyzedEmailsResult gathered = _microsoftOnlineServices.Value.GetAnalyzedEmails(orgItemId, normalized, now - LookupWindow, now);

        // A null or unavailable answer leaves Available false and passes on the permission flag
        // and the error text.
        if (gathered == null || !gathered.Available)
        {
            result.PermissionMissing = gathered?.PermissionMissing ?? false;
            result.Reason = gathered?.Error ?? "Microsoft Graph returned nothing.";
            return result;
        }

        result.Available = true;

        // Graph answered but found nothing, so Available is true and DataFound stays false. The
        // reason is also added to Notes.
        if (gathered.Emails.Count == 0)
        {
            result.Reason = "No analyzed email record for this NetworkMessageId in the last 30 days: Defender keeps email data about 30 days, the id may be wrong or belong to another tenant, or the tenant has no Defender for Office 365 data.";
            result.Notes.Add(result.Reason);
            return result;
        }

        result.DataFound = true;

        // Message-level facts come from the first record alone; the later records only feed the
        // merged lists and the recipient entries.
        AnalyzedEmailRecord first = gathered.Emails[0];
        result.Subject = first.Subject;
        result.InternetMessageId = first.InternetMessageId;
        result.SenderAddress = first.SenderMailFromAddress;
        result.EnvelopeSender = first.SenderFromAddress;
        result.SenderIp = first.SenderIpv4;
        result.SenderDomain = first.SenderDomain;
        result.SenderDisplayName = first.SenderDisplayName;
        result.SenderDomainCreatedUtc = first.SenderDomainCreatedUtc;
        result.SenderDomainOwner = first.SenderDomainOwner;
        result.SenderLocation = first.SenderLocation;
        result.ReturnPath = first.ReturnPath;
        result.ClientType = first.ClientType;
        result.SizeInBytes = first.SizeInBytes;
        result.Language = first.Language;
        result.EmailClusterId = first.EmailClusterId;
        result.ForwardingDetail = first.ForwardingDetail;
        result.DistributionList = first.DistributionList;
        result.InboundConnector = first.InboundConnector;
        // A missing authentication block stays null instead of becoming an empty fact.
        result.Authentication = first.Authentication == null ? null : new AnalyzedEmailAuthenticationFact
        {
            Spf = first.Authentication.Spf,
            Dkim = first.Authentication.Dkim,
            Dmarc = first.Authentication.Dmarc,
            CompositeAuthentication = first.Authentication.CompositeAuthentication,
        };
        result.UrlCount = first.UrlCount;
        result.Urls = first.Urls.Select(u => new AnalyzedEmailUrlFact { Url = u.Url, ThreatType = u.ThreatType, DetectionMethod = u.DetectionMethod, ClickCount = u.ClickCount }).ToList();
        result.AttachmentCount = first.AttachmentCount;
        result.Attachments = first.Attachments.Select(a => new AnalyzedEmailAttachmentFact { FileName = a.FileName, FileType = a.FileType, FileExtension = a.FileExtension, FileSize = a.FileSize, ThreatType = a.ThreatType, MalwareFamily = a.MalwareFamily, Sha256 = a.Sha256 }).ToList();
        result.ThreatDetections = first.ThreatDetections.Select(d => new AnalyzedEmailThreatDetectionFact { Threats = d.Threats, ConfidenceLevel = d.ConfidenceLevel, PriorityAccountProtection = d.PriorityAccountProtection }).ToList();
        result.ExchangeTransportRules = first.ExchangeTransportRules.ToList();

        // The URL and attachment lists can be shorter than their counts. For example, UrlCount 12
        // with 10 listed URLs adds "The message has 12 URLs; the first 10 are listed."
        if (first.UrlCount > first.Urls.Count)
        {
            result.Notes.Add($"The message has {first.UrlCount} URLs; the first {first.Urls.Count} are listed.");
        }

        if (first.AttachmentCount > first.Attachments.Count)
        {
            result.Notes.Add($"The message has {first.AttachmentCount} attachments; the first {first.Attachments.Count} are listed.");
        }

        result.Directionality = first.Directionality;
        result.Policy = first.Policy;
        result.PolicyAction = first.PolicyAction;
        result.PolicyType = first.PolicyType;
        result.PrimaryOverrideSource = first.PrimaryOverrideSource;
        result.PhishConfidenceLevel = first.PhishConfidenceLevel;
        result.SpamConfidenceLevel = first.SpamConfidenceLevel;
        result.BulkComplaintLevel = first.BulkComplaintLevel;
        // Threat types, detection methods and override sources are merged across all records
        // without regard to case; the first spelling seen is kept.
        result.ThreatTypes = gathered.Emails.SelectMany(e => e.ThreatTypes).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        result.DetectionMethods = gathered.Emails.SelectMany(e => e.DetectionMethods).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        result.OverrideSources = gathered.Emails.SelectMany(e => e.OverrideSources).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

        // One entry per record, with no merging, so a recipient that appears in two records is
        // listed twice.
        result.Recipients = gathered.Emails.Select(e => new AnalyzedEmailRecipientInfo
        {
            Recipient = e.RecipientEmailAddress,
            OriginalDeliveryAction = e.OriginalDeliveryAction,
            OriginalDeliveryLocation = e.OriginalDeliveryLocation,
            LatestDeliveryAction = e.LatestDeliveryAction,
            LatestDeliveryLocation = e.LatestDeliveryLocation,
            OriginalThreats = e.OriginalThreats,
            LatestThreats = e.LatestThreats,
            Timeline = e.TimelineEvents.Select(t => new AnalyzedEmailTimelineItem { TimestampUtc = t.EventDateTimeUtc, EventType = t.EventType, EventSource = t.EventSource, Result = t.EventResult, Details = t.EventDetails }).ToList(),
        }).ToList();

        if (gathered.Emails.Count >= ProviderRecordCap)
        {
            result.Notes.Add($"Only the first {gathered.Emails.Count} recipient records are returned.");
        }

        return result;
    }

    /// <summary>
    /// The order of steps matters. Bad ids or an unreadable message throw before anything is
    /// captured. If Send then fails, the before-state is already captured but no result is set.
    /// </summary>
    public GuardedActionResult Remediate(int orgItemId, string[] networkMessageIds, int? approvalId, int? ticketId)
    {
        List<string> ids = NormalizeIds(networkMessageIds);
        List<RemediationPair> pairs = ResolvePairs(orgItemId, ids);

        // Each pair keeps its location before the removal, and Restore later uses it to decide
        // which copies go back to the Inbox.
        RemediationBeforeState before = new RemediationBeforeState
        {
            Action = "softDelete",
            MessageIds = ids,
            RequestedUtc = _utcNow(),
            Pairs = pairs,
        };

        _actionContext.CaptureBeforeState(before);

        // Sends a soft delete at severity high. With 2 ids and 7 pairs the display name reads
        // "TalleRex: remove 2 message(s) from 7 mailbox copies"; an absent approval or ticket
        // appears as "none".
        EmailRemediationOutcome outcome = Send(orgItemId, "softDelete", "high",
            $"TalleRex: remove {ids.Count} message(s) from {pairs.Count} mailbox copies",
            $"Soft delete requested through the TalleRex guarded action {RemediateAction}. Organization {orgItemId}, approval {approvalId?.ToString(CultureInfo.InvariantCulture) ?? "none"}, ticket {ticketId?.ToString(CultureInfo.InvariantCulture) ?? "none"}.", pairs);

        string message = $"Soft delete of {pairs.Count} recipient copies of {ids.Count} message(s) accepted by Microsoft; Action Center: {outcome.ActionCenterLink ?? "(no link returned)"}";
        _actionContext.SetResult(message);

        return GuardedActionResult.Done(
            message,
            $"messages: {ids.Count}; copies: {pairs.Count}; recipients: {pairs.Select(p => p.Recipient).Distinct(StringComparer.OrdinalIgnoreCase).Count()}; " +
            $"action center: {outcome.ActionCenterLink}; " +
            "Microsoft completes the removal asynchronously, check the Action Center link. RestoreRemediatedEmail can try to move the copies back to the Inbox, but only once Microsoft's record shows the removal; restoring a soft delete is not verified (recover from Recoverable Items in Outlook if it does not return).");
    }

    /// <summary>
    /// Restore changes nothing unless a prior remediation exists, at least one of its copies was in
    /// an Inbox, and Graph no longer places any of those copies in an Inbox.
    /// </summary>
    public GuardedActionResult Restore(int orgItemId, string[] networkMessageIds, int? ticketId)
    {
        List<string> ids = NormalizeIds(networkMessageIds);
        // The ids are normalized, deduplicated and sorted first, so the input's order, case or
        // braces do not change which recorded remediation matches.
        RemediationBeforeState prior = FindRemediation(orgItemId, ids) ?? throw new InvalidOperationException("Nothing to restore: no successful RemediateEmail of exactly this set of NetworkMessageIds is recorded for the organization. Only copies this system removed are moved back, never a message that was not remediated here.");

        // Copies that were quarantined, junked or elsewhere before the removal are never moved to
        // the Inbox; they are only counted in relocated and reported.
        List<RemediationPair> copies = prior.Pairs.Where(p => WasInInbox(p.LocationBefore)).ToList();
        int relocated = prior.Pairs.Count - copies.Count;

        if (copies.Count == 0)
        {
            throw new InvalidOperationException("Nothing to restore: none of the removed copies was in an Inbox before the removal (they were quarantined, junked, deleted or not delivered), so moving them to the Inbox would deliver mail the filters had held.");
        }

        RemovalCheck check = CheckRemovalIsRecorded(orgItemId, copies);

        // Any single copy still in an Inbox blocks the whole restore, before a before-state is
        // captured or anything is sent.
        if (check.StillInInbox.Count > 0)
        {
            string examples = string.Join(", ", check.StillInInbox.Take(3).Select(p => p.Recipient));
            // Minutes are truncated. A request at 12:00:00 checked at 12:07:50 reports 7 minutes.
            int minutes = (int)(_utcNow() - prior.RequestedUtc).TotalMinutes;

            throw new InvalidOperationException(
                $"Microsoft has not recorded the removal yet ({minutes} minutes since it was requested; the record can take 10 to 30 minutes), so a restore would do nothing; try again later. " +
                $"Its record still places {check.StillInInbox.Count} of {copies.Count} copy(ies) in an Inbox (for example {examples}). Nothing was changed.");
        }

        // The restore's before-state holds only the copies being moved, not every pair of the
        // removal.
        _actionContext.CaptureBeforeState(new RemediationBeforeState
        {
            Action = "moveToInbox",
            MessageIds = ids,
            RequestedUtc = _utcNow(),
            Pairs = copies,
        });

        // Sends the move to Inbox at severity low, only for the Inbox copies. The removal time is
        // printed in the universal "u" format.
        EmailRemediationOutcome outcome = Send(orgItemId, "moveToInbox", "low",
            $"TalleRex: restore {ids.Count} message(s) to {copies.Count} mailbox copies",
            $"Move to Inbox requested through the TalleRex guarded action RestoreRemediatedEmail, undoing the removal of {prior.RequestedUtc:u}. Organization {orgItemId}, ticket {ticketId?.ToString(CultureInfo.InvariantCulture) ?? "none"}.", copies);

        string message = $"Move to Inbox of {copies.Count} recipient copies of {ids.Count} message(s) accepted by Microsoft, it takes effect within about a minute; Action Center (shows the outcome): {outcome.ActionCenterLink ?? "(no link returned)"}";
        _actionContext.SetResult(message);

        return GuardedActionResult.Done(
            message,
            $"messages: {ids.Count}; copies: {copies.Count}; action center: {outcome.ActionCenterLink}; " +
            "Microsoft completes the move asynchronously: it takes effect within about a minute after Microsoft accepted it, and the Action Center link shows the outcome. If the message does not return to the Inbox, recover it from Recoverable Items in Outlook." +
            (check.Unreadable.Count == 0 ? string.Empty : $" Microsoft's record of {check.Unreadable.Count} copy(ies) could not be read ({check.UnreadableReason}), so they were sent anyway; if Microsoft had not recorded their removal yet the move does nothing, check the Action Center link.") +
            (relocated == 0 ? string.Empty : $" {relocated} copy(ies) were not in an Inbox before the removal and were left where they are."));
    }

    /// <summary>
    /// Microsoft's record is asynchronous, so a restore issued right after the removal would do nothing. Instead of guessing with a wait, the record is asked: copies it still places in an Inbox show that the removal is not recorded yet, and copies whose record cannot be read are collected with the reason.
    /// </summary>
    private RemovalCheck CheckRemovalIsRecorded(int orgItemId, List<RemediationPair> pairs)
    {
        // Groups the pairs by message id without regard to case, so Graph is read once per message
        // instead of once per copy.
        RemovalCheck result = new RemovalCheck();
        DateTime now = _utcNow();

        foreach (IGrouping<string, RemediationPair> onMessage in pairs.GroupBy(p => p.MessageId, StringComparer.OrdinalIgnoreCase))
        {
            AnalyzedEmailsResult? gathered = null;
            // This default text is kept when Graph returns null.
            string failure = "Microsoft Graph returned nothing";

            try
            {
                gathered = _microsoftOnlineServices.Value.GetAnalyzedEmails(orgItemId, onMessage.Key, now - LookupWindow, now);

                // An unavailable answer supplies its own error text, if it has one.
                if (gathered is { Available: false })
                {
                    failure = gathered.Error ?? failure;
                }
            }
            catch (Exception exception)
            {
                // A failed read is logged and not rethrown, so that message's copies count as
                // unreadable instead of stopping the restore.
                _taskManager.WriteError(exception, $"The analyzed email record of message {onMessage.Key} could not be read before a restore.");
                failure = "the read failed";
            }

            // When a message cannot be read, all its copies become unreadable. UnreadableReason is
            // overwritten, so only the last failure's text survives.
            if (gathered is not { Available: true })
            {
                result.Unreadable.AddRange(onMessage);
                result.UnreadableReason = failure;
                continue;
            }

            foreach (RemediationPair pair in onMessage)
            {
                // The recipient is matched after trimming and without regard to case, like the
                // trimmed Recipient stored by ResolvePairs. The first matching record is used.
                AnalyzedEmailRecord? record = gathered.Emails.FirstOrDefault(e => string.Equals(e.RecipientEmailAddress?.Trim(), pair.Recipient, StringComparison.OrdinalIgnoreCase));

                if (record == null)
                {
                    result.Unreadable.Add(pair);

                    // The no-record reason is used only when no earlier reason was set, though a
                    // later failed read can still overwrite it.
                    if (result.UnreadableReason.Length == 0)
                    {
                        result.UnreadableReason = "no record for the recipient";
                    }
                }
                else if (WasInInbox(record.LatestDeliveryLocation))
                {
                    // A copy whose record lists it outside an Inbox goes into neither list: its
                    // removal is recorded.
                    result.StillInInbox.Add(pair);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Result of CheckRemovalIsRecorded. Restore blocks on StillInInbox and reports Unreadable.
    /// </summary>
    private sealed class RemovalCheck
    {
        /// <summary>Copies whose record still places them in an Inbox, so a restore would do nothing: the record has not caught up yet.</summary>
        public List<RemediationPair> StillInInbox { get; } = [];

        /// <summary>Copies whose record could not be read, so they are restored anyway.</summary>
        public List<RemediationPair> Unreadable { get; } = [];

        /// <summary>
        /// A single reason for all unreadable copies, empty when every record was read.
        /// </summary>
        public string UnreadableReason { get; set; } = string.Empty;
    }

    /// <summary>
    /// Removes underscores and spaces, then checks for a prefix "inbox" without regard to case. "In
    /// box" and "INBOX" count as an Inbox, "Junk" does not, and null or blank does not.
    /// </summary>
    internal static bool WasInInbox(string location)
    {
        return !string.IsNullOrWhiteSpace(location) && location.Replace("_", string.Empty).Replace(" ", string.Empty).StartsWith("inbox", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Builds one request with one item per pair, leaving the sender's copy alone. It throws with
    /// Graph's error text when the outcome is null or not accepted, so callers only see accepted
    /// outcomes.
    /// </summary>
    private EmailRemediationOutcome Send(int orgItemId, string action, string severity, string displayName, string description, List<RemediationPair> pairs)
    {
        EmailRemediationRequest request = new EmailRemediationRequest
        {
            DisplayName = displayName,
            Description = description,
            Severity = severity,
            Action = action,
            RemediateSendersCopy = false,
            Items = pairs.Select(p => new EmailRemediationItem { NetworkMessageId = p.MessageId, RecipientEmailAddress = p.Recipient }).ToList(),
        };

        EmailRemediationOutcome outcome = _microsoftOnlineServices.Value.RemediateAnalyzedEmails(orgItemId, request);

        if (outcome == null || !outcome.Accepted)
        {
            throw new InvalidOperationException(outcome?.Error ?? "Microsoft Graph did not accept the remediation.");
        }

        return outcome;
    }

    /// <summary>
    /// Reads Graph once per id, and an unreadable id aborts the whole call. Records with a blank
    /// recipient are skipped, and the other recipients are trimmed.
    /// </summary>
    private List<RemediationPair> ResolvePairs(int orgItemId, List<string> ids)
    {
        DateTime now = _utcNow();
        List<RemediationPair> pairs = [];

        foreach (string id in ids)
        {
            AnalyzedEmailsResult gathered = _microsoftOnlineServices.Value.GetAnalyzedEmails(orgItemId, id, now - LookupWindow, now);

            if (gathered == null || !gathered.Available)
            {
                throw new InvalidOperationException($"The recipients of message {id} could not be read: {gathered?.Error ?? "Microsoft Graph returned nothing."}");
            }

            foreach (AnalyzedEmailRecord record in gathered.Emails)
            {
                if (!string.IsNullOrWhiteSpace(record.RecipientEmailAddress))
                {
                    pairs.Add(new RemediationPair
                    {
                        MessageId = id,
                        Recipient = record.RecipientEmailAddress.Trim(),
                        LocationBefore = record.LatestDeliveryLocation,
                        ActionBefore = record.LatestDeliveryAction,
                    });
                }
            }

            // The cap is checked after each message, before duplicates are merged. For example,
            // 300 copies of one message plus 250 of the next throws at 550, even if merging would
            // bring the count below 500.
            if (pairs.Count > MaxPairs)
            {
                throw new InvalidOperationException($"This campaign has more than {MaxPairs} recipient copies; split it into several approvals so every call stays reviewable.");
            }
        }

        // Keeps one pair per message id and recipient, compared in lowercase. The first record
        // wins, along with its location and action before the removal.
        pairs = pairs.GroupBy(p => (MessageId: p.MessageId, Recipient: p.Recipient.ToLowerInvariant())).Select(g => g.First()).ToList();

        // Throws when every message had only records with a blank recipient, or had no records at
        // all.
        if (pairs.Count == 0)
        {
            throw new InvalidOperationException("No analyzed email records were found for these NetworkMessageIds in the last 30 days: nothing to remediate.");
        }

        return pairs;
    }

    /// <summary>
    /// Returns null for a blank or unreadable JSON before-state and logs the JsonException. Other
    /// exceptions are not caught.
    /// </summary>
    private RemediationBeforeState? TryParse(string? json)
    {
        try
        {
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<RemediationBeforeState>(json!);
        }
        catch (JsonException exception)
        {
            _taskManager.WriteError(exception, "A recorded remediation before-state could not be read.");
            return null;
        }
    }

    /// <summary>
    /// A null array counts as empty, and blank entries are skipped. Any non-GUID entry throws and
    /// names the entry. For example, [" AB12...", "ab12...", ""] yields one id, and the sorted
    /// order gives the same list for the same set.
    /// </summary>
    private static List<string> NormalizeIds(string[] networkMessageIds)
    {
        List<string> result = (networkMessageIds ?? Array.Empty<string>())
            .Where(i => !string.IsNullOrWhiteSpace(i))
            .Select(i => TryNormalizeId(i, out string id) ? id : throw new ArgumentException($"'{i}' is not a NetworkMessageId: it must be a GUID.", nameof(networkMessageIds)))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(i => i, StringComparer.OrdinalIgnoreCase)
            .ToList();

        if (result.Count == 0)
        {
            throw new ArgumentException("Give at least one NetworkMessageId.", nameof(networkMessageIds));
        }

        if (result.Count > MaxMessages)
        {
            throw new ArgumentException($"At most {MaxMessages} messages per call; split a larger campaign into several approvals.", nameof(networkMessageIds));
        }

        return result;
    }

    /// <summary>
    /// Trims the value and accepts any format Guid.TryParse takes, such as braces or no hyphens. It
    /// writes the lowercase hyphenated "D" form, so "{AB12…}" and "ab12…" become the same string.
    /// </summary>
    internal static bool TryNormalizeId(string? value, out string id)
    {
        if (Guid.TryParse(value?.Trim(), out Guid guid))
        {
            id = guid.ToString("D", CultureInfo.InvariantCulture);
            return true;
        }

        // On failure the out value is empty, never null.
        id = string.Empty;
        return false;
    }
}
