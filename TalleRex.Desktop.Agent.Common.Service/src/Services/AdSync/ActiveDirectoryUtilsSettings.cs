using System.DirectoryServices;

namespace TalleRex.Desktop.Agent.Common.Service.Services.AdSync
{
    /// <summary>
    /// How ActiveDirectoryUtils binds to the directory: root domain, account and SSL/authentication
    /// options.
    /// </summary>
    public class ActiveDirectoryUtilsSettings
    {
        public bool ADEnabled { get; set; }
        public bool ADSslEnabled { get; set; }
        public AuthenticationTypes ADAuthenticationType { get; set; }
        public string ADRootDomain { get; set; }
        public string ADUsername { get; set; }
        public string ADPassword { get; set; }
    }
}
