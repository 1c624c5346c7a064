/*
 * Describes one Mailchimp sync action and decides whether its error counts as a real failure.
 */
using System.Collections.Generic;
using System.Linq;
using TalleRex.Base.Extensions;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class MailchimpSyncReportItem
{
    /// <summary>
    /// Substrings of error messages that are treated as non-errors; matching uses string.Contains,
    /// so it is case-sensitive.
    /// </summary>
    private readonly List<string> _ignoredErrorMessages = new()
    {
        "is in a compliance state due to unsubscribe, bounce, or compliance review and cannot be subscribed",
        "This list member cannot be removed. Please contact support"
    };

    public string Action { get; set; }
    public string OrganizationName { get; set; }
    public string UserPrincipalName { get; set; }
    public string ErrorMessage { get; set; }

    /// <summary>
    /// True only when ErrorMessage is not empty and contains none of the ignored texts. For
    /// example, a message holding "This list member cannot be removed. Please contact support"
    /// yields false.
    /// </summary>
    public bool IsError
    {
        get
        {
            return !ErrorMessage.IsNullOrEmpty() && _ignoredErrorMessages.All(ignored => !ErrorMessage.Contains(ignored));
        }
    }
}
