using System;

// Defender for Endpoint results named by the provider interface; the enterprise server maps a
// vulnerability to its entities by Id. No line reads more of them.
namespace TalleRex.Providers.Base.MicrosoftOnlineServices.WindowsDefenderATP
{
    [Serializable]
    public class WindowsDefenderVulnerability
    {
        public string Id { get; set; }
    }

    [Serializable]
    public class WindowsDefenderRecommendations
    {
    }
}
