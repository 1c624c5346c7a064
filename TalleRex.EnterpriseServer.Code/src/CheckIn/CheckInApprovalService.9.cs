/*
 * Loads an account's check-in approval requests as ApprovalRequestInfo records and decides whether
 * a user may act on a single request. Requests are queried with their time entry point, its entry,
 * account and links, optionally narrowed by status, then projected with the account's name and
 * e-mail decrypted. Each row then goes through the merge manager to find its chain head and
 * through the status service for a readable status name. Failures are logged and returned as an
 * unsuccessful result rather than thrown. The authorization check tries in-memory rules first and
 * queries stored permissions last.
 */
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Templates;
using System.Text.Json;
using Microsoft.Extensions.Configuration;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService : ICheckInApprovalService
{
    public async Task<CheckInApprovalResult> GetApprovalRequestsAsync(int accountId, int? statusFilter)
    {
        await using CYNEDEXDbContext db = await _factory.CreateCoreDbContextAsync();
        // Both contexts are created before the try block, so a failure here propagates to the
        // caller instead of becoming a failed result; await using disposes them when the method
        // returns.
        await using EnterpriseServerContext context = _factory.CreateEnterpriseServerContext();

        try
        {
            _logger?.LogInformation("Loading approval requests with status filter: {StatusFilter}", statusFilter);

            // Build query
            var query = context.CheckInApprovalRequests
                .Include(x => x.TimeEntryPoint)
                    .ThenInclude(x => x.TimeEntry)
                        .ThenInclude(x => x.Account)
                .Include(x => x.TimeEntryPoint)
                    .ThenInclude(x => x.TimeEntryLinks)
                .Where(x => x.AccountId == accountId);

            // Apply status filter if provided
            if (statusFilter.HasValue)
            {
                // A null filter leaves the query returning requests of every status for the
                // account.
                query = query.Where(x => x.Status == statusFilter.Value);
            }

            // Execute query and materialize results
            var requests = await query.Select(x => new
            {
                Request = x,
                x.TimeEntryPoint,
                x.TimeEntryPoint.TimeEntry,
                x.TimeEntryPoint.TimeEntry.Account,
                x.TimeEntryPoint.TimeEntryLinks,
                // Decrypt account display name and e-mail
                DecryptedDisplayName = string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.DisplayName)
                    ? null
                    : EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint.TimeEntry.Account.DisplayName),
                DecryptedEmail = string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.PrimaryEmailAddress)
                    ? null
                    : EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint.TimeEntry.Account.PrimaryEmailAddress)
            })
            .ToListAsync();

            // Build response
            var requestInfoList = new List<ApprovalRequestInfo>();

            // Link groups are built only from this point's own TimeEntryLinks, so the head is
            // found within the links loaded by the query above.
            foreach (var r in requests)
            {
                // Build merge links and find head
                var linkGroups = _mergeManager.BuildMergeLinks(r.TimeEntryPoint.TimeEntryLinks);
                var headEntryPointId = _mergeManager.FindHeadOfChain(r.TimeEntryPoint.Id, linkGroups);

                // RequestedTimestamp comes from the entry point's timestamp, not the request's
                // CreatedAt, in Unix milliseconds; ApprovedTimestamp stays null while ApprovedAt
                // is null, as for a request not yet approved.
                requestInfoList.Add(new ApprovalRequestInfo
                {
                    RequestId = r.Request.Id,
                    TimeEntryPointId = r.TimeEntryPoint.Id,
                    TimeEntryId = r.TimeEntryPoint.TimeEntryId,
                    HeadEntryPointId = headEntryPointId,
                    Status = r.Request.Status,
                    StatusName = _statusService.GetStatusDescription(r.Request.Status),
                    RequestedAt = r.Request.CreatedAt,
                    RequestedTimestamp = r.TimeEntryPoint.Timestamp.ToInstant().ToUnixTimeMilliseconds(),
                    ApprovedAt = r.Request.ApprovedAt,
                    ApprovedTimestamp = r.Request.ApprovedAt?.ToInstant().ToUnixTimeMilliseconds(),
                    RequestedByUserId = "", // Not available from TimeEntryPoint
                    RequestedByName = "", // Not available from TimeEntryPoint
                    AdminNote = r.Request.AdminNote,
                    ExchangeAccountName = r.DecryptedDisplayName,
                    ExchangeAccountEmail = r.DecryptedEmail
                });
            }

            _logger?.LogInformation("Loaded {Count} approval requests (filter: {StatusFilter})", requestInfoList.Count, statusFilter);

            return new CheckInApprovalResult
            {
                Success = true,
                Requests = requestInfoList
            };
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Error loading approval requests");
            // The error result carries an empty list rather than null, so callers can iterate
            // Requests without a null check.
            return new CheckInApprovalResult
            {
                Success = false,
                ErrorMessage = EnterpriseServerBaseStrings.CheckIn_UnexpectedError,
                Requests = new List<ApprovalRequestInfo>()
            };
        }
    }

    /// <summary>
    /// Expects request.TimeEntryPoint.TimeEntry to be loaded. The checks run cheapest first: the
    /// entry's owner, any listed authorizer, then the request's assigned authorizer, and the
    /// database is queried only when all three fail.
    /// </summary>
    private async Task<bool> IsUserAuthorizedForEntryAsync(EnterpriseServerContext db, int[] authorizers, CYNEDEXUser user, CheckInApprovalRequestsEntity request)
    {
        // Check ownership
        if (request.TimeEntryPoint.TimeEntry.UserId == user.Id)
            return true;

        // Check authorizer (admin user)
        if (authorizers.Any(a => a == user.Id))
            return true;

        // Check assigned authorizer in the request
        if (request.AuthorizerId == user.Id)
            return true;

        // Check if user has explicit permission to authorize for this entry
        var hasPermission = await db.CheckInPermissions
            .AnyAsync(p => p.AccountId == request.AccountId && p.UserId == user.Id
                && p.Timestamp <= request.TimeEntryPoint.Timestamp
                && (p.EndTimestamp == null || p.EndTimestamp >= request.TimeEntryPoint.Timestamp));

        // Both ends of the permission window are inclusive and a null EndTimestamp leaves it
        // open-ended: a permission from 08:00 to 12:00 covers a point at exactly 12:00, and one
        // starting at 08:00 with no end covers every later point.
        return hasPermission;
    }
}
