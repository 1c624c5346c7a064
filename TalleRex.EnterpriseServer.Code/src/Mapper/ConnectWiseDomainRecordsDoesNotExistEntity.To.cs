using Riok.Mapperly.Abstractions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Code.Data.Entity.Entities;

namespace TalleRex.EnterpriseServer.Code.Mapper;

public static partial class EsMapper
{
    /// <summary>
    /// TypeId is skipped in the generated part and set by hand in the wrapper from the Type enum.
    /// </summary>
    [MapperIgnoreTarget(nameof(ConnectWiseDomainRecordsDoesNotExistEntity.TypeId))]
    private static partial ConnectWiseDomainRecordsDoesNotExistEntity? ToConnectWiseDomainRecordsDoesNotExistEntityCore(this ConnectWiseDomainRecordsDoesNotExist? source);

    /// <summary>
    /// Creates a new object of type `ConnectWiseDomainRecordsDoesNotExistEntity` and populates it with the data from a `ConnectWiseDomainRecordsDoesNotExist` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static ConnectWiseDomainRecordsDoesNotExistEntity? ToConnectWiseDomainRecordsDoesNotExistEntity(this ConnectWiseDomainRecordsDoesNotExist? source)
    {
        if (source is null)
        {
            return null;
        }

        var target = source.ToConnectWiseDomainRecordsDoesNotExistEntityCore();
        // The cast to byte is unchecked by default, so an enum value above 255 wraps around. For
        // example, 256 would be stored as 0.
        target.TypeId = (byte)(int)source.Type;

        return target;
    }

    /// <summary>
    /// Type is skipped here and rebuilt from the stored TypeId in the wrapper below.
    /// </summary>
    [MapperIgnoreTarget(nameof(ConnectWiseDomainRecordsDoesNotExist.Type))]
    private static partial ConnectWiseDomainRecordsDoesNotExist? ToConnectWiseDomainRecordsDoesNotExistCore(this ConnectWiseDomainRecordsDoesNotExistEntity? source);

    /// <summary>
    /// Creates a new object of type `ConnectWiseDomainRecordsDoesNotExist` and populates it with the data from a `ConnectWiseDomainRecordsDoesNotExistEntity` object.
    /// </summary>
    /// <param name="source">An existing object to map data from.</param>
    /// <returns>A new object populated with the data from the source object.</returns>
    public static ConnectWiseDomainRecordsDoesNotExist? ToConnectWiseDomainRecordsDoesNotExist(this ConnectWiseDomainRecordsDoesNotExistEntity? source)
    {
        if (source is null)
        {
            return null;
        }

        var target = source.ToConnectWiseDomainRecordsDoesNotExistCore();
        // The byte is widened to int and then cast to the enum without any check. A stored value
        // with no matching enum member produces an undefined enum value.
        target.Type = (ConnectWiseDomainRecordsDoesNotExistType)(int)source.TypeId;

        return target;
    }
}
