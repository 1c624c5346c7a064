/*
 * Builds one weekly overtime result email that covers several head approval requests and sends a
 * copy to each authorizer recipient. Head records are loaded first, and the overall approved flag
 * is taken from all of them. Each head's child records then supply the employee's identity and the
 * per-entry check-in rows, and the head supplies the week range and hours. A single shared model
 * collects one entry per usable head, and its recipient field is overwritten before each send.
 */
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using System.Diagnostics.CodeAnalysis;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService
{
    /// <summary>
    /// Sends a bulk weekly overtime approval/denial email to authorizers.
    /// Fetches the head approval request records from the database, collects all child request data,
    /// and sends a single email to each authorizer recipient.
    /// </summary>
    /// <param name="db">Database context</param>
    /// <param name="headRequestIds">Array of head request IDs to include in the email</param>
    /// <param name="currentAuthorizer">The authorizer who took the action</param>
    /// <param name="recipients">Authorizer recipients to send the email to</param>
    /// <param name="mailTemplate">Pre-loaded email template (HTML + subject) for the approval result</param>
    public async Task SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync(EnterpriseServerContext db, int[] headRequestIds,
        UsersDecryptedEntity currentAuthorizer, UsersDecryptedEntity[] recipients, MailTemplateItem mailTemplate)
    {
        Logger.Write($"SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync: Starting for {headRequestIds.Length} head request(s)");

        // 1. Fetch all head requests to determine the overall status
        var headRequests = new List<CheckInApprovalRequestsEntity>();
        // Each ID is queried separately, and only rows without a TimeEntryPointId count as heads.
        // IDs that match nothing are skipped silently, and an ID repeated in the array adds the
        // same head twice.
        foreach (int headRequestId in headRequestIds)
        {
            CheckInApprovalRequestsEntity? headRequest = await db.CheckInApprovalRequests
                .FirstOrDefaultAsync(x => x.Id == headRequestId && x.TimeEntryPointId == null);
            if (headRequest != null)
            {
                headRequests.Add(headRequest);
            }
        }

        // If none of the IDs resolve to a head, the method returns without sending anything.
        if (!headRequests.Any())
        {
            Logger.Write($"SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync: No head requests found in database, exiting");
            return;
        }

        // 2. Build the shared bulk model from already-loaded entities
        BulkWeeklyOvertimeApprovalEmailForAuthorizer bulkModel =
            new()
            {
                IsApproved = headRequests.All(x => x.Status == "Approved"),
                ManagerUser = new ApprovalRequestUserInfo { FullName = $"{currentAuthorizer.FirstName} {currentAuthorizer.LastName}".Trim() },
                ApprovedOvertimeEntries = new()
            };

        // Each head contributes at most one employee entry, and heads are processed in the order
        // they were loaded.
        foreach (CheckInApprovalRequestsEntity headRequest in headRequests)
        {
            // 3. Fetch child request records and decrypt TimeEntryPoint
            List<DecryptedChildRequestData> decryptedRanges = db.OpenCryptoKey(() =>
                db.CheckInApprovalRequests
                    .Where(x => x.ParentRequestId == headRequest.Id && x.TimeEntryPointId != null)
                    .Select(x => new DecryptedChildRequestData
                    {
                        Id = x.Id,
                        UserId = x.UserId,
                        Type = (int)x.Type,
                        ManagerId = x.ManagerId,
                        Status = x.Status,
                        LastActionDate = x.LastActionDate,
                        RejectionReason = x.RejectionReason,
                        ConfirmationToken = x.Secret,
                        TimeWeekRange = new DateRange() { StartDate = x.WeekRangeStart, EndDate = x.WeekRangeEnd },
                        TimeEntryPointId = x.TimeEntryPointId,
                        TimeEntryPoint = x.TimeEntryPoint,
                        UserEmail = x.User.EmailAddress,
                        UserFirstName = x.User.FirstName,
                        UserLastName = x.User.LastName
                    })
                    .ToList()
            );

            // A head with no child rows is left out of the email entirely.
            if (!decryptedRanges.Any()) continue;

            // The employee's name and email are taken from the first child row, and the later rows
            // only supply check-in details.
            DecryptedChildRequestData firstChild = decryptedRanges.First();
            // A head whose first child has no email is dropped, even if its other children have
            // data.
            if (string.IsNullOrEmpty(firstChild.UserEmail)) continue;

            // 4. Calculate total and overtime hours once per head request
            (double totalHours, double? overtimeHours) = CalculateOvertimeHours(db, headRequest);

            // 5. Build day entries
            DayEntryApprovalInfo dayEntries = new();

            // One check-in row is produced per child, except children whose entry point is of type
            // CheckedIn. If every child is skipped, the employee entry below still appears with an
            // empty CheckIns list.
            foreach (DecryptedChildRequestData dayEntry in decryptedRanges)
            {
                TimeEntryPointsEntity? entryPoint = dayEntry.TimeEntryPoint;
                if (entryPoint?.Type == (int)TimeEntryType.CheckedIn) continue;

                // Every Ticket link value is converted to text and later joined with ", ", so
                // links 12 and 15 become "12, 15".
                List<string>? ticketLinks = entryPoint?.TimeEntryLinks
                    .Where(x => x.Type == TimeEntryLinkType.Ticket)
                    .Select(x => x.Value.ToString())
                    .ToList();

                // Only the first Customer link is used, and its value is treated as a user ID that
                // is looked up in Users.
                int? customerId = entryPoint?.TimeEntryLinks
                    .Where(x => x.Type == TimeEntryLinkType.Customer)
                    .Select(x => (int?)x.Value)
                    .FirstOrDefault();

                string customerName = string.Empty;
                if (customerId.HasValue)
                {
                    // The customer lookup runs once per check-in row, so the same customer can be
                    // queried several times for one head.
                    UsersDecryptedEntity? customer = db.OpenCryptoKey(() =>
                        db.Users.FirstOrDefault(x => x.Id == customerId.Value));

                    if (customer != null)
                    {
                        // The display name falls back in order from CompanyName to Username to
                        // FullName. If all three are empty, or the user is not found, the name
                        // stays empty.
                        customerName = !string.IsNullOrEmpty(customer.CompanyName)
                            ? customer.CompanyName
                            : !string.IsNullOrEmpty(customer.Username)
                                ? customer.Username
                                : !string.IsNullOrEmpty(customer.FullName)
                                    ? customer.FullName
                                    : string.Empty;
                    }
                }

                dayEntries.CheckIns.Add(new()
                {
                    TimeForApproval = GetHoursFormatted(entryPoint?.TimeEntry, entryPoint?.Date),
                    Customer = customerName,
                    Site = ((TimeEntrySite)entryPoint?.Site).ToString(),
                    Tickets = string.Join(", ", ticketLinks!),
                    Reason = customerName,
                    Comment = entryPoint!.Comment ?? string.Empty
                });
            }

            // 6. Add to bulk model
            string weekRange = headRequest.WeekRangeStart.HasValue && headRequest.WeekRangeEnd.HasValue
                ? $"{headRequest.WeekRangeStart.Value:M/dd/yyyy} - {headRequest.WeekRangeEnd.Value:M/dd/yyyy}"
                : string.Empty;

            // The week range uses the M/dd/yyyy format, so the month has no leading zero and the
            // day is always two digits. If either bound is missing, the range is empty. TotalHours
            // uses two decimals, so 42.5 becomes "42.50". A null overtime result from
            // CalculateOvertimeHours is shown as "∞".
            bulkModel.ApprovedOvertimeEntries.Add(new()
            {
                FullName = $"{firstChild.UserFirstName} {firstChild.UserLastName}".Trim(),
                Email = firstChild.UserEmail,
                WeekRange = weekRange,
                TotalHours = totalHours.ToString("F2"),
                OvertimeHours = overtimeHours?.ToString("F2") ?? "∞",
                CheckIns = dayEntries.CheckIns
            });
        }

        // If every head was skipped above, no email is sent at all.
        if (!bulkModel.ApprovedOvertimeEntries.Any())
        {
            Logger.Write($"SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync: No approved overtime entries to send, exiting");
            return;
        }

        Logger.Write($"SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync: Sending emails to {recipients.Length} recipient(s) for {bulkModel.ApprovedOvertimeEntries.Count} overtime entries");

        // 7. Send one email per recipient
        foreach (UsersDecryptedEntity recipient in recipients)
        {
            // The same model instance is reused for every recipient, so User must be set before
            // GetTemplateHashtable is called. Each recipient therefore gets identical overtime
            // entries and differs only in the greeting name.
            bulkModel.User = new UserInfo { FirstName = recipient.FirstName };
            TemplateHashtable templateData = bulkModel.GetTemplateHashtable(Settings, OrgSettings);

            Logger.Write($"SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync: Sending email to {recipient.Email}");

            // The same template subject, body and sender are used for each recipient, and every
            // message is sent with high priority.
            SendMessage(templateData, mailTemplate.Subject, mailTemplate.HtmlBody,
                mailTemplate.From, recipient.Email, MailPriority.High);
        }

        Logger.Write($"SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync: Completed");
    }
}
