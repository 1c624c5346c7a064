/*
 * Fills in, for each asset, the devices that are not deleted and that point to it. One database
 * query covers the whole batch, and the rows are then grouped in memory by asset id.
 */
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.Mapper;
using TalleRex.EnterpriseServer.Code.Users;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.AssetManager;

public partial class AssetManagerController : IAssetManagerController
{
    private async Task UpdateDevices(AssetManagerAsset[] assets, EnterpriseServerContext dbContext)
    {
        // With no assets there is nothing to match, so the database query is skipped.
        if (assets.Length == 0) return;

        var assetIds = assets.Select(a => a.Id).ToList();
        // Only the needed columns are read, and devices with no asset id are left out.
        var devices = await dbContext.Device
            .Where(d => d.AssetId != null && assetIds.Contains(d.AssetId.Value) && !d.Deleted)
            .Select(d => new { AssetId = d.AssetId!.Value, d.ID, d.Guid, d.Name, d.ItemID })
            .ToListAsync();

        var devicesLookup = devices.ToLookup(d => d.AssetId);
        foreach (var asset in assets)
        {
            // A lookup returns an empty sequence for an id it lacks, so an asset with no devices
            // gets an empty array, not null. A null ItemID becomes the default value.
            asset.Device = devicesLookup[asset.Id]
                .Select(d => new DeviceInfo { ID = d.ID, Guid = d.Guid, Name = d.Name, ItemID = d.ItemID ?? default })
                .ToArray();
        }
    }
}
