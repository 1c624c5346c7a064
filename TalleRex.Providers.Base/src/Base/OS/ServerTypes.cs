using System;

namespace TalleRex.Providers.Base.OS
{
    [Flags]
    public enum ServerTypes : short
    {
        /// <summary>
        /// Min and Max share their values with Portal and Other, so Enum.ToString on 1 or 256 may
        /// return either name.
        /// </summary>
        Min = 1,
        Max = 256,
        /// <summary>
        /// All is 511, every bit from Portal (1) to Other (256), and it fits in short. A new bit
        /// 512 must be added here and to Max as well.
        /// </summary>
        All = Min | 2 | 4 | 8 | 16 | 32 | 64 | 128 | 256,
        None = 0,
        Portal = 1,
        EnterpriseServer = 2,
        Server = 4,
        WebDav = 8,
        Scheduler = 16,
        Combined = 32,
        Tests = 64,
        Installer = 128,
        Other = 256,
        /// <summary>The enterprise server updating itself (SystemController.Upgrade): the same bit as EnterpriseServer.</summary>
        ApplicationController = EnterpriseServer
    }
}
