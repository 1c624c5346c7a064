using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.ServicesHealth
{
    public enum ServiceHealthClassificationType
    {
    }

    public enum ServiceHealthStatuses
    {
    }
}
