/*
 * Holds a Value string and a LocalizedValue string side by side.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class LocalizableString
    {
        public string LocalizedValue { get; set; }
        public string Value { get; set; }
    }
}
