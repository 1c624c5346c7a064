using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices;

namespace TalleRex.Providers
{
    /// <summary>
    /// The settings that travel with every call to a managed server: the "name=value" lines of
    /// <see cref="RemoteServerSettings"/> and <see cref="ServiceProviderSettings"/>.
    /// </summary>
    public class ServiceProviderSettingsSoapHeader
    {
        public string[] Settings;
    }

    /// <summary>
    /// A settings bag read from "name=value" lines, as the server agent receives them in the
    /// settings header. Names are case-insensitive; a line without '=' is skipped.
    /// </summary>
    public class SettingsBag
    {
        private readonly StringDictionary settings = new StringDictionary();

        public SettingsBag()
        {
        }

        public SettingsBag(string[] settings)
        {
            if (settings == null)
                return;

            foreach (string pair in settings)
            {
                if (pair == null)
                    continue;

                int idx = pair.IndexOf('=');
                if (idx == -1)
                    continue;

                this.settings[pair.Substring(0, idx).Trim()] = pair.Substring(idx + 1);
            }
        }

        public StringDictionary Settings
        {
            get { return settings; }
        }

        /// <summary>The value of a setting, or null when it is not set.</summary>
        public string this[string name]
        {
            get { return settings[name]; }
            set { settings[name] = value; }
        }

        public bool ContainsKey(string name)
        {
            return settings.ContainsKey(name);
        }

        public bool GetBool(string name)
        {
            bool result;
            return bool.TryParse(settings[name], out result) && result;
        }

        public int GetInt(string name)
        {
            int result;
            return int.TryParse(settings[name], out result) ? result : 0;
        }

        /// <summary>The settings as "name=value" lines, the form the constructor reads.</summary>
        public string[] ToSettings()
        {
            var lines = new List<string>();
            foreach (string name in settings.Keys)
                lines.Add(name + "=" + settings[name]);
            return lines.ToArray();
        }
    }

    /// <summary>
    /// The settings of the provider a call is made for: which class serves it (kept under
    /// "Provider:" names) and the provider's own settings (kept under their plain names).
    /// </summary>
    public class ServiceProviderSettings : SettingsBag
    {
        public ServiceProviderSettings()
        {
        }

        public ServiceProviderSettings(string[] settings) : base(settings)
        {
        }

        public string ProviderName
        {
            get { return this["Provider:ProviderName"]; }
            set { this["Provider:ProviderName"] = value; }
        }

        public string ProviderType
        {
            get { return this["Provider:ProviderType"]; }
            set { this["Provider:ProviderType"] = value; }
        }

        public string ProviderCode
        {
            get { return this["Provider:ProviderCode"]; }
            set { this["Provider:ProviderCode"] = value; }
        }

        public int ProviderGroupID
        {
            get { return GetInt("Provider:ProviderGroupID"); }
            set { this["Provider:ProviderGroupID"] = value.ToString(); }
        }
    }

    /// <summary>
    /// The settings of the managed server a call runs on, its Active Directory ones among them,
    /// kept under "Server:" names beside the provider settings in the same header.
    /// </summary>
    public class RemoteServerSettings : SettingsBag
    {
        public RemoteServerSettings()
        {
        }

        public RemoteServerSettings(string[] settings) : base(settings)
        {
        }

        public int ServerId
        {
            get { return GetInt("Server:ServerId"); }
            set { this["Server:ServerId"] = value.ToString(); }
        }

        public bool ADEnabled
        {
            get { return GetBool("Server:ADEnabled"); }
            set { this["Server:ADEnabled"] = value.ToString(); }
        }

        public string ADRootDomain
        {
            get { return this["Server:ADRootDomain"]; }
            set { this["Server:ADRootDomain"] = value; }
        }

        public string ADDomainControllers
        {
            get { return this["Server:ADDomainControllers"]; }
            set { this["Server:ADDomainControllers"] = value; }
        }

        public string ADPrimaryDomainController
        {
            get { return this["Server:ADPrimaryDomainController"]; }
            set { this["Server:ADPrimaryDomainController"] = value; }
        }

        public bool ADSslEnabled
        {
            get { return GetBool("Server:ADSslEnabled"); }
            set { this["Server:ADSslEnabled"] = value.ToString(); }
        }

        /// <summary>Secure unless the header names another value.</summary>
        public AuthenticationTypes ADAuthenticationType
        {
            get
            {
                AuthenticationTypes result;
                return Enum.TryParse(this["Server:ADAuthenticationType"], true, out result) ? result : AuthenticationTypes.Secure;
            }
            set { this["Server:ADAuthenticationType"] = value.ToString(); }
        }

        public string ADUsername
        {
            get { return this["Server:ADUsername"]; }
            set { this["Server:ADUsername"] = value; }
        }

        public string ADPassword
        {
            get { return this["Server:ADPassword"]; }
            set { this["Server:ADPassword"] = value; }
        }
    }
}
