/*
 * Resolves one value to an ExchangeOnlineRetentionPolicyTag. The value's text becomes the identity
 * of a Get-RetentionPolicyTag command, which runs through the injected executor.
 */
using System.Linq;
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers
{
    public class TagsIncluder : RunspacePropertyIncluderBase
    {
        private readonly IRunspaceExecutor _executor;

        public TagsIncluder(IRunspaceExecutor executor)
        {
            this._executor = executor;
        }

        protected override object GetSingle(object value)
        {
            var command = new EoRunspaceCommand("Get-RetentionPolicyTag").AddIdentity(value.ToString());

            // Returns null when no tag matches the identity, and only the first result when
            // several do.
            return this._executor.Execute<ExchangeOnlineRetentionPolicyTag>(command).FirstOrDefault();
        }
    }
}
