/*
 * Counts the devices that a grid filter matches, once for each distinct value of each filterable
 * property, so each option can show its count. After the access check it copies the filter and
 * resets the property selection to All, so the counts cover the whole filtered set and not just
 * the selected value. It then joins the devices to their settings, loads the rows into memory and
 * groups them per property.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent
{
    public partial class WindowsAgentController : IWindowsAgentController
    {
        public Dictionary<DevicePropertyFilter, Dictionary<string,int>> GetDeviceGridPropertyFilters(DevicesFilter filter)
        {
            CheckDevicesFilterAccess(filter);
            // Clone so the reset below leaves the caller's filter unchanged.
            DevicesFilter f = filter.Clone();
            f.PropertyFilter = new DevicePropertyFilterModel() { Value = DevicePropertyFilter.All };
            f.FilterValue = null;
            using (var context = _dbContextFactory.Create())
            {
                var devices = GetDevicesFilteredQuery(context, f);
                // Inner joins drop devices with no settings mapping and repeat a device once per
                // mapped setting.
                var full = (from d in devices
                            join dsm in context.DeviceSettingsMapping on d.ID equals dsm.ID
                            join ds in context.WinAgentSettings on dsm.SettingId equals ds.Id
                            select new { TemplateType = ds.Name, d.ExternalIp, d.ExternalIpV6, d.AgentVersion, d.OsCaption, d.AzureAdMigrationStatus })
                        .ToList();

                // Every enum value gets a key, left null unless filled below; Distinct drops enum
                // members that share a value.
                var filters = Enum.GetValues<DevicePropertyFilter>().Distinct().ToDictionary(x => x, x => (Dictionary<string, int>)null);
                filters[DevicePropertyFilter.All] = new Dictionary<string, int>
                {
                    { DevicePropertyFilter.All.ToString(), full.Count }
                };
                // Null values are grouped under an empty-string key, because dictionary keys
                // cannot be null: agent versions null, null, "X" give {"": 2, "X": 1}.
                filters[DevicePropertyFilter.ExternalIPv4] = full.GroupBy(x => x.ExternalIp ?? "").ToDictionary(x => x.Key, x => x.Count());
                filters[DevicePropertyFilter.ExternalIPv6] = full.GroupBy(x => x.ExternalIpV6 ?? "").ToDictionary(x => x.Key, x => x.Count());
                filters[DevicePropertyFilter.AgentVersion] = full.GroupBy(x => x.AgentVersion ?? "").ToDictionary(x => x.Key, x => x.Count());
                filters[DevicePropertyFilter.OperatingSystem] = full.GroupBy(x => x.OsCaption ?? "").ToDictionary(x => x.Key, x => x.Count());
                filters[DevicePropertyFilter.TemplateType] = full.GroupBy(x => x.TemplateType ?? "").ToDictionary(x => x.Key, x => x.Count());
                filters[DevicePropertyFilter.AzureAdMigrationStatus] = full.GroupBy(x => x.AzureAdMigrationStatus).ToDictionary(x => ((AzureAdMigrationStatus)x.Key).ToString(), x => x.Count());
                return filters;
            }
        }
    }
}
