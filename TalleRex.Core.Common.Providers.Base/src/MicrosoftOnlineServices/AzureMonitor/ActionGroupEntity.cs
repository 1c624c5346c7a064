/*
 * Holds an action group's numeric id, its Azure resource id and the email receivers attached to
 * it.
 */
using System.Collections.Generic;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class ActionGroupEntity
    {
        public int Id { get; set; }
        public List<EmailReceiver> EmailReceivers { get; set; }
        public string ResourceId { get; set; }
    }
}
