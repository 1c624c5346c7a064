using System;
using System.Collections.Generic;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceHealth
{
	/// <summary>
	/// The per-Organization "Automate Deep Dive" policy: which <c>DexBand</c>
	/// thresholds may trigger an automatic Diagnostics request, plus the rate-control
	/// settings that go with it. Nothing here talks to SQL.
	///
	/// <para>
	/// Rate-control fields (HysteresisMinutes, CooldownHours, the Max* counters,
	/// ReuseBundleHours) are carried here but not consulted by <see cref="Triggers"/>.
	/// </para>
	/// </summary>
	public class DeviceAutoDeepDivePolicy
	{
		// providers_params defaults.
		public const bool DefaultEnabled = false;
		public const bool DefaultOnDegraded = true;
		public const bool DefaultOnCritical = true;
		public const bool DefaultOnCaution = false;
		public const int DefaultHysteresisMinutes = 20;
		public const int DefaultCooldownHours = 24;
		public const int DefaultMaxPerHourPerOrganization = 20;
		public const int DefaultMaxPerHourPlatform = 100;
		public const int DefaultMaxConcurrentPerOrganization = 5;
		public const int DefaultMaxConcurrentPlatform = 25;
		public const int DefaultReuseBundleHours = 6;

		/// <summary>Master switch: with this off, no trigger is ever requested even if the band crosses a threshold.</summary>
		public bool Enabled { get; set; }

		/// <summary>Fire (subject to all the other rate-control fields) when a device's band is <c>Caution</c>.</summary>
		public bool OnCaution { get; set; }

		/// <summary>Fire when a device's band is <c>Degraded</c>.</summary>
		public bool OnDegraded { get; set; }

		/// <summary>Fire when a device's band is <c>Critical</c>.</summary>
		public bool OnCritical { get; set; }

		/// <summary>A device must stay at or above the threshold this long before the auto-trigger fires (avoids firing on a momentary dip).</summary>
		public int HysteresisMinutes { get; set; }

		/// <summary>Minimum gap between two successful auto-triggers for the same device.</summary>
		public int CooldownHours { get; set; }

		/// <summary>Per-Organization cap on auto-triggers created in a rolling one-hour window.</summary>
		public int MaxPerHourPerOrganization { get; set; }

		/// <summary>Platform-wide cap on auto-triggers created in a rolling one-hour window, across every Organization.</summary>
		public int MaxPerHourPlatform { get; set; }

		/// <summary>Per-Organization cap on auto-generated requests currently sitting in <c>Queued</c> (waiting to be dispatched) at any moment.</summary>
		public int MaxConcurrentPerOrganization { get; set; }

		/// <summary>Platform-wide cap on auto-generated requests currently sitting in <c>Queued</c>, across every Organization.</summary>
		public int MaxConcurrentPlatform { get; set; }

		/// <summary>A same-device, same-type request created within this window is reused rather than spawning a duplicate.</summary>
		public int ReuseBundleHours { get; set; }

		/// <summary>
		/// The ServiceLevel ids the feature may run on. Parsed from the
		/// comma-separated <c>ServiceLevels_Ids</c> <c>providers_params</c> value.
		/// </summary>
		public List<int> CoveredServiceLevelIds { get; set; }

		/// <summary>
		/// Whether this device's ServiceLevel is covered; null when not known.
		/// </summary>
		public bool? ServiceLevelCovered { get; set; }

		/// <summary>
		/// The ServiceLevel's display name; display-only.
		/// </summary>
		public string ServiceLevelName { get; set; }

		/// <summary>
		/// <c>true</c> when <paramref name="serviceLevelId"/> has a value and
		/// CoveredServiceLevelIds contains it.
		/// </summary>
		public bool Covers(int? serviceLevelId)
		{
			// A null id or a null list both give false, never an exception.
			return serviceLevelId.HasValue
				&& CoveredServiceLevelIds != null
				&& CoveredServiceLevelIds.Contains(serviceLevelId.Value);
		}

		/// <summary>
		/// Parses the <c>ServiceLevels_Ids</c> storage format (comma-separated
		/// integers) back to a list, skipping malformed, non-positive and duplicate segments
		/// rather than throwing.
		/// </summary>
		public static List<int> ParseServiceLevelIds(string value)
		{
			var result = new List<int>();
			// Null, empty or whitespace input gives an empty list, never null.
			if (string.IsNullOrWhiteSpace(value))
			{
				return result;
			}

			// Order of first appearance is kept. For example, "3, x,0,3,-1,5" gives [3, 5].
			foreach (var part in value.Split(','))
			{
				// Invariant culture keeps the parse independent of the server locale; surrounding
				// spaces are trimmed before parsing.
				if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id)
					&& id > 0
					&& !result.Contains(id))
				{
					result.Add(id);
				}
			}

			return result;
		}

		/// <summary>The shipped defaults, via the existing constants above rather than re-typed literals.</summary>
		public static DeviceAutoDeepDivePolicy Default()
		{
			// CoveredServiceLevelIds starts empty, so Covers is false for every id until levels
			// are set.
			return new DeviceAutoDeepDivePolicy
			{
				Enabled = DefaultEnabled,
				OnCaution = DefaultOnCaution,
				OnDegraded = DefaultOnDegraded,
				OnCritical = DefaultOnCritical,
				HysteresisMinutes = DefaultHysteresisMinutes,
				CooldownHours = DefaultCooldownHours,
				MaxPerHourPerOrganization = DefaultMaxPerHourPerOrganization,
				MaxPerHourPlatform = DefaultMaxPerHourPlatform,
				MaxConcurrentPerOrganization = DefaultMaxConcurrentPerOrganization,
				MaxConcurrentPlatform = DefaultMaxConcurrentPlatform,
				ReuseBundleHours = DefaultReuseBundleHours,
				CoveredServiceLevelIds = new List<int>()
			};
		}

		/// <summary>
		/// Whether this policy opts into an auto-trigger for <paramref name="band"/>.
		/// <c>DexBand.Healthy</c> (and any other value) is always <c>false</c>.
		/// </summary>
		public bool Triggers(DexBand band)
		{
			// Only the band decides the result here; Enabled and every rate-control field are
			// checked by the callers, not by this method.
			switch (band)
			{
				case DexBand.Caution: return OnCaution;
				case DexBand.Degraded: return OnDegraded;
				case DexBand.Critical: return OnCritical;
				default: return false;
			}
		}

		/// <summary>
		/// Returns a copy with each numeric field clamped into its allowed range; a zero in a
		/// field whose minimum is positive falls back to that field's default.
		/// <c>Enabled</c>/the three <c>On*</c> booleans are taken as given. Returns a new
		/// instance; the caller's policy is untouched.
		/// </summary>
		public DeviceAutoDeepDivePolicy Clamped()
		{
			// The id list is copied so later edits to the clamped policy never touch the original
			// list.
			return new DeviceAutoDeepDivePolicy
			{
				Enabled = Enabled,
				OnCaution = OnCaution,
				OnDegraded = OnDegraded,
				OnCritical = OnCritical,
				HysteresisMinutes = Clamp(HysteresisMinutes, 1, 1440, DefaultHysteresisMinutes),
				CooldownHours = Clamp(CooldownHours, 1, 720, DefaultCooldownHours),
				MaxPerHourPerOrganization = Clamp(MaxPerHourPerOrganization, 1, 500, DefaultMaxPerHourPerOrganization),
				MaxPerHourPlatform = Clamp(MaxPerHourPlatform, 1, 5000, DefaultMaxPerHourPlatform),
				MaxConcurrentPerOrganization = Clamp(MaxConcurrentPerOrganization, 1, DefaultMaxPerHourPlatform, DefaultMaxConcurrentPerOrganization),
				MaxConcurrentPlatform = Clamp(MaxConcurrentPlatform, 1, 1000, DefaultMaxConcurrentPlatform),
				ReuseBundleHours = Clamp(ReuseBundleHours, 0, 168, DefaultReuseBundleHours),
				CoveredServiceLevelIds = CoveredServiceLevelIds == null ? new List<int>() : new List<int>(CoveredServiceLevelIds),
				ServiceLevelCovered = ServiceLevelCovered,
				ServiceLevelName = ServiceLevelName
			};
		}

		/// <summary>
		/// Returns fallback for 0 when min is positive, otherwise value pinned into [min, max]. For
		/// example, with (0, 1, 720, 24) the result is 24, with (-5, 1, 720, 24) it is 1, and with
		/// (900, 1, 720, 24) it is 720.
		/// </summary>
		private static int Clamp(int value, int min, int max, int fallback)
		{
			if (value == 0 && min > 0)
			{
				// An unset parameter reads as 0; use the field's default rather than the floor.
				return fallback;
			}

			// A negative value is raised to the floor, not to the default; only an exact zero gets
			// the default.
			return value < min ? min : (value > max ? max : value);
		}
	}

	/// <summary>
	/// The <c>DexScoreResult.Overall</c>→<c>DexBand</c> mapping.
	/// </summary>
	public static class DexBandExtensions
	{
		/// <summary>80–100 Healthy, 60–79 Caution, 40–59 Degraded, 0–39 Critical.</summary>
		public static DexBand ToDexBand(this int overall)
		{
			// The thresholds are checked from the top down, so each test only needs a lower bound.
			// For example, 79 gives Caution and 40 gives Degraded. Values above 100 give Healthy,
			// and negative values give Critical.
			if (overall >= 80)
			{
				return DexBand.Healthy;
			}

			if (overall >= 60)
			{
				return DexBand.Caution;
			}

			if (overall >= 40)
			{
				return DexBand.Degraded;
			}

			return DexBand.Critical;
		}
	}
}
