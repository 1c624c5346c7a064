using System;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    // Serializable: the location screens keep the list in the view state (TalleRex.Portal.Modules AllLocationsIPAddresses, AllLocationsIPAddressesAllocate).
    [Serializable]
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

        // The UKG (UltiPro) location code (TalleRex.EnterpriseServer.DataBase Migration 4253's OrganizationLocations.LocationCode).
        public string LocationCode { get; set; }

        // The address the ConnectWise site sync, UltiProController (from UKG) and WindowsAgentController (geocoding) read and write, MicrosoftOnlineServicesController hands Country on as a new user's usage location: no TalleRex.EnterpriseServer.DataBase column holds these.
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string PhoneNumber { get; set; }
        public string Fax { get; set; }
        public DateTimeOffset? LastUpdated { get; set; }
        /// <summary>The organization's item name, beside its ItemId (the peer locations tree groups by it).</summary>
        public string ItemName { get; set; }
        /// <summary>The location's second phone, beside PhoneNumber and Fax (TalleRex.Portal.Modules UserDetail copies it into the user's address).</summary>
        public string SecondaryPhone { get; set; }
    }
}
