/*
 * Record tied to an asset through AssetId, with its own Id and CreatedAt, copies of asset fields
 * and an array of AssetManagerAssetPredecessorProperty entries.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.AssetManager;

public class AssetManagerAssetPredecessor
{
    public int Id { get; set; }
        
    public int AssetId { get; set; }

    public int AssetTypeId { get; set; }

    public string Name { get; set; }

    public int UserId { get; set; }

    public DateTime CreatedAt { get; set; }

    public bool IsActive { get; set; }

    public bool IsPrivate { get; set; }

    public AssetManagerAssetPredecessorProperty[] Properties { get; set; }
}
