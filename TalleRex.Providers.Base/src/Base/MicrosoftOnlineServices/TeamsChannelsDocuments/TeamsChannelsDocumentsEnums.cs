using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments
{
    public enum TeamTypePermission
    {
        Public
    }
}
