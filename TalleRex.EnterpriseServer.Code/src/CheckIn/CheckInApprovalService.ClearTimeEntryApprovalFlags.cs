/*
 * Deletes the time entries among the given ids that no time entry point references, and saves the
 * removal to the database in one call.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Access;
using TalleRex.Base.Core;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.CheckIn;

public partial class CheckInApprovalService : ICheckInApprovalService
{
    private static async Task ClearTimeEntryApprovalFlagsAsync(List<int> timeEntryIds, EnterpriseServerContext db)
    {
        if (!timeEntryIds.Any()) return;
        // Entries that still have a TimeEntryPoints row are excluded here, so they are kept.
        var entries = await db.TimeEntries.Where(te => timeEntryIds.Contains(te.Id)).Where(te => !db.TimeEntryPoints.Any(tep => tep.TimeEntryId == te.Id)).ToListAsync();
        // SaveChangesAsync runs only when at least one entry was found to remove.
        if (entries.Any())
        {
            db.TimeEntries.RemoveRange(entries);
            await db.SaveChangesAsync();
        }
    }
}
