using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.Base.Common.Runspace.Actions.Commands
{
    /// <summary>
    /// A fluent builder of one PowerShell Command whose output maps to TCommandObject; the command
    /// counterpart of IRunspaceScriptBuilder.
    /// </summary>
    public interface IRunspaceCommandBuilder<TCommandObject> : IRunspaceActionBuilder<IRunspaceCommandBuilder<TCommandObject>, Command, TCommandObject>
    {
    }
}
