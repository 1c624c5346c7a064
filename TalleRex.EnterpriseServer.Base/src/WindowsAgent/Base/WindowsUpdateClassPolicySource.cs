/*
 * Bit flags for an update policy source that combine with OR, so Enabled plus quality updates is 1
 * | 4 = 5.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{

    [Flags]
    public enum WindowsUpdateClassPolicySource
    {
        Disabled = 0,
        
        Enabled = 1,

        SetPolicyDrivenUpdateSourceForFeatureUpdates = 2,

        SetPolicyDrivenUpdateSourceForQualityUpdates = 4,
        SetPolicyDrivenUpdateSourceForDriverUpdates = 8,
        SetPolicyDrivenUpdateSourceForOtherUpdates = 16
    }
}
