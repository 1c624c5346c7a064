using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

/// <summary>
/// The bulk approval mails' entry lists (CheckInApprovalService.BulkAndOvertimeMails): per head request one entry of its employee (the
/// account of its check-ins) with the hours and the check-ins, IsApproved when every head request is approved, and the
/// param set's sender (the acting user) under the name the template reads. Texts are HTML-encoded here, as the lists'
/// members are not encoded by the mailer.
/// </summary>
public static class ApprovalEmailHelper
{
    /// <summary>BulkChangeRequestApprovalEmailForAuthorizer: #ApprovedEntries# (#entry.Username# ...), #AuthorizerUser.FullName#, #IsApproved#.</summary>
    public static void AddBulkDecisionResultParamSets<TOwner>(ParamSet paramSets, Dictionary<int, TOwner> requestOwners, int[] headRequestIds, EnterpriseServerContext db)
    {
        var hours = new CheckInHoursCalculationService();
        var entries = new List<DailyChangeRequestEntry>();
        var heads = HeadRequests(db, headRequestIds);
        foreach (var head in heads)
        {
            var children = CheckInApprovalService.GetDecryptedChildRequests(db,
                db.CheckInApprovalRequests.Where(x => x.DailyGroupId == head.Id && x.TimeEntryPointId != null).OrderBy(x => x.CreatedAt));
            var first = children.FirstOrDefault(x => x.TimeEntryPoint?.TimeEntry?.Account != null);
            if (first == null)
                continue;

            var (hoursFrom, hoursTo) = hours.CalculateHoursRange(db, head);
            entries.Add(new DailyChangeRequestEntry
            {
                Username = Encode(first.TimeEntryPoint.TimeEntry.Account.DisplayName),
                Email = Encode(first.TimeEntryPoint.TimeEntry.Account.PrimaryEmailAddress),
                DateForApproval = first.TimeEntryPoint.TimeEntry.StartDate.ToString("MM/dd/yyyy"),
                OriginalTotalHours = hoursFrom.GetValueOrDefault().ToString("F2"),
                NewTotalHours = (hoursTo ?? hoursFrom.GetValueOrDefault()).ToString("F2"),
                CheckIns = CheckIns(db, children)
            });
        }

        paramSets.Add("ApprovedEntries", [new RenderParam(entries)]);
        AddDecision(paramSets, "AuthorizerUser", heads);
    }

    /// <summary>
    /// The weekly overtime mails (BulkWeeklyOvertimeApprovalEmailForAuthorizer's model): #ApprovedOvertimeEntries#
    /// (#entry.FullName#, #entry.WeekRange#, #entry.TotalHours#, #entry.OvertimeHours# ...), #ManagerUser.FullName#, #IsApproved#.
    /// </summary>
    public static void AddBulkWeeklyOvertimeResultParamSets<TOwner>(ParamSet paramSets, Dictionary<int, TOwner> requestOwners, int[] headRequestIds, EnterpriseServerContext db)
    {
        var hours = new CheckInHoursCalculationService();
        var entries = new List<WeeklyOvertimeEntry>();
        var heads = HeadRequests(db, headRequestIds);
        foreach (var head in heads)
        {
            var children = CheckInApprovalService.GetDecryptedChildRequests(db,
                db.CheckInApprovalRequests.Where(x => x.WeeklyGroupId == head.Id && x.TimeEntryPointId != null).OrderBy(x => x.CreatedAt));
            var account = children.Select(x => x.TimeEntryPoint?.TimeEntry?.Account).FirstOrDefault(a => a != null);
            if (account == null)
                continue;

            double totalHours = 0, overtimeHours = 0;
            if (head.WeekRangeStart.HasValue && head.WeekRangeEnd.HasValue)
            {
                totalHours = hours.CalculateTotalWeeklyHours(db, account.AccountID, head.WeekRangeStart.Value, head.WeekRangeEnd.Value);
                overtimeHours = hours.CalculateOvertimeHours(db, account.AccountID, head.WeekRangeStart.Value, head.WeekRangeEnd.Value).overtimeHours;
            }

            entries.Add(new WeeklyOvertimeEntry
            {
                FullName = Encode(account.DisplayName),
                Email = Encode(account.PrimaryEmailAddress),
                WeekRange = head.WeekRangeStart.HasValue && head.WeekRangeEnd.HasValue
                    ? $"{head.WeekRangeStart.Value:M/dd/yyyy} - {head.WeekRangeEnd.Value:M/dd/yyyy}"
                    : string.Empty,
                TotalHours = totalHours.ToString("F2"),
                OvertimeHours = overtimeHours.ToString("F2"),
                CheckIns = CheckIns(db, children)
            });
        }

        paramSets.Add("ApprovedOvertimeEntries", [new RenderParam(entries)]);
        AddDecision(paramSets, "ManagerUser", heads);
    }

    private static List<CheckInApprovalRequestsEntity> HeadRequests(EnterpriseServerContext db, int[] headRequestIds) =>
        db.CheckInApprovalRequests.Where(x => headRequestIds.Contains(x.Id)).OrderBy(x => x.Id).ToList();

    private static void AddDecision(ParamSet paramSets, string senderName, List<CheckInApprovalRequestsEntity> heads)
    {
        paramSets.Add("IsApproved", [new RenderParam(heads.Count > 0 && heads.All(x => x.Status == "Approved"))]);
        paramSets.Add(senderName + ".FullName", [new RenderParam((paramSets.Sender as UsersDecryptedEntity)?.FullName ?? string.Empty, MustEncodeValue: true)]);
    }

    /// <summary>
    /// The check-ins of a group's requests (check-outs, type 1, left out): the hours worked from each point, the
    /// customer (its company name, else user name, else full name), site, tickets and comment.
    /// </summary>
    internal static List<CheckInEntryInfo> CheckIns(EnterpriseServerContext db, List<CheckInApprovalRequestsEntity> children)
    {
        var result = new List<CheckInEntryInfo>();
        foreach (var point in children.Select(x => x.TimeEntryPoint).Where(p => p?.TimeEntry != null && p.Type != 1))
        {
            var links = point.TimeEntryLinks ?? new List<TimeEntryLinksEntity>();
            var customerId = links.Where(x => x.Type == 1).Select(x => x.Value).FirstOrDefault();
            var customer = customerId == null ? null
                : db.OpenCryptoKey(() => db.UsersDecrypted.FirstOrDefault(x => x.UserID == customerId.Value));
            var customerName = !string.IsNullOrEmpty(customer?.CompanyName) ? customer.CompanyName
                : !string.IsNullOrEmpty(customer?.Username) ? customer.Username
                : customer?.FullName ?? string.Empty;

            result.Add(new CheckInEntryInfo
            {
                TimeForApproval = CheckInApprovalService.GetHoursFormatted(point.TimeEntry, point.Date),
                Customer = Encode(customerName),
                Site = ((TimeEntrySite)point.Site).ToString(),
                Tickets = string.Join(", ", links.Where(x => x.Type == 0).Select(x => x.Value.ToString())),
                Reason = Encode(customerName),
                Comment = Encode(point.Comment)
            });
        }
        return result;
    }

    private static string Encode(string text) => WebUtility.HtmlEncode(text ?? string.Empty);
}
