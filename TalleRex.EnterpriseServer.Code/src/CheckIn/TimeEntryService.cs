/*
 * Loads time entries that overlap a date window, together with their points, links, approval
 * requests and account. It decrypts each account's user principal name, maps the entities to
 * TimeEntry objects and groups them by lower-cased user name. The query runs inside
 * db.OpenCryptoKey, and the decrypted names are copied onto the accounts before mapping. Failures
 * are reported through the task manager and rethrown.
 */
using Microsoft.EntityFrameworkCore;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.CheckIn;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;

// ReSharper disable InconsistentNaming

namespace TalleRex.EnterpriseServer.Code.CheckIn;

/// <summary>
/// Service for retrieving time entries and their points/links from EF Core entities.
/// </summary>
public class TimeEntryService(IDbContextFactory dbContextFactory, Tasks.ITaskManager taskManager)
  : ITimeEntryService
{
  /// <summary>
  /// Holds the factory, not a context; each call creates its own context and disposes it on exit.
  /// </summary>
  private readonly IDbContextFactory dbContext = dbContextFactory; 
  private readonly Tasks.ITaskManager taskManager = taskManager;

  /// <inheritdoc />
  public async Task<Dictionary<string, List<TimeEntry>>> GetTimeEntriesByPeriodAsync(
    DateTimeOffset? startDate = null,
    DateTimeOffset? endDate = null)
  {
    try
    {
      await using EnterpriseServerContext db = this.dbContext.Create();

      // With no dates given, the window is today. An entry is kept when it is open-ended or ends
      // at or after local midnight today, and starts before midnight tomorrow, so an entry from
      // 22:00 yesterday to 01:00 today qualifies.
      var entitiesWithUser = db.OpenCryptoKey(
        _ =>
        {
          // Query time entries with their points/links and exchange account eagerly loaded.
          IQueryable<TimeEntriesEntity> query = (from t in db.TimeEntries
                                                  .Include(t => t.TimeEntryPoints)
                                                  .ThenInclude(x => x.TimeEntryLinks)
                                                  .Include(t => t.TimeEntryPoints)
                                                  .ThenInclude(x => x.CheckInApprovalRequests)
                                                  .Include(t => t.Account)
                                                 where
                                                   (t.EndDate == null || t.EndDate.Value >= (startDate ?? DateTimeOffset.Now.Date)) &&
                                                   t.StartDate < (endDate ?? DateTimeOffset.Now.Date.AddDays(1))
                                                 select t)
            .FilterDeclinedTimeEntryPointsQuery();

          // Map to entity + user principal name.
          return (from te in query
                  select new
                  {
                    TimeEntry = te,
                    UserPrincipalName = EnterpriseServerContext.CYNEDEXDecryptString(te.Account.UserPrincipalName)
                  })
                  .ToList();
        });

      // A null result from OpenCryptoKey yields an empty dictionary rather than an exception.
      if (entitiesWithUser == null)
      {
        return new Dictionary<string, List<TimeEntry>>();
      }

      // Apply decrypted user principal name to the account of the time entry.
      foreach (var item in entitiesWithUser
        .Where(item => item.TimeEntry.Account is not null))
      {
        // Overwrites the stored value with the decrypted one before the entities are mapped.
        item.TimeEntry.Account.UserPrincipalName = item.UserPrincipalName;
      }

      IEnumerable<TimeEntriesEntity> entities = entitiesWithUser.Select(x => x.TimeEntry);

      var entries = entities.ToArray(EsMapper.ToTimeEntry);
      if (entries is not null)
      {
        entries.ForEach(OrderPoints);

        // Entries without a user name are grouped under the empty key; keys are lower-cased before
        // grouping, so names differing only in case share one group.
        return entries.GroupBy(x => (x.UserPrincipalName ?? string.Empty).ToLowerInvariant())
          .ToDictionary(g => g.Key, g => g.ToList());
      }

      return new Dictionary<string, List<TimeEntry>>();
    }
    catch (Exception ex)
    {
      using (this.taskManager.StartTask("TIME_ENTRY_REPOSITORY", "GetTimeEntriesByPeriod", "System"))
      {
        // The caller receives the exception returned by WriteError, thrown while the logging task
        // is still open.
        throw this.taskManager.WriteError(ex);
      }
    }
  }

  private static void OrderPoints(TimeEntry entry)
  {
    if (entry?.TimeEntryPoints is null)
    {
      return;
    }

    // Sorting first means points dated 10:00 and 08:00 come out as 08:00, 10:00, and the filter
    // below keeps that order.
    entry.TimeEntryPoints = [.. entry.TimeEntryPoints.OrderBy(p => p.Date)];

    if (entry.TimeEntryPoints.Any())
    {
      // Drops points flagged with a declined approval request; an empty list skips this step.
      entry.TimeEntryPoints = [.. entry.TimeEntryPoints.Where(p => !p.HasDeclinedApprovalRequest)];
    }
  }
}
