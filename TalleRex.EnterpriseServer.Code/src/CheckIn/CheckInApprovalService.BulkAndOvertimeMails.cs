/*
 * Sends check-in approval notification emails for batches of head approval requests: result
 * summaries to the authorizers listed in the check-in policy, and weekly overtime approval
 * requests to the managers of the accounts behind those requests. Each public or private entry
 * point checks its input, loads a predefined mail template, resolves the signed-in user as the
 * current authorizer and builds a recipient list that leaves that user out. It then hands
 * everything to a bulk sender, which creates one mailer from the current authorizer and adds
 * request-owner and decision parameters for each recipient. A helper also derives full-week and
 * overtime hours for a head request, with or without per-week calculation data.
 */
using TalleRex.EnterpriseServer.Base.Common.Extensions;
using TalleRex.EnterpriseServer.Base.MailTemplate;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.CheckIn
{    public partial class CheckInApprovalService : ICheckInApprovalService
    {
        /// <summary>
        /// Sends a daily approval result email to all authorizers configured in CHECK_IN_POLICY_AUTHORIZERS,
        /// except the current authorizer.
        /// </summary>
        private async Task SendDailyApprovalResultForAuthorizersAsync(int[] headRequestIds)
        {
            // The count is logged before the empty check, so an empty batch still leaves a log
            // line, with a count of 0.
            taskManager.Write($"SendDailyApprovalResultForAuthorizersAsync: Starting for {headRequestIds.Length} head request(s)");

            // An empty batch returns before any template, setting or database lookup is made.
            if (!headRequestIds.Any())
            {
                return;
            }

            // Get the mail template
            var mailTemplate = userController.GetMailTemplate((int)eIdentity.SYSTEM_OBJECT_ID_PREDEFINED, "BulkChangeRequestApprovalEmailForAuthorizer");
            // A missing template is a configuration error and throws. A disabled template is a
            // normal opt-out that only logs and returns.
            if (mailTemplate == null)
            {
                throw new global::System.InvalidOperationException("Bulk Change Request Approval mail template not found");
            }
            if (!mailTemplate.Enable)
            {
                taskManager.Write("SendDailyApprovalResultForAuthorizersAsync: Mail template is disabled, exiting");
                return;
            }

            // Get authorizers from CHECK_IN_POLICY_AUTHORIZERS setting
            var policySettings = userController.GetUserSettings((int)eIdentity.SYSTEM_OBJECT_ID_PREDEFINED, UserSettings.CHECK_IN_POLICY);
            var authorizersCommaSeparated = policySettings[UserSettings.CHECK_IN_POLICY_AUTHORIZERS];
            // The setting holds user ids separated by commas. For example, "5,12" becomes [5, 12].
            var authorizers = authorizersCommaSeparated.ToIntArray();

            // With no configured authorizers there is nobody to notify, so the method stops before
            // opening a database context.
            if (authorizers.Length == 0)
            {
                taskManager.Write("SendDailyApprovalResultForAuthorizersAsync: No authorizers configured in CHECK_IN_POLICY_AUTHORIZERS, exiting");
                return;
            }

            taskManager.Write($"SendDailyApprovalResultForAuthorizersAsync: Found {authorizers.Length} authorizer(s) configured");

            // This context is shared with the bulk sender and disposed only after that awaited
            // call returns.
            using var db = dbContextFactory.Create();

            // Get current authorizer
            var currentAuthorizer = db.OpenCryptoKey(() => db.UsersDecrypted.FirstOrDefault(x => x.UserId == securityContext.User.UserId));
            // The signed-in user is loaded as the sender whose data seeds the mailer's ParamSet.
            // If that user has no row, no mail goes out.
            if (currentAuthorizer == null)
            {
                taskManager.Write($"SendDailyApprovalResultForAuthorizersAsync: Current authorizer (userId={securityContext.User.UserId}) not found, exiting");
                return;
            }

            // Get authorizers with their email addresses (excluding current authorizer)
            var recipients = db.OpenCryptoKey(() =>
                db.UsersDecrypted
                    .Where(x => authorizers.Contains(x.UserId) && x.UserId != securityContext.User.UserId)
                    .ToArray()
            );

            // For example, if the setting is "5,12" and the signed-in user is 5, only user 12
            // remains, and only if a row for 12 exists. An empty result ends the method here.
            if (!recipients.Any())
            {
                taskManager.Write("SendDailyApprovalResultForAuthorizersAsync: No recipients found among authorizers, exiting");
                return;
            }

            taskManager.Write($"SendDailyApprovalResultForAuthorizersAsync: Found {recipients.Length} recipient(s) to notify");

            await SendBulkDailyApprovalResultForAuthorizersAsync(headRequestIds, mailTemplate, recipients, currentAuthorizer, db);
        }

        /// <summary>
        /// Sends bulk daily approval result email to all authorizers for multiple head requests
        /// </summary>
        private async Task SendBulkDailyApprovalResultForAuthorizersAsync(
            int[] headRequestIds,
            MailTemplateItem mailTemplate,
            UsersDecryptedEntity[] recipients,
            UsersDecryptedEntity currentAuthorizer,
            EnterpriseServerContext db)
        {
            // A single mailer is built from the current authorizer and reused for each recipient.
            // Each pass registers its own parameter callback and then calls SendTo.
            var mailer = mailTemplate.CreateMailer(new TalleRex.EnterpriseServer.Base.MailTemplate.ParamSet(currentAuthorizer), mailHelper);

            foreach (var recipient in recipients)
            {
                // The callback reloads the owners of the head requests from db. Distinct merges
                // identical owner rows, so an owner with several head requests gives one
                // dictionary entry keyed by user id.
                mailer.AroundRenderParamSets((paramSetsToRender) =>
                {
                    // Get request owners data
                    var requestOwners = db.CheckInApprovalRequests
                        .Include(x => x.Account)
                        .ThenInclude(x => x.Users)
                        .Where(x => headRequestIds.Contains(x.Id))
                        .Select(x => new
                        {
                            UserId = (int)x.Account!.Users.UserId!,
                            LastName = x.Account!.Users.LastName ?? "",
                            FirstName = x.Account!.Users.FirstName ?? ""
                        })
                        .Distinct()
                        .ToDictionary(x => x.UserId);

                    // Owner names are added with MustEncodeValue set, because they come from user
                    // data and are placed into the rendered mail.
                    foreach (var requestOwner in requestOwners.Values)
                    {
                        paramSetsToRender.Add("RequestOwner_LastName", [new RenderParam(requestOwner.LastName, MustEncodeValue: true)]);
                        paramSetsToRender.Add("RequestOwner_FirstName", [new RenderParam(requestOwner.FirstName, MustEncodeValue: true)]);
                    }

                    // Use shared choice-based path
                    ApprovalEmailHelper.AddBulkDecisionResultParamSets(paramSetsToRender, requestOwners, headRequestIds, db);
                })
                .SendTo(recipient.Email!, $"{recipient.FirstName} {recipient.LastName}", recipient.Language);
            }

            // The logged count is the number of recipients passed in. Each of them had a SendTo
            // call made in the loop above.
            taskManager.Write($"SendBulkDailyApprovalResultForAuthorizersAsync: Sent to {recipients.Length} authorizer(s) for {headRequestIds.Length} head request(s)");

            // No asynchronous work happens here, so the returned task is already complete when the
            // method returns.
            await Task.CompletedTask;
        }/// <summary>
         /// Handles sending of overtime approval requests to managers after calculation is complete for a specific head request
         /// </summary>
        public async Task SendOvertimeApprovalRequestAsync(int headRequestId)
        {
            taskManager.Write($"SendOvertimeApprovalRequestAsync: Starting for head request {headRequestId}");

            // Ids of zero or less are rejected with a log line instead of an exception.
            if (headRequestId <= 0)
            {
                taskManager.Write("SendOvertimeApprovalRequestAsync: Invalid head request ID, exiting");
                return;
            }

            // Send bulk overtime email
            await SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync(new[] { headRequestId });
            // The single id is wrapped in a one-element array, so it goes through the same grouped
            // manager path as the batch sweep.
            taskManager.Write($"SendOvertimeApprovalRequestAsync: Completed for head request {headRequestId}");
        }

        /// <summary>
        /// Sends all pending weekly overtime approval requests that are not tied to a time entry point
        /// </summary>
        public async Task SendAllPendingWeeklyOvertimeApprovalRequestsAsync()
        {
            taskManager.Write("SendAllPendingWeeklyOvertimeApprovalRequestsAsync: Starting");

            // This context only serves the id query. The grouped sender opens its own context.
            using var db = dbContextFactory.Create();

            // Get all pending weekly overtime head requests
            var headRequestIds = await db.CheckInApprovalRequests
                .Where(x => x.TimeEntryPointId == null && x.Status == "Pending" && x.RequestType == (int)eReqType.WeeklyOvertime)
                .Select(x => x.Id)
                .ToArrayAsync();

            // The filter picks head rows with no time entry point, a status of exactly "Pending"
            // and the weekly overtime request type.
            taskManager.Write($"SendAllPendingWeeklyOvertimeApprovalRequestsAsync: Found {headRequestIds.Length} pending overtime request(s)");

            // The grouped sender is called only when at least one pending id was found.
            if (headRequestIds.Any())
            {
                // Send bulk overtime email
                await SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync(headRequestIds);
            }
        }
        /// <summary>
        /// Notifies the managers of the accounts on the given head requests with the weekly
        /// overtime template. The recipients are built from account-user rows, not from the
        /// check-in policy setting.
        /// </summary>
        private async Task SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync(int[] headRequestIds)
        {
            taskManager.Write($"SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync: Starting for {headRequestIds.Length} head request(s)");

            // An empty id array returns before any database context is created.
            if (!headRequestIds.Any())
            {
                return;
            }

            using var db = dbContextFactory.Create();

            // Unlike the authorizer path, this one opens its database context before the template
            // checks, so a missing or disabled template still creates and disposes a context.
            var mailTemplate = userController.GetMailTemplate((int)eIdentity.SYSTEM_OBJECT_ID_PREDEFINED, "BulkChangeRequestWeeklyOvertimeApprovalEmail");
            if (mailTemplate == null)
            {
                throw new global::System.InvalidOperationException("Bulk Change Request Weekly Overtime Approval mail template not found");
            }
            if (!mailTemplate.Enable)
            {
                taskManager.Write("SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync: Mail template is disabled, exiting");
                return;
            }

            // The signed-in user must have a row, because the mailer's ParamSet is built from it.
            // Otherwise the method logs and returns.
            var currentAuthorizer = db.OpenCryptoKey(() => db.UsersDecrypted.FirstOrDefault(x => x.UserId == securityContext.User.UserId));
            if (currentAuthorizer == null)
            {
                taskManager.Write($"SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync: Current authorizer (userId={securityContext.User.UserId}) not found, exiting");
                return;
            }

            // Get request owners data for all head requests
            var requestOwners = db.CheckInApprovalRequests
                .Include(x => x.Account)
                .ThenInclude(x => x.Users)
                .Where(x => headRequestIds.Contains(x.Id) && x.AccountId != null)
                .Select(x => new
                {
                    UserId = (int)x.Account!.Users.UserId!,
                    LastName = x.Account!.Users.LastName ?? "",
                    FirstName = x.Account!.Users.FirstName ?? ""
                })
                .Distinct()
                .ToDictionary(x => x.UserId);

            // Get managers with their email addresses
            var managers = db.OpenCryptoKey(() =>
                db.AccountUsersDecrypted
                    .Where(x => (db.CheckInApprovalRequests
                            .Where(y => headRequestIds.Contains(y.Id) && y.AccountId != null)
                            .Select(y => y.AccountId!.Value)
                            .Contains(x.AccountId)) &&
                        x.UserId != securityContext.User.UserId)
                    .GroupBy(x => new { x.UserId, x.Email, x.Language }, (key, grp) =>
                        new
                        {
                            UserId = key.UserId,
                            Email = EnterpriseServerContext.CYNEDEXDecryptString(key.Email),
                            Language = string.IsNullOrEmpty(key.Language) ? "en" : key.Language!
                        })
                    .ToArray()
            );

            // Manager rows come from account users linked to any of the head requests' accounts,
            // excluding the signed-in user. Grouping by user id, email and language gives one
            // entry for each distinct combination, so a manager of several accounts is listed
            // once. The email is passed through CYNEDEXDecryptString, and an empty language falls
            // back to "en".
            taskManager.Write($"SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync: Found {managers.Length} manager(s) to notify for {headRequestIds.Length} head request(s)");

            // Send bulk emails
            await SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync(headRequestIds, mailTemplate, managers.Select(x => new UsersDecryptedEntity
            {
                UserId = x.UserId,
                Username = x.Email,
                FullName = x.Email,
                Email = x.Email,
                Language = x.Language
            }).ToArray(), currentAuthorizer, db);

            // The managers are sent to the weekly overtime bulk sender as UsersDecryptedEntity
            // objects. Username, FullName and Email are all set to the email, because the grouped
            // query carries no other identity fields.
            taskManager.Write($"SendGroupedWeeklyOvertimeApprovalRequestForManagersAsync: Completed for {headRequestIds.Length} head request(s)");
        }

        /// <summary>
        /// Sends weekly overtime approval result email to configured authorizers
        /// </summary>
        private async Task SendWeeklyOvertimeApprovalResultForAuthorizersAsync(int[] headRequestIds)
        {
            taskManager.Write($"SendWeeklyOvertimeApprovalResultForAuthorizersAsync: Starting for {headRequestIds.Length} head request(s)");

            // As with the daily path, an empty batch returns before any work. The context is
            // opened next, before the template is checked.
            if (!headRequestIds.Any())
            {
                return;
            }

            using var db = dbContextFactory.Create();

            // This is the authorizer variant of the weekly overtime template. The manager path
            // uses the template without the ForAuthorizer suffix.
            var mailTemplate = userController.GetMailTemplate((int)eIdentity.SYSTEM_OBJECT_ID_PREDEFINED, "BulkChangeRequestWeeklyOvertimeApprovalEmailForAuthorizer");
            if (mailTemplate == null)
            {
                throw new global::System.InvalidOperationException("Bulk Change Request Weekly Overtime Approval for Authorizer mail template not found");
            }
            if (!mailTemplate.Enable)
            {
                taskManager.Write("SendWeeklyOvertimeApprovalResultForAuthorizersAsync: Mail template is disabled, exiting");
                return;
            }

            // Get authorizers
            var policySettings = userController.GetUserSettings((int)eIdentity.SYSTEM_OBJECT_ID_PREDEFINED, UserSettings.CHECK_IN_POLICY);
            var authorizersCommaSeparated = policySettings[UserSettings.CHECK_IN_POLICY_AUTHORIZERS];
            // This parses the same CHECK_IN_POLICY_AUTHORIZERS list as the daily result path, so
            // daily and weekly result mails reach the same people.
            var authorizers = authorizersCommaSeparated.ToIntArray();

            if (authorizers.Length == 0)
            {
                taskManager.Write("SendWeeklyOvertimeApprovalResultForAuthorizersAsync: No authorizers configured, exiting");
                return;
            }

            // Unlike the daily path, a missing current authorizer returns here without writing a
            // log line.
            var currentAuthorizer = db.OpenCryptoKey(() => db.UsersDecrypted.FirstOrDefault(x => x.UserId == securityContext.User.UserId));
            if (currentAuthorizer == null)
            {
                return;
            }

            // The signed-in user is excluded, so an authorizer who made the decision does not get
            // the result mail.
            var recipients = db.OpenCryptoKey(() =>
                db.UsersDecrypted
                    .Where(x => authorizers.Contains(x.UserId) && x.UserId != securityContext.User.UserId)
                    .ToArray()
            );

            if (!recipients.Any())
            {
                taskManager.Write("SendWeeklyOvertimeApprovalResultForAuthorizersAsync: No recipients found, exiting");
                return;
            }

            // The context opened above stays open until this awaited call finishes, because the
            // per-recipient callbacks query it.
            await SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync(headRequestIds, mailTemplate, recipients, currentAuthorizer, db);
        }

        /// <summary>
        /// Sends bulk weekly overtime approval result email to authorizers for multiple head requests
        /// </summary>
        private async Task SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync(
            int[] headRequestIds,
            MailTemplateItem mailTemplate,
            UsersDecryptedEntity[] recipients,
            UsersDecryptedEntity currentAuthorizer,
            EnterpriseServerContext db)
        {
            // The structure matches the daily bulk sender. The differences are that owner rows
            // with a null AccountId are filtered out, and the decision parameters come from the
            // weekly overtime helper.
            var mailer = mailTemplate.CreateMailer(new ParamSet(currentAuthorizer), mailHelper);

            foreach (var recipient in recipients)
            {
                // Each recipient gets a freshly registered callback that queries the owners again
                // and adds their encoded names before the weekly overtime result parameters.
                mailer.AroundRenderParamSets((paramSetsToRender) =>
                {
                    // Get request owners data
                    var requestOwners = db.CheckInApprovalRequests
                        .Include(x => x.Account)
                        .ThenInclude(x => x.Users)
                        .Where(x => headRequestIds.Contains(x.Id) && x.AccountId != null)
                        .Select(x => new
                        {
                            UserId = (int)x.Account!.Users.UserId!,
                            LastName = x.Account!.Users.LastName ?? "",
                            FirstName = x.Account!.Users.FirstName ?? ""
                        })
                        .Distinct()
                        .ToDictionary(x => x.UserId);

                    foreach (var requestOwner in requestOwners.Values)
                    {
                        paramSetsToRender.Add("RequestOwner_LastName", [new RenderParam(requestOwner.LastName, MustEncodeValue: true)]);
                        paramSetsToRender.Add("RequestOwner_FirstName", [new RenderParam(requestOwner.FirstName, MustEncodeValue: true)]);
                    }

                    // Use shared weekly-overtime path
                    ApprovalEmailHelper.AddBulkWeeklyOvertimeResultParamSets(paramSetsToRender, requestOwners, headRequestIds, db);
                })
                .SendTo(recipient.Email!, $"{recipient.FirstName} {recipient.LastName}", recipient.Language);
            }

            // The logged count reflects how many SendTo calls were made, one per recipient.
            taskManager.Write($"SendBulkWeeklyOvertimeApprovalResultForAuthorizersAsync: Sent to {recipients.Length} authorizer(s) for {headRequestIds.Length} head request(s)");

            // No asynchronous work happens here, so the returned task is already complete when the
            // method returns.
            await Task.CompletedTask;
        }        /// <summary>
                 /// Calculates overtime hours from the approval request
                 /// Weekly overtime requests with a known account and week range use the calculation service
                 /// Falls back to range calculation (start to end) otherwise
                 /// Returns a tuple with (fullWeekHours, overtimeHours)
                 /// </summary>
        private (double fullWeekHours, double? overtimeHours) CalculateOvertimeHours(EnterpriseServerContext db, CheckInApprovalRequestsEntity headRequest)
        {
            // The per-week calculation is used only for weekly overtime requests that have both
            // week range bounds. Any other request goes to the range fallback at the end.
            if (headRequest.RequestType == (int)eReqType.WeeklyOvertime &&
                headRequest.WeekRangeStart.HasValue &&
                headRequest.WeekRangeEnd.HasValue)
            {
                // If the head row has no AccountId, the account is taken from the first child
                // request whose WeeklyGroupId points at this head and which has a time entry
                // point. The account of that point's time entry is used.
                var accountId = headRequest.AccountId ?? db.CheckInApprovalRequests
                    .Include(x => x.TimeEntryPoint)
                    .ThenInclude(x => x.TimeEntry)
                    .FirstOrDefault(x => x.WeeklyGroupId == headRequest.Id && x.TimeEntryPointId != null)?.TimeEntryPoint?.TimeEntry?.AccountId;

                // If no account can be found, the method does not return here and falls through to
                // the range fallback.
                if (accountId != null)
                {
                    // Overtime and total hours both come from the calculation service for the same
                    // account and week range.
                    var (overtimeHours, overtimeUnavailable) = calculationService.CalculateOvertimeHours(db, (int)accountId, headRequest.WeekRangeStart.Value, headRequest.WeekRangeEnd.Value);

                    var totalWeeklyHours = calculationService.CalculateTotalWeeklyHours(db, (int)accountId, headRequest.WeekRangeStart.Value, headRequest.WeekRangeEnd.Value);

                    // When the service marks overtime as unavailable, overtime is returned as null
                    // and not as its computed number. Full-week hours are still returned.
                    var resultOvertimeHours = !overtimeUnavailable
                        ? overtimeHours
                        : (double?)null;

                    return (
                        fullWeekHours: totalWeeklyHours,
                        overtimeHours: resultOvertimeHours
                    );
                }
            }

            // Fallback: Calculate hours from start to end of range
            var (fromHours, toHours) = calculationService.CalculateHoursRange(db, headRequest);

            // The end of the range is preferred, then the start, then 0. For example, toHours 46
            // gives 46, toHours null with fromHours 38 gives 38, and both null give 0.
            var actualHours = toHours ?? fromHours ?? 0;
            // The fallback counts hours above a fixed 40 and never goes below zero. For example,
            // 46 gives 6 and 35 gives 0. When toHours is null, overtime is null even though
            // fromHours supplied the full-week figure.
            var overtimeHoursResult = toHours != null
                ? Math.Max(0, actualHours - 40d)
                : (double?)null;

            return (fullWeekHours: actualHours, overtimeHours: overtimeHoursResult);
        }
    }
}
