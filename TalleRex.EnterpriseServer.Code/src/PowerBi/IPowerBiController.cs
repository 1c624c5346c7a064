/*
 * Declares six parameterless queries, each returning an array of one record type: customers,
 * customer quota report rows, devices, organisation users, package add-ons and packages. Every
 * member carries GeneratedFacadeMethod with a MemberKeys.PowerBi key and all three of the
 * AuditLog, SecurityCheck and Profiling flags. GetOrgUsers alone is asynchronous.
 */
using TalleRex.EnterpriseServer.Base.PowerBi;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.Providers.Base.HostedSolution;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.PowerBi
{
    public interface IPowerBiController
    {
        [GeneratedFacadeMethod(MemberKeys.PowerBi.GetCustomers, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        Customer[] GetCustomers();

        [GeneratedFacadeMethod(MemberKeys.PowerBi.GetCustomersQuotasReport, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        CustomersQuotasReportItem[] GetCustomersQuotasReport();

        [GeneratedFacadeMethod(MemberKeys.PowerBi.GetDevices, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        DeviceReportBase[] GetDevices();

        /// <summary>
        /// The one member returning a Task, so callers must await it to reach the
        /// OrganizationUserExtra array.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.PowerBi.GetOrgUsers, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        Task<OrganizationUserExtra[]> GetOrgUsers();

        /// <summary>
        /// PackageAddon and Package here are different types from the PackageAddonInfo and
        /// PackageInfo used by IPackageController, so results cannot be passed between the two
        /// interfaces unconverted.
        /// </summary>
        [GeneratedFacadeMethod(MemberKeys.PowerBi.GetPackageAddons, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        PackageAddon[] GetPackageAddons();

        [GeneratedFacadeMethod(MemberKeys.PowerBi.GetPackages, GenerateFacadeMethod.AuditLog | GenerateFacadeMethod.SecurityCheck | GenerateFacadeMethod.Profiling)]
        Package[] GetPackages();
    }
}
