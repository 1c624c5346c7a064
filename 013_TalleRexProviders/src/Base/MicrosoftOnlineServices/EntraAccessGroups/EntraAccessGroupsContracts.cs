using System;

// Named by the provider contract; no line of the first commit fills or reads its members.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups
{
    [Serializable]
    public class EntraGroupMembershipChange
    {
    }
}
