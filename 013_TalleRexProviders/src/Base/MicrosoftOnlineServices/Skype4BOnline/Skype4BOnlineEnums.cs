// Enums that no folder declares; their members are the ones their callers name.
using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    public enum LyncVoicePolicyType
    {
    }
}
