using System;
using TalleRex.Providers.Base.Common;

namespace TalleRex.Providers.Base.FTP
{
    /// <summary>
    /// An FTP site of an FTP server, kept like FtpAccount as a service item.
    /// </summary>
    [Serializable]
    public class FtpSite : ServiceProviderItem
    {
    }
}
