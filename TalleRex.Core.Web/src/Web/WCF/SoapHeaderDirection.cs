using System;

namespace TalleRex.Core.Web.WCF
{
    /// <summary>
    /// Flags: InOut is In combined with Out (1 | 2 = 3).
    /// </summary>
    [Flags]
    public enum SoapHeaderDirection
    {
        In = 1,
        Out = 2,
        InOut = 3,
    }
}
