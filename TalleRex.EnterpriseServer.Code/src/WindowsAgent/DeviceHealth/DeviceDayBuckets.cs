/*
 * Sorts telemetry samples and dex event items into buckets by UTC calendar day, keeping only the
 * days in the set given to the constructor. Each Add method converts the timestamp to UTC, returns
 * false for null input or a day outside the set, and creates a day's bucket the first time that
 * day is seen. The lookup methods return a day's bucket, or null if nothing was added for that
 * day.
 */
using System;
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Base;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent.DeviceHealth
{
    internal sealed class DeviceDayBuckets
    {
        private readonly HashSet<DateTime> _wantedDays;
        private readonly Dictionary<DateTime, DeviceTelemetrySeries> _telemetry = new();
        private readonly Dictionary<DateTime, List<DeviceDexEventReportItem>> _dexEvents = new();

        public DeviceDayBuckets(HashSet<DateTime> wantedDays)
        {
            _wantedDays = wantedDays;
        }

        public bool AddTelemetry(TelemetryInfo sample)
        {
            if (sample == null)
                return false;

            // The UTC value is written back onto the caller's sample. AddDexEvent leaves
            // OccurredAt unchanged.
            sample.Date = ToUtc(sample.Date);
            DateTime dayUtc = sample.Date.Date;
            if (!_wantedDays.Contains(dayUtc))
                return false;

            if (!_telemetry.TryGetValue(dayUtc, out DeviceTelemetrySeries series))
            {
                series = new DeviceTelemetrySeries();
                _telemetry[dayUtc] = series;
            }

            series.Add(sample);
            return true;
        }

        public bool AddDexEvent(DeviceDexEventReportItem dexEvent)
        {
            if (dexEvent == null)
                return false;

            DateTime dayUtc = ToUtc(dexEvent.OccurredAt).Date;
            if (!_wantedDays.Contains(dayUtc))
                return false;

            if (!_dexEvents.TryGetValue(dayUtc, out List<DeviceDexEventReportItem> dayItems))
            {
                dayItems = new List<DeviceDexEventReportItem>();
                _dexEvents[dayUtc] = dayItems;
            }

            dayItems.Add(dexEvent);
            return true;
        }

        public DeviceTelemetrySeries Telemetry(DateTime dayUtc)
        {
            // Only the time of day is removed here and the argument is not converted to UTC.
            // DateTime equality ignores Kind, so the key is matched by its tick value alone.
            return _telemetry.TryGetValue(dayUtc.Date, out DeviceTelemetrySeries series) ? series : null;
        }

        public List<DeviceDexEventReportItem> DexEvents(DateTime dayUtc)
        {
            return _dexEvents.TryGetValue(dayUtc.Date, out List<DeviceDexEventReportItem> items) ? items : null;
        }

        /// <summary>
        /// Unspecified values are taken as already UTC, so 23:30 stays on the same day. Local
        /// values are shifted by the machine's offset, which can move them to the next or previous
        /// day.
        /// </summary>
        internal static DateTime ToUtc(DateTime value)
        {
            return value.Kind switch
            {
                DateTimeKind.Utc => value,
                DateTimeKind.Local => value.ToUniversalTime(),
                _ => DateTime.SpecifyKind(value, DateTimeKind.Utc)
            };
        }
    }
}
