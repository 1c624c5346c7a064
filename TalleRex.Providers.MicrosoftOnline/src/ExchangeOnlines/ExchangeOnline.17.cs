using System.Management.Automation.Runspaces;
using System.Security;
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.Common.Runspace.Actions;
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
    }
}
