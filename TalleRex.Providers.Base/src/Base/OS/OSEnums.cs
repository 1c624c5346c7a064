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
