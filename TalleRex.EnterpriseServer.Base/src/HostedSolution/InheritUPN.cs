using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// Bits can be combined. For example, PrimaryEmail | o365UPN = 1 + 4 = 5.
    /// </summary>
    [Flags]
    public enum InheritUPN
    {
        None = 0,
        PrimaryEmail = 1 << 0, // PrimaryEmailAddress => UserName
        SIPAddress = 1 << 1, // ServiceFQDN => UserName
        o365UPN = 1 << 2, // (UserName + '@' + O365Domain) => UserName
        Inherit = PrimaryEmail | SIPAddress | o365UPN // the single flag of TalleRex.Portal.Modules UserActions: everything follows the new name
    }
}
