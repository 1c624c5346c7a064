/*
 * Builds check-in approval data from the database and emails approval results to authorizers, with
 * every query running on a context the caller passes in. GetApprovalRequestById reads one request
 * and counts its pending child requests. SendBulkDailyApprovalResultForAuthorizersAsync loads head
 * requests and reads their child rows' user data inside OpenCryptoKey. It then groups the children
 * by account into entries with check-in rows. Finally it reuses one letter object for every
 * recipient, changing only the recipient's first name before each message is rendered and sent.
 */
using System.Linq.Expressions;
using System.Net.Mail;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using TalleRex.Providers.Base;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService(
    ConnectWiseService connectWiseService,
    UserService userService,
    ParserService parserService,
    Configuration configuration,
    EmailSendService emailSendService,
    IHubContext<NotificationHub, INotificationClient> notificationHubContext,
    IDbContextFactory<EnterpriseServerContext> dbContextFactory,
    ITimeProvider timeProvider) : ICheckInApprovalService
{
    private readonly ITimeProvider _timeProvider = timeProvider;

    /// <summary>
    /// Throws TalleRexException with CheckInApprovalRequestNotFound when no row has the id;
    /// otherwise returns the request's key fields plus a count of its children.
    /// </summary>
    public async Task<CheckInApprovalRequestDetail> GetApprovalRequestById(
        EnterpriseServerContext db,
        int id)
    {
        // Projecting to an anonymous type reads only these columns, and the child collection in
        // the projection is loaded by the same query.
        var row = await db.CheckInApprovalRequests
            .Where(x => x.Id == id)
            .Select(x => new
            {
                x.Id,
                x.Status,
                x.RequestedByUserId,
                x.TimeEntryPointId,
                x.ChildCheckInApprovalRequests
            })
            .FirstOrDefaultAsync();

        if (row == null)
        {
            throw new TalleRexException(ExceptionCode.CheckInApprovalRequestNotFound);
        }

        // Only Pending children count: children Pending, Approved and Pending give 2.
        var childCount = row.ChildCheckInApprovalRequests.Count(x => x.Status == CheckInApprovalStatus.Pending);

        return new CheckInApprovalRequestDetail
        {
            Id = row.Id,
            Status = row.Status,
            RequestedByUserId = row.RequestedByUserId,
            TimeEntryPointId = row.TimeEntryPointId,
            ChildRequestsCount = childCount
        };
    }

    /// <summary>
    /// Ids that match no row are skipped without error; the authorizer's name goes into the letter,
    /// and every recipient gets the same entries.
    /// </summary>
    public async Task SendBulkDailyApprovalResultForAuthorizersAsync(
        EnterpriseServerContext db,
        int[] headRequestIds,
        UsersDecryptedEntity currentAuthorizer,
        UsersDecryptedEntity[] recipients,
        MailTemplateItem mailTemplate)
    {
        logger.Write($"SendBulkDailyApprovalResultForAuthorizersAsync: Starting for {headRequestIds.Length} head request(s)");

        var headRequests = new List<CheckInApprovalRequestsEntity>();
        // Keyed by head request id; a head gets a key only when it has at least one child row.
        var childRequestsByHeadId = new Dictionary<int, List<DecryptedChildRequestData>>();

        foreach (var headRequestId in headRequestIds)
        {
            // One query per id; a row with a time entry point set is skipped just like a missing
            // id.
            var headRequest = await db.CheckInApprovalRequests
                .FirstOrDefaultAsync(x => x.Id == headRequestId && x.TimeEntryPointId == null);

            if (headRequest != null)
            {
                headRequests.Add(headRequest);

                // ToList runs inside the OpenCryptoKey callback, so the user email and name fields
                // are read while the key is open rather than later.
                var childRequestsData = db.OpenCryptoKey(
                    () => headRequest.ChildCheckInApprovalRequests.Select(x => new DecryptedChildRequestData
                        {
                            Id = x.Id,
                            Status = x.Status,
                            CreatedAt = x.CreatedAt,
                            AccountId = x.SiteAccount.Account.WindowsUser.User.Id,
                            UserEmail = x.SiteAccount.Account.WindowsUser.User.Email,
                            UserFirstName = x.SiteAccount.Account.WindowsUser.User.FirstName,
                            UserLastName = x.SiteAccount.Account.WindowsUser.User.LastName,
                            AccountEnterpriseId = x.SiteAccount.Account.AccountEnterpriseId,
                            TimeEntryPoint = x.TimeEntryPoint
                        })
                        .ToList());

                if (childRequestsData.Any())
                {
                    childRequestsByHeadId[headRequestId] = childRequestsData;
                }
            }
        }

        // When none of the ids matched a head row, no email is sent.
        if (!headRequests.Any())
        {
            logger.Write("SendBulkDailyApprovalResultForAuthorizersAsync: No head requests found in database, exiting");
            return;
        }

        logger.Write($"SendBulkDailyApprovalResultForAuthorizersAsync: Found {headRequests.Count} head request(s) with {childRequestsByHeadId.Count} having child requests");

        // IsApproved is true only if every loaded head has Status "Approved"; with three heads and
        // one not approved, the whole letter reads as not approved.
        var authorizerTemplateData = new MultipleDailyChangeRequestApprovalLetter
        {
            IsApproved = headRequests.All(x => x.Status == "Approved"),
            AuthorizerUser = new ApprovalRequestUserInfo
            {
                FullName = ($"{currentAuthorizer.FirstName} {currentAuthorizer.LastName}").Trim()
            }
        };

        foreach (var headRequest in headRequests)
        {
            // Heads with no child rows add no entries.
            if (!childRequestsByHeadId.TryGetValue(headRequest.Id, out var childRequestsData) || !childRequestsData.Any())
                continue;

            // Grouping by account gives one entry per user per head: children from accounts A, A
            // and B produce two entries.
            var childRequestsByAccount = childRequestsData
                .GroupBy(x => x.AccountId)
                .ToList();

            foreach (var accountGroup in childRequestsByAccount)
            {
                var firstChild = accountGroup.First();
                var recipientEmail = firstChild.UserEmail;

                // The email and name come from the group's first child only; a group whose first
                // child has no email is dropped entirely.
                if (string.IsNullOrEmpty(recipientEmail))
                    continue;

                // The hours range is computed from the head request, so every account entry under
                // the same head shows the same totals.
                var (originalTotalHours, newTotalHours) = timeEntryHoursService.CalculateHoursRange(db, headRequest);
                var recipientFullName = ($"{firstChild.UserFirstName} {firstChild.UserLastName}").Trim();

                // The date uses M/dd/yyyy, with the month unpadded and the day padded to two
                // digits; hours use "0.#", so 8.0 gives "8", 7.5 gives "7.5", and a missing value
                // gives "0".
                var approvedEntry = new DailyChangeRequestEntry
                {
                    Username = recipientFullName,
                    Email = recipientEmail,
                    DateForApproval = headRequest.CreatedAt.ToString("M/dd/yyyy"),
                    OriginalTotalHours = originalTotalHours.HasValue ? originalTotalHours.Value.ToString("0.#") : "0",
                    NewTotalHours = newTotalHours.HasValue ? newTotalHours.Value.ToString("0.#") : "0"
                };

                var dayEntryInfo = new DayEntryApprovalInfo();

                var childRequests = accountGroup.ToList();
                foreach (var request in childRequests)
                {
                    TimeEntryPointsEntity? timeEntryPoint = request.TimeEntryPoint;
                    // Points of type TimeEntry are left out of the check-in rows; only points of
                    // other types are listed.
                    if (timeEntryPoint?.Type == DailyChangeRequestPointType.TimeEntry)
                        continue;

                    // Links of type 0 are joined into the Tickets column, and the first link of
                    // type 1 is taken as the customer id.
                    var ticketIds = timeEntryPoint?.TimeEntryLinks
                        .Where(x => x.Type == 0)
                        .Select(x => x.Value.ToString())
                        .ToList();

                    var customerId = timeEntryPoint?.TimeEntryLinks
                        .Where(x => x.Type == 1)
                        .Select(x => (int?)x.Value)
                        .FirstOrDefault();

                    var customerName = string.Empty;

                    if (customerId.HasValue)
                    {
                        // The customer is read under the crypto key; the name falls back from
                        // company name to username to full name, and then to empty.
                        var customerUser = db.OpenCryptoKey(() => userService.GetUserById(db, customerId.Value));
                        if (customerUser != null)
                        {
                            customerName = !string.IsNullOrEmpty(customerUser.CompanyName)
                                ? customerUser.CompanyName
                                : !string.IsNullOrEmpty(customerUser.Username)
                                    ? customerUser.Username
                                    : !string.IsNullOrEmpty(customerUser.FullName)
                                        ? customerUser.FullName
                                        : string.Empty;
                        }
                    }

                    // Site is shown as the TimeEntrySite enum name cast from the point's stored
                    // site value.
                    dayEntryInfo.CheckIns.Add(new CheckInEntryInfo
                    {
                        TimeForApproval = GetHoursFormatted(timeEntryPoint?.TimeEntry, timeEntryPoint?.Date),
                        Customer = customerName,
                        Site = ((TimeEntrySite)(timeEntryPoint?.Site).Value)
                            .ToString(),
                        Tickets = string.Join(", ", ticketIds),
                        Reason = customerName,
                        Comment = timeEntryPoint.Comment ?? string.Empty
                    });
                }

                // The collected rows become the entry's check-ins, and the entry is appended to
                // the shared letter.
                approvedEntry.CheckIns = dayEntryInfo.CheckIns;
                authorizerTemplateData.ApprovedEntries.Add(approvedEntry);
            }
        }

        // If every group was skipped for missing email or children, no message is sent.
        if (!authorizerTemplateData.ApprovedEntries.Any())
        {
            logger.Write("SendBulkDailyApprovalResultForAuthorizersAsync: No approved entries to send, exiting");
            return;
        }

        logger.Write($"SendBulkDailyApprovalResultForAuthorizersAsync: Sending emails to {recipients.Length} recipient(s) for {authorizerTemplateData.ApprovedEntries.Count} entries");

        // User must be set before GetTemplateHashtable, since the same letter object is rendered
        // once per recipient and only this field changes between them.
        foreach (var recipient in recipients)
        {
            authorizerTemplateData.User = new UserInfo {
                FirstName = recipient.FirstName
            };
            var authorizerTemplate = authorizerTemplateData.GetTemplateHashtable(dbContextFactory, configuration);

            logger.Write($"SendBulkDailyApprovalResultForAuthorizersAsync: Sending email to {recipient.Email}");
            // Each recipient gets a separate High priority message using the template's subject,
            // body and sender.
            SendMessage(
                authorizerTemplate,
                mailTemplate.Subject,
                mailTemplate.HtmlBody,
                mailTemplate.From,
                recipient.Email,
                MailPriority.High);
        }

        logger.Write("SendBulkDailyApprovalResultForAuthorizersAsync: Completed");
    }
}
