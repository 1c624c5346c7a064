/*
 * Writes a message sent in a WriteLogCommand to the agent's own log. The command's Source picks
 * the logger and its Type picks the level.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;
using NLog;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    /// <summary>
    ///  Provides a command runner that handles write log commands.
    /// </summary>
    [CommandRunner(typeof(WriteLogCommand))]
    public class WriteLogCommandRunner : CommandRunnerBase, ICommandRunner
    {
        /// <summary>
        /// Executes the given command.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        public void Execute(object command)
        {
            var typedCommand = (WriteLogCommand)command;

            // The logger comes from Log.For with the command's Source, not from this runner's own
            // Log.
            var logger = TalleRex.Desktop.Agent.Common.Log.For(typedCommand.Source);
            // A Type outside the five listed values matches no case, so the message is dropped
            // without a log entry or an error.
            switch (typedCommand.Type)
            {
                case WriteLogCommandLogType.Debug:
                    logger.Debug(typedCommand.Message);
                    break;
                case WriteLogCommandLogType.Info:
                    logger.Info(typedCommand.Message);
                    break;
                case WriteLogCommandLogType.Error:
                    logger.Error(typedCommand.Message);
                    break;
                case WriteLogCommandLogType.Fatal:
                    logger.Fatal(typedCommand.Message);
                    break;
                case WriteLogCommandLogType.Warn:
                    logger.Warn(typedCommand.Message);
                    break;
            }
        }

        public bool IsLongRunning => false;
    }
}
