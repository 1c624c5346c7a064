/*
 * Notifies the authorizers listed in the check-in policy about the outcome of weekly overtime
 * approval requests. It removes duplicate head request IDs, picks a single or bulk mail template,
 * and stops early if the template is disabled, no authorizers are configured, or the signed-in
 * user or recipients cannot be found. User rows are read through the decrypted users view inside
 * db.OpenCryptoKey. Several IDs go to the bulk sender with the same template, recipients, current
 * user and context. A single ID gets a per-entry summary, and each authorizer gets one
 * high-priority message.
 */
using TalleRex.Base;
using TalleRex.Base.Common;
using TalleRex.Base.Access;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.MailTemplate;
using TalleRex.Templates;
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Producer;
using Microsoft.Data.SqlClient;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Code.MailTemplate.Extensions;

using ControlPanelCrm = TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ControlPanelCrm;
using System.Diagnostics;
using Microsoft.EntityFrameworkCore;
using Numeric = TalleRex.Templates.Numeric;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{
    public partial class CheckInApprovalService : ICheckInApprovalService
    {
        public async Task SendWeeklyOvertimeApprovalResultForAuthorizersAsync(int[] headRequestIds)
        {
            log.Write($"SendWeeklyOvertimeApprovalResultForAuthorizersAsync: Starting for {headRequestIds.Length} head request(s)");

            if (headRequestIds.Length == 0)
            {
                log.Write("SendWeeklyOvertimeApprovalResultForAuthorizersAsync: No head request IDs provided, exiting");
                return;
            }

            // Deduplicating just in case
            headRequestIds = headRequestIds.Distinct().ToArray();

            // The choice uses the count after deduplication, so an input of {5, 5} becomes {5} and
            // gets the single-request template.
            string templateName = headRequestIds.Length == 1 ? "WeeklyOvertimeApprovalSummary" : "BulkWeeklyOvertimeApprovalEmailForAuthorizer";
            log.Write($"SendWeeklyOvertimeApprovalResultForAuthorizersAsync: Using template '{templateName}'");

            var mailTemplateItem = providerFactory.GetMailTemplate(1, templateName);

            if (mailTemplateItem == null)
            {
                // A missing template throws, but a disabled one only logs and returns.
                throw new InvalidOperationException($"{templateName} template not found");
            }

            if (!mailTemplateItem.Enable)
            {
                log.Write($"SendWeeklyOvertimeApprovalResultForAuthorizersAsync: Mail template '{templateName}' is disabled, exiting");
                return;
            }

            var userSettings = providerFactory.GetUserSettings(1, UserSettings.CHECK_IN_POLICY);

            // The setting is parsed into user IDs. An empty list ends the method before any
            // database work.
            var authorizers = userSettings[UserSettings.CHECK_IN_POLICY_AUTHORIZERS].ToIntArray();

            if (authorizers.Length == 0)
            {
                log.Write("SendWeeklyOvertimeApprovalResultForAuthorizersAsync: No authorizers configured in CHECK_IN_POLICY_AUTHORIZERS, exiting");
                return;
            }

            log.Write($"SendWeeklyOvertimeApprovalResultForAuthorizersAsync: Found {authorizers.Length} authorizer(s) configured");

            await using var db = dbFactory.Create();

            UsersDecryptedEntity curUser = null;
            // The signed-in user is named as the deciding manager in every message, so the method
            // stops if that user has no row.
            curUser = db.OpenCryptoKey(() => db.UsersDecrypted.FirstOrDefault(x => x.UserId == userContext.User.UserId));
            if (curUser == null)
            {
                log.Write($"SendWeeklyOvertimeApprovalResultForAuthorizersAsync: Current authorizer (userId={userContext.User.UserId}) not found, exiting");
                return;
            }

            // Configured IDs with no matching user are dropped without a log entry. The method
            // exits only when none of them match.
            var authorizerUsers = db.OpenCryptoKey(() => db.UsersDecrypted.Where(x => authorizers.Contains(x.UserId)).ToArray());

            if (!authorizerUsers.Any())
            {
                log.Write($"SendWeeklyOvertimeApprovalResultForAuthorizersAsync: No recipients found among authorizers, exiting");
                return;
            }

            log.Write($"SendWeeklyOvertimeApprovalResultForAuthorizersAsync: Found {authorizerUsers.Length} recipient(s) to notify");

            // The bulk path receives the open context, so it must finish before the await using
            // disposes it. The return keeps the single-request loop from running as well.
            if (headRequestIds.Length > 1)
            {
                await SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync(headRequestIds, mailTemplateItem, authorizerUsers, curUser, db);
                return;
            }

            // After the branch above, the array holds exactly one ID, so this loop runs once.
            foreach (var headRequestId in headRequestIds)
            {
                // Only head rows, those with no TimeEntryPointId, match. An ID that belongs to a
                // child row yields null and nothing is sent.
                var headRequest = await db.CheckInApprovalRequests.FirstOrDefaultAsync(x => x.Id == headRequestId &&
                    x.TimeEntryPointId == null);

                if (headRequest == null)
                    continue;

                var childRequestData = db.OpenCryptoKey(() => GetRecordRequests(headRequestId, db));

                // A head request with no child records produces no message.
                if (!childRequestData.Any())
                    continue;

                var firstChild = childRequestData.First();

                // The requester's name and email come from the first child only. A missing email
                // skips the request for all recipients.
                var requestUserEmail = firstChild.UserEmail;
                if (string.IsNullOrEmpty(requestUserEmail))
                    continue;

                // The totals are computed once from the head request and shared by every
                // recipient's message.
                var (totalHours, otHours) = CalculateOvertimeHours(db, headRequest);
                var dayEntry = new DayEntryApprovalInfo();

                foreach (var childRequest in childRequestData)
                {
                    var te = childRequest.TimeEntryPoint;

                    // Entries of the overtime-request type are left out of the listed check-ins.
                    // They still count toward the totals above.
                    if (te?.Type == (byte)Common.TimeEntriesPoints.TimeEntryType.OvertimeRequest)
                        continue;

                    var ticketsValues = te?.TimeEntryLinks.Where(x => x.Type == (byte)Common.TimeEntriesPoints.LinkType.Activity).Select(x => x.Value.ToString()).ToList();
                    // Only the first customer link is used. With no customer link, customerId
                    // stays null and the customer text stays empty.
                    var customerId = te?.TimeEntryLinks.Where(x => x.Type == (byte)Common.TimeEntriesPoints.LinkType.Customer).Select(x => x.Value).FirstOrDefault();
                    var ot_reason = string.Empty;
                    if (customerId.HasValue)
                    {
                        var customerUser = db.OpenCryptoKey(() => db.UsersDecrypted.FirstOrDefault(x => x.UserId == customerId.Value));
                        if (customerUser != null)
                        {
                            // The label falls back from company name to username to full name. For
                            // example, an empty company name and a username "jdoe" gives "jdoe".
                            ot_reason = !string.IsNullOrEmpty(customerUser.CompanyName) ? customerUser.CompanyName :
                                !string.IsNullOrEmpty(customerUser.Username) ? customerUser.Username :
                                !string.IsNullOrEmpty(customerUser.FullName) ? customerUser.FullName :
                                string.Empty;
                        }
                    }

                    // The same customer label fills both Customer and Reason.
                    dayEntry.CheckIns.Add(new CheckInEntryInfo()
                    {
                        TimeForApproval = GetHoursFormatted(te?.TimeEntry, te?.Date),
                        Site = ((TimeEntrySite)te?.Site).ToString(),
                        Customer = ot_reason,
                        Tickets = string.Join(", ", ticketsValues),
                        Reason = ot_reason,
                        Comment = te.Comment ?? string.Empty
                    });
                }

                // Trim removes the space left when one name part is empty.
                var requestUserName = $"{firstChild.UserFirstName} {firstChild.UserLastName}".Trim();
                // The range is shown only when both ends are set. Dates use the month without
                // padding and a two-digit day.
                var weekRange = headRequest.WeekRangeStart.HasValue && headRequest.WeekRangeEnd.HasValue
                    ? $"{headRequest.WeekRangeStart.Value:M/dd/yyyy} - {headRequest.WeekRangeEnd.Value:M/dd/yyyy}"
                    : string.Empty;

                // The same dayEntry object is placed in every recipient's model, so only the
                // greeting name differs between messages.
                foreach (var targetUser in authorizerUsers)
                {
                    // IsApproved is an exact, case-sensitive match on "Approved". Any other status
                    // renders as not approved.
                    var tpl = (new WeeklyOvertimeApprovalNotificationSummaryForAuthorizers()
                    {
                        User = new UserInfo() { FirstName = targetUser.FirstName },
                        RequestUser = new ApprovalRequestUserInfo() { FullName = requestUserName, Email = requestUserEmail },
                        ManagerUser = new ApprovalRequestUserInfo() { FullName = $"{curUser.FirstName} {curUser.LastName}".Trim() },
                        OTApproval = new OTApprovalModel()
                        {
                            WeekRange = weekRange,
                            TotalHours = totalHours,
                            OTHoursOverThreshold = otHours
                        },
                        DayEntry = dayEntry,
                        IsApproved = headRequest.Status == "Approved"
                    })
                   .GetTemplateHashtable(providerFactory, logger);

                    // Subject, body and sender come from the template record. Each authorizer gets
                    // a separate high-priority call.
                    SendMessage(tpl, mailTemplateItem.Subject, mailTemplateItem.HtmlBody, mailTemplateItem.From, targetUser.Email, MailPriority.High);
                }
            }
        }
    }
}
