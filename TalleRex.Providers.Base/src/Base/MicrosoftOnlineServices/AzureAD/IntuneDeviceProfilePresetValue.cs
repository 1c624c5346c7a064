using System.Collections.Generic;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// A catalog option of an Intune profile setting (SettingOption's JSON, as a settings-catalog entry's Options hold
    /// it) with the child settings chosen under it: MicrosoftOnlineServicesController.IntuneDevicesProfiles's payload form.
    /// </summary>
    public class IntuneDeviceProfilePresetValue : SettingOption
    {
        public List<IntuneDeviceProfileSetting> Children { get; set; }
    }
}
