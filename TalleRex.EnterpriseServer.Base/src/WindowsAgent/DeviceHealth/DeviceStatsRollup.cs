/*
 * Shapes one device's stats rollup for a time window: a Meta header, a health score, and sections
 * for CPU, memory, paging, drives, network, GPU, Wi-Fi and disk queue, plus sample and event
 * tallies. Every type is a bag of settable properties with no logic or validation, so any
 * reference-typed section may be null and numbers hold whatever the producer wrote. Drives and
 * Network are arrays with one entry per drive or adapter; the other sections are single summaries.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth
{
	public class DeviceStatsRollup
	{
		public DeviceStatsMeta Meta { get; set; }
		/// <summary>
		/// Overall and Band sit side by side here, and nothing in this class keeps them consistent
		/// with each other.
		/// </summary>
		public DexScoreResult HealthScore { get; set; }

		public CpuStats Cpu { get; set; }
		public MemoryStats Memory { get; set; }
		public PagingStats Paging { get; set; }
		public DriveStats[] Drives { get; set; }
		public NetworkStats[] Network { get; set; }
		public GpuStats Gpu { get; set; }
		public WifiStats Wifi { get; set; }
		public DiskQueueStats DiskQueue { get; set; }

		public SampleStats Samples { get; set; }
		public DexStats Dex { get; set; }
	}

	public class DeviceStatsMeta
	{
		public int SchemaVersion { get; set; }
		public Guid DeviceGuid { get; set; }
		public string IoTDeviceId { get; set; }
		public string DeviceName { get; set; }
		/// <summary>
		/// DateTime does not force a UTC Kind, so the Utc suffix on these fields is a convention
		/// the producer must keep.
		/// </summary>
		public DateTime WindowStartUtc { get; set; }
		public DateTime WindowEndUtc { get; set; }
		public DateTime GeneratedAtUtc { get; set; }

		/// <summary>
		/// A second start/end pair, separate from WindowStartUtc and WindowEndUtc, so the ingest
		/// span can differ from the reported window.
		/// </summary>
		public DateTime IngestWindowStartUtc { get; set; }
		public DateTime IngestWindowEndUtc { get; set; }

		public int TaskVersion { get; set; }
	}

	public class DexScoreResult
	{
		public int Overall { get; set; }
		public DexBand Band { get; set; }
		public DexReason Reasons { get; set; }
		public DexScoreComponents Components { get; set; }
		public string[] TopIssues { get; set; }

		/// <summary>
		/// <b>Every</b> issue that lost points, not just the worst ones.
		/// </summary>
		public DexIssueDetail[] IssueDetails { get; set; }

		// WorstReason is the single component whose loss from ComponentsMax was largest,
		// or null if nothing lost any points at all.
		public DexReason? WorstReason { get; set; }
		/// <summary>
		/// Same shape as Components. Following the WorstReason rule, each component's loss is its
		/// ComponentsMax value minus its Components value; for example, a Cpu max of 20 and an
		/// actual 12 gives a loss of 8.
		/// </summary>
		public DexScoreComponents ComponentsMax { get; set; }

		/// <summary>
		/// A second DexReason value, held apart from Reasons so the two can be read independently.
		/// </summary>
		public DexReason NoDataReasons { get; set; }

		public bool Suppressed { get; set; }

		/// <summary>
		/// AvailableWeight is an integer and CoverageRatio a double; this class does not derive one
		/// from the other.
		/// </summary>
		public int AvailableWeight { get; set; }
		public double CoverageRatio { get; set; }
	}

	public class DexIssueDetail
	{
		public DexReason Reason { get; set; }

		/// <summary>One self-contained sentence, with any live values already substituted in.</summary>
		public string Text { get; set; }

		/// <summary>
		/// A double, unlike the integer points in DexScoreComponents, so fractional losses can be
		/// carried.
		/// </summary>
		public double PointsLost { get; set; }
	}

	/// <summary>
	/// Points each DexScoreService weight actually contributed.
	/// </summary>
	public class DexScoreComponents
	{
		public int Cpu { get; set; }
		public int Memory { get; set; }
		public int DiskCapacity { get; set; }
		public int DiskPerformance { get; set; }
		public int DexEvents { get; set; }
		public int Connectivity { get; set; }
		public int Gpu { get; set; }
		public int Hardware { get; set; }
		public int Wifi { get; set; }
		public int UpdateHealth { get; set; }
	}

	public class CpuStats
	{
		/// <summary>
		/// The average, percentile and peak fields are independent doubles, so any ordering among
		/// them is left to the producer.
		/// </summary>
		public double AvgPercent { get; set; }
		public double P50Percent { get; set; }
		public double P95Percent { get; set; }
		public double P99Percent { get; set; }
		public double PeakPercent { get; set; }

		/// <summary>Fraction of samples above 80%.</summary>
		public double TimeAbove80PctRatio { get; set; }

		/// <summary>
		/// One entry per core, each with its own name, average and P95.
		/// </summary>
		public CpuCoreStats[] PerCore { get; set; }
	}

	public class CpuCoreStats
	{
		public string Name { get; set; }
		public double AvgPercent { get; set; }
		public double P95Percent { get; set; }
	}

	public class MemoryStats
	{
		public double TotalMb { get; set; }
		public double AvgUsedPercent { get; set; }
		public double P95UsedPercent { get; set; }
		public double PeakUsedPercent { get; set; }
	}

	public class PagingStats
	{
		public double AvgUsagePercent { get; set; }
		public double P95UsagePercent { get; set; }
		public double PeakUsagePercent { get; set; }
	}

	/// <summary>
	/// Per-drive stats. DaysUntilFull is null — not zero — when no fill trend can be
	/// committed to.
	/// </summary>
	public class DriveStats
	{
		public string Name { get; set; }
		public double TotalMb { get; set; }
		public double FreeMb { get; set; }
		public double FreePercent { get; set; }
		/// <summary>
		/// The fill rate sits beside the nullable DaysUntilFull; only DaysUntilFull separates an
		/// unknown trend from zero.
		/// </summary>
		public double FillRateMbPerDay { get; set; }
		public double? DaysUntilFull { get; set; }
	}

	public class NetworkStats
	{
		public string Name { get; set; }
		public double AvgPercentUsage { get; set; }
		public double P95PercentUsage { get; set; }
		public double TotalSentBytes { get; set; }
		public double TotalReceivedBytes { get; set; }
	}

	/// <summary>
	/// GPU perf-counter stats over the window.
	/// </summary>
	public class GpuStats
	{
		public double AvgPercent { get; set; }
		public double P95Percent { get; set; }
		public double PeakPercent { get; set; }
	}

	/// <summary>Wireless adapters only.</summary>
	public class WifiStats
	{
		public double AvgSignalQuality { get; set; }
		public int MinSignalQuality { get; set; }
	}

	public class DiskQueueStats
	{
		public double AvgLength { get; set; }
		public double P95Length { get; set; }
		public double PeakLength { get; set; }
	}

	public class SampleStats
	{
		/// <summary>
		/// Expected and Received are plain counts; GapRatio and LongestGapMinutes are stored as
		/// given, not computed from them here.
		/// </summary>
		public int Expected { get; set; }
		public int Received { get; set; }
		public double GapRatio { get; set; }
		public double LongestGapMinutes { get; set; }

		public int TelemetrySendAttempts { get; set; }

		public int TelemetrySendFailures { get; set; }
	}

	public class DexStats
	{
		/// <summary>
		/// TotalEvents and the four severity counts are separate ints, and nothing here requires
		/// them to sum.
		/// </summary>
		public int TotalEvents { get; set; }
		public int CriticalCount { get; set; }
		public int HighCount { get; set; }
		public int MediumCount { get; set; }
		public int LowCount { get; set; }
		/// <summary>
		/// Name and count lists grouped three ways, each a DexNamedCount array.
		/// </summary>
		public DexNamedCount[] ByCategory { get; set; }
		public DexNamedCount[] ByChannel { get; set; }
		public DexNamedCount[] TopNoisyApps { get; set; }
		public DexCriticalEvent[] CriticalEvents { get; set; }
	}

	public class DexNamedCount
	{
		public string Name { get; set; }
		public int Count { get; set; }
	}

	/// <summary>
	/// Already sanitized server-side before storage.
	/// </summary>
	public class DexCriticalEvent
	{
		/// <summary>
		/// OccurredAt is always present, while ReportedAt is nullable, so an event may have no
		/// report time.
		/// </summary>
		public DateTime OccurredAt { get; set; }
		public DateTime? ReportedAt { get; set; }
		public string Category { get; set; }
		public string Channel { get; set; }
		public string ApplicationName { get; set; }
		public string Summary { get; set; }
	}
}
