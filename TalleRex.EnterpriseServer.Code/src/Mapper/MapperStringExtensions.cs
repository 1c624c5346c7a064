using System;

namespace TalleRex.EnterpriseServer.Code.Mapper;

/// <summary>
/// The string-to-DateTime conversion EsMapper.ToDateTime calls as source.ToDateTime(): the text parsed in the
/// invariant culture as TalleRex.Base's ToDateTime does (UTC when it gives no offset), as a UTC DateTime.
/// </summary>
internal static class MapperStringExtensions
{
    public static DateTime ToDateTime(this string source) => TalleRex.Base.Extensions.StringExtensions.ToDateTime(source).UtcDateTime;
}
