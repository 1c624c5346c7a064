/*
 * Hosts one PowerShell runspace. OpenRunspace builds a default session state with the requested
 * modules, opens a runspace on it and returns the wrapper for chaining. ExecuteShellCommand turns
 * a CommandWrapper into a Command, runs it in a fresh pipeline, and returns the output along with
 * any non-terminating error records. OpenRunspace must run before any command, because the
 * runspace field starts null. Dispose closes and releases the current runspace. Deriving from
 * MarshalByRefObject lets callers in another AppDomain use the wrapper by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.Base.Automation
{
    public class RunspaceWrapper : MarshalByRefObject, IDisposable
    {
        private Runspace _runspace;

        private InitialSessionState _session;

        public void Dispose()
        {
            DisposeRunspace();
        }

        /// <summary>
        /// Same as the three-argument overload, but the collected error records are discarded.
        /// </summary>
        public Collection<PSObject> ExecuteShellCommand(CommandWrapper cmd, bool useDomainControlle)
        {
            return ExecuteShellCommand(cmd, useDomainControlle, out _);
        }

        public Collection<PSObject> ExecuteShellCommand(CommandWrapper cmd, bool useDomainController, out object[] errors)
        {
            var errorList = new List<object>();
            Collection<PSObject> resultCommand = null;

            // A new pipeline is created and disposed on every call; this throws if OpenRunspace
            // has not run, because _runspace is still null.
            using (Pipeline pipeline = _runspace.CreatePipeline())
            {
                pipeline.Commands.Add(GetCommandByWraper(cmd));
                // Invoke throws on a terminating error, so the errors array is never produced in
                // that case; non-terminating errors are collected in pipeline.Error instead.
                resultCommand = pipeline.Invoke();

                if (pipeline.Error != null && pipeline.Error.Count > 0)
                {
                    // NonBlockingRead returns the records already buffered without waiting for
                    // more.
                    foreach (var item in pipeline.Error.NonBlockingRead())
                    {
                        errorList.Add(item);
                    }
                }
            }

            errors = errorList.ToArray();

            return resultCommand;
        }

        /// <summary>
        /// Example: Parameters {Identity: "x", Force: EmptyParameterArg} gives Identity with value
        /// "x" and Force as a bare switch. A null value is added as a named parameter whose value
        /// is null.
        /// </summary>
        private static Command GetCommandByWraper(CommandWrapper cmd)
        {
            var command = new Command(cmd.Text, cmd.IsScript);

            foreach (var item in cmd.Parameters)
            {
                if (item.Value != null && item.Value.Equals(CommandWrapper.EmptyParameterArg))
                {
                    command.Parameters.Add(item.Key);
                }
                else
                {
                    command.Parameters.Add(item.Key, item.Value);
                }
            }

            return command;
        }

        /// <summary>
        /// Close is called only when the runspace is Opened; Dispose runs whenever the field is
        /// non-null.
        /// </summary>
        private void DisposeRunspace()
        {
            if (_runspace != null && _runspace.RunspaceStateInfo.State == RunspaceState.Opened)
            {
                _runspace.Close();
            }

            _runspace?.Dispose();
        }

        /// <summary>
        /// Open runspace and load powershell modules to it
        /// </summary>
        public RunspaceWrapper OpenRunspace(params string[] importModules)
        {
            // The session state is built only on the first call, so modules named on later calls
            // are ignored and every reopened runspace gets the first call's modules.
            if (_session == null)
            {
                _session = InitialSessionState.CreateDefault();

                _session.ImportPSModule(importModules);
            }

            // Reopening replaces the current runspace, closing and disposing the old one first.
            if (_runspace != null)
            {
                DisposeRunspace();
            }

            _runspace = RunspaceFactory.CreateRunspace(_session);
            _runspace.Open();

            //Disable exchange warning messages about confirm parameter (must be used -Confirm=True or -Confirm=False at any lines).  i.e. 'Get-Command -ExcludeModule tmp*'
            _runspace.SessionStateProxy.SetVariable("ConfirmPreference", "none");

            return this;
        }
    }
}
