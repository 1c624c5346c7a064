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
/// The names under which BotController's parts read the constructor's fields (BotController.cs): the
/// parameter names BotController.SignInAndHuntingReports used.
/// </summary>
public partial class BotController
{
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
