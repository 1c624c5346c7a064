using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.GuardedActions;
using TalleRex.EnterpriseServer.Code.GuardedActions;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.EmailSubmission;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.EmailTriage;

/// <summary>
/// The remediation state an email triage operation records before it acts.
/// </summary>
public sealed class RemediationBeforeState
{
    /// <summary>The Message-ID headers the run acted on.</summary>
    public List<string> MessageIds { get; set; } = new();

    /// <summary>One entry per recipient of an affected message.</summary>
    public List<RemediationPair> Pairs { get; set; } = new();

    /// <summary>The requested action.</summary>
    public string Action { get; set; } = string.Empty;

    /// <summary>When the remediation was requested.</summary>
    public DateTime RequestedUtc { get; set; }
}

/// <summary>One entry of a remediation run: a recipient of an affected message.</summary>
public sealed class RemediationPair
{
    /// <summary>The Message-ID header of the affected message.</summary>
    public string MessageId { get; set; } = string.Empty;

    /// <summary>The recipient the message was reported for.</summary>
    public string Recipient { get; set; } = string.Empty;

    /// <summary>The folder the item was found in before the action.</summary>
    public string? LocationBefore { get; set; }

    /// <summary>What was done to the item before the action.</summary>
    public string? ActionBefore { get; set; }
}

/// <summary>
/// Builds a Microsoft Graph <c>emailThreats</c> submission and submits it as one organization: a
/// guarded email triage operation.
/// </summary>
/// <remarks>
/// <para>
/// The submission is <i>reporting</i>: the message is sent to Microsoft to be analyzed. No Tenant
/// Allow/Block List entry is created. A submission can not be undone, which is why the operation is
/// guarded.
/// </para>
/// <para>
/// The mailbox to name is the one holding the reported message, and it must be in one of the
/// organization's domains. The Message-ID is what identifies the message.
/// </para>
/// </remarks>
public sealed class EmailSubmissionService : IEmailSubmissionService
{
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServices;
    private readonly Defer<IOrganizationController> _organizationController;

    /// <summary>
    /// Creates the service from the Microsoft Online services controller and the organization controller.
    /// </summary>
    public EmailSubmissionService(
        Defer<IMicrosoftOnlineServicesController> microsoftOnlineServices,
        Defer<IOrganizationController> organizationController)
    {
        _microsoftOnlineServices = microsoftOnlineServices;
        _organizationController = organizationController;
    }

    /// <summary>
    /// The accepted verdicts, mapped to the Graph <c>emailThreatCategory</c> value. <c>phish</c> is
    /// accepted as an alias for <c>phishing</c>.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> Categories = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        ["notJunk"] = "notJunk",
        ["spam"] = "spam",
        ["phish"] = "phishing",
        ["phishing"] = "phishing"
    };

    /// <inheritdoc />
    public GuardedActionResult Submit(int orgItemId, string mailbox, string internetMessageId, string verdict, IGuardedActionContext context)
    {
        // The verdict is checked first and the match ignores case, so "Phish" and "SPAM" are
        // accepted; "phish" and "phishing" both become the Graph value "phishing". An empty or
        // unknown verdict fails before any other input is looked at.
        if (string.IsNullOrWhiteSpace(verdict) || !Categories.TryGetValue(verdict.Trim(), out string? category))
        {
            throw new ArgumentException("The verdict must be notJunk, spam or phish.", nameof(verdict));
        }

        // A null mailbox becomes an empty string so that the address check rejects it with an
        // ArgumentException rather than a null reference.
        string subject = mailbox?.Trim() ?? string.Empty;
        if (!EmailTriageRules.IsValidAddress(subject))
        {
            throw new ArgumentException("The mailbox must be an email address.", nameof(mailbox));
        }

        if (!EmailTriageRules.IsValidMessageId(internetMessageId))
        {
            throw new ArgumentException("The internetMessageId must be the Message-ID header value of the message.", nameof(internetMessageId));
        }

        // The domain check runs after the address check because the domain is only taken from a
        // valid address. A mailbox outside the organization's domains fails before anything is
        // recorded or submitted.
        if (!EmailTriageTenant.Domains(_organizationController.Value, orgItemId).Contains(EmailTriageRules.DomainOf(subject)))
        {
            throw new InvalidOperationException(
                "The mailbox is not in one of this organization's domains; a message is only reported from the organization's own mailboxes.");
        }

        // The Message-ID is trimmed only after it has passed validation, and the trimmed value is
        // both recorded and submitted, so the before state and the request always agree.
        string messageId = internetMessageId.Trim();
        // The before state is captured before the submission because a submission can not be
        // undone; a failed submission still leaves this record.
        context.CaptureBeforeState(new { Mailbox = subject, MessageId = messageId, Category = category });

        // Category can not be null here: the verdict check above throws whenever the lookup fails.
        EmailThreatSubmissionOutcome outcome = _microsoftOnlineServices.Value.SubmitEmailThreat(orgItemId, new EmailThreatSubmissionRequest
        {
            Mailbox = subject,
            InternetMessageId = messageId,
            Category = category!
        });

        // A null outcome and an outcome that was not submitted are both treated as failure, so the
        // result is only set after a submission was created.
        if (outcome is null || !outcome.Submitted)
        {
            throw new InvalidOperationException(outcome?.Error ?? "Microsoft Graph did not create the submission.");
        }

        // Status, result category and detail are each left out when empty; for example, with no
        // status the text goes straight from the submission id to Microsoft's result.
        string result =
            $"Reported the message {messageId} in {subject} to Microsoft as {category}; submission {outcome.SubmissionId}" +
            $"{(string.IsNullOrEmpty(outcome.Status) ? string.Empty : ", status " + outcome.Status)}" +
            $"{(string.IsNullOrEmpty(outcome.ResultCategory) ? string.Empty : ", Microsoft's result: " + outcome.ResultCategory)}" +
            $"{(string.IsNullOrEmpty(outcome.ResultDetail) ? string.Empty : " (" + outcome.ResultDetail + ")")}.";

        context.SetResult(result);

        // Only more than one matching message adds a note; one or zero adds nothing.
        string ambiguity = outcome.MatchingMessages > 1
            ? $"The mailbox holds {outcome.MatchingMessages} messages with this Message-ID; the newest was reported. "
            : string.Empty;

        // The subject is cut to 120 characters to keep the detail text bounded.
        return GuardedActionResult.Done(result,
            $"submission id {outcome.SubmissionId}; subject {EmailTriageRules.Truncate(outcome.Subject, 120)}; " +
            $"sender {outcome.Sender}; {ambiguity}" +
            "A submission can not be undone. It reports the message only: no Tenant Allow/Block List entry was created.");
    }
}
