using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore;

using TalleRex.Base.Log;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.SchedulingGroups;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Diagnostics;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics.Analysis;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Diagnostics
{
    using Log = TalleRex.Base.Log.Log;
    public partial class DeviceDiagnosticBundleService : IDeviceDiagnosticBundleService
    {

        /// <summary>
        /// Mirrors a completed bundle's finding signatures into their own rows, read from the archive's findings.json.
        /// Replaces any rows mirrored for the bundle before, so the stored set equals the archive's findings.
        /// Returns the number of rows written, or null when the bundle is not complete or the write failed
        /// (a failure is logged).
        /// </summary>
        public async Task<int?> WriteFindingSignaturesAsync(int bundleId)
        {
            try
            {
                // Read the completed archive's findings.json up front, then rebuild the mirrored rows from it.
                // Bundles whose findings were unreadable (or over the size limit) mirror to an empty set.
                DiagnosticBundleRawArtifacts rawArtifacts = await GetBundleRawArtifactsAsync(bundleId, null, NoRawArtifacts);

                // The archive is read before this context is opened, so the database context is
                // not held open while the archive is read.
                await using var dbContext = _dbContextFactory.Create();
                var bundle = await dbContext.DeviceDiagnosticBundles.FirstOrDefaultAsync(b => b.Id == bundleId);
                // Only complete bundles are mirrored; a missing or unfinished bundle writes
                // nothing and leaves earlier rows alone.
                if (bundle == null || bundle.Status != (int)DiagnosticBundleStatus.Available)
                {
                    return null;
                }

                // A truncated findings.json is never parsed, because a cut-off document cannot
                // give a full set of signatures.
                var findingSignatureRows = rawArtifacts.FindingsJsonTruncated
                    ? null
                    : DiagnosisFindingSignature.Rows(rawArtifacts.FindingsJsonText);
                if (findingSignatureRows == null)
                {
                    // A warning is logged only when the file existed; a bundle without
                    // findings.json mirrors to an empty set without one.
                    if (rawArtifacts.FindingsJsonFound)
                    {
                        Log.WriteWarning($"Diagnostic bundle {bundleId}: findings.json could not be used for finding signatures "
                            + (rawArtifacts.FindingsJsonTruncated ? "(over the size limit)." : "(unreadable or unknown schema version)."));
                    }

                    findingSignatureRows = Array.Empty<FindingSignatureRow>();
                }

                // Old rows are removed and new ones added in the same SaveChanges, so a rerun
                // replaces the set rather than adding duplicates.
                var existingRows = await dbContext.DeviceDiagnosticFindingSignatures
                    .Where(s => s.BundleId == bundleId)
                    .ToListAsync();
                dbContext.DeviceDiagnosticFindingSignatures.RemoveRange(existingRows);

                // Falls back from collection time to completion time to request time, so every row
                // gets a timestamp even when earlier stages left none.
                var collectedAtUtc = bundle.CollectedAtUtc ?? bundle.CompletedAtUtc ?? bundle.RequestedAtUtc;
                foreach (var row in findingSignatureRows)
                {
                    dbContext.DeviceDiagnosticFindingSignatures.Add(new DeviceDiagnosticFindingSignaturesEntity
                    {
                        BundleId = bundle.Id,
                        DeviceId = bundle.DeviceId,
                        OrgItemId = bundle.OrgItemId,
                        CollectedAtUtc = collectedAtUtc,
                        Category = row.Category,
                        Signature = row.Signature,
                        Severity = row.Severity,
                        Count = row.Count,
                        FirstSeenUtc = row.FirstSeenUtc,
                        LastSeenUtc = row.LastSeenUtc,
                    });
                }

                // Stamped even when zero rows were written, which records that an empty set was
                // mirrored on purpose.
                bundle.FindingSignaturesWrittenAtUtc = DateTime.UtcNow;
                await dbContext.SaveChangesAsync();

                return findingSignatureRows.Count;
            }
            catch (Exception ex)
            {
                Log.WriteError($"Could not write finding signatures for diagnostic bundle {bundleId}", ex);
                return null;
            }
        }
    }
}
