using System;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// A Lync / Skype for Business user of an organization with its plan, as the portal's user lists read it.
    /// </summary>
    [Serializable]
    public class LyncUser
    {
        public int AccountID { get; set; }

        public string DisplayName { get; set; }

        public string UserPrincipalName { get; set; }

        public string SipAddress { get; set; }

        public int LyncUserPlanId { get; set; }

        public string LyncUserPlanName { get; set; }

        public int OrganizationLocationId { get; set; }
    }
}
