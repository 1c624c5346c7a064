/*
 * Resolves one value to an ExchangeOnlineAccount. The value's text becomes the identity of a
 * Get-Recipient command, which runs through the injected executor.
 */
using System.Linq;
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers
{
    public class ExchangeOnlineAccountIncluder : RunspacePropertyIncluderBase
    {
        private readonly IRunspaceExecutor _executor;

        public ExchangeOnlineAccountIncluder(IRunspaceExecutor executor)
        {
            this._executor = executor;
        }

        protected override object GetSingle(object value)
        {
            var command = new EoRunspaceCommand("Get-Recipient").AddIdentity(value.ToString());
            // If Get-Recipient finds no match, FirstOrDefault yields null. If it finds several,
            // only the first is kept.
            return this._executor.Execute<ExchangeOnlineAccount>(command).FirstOrDefault();
        }
    }
}
