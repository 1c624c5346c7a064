/*
 * Holds desired and reported key-value properties as lists and looks up values by key, ignoring
 * case.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.AzureIoT
{
    public class DeviceTwin
    {
        public List<TwinProperty> DesiredProperties { get; set; } = new List<TwinProperty>();

        public List<TwinProperty> ReportedProperties { get; set; } = new List<TwinProperty>();

        public string GetDesiredProperty(string key)
        {
            // Returns the first match in list order, so among keys that differ only in case the
            // earlier one wins; a missing key gives null.
            return DesiredProperties.FirstOrDefault(p =>
                string.Equals(p.Key, key, System.StringComparison.OrdinalIgnoreCase))?.Value;
        }

        public string GetReportedProperty(string key)
        {
            return ReportedProperties.FirstOrDefault(p =>
                string.Equals(p.Key, key, System.StringComparison.OrdinalIgnoreCase))?.Value;
        }
    }
}
