using System.Management.Automation.Runspaces;
using System.Security;
using TalleRex.Providers.Common;
using TalleRex.Providers.Common.Credentials;
using TalleRex.Providers.Common.Runspace.Actions;
using TalleRex.Providers.Common.Runspace.Actions.Includers;
using TalleRex.Providers.Common.Runspace.Commands;
using TalleRex.Providers.Exchange.Services.Databases;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
    }
}
