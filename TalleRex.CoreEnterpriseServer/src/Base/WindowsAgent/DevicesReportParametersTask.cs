/*
 * Groups devices by report status, one bucket per value of DevicesReportParametersTask. The enum
 * values are read by reflection, and those whose Exclude attribute flag is set are dropped.
 * DevicesStatusFiltered seeds one empty list per remaining value. Call InitStatuses once before
 * filling, since Devices starts empty and a second call throws on the repeated keys.
 */
using TalleRex.CoreEnterpriseServer.Base.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent
{
    public static class DevicesReportParametersTaskValues
    {
        private static List<DevicesReportParametersTask> GetValues => Enum.GetValues(typeof(DevicesReportParametersTask)).OfType<DevicesReportParametersTask>().ToList();
        public static List<DevicesReportParametersTask> GetParametersValues => GetValues.Where(f => !f.GetAttribute<Common.Attributes.Exclude>().ExcludeValue).ToList();

    }

    public class DevicesStatusFiltered
    {
        public Dictionary<DevicesReportParametersTask, List<DeviceInfo>> Devices { get; set; }

        public DevicesStatusFiltered()
        {
            Devices = new Dictionary<DevicesReportParametersTask, List<DeviceInfo>>();
        }

        public void InitStatuses()
        {
            foreach (var f in DevicesReportParametersTaskValues.GetParametersValues)
                Devices.Add(f, new List<DeviceInfo>());
        }

        /// <summary>
        /// Keeps only the entries whose key is in includes. The new dictionary holds the same list
        /// instances as Devices, so adding to a list through either one shows in both.
        /// </summary>
        public Dictionary<DevicesReportParametersTask, List<DeviceInfo>> GetDevicesWithIncludedStatuses(List<DevicesReportParametersTask> includes)
            => Devices.Where(d => includes.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value);


    }
}
