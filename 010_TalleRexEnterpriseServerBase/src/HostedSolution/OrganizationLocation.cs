using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class OrganizationLocation
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public string LocationName { get; set; }

        /// <summary>
        /// LocationId is a string, separate from the numeric Id.
        /// </summary>
        public string LocationId { get; set; }
        public int ManagerAccountId { get; set; }

        public bool ExcludeFromManagerRequirement { get; set; }

        public bool UpdateAddressOfAllAssociatedLocationUsers { get; set; }

        /// <summary>
        /// Nullable; null means no Azure object id is recorded.
        /// </summary>
        public Guid? AzureObjectId { get; set; }

        // The UKG (UltiPro) location code (018 Migration 4253's OrganizationLocations.LocationCode).
        public string LocationCode { get; set; }
    }
}
