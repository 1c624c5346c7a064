/*
 * Loads the check-in approval requests of one daily group, together with each request's time entry
 * point and links, its time entry and that entry's account, and returns them oldest first as
 * tuples that also carry the account's decrypted display name and e-mail.
 */
using System.Collections.Concurrent;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using NodaTime.TimeZones;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService : ICheckInApprovalService
{
    /// <summary>
    /// Matches requests whose DailyGroupId equals headRequestId, so the head request appears only
    /// if its own DailyGroupId holds that value, and skips any request without a TimeEntryPointId.
    /// The spread into a collection expression runs the query once, so the caller can enumerate the
    /// result repeatedly without querying the database again. A group with no matching requests
    /// yields an empty collection rather than null.
    /// </summary>
    public IEnumerable<(CheckInApprovalRequestsEntity Request,
        TimeEntryPointsEntity TimeEntryPoint,
        TimeEntriesEntity TimeEntry,
        ExchangeAccountsEntity Account,
        ICollection<TimeEntryLinksEntity> TimeEntryLinks,
        string DecryptedDisplayName,
        string DecryptedEmail)>
    GetGroupRequests(TalleRex.EnterpriseServer.Code.Data.Entity.EnterpriseServerContext db, int headRequestId)
    {
        // The projection is materialized with ToList before the tuple Select, because expression
        // trees cannot build value tuples. A display name or e-mail that is null or empty stays
        // null instead of being passed to CYNEDEXDecryptString.
        return [.. db.CheckInApprovalRequests
            .Where(x => x.DailyGroupId == headRequestId && x.TimeEntryPointId != null)
            .Include(x => x.TimeEntryPoint)
            .ThenInclude(x => x.TimeEntryLinks)
            .Include(x => x.TimeEntryPoint.TimeEntry)
            .ThenInclude(x => x.Account)
            .OrderBy(x => x.CreatedAt)
            .Select(x => new
            {
                Request = x,
                x.TimeEntryPoint,
                x.TimeEntryPoint.TimeEntry,
                x.TimeEntryPoint.TimeEntry.Account,
                x.TimeEntryPoint.TimeEntryLinks,
                DecryptedDisplayName = string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.DisplayName)
                    ? default
                    : EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint.TimeEntry.Account.DisplayName),
                DecryptedEmail = string.IsNullOrEmpty(x.TimeEntryPoint.TimeEntry.Account.PrimaryEmailAddress)
                    ? default
                    : EnterpriseServerContext.CYNEDEXDecryptString(x.TimeEntryPoint.TimeEntry.Account.PrimaryEmailAddress)
            })
            .ToList()
            .Select(x => (x.Request,
                x.TimeEntryPoint,
                x.TimeEntry,
                x.Account,
                x.TimeEntryLinks,
                x.DecryptedDisplayName,
                x.DecryptedEmail))];
    }
}
