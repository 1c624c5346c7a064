using System;
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.FTP
{
    /// <summary>
    /// An FTP site of an FTP server, kept like FtpAccount as a service item. No line of the first
    /// commit reads a member of its own.
    /// </summary>
    [Serializable]
    public class FtpSite : ServiceProviderItem
    {
    }
}
