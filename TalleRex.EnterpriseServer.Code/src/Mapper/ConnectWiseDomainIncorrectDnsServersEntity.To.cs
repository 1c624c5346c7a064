namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// This is a mapper class to map from ConnectWiseDomainIncorrectDnsServersEntity to another object.
/// </summary>
public static partial class EsMapper
{
    /// <summary>
    /// Creates a new object of type `ConnectWiseDomainIncorrectDnsServersEntity` and populates it with the data from a `ConnectWiseDomainIncorrectDnsServers` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ConnectWiseDomainIncorrectDnsServersEntity? ToConnectWiseDomainIncorrectDnsServersEntity(this TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseDomainIncorrectDnsServers? source);
    /// <summary>
    /// Creates a new object of type `ConnectWiseDomainIncorrectDnsServers` and populates it with the data from a `ConnectWiseDomainIncorrectDnsServersEntity` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static partial TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseDomainIncorrectDnsServers? ToConnectWiseDomainIncorrectDnsServers(this TalleRex.EnterpriseServer.Code.Data.Entity.Entities.ConnectWiseDomainIncorrectDnsServersEntity? source);
}
