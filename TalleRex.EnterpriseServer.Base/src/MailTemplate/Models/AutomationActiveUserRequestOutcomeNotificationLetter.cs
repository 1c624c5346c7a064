/*
 * Mail template model for the outcome of an automation active user request. Its members and
 * derived flags match those of the decision letter model.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class AutomationActiveUserRequestOutcomeNotificationLetter : StatementModel
{
    public AutomationRequestSource RequestSource { get; set; }

    public AutomationActiveUserRequestType RequestType { get; set; }

    public AutomationActiveUserRequestStatus RequestStatus { get; set; }

    // --- Template variables ---
    public string UserFirstName { get; set; }
    public string AuthorizerFullName { get; set; }
    public string RequestedFullName { get; set; }
    public string RequestedEmail { get; set; }
    public string OrganizationName { get; set; }
    public DateTime SubmittedDate { get; set; }

    // --- Rejection-specific ---
    public string RejectionReason { get; set; }
    public string ConnectWiseTicketNumber { get; set; }

    public Dictionary<string, string> UserProperties { get; set; }

    public bool IsRejected => RequestStatus == AutomationActiveUserRequestStatus.Rejected;

    /// <summary>
    /// Properties show only when the request is neither rejected nor a delete. A rejected request
    /// of any type hides them, as does a delete request in any status.
    /// </summary>
    public bool ShowUserProperties =>
        RequestStatus != AutomationActiveUserRequestStatus.Rejected &&
        RequestType != AutomationActiveUserRequestType.Delete;

    // --- Template-bound status fields ---
    public string ActivationDate { get; set; }

    public string ScheduledDisableDate { get; set; }

    /// <summary>
    /// Null and empty strings both count as no date, so a caller can leave a date unset or set it
    /// to "".
    /// </summary>
    public bool HasActivationDate => !string.IsNullOrEmpty(ActivationDate);

    public bool HasScheduledDisableDate => !string.IsNullOrEmpty(ScheduledDisableDate);
}
