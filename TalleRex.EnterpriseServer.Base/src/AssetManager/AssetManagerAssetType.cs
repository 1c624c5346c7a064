using System.Collections.Generic;

// TalleRex.EnterpriseServer.Code's EsMapper maps AssetManagerAssetType, AssetManagerAssetProperty and AssetManagerAssetPredecessorProperty to and
// from the AssetManagerAssetTypes / AssetManagerAssetProperties / AssetManagerAssetPredecessorProperties rows
// by member name.
namespace TalleRex.EnterpriseServer.Base.AssetManager;

/// <summary>
/// A kind of asset within a category, with the properties its assets fill in.
/// </summary>
public class AssetManagerAssetType
{
    public int Id { get; set; }

    public string Name { get; set; }

    public int? CategoryId { get; set; }

    /// <summary>
    /// UpdateAssetType removes the stored properties whose ids are missing here.
    /// </summary>
    public List<AssetManagerAssetTypeProperty> Properties { get; set; }
}

/// <summary>
/// The value an asset holds for one property (PropertyId) of its type.
/// </summary>
public class AssetManagerAssetProperty
{
    public int Id { get; set; }

    public int AssetId { get; set; }

    public int PropertyId { get; set; }

    public string Value { get; set; }

    /// <summary>The data type of the property (its type property's Type), set when the value is read.</summary>
    public AssetManagerDataType ValueType { get; set; }
}

/// <summary>
/// A property value of an earlier version of an asset, kept when the asset is replaced.
/// </summary>
public class AssetManagerAssetPredecessorProperty
{
    public int Id { get; set; }

    public int AssetId { get; set; }

    public int PropertyId { get; set; }

    public string Value { get; set; }
}
