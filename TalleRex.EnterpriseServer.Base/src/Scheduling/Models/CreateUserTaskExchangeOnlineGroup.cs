/*
 * Names one Exchange Online group for a create-user task by its selector group type and id.
 */
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    public class CreateUserTaskExchangeOnlineGroup
    {
        public ExchangeOnlineAccountSelectorGroupType Type { get; set; }
        public string GroupId { get; set; }
    }
}
