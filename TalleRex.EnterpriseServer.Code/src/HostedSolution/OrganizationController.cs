using System;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.Files;
using TalleRex.EnterpriseServer.Code.HostedSolution.CynedexCloudFolders;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.ObjectAuditLog;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.RemoteDesktopServices;
using TalleRex.EnterpriseServer.Code.Scheduling;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.System;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.HostedSolution;

/// <summary>
/// Hosted organizations: their accounts, groups, domains, quotas and settings, kept through the data
/// provider and carried out on the organization's service through the server agent.
/// </summary>
public partial class OrganizationController : IOrganizationController
{
    private readonly SecurityContext _securityContext;
    private readonly IDataProvider _dataProvider;
    private readonly ITaskManager _taskManager;
    private readonly IServiceProvider _serviceProvider;
    private readonly Defer<IDbContextFactory> _dbContextFactory;
    private readonly Defer<IUserController> _userController;
    private readonly Defer<IPackageController> _packageController;
    private readonly Defer<IServerController> _serverController;
    private readonly Defer<IExchangeServerController> _exchangeServerController;
    private readonly Defer<IExchangeOnlineController> _exchangeOnlineController;
    private readonly Defer<IMicrosoftOnlineServicesController> _microsoftOnlineServicesController;
    private readonly Defer<ISystemController> _systemController;
    private readonly Defer<ISchedulerController> _schedulerController;
    private readonly Defer<IMailHelper> _mailHelper;
    private readonly Defer<IFilesController> _filesController;
    private readonly Defer<ICynedexCloudFoldersController> _cynedexCloudFoldersController;
    private readonly Defer<IRemoteDesktopServicesController> _remoteDesktopServicesController;
    private readonly Defer<IObjectAuditLogController> _objectAuditLogController;

    public OrganizationController(SecurityContext securityContext, IDataProvider dataProvider, ITaskManager taskManager, IServiceProvider serviceProvider, Defer<IDbContextFactory> dbContextFactory, Defer<IUserController> userController, Defer<IPackageController> packageController, Defer<IServerController> serverController, Defer<IExchangeServerController> exchangeServerController, Defer<IExchangeOnlineController> exchangeOnlineController, Defer<IMicrosoftOnlineServicesController> microsoftOnlineServicesController, Defer<ISystemController> systemController, Defer<ISchedulerController> schedulerController, Defer<IMailHelper> mailHelper, Defer<IFilesController> filesController, Defer<ICynedexCloudFoldersController> cynedexCloudFoldersController, Defer<IRemoteDesktopServicesController> remoteDesktopServicesController, Defer<IObjectAuditLogController> objectAuditLogController)
    {
        _securityContext = securityContext;
        _dataProvider = dataProvider;
        _taskManager = taskManager;
        _serviceProvider = serviceProvider;
        _dbContextFactory = dbContextFactory;
        _userController = userController;
        _packageController = packageController;
        _serverController = serverController;
        _exchangeServerController = exchangeServerController;
        _exchangeOnlineController = exchangeOnlineController;
        _microsoftOnlineServicesController = microsoftOnlineServicesController;
        _systemController = systemController;
        _schedulerController = schedulerController;
        _mailHelper = mailHelper;
        _filesController = filesController;
        _cynedexCloudFoldersController = cynedexCloudFoldersController;
        _remoteDesktopServicesController = remoteDesktopServicesController;
        _objectAuditLogController = objectAuditLogController;
    }
}
