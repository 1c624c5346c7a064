using TalleRex.Portal.Code.Models;
using TalleRex.Providers.ExchangeOnlineServices;
using Newtonsoft.Json;

namespace TalleRex.Portal.Code.Helpers
{
    /// <summary>
    /// Round-trips row command arguments and rule models through JSON so they can travel in
    /// postback command arguments. Deserializing a null or empty string gives a null result or
    /// throws, per Newtonsoft.Json.
    /// </summary>
    public class ExchangeOnlineMailboxRuleUIHelper
    {
        public static string SerializeMailboxRuleTableRowCommandArgument(MailboxRuleTableRowCommandArgument data)
        {
            var result = JsonConvert.SerializeObject(data);

            return result;
        }

        public static MailboxRuleTableRowCommandArgument DeserializeMailboxRuleTableRowCommandArgument(string data)
        {
            var result = JsonConvert.DeserializeObject<MailboxRuleTableRowCommandArgument>(data);

            return result;
        }

        public static string SerializeExchangeOnlineAssociateMailboxRuleModel(ExchangeOnlineAssociateMailboxRuleModel data)
        {
            var result = JsonConvert.SerializeObject(data);

            return result;
        }

        public static ExchangeOnlineAssociateMailboxRuleModel DeserializeExchangeOnlineAssociateMailboxRuleModel(string data)
        {
            var result = JsonConvert.DeserializeObject<ExchangeOnlineAssociateMailboxRuleModel>(data);

            return result;
        }
    }
}
