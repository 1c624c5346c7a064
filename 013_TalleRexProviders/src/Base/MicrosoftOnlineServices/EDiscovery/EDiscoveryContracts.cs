using System;

// Named by the provider contract; no line of the first commit fills or reads its members.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery
{
    [Serializable]
    public class PstSearchFilters
    {
    }
}
