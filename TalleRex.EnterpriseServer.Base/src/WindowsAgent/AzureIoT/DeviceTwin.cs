/*
 * Keeps the desired and reported property lists of a device twin, both starting empty, and looks
 * up a value by key in either list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.AzureIoT;

public class DeviceTwin
{
    public List<TwinProperty> DesiredProperties { get; set; } = [];
    public List<TwinProperty> ReportedProperties { get; set; } = [];

    /// <summary>
    /// Returns the value of the first property whose key matches ignoring case, or null when none
    /// does; with duplicate keys, list order decides which wins.
    /// </summary>
    public string GetDesiredProperty(string key)
    {
        return DesiredProperties.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase))?.Value;
    }

    public string GetReportedProperty(string key)
    {
        return ReportedProperties.FirstOrDefault(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase))?.Value;
    }
}
