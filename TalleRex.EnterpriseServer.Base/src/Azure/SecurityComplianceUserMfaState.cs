using System.ComponentModel;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// Description supplies the display label. The three enforced-by-policy states are numbered
    /// after Disabled, so the numbers do not follow how strong each state is.
    /// </summary>
    public enum SecurityComplianceUserMfaState
    {
        [Description("Enabled")]
        Enabled = 0,
        [Description("Enforced")]
        Enforced = 1,
        [Description("Disabled")]
        Disabled = 2,
        [Description("Enforced (Security Defaults)")]
        EnforcedSecurityDefaults = 3,
        [Description("Enforced (Conditional Access)")]
        EnforcedContionalAccessPolicy = 4,
        /// <summary>
        /// Separate from 4 so reports can flag an enforcement that the tenant's license tier does
        /// not satisfy.
        /// </summary>
        [Description("Enforced (Conditional Access - Azure Free License Not Compliant)")]
        EnforcedContionalAccessPolicyAzureFreeLicenseNotCompliant = 5,
        // No MFA method registered (the ConnectWise global-admin MFA tickets name it; GetUserMfaState does not give it).
        [Description("Not Registered")]
        NotRegistered = 6,
    }
}
