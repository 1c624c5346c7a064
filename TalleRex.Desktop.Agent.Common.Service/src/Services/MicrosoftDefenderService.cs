using Microsoft.Win32;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// The organization's Microsoft Defender for Endpoint deployment settings.
    /// </summary>
    public class MicrosoftDefenderSettings
    {
        public bool DeployEnabled { get; set; }
        /// <summary>The onboarding blob from the Defender portal's onboarding package.</summary>
        public string OnboardingRecord { get; set; }
        public bool AllowSampleCollections { get; set; }
    }

    /// <summary>
    /// Onboards the device to Defender for Endpoint the way its group policy does: the onboarding
    /// blob and the sample-sharing choice go to the Advanced Threat Protection policy key, which
    /// the Windows Defender sensor reads.
    /// </summary>
    public class MicrosoftDefenderService : Singleton<MicrosoftDefenderService>
    {
        private const string PolicyPath = @"SOFTWARE\Policies\Microsoft\Windows Advanced Threat Protection";

        private MicrosoftDefenderService()
        {
        }

        public void SetMicrosoftDefenderSettings(MicrosoftDefenderSettings settings)
        {
            if (!settings.DeployEnabled || string.IsNullOrEmpty(settings.OnboardingRecord))
            {
                Log.Warn("Defender: deployment off or no onboarding record.");
                return;
            }
            using (var key = Registry.LocalMachine.CreateSubKey(PolicyPath))
            {
                key.SetValue("OnboardingInfo", settings.OnboardingRecord, RegistryValueKind.String);
                key.SetValue("AllowSampleCollection", settings.AllowSampleCollections ? 1 : 0, RegistryValueKind.DWord);
            }
            Log.Info("Defender onboarding settings applied.");
        }
    }
}
