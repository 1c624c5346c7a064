using System;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners {
    /// <summary>
    /// Marks a runner class with the command type it handles, so one runner maps to each command
    /// type.
    /// </summary>
    public class CommandRunnerAttribute : Attribute {
        public CommandRunnerAttribute(Type commandType) {
            CommandType = commandType;
        }

        public Type CommandType { get; set; }
    }
}
