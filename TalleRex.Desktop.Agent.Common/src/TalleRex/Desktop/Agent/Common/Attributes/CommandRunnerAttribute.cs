/*
 * Tags a runner class with the command type it handles, stored in CommandType.
 */
using System;

namespace TalleRex.Desktop.Agent.Common.Attributes
{
    public class CommandRunnerAttribute : Attribute
    {
        public CommandRunnerAttribute(Type commandType)
        {
            CommandType = commandType;
        }

        public Type CommandType { get; set; }
    }
}
