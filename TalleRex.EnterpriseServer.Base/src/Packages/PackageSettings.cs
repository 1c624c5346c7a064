using System;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TalleRex.EnterpriseServer.Base.Packages
{
    /// <summary>
    /// A named group of a hosting space's settings (IPackageController.GetPackageSettings/UpdatePackageSettings,
    /// stored as XML by IDataProvider.UpdatePackageSettings); read by name like UserSettings
    /// (TalleRex.EnterpriseServer.Code DomainRegistrarController: settings[UserSettings.NAME_SERVERS]).
    /// </summary>
    [Serializable]
    public class PackageSettings
    {
        public string[][] SettingsArray;
        private NameValueCollection settingsHash;
        public string SettingsName;
        public int PackageId;

        private NameValueCollection Settings {
            get {
                if (settingsHash == null) {
                    settingsHash = new NameValueCollection();
                    if (SettingsArray != null) {
                        foreach (string[] sa in SettingsArray) {
                            settingsHash.Add(sa[0], sa[1]);
                        }
                    }
                }
                return settingsHash;
            }
        }

        [JsonIgnore] [XmlIgnore]
        public string this[string settingName] {
            get {
                return Settings[settingName];
            }
            set {
                Settings[settingName] = value;
                SettingsArray = new string[Settings.Count][];
                for (int i = 0; i < Settings.Count; i++) {
                    SettingsArray[i] = new string[] {Settings.Keys[i], Settings[Settings.Keys[i]]};
                }
            }
        }

        // As UserSettings.GetBool: an empty or missing setting reads false.
        public bool GetBool(string settingName) {
            return !string.IsNullOrEmpty(Settings[settingName]) && bool.Parse(Settings[settingName]);
        }
    }
}
