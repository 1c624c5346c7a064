/*
 * Collects recent occurrences of diagnostic finding signatures on other devices and passes them to
 * DiagnosisFleetAggregation for per-signature statistics. GetAsync cleans and caps the requested
 * signatures, then runs one query over the last 14 days that excludes the asking device. It
 * follows with an existence check for older data. It creates its own database context for each
 * call and disposes it when the call ends.
 */
using TalleRex.EnterpriseServer.Code.Data;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

public class DiagnosisFleetLookup : IDiagnosisFleetLookup
{
    /// <summary>
    /// Caps how many distinct signatures go into the query's Contains list; any beyond the first
    /// 50, after filtering, are dropped without notice.
    /// </summary>
    public const int MaxSignatures = 50;

    private readonly IDbContextFactory _dbContextFactory;

    public DiagnosisFleetLookup(IDbContextFactory dbContextFactory)
    {
        _dbContextFactory = dbContextFactory;
    }

    public async Task<IReadOnlyList<DiagnosisFleetSignatureStats>> GetAsync(
        IReadOnlyCollection<string> signatures,
        int deviceId,
        int? orgItemId,
        DateTime nowUtc,
        CancellationToken cancellationToken)
    {
        // Null and empty signatures are removed and duplicates collapsed before the cap applies,
        // so 60 inputs holding 15 repeats still yield 45 queried signatures.
        var wanted = signatures
            .Where(s => !string.IsNullOrEmpty(s))
            .Distinct()
            .Take(MaxSignatures)
            .ToList();
        if (wanted.Count == 0)
        {
            return Array.Empty<DiagnosisFleetSignatureStats>();
        }

        // The window counts back from the caller-supplied nowUtc rather than the system clock, so
        // a given nowUtc always gives the same cutoff.
        var since = nowUtc.AddDays(-14);
        var dbContext = _dbContextFactory.Create();
        try
        {
            var rows = await dbContext.DeviceDiagnosticFindingSignatures
                .AsNoTracking()
                .Where(s => wanted.Contains(s.Signature)
                    && s.CollectedAtUtc >= since
                    && s.DeviceId != deviceId)
                .Select(s => new
                {
                    s.Signature,
                    s.DeviceId,
                    s.OrgItemId,
                    s.CollectedAtUtc
                })
                .ToListAsync(cancellationToken);

            // Skipped when no recent rows matched. Otherwise it asks whether any signature row,
            // from any device and for any signature, predates the window, and passes that flag to
            // the aggregation.
            var anyOld = rows.Count > 0
                && await dbContext.DeviceDiagnosticFindingSignatures
                    .AsNoTracking()
                    .AnyAsync(s => s.CollectedAtUtc < since, cancellationToken);

            return DiagnosisFleetAggregation.Aggregate(
                rows.Select(r => new DiagnosisFleetSignatureRow(
                    r.Signature, r.DeviceId, r.OrgItemId, r.CollectedAtUtc)),
                deviceId, orgItemId, nowUtc, anyOld);
        }
        finally
        {
            if (dbContext is not null)
            {
                await dbContext.DisposeAsync();
            }
        }
    }
}
