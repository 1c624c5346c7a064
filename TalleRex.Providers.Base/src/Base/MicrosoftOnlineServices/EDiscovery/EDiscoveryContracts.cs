using System;

// Named by the provider contract.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EDiscovery
{
    [Serializable]
    public class PstSearchFilters
    {
    }
}
