using System.Net;

namespace TalleRex.Providers.Base.Common
{
    /// <summary>
    /// The outgoing proxy of the enterprise server (esSystem/GetProxySettings, SetProxySettings),
    /// set on the portal's first-setup wizard.
    /// </summary>
    public class ProxySettings
    {
        public bool Enabled { get; set; }
        public string Address { get; set; }
        public bool UseCredentials { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>The proxy at Address (with the credentials when UseCredentials is set); null when disabled or unset.</summary>
        public IWebProxy GetWebProxy()
        {
            if (!Enabled || string.IsNullOrWhiteSpace(Address))
                return null;
            var proxy = new WebProxy(Address);
            if (UseCredentials)
                proxy.Credentials = new NetworkCredential(UserName, Password);
            return proxy;
        }

        /// <summary>Set by the settings screen when the password was left blank: keep the stored one (SystemController.SetProxySettings).</summary>
        public bool UseExistingPassword { get; set; }
    }
}
