using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using TalleRex.Providers.RemoteDesktopServices;

namespace TalleRex.Providers.MicrosoftOnline
{
    /// <summary>
    /// Base of the local Windows PowerShell helpers (O365RunspaceHelper, AipRunspaceHelper,
    /// AzureRunspaceHelper): opens a runspace with the given modules imported and runs commands
    /// and script lines in it (through RdsRunspaceExtensions), handing back the error stream's records.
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
            runspace.CloseRunspace();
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
            return runspace.ExecuteShellCommand(cmd, false, null, out errors);
        }

        /// <summary>
        /// Runs the script lines one after another in the same runspace, so a variable set by one
        /// line is seen by the next. The outputs of all lines come back in order, and the errors
        /// of all lines together.
        /// </summary>
        public Collection<PSObject> ExecuteLocalScript(Runspace runspace, List<string> scripts, out object[] errors)
        {
            return runspace.ExecuteShellCommand(scripts, out errors);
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
    }
}
