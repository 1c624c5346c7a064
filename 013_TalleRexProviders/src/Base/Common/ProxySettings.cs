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
    }
}
