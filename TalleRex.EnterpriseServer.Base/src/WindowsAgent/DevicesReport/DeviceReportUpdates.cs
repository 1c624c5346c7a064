/*
 * Groups a device's Windows updates into nine category lists plus the date of the last update. The
 * constructor creates every list empty, so callers can add to any category without null checks.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportUpdates
    {
        public DeviceReportUpdates()
        {
            CriticalUpdates = new List<DeviceReportUpdate>();
            DefinitionUpdates = new List<DeviceReportUpdate>();
            // This Drivers list holds DeviceReportUpdate items and is separate from the
            // DeviceReportDrivers section of the report.
            Drivers = new List<DeviceReportUpdate>();
            FeaturePacks = new List<DeviceReportUpdate>();
            SecurityUpdates = new List<DeviceReportUpdate>();
            ServicePacks = new List<DeviceReportUpdate>();
            Tools = new List<DeviceReportUpdate>();
            UpdateRollups = new List<DeviceReportUpdate>();
            Updates = new List<DeviceReportUpdate>();
            // Null here means no last-update date is known; the assignment matches the default and
            // only makes it explicit.
            DateOfLastWindowsUpdate = null;
        }


        public List<DeviceReportUpdate> CriticalUpdates { get; set; }

        public List<DeviceReportUpdate> DefinitionUpdates { get; set; }

        public List<DeviceReportUpdate> Drivers { get; set; }

        public List<DeviceReportUpdate> FeaturePacks { get; set; }

        public List<DeviceReportUpdate> SecurityUpdates { get; set; }

        public List<DeviceReportUpdate> ServicePacks { get; set; }

        public List<DeviceReportUpdate> Tools { get; set; }

        public List<DeviceReportUpdate> UpdateRollups { get; set; }

        public List<DeviceReportUpdate> Updates { get; set; }

        public DateTime? DateOfLastWindowsUpdate { get; set; }
    }
}
