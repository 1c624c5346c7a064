/*
 * Names one activity log operation and gives its description.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class ActivityLogOperation
    {
        #region Properties

        public string Name { get; set; }
        public string Description { get; set; }

        #endregion
    }
}
