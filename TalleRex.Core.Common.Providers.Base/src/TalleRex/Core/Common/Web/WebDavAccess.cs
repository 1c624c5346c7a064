/*
 * WebDAV access kinds whose values are distinct single bits; none is zero.
 */
namespace TalleRex.Core.Common.Web
{
    /// 2 => Write
    /// 1 => Read
    /// 16 => Source
    public enum WebDavAccess
    {
        Read = 1,
        Write = 2,
        Source = 16
    }
}
