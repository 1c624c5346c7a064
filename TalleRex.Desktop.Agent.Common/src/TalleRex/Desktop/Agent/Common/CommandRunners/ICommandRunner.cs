/*
 * Contract each command runner implements: it receives the command object and its numeric id.
 */
namespace TalleRex.Desktop.Agent.Common.CommandRunners
{
    public interface ICommandRunner
    {
        void Execute(object command, int commandId);
    }
}
