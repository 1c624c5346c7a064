using System;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    /// <summary>
    /// Provides an interface to run commands.
    /// </summary>
    public interface ICommandRunner
    {
        /// <summary>
        /// Gets a value indicating whether this command runner represents a long-running operation.
        /// </summary>
        bool IsLongRunning { get; }

        /// <summary>
        /// Gets a value indicating whether the result of any operation, on failure, 
        /// should be sent back to the server as an error message.
        /// Long running processes should typically return as they have their own means of error/success reporting.
        /// </summary>
        bool ReturnMessageBackOnError { get; }

        /// <summary>
        /// Executes a command with the received parameters.
        /// </summary>
        /// <param name="command">The command to be executed.</param>
        void Execute(object command);

        /// <summary>
        /// Event handler for completion of the command.
        /// Only to be used by long-running commands.
        /// </summary>
        event EventHandler Completed;
    }
}
