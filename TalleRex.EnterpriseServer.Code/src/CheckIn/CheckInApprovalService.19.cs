/*
 * Sends one grouped daily approval email to each authorizer user, covering a batch of head
 * check-in change requests. For each head request id it loads the child requests that point at
 * time entry points and finds the account that owns the time entry. It then asks the check-in
 * service for the original and new total hours and builds one row per check-in point with
 * customer, site, tickets and comment. Rows are grouped per account, each account getting a list
 * of dated entries and, after the loop, one combined approval link. A single letter model is then
 * rendered and sent once per authorizer, with only the greeting name changing.
 */
using System.Linq.Expressions;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using CheckInEntity = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.CheckInApprovalRequestsEntity;
using TimeEntryPointsEntity = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.TimeEntryPointsEntity;
using CheckInHistoryViewEntity = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.CheckInHistoryViewEntity;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService : ICheckInApprovalService
{
    /// <summary>
    /// The grouping key is the account that owns the time entry, not the authorizer: every
    /// authorizer receives the same list of all accounts' entries.
    /// </summary>
    private async Task SendGroupedDailyApprovalRequestForAuthorizersAsync(int[] headRequestIds)
    {
        _logger.Write($"SendGroupedDailyApprovalRequestForAuthorizersAsync: Starting for {headRequestIds.Length} head request(s)");

        // The start is logged before this check, so an empty batch still logs a count of 0 and
        // then ends without loading the template.
        if (!headRequestIds.Any())
        {
            return;
        }

        // A missing template throws, while a template that exists but is disabled only logs and
        // returns quietly.
        var dailyApprovalMailTemplate = _mailTemplateService.GetMailTemplate(TemplateFolder.ResellerDefault, "DailyChangeRequestApprovalEmail")
                                        ?? throw new InvalidOperationException("Daily Change Request Approval mail template not found");
        if (!dailyApprovalMailTemplate.Enable)
        {
            _logger.Write("SendGroupedDailyApprovalRequestForAuthorizersAsync: Mail template is disabled, exiting");
            return;
        }

        // Get all authorizers
        var settings = _mailTemplateService.GetUserSettings(1, UserSettings.CHECK_IN_POLICY);
        // Authorizer ids come from the check-in policy setting as an int array; an empty list ends
        // the method before any database work.
        var authorizers = settings[UserSettings.CHECK_IN_POLICY_AUTHORIZERS].ToIntArray();
        if (authorizers.Length == 0)
        {
            _logger.Write("SendGroupedDailyApprovalRequestForAuthorizersAsync: No authorizers configured, exiting");
            return;
        }

        _logger.Write($"SendGroupedDailyApprovalRequestForAuthorizersAsync: Found {authorizers.Length} authorizer(s)");

        // Create a new DB context for these queries
        await using var db = _dbFactory.Create();

        // Dictionary to group data by user account: AccountId -> DailyApprovalUserEntry (with each grouping date)
        var authorizersList = new Dictionary<int, DailyApprovalUserEntry>();

        // Process each head request
        foreach (var headRequestId in headRequestIds)
        {
            // This first untracked query only tests whether the head request has any child
            // pointing at a time entry point; if none, the head is skipped.
            var childRequestRows = db.OpenCryptoKey(
                () => db.CheckInApprovalRequests
                        .Where(x => x.DailyGroupId == headRequestId
                                    && x.TimeEntryPointId != null)
                        .AsNoTracking()
                        .ToList());
            if (!childRequestRows.Any())
            {
                continue;
            }

            // The same children are loaded again with their point, the point's links, the time
            // entry and its account, ordered by CreatedAt so that First() below is the earliest
            // request.
            List<CheckInEntity> requests = GetDecryptedChildRequests(db,
                db.CheckInApprovalRequests
                    .Where(x => x.DailyGroupId == headRequestId
                                && x.TimeEntryPointId != null)
                    .Include(x => x.TimeEntryPoint)
                    .ThenInclude(x => x!.TimeEntryLinks)
                    .Include(x => x.TimeEntryPoint!.TimeEntry)
                    .ThenInclude(x => x.Account)
                    .OrderBy(x => x.CreatedAt));

            if (!requests.Any() || requests.First().TimeEntryPoint == null)
            {
                continue;
            }

            var request = requests.First();
            // The whole head request is filed under the account of the earliest child's time
            // entry; a head with no such account is skipped.
            var user = request.TimeEntryPoint?.TimeEntry?.Account;
            if (user == null)
            {
                continue;
            }

            var headRequest = await db.CheckInApprovalRequests.FirstOrDefaultAsync(x => x.Id == headRequestId);
            if (headRequest == null)
            {
                continue;
            }

            // Calculate original and new total hours using shared logic
            var (originalHoursRange, newHoursRange) = _checkInService.CalculateHoursRange(db, headRequest);
            var originalHours = originalHoursRange.GetValueOrDefault();
            // When no new range is returned, the new total equals the original, for example 7.5
            // and null both print as "7.50"; a missing original becomes 0.
            var newHours = newHoursRange ?? originalHoursRange.GetValueOrDefault();

            var checkIns = new List<CheckInEntryInfo>();

            foreach (var childRequest in requests)
            {
                // Points of the plain time entry type get no row, only the other check-in types
                // do, so a date entry can end up with an empty CheckIns list.
                if (childRequest.TimeEntryPoint?.TimeEntry == null || childRequest.TimeEntryPoint.Type == (int)CheckInType.TimeEntry)
                {
                    continue;
                }

                var customerName = string.Empty;
                // Only the first Company link is used, and its value is looked up as a user id.
                var customerId = childRequest.TimeEntryPoint.TimeEntryLinks.Where(x => x.Type == ExchangeLinkType.Company).Select(x => x.Value).FirstOrDefault();
                if (customerId != null)
                {
                    var customer = db.OpenCryptoKey(
                        () => db.Users
                            .AsNoTracking()
                            .FirstOrDefault(x => x.Id == customerId)
                    );
                    // The name falls back from CompanyName to Username to FullName, and becomes
                    // empty if none is set or the user is not found.
                    customerName = !string.IsNullOrEmpty(customer?.CompanyName) ? customer.CompanyName :
                        !string.IsNullOrEmpty(customer?.Username) ? customer.Username :
                        !string.IsNullOrEmpty(customer?.FullName) ? customer.FullName : string.Empty;
                }
                // All Ticket links are kept and joined with ", ", for example "101, 205".
                var tickets = childRequest.TimeEntryPoint.TimeEntryLinks.Where(x => x.Type == ExchangeLinkType.Ticket).Select(x => x.Value.ToString()).ToList();

                checkIns.Add(new CheckInEntryInfo
                             {
                                 TimeForApproval = GetHoursFormatted(childRequest.TimeEntryPoint.TimeEntry, childRequest.TimeEntryPoint.Date),
                                 Customer = customerName,
                                 Site = ((TimeEntrySite)childRequest.TimeEntryPoint.Site).ToString(),
                                 Tickets = string.Join(", ", tickets),
                                 Reason = customerName,
                                 Comment = childRequest.TimeEntryPoint.Comment ?? string.Empty,
                             });
            }

            // The date comes from the earliest child's time entry start date, in month/day/year
            // form.
            var dateForApproval = request.TimeEntryPoint?.TimeEntry.StartDate.ToString("MM/dd/yyyy");
            // This per-date link carries a single id, unlike the combined link built after the
            // loop.
            var linkToApproveTime = $"{GetPortalUrl()}/checkin/current?id={headRequestId}";

            var dateEntry = new DailyDateEntry
                            {
                                DateForApproval = dateForApproval,
                                OriginalTotalHours = originalHours.ToString("F2"),
                                NewTotalHours = newHours.ToString("F2"),
                                LinkToApproveTime = linkToApproveTime,
                                HeadRequestId = headRequestId,
                                CheckIns = checkIns
                            };

            // The first head request for an account seeds its entry, so that entry's top-level
            // date and hour totals reflect only the first head; later heads add only their ids and
            // rows.
            if (!authorizersList.TryGetValue(user.AccountID, out var authorizerEntry))
            {
                authorizerEntry = new DailyApprovalUserEntry
                                  {
                                      FullName = user.DisplayName,
                                      Email = user.PrimaryEmailAddress ?? string.Empty,
                                      AccountId = user.AccountID,
                                      Dates = new List<DailyDateEntry>(),
                                      DateForApproval = dateForApproval,
                                      OriginalTotalHours = originalHours.ToString("F2"),
                                      NewTotalHours = newHours.ToString("F2"),
                                      LinkToApproveTime = string.Empty,
                                      HeadRequestIds = new List<int> { headRequestId },
                                      CheckIns = new List<CheckInEntryInfo>(checkIns)
                                  };
                authorizersList[user.AccountID] = authorizerEntry;
            }
            else
            {
                authorizerEntry.HeadRequestIds.Add(headRequestId);
                authorizerEntry.CheckIns.AddRange(checkIns);
            }

            // Every head request, the first one included, gets its own dated entry.
            authorizerEntry.Dates.Add(dateEntry);
        }
        foreach (var authorizerEntry in authorizersList.Values)
        {
            var ids = string.Join(",", authorizerEntry.HeadRequestIds);
            // The combined link lists every head id for the account, for example heads 12 and 15
            // give "ids=12,15".
            authorizerEntry.LinkToApproveTime = $"{GetPortalUrl()}/checkin/current?ids={ids}";
        }

        var dailyEntries = authorizersList.Values.ToList();

        if (dailyEntries.Any())
        {
            var messageModel = new ApprovalNotificationLetter
                               {
                                   DailyEntries = dailyEntries
                               };

            // Recipients are the users whose Id appears in the authorizer list; ids with no
            // matching user get no email.
            var recipients = db.OpenCryptoKey(() => db.Users
                .AsNoTracking()
                .Where(x => authorizers.Contains(x.Id))
                .ToArray());

            if (recipients.Any())
            {
                // Send an email to each authorizer
                foreach (var recipient in recipients)
                {
                    // The shared model's User is replaced before each render, so each email greets
                    // its own recipient by first name.
                    messageModel.User = new UserInfo
                                        {
                                            FirstName = recipient.FirstName,
                                        };
                    var hashMessageModel = messageModel.GetTemplateHashtable(_mailTemplateService, _mailMessageService);

                    // Subject, body and sender all come from the template, and each message is
                    // sent at high priority to the recipient's Email.
                    SendMessage(hashMessageModel, dailyApprovalMailTemplate.Subject, dailyApprovalMailTemplate.HtmlBody,
                        dailyApprovalMailTemplate.From, recipient.Email, MailPriority.High);
                }
            }
        }
    }
}
