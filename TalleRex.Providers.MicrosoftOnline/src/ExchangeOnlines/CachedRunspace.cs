/*
 * Pairs an open runspace with the remote Exchange Online session object created inside it.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public class CachedRunspace
    {
        public Runspace Runspace { get; set; }
        public PSObject ExchangeOnlineSession { get; set; }
    }
}
