/*
 * Runs Exchange Online shell commands under one set of credentials by handing each command, given
 * as text or as a Command object, to the shared EoRunspacePool instance. The credentials are fixed
 * at construction and passed along with every call, so the pool decides which runspace serves
 * them.
 */
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Remoting;
using System.Management.Automation.Runspaces;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.Common.Runspace.Actions;
using TalleRex.Providers.Base.Common.Runspace.Actions.Includers;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers.Includers;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines.RunspacesHelpers
{
    public class EoRunspaceExecutor : RunspaceExecutorBase
    {
        private readonly ExchangeOnlineCredentials _credentials;

        public EoRunspaceExecutor(ExchangeOnlineCredentials credentials)
        {
            this._credentials = credentials;
        }

        /// <summary>
        /// Without a ResultObject the pool's WithCatchErrors method runs the command. When a caller
        /// supplies one, it is passed with the command to ExecuteShellCommands instead.
        /// </summary>
        public override IEnumerable<PSObject> Execute(string command, ResultObject result = null)
        {
            if (result == null)
            {
                return EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(this._credentials, command);
            }
            return EoRunspacePool.Instance.ExecuteShellCommands(this._credentials, command, result);
        }

        /// <summary>
        /// Uses the same routing as the string overload, for a prebuilt Command.
        /// </summary>
        public override IEnumerable<PSObject> Execute(Command command, ResultObject result = null)
        {
            if (result == null)
            {
                return EoRunspacePool.Instance.ExecuteShellCommandsWithCatchErrors(this._credentials, command);
            }
            return EoRunspacePool.Instance.ExecuteShellCommands(this._credentials, command, result);
        }
    }
}
