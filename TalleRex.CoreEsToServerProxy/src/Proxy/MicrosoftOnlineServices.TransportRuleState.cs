/*
 * Enables or disables an Exchange Online transport rule. Each method posts the credentials and the
 * rule identity to a remote endpoint, blocks the caller until the reply arrives, and converts the
 * string payload to a bool.
 */
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Core.Common.Extensions;
using System;
using TalleRex.CoreEsToServerProxy.Proxy.Base;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        #region TransportRules

        public bool EnableTransportRule(ExchangeOnlineCredentials credentials, string identity)
        {
            var returnValue = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.EnableTransportRule, new
            {
                credentials,
                identity
            }));

            // A failed call becomes a plain Exception that carries the service's error text, so no
            // bool is returned.
            if (!returnValue.IsSuccess) throw new Exception(returnValue.Error);

            return returnValue.Data.ToBool();
        }

        public bool DisableTransportRule(ExchangeOnlineCredentials credentials, string identity)
        {
            var returnValue = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.DisableTransportRule, new
            {
                credentials,
                identity
            }));

            if (!returnValue.IsSuccess) throw new Exception(returnValue.Error);

            return returnValue.Data.ToBool();
        }

        #endregion
    }
}
