using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
  /// <summary>
  /// Scan-local catalog of the Defender vulnerabilities and recommendations already stored on Azure.
  /// Loaded once per scan and kept in sync with inserts and updates done by other scan threads,
  /// so each incoming item is written at most once.
  /// </summary>
  internal sealed class AzureDefenderCatalog
  {
    private readonly ConcurrentDictionary<string, DateTime?> _vulnerabilities;
    private readonly ConcurrentDictionary<string, byte> _recommendations;

    /// <summary>
    /// Serializes database writes, so two scan threads never add the same id at once.
    /// </summary>
    private readonly object _writeLock = new object();

    internal AzureDefenderCatalog(
      IEnumerable<KeyValuePair<string, DateTime?>> vulnerabilities,
      IEnumerable<string> recommendations)
    {
      // Case-insensitive keys so ids differing only in case map to one stored row.
      _vulnerabilities = new ConcurrentDictionary<string, DateTime?>(vulnerabilities, StringComparer.OrdinalIgnoreCase);
      _recommendations = new ConcurrentDictionary<string, byte>(
        recommendations.Select(id => new KeyValuePair<string, byte>(id, 0)), StringComparer.OrdinalIgnoreCase);
    }

    internal int VulnerabilityCount => _vulnerabilities.Count;

    internal int RecommendationCount => _recommendations.Count;

    public static AzureDefenderCatalog Load(EnterpriseServerContext db)
    {
      // Only the id and date are read; the second projection runs in memory after the query.
      var vulnerabilities = db.AzureDefenderVulnerability.AsNoTracking()
        .Select(x => new { x.Id, x.UpdatedOn })
        .ToArray()
        .Select(x => new KeyValuePair<string, DateTime?>(x.Id, x.UpdatedOn))
        .ToArray();

      var recommendations = db.AzureDefenderRecommendation.AsNoTracking()
        .Select(x => x.Id)
        .ToArray();

      return new AzureDefenderCatalog(vulnerabilities, recommendations);
    }

    /// <summary>
    /// True when the incoming UpdatedOn value is actually newer than what is stored. Compared at second
    /// precision to match what the column stores; equal or older copies are skipped.
    /// </summary>
    internal static bool IsNewer(DateTime? incoming, DateTime? stored)
    {
      // A missing or pre-1753 incoming date counts as the smallest storable value, so it is never
      // newer than a stored row. Example: stored 10:00:00.000, incoming 10:00:00.900 truncates to
      // the same second and is skipped.
      return ToSecond(ForDatetimeColumn(incoming) ?? SqlDateTime.MinValue.Value) > ToSecond(stored ?? SqlDateTime.MinValue.Value);
    }

    /// <summary>
    /// Maps dates earlier than the smallest value a SQL datetime column can hold to null.
    /// </summary>
    internal static DateTime? ForDatetimeColumn(DateTime? value)
    {
      // Null passes through unchanged; values at or after the minimum are kept as they are.
      return value.HasValue && value.Value < SqlDateTime.MinValue.Value
        ? (DateTime?)null
        : value;
    }

    private static DateTime ToSecond(DateTime value)
    {
      // Drops sub-second ticks while keeping Kind, e.g. 12:30:45.678 becomes 12:30:45.000.
      return new DateTime(value.Ticks - (value.Ticks % TimeSpan.TicksPerSecond), value.Kind);
    }

    /// <summary>
    /// The items that would actually be written: new ids, or ids whose source copy is newer than the
    /// stored one.
    /// </summary>
    internal List<WindowsDefenderVulnerability> PendingVulnerabilities(IEnumerable<WindowsDefenderVulnerability> items)
    {
      return items
        .Where(x => !string.IsNullOrEmpty(x?.Id))
        .GroupBy(x => x.Id, StringComparer.OrdinalIgnoreCase)
        .Select(g => g.First())
        .Where(x => !_vulnerabilities.TryGetValue(x.Id, out var storedUpdatedOn) || IsNewer(x.UpdatedOn, storedUpdatedOn))
        .ToList();
    }

    internal List<WindowsDefenderRecommendation> PendingRecommendations(IEnumerable<WindowsDefenderRecommendation> items)
    {
      return items
        .Where(x => !string.IsNullOrEmpty(x?.Id))
        .GroupBy(x => x.Id, StringComparer.OrdinalIgnoreCase)
        .Select(g => g.First())
        .Where(x => !_recommendations.ContainsKey(x.Id))
        .ToList();
    }

    /// <summary>
    /// Writes the items that would actually change the database and records them in the catalog.
    /// Returns how many rows were written. Uses a fresh context from createDb for each write.
    /// </summary>
    public int Save(Func<EnterpriseServerContext> createDb, IEnumerable<WindowsDefenderVulnerability> vulnerabilities, IEnumerable<WindowsDefenderRecommendation> recommendations)
    {
      // Materialized once because the inputs are enumerated up to three times.
      var vulnerabilityList = vulnerabilities?.ToList() ?? new List<WindowsDefenderVulnerability>();
      var recommendationList = recommendations?.ToList() ?? new List<WindowsDefenderRecommendation>();

      // Unlocked pre-check so threads with nothing new never wait on the write lock; the result is
      // only a hint and is recomputed under the lock.
      if (PendingVulnerabilities(vulnerabilityList).Count == 0 && PendingRecommendations(recommendationList).Count == 0)
        return 0;

      lock (_writeLock)
      {
        // Re-check under the lock, another scan thread may just have added the same items.
        var pendingVulnerabilities = PendingVulnerabilities(vulnerabilityList);
        var pendingRecommendations = PendingRecommendations(recommendationList);

        if (pendingVulnerabilities.Count == 0 && pendingRecommendations.Count == 0)
          return 0;

        using EnterpriseServerContext context = createDb();

        foreach (var vulnerability in pendingVulnerabilities)
        {
          AzureDefenderVulnerabilityEntity entity = EsMapper.ToAzureDefenderVulnerabilityEntity(vulnerability);
          entity.PublishedOn = ForDatetimeColumn(entity.PublishedOn);
          entity.UpdatedOn = ForDatetimeColumn(entity.UpdatedOn);

          // A known id means a row already exists, so it is updated; adding it again would collide
          // on the key.
          if (_vulnerabilities.ContainsKey(vulnerability.Id))
            context.Update(entity);
          else
            context.Add(entity);
        }

        foreach (var recommendation in pendingRecommendations)
        {
          AzureDefenderRecommendationEntity recommendationEntity = EsMapper.ToAzureDefenderRecommendationEntity(recommendation);

          // A null threat list is treated as empty.
          foreach (string associatedThreat in recommendation.AssociatedThreats ?? Array.Empty<string>())
          {
            recommendationEntity.AzureDefenderRecommendationThreats.Add(
              new AzureDefenderRecommendationThreatsEntity { Threat = associatedThreat });
          }

          // Recommendations are only ever added, since pending ones are always ids missing from
          // the catalog.
          context.Add(recommendationEntity);
        }

        // One SaveChanges for the whole batch; if it throws, nothing below runs and the catalog is
        // left unchanged.
        context.SaveChanges();

        // Recorded only after the save succeeds, so a failed write gets retried by the next call.
        foreach (var vulnerability in pendingVulnerabilities)
          _vulnerabilities[vulnerability.Id] = ForDatetimeColumn(vulnerability.UpdatedOn);

        // The byte value is unused; only key presence matters.
        foreach (var recommendation in pendingRecommendations)
          _recommendations[recommendation.Id] = 0;

        return pendingVulnerabilities.Count + pendingRecommendations.Count;
      }
    }
  }
}
