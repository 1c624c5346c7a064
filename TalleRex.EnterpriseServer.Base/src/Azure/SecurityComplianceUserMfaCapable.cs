/*
 * Whether a user is MFA capable, 0 or 1, with display text in Description attributes.
 */
using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    public enum SecurityComplianceUserMfaCapable
    {
        [Description("Not Сapable")]
        NotCapable = 0,
        [Description("Сapable")]
        Capable = 1
    }
}
