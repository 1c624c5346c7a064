/*
 * Sorts a device's update entries into nine category lists. Each entry gives a title, a
 * description, type text and whether it is optional.
 */
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.DevicesReport
{
    public class DeviceReportUpdates
    {
        public List<DeviceReportUpdate> CriticalUpdates { get; set; }
        public List<DeviceReportUpdate> DefinitionUpdates { get; set; }
        /// <summary>
        /// This list holds update entries and is distinct from the DeviceReportDrivers type with
        /// its signed flags.
        /// </summary>
        public List<DeviceReportUpdate> Drivers { get; set; }
        public List<DeviceReportUpdate> FeaturePacks { get; set; }
        public List<DeviceReportUpdate> SecurityUpdates { get; set; }
        public List<DeviceReportUpdate> ServicePacks { get; set; }
        public List<DeviceReportUpdate> Tools { get; set; }
        public List<DeviceReportUpdate> UpdateRollups { get; set; }
        public List<DeviceReportUpdate> Updates { get; set; }

        /// <summary>
        /// Creates every list empty, so counting and looping work on a fresh instance without null
        /// checks.
        /// </summary>
        public DeviceReportUpdates()
        {
            CriticalUpdates = new List<DeviceReportUpdate>();
            DefinitionUpdates = new List<DeviceReportUpdate>();
            Drivers = new List<DeviceReportUpdate>();
            FeaturePacks = new List<DeviceReportUpdate>();
            SecurityUpdates = new List<DeviceReportUpdate>();
            ServicePacks = new List<DeviceReportUpdate>();
            Tools = new List<DeviceReportUpdate>();
            UpdateRollups = new List<DeviceReportUpdate>();
            Updates = new List<DeviceReportUpdate>();
        }
    }

    public class DeviceReportUpdate
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string UpdateType { get; set; }
        /// <summary>
        /// A plain bool, so an entry that never sets it reads as false.
        /// </summary>
        public bool IsOptional { get; set; }
    }
}
