using System;

namespace TalleRex.EnterpriseServer.Base.ConnectWise
{
    /// <summary>
    /// The ConnectWise company site an organization location is kept in sync with.
    /// </summary>
    public class ConnectWiseOrganizationLocation
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int OrganizationLocationId { get; set; }

        public int CompanySiteId { get; set; }

        public DateTime MostRecentUpdateDateUtc { get; set; }
    }
}
