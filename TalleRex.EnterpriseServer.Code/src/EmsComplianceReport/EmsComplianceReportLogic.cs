/*
 * Sets up the EMS compliance report logic by taking thirteen collaborators in the constructor and
 * keeping each in a readonly field, so they stay fixed for the instance's lifetime. Ten of them
 * arrive wrapped in Defer<T>; the task manager, the database context factory and the system
 * controller are held as plain references. Three string constants hold two GUID-formatted values
 * and a group name.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Azure;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Extensions;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;
using TalleRex.EnterpriseServer.Data;
using Microsoft.EntityFrameworkCore;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public partial class EmsComplianceReportLogic : IEmsComplianceReportLogic
    {
        /// <summary>
        /// These identifiers are kept as strings rather than Guid values, so the exact text,
        /// including its lowercase form, is the value the code works with.
        /// </summary>
        private const string ADDRole_DeviceAdministratorsGuid = "9f06204d-73c1-4d4c-880a-6edb90606fd8";
        private const string MDMApplication_MicrosoftIntuneAppIdGuid = "0000000a-0000-0000-c000-000000000000";
        /// <summary>
        /// Unlike the two constants above, this holds a plain display name rather than a GUID
        /// string.
        /// </summary>
        private const string SystemPreferredMfaPolicyAllUsersGroupName = "All Users";

        /// <summary>
        /// Each dependency field is readonly and assigned once in the constructor. The
        /// Defer&lt;T&gt; wrappers are stored as given and not unwrapped here, so construction
        /// never reaches into their inner services.
        /// </summary>
        private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
        private readonly Defer<IExchangeServerController> _exchangeServerController;
        private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServiceController;
        private readonly Defer<IOrganizationController> _organizationController;
        private readonly Defer<IPackageController> _packageController;
        private readonly ITaskManager _taskManager;
        private readonly Defer<IUserController> _userController;
        private readonly Defer<IWindowsAgentController> _windowsAgentController;
        private readonly Defer<IConnectWiseController> _connectWiseController;
        private readonly Defer<IConnectWisePolicy> _connectWisePolicy;
        private readonly Defer<ISecurityComplianceService> _securityComplianceService;
        /// <summary>
        /// This is held as a factory rather than as a single context, so contexts can be obtained
        /// from it where needed instead of one instance being shared.
        /// </summary>
        private readonly IDbContextFactory _dbContextFactory;
        private readonly ISystemController _systemController;

        /// <summary>
        /// The parameter order differs from the field order, and each argument is matched to its
        /// field by name. No argument is null-checked, so a null is stored as is and only surfaces
        /// when that dependency is later used.
        /// </summary>
        public EmsComplianceReportLogic(
            ITaskManager taskManager,
            Defer<IPackageController> packageController,
            Defer<IOrganizationController> organizationController,
            Defer<IMicrosoftOnlineServicesController> microsoftOnlineServiceController,
            Defer<IWindowsAgentController> windowsAgentController,
            Defer<IUserController> userController,
            Defer<IExchangeServerController> exchangeServerController,
            Defer<IExchangeOnlineController> exchangeOnlineController,
            Defer<IConnectWiseController> connectWiseController,
            Defer<IConnectWisePolicy> connectWisePolicy,
            Defer<ISecurityComplianceService> securityComplianceService,
            IDbContextFactory dbContextFactory,
            ISystemController systemController)
        {
            _taskManager = taskManager;
            _packageController = packageController;
            _organizationController = organizationController;
            _microsoftOnlineServiceController = microsoftOnlineServiceController;
            _windowsAgentController = windowsAgentController;
            _userController = userController;
            _exchangeServerController = exchangeServerController;
            _exchangeOnlineController = exchangeOnlineController;
            _connectWiseController = connectWiseController;
            _connectWisePolicy = connectWisePolicy;
            _securityComplianceService = securityComplianceService;
            _dbContextFactory = dbContextFactory;
            _systemController = systemController;
        }
    }
}
