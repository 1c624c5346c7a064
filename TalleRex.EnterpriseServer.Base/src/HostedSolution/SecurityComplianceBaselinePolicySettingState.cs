/*
 * Records, for one item and baseline policy setting, the current and expected values, whether they
 * match, whether remediation is automatic, and when the setting was last resolved and updated.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class SecurityComplianceBaselinePolicySettingState
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public SecurityComplianceBaselinePolicySetting SettingId { get; set; }
        public bool IsMatch { get; set; }
        public bool IsAutoRemediation { get; set; }
        public DateTime? LastResolveDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public string CurrentValue { get; set; }
        public string ExpectedValue { get; set; }
    }
}
