namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// This is a mapper class to map from ConnectWiseDomainNonCompliantDmarcRecordsEntity to another object.
/// </summary>
public static partial class EsMapper
{
    /// <summary>
    /// Creates a new object of type `ConnectWiseDomainNonCompliantDmarcRecordsEntity` and populates it with the data from a `ConnectWiseDomainNonCompliantDmarcRecord` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ConnectWiseDomainNonCompliantDmarcRecordsEntity? ToConnectWiseDomainNonCompliantDmarcRecordsEntity(this TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseDomainNonCompliantDmarcRecord? source);
    /// <summary>
    /// Creates a new object of type `ConnectWiseDomainNonCompliantDmarcRecord` and populates it with the data from a `ConnectWiseDomainNonCompliantDmarcRecordsEntity` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseDomainNonCompliantDmarcRecord? ToConnectWiseDomainNonCompliantDmarcRecord(this TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ConnectWiseDomainNonCompliantDmarcRecordsEntity? source);
}
