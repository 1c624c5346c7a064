/*
 * Loads the child approval requests grouped under a weekly head request, together with each one's
 * time entry point, its time entry and account, its links and its editor. Results come back sorted
 * by entry date, with the editor's names and the account's principal name decrypted. A separate
 * helper looks up one decrypted user row by id.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService : ICheckInApprovalService
{
    /// <summary>
    /// Children match when WeeklyGroupId equals the head request's Id; rows without a
    /// TimeEntryPointId are dropped, so each result has a TimeEntryPoint. Null or empty encrypted
    /// names and principal names become string.Empty instead of going through CYNEDEXDecryptString.
    /// </summary>
    private static List<DecryptedChildRequestData> LoadChildRequestData(EnterpriseServerContext db, CheckInApprovalRequestsEntity headRequest)
    {
        return db.CheckInApprovalRequests
            .Where(x => x.WeeklyGroupId == headRequest.Id && x.TimeEntryPointId != null)
            .Include(x => x.TimeEntryPoint)
                .ThenInclude(x => x.TimeEntry)
                    .ThenInclude(x => x.Account)
            .Include(x => x.TimeEntryPoint)
                .ThenInclude(x => x.TimeEntryLinks)
            .Include(x => x.TimeEntryPoint)
                .ThenInclude(x => x.Editor)
            .OrderBy(x => x.TimeEntryPoint.Date)
            .Select(x => new DecryptedChildRequestData
            {
                Request = x,
                AccountId = x.TimeEntryPoint.TimeEntry.AccountId,
                UserFirstName = !string.IsNullOrEmpty(x.TimeEntryPoint.Editor.FirstName)
                    ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint.Editor.FirstName)
                    : string.Empty,
                UserLastName = !string.IsNullOrEmpty(x.TimeEntryPoint.Editor.LastName)
                    ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint.Editor.LastName)
                    : string.Empty,
                UserEmail = !string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName)
                    ? EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint.TimeEntry.Account.UserPrincipalName)
                    : string.Empty,
                TimeEntryPoint = x.TimeEntryPoint
            })
            .ToList();
    }

    /// <summary>
    /// Returns the first UsersDecrypted row whose UserID equals customerId, or null when no row
    /// matches.
    /// </summary>
    private static UsersDecryptedEntity? FindUserById(EnterpriseServerContext db, int? customerId)
    {
        return db.UsersDecrypted.FirstOrDefault(x => x.UserID == customerId.Value);
    }

    /// <summary>
    /// Holds one projected row; Request and TimeEntryPoint use default! because the query in
    /// LoadChildRequestData always assigns both.
    /// </summary>
    private sealed class DecryptedChildRequestData
    {
        public CheckInApprovalRequestsEntity Request { get; set; } = default!;
        public int AccountId { get; set; }
        public string? UserFirstName { get; set; }
        public string? UserLastName { get; set; }
        public string? UserEmail { get; set; }
        public TimeEntryPointsEntity TimeEntryPoint { get; set; } = default!;
    }
}
