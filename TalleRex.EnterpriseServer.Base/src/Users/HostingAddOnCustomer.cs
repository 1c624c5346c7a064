/*
 * Flat row linking a package add-on ID to its plan, package and owning user, each given by ID and
 * name, plus a company name.
 */
namespace TalleRex.EnterpriseServer.Base.Users
{
    public class HostingAddOnCustomer
    {
        public int PackageAddonId { get; set; }
        public int PlanId { get; set; }
        public string PlanName { get; set; }
        public int PackageId { get; set; }
        public string PackageName { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string CompanyName { get; set; }
    }
}
