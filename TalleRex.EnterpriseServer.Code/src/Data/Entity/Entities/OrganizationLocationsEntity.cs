using System.ComponentModel.DataAnnotations;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A row of OrganizationLocations (the columns EsMapper copies to and from OrganizationLocation).
    /// </summary>
    public partial class OrganizationLocationsEntity
    {
        [Key]
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string LocationName { get; set; }
        public string LocationId { get; set; }
        public int ManagerAccountId { get; set; }
        public bool ExcludeFromManagerRequirement { get; set; }
        public bool UpdateAddressOfAllAssociatedLocationUsers { get; set; }
        public Guid? AzureObjectId { get; set; }
        public string LocationCode { get; set; }
        public string WebsiteUrl { get; set; }
    }
}
