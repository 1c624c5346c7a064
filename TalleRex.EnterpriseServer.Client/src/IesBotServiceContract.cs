using System.CodeDom.Compiler;
using System.ServiceModel;

namespace TalleRex.EnterpriseServer {
    [ServiceContractAttribute(Namespace="http://elvilio/TalleRex/enterpriseserver", Name="esBotService")]
    [GeneratedCodeAttribute("TalleRex", "2.0.0.2586")]
    public interface IesBotServiceContract {
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.UserInfo GetUserByEmail(string email, string key);
        
        [OperationContractAttribute]
        TalleRex.Providers.HostedSolution.ExchangeAccount GetOrganizationUserByEmail(string email, string key);
        
        [OperationContractAttribute]
        TalleRex.EnterpriseServer.Base.Bot.BotUserRole GetBotUserRoleByEmail(string email, string key);
        
        [OperationContractAttribute]
        bool UpdateBotUserAdminRole(int itemId, int accountId, bool isAdmin);
    }
}
