using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Tasks;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Code.WindowsAgent;

public partial class WindowsAgentController : IWindowsAgentController
{
    /// <summary>
    /// Looks up the app groups of the given application names (trimmed, with blank and duplicate
    /// names dropped) and keeps, per name, the group with the highest risk level; on a tie the
    /// first one found is kept. Names are compared case-insensitively.
    /// </summary>
    public async Task<Dictionary<string, DeviceAppGroupAppInfo>> GetDeviceAppGroupAppsByAppNames(string[] appNames)
    {
        // The empty result uses the same case-insensitive comparer as the populated map, so
        // lookups behave alike.
        if (appNames == null || appNames.Length == 0)
        {
            return new Dictionary<string, DeviceAppGroupAppInfo>(StringComparer.OrdinalIgnoreCase);
        }

        // For example, [" Foo", "foo", "", null] becomes ["Foo"], so the query gets each name
        // once.
        var normalized = appNames
            .Where(n => !string.IsNullOrWhiteSpace(n))
            .Select(n => n.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();

        await using var context = _dbContextFactory.Create();
        var rows = await context.DeviceAppGroupMembers
            .AsNoTracking()
            .Join(
                context.DeviceAppGroups.AsNoTracking(),
                m => m.DeviceAppGroupId,
                g => g.Id,
                (m, g) => new { m, g })
            .Where(x => normalized.Contains(x.m.AppName))
            .Select(x => new DeviceAppGroupAppInfo
            {
                AppName = x.m.AppName,
                GroupId = x.g.Id,
                GroupName = x.g.Name,
                RiskLevel = x.g.RiskLevel
            })
            .ToListAsync();

        var map = new Dictionary<string, DeviceAppGroupAppInfo>(StringComparer.OrdinalIgnoreCase);
        foreach (var row in rows)
        {
            // The strict comparison keeps the first row on equal risk levels. The case-insensitive
            // map merges names differing only in case.
            if (!map.TryGetValue(row.AppName, out var existing) || row.RiskLevel > existing.RiskLevel)
            {
                map[row.AppName] = row;
            }
        }

        return map;
    }

    /// <summary>
    /// Finds the devices with the given managed device id, optionally limited to an organization
    /// item, that the caller may access, and returns the first one that is not deleted; if all
    /// are deleted the last one loaded is returned. The result is written to the task log.
    /// </summary>
    public async Task<DeviceInfo> GetDeviceByManagedDeviceId(Guid deviceId, int? orgItemId)
    {
        using var logger = _taskManager.StartTask("WINDOWS_AGENT",
            nameof(GetDeviceByManagedDeviceId), deviceId);

        await using var context = _dbContextFactory.Create();
        var candidates = await context.DeviceInfo
            .Where(d => d.AzureAdId == deviceId)
            .Where(d => orgItemId == null || d.IdNavigation.ItemID == orgItemId)
            .Select(d => new { d.Id, d.IdNavigation.ItemID })
            .ToListAsync();

        var canAccess = _securityContext.CreateOrgAccessFilter();
        // The access filter runs in memory on the loaded item ids, so only ids and item ids are
        // fetched first.
        var ids = candidates
            .Where(d => d.ItemID.HasValue && canAccess(d.ItemID.Value))
            .Select(d => d.Id)
            .ToList();
        // An empty list means no match, or none the caller may access. Both cases log the same
        // message.
        if (ids.Count == 0)
        {
            _taskManager.Write($"Device with Managed Device ID {deviceId} not found");
            return null;
        }

        DeviceInfo device = null;
        foreach (var id in ids)
        {
            var d = GetDevice(id, true, !_securityContext.IsAdministrator);
            if (d == null)
            {
                _taskManager.Write($"Device with ID {id} was not found.");
                continue;
            }
            // Assigned before the deleted check, so if every device is deleted the last one loaded
            // is returned, and null only if none loaded.
            device = d;
            if (!device.Deleted) break;
            _taskManager.Write($"Device with ID {id} is deleted.");
        }

        // If no device loaded, this writes the JSON literal null.
        _taskManager.Write(JsonConvert.SerializeObject(device));
        return device;
    }
}
