// The PowerShell session through which the Hyper-V and SCVMM providers run
// their cmdlets (HyperV2012R2 and its subclasses, ScvmmCommandsExecutor).
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.Virtualization.HyperV
{
    /// <summary>
    /// One PowerShell session, opened at the first command and closed on Dispose. A manager for another computer
    /// reaches it in one of two ways: when it loads modules, the session itself runs there (WinRM, port 5985), where
    /// the modules are installed; otherwise the session is local and each command is given that computer's name in
    /// its ComputerName parameter, as the Hyper-V cmdlets take it.
    /// </summary>
    public class PowerShellManager : IDisposable
    {
        private readonly PSCredential _credential;
        private readonly string[] _modules;
        private Runspace _runspace;

        public PowerShellManager() : this(null, null, null)
        {
        }

        /// <param name="credential">The account of a remote session; null runs it as the server agent's account.</param>
        /// <param name="computerName">The computer the commands are for; null, empty or this machine's name means this machine.</param>
        /// <param name="modules">Modules imported when the session opens.</param>
        public PowerShellManager(PSCredential credential, string computerName, string[] modules)
        {
            _credential = credential;
            _modules = modules ?? new string[0];
            ComputerName = IsThisMachine(computerName) ? null : computerName;
        }

        /// <summary>The other computer the commands are for; null for this machine.</summary>
        public string ComputerName { get; }

        /// <summary>True when the session runs on ComputerName itself.</summary>
        public bool IsRemoteSession => ComputerName != null && _modules.Length > 0;

        public Collection<PSObject> Execute(Command cmd)
        {
            return Execute(cmd, true);
        }

        public Collection<PSObject> Execute(Command cmd, bool addComputerNameParameter)
        {
            return Execute(cmd, addComputerNameParameter, false);
        }

        /// <summary>
        /// Runs one command. The ComputerName parameter is added when asked for and the session is a local one for
        /// another computer. Error records throw, joined in one message, when withExceptions is set; otherwise they
        /// are logged and the objects the command did return are handed back (a Get- cmdlet that finds nothing
        /// writes such a record).
        /// </summary>
        public Collection<PSObject> Execute(Command cmd, bool addComputerNameParameter, bool withExceptions)
        {
            if (addComputerNameParameter && ComputerName != null && !IsRemoteSession && !cmd.IsScript
                && !cmd.Parameters.Any(p => p.Name == "ComputerName"))
                cmd.Parameters.Add("ComputerName", ComputerName);

            HyperVLog.LogInfo("Run {0}", cmd.CommandText);
            object[] errors;
            var result = Invoke(cmd, out errors);
            if (errors.Length > 0)
            {
                var message = cmd.CommandText + " error(s): " + string.Join("; ", errors);
                if (withExceptions)
                    throw new Exception(message);
                HyperVLog.LogError(message);
            }
            return result;
        }

        /// <summary>Runs the command in the session and hands back its error records.</summary>
        protected virtual Collection<PSObject> Invoke(Command cmd, out object[] errors)
        {
            using (var ps = PowerShell.Create())
            {
                ps.Runspace = Runspace;
                ps.Commands.AddCommand(cmd);
                var result = ps.Invoke();
                errors = ps.Streams.Error.ReadAll().Cast<object>().ToArray();
                return result;
            }
        }

        private Runspace Runspace
        {
            get
            {
                if (_runspace != null)
                    return _runspace;

                if (IsRemoteSession)
                {
                    var info = new WSManConnectionInfo(new Uri("http://" + ComputerName + ":5985/wsman"),
                        "http://schemas.microsoft.com/powershell/Microsoft.PowerShell", _credential);
                    _runspace = RunspaceFactory.CreateRunspace(info);
                    _runspace.Open();
                    foreach (var module in _modules)
                    {
                        using (var ps = PowerShell.Create())
                        {
                            ps.Runspace = _runspace;
                            ps.AddCommand("Import-Module").AddParameter("Name", module).Invoke();
                        }
                    }
                }
                else
                {
                    var state = InitialSessionState.CreateDefault();
                    if (_modules.Length > 0)
                        state.ImportPSModule(_modules);
                    _runspace = RunspaceFactory.CreateRunspace(state);
                    _runspace.Open();
                }
                return _runspace;
            }
        }

        private static bool IsThisMachine(string computerName)
        {
            return string.IsNullOrEmpty(computerName)
                || string.Equals(computerName, "localhost", StringComparison.OrdinalIgnoreCase)
                || computerName == "."
                || string.Equals(computerName, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        public void Dispose()
        {
            if (_runspace == null)
                return;
            if (_runspace.RunspaceStateInfo.State == RunspaceState.Opened)
                _runspace.Close();
            _runspace.Dispose();
            _runspace = null;
        }
    }

    /// <summary>The Hyper-V providers' log lines, written to the server agent's log.</summary>
    public static class HyperVLog
    {
        private const string Prefix = "[HyperV] ";

        public static void LogInfo(string format, params object[] args)
        {
            TalleRex.Core.Log.WriteInfo(Prefix + format, args);
        }

        public static void LogWarning(string message)
        {
            TalleRex.Core.Log.WriteWarning(Prefix + "{0}", message);
        }

        public static void LogError(string message)
        {
            TalleRex.Core.Log.WriteError(Prefix + "{0}", message);
        }
    }
}
