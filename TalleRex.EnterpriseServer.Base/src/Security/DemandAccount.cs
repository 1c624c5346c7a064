using System;

namespace TalleRex.EnterpriseServer.Base.Security
{
    /// <summary>
    /// Flags combine, so IsActive | IsAdmin gives 6. The members after IsReseller are the further
    /// demands that TalleRex.EnterpriseServer.Code and TalleRex.EnterpriseServer name (Active is IsActive under its other name).
    /// </summary>
    [Flags]
    public enum DemandAccount
    {
        IsActive = 0x02,
        IsAdmin = 0x04,
        IsReseller = 0x08,
        NotDemo = 0x01,
        Active = IsActive,
        IsActiveAdmin = IsActive | IsAdmin,
        NotDemoAdmin = NotDemo | IsAdmin,
        IsStandAlone = 0x100,
        IsPrivilegedRoleAdministrator = 0x200,
        SysAdmins = 0x400,
        IsPlatformCSR = 0x10,
        IsPlatformHelpdesk = 0x20,
        IsResellerCSR = 0x40,
        IsResellerHelpdesk = 0x80
    }
}
