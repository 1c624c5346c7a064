/*
 * Identifies an action group by numeric Id and resource id and lists its email receivers.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class ActionGroupObject
    {
        #region Properties

        public int Id { get; set; }
        public List<EmailReceiver> EmailReceivers { get; set; }
        public string ResourceId { get; set; }

        #endregion
    }
}
