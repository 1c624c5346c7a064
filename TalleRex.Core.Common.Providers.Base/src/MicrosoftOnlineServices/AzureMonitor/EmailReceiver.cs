/*
 * Email address tied to an action group by id; JsonIgnore drops the back-reference from JSON.
 */
using Newtonsoft.Json;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class EmailReceiver
    {
        public int ActionGroupEntityId { get; set; }
        [JsonIgnore]
        public ActionGroupEntity ActionGroupEntity { get; set; }
        public string EmailAddress { get; set; }
    }
}
