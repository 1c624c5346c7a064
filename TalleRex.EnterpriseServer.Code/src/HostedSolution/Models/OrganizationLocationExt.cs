namespace TalleRex.EnterpriseServer.Code.HostedSolution.Models
{
    /// <summary>
    /// One row of the locations report (LocationsReportService): the stored location, its manager's name, its
    /// account count and the address the provider holds for it. Id 0 is the "No Location" row.
    /// </summary>
    public class OrganizationLocationExt
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public string LocationName { get; set; }
        public string LocationId { get; set; }
        public string LocationCode { get; set; }
        public string WebsiteUrl { get; set; }
        public string DefaultManager { get; set; }
        public int OrganizationUsersCount { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PhoneNumber { get; set; }
    }
}
