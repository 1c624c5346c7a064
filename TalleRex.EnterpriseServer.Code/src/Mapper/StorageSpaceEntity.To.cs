namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// This is a mapper class to map between StorageSpace and StorageSpaceLite.
/// </summary>
public static partial class EsMapper
{
    /// <summary>
    /// Creates a new object of type `StorageSpace` and populates it with the data from a `StorageSpaceLite` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace? ToStorageSpace(this TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLite? source);

    /// <summary>
    /// Creates a new object of type `StorageSpaceLite` and populates it with the data from a `StorageSpace` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLite? ToStorageSpaceLite(this TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace? source);
}
