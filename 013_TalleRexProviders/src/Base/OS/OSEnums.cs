// Enums that no folder declares (Members named by their callers); their members are the ones their callers name.
using System;

namespace TalleRex.Providers.Base.OS
{
    public enum QuotaType
    {
        Hard,
        Soft,
        ComboValue,
        QUOTATYPE_ALLOCATED,
        QUOTATYPE_ACCOUNT
    }
}
