// Enums that no folder declares; their members are the ones their callers name.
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
