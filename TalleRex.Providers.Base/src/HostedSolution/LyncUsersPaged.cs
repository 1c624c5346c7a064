using System;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// A page of an organization's Lync / Skype for Business users, as the enterprise server's esLync/GetLyncUsersPaged
    /// hands it back inside its result; PageUsers is what the portal's user list reads.
    /// </summary>
    [Serializable]
    public class LyncUsersPaged
    {
        public LyncUser[] PageUsers { get; set; }
    }
}
