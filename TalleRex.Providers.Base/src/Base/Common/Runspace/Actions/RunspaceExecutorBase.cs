/*
 * Runs action builders against a runspace, and subclasses supply the real execution of a Command
 * or of script text. The untyped Execute picks the path by which generic builder interface the
 * builder implements. The typed Execute runs the builder, maps each returned PSObject onto TOut
 * through ConvertTo, then overwrites the properties registered with IncludeProperty using their
 * includers.
 */
using TalleRex.Providers.Base.Common.Runspace;
using TalleRex.Providers.Base.Common.Runspace.Actions.Commands;
using TalleRex.Providers.Base.Common.Runspace.Actions.Scripts;
using TalleRex.Providers.Base.ResultObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.Base.Common.Runspace.Actions
{
    public abstract class RunspaceExecutorBase: IRunspaceExecutor
    {
		protected readonly PsObjectReflector _reflector;

        public RunspaceExecutorBase()
        {
            _reflector = new PsObjectReflector();
        }

        public abstract IEnumerable<PSObject> Execute(Command command, ResultObject result = null);
        public abstract IEnumerable<PSObject> Execute(string command, ResultObject result = null);

        public IEnumerable<PSObject> Execute(IRunspaceActionBuilder command, ResultObject result = null)
        {
            var commandInterfaces = command.GetType().GetInterfaces();

            // Command builders are checked first, so a builder implementing both interfaces runs
            // as a Command; `as` gives null if the result has another type.
            if (commandInterfaces.Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IRunspaceCommandBuilder<>)))
                return Execute(command.GetResultCommand() as Command, result);

            if (commandInterfaces.Any(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IRunspaceScriptBuilder<>)))
                return Execute(command.GetResultCommand() as string, result);

            throw new NotImplementedException($"command of type {command.GetType()} is not supported");
        }

        public virtual IEnumerable<TOut> Execute<TOut>(IRunspaceActionBuilder command) where TOut : new()
        {
            // No ResultObject is passed on this path.
            var psObjects = Execute(command);
            var result = new List<TOut>();

            foreach (var psObject in psObjects)
            {
                var item = psObject.ConvertTo<TOut>();
                foreach (var property in command.GetPropertiesToExpand())
                {
                    var value = _reflector.GetPsObjectProperty(psObject, property.PropertyNameToExpand);
                    // A null value leaves whatever ConvertTo already set on that property.
                    if (value != null)
                    {
                        // RealPropertyName is the CLR name, so the lookup is on TOut while the
                        // read above used the PowerShell-side name.
                        var propertyInfo = typeof(TOut).GetProperty(property.RealPropertyName);
                        var propertyValue = property.Includer.Get(value, propertyInfo.PropertyType);

                        _reflector.SetValue(propertyInfo, item, propertyValue);
                    }
                }

                result.Add(item);
            }

            return result;
        }
    }
}
