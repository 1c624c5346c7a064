using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Skype4BOnline
{
    public enum LyncVoicePolicyType
    {
    }
}
