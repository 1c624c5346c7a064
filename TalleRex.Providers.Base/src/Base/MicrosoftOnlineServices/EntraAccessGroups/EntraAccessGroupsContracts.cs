using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.EntraAccessGroups
{
    /// <summary>
    /// What adding a member to, or removing one from, an Entra group did: Changed (added), AlreadyMember,
    /// Removed, or NotAMember (nothing to remove).
    /// </summary>
    [Serializable]
    public enum EntraGroupMembershipChange
    {
        Changed,
        AlreadyMember,
        Removed,
        NotAMember
    }
}
