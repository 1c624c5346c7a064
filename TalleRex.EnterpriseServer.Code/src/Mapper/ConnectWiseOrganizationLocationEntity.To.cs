namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// This is a mapper class to map from ConnectWiseOrganizationLocationEntity to another object.
/// </summary>
public static partial class EsMapper
{
    /// <summary>
    /// Creates a new object of type `ConnectWiseOrganizationLocationEntity` and populates it with the data from a `ConnectWiseOrganizationLocation` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ConnectWiseOrganizationLocationEntity? ToConnectWiseOrganizationLocationEntity(this TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseOrganizationLocation? source);

    /// <summary>
    /// Creates a new object of type `ConnectWiseOrganizationLocation` and populates it with the data from a `ConnectWiseOrganizationLocationEntity` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseOrganizationLocation? ToConnectWiseOrganizationLocation(this TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ConnectWiseOrganizationLocationEntity? source);
}
