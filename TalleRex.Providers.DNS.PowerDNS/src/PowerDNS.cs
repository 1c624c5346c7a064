using TalleRex.Core;

namespace TalleRex.Providers.DNS
{
    /// <summary>
    /// Base of the PowerDNS providers: the shell that runs PowerDNS's programs on the server (the
    /// local one unless another is handed in).
    /// </summary>
    public abstract class PowerDNS : HostingServiceProviderBase
    {
        public IOSShell Shell { get; set; } = TalleRex.Core.Shell.Default;
    }
}
