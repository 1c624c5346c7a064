using System.Linq;
using System.Threading.Tasks;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.PowerBi;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesReport;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Documentation.Passwords;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Services;

namespace TalleRex.EnterpriseServer.Code.PowerBi
{
    /// <summary>
    /// The Power BI exports (esPowerBi): each one the whole data set that the calling user may see, read by
    /// IPowerBiDataProvider for the caller's user tree; the device rows and the quota report are built by the same
    /// services as the scheduled devices and customers-quotas reports.
    /// </summary>
    public class PowerBiController : IPowerBiController
    {
        private readonly IPowerBiDataProvider _dataProvider;
        private readonly SecurityContext _securityContext;
        private readonly Defer<ICustomersQuotasReport> _customersQuotasReport;
        private readonly Defer<IWindowsAgentService> _windowsAgentService;
        private readonly Defer<IPasswordsController> _passwordsController;

        public PowerBiController(IPowerBiDataProvider dataProvider, SecurityContext securityContext, Defer<ICustomersQuotasReport> customersQuotasReport,
            Defer<IWindowsAgentService> windowsAgentService, Defer<IPasswordsController> passwordsController)
        {
            _dataProvider = dataProvider;
            _securityContext = securityContext;
            _customersQuotasReport = customersQuotasReport;
            _windowsAgentService = windowsAgentService;
            _passwordsController = passwordsController;
        }

        private int ActorId => _securityContext.User.UserId;

        public Customer[] GetCustomers() => _dataProvider.GetCustomers(ActorId).ToArray();

        public CustomersQuotasReportItem[] GetCustomersQuotasReport() => _customersQuotasReport.Value.ReportGenerate(ActorId).ToArray();

        /// <summary>
        /// One row per device, not grouped by location: an export carries no subtotal rows.
        /// </summary>
        public DeviceReportBase[] GetDevices()
        {
            var devices = _dataProvider.GetDeviceInfos(ActorId).ToArray();
            var withBitLockerKeys = _passwordsController.Value.GetDeviceIdsWithSavedBitLockerKeys(devices.Select(d => d.ID).ToArray());
            return _windowsAgentService.Value.GetDevicesReport(devices, withBitLockerKeys, groupByLocation: false).ToArray();
        }

        public Task<OrganizationUserExtra[]> GetOrgUsers()
        {
            var users = _dataProvider.GetOrgUsers(ActorId).Select(user => new OrganizationUserExtra
            {
                AccountId = user.Id,
                AccountName = user.AccountName,
                DisplayName = user.DisplayName,
                PrimaryEmailAddress = user.PrimaryEmailAddress,
                SamAccountName = user.SamAccountName,
                UserPrincipalName = user.UserPrincipalName,
                IsVIP = user.IsVIP,
                IsO365Account = user.IsO365Account
            }).ToArray();

            return Task.FromResult(users);
        }

        public PackageAddon[] GetPackageAddons() => _dataProvider.GetPackageAddons(ActorId).ToArray();

        public Package[] GetPackages() => _dataProvider.GetPackages(ActorId).ToArray();
    }
}
