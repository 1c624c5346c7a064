/*
 * Reports a publishing type together with a resource group name.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class PublishingResult
    {
        public PublishingType PublishingType { get; set; }
        
        public string ResourceGroup { get; set; }
    }
}
