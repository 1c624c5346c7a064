using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.AssetManager;
using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Mapper;

// The asset list map AssetManagerController's GetAssets/GetAssetsWithTags call: each asset with
// its tags (as GetAsset attaches them), and with fillUserAccess its access grants.
public static partial class EsMapper
{
    public static async Task<List<AssetManagerAsset>> ToAssetManagerAssetsAsync(EnterpriseServerContext dbContext,
        List<AssetManagerAssetsEntity> entities, bool fillUserAccess)
    {
        var assets = entities.Select(e => e.ToAssetManagerAsset()).ToList();
        if (assets.Count == 0)
            return assets;

        var ids = assets.Select(a => a.Id).ToList();
        var tags = await dbContext.TaggedItems
            .Where(t => t.LinkedItemType == (int)LinkedItemType.Asset && ids.Contains(t.LinkedItemId))
            .ToListAsync();
        List<AccessItemsEntity> access = fillUserAccess
            ? await dbContext.AccessItems
                .Where(a => a.LinkedItemType == (int)LinkedItemType.Asset && ids.Contains(a.LinkedItemId))
                .ToListAsync()
            : null;

        foreach (var asset in assets)
        {
            // Only tags owned by the asset's own user are attached (as GetAsset does).
            asset.Tags = tags.Where(t => t.LinkedItemId == asset.Id && t.UserId == asset.UserId)
                .Select(t => t.ToTaggedItem()).ToArray();
            if (access != null)
                asset.AccessItems = access.Where(a => a.LinkedItemId == asset.Id)
                    .Select(a => new AccessItem
                    {
                        Id = a.ID,
                        LinkedItemType = (LinkedItemType)a.LinkedItemType,
                        LinkedItemId = a.LinkedItemId,
                        AccessUserId = a.AccessUserId,
                        AccessStatus = (AccessStatus)a.AccessStatus,
                        CreatedDate = a.CreatedDate,
                        UpdatedBy = a.UpdatedBy ?? 0,
                        UpdatedDate = a.UpdatedDate ?? a.CreatedDate,
                        SettedAccessAvailable = a.SettedAccessAvailable,
                        ViewAvaialbleHours = a.ViewAvaialbleHours,
                        IPAddress = a.IPAddress,
                        ExpirationDate = a.RequestExpirationDateUtc,
                        RequestReviewedResult = a.RequestReviewedResult,
                        Comment = a.RequestReason
                    }).ToArray();
        }

        return assets;
    }
}
