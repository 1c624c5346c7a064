// Enums that no folder declares; their members are the ones their callers name.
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
