using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// One page of a user's Azure alert templates; RecordsCount is the total before paging.
    /// </summary>
    public class AzureAlertTemplatesPaged
    {
        public AlertTemplate[] AlertTemplatesPage { get; set; }

        public int RecordsCount { get; set; }
    }
}
