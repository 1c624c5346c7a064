/*
 * Summarizes a Mailchimp list sync. ReportItems, HasError, ResultMessage and the three counts are
 * computed from LogItems on each read, so LogItems must be set before any of them is used.
 */
using System.Linq;
using TalleRex.Base.Extensions;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models;

public class MailchimpSyncReportLetter : StatementModel
{
    public const string DeleteAction = "Delete";
    public const string AddAction = "Add";
    public const string UpdateAction = "Update";

    public MailchimpSyncReportItem[] LogItems { get; set; }

    public MailchimpSyncReportItem[] ReportItems => LogItems.Where(i => i.IsError).ToArray();

    public bool HasError => LogItems.Any(i => i.IsError);

    public string ResultMessage => HasError ? "Failed" : "Success";

    public int NumberOfRemoved => LogItems.Count(item => !item.IsError && item.Action == DeleteAction);

    /// <summary>
    /// Action must equal "Add" exactly, and ignored errors still count as successes. For example,
    /// one clean Add plus one Add with an ignored message gives NumberOfAdded 2.
    /// </summary>
    public int NumberOfAdded => LogItems.Count(item => !item.IsError && item.Action == AddAction);

    public int NumberOfUpdated => LogItems.Count(item => !item.IsError && item.Action == UpdateAction);
    public string ListName { get; set; }
    public string ListId { get; set; }
}
