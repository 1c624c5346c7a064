using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.RemoteDesktopServices
{
    /// <summary>
    /// Local Windows PowerShell runspaces as the Exchange Online runspace pool (EoRunspacePool)
    /// uses them: open one, run script lines or a command in it, close it.
    /// </summary>
    public static class RdsRunspaceExtensions
    {
        public static Runspace OpenRunspace()
        {
            var runspace = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault());
            runspace.Open();
            return runspace;
        }

        public static void CloseRunspace(this Runspace runspace)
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

        /// <summary>
        /// Runs the lines one after another in this runspace, so a variable set by one line is seen
        /// by the next; the outputs of all lines come back in order. An exception from a line
        /// reaches the caller.
        /// </summary>
        public static Collection<PSObject> ExecuteShellCommand(this Runspace runspace, List<string> scripts, out object[] errors)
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
                    errorList.AddRange(powerShell.Streams.Error.ReadAll());
                }
            }
            errors = errorList.ToArray();
            return result;
        }

        /// <summary>
        /// Runs the command; the error stream is dropped.
        /// </summary>
        public static Collection<PSObject> ExecuteShellCommand(this Runspace runspace, Command command)
        {
            return runspace.ExecuteShellCommand(command, false, string.Empty, out _);
        }

        /// <summary>
        /// Runs the command. With useDomainController the command is pinned to domainController
        /// through its DomainController parameter, as the Exchange cmdlets take it.
        /// </summary>
        public static Collection<PSObject> ExecuteShellCommand(this Runspace runspace, Command command, bool useDomainController, string domainController, out object[] errors)
        {
            if (useDomainController && !string.IsNullOrEmpty(domainController))
            {
                command.Parameters.Add("DomainController", domainController);
            }
            using (var powerShell = PowerShell.Create())
            {
                powerShell.Runspace = runspace;
                powerShell.Commands.AddCommand(command);
                var result = powerShell.Invoke();
                var errorList = new List<object>();
                errorList.AddRange(powerShell.Streams.Error.ReadAll());
                errors = errorList.ToArray();
                return result;
            }
        }
    }
}
