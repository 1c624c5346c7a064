/*
 * Releases or deletes one Exchange Online quarantine message for an organization once it passes a
 * set of checks. Release and Delete follow the same path. Load trims the identity, checks its
 * format and fetches the message. EnsureOrganizationMessage confirms the message is inbound email
 * addressed only to the organization's domains. The message is then snapshotted onto the guarded
 * action context, the Exchange Online controller is called, and a result is set. Release also
 * refuses blank or never-released types, drops the false-positive flag for non-spam, and skips the
 * call when the message is already released to every recipient.
 */
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;

/// <summary>Quarantine releases and deletions for the Email Triage guarded actions.</summary>
public sealed class QuarantineActionService : IQuarantineActionService
{
    /// <summary>
    /// Release puts this text both in the context result and in the returned notes.
    /// </summary>
    public const string RollbackNote = "A release can not be undone; the compensating action is RemediateEmail (soft delete of the delivered copies).";

    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
    private readonly Defer<IOrganizationController> _organizationController;

    /// <summary>Malware and high confidence phish: the quarantine types this tool never releases, whatever the approval or the caller says. Microsoft releases these only through an administrator's own submission in the Defender portal.</summary>
    public static readonly string[] NeverReleased = ["Malware", "HighConfPhish", "SPOMalware"];

    public QuarantineActionService(
        Defer<IExchangeOnlineController> exchangeOnlineController,
        Defer<IOrganizationController> organizationController)
    {
        _exchangeOnlineController = exchangeOnlineController;
        _organizationController = organizationController;
    }

    public GuardedActionResult Release(int orgItemId, string identity, bool reportFalsePositive, bool allowSender, IGuardedActionContext context)
    {
        // The out parameter replaces the caller's identity with the trimmed one, so the request
        // and the summary below use the cleaned value.
        var message = Load(orgItemId, identity, out identity);
        var type = TypeOf(message);
        // This runs before anything is recorded or sent: a blank type can not be compared with
        // NeverReleased, so the message is refused rather than assumed harmless.
        if (string.IsNullOrWhiteSpace(type))
        {
            throw new InvalidOperationException("Exchange Online did not report the quarantine type of this message, so it can not be checked against the types this tool never releases (malware, high confidence phish); it is not released.");
        }
        // The comparison ignores case, so a reported type of "malware" or "highconfphish" is
        // refused too.
        if (NeverReleased.Any(x => string.Equals(x, type, StringComparison.OrdinalIgnoreCase)))
        {
            throw new InvalidOperationException("A " + type + " quarantine message is never released by this tool, whatever the approval says. Microsoft only releases malware and high confidence phish through an administrator's submission in the Defender portal.");
        }
        // The before state is captured only after every check has passed, so a refused message
        // leaves no snapshot on the context.
        EnsureOrganizationMessage(orgItemId, message);
        context.CaptureBeforeState(BeforeState(message));

        var notes = new List<string>();
        // A local copy lets the request carry the adjusted flag while the summary tests what was
        // actually sent.
        var falsePositive = reportFalsePositive;
        // Microsoft accepts ReportFalsePositive only for quarantined spam; on anything else it is dropped rather than failing the whole guarded action.
        if (falsePositive && !string.Equals(type, "Spam", StringComparison.OrdinalIgnoreCase))
        {
            falsePositive = false;
            notes.Add("ReportFalsePositive was not sent: Microsoft accepts it only for quarantined spam, and this message is " + type + ".");
        }

        // A message counts as fully released when there are at least as many released users as
        // recipients. For example, 3 recipients with 3 released users returns here without calling
        // Exchange Online. A null or empty recipient list still needs at least 1 released user,
        // because of Math.Max.
        if (message.Released && message.ReleasedUser is not null
            && message.ReleasedUser.Count >= Math.Max(1, message.RecipientAddress?.Count ?? 1))
        {
            context.SetResult("Already released before this call; nothing was sent again.");
            return GuardedActionResult.Done("The message was already released to all its recipients; nothing was sent again.", Details(message, notes));
        }

        // Every release goes to all recipients, and the tool offers no per-recipient release.
        _exchangeOnlineController.Value.ReleaseQuarantineMessage(orgItemId, new ReleaseQuarantineMessageRequest
        {
            Identity = identity,
            ReleaseToAll = true,
            ReportFalsePositive = falsePositive,
            AllowSender = allowSender
        });
        // The clauses are appended only when the matching flag was sent, giving for example "...
        // to 2 recipient(s), sender allowed."
        var summary = $"Released quarantine message {identity} ({type}) to {message.RecipientAddress?.Count ?? 0} recipient(s)"
            + (falsePositive ? ", reported as a false positive" : string.Empty)
            + (allowSender ? ", sender allowed" : string.Empty) + ".";
        context.SetResult(summary + " " + RollbackNote);
        notes.Add(RollbackNote + " If the message turns out to be a phish, also block the sender.");
        return GuardedActionResult.Done(summary, Details(message, notes));
    }

    public GuardedActionResult Delete(int orgItemId, string identity, IGuardedActionContext context)
    {
        // Delete applies no type restriction; the type is used only in the summary and may be an
        // empty string.
        var message = Load(orgItemId, identity, out identity);
        var type = TypeOf(message);
        EnsureOrganizationMessage(orgItemId, message);
        context.CaptureBeforeState(BeforeState(message));

        _exchangeOnlineController.Value.DeleteQuarantineMessage(orgItemId, new DeleteQuarantineMessageRequest { Identity = identity });
        var summary = $"Deleted quarantine message {identity} ({type}) for {message.RecipientAddress?.Count ?? 0} recipient(s) (not a hard delete).";
        context.SetResult(summary);
        return GuardedActionResult.Done(summary, Details(message, []));
    }

    private ExchangeOnlineQuarantineMessage Load(int orgItemId, string identity, out string cleanIdentity)
    {
        // A null identity becomes an empty string before the format check, so the error comes from
        // the check and not from a null dereference.
        cleanIdentity = identity?.Trim() ?? string.Empty;
        if (!EmailTriageRules.IsQuarantineIdentity(cleanIdentity))
        {
            throw new ArgumentException("The identity must be a quarantine identity in the form GUID\\GUID, as returned by the quarantine search.", nameof(identity));
        }
        var message = _exchangeOnlineController.Value.GetQuarantineMessageByIdentity(orgItemId, cleanIdentity);
        if (message is null)
        {
            throw new InvalidOperationException("Exchange Online has no quarantine message with this identity: it may have been released, deleted or expired.");
        }
        return message;
    }

    /// <summary>Acts only on inbound email sent to this organization: a quarantine item addressed outside the organization's domains is refused.</summary>
    private void EnsureOrganizationMessage(int orgItemId, ExchangeOnlineQuarantineMessage message)
    {
        // A blank EntityType is let through; only a value other than "Email" is refused.
        if (!string.IsNullOrWhiteSpace(message.EntityType)
            && !string.Equals(message.EntityType, "Email", StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException("Only email is handled here; this quarantine item is " + message.EntityType + ".");
        }
        // Only an explicit "Outbound" is refused; a null or other direction passes.
        if (string.Equals(message.Direction, "Outbound", StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException("This is an outbound message: this tool handles inbound quarantine only.");
        }
        var recipients = message.RecipientAddress ?? [];
        // A null recipient list is treated as empty and refused, because ownership can not be
        // shown.
        if (recipients.Count == 0)
        {
            throw new InvalidOperationException("The quarantine message names no recipient, so it can not be tied to this organization.");
        }
        var domains = EmailTriageTenant.Domains(_organizationController.Value, orgItemId);
        var outsiders = recipients.Where(x => !domains.Contains(EmailTriageRules.DomainOf(x))).ToList();
        if ( outsiders.Count > 0)
        {
            throw new InvalidOperationException("The message has recipients outside this organization's domains; it is not handled here.");
        }
    }

    /// <summary>
    /// Prefers Type and falls back to QuarantineTypes, then to an empty string.
    /// </summary>
    private static string TypeOf(ExchangeOnlineQuarantineMessage message) =>
        string.IsNullOrWhiteSpace(message.Type) ? message.QuarantineTypes ?? string.Empty : message.Type;

    /// <summary>
    /// Expires left at its default value is recorded as null rather than converted as a real time.
    /// </summary>
    private static object BeforeState(ExchangeOnlineQuarantineMessage m) => new
    {
        m.Identity,
        m.MessageId,
        m.SenderAddress,
        m.RecipientAddress,
        m.Subject,
        Type = TypeOf(m),
        m.PolicyName,
        m.TagName,
        m.Released,
        m.ReleaseStatus,
        m.ReleasedUser,
        ReceivedTime = EmailTriageRules.AsUtc(m.ReceivedTime),
        Expires = m.Expires == default ? (DateTime?)null : EmailTriageRules.AsUtc(m.Expires)
    };

    /// <summary>
    /// The subject is cut to 120 characters and at most the first 10 recipients are listed; any
    /// notes follow after "; " and are joined with spaces.
    /// </summary>
    private static string Details(ExchangeOnlineQuarantineMessage m, List<string> notes) =>
        $"identity {m.Identity}; sender {m.SenderAddress}; subject {EmailTriageRules.Truncate(m.Subject, 120)}; recipients {string.Join(", ", (m.RecipientAddress ?? []).Take(10))}"
        + (notes.Count == 0 ? string.Empty : "; " + string.Join(" ", notes));
}
