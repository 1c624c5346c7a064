using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Base
{
    /// <summary>
    /// Intune flags plus setting values keyed by setting name, split by value type.
    /// </summary>
    public class DeviceIntuneSettings
    {
        public bool IntuneAssignmentEnabled { get; set; }

        public bool IntuneProfileEnabled { get; set; }

        /// <summary>
        /// Free-text setting values. Any of these dictionaries may be null when nothing is
        /// configured.
        /// </summary>
        public Dictionary<string, string> TextSettings { get; set; }

        public Dictionary<string, bool> ToggleSettings { get; set; }

        public Dictionary<string, int> SelectSettings { get; set; }

        /// <summary>
        /// One setting value in the settings-catalog form MicrosoftOnlineServicesController.IntuneDevicesProfiles reads the values in:
        /// the catalog item it sets and the child settings chosen under it.
        /// </summary>
        public class DeviceIntuneSetting : IntuneDeviceTemplateSetting
        {
            public DeviceIntuneSetting(string templateItemId, bool enabled)
            {
                TemplateItemId = templateItemId;
                Enabled = enabled;
            }

            public string TemplateItemId { get; set; }
            public bool Enabled { get; set; }
            public List<DeviceIntuneSetting> Children { get; set; }
        }

        /// <summary>The values of the three lists as settings (the name keyed, the value as text) that match the predicate.</summary>
        public IEnumerable<DeviceIntuneSetting> Where(global::System.Func<DeviceIntuneSetting, bool> predicate)
        {
            var settings = new List<DeviceIntuneSetting>();
            foreach (var pair in TextSettings ?? new Dictionary<string, string>())
                settings.Add(new DeviceIntuneSetting(pair.Key, true) { Value = pair.Value });
            foreach (var pair in ToggleSettings ?? new Dictionary<string, bool>())
                settings.Add(new DeviceIntuneSetting(pair.Key, pair.Value) { Value = pair.Value.ToString() });
            foreach (var pair in SelectSettings ?? new Dictionary<string, int>())
                settings.Add(new DeviceIntuneSetting(pair.Key, true) { Value = pair.Value.ToString(global::System.Globalization.CultureInfo.InvariantCulture) });
            return global::System.Linq.Enumerable.Where(settings, predicate);
        }
    }
}
