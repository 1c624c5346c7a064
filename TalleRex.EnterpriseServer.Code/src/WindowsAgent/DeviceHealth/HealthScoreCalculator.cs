/*
 * Turns one device's telemetry aggregates, experience-event counts, hardware facts and Windows
 * Update state into a 0–100 score, with points per dimension, flags for missing data and ranked
 * issue texts. Compute first replaces null inputs with empty objects. It then maps each of ten
 * dimensions to a health in [0,1] or to Unavailable. Earn converts each health into whole points
 * against a fixed weight, Available sums the weights of the measured dimensions, and the overall
 * score is the points earned over that sum. Evaluate then collects an issue for every measured
 * dimension below full health. Sample coverage decides whether a score is published at all.
 */
namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth;

using TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth;

/// <summary>
/// The "Device Performance" score (0–100). Higher is better. Each signal contributes its share of points in proportion to its health in [0,1].
/// A signal that has not been collected contributes nothing, and the weight it would have earned is given back by renormalising the score over the
/// signals that were actually measured. That is the difference between "poor" and "unknown".
/// </summary>
public static class HealthScoreCalculator
{
    /// <summary>
    /// Installed RAM strictly between 0 and 8 GB costs hardware points and is named in the issue
    /// text; a null or zero value costs nothing.
    /// </summary>
    private const double RamTierGb = 8.0;
    private const double DeviceAgeLimitYears = 5.0;
    /// <summary>
    /// Health below 0.6 sets a dimension's reason bit; health between 0.6 and 1 only produces an
    /// issue detail, which never reaches TopIssues.
    /// </summary>
    private const double ProblemHealthThreshold = 0.6;
    /// <summary>
    /// This is the default minimum coverage. Below it the overall score is suppressed, and a device
    /// with zero events has its event dimension marked Unavailable.
    /// </summary>
    private const double MinScoringCoverage = 0.10;

    // Windows Update servicing. Critical update age within the grace period is not penalised; past it the update score degrades linearly,
    // reaching its full penalty at CriticalUpdateMaxAgeDays.
    private const int CriticalUpdateGraceDays = 30;
    /// <summary>
    /// Example: 45 days gives (45 - 30) / 30 = 0.5, so 0.5 × 3.6 = 1.8 penalty points out of the 9
    /// that zero the update health.
    /// </summary>
    private const int CriticalUpdateMaxAgeDays = 60;

    /// <summary>
    /// Every argument may be null. Callers can pass a coverage floor other than the default; it
    /// applies both to suppression and to the event dimension.
    /// </summary>
    public static DexScoreResult Compute(TelemetryAggregates telemetry, DexStats dex, HardwareContext hardware,
        UpdateHealthContext updateHealth, double minScoringCoverage = MinScoringCoverage)
    {
        // These substitutions matter because HardwareHealth, UpdateHealthHealth and the issue
        // texts dereference their inputs without null checks.
        telemetry ??= new TelemetryAggregates();
        dex ??= new DexStats();
        hardware ??= new HardwareContext();
        updateHealth ??= new UpdateHealthContext();

        // Coverage is 0 when Samples is null or Expected is not positive, and in that case the
        // score is always suppressed.
        double coverage = CoverageRatio(telemetry.Samples);
        bool observed = coverage >= minScoringCoverage;
        // hasSamples does not depend on coverage. A single received sample lets the telemetry
        // dimensions be scored and reported even when coverage is too low to publish an overall
        // score.
        bool hasSamples = (telemetry.Samples?.Received ?? 0) > 0;

        var cpu = hasSamples ? CpuHealth(telemetry.Cpu) : DimensionHealth.Unavailable;
        var memory = hasSamples ? MemoryHealth(telemetry.Memory) : DimensionHealth.Unavailable;
        var diskCapacity = hasSamples ? DiskCapacityHealth(telemetry.Drives) : DimensionHealth.Unavailable;
        var diskPerformance = hasSamples ? DiskPerformanceHealth(telemetry.DiskQueue, telemetry.Paging) : DimensionHealth.Unavailable;
        // The events, connectivity, hardware and update dimensions come from their own inputs, so
        // they are not gated by hasSamples.
        var events = DexHealth(dex, observed);
        var connectivity = ConnectivityHealth(telemetry.Samples);
        var gpu = hasSamples ? GpuHealth(telemetry.Gpu) : DimensionHealth.Unavailable;
        var hardwareHealth = HardwareHealth(hardware);
        var wifi = hasSamples ? WifiHealth(telemetry.Wifi) : DimensionHealth.Unavailable;
        var updates = UpdateHealthHealth(updateHealth);

        // Weights sum to 100.
        var components = new DexScoreComponents
        {
            Cpu = Earn(14, cpu),
            Memory = Earn(12, memory),
            DiskCapacity = Earn(12, diskCapacity),
            DiskPerformance = Earn(8, diskPerformance),
            DexEvents = Earn(12, events),
            Connectivity = Earn(8, connectivity),
            Gpu = Earn(4, gpu),
            Hardware = Earn(12, hardwareHealth),
            Wifi = Earn(9, wifi),
            UpdateHealth = Earn(9, updates),
        };
        // These maxima repeat the weights used by Earn, Available and Evaluate below; any change
        // to a weight must be made in all four places.
        var componentsMax = new DexScoreComponents
        {
            Cpu = 14,
            Memory = 12,
            DiskCapacity = 12,
            DiskPerformance = 8,
            DexEvents = 12,
            Connectivity = 8,
            Gpu = 4,
            Hardware = 12,
            Wifi = 9,
            UpdateHealth = 9,
        };

        // These no-data flags are set independently of suppression, so they still show which
        // dimensions were measured when Overall is 0.
        var noData = DexReason.None;
        if (!cpu.Available) { noData |= DexReason.Cpu; }
        if (!memory.Available) { noData |= DexReason.Memory; }
        if (!diskCapacity.Available) { noData |= DexReason.DiskCapacity; }
        if (!diskPerformance.Available) { noData |= DexReason.DiskPerformance; }
        if (!events.Available) { noData |= DexReason.DexEvents; }
        if (!connectivity.Available) { noData |= DexReason.Connectivity; }
        if (!gpu.Available) { noData |= DexReason.Gpu; }
        if (!hardwareHealth.Available) { noData |= DexReason.Hardware; }
        if (!wifi.Available) { noData |= DexReason.Wifi; }
        if (!updates.Available) { noData |= DexReason.UpdateHealth; }

        // Example: with GPU and Wifi unavailable, the denominator is 100 - 4 - 9 = 87.
        int availableWeight = Available(14, cpu) + Available(12, memory) + Available(12, diskCapacity) + Available(8, diskPerformance)
            + Available(12, events) + Available(8, connectivity) + Available(4, gpu) + Available(12, hardwareHealth) + Available(9, wifi)
            + Available(9, updates);
        // Each component was rounded separately in Earn, so this sum can differ slightly from the
        // sum of weight × health.
        int earnedSum = components.Cpu + components.Memory + components.DiskCapacity + components.DiskPerformance + components.DexEvents
            + components.Connectivity + components.Gpu + components.Hardware + components.Wifi + components.UpdateHealth;

        // With no measured weight, or too little sample coverage to score fairly, the score is suppressed and the UI renders "no data".
        bool suppressed = availableWeight <= 0 || !observed;
        // Example: 70 earned points over 87 available gives 7000 / 87 ≈ 80.46, which rounds to 80.
        // A suppressed score is 0, not a low measured value.
        int overall = suppressed
            ? 0
            : Math.Max(0, Math.Min(100, (int)Math.Round(100.0 * earnedSum / availableWeight, MidpointRounding.AwayFromZero)));

        var reasons = DexReason.None;
        var issues = new List<ScoredIssue>();
        // Every text is formatted up front, and a null stats object prints as 0. Evaluate discards
        // the text whenever the dimension is unavailable.
        Evaluate(ref reasons, issues, DexReason.Cpu, cpu, 14, $"High sustained CPU (p95 {telemetry.Cpu?.P95Percent ?? 0:0}%)");
        Evaluate(ref reasons, issues, DexReason.Memory, memory, 12, $"Memory pressure (p95 {telemetry.Memory?.P95UsedPercent ?? 0:0}% used)");
        Evaluate(ref reasons, issues, DexReason.DiskCapacity, diskCapacity, 12, $"Low disk space ({WorstDriveFreePercent(telemetry.Drives):0}% free on worst drive)");
        Evaluate(ref reasons, issues, DexReason.DiskPerformance, diskPerformance, 8, $"Disk/paging pressure (queue p95 {telemetry.DiskQueue?.P95Length ?? 0:0.0})");
        Evaluate(ref reasons, issues, DexReason.DexEvents, events, 12, $"Negative experiences ({dex.CriticalCount} critical, {dex.HighCount} high)");
        Evaluate(ref reasons, issues, DexReason.Connectivity, connectivity, 8, $"Unreliable telemetry delivery ({telemetry.Samples?.TelemetrySendFailures ?? 0} of {telemetry.Samples?.TelemetrySendAttempts ?? 0} send attempts failed)");
        Evaluate(ref reasons, issues, DexReason.Gpu, gpu, 4, $"GPU saturation (p95 {telemetry.Gpu?.P95Percent ?? 0:0}%)");
        Evaluate(ref reasons, issues, DexReason.Hardware, hardwareHealth, 12, HardwareIssueText(hardware));
        Evaluate(ref reasons, issues, DexReason.Wifi, wifi, 9, $"Weak Wifi signal (avg {telemetry.Wifi?.AvgSignalQuality ?? 0:0}%, min {telemetry.Wifi?.MinSignalQuality ?? 0}%)");
        Evaluate(ref reasons, issues, DexReason.UpdateHealth, updates, 9, UpdateHealthIssueText(updateHealth));

        // Rank by points actually lost, not by reason bit.
        var orderedIssues = issues.Where(i => reasons.HasFlag(i.Bit)).OrderByDescending(i => i.PointsLost).ToList();
        // Only issues whose reason bit was set, meaning health below 0.6, can appear here, and at
        // most three of them. WorstReason is null when none qualify.
        var topIssues = orderedIssues.Take(3).Select(i => i.Text).ToArray();
        DexReason? worstReason = orderedIssues.Count > 0 ? orderedIssues[0].Bit : null;

        // IssueDetails lists every issue that lost points, including those above the reason
        // threshold, while TopIssues is limited to those below it.
        return new DexScoreResult
        {
            Overall = overall,
            Band = overall.ToDexBand(),
            Reasons = reasons,
            Components = components,
            ComponentsMax = componentsMax,
            NoDataReasons = noData,
            TopIssues = topIssues,
            IssueDetails = issues.OrderByDescending(i => i.PointsLost).Select(i =>
                new DexIssueDetail { Reason = i.Bit, Text = i.Text, PointsLost = i.PointsLost }).ToArray(),
            WorstReason = worstReason,
            Suppressed = suppressed,
            AvailableWeight = availableWeight,
            CoverageRatio = Math.Round(coverage, 3),
        };
    }

    // ---- Per-dimension health: 1 = healthy, 0 = unhealthy. ----

    private static DimensionHealth CpuHealth(CpuStats cpu)
    {
        if (cpu == null)
        {
            return DimensionHealth.Unavailable;
        }
        // Example: a p95 of 85 gives a penalty of 0.5. With 20% of time above 80%, health is 1 -
        // 0.35 - 0.06 = 0.59, which sets the CPU reason bit.
        double saturationPenalty = Clamp01((cpu.P95Percent - 70.0) / 30.0); // 0 at p95<=70, 1 at p95>=100
        return DimensionHealth.Of(Clamp01(1.0 - saturationPenalty * 0.7 - cpu.TimeAbove80PctRatio * 0.3));
    }

    private static DimensionHealth MemoryHealth(MemoryStats mem)
    {
        // A non-positive total is treated as missing data. Example: a p95 usage of 90% gives a
        // penalty of 0.6 and a health of 0.4.
        if (mem == null || mem.TotalMb <= 0)
        {
            return DimensionHealth.Unavailable;
        }
        double pressurePenalty = Clamp01((mem.P95UsedPercent - 75.0) / 25.0);
        return DimensionHealth.Of(Clamp01(1.0 - pressurePenalty));
    }

    private static DimensionHealth DiskCapacityHealth(DriveStats[] drives)
    {
        if (drives == null || drives.Length == 0)
        {
            return DimensionHealth.Unavailable;
        }
        // Health is that of the worst drive: the device behaves as poorly as its most crowded volume.
        double worst = 1.0;
        foreach (var d in drives)
        {
            // Example: 6% free gives 0.4, and 12 days until full gives a runway of 0.4. A drive
            // with no projection gets a runway of 1, so only its free space counts.
            double free = Clamp01(d.FreePercent / 15.0); // 0 at 0% free, 1 at >=15% free
            double runway = d.DaysUntilFull.HasValue ? Clamp01(d.DaysUntilFull.Value / 30.0) : 1.0;
            double health = Math.Min(free, runway);
            if (health < worst)
            {
                worst = health;
            }
        }
        return DimensionHealth.Of(worst);
    }

    private static DimensionHealth DiskPerformanceHealth(DiskQueueStats queue, PagingStats paging)
    {
        if (queue == null && paging == null)
        {
            return DimensionHealth.Unavailable;
        }
        // When one of the two stats is missing it adds no penalty, so paging alone can lower
        // health by at most 0.4.
        double queuePenalty = queue != null ? Clamp01((queue.P95Length - 2.0) / 8.0) : 0.0; // 0 at p95<=2, 1 at p95>=10
        double pagingPenalty = paging != null ? Clamp01((paging.P95UsagePercent - 50.0) / 50.0) : 0.0;
        return DimensionHealth.Of(Clamp01(1.0 - queuePenalty * 0.6 - pagingPenalty * 0.4));
    }

    private static DimensionHealth DexHealth(DexStats dex, bool observed)
    {
        if (dex == null)
        {
            return DimensionHealth.Unavailable;
        }
        // A device that reported no events and lacks sufficient coverage is unobserved, not perfect.
        if (!observed && dex.TotalEvents == 0)
        {
            return DimensionHealth.Unavailable;
        }
        // Negative events are counted strictly: a burst of critical failures should dominate the score, not a handful of routine warnings.
        double weighted = dex.CriticalCount * 10.0 + dex.HighCount * 4.0 + dex.MediumCount * 1.0;
        double penalty = Clamp01(weighted / 40.0);
        return DimensionHealth.Of(Clamp01(1.0 - penalty));
    }

    private static DimensionHealth ConnectivityHealth(SampleStats samples)
    {
        if (samples == null || samples.TelemetrySendAttempts <= 0)
        {
            return DimensionHealth.Unavailable;
        }
        // The clamp keeps health at 0 or above even if the reported failures exceed the attempts.
        double failRate = Clamp01((double)samples.TelemetrySendFailures / samples.TelemetrySendAttempts);
        return DimensionHealth.Of(Clamp01(1.0 - failRate));
    }

    private static double CoverageRatio(SampleStats samples)
    {
        if (samples == null || samples.Expected <= 0)
        {
            return 0.0;
        }
        // Once Expected is positive, coverage depends only on GapRatio. For example, a gap ratio
        // of 0.95 gives 0.05, which is under the default 0.10 floor.
        return Clamp01(1.0 - Clamp01(samples.GapRatio));
    }

    /// <summary>
    /// A GPU that reports 0 for average, p95 and peak is treated as unmeasured rather than idle; an
    /// average Wifi quality of 0 is treated the same way below.
    /// </summary>
    private static bool GpuHasData(GpuStats gpu) => gpu != null && (gpu.AvgPercent > 0 || gpu.P95Percent > 0 || gpu.PeakPercent > 0);

    private static bool WifiHasData(WifiStats wifi) => wifi != null && wifi.AvgSignalQuality > 0;

    private static DimensionHealth GpuHealth(GpuStats gpu)
    {
        if (!GpuHasData(gpu))
        {
            return DimensionHealth.Unavailable;
        }
        double saturationPenalty = Clamp01((gpu.P95Percent - 80.0) / 20.0); // 0 at p95<=80, 1 at p95>=100
        return DimensionHealth.Of(Clamp01(1.0 - saturationPenalty));
    }

    private static DimensionHealth WifiHealth(WifiStats wifi)
    {
        if (!WifiHasData(wifi))
        {
            return DimensionHealth.Unavailable;
        }
        // Example: an average of 45 and a minimum of 20 give penalties of 0.25 and 0.5, so health
        // is 1 - 0.175 - 0.15 = 0.675.
        double avgPenalty = Clamp01((60.0 - wifi.AvgSignalQuality) / 60.0); // 0 at avg>=60, 1 at avg<=0
        double minPenalty = Clamp01((40.0 - wifi.MinSignalQuality) / 40.0); // 0 at min>=40, 1 at min<=0
        return DimensionHealth.Of(Clamp01(1.0 - avgPenalty * 0.7 - minPenalty * 0.3));
    }

    private static DimensionHealth HardwareHealth(HardwareContext hw)
    {
        // Only an all-null context counts as unavailable. A single known field makes the dimension
        // scored, and unknown fields add no penalty.
        if (hw.TpmPresent == null && hw.IsSsd == null && hw.TotalRamGb == null && hw.Win11CompatibleCpu == null
            && hw.SecureBootOn == null && hw.AgeYears == null)
        {
            return DimensionHealth.Unavailable;
        }
        // The possible penalties sum to 15 against a divisor of 12, so the clamp matters. Example:
        // no TPM and no SSD give 8 / 12, a health of about 0.33.
        double penalty = 0.0;
        if (hw.TpmPresent == false) { penalty += 5.0; }
        if (hw.IsSsd == false) { penalty += 3.0; }
        if (hw.TotalRamGb is > 0 and < RamTierGb) { penalty += 3.0; }
        if (hw.Win11CompatibleCpu == false) { penalty += 2.0; }
        if (hw.SecureBootOn == false) { penalty += 1.0; }
        if (hw.AgeYears is > DeviceAgeLimitYears) { penalty += 1.0; }
        return DimensionHealth.Of(Clamp01(1.0 - penalty / 12.0));
    }

    // A context with nothing reported stays Unavailable and drops out of the renormalised denominator instead of being scored as a problem.
    private static DimensionHealth UpdateHealthHealth(UpdateHealthContext ctx)
    {
        // WuPolicyGpoManaged and OsCaption are not checked here, so a context that has only those
        // fields set is still unavailable.
        if (ctx.OsMeetsServicing == null && ctx.HasFailedUpdates == null && ctx.HasWuHealthError == null
            && ctx.RebootPending == null && ctx.CriticalUpdateAgeDays == null)
        {
            return DimensionHealth.Unavailable;
        }

        double penalty = 0.0;

        // An OS build past its servicing date is always penalised. When Windows Update is managed by group policy, failed updates,
        // pending reboots and missing critical updates are not penalised, as the policy may hold them back on purpose.
        if (ctx.OsMeetsServicing == false) { penalty += 9.0; }
        // A null policy flag counts as not managed, so those penalties apply.
        if (ctx.WuPolicyGpoManaged != true)
        {
            // The penalties here can reach 4.5 + 1.35 + 3.6 = 9.45, which the final clamp limits
            // to zero health, the same as an OS past servicing on its own.
            if (ctx.HasFailedUpdates == true || ctx.HasWuHealthError == true) { penalty += 4.5; }
            if (ctx.RebootPending == true) { penalty += 1.35; }
            if (ctx.CriticalUpdateAgeDays is > CriticalUpdateGraceDays)
            {
                penalty += Clamp01((ctx.CriticalUpdateAgeDays.Value - CriticalUpdateGraceDays) / (double)(CriticalUpdateMaxAgeDays - CriticalUpdateGraceDays)) * 3.6;
            }
        }

        return DimensionHealth.Of(Clamp01(1.0 - penalty / 9.0));
    }

    // ---- Weighting helpers ----

    private static int Earn(int weight, DimensionHealth dimension) => dimension.Available ? (int)Math.Round(weight * Clamp01(dimension.Health)) : 0;

    /// <summary>
    /// Together with Earn, this makes an unmeasured dimension add nothing to either the earned
    /// points or the denominator. That is how the missing weight is renormalised away instead of
    /// being counted as lost.
    /// </summary>
    private static int Available(int weight, DimensionHealth dimension) => dimension.Available ? weight : 0;

    /// <summary>
    /// PointsLost is not rounded. Example: weight 14 at health 0.59 loses 5.74. The issue is
    /// recorded only when health is below 1, and the reason bit is set only when health is below
    /// 0.6.
    /// </summary>
    private static void Evaluate(ref DexReason reasons, List<ScoredIssue> issues, DexReason bit, DimensionHealth dimension, int weight, string text)
    {
        if (!dimension.Available)
        {
            return;
        }
        if (dimension.Health < 1.0)
        {
            issues.Add(new ScoredIssue { Bit = bit, Weight = weight, PointsLost = weight * (1.0 - dimension.Health), Text = text });
        }
        if (dimension.Health < ProblemHealthThreshold)
        {
            reasons |= bit;
        }
    }

    internal static double? WorstDriveFreePercent(DriveStats[] drives)
    {
        // This looks only at FreePercent. The drive quoted in the text may differ from the one
        // whose DaysUntilFull set the disk health.
        return drives == null || drives.Length == 0 ? (double?)null : drives.Min(d => d.FreePercent);
    }

    /// <summary>
    /// Secure Boot and device age are never listed, so a device penalised only for those gets
    /// "Aging hardware".
    /// </summary>
    private static string HardwareIssueText(HardwareContext hw)
    {
        var parts = new List<string>();
        if (hw.TpmPresent == false) { parts.Add("no TPM 2.0"); }
        if (hw.Win11CompatibleCpu == false) { parts.Add("not Windows 11 compatible"); }
        if (hw.IsSsd == false) { parts.Add("no SSD"); }
        // The invariant "0.#" format prints 7.5 as "7.5" and 4 as "4", regardless of the server
        // culture.
        if (hw.TotalRamGb is > 0 and < RamTierGb) { parts.Add($"low RAM ({hw.TotalRamGb.Value.ToString("0.#", global::System.Globalization.CultureInfo.InvariantCulture)} GB)"); }
        return parts.Count > 0 ? "End-of-life hardware: " + string.Join(", ", parts) : "Aging hardware";
    }

    private static string UpdateHealthIssueText(UpdateHealthContext ctx)
    {
        // Only one cause is reported, in this order: servicing, critical update age, failed
        // updates, health error, then pending reboot.
        if (ctx.OsMeetsServicing == false)
        {
            // OsCaption may be missing or blank; fall back to a generic name.
            return !string.IsNullOrWhiteSpace(ctx.OsCaption) ? $"{ctx.OsCaption} is past end of servicing" : "OS build is past end of servicing";
        }
        if (ctx.CriticalUpdateAgeDays is > CriticalUpdateGraceDays)
        {
            return $"Critical updates missing for {ctx.CriticalUpdateAgeDays.Value} days";
        }
        if (ctx.HasFailedUpdates == true)
        {
            return "Windows Update is failing to install updates";
        }
        if (ctx.HasWuHealthError == true)
        {
            return "Windows Update health error reported by the device";
        }
        if (ctx.RebootPending == true)
        {
            return "Reboot pending to finish installing updates";
        }
        return "Windows Update / servicing issue";
    }

    private static double Clamp01(double v)
    {
        return v < 0 ? 0 : v > 1 ? 1 : v;
    }

    /// <summary>
    /// Unavailable carries a health of 1.0, so even without its Available check, Evaluate would
    /// never record an issue for it.
    /// </summary>
    private readonly struct DimensionHealth
    {
        private DimensionHealth(double health, bool available)
        {
            this.Health = health;
            this.Available = available;
        }

        public double Health { get; }

        public bool Available { get; }

        public static DimensionHealth Unavailable => new DimensionHealth(1.0, false);

        public static DimensionHealth Of(double health) => new DimensionHealth(health, true);
    }

    private struct ScoredIssue
    {
        public DexReason Bit;
        public int Weight;
        public double PointsLost;
        public string Text;
    }
}
