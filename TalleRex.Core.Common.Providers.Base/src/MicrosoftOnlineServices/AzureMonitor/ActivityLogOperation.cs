/*
 * Plain name and description pair for one activity log operation.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class ActivityLogOperation
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
