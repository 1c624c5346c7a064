using Riok.Mapperly.Abstractions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    /// <summary>
    /// TypeId is skipped in the generated part and set by hand from the IssueType enum, because the
    /// two properties differ in name and type.
    /// </summary>
    [MapperIgnoreTarget(nameof(ConnectWiseDomainEmailSecurityConfigurationEntity.TypeId))]
    private static partial ConnectWiseDomainEmailSecurityConfigurationEntity? ToConnectWiseDomainEmailSecurityConfigurationEntityCore(this ConnectWiseDomainEmailSecurityConfig? source);

    /// <summary>
    /// Creates a new object of type `ConnectWiseDomainEmailSecurityConfigurationEntity` and populates it with the data from a `ConnectWiseDomainEmailSecurityConfig` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static ConnectWiseDomainEmailSecurityConfigurationEntity? ToConnectWiseDomainEmailSecurityConfigurationEntity(this ConnectWiseDomainEmailSecurityConfig? source)
    {
        if (source is null)
        {
            return null;
        }

        var target = source.ToConnectWiseDomainEmailSecurityConfigurationEntityCore();
        // Stores the enum's underlying number. If the enum's numeric values are reordered or
        // renumbered, the meaning of rows already stored will change.
        target.TypeId = (int)source.IssueType;

        return target;
    }

    /// <summary>
    /// IssueType is skipped here and rebuilt from the stored TypeId in the wrapper below.
    /// </summary>
    [MapperIgnoreTarget(nameof(ConnectWiseDomainEmailSecurityConfig.IssueType))]
    private static partial ConnectWiseDomainEmailSecurityConfig? ToConnectWiseDomainEmailSecurityConfigCore(this ConnectWiseDomainEmailSecurityConfigurationEntity? source);

    /// <summary>
    /// Creates a new object of type `ConnectWiseDomainEmailSecurityConfig` and populates it with the data from a `ConnectWiseDomainEmailSecurityConfigurationEntity` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static ConnectWiseDomainEmailSecurityConfig? ToConnectWiseDomainEmailSecurityConfig(this ConnectWiseDomainEmailSecurityConfigurationEntity? source)
    {
        if (source is null)
        {
            return null;
        }

        var target = source.ToConnectWiseDomainEmailSecurityConfigCore();
        // This cast does not check its input. A TypeId with no matching enum member still produces
        // an undefined enum value rather than an error.
        target.IssueType = (ConnectWiseDomainEmailSecurityConfigType)source.TypeId;

        return target;
    }
}
