using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// This is a mapper class to map from PackageAddonsEntity to another object.
/// </summary>
public static partial class EsMapper
{
    /// <summary>
    /// Creates a new object of type `TalleRex.EnterpriseServer.Base.Packages.PackageAddonInfo` and populates it with the data from a `PackageAddonsEntity` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial PackageAddonInfo? ToPackageAddonInfo(this TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PackageAddonsEntity? source);

    /// <summary>
    /// Creates a new object of type `PackageAddonsEntity` and populates it with the data from a `TalleRex.EnterpriseServer.Base.Packages.PackageAddonInfo` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.PackageAddonsEntity? ToPackageAddonsEntity(this PackageAddonInfo? source);
}
