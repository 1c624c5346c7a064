using System;

namespace TalleRex.EnterpriseServer.Base.Security
{
    /// <summary>
    /// The bits start at 0x02, and no value is defined for 0x01 or zero. Flags combine, so IsActive
    /// | IsAdmin gives 6.
    /// </summary>
    [Flags]
    public enum DemandAccount
    {
        IsActive = 0x02,
        IsAdmin = 0x04,
        IsReseller = 0x08
    }
}
