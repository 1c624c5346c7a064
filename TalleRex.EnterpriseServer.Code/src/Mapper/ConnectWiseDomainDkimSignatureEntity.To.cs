namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// This is a mapper class to map from ConnectWiseDomainDkimSignatureEntity to another object.
/// </summary>
public static partial class EsMapper
{
    /// <summary>
    /// Creates a new object of type `ConnectWiseDomainDkimSignature` and populates it with the data from a `ConnectWiseDomainDkimSignatureEntity` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseDomainDkimSignature? ToConnectWiseDomainDkimSignature(this TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ConnectWiseDomainDkimSignatureEntity? source);
}
