using TalleRex.Base.BaseProxy.Base;
using TalleRex.Base.BaseProxy.Helpers;
using TalleRex.EnterpriseServer.Base.Bot;

namespace TalleRex.EnterpriseServer.Client
{
    /// <summary>
    /// The role the portal's bot endpoint asks for an e-mail address with the bot's API key (TalleRex.EnterpriseServer.WebServices's
    /// esBotService/GetBotUserRoleByEmail body: email, key). No controller of TalleRex.EnterpriseServer serves it: it answers as the
    /// server answers.
    /// </summary>
    public partial class esBotService : ServiceProxy
    {
        public BotUserRole GetBotUserRoleByEmail(string email, string key)
        {
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<BotUserRole, object>(EnviromentHelper.GetUri("esBotService/GetBotUserRoleByEmail"), new { email, key }));
            if (!response.IsSuccess)
                throw response.GetException();
            return response.Data;
        }
    }
}
