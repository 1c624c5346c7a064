/*
 * Mail template model asking an authorizer to act on an automation active user request, with
 * request details, an approval link and optional dates.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class AutomationActiveUserRequestNotificationLetter : StatementModel
{
    public string AuthorizerFirstName { get; set; }

    public AutomationRequestSource RequestSource { get; set; }

    public AutomationActiveUserRequestType RequestType { get; set; }

    public string RequestedFullName { get; set; }

    public string RequestedEmail { get; set; }

    public string OrganizationName { get; set; }

    public DateTime SubmittedDate { get; set; }

    public Dictionary<string, string> Details { get; set; }

    public string ApprovalLink { get; set; }

    // --- Template-bound status fields ---
    public string ActivationDate { get; set; }

    public string ScheduledDisableDate { get; set; }

    /// <summary>
    /// A date counts as present only when the string is neither null nor empty.
    /// </summary>
    public bool HasActivationDate => !string.IsNullOrEmpty(ActivationDate);

    public bool HasScheduledDisableDate => !string.IsNullOrEmpty(ScheduledDisableDate);
}
