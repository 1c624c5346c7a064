namespace TalleRex.EnterpriseServer.Base.AssetManager;

// TalleRex.EnterpriseServer.Code's EsMapper maps AssetManagerCategory and
// AssetManagerSection to and from the AssetManagerCategories / AssetManagerSections rows by member
// name.

/// <summary>
/// A group of asset types within a section.
/// </summary>
public class AssetManagerCategory
{
    public int Id { get; set; }

    public string Name { get; set; }

    public int SectionId { get; set; }

    /// <summary>
    /// When set on update, every asset type of the category is marked as requiring it too.
    /// </summary>
    public bool RequireDocumentationUpload { get; set; }
}

/// <summary>
/// The top level of the asset tree: sections hold categories.
/// </summary>
public class AssetManagerSection
{
    public int Id { get; set; }

    public string Name { get; set; }
}

/// <summary>
/// A section row of the asset manager's table, with the number of assets under it.
/// </summary>
public class AssetManagerSectionForTable
{
    public int Id { get; set; }

    public string Name { get; set; }

    public int AssetsCount { get; set; }
}

/// <summary>
/// A category row of the asset manager's table, with its section's name and its number of assets.
/// </summary>
public class AssetManagerCategoryForTable
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string SectionName { get; set; }

    public int AssetsCount { get; set; }
}

/// <summary>
/// An asset type row of the asset manager's table, with its category's name and its number of assets.
/// </summary>
public class AssetManagerAssetTypeForTable
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string CategoryName { get; set; }

    public int AssetsCount { get; set; }
}

/// <summary>
/// An asset that uses a property, category, type or section: who owns it (CustomerName) and its name.
/// The per-property query also fills AssetId, UserId and whether the caller may open it (HasAccess).
/// </summary>
public class AssetUsage
{
    public string CustomerName { get; set; }

    public string AssetName { get; set; }

    public int AssetId { get; set; }

    public int UserId { get; set; }

    public bool HasAccess { get; set; }
}
