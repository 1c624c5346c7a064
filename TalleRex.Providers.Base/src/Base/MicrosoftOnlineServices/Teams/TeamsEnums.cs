using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.Teams
{
    public enum AudioMessageEnabledTypeEnum
    {
        Disabled
    }

    public enum CallingIDSubstituteType
    {
        Service
    }

    public enum ChannelsInChatListEnabledTypeEnum
    {
        DisabledUserOverride
    }

    public enum TeamsUserPlanType
    {
    }
}
