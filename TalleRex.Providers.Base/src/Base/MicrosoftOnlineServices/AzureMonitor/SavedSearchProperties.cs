/*
 * Holds a saved search's category, display name, query text and integer version.
 */
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureMonitor
{
    public class SavedSearchProperties
    {
        #region Properties

        public string Category { get; set; }
        public string DisplayName { get; set; }
        public string Query { get; set; }
        public int Version { get; set; }

        #endregion
    }
}
