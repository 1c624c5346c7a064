/*
 * Builds and sends one combined weekly-overtime approval email to each configured authorizer. For
 * each head request id it loads the head request and its child requests, which arrive decrypted
 * and ordered by creation time. It turns each child's time entry point into a check-in row and
 * adds a per-employee summary that includes totals from CalculateOvertimeHours. After the loop it
 * decrypts the authorizer accounts and sends them all the same model, changing only the greeting's
 * first name for each recipient.
 */
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using System.Net.Mail;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    /// <summary>
    /// Check-in approval service wrapper implementation
    /// </summary>
    public partial class CheckInApprovalService : ICheckInApprovalService
    {
        /// <summary>
        /// Sends grouped weekly overtime approval request email to managers for multiple head requests
        /// </summary>
        public async Task SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync(int[] headRequestIds)
        {
            _logger.Write($"SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync: Starting for {headRequestIds.Length} request(s)");

            // An empty id array returns before any template or settings lookup, so nothing is
            // logged beyond the start message.
            if (!headRequestIds.Any())
                return;

            /// Get weekly overtime approval request mail template
            var templateItem = _systemSettingsService.GetMailTemplate(1, "WeeklyOvertimeApprovalRequest");
            // A missing template throws, while a template that exists but is disabled only logs
            // and returns quietly.
            if (templateItem == null)
                throw new InvalidOperationException($"Weekly Overtime Approval Request mail template not found");

            if (!templateItem.Enable)
            {
                _logger.Write($"SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync: Mail template is disabled, exiting");
                return;
            }

            var userSetting = _systemSettingsService.GetUserSettings(1, UserSettings.CHECK_IN_POLICY);

            /// Get manager IDs
            var managerIds = userSetting[UserSettings.CHECK_IN_POLICY_AUTHORIZERS].ToIntArray();

            if (managerIds.Length == 0)
            {
                _logger.Write($"SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync: No authorizers configured, exiting");
                return;
            }

            _logger.Write($"SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync: Found {managerIds.Length} manager(s)");

            // A single context serves every query, the decryption scopes and the sending, and is
            // disposed asynchronously when the method ends.
            await using var db = _contextFactory.Create();

            var weeklyOvertimeEntries = new List<WeeklyOvertimeEntry>();

            foreach (var headRequestId in headRequestIds)
            {
                // A head request is recognised by having no TimeEntryPointId; an id that matches
                // no such row is skipped without logging.
                var headRequest =
                    await db.CheckInApprovalRequests
                        .Where(x => x.Id == headRequestId && x.TimeEntryPointId == null)
                        .FirstOrDefaultAsync();

                if (headRequest == null)
                    continue;

                // Children point back to their head through WeeklyGroupId. Ordering by CreatedAt
                // makes First() the earliest child, and the employee is taken from that child's
                // time entry account.
                var childRequests =
                    GetDecryptedChildRequests(db,
                        db.CheckInApprovalRequests
                            .Where(x => x.WeeklyGroupId == headRequestId && x.TimeEntryPointId != null)
                            .Include(x => x.TimeEntryPoint)
                            .Include(x => x.TimeEntryPoint.TimeEntryLinks)
                            .Include(x => x.TimeEntryPoint.TimeEntry)
                            .Include(x => x.TimeEntryPoint.TimeEntry.Account)
                            .OrderBy(x => x.CreatedAt));

                // A group is dropped when it has no children or when its earliest child has no
                // time entry point.
                if (!childRequests.Any() || childRequests.First().TimeEntryPoint is null)
                    continue;

                var userEntity = childRequests.First().TimeEntryPoint?.TimeEntry?.Account;
                if (userEntity is null)
                    continue;

                /// Get current overtime hours
                var (currentOvertimeHoursTotal, maxHoursLimit) = CalculateOvertimeHours(db, headRequest);

                /// Prepare entry information
                var checkInEntries = new List<CheckInEntryInfo>();
                foreach (var request in childRequests)
                {
                    var timeEntryPoint = request.TimeEntryPoint;
                    // Points of Type 1, or points without a time entry, give no row.
                    if (timeEntryPoint?.TimeEntry is null || timeEntryPoint.Type == 1)
                        continue;

                    var customerName = string.Empty;
                    // A link of Type 1 is treated as a customer user id, and links of Type 0 are
                    // joined as ticket numbers.
                    int? customerId = timeEntryPoint.TimeEntryLinks.Where(x => x.Type == 1).Select(x => (int?)x.Value).FirstOrDefault();

                    if (customerId != null)
                    {
                        // The customer account is read inside OpenCryptoKey so that its encrypted
                        // fields come back readable.
                        var customer = db.OpenCryptoKey(() => GetDecryptedUser(customerId ?? -1));
                        // The display name falls back in this order: company name, then username,
                        // then full name, then an empty string.
                        customerName = !string.IsNullOrEmpty(customer?.CompanyName) ? customer.CompanyName
                           : !string.IsNullOrEmpty(customer?.Username) ? customer.Username
                           : !string.IsNullOrEmpty(customer?.FullName) ? customer.FullName
                           : string.Empty;
                    }

                    var ticketIds = timeEntryPoint.TimeEntryLinks.Where(x => x.Type == 0).Select(x => x.Value.ToString()).ToList();

                    /// Build CheckInEntry using TimeEntryPoints and TimeEntry data
                    checkInEntries.Add(new CheckInEntryInfo
                    {
                        TimeForApproval = GetHoursFormatted(timeEntryPoint.TimeEntry, timeEntryPoint.Date),
                        Customer = customerName,
                        Site = ((TimeEntrySite)timeEntryPoint.Site).ToString(),
                        Tickets = string.Join(", ", ticketIds),
                        Reason = customerName,
                        Comment = timeEntryPoint.Comment ?? string.Empty
                    });
                }

                // The dates use month without padding and day with two digits, and the range is
                // left empty unless both ends are set.
                var weekInfo = headRequest.WeekRangeStart.HasValue && headRequest.WeekRangeEnd.HasValue
                    ? $"{headRequest.WeekRangeStart.Value:M/dd/yyyy} - {headRequest.WeekRangeEnd.Value:M/dd/yyyy}"
                    : string.Empty;

                // An employee whose points were all skipped gets no entry at all.
                if (checkInEntries.Any())
                {
                    weeklyOvertimeEntries.Add(new WeeklyOvertimeEntry
                    {
                        FullName = userEntity.DisplayName,
                        Email = userEntity.PrimaryEmailAddress ?? string.Empty,
                        WeekRange = weekInfo,
                        TotalHours = currentOvertimeHoursTotal.ToString("F2"),
                        OvertimeHours = maxHoursLimit?.ToString("F2") ?? "∞",
                        LinkToApproveTime = $"{GetPortalUrl()}/checkin/current?id={headRequestId}",
                        CheckIns = checkInEntries
                    });
                }
            }

            // When no head request produced an entry, no email is sent.
            if (weeklyOvertimeEntries.Any())
            {
                var mailModel = new WeeklyOvertimeApprovalRequestNotificationForManager
                {
                    WeeklyOvertimeEntries = weeklyOvertimeEntries
                };

                // The authorizer accounts are decrypted inside the key scope so their names and
                // addresses can be read.
                var manager = db.OpenCryptoKey(() => GetDecryptedUsers(managerIds));
                if (manager.Any())
                {
                    foreach (var userEntity in manager)
                    {
                        // The same model object is reused for every manager. User must be set
                        // before the hashtable is built so each greeting carries that recipient's
                        // first name.
                        mailModel.User = new UserInfo { FirstName = userEntity.FirstName };
                        var templateHashtable = mailModel.GetTemplateHashtable(_systemSettingsService, _mailTemplateService);

                        // Each authorizer receives a separate high-priority message at their own
                        // email address.
                        SendMessage(templateHashtable, templateItem.Subject, templateItem.HtmlBody, templateItem.From, userEntity.Email, MailPriority.High);
                    }
                }
            }
        }
    }
}
