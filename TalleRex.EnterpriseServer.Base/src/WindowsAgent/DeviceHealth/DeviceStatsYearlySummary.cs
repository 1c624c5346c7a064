using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth
{
	// The yearly device stats payload (day-level points plus monthly aggregates).
	// Deliberately not a superset of DeviceStatsRollup — the two shapes stay separate.
	public class DeviceStatsYearlySummary
	{
		/// <summary>
		/// One entry per day, suppressed days included.
		/// </summary>
		public DeviceStatsMeta Meta { get; set; }
		public DeviceStatsDailyPoint[] Daily { get; set; }
		/// <summary>
		/// Each monthly average leaves out both suppressed and missing days.
		/// </summary>
		public DeviceStatsMonthlyPoint[] ByMonth { get; set; }

		/// <summary>Critical events across the 365-day window, already sanitized server-side — see DexCriticalEvent.</summary>
		public DexCriticalEvent[] CriticalIncidents365d { get; set; }
	}

	/// <summary>
	/// One day of the rolling 365-day window. Suppressed days still appear here.
	/// </summary>
	public class DeviceStatsDailyPoint
	{
		/// <summary>
		/// Each point is keyed by its UTC calendar date.
		/// </summary>
		public DateTime DateUtc { get; set; }
		public int ScoreOverall { get; set; }
		public DexBand Band { get; set; }
		public bool Suppressed { get; set; }
		public double CpuAvgPercent { get; set; }
		public double CpuP95Percent { get; set; }

		/// <summary>Memory usage P95 for the day.</summary>
		public double MemoryP95UsedPercent { get; set; }

		/// <summary>"worst" drive on the day = lowest free-space percent across the device's whole drive set for that day.</summary>
		public double? WorstDriveFreePercent { get; set; }

		public double DiskQueueP95Length { get; set; }

		public double GpuP95Percent { get; set; }
		public int DexTotalEvents { get; set; }
		public int DexCriticalEvents { get; set; }
		public double GapRatio { get; set; }
	}

	/// <summary>One calendar month of the rolling 365-day window.</summary>
	public class DeviceStatsMonthlyPoint
	{
		public int Year { get; set; }
		public int Month { get; set; }
		/// <summary>
		/// DaysCovered, DaysSuppressed and DaysMissing are separate counts. Only the covered days
		/// that are not suppressed count toward AvgScore.
		/// </summary>
		public int DaysCovered { get; set; }
		public int DaysSuppressed { get; set; }

		/// <summary>Days of this month with no daily-summary row at all (device's own history simply doesn't extend this far back) — not Suppressed (which is a row existing with suppressed=1); both excluded from AvgScore's denominator.</summary>
		public int DaysMissing { get; set; }

		/// <summary>
		/// For example, 30 covered days with 2 suppressed gives an average over 28 days.
		/// </summary>
		public double AvgScore { get; set; }
		public DexBand WorstBand { get; set; }
		public double AvgCpuP95Percent { get; set; }

		/// <summary>Per-day memory P95, then averaged across the month's days (same shape as AvgCpuP95Percent).</summary>
		public double AvgMemoryP95UsedPercent { get; set; }

		/// <summary>Lowest per-day worst-drive free percent across the month's days (null when every one of this month's covered days had no drive data at all).</summary>
		public double? MinDriveFreePercent { get; set; }

		public int DexTotalEvents { get; set; }
		public int DexCriticalEvents { get; set; }
	}
}
