using Microsoft.Extensions.Caching.Memory;
using TalleRex.EnterpriseServer.Code.AgentModels;
using TalleRex.EnterpriseServer.Code.TicketBoardRouting;
using TalleRex.EnterpriseServer.Code.ConnectWise.Interfaces;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.ExchangeOnline;
using TalleRex.EnterpriseServer.Code.ExchangeServer;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices;
using TalleRex.EnterpriseServer.Code.Packages;
using TalleRex.EnterpriseServer.Code.Tasks;
using TalleRex.EnterpriseServer.Code.UnifiedAuditLogReport;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.EnterpriseServer.Code.WindowsAgent;

namespace TalleRex.EnterpriseServer.Code.Bot;

/// <summary>
/// The names under which BotController's parts read the constructor's fields (BotController.cs): short
/// names in the order .cs declares them, and the parameter names BotController.SignInAndHuntingReports used.
/// </summary>
public partial class BotController
{
    private HostedSolution.IOrganizationController plo => _organizationController;
    private ExchangeServer.IExchangeServerController plp => _exchangeServerController;
    private IWindowsAgentController plq => _windowsAgentController;
    private IMicrosoftOnlineServicesController plr => _microsoftOnlineServicesController;
    private IPackageController pls => _packageController;
    private IUserController plt => _userController;
    private IExchangeOnlineController plu => _exchangeOnlineController;
    private IConnectWiseController plv => _connectWiseController;
    private ITaskManager plz => _taskManager;
    private IMemoryCache pma => _memoryCache;
    private IAgentModelsController pmb => _agentModelsController;
    private IMicrosoftOnlineServiceUtils pme => _microsoftOnlineServiceUtils;
    private IUnifiedAuditLogReportTaskLogic pmf => _auditLogReportTaskLogic;
    private IConnectwiseTicketBoardRoutingController pmh => _connectWiseTicketBoardRoutingController;
    private SchedulingInvitations.ISchedulingInvitationsController pmk => _schedulingInvitationsController;
    private Common.SecurityContext pmo => _securityContext;
    private IMicrosoftOnlineServicesController mosController => _microsoftOnlineServicesController;
    private ExchangeServer.IExchangeServerController exchangeServerController => _exchangeServerController;
    private IExchangeOnlineController exchangeOnlineController => _exchangeOnlineController;
    private ITaskManager taskManager => _taskManager;
    private HostedSolution.IOrganizationController _orgController => _organizationController;
    private ExchangeServer.IExchangeServerController _exchServerController => _exchangeServerController;
    private IDbContextFactory _db => _dbContextFactory;
    private Auth.IAuthController _auth => _authController;
}

public partial class BotController
{
    // The history report's cell text, cut to maxLength characters (an Excel cell holds at most 32,767).
    private static string SplitInto(string value, int maxLength)
        => value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);
}
