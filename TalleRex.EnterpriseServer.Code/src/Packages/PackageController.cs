using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Background;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MailServers;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.System.Helpers;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.FtpServers;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.WebServers;

namespace TalleRex.EnterpriseServer.Code.Packages
{
    /// <summary>
    /// Hosting spaces (packages), their plans and add-ons, quotas, settings and service items, kept through the data
    /// provider's stored procedures (each checks the acting user's rights on the space itself); the parts live in
    /// PackageController.&lt;Topic&gt;.cs.
    /// </summary>
    public partial class PackageController : IPackageController
    {
        private const string PackageTaskSource = "SPACE";

        private readonly SecurityContext _securityContext;

        private readonly IDataProvider _dataProvider;

        private readonly ITaskManager _taskManager;

        private readonly IDbContextFactory _dbContextFactory;

        private readonly Defer<IUserController> _userController;

        private readonly Defer<IServerController> _serverController;

        private readonly Defer<ISystemController> _systemController;

        private readonly Defer<IBackgroundController> _backgroundController;

        private readonly Defer<IMailHelper> _mailHelper;

        private readonly Defer<IOrganizationController> _organizationController;

        private readonly Defer<IFtpServerController> _ftpServerController;

        private readonly Defer<IMailServerController> _mailServerController;

        private readonly Defer<IExchangeServerController> _exchangeServerController;

        private readonly Defer<IFilesController> _filesController;

        private readonly Defer<ILicensingHelper> _licensingHelper;

        private readonly ApiEnviromentHelper _apiEnviromentHelper;
        private readonly Defer<IWebServerController> _webServerController;

        public PackageController(SecurityContext securityContext, IDataProvider dataProvider, ITaskManager taskManager, IDbContextFactory dbContextFactory,
            Defer<IUserController> userController, Defer<IServerController> serverController, Defer<ISystemController> systemController,
            Defer<IBackgroundController> backgroundController, Defer<IMailHelper> mailHelper, Defer<IOrganizationController> organizationController,
            Defer<IFtpServerController> ftpServerController, Defer<IMailServerController> mailServerController,
            Defer<IExchangeServerController> exchangeServerController, Defer<IFilesController> filesController,
            Defer<ILicensingHelper> licensingHelper, ApiEnviromentHelper apiEnviromentHelper, Defer<IWebServerController> webServerController)
        {
            _webServerController = webServerController;
            _securityContext = securityContext;
            _dataProvider = dataProvider;
            _taskManager = taskManager;
            _dbContextFactory = dbContextFactory;
            _userController = userController;
            _serverController = serverController;
            _systemController = systemController;
            _backgroundController = backgroundController;
            _mailHelper = mailHelper;
            _organizationController = organizationController;
            _ftpServerController = ftpServerController;
            _mailServerController = mailServerController;
            _exchangeServerController = exchangeServerController;
            _filesController = filesController;
            _licensingHelper = licensingHelper;
            _apiEnviromentHelper = apiEnviromentHelper;
        }

        private int ActorId => _securityContext.User.UserId;

        /// <summary>
        /// The stored procedures' name of an item class: its full name and its assembly's (ServiceItemTypes.TypeName).
        /// </summary>
        private static string GetItemTypeName(Type itemType)
        {
            return itemType == null ? null : itemType.FullName + ", " + itemType.Assembly.GetName().Name;
        }
    }
}
