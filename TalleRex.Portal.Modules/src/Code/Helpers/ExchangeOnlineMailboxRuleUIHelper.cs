/*
 * Converts the two mailbox-rule models to and from JSON strings with Newtonsoft.Json, so they can
 * be carried as plain text. Each Deserialize method reads the format written by its matching
 * Serialize method.
 */
using TalleRex.Portal.Code.Models;
using TalleRex.Providers.ExchangeOnlineServices;
using Newtonsoft.Json;

namespace TalleRex.Portal.Code.Helpers
{
    public class ExchangeOnlineMailboxRuleUIHelper
    {
        public static string SerializeMailboxRuleTableRowCommandArgument(MailboxRuleTableRowCommandArgument data)
        {
            return JsonConvert.SerializeObject(data);
        }

        public static MailboxRuleTableRowCommandArgument DeserializeMailboxRuleTableRowCommandArgument(string data)
        {
            return JsonConvert.DeserializeObject<MailboxRuleTableRowCommandArgument>(data);
        }

        public static string SerializeExchangeOnlineAssociateMailboxRuleModel(ExchangeOnlineAssociateMailboxRuleModel data)
        {
            return JsonConvert.SerializeObject(data);
        }

        public static ExchangeOnlineAssociateMailboxRuleModel DeserializeExchangeOnlineAssociateMailboxRuleModel(string data)
        {
            return JsonConvert.DeserializeObject<ExchangeOnlineAssociateMailboxRuleModel>(data);
        }
    }
}
