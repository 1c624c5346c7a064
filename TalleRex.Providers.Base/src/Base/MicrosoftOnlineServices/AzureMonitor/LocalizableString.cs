/*
 * Holds a value alongside its localized form.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class LocalizableString
    {
        #region Properties

        public string LocalizedValue { get; set; }

        public string Value { get; set; }

        #endregion
    }
}
