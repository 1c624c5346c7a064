using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;

namespace TalleRex.Providers.MicrosoftOnline
{
    /// <summary>
    /// Base of the local Windows PowerShell helpers (O365RunspaceHelper, AipRunspaceHelper,
    /// AzureRunspaceHelper): opens a runspace with the given modules imported and runs commands
    /// and script lines in it, handing back the error stream's records.
    /// </summary>
    public class RunspaceHelper
    {
        /// <summary>
        /// Opens a local runspace from the default session state with the modules imported. A
        /// module that is not installed makes Open throw.
        /// </summary>
        public Runspace OpenRunspace(string[] importModules)
        {
            var session = InitialSessionState.CreateDefault();
            if (importModules != null && importModules.Length > 0)
            {
                session.ImportPSModule(importModules);
            }

            var runspace = RunspaceFactory.CreateRunspace(session);
            runspace.Open();

            return runspace;
        }

        /// <summary>
        /// Accepts null, as callers close in finally blocks before the runspace may exist.
        /// </summary>
        public void CloseRunspace(Runspace runspace)
        {
            if (runspace == null)
            {
                return;
            }

            if (runspace.RunspaceStateInfo.State == RunspaceState.Opened)
            {
                runspace.Close();
            }

            runspace.Dispose();
        }

        public Collection<PSObject> ExecuteShellCommand(Runspace runspace, Command cmd, out object[] errors)
        {
            return ExecuteShellCommand(runspace, cmd, false, out errors);
        }

        /// <summary>
        /// Runs one command. The error stream's records come back in errors; an exception from
        /// Invoke reaches the caller. These helpers talk to cloud services, which have no domain
        /// controller to pin, so useDomainController changes nothing.
        /// </summary>
        public Collection<PSObject> ExecuteShellCommand(Runspace runspace, Command cmd, bool useDomainController, out object[] errors)
        {
            using (var powerShell = PowerShell.Create())
            {
                powerShell.Runspace = runspace;
                powerShell.Commands.AddCommand(cmd);

                var result = powerShell.Invoke();
                errors = ReadErrors(powerShell);

                return result;
            }
        }

        /// <summary>
        /// Runs the script lines one after another in the same runspace, so a variable set by one
        /// line is seen by the next. The outputs of all lines come back in order, and the errors
        /// of all lines together.
        /// </summary>
        public Collection<PSObject> ExecuteLocalScript(Runspace runspace, List<string> scripts, out object[] errors)
        {
            var result = new Collection<PSObject>();
            var errorList = new List<object>();

            foreach (var script in scripts)
            {
                using (var powerShell = PowerShell.Create())
                {
                    powerShell.Runspace = runspace;
                    powerShell.AddScript(script);

                    foreach (var item in powerShell.Invoke())
                    {
                        result.Add(item);
                    }

                    errorList.AddRange(ReadErrors(powerShell));
                }
            }

            errors = errorList.ToArray();

            return result;
        }

        public object GetPSObjectProperty(PSObject obj, string name)
        {
            return obj.Members[name].Value;
        }

        protected SecureString GetSecureString(string password)
        {
            var secured = new SecureString();
            foreach (var ch in password.ToCharArray())
            {
                secured.AppendChar(ch);
            }
            return secured;
        }

        private static object[] ReadErrors(PowerShell powerShell)
        {
            var errors = new List<object>();
            foreach (var error in powerShell.Streams.Error.ReadAll())
            {
                errors.Add(error);
            }
            return errors.ToArray();
        }
    }
}
