/*
 * Serves reporting data for Power BI through authorized POST actions. Each action reads the
 * IPowerBiController from a Defer wrapper at call time and returns its result directly. Each
 * action requires a different peer permission at View level, matching the data it returns. The
 * using aliases fix OrganizationUserExtra and PackageAddon to specific namespaces, so those names
 * resolve to one type here.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using TalleRex.Base;
using TalleRex.Base.Access;
using TalleRex.Base.Defer;
using TalleRex.Base.MvcWebApi.Attributes;
using TalleRex.EnterpriseServer.Base.PowerBi;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.Users.PeerRoles;
using TalleRex.EnterpriseServer.Code;
using TalleRex.EnterpriseServer.Code.Common.PeerRolesSecurity;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.PowerBi;
using TalleRex.Providers.Base.HostedSolution;
using System.Threading.Tasks;
using OrganizationUserExtra = TalleRex.Providers.HostedSolution.OrganizationUserExtra;
using PackageAddon = TalleRex.EnterpriseServer.Base.PowerBi.PackageAddon;

namespace TalleRex.EnterpriseServer.Controllers
{
    /// <summary>
    /// Mapped to esPowerBiController.cs
    /// </summary>
    [Authorize, Route("[controller]/[action]")]
    public class esPowerBiController : ControllerBase
    {
        /// <summary>
        /// Only the wrapper is stored. Value is read inside each action, never in the constructor,
        /// so the controller instance is obtained only when an action runs.
        /// </summary>
        private readonly Defer<IPowerBiController> _powerBiController;

        public esPowerBiController(Defer<IPowerBiController> powerBiController)
        {
            _powerBiController = powerBiController;

        }

        [HttpPost, Access(PeerPerm.PackageQuotas, RoleAccessType.View), AiExposed]
        public PackageAddon[] GetPackageAddons()
        {
            // Requires PackageQuotas View. The array from the Power BI controller is returned
            // unchanged.
            return _powerBiController.Value.GetPackageAddons();
        }

        /// <summary>
        /// Get all packages being used in a report
        /// </summary>
        [HttpPost, Access(PeerPerm.Servers, RoleAccessType.View), AiExposed("Power BI reporting — Returns all hosting packages for Power BI reporting.")]
        public Base.PowerBi.Package[] GetPackages()
        {
            // Base.PowerBi.Package is written fully qualified to pick the Power BI package type.
            return _powerBiController.Value.GetPackages();
        }

        /// <summary>
        /// Get All Customers For Reporting
        /// </summary>
        [HttpPost, Access(PeerPerm.Customers, RoleAccessType.View), AiExposed("Power BI reporting — Returns all customers for Power BI reporting.")]
        public Base.PowerBi.Customer[] GetCustomers()
        {
            return _powerBiController.Value.GetCustomers();
        }
        /// <summary>
        /// Get Available Devices For Reporting
        /// </summary>
        [HttpPost, Access(PeerPerm.WindowsServers, RoleAccessType.View), AiExposed]
        public Base.WindowsAgent.DevicesReport.DeviceReportBase[] GetDevices()
        {
            // Gated by WindowsServers View. The result is typed as DeviceReportBase elements.
            return _powerBiController.Value.GetDevices();
        }

        /// <summary>
        /// Get All User For Reporting
        /// </summary>
        [HttpPost, Access(PeerPerm.DefaultSignature, RoleAccessType.View), AiExposed]
        public async Task<OrganizationUserExtra[]> GetOrgUsers()
        {
            // Gated by DefaultSignature View rather than a user-management permission. The awaited
            // result uses the aliased OrganizationUserExtra type.
            return await _powerBiController.Value.GetOrgUsers();
        }

        [HttpPost, Access(PeerPerm.Customers, RoleAccessType.View), AiExposed]
        public CustomersQuotasReportItem[] GetCustomersQuotasReport()
        {
            // Uses the same Customers View permission as GetCustomers. It returns per-customer
            // quota report items.
            return _powerBiController.Value.GetCustomersQuotasReport();
        }
    }
}
