/*
 * Fluent builder that collects parameters on one PowerShell Command object created from the
 * command name. Each Add method changes that object and returns the builder. GetResultCommand
 * returns the same instance, so later Add calls still affect it.
 */
using System;
using System.Linq.Expressions;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.Base.Common.Runspace.Actions.Commands
{
    public abstract class RunspaceCommandBuilder<T> : RunspaceActionBuilderBase<IRunspaceCommandBuilder<T>, Command, T>, IRunspaceCommandBuilder<T>
    {
        protected Command _command;

        public RunspaceCommandBuilder(string command)
        {
            _command = new Command(command);
        }

        public override IRunspaceCommandBuilder<T> AddConfirm()
        {
            // Confirm is passed as a false SwitchParameter, the object form of -Confirm:$false.
            _command.Parameters.Add("Confirm", new SwitchParameter(false));

            return this;
        }

        public override IRunspaceCommandBuilder<T> AddForce()
        {
            _command.Parameters.Add("Force");

            return this;
        }

        public override IRunspaceCommandBuilder<T> AddMakeDefault()
        {
            _command.Parameters.Add("-MakeDefault");

            return this;
        }

        /// <summary>
        /// Unlike the script builder, no duplicate check is made, and the value is added as an
        /// object rather than as text.
        /// </summary>
        public override IRunspaceCommandBuilder<T> AddParameter(string name, object value)
        {
            name = name.Trim();

            _command.Parameters.Add(name, value);

            return this;
        }

        public override Command GetResultCommand()
        {
            return _command;
        }
    }
}
