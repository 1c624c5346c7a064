/*
 * Flat row naming a package by ID and name, with a company name.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class HostingPlanCustomer
    {
        public int PackageId { get; set; }
        public string PackageName { get; set; }
        public string CompanyName { get; set; }
    }
}
