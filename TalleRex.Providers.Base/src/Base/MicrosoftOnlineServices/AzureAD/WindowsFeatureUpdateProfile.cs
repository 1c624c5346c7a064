namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Subset of a Microsoft Graph windowsFeatureUpdateProfile carrying the feature update
    /// version a Windows release is managed with.
    /// </summary>
    public class WindowsFeatureUpdateProfile
    {
        /// <summary>Windows feature update profile ID.</summary>
        public string Id { get; set; }

        /// <summary>Display name.</summary>
        public string Name { get; set; }

        /// <summary>Feature update version, for example "Windows 11, version 23H2".</summary>
        public string FeatureUpdateVersion { get; set; }
    }
}
