/*
 * Holds one online session, created by New-CsOnlineSession, for the life of an instance. The
 * constructor opens a runspace from a shared initial session state, creates the session and
 * imports its commands, closing the runspace and throwing on the first error. The Execute methods
 * then run commands or scripts against that runspace. Dispose removes the session and closes the
 * runspace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;

namespace TalleRex.Providers.MicrosoftOnline
{
    public class SkypeRunspaceHelper: IDisposable
    {
        private readonly Runspace _runspace;
        private readonly PSObject _sfboSession;

        /// <summary>
        /// Guards the one-time creation of _session, which all instances share.
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// Static, so it is built once with the modules of the first caller; later calls keep those
        /// modules whatever importModules they pass.
        /// </summary>
        private static InitialSessionState _session;

        private Runspace OpenRunspace(string[] importModules)
        {
            lock (LockObject)
            {
                if (_session == null)
                {
                    _session = InitialSessionState.CreateDefault();
                    _session.ImportPSModule(importModules);
                }
            }

            // Each instance gets its own runspace from the shared state; only the state creation
            // is locked.
            var runspace = RunspaceFactory.CreateRunspace(_session);
            runspace.Open();

            return runspace;
        }

        public SkypeRunspaceHelper(string adminUserName, string adminPassword, string tenantDomain)
        {
            _runspace = OpenRunspace(new[] { "SkypeOnlineConnector" });


            var securedPassword = GetSecureString(adminPassword);
            var credential = new PSCredential(adminUserName, securedPassword);

            var command = new Command("New-CsOnlineSession");
            command.Parameters.Add("Credential", credential);
            command.Parameters.Add("OverrideAdminDomain", tenantDomain);

            var errors = new List<object>();
            // The first returned object is kept as the session used for the import and for later
            // removal.
            _sfboSession = ExecuteShellCommand(command, errors).FirstOrDefault();


            if (errors.Any())
            {
                _runspace.Close();
                throw new ApplicationException(errors[0].ToString());
            }


            command = new Command("Import-PSSession");
            command.Parameters.Add("Session", _sfboSession);

            // errors is still empty here because any earlier error already threw, so any entry now
            // comes from Import-PSSession.
            ExecuteShellCommand(command, errors);
            if (errors.Any())
            {
                _runspace.Close();
                throw new ApplicationException(errors[0].ToString());
            }
        }

        /// <summary>
        /// Copies the password character by character; a null password throws
        /// NullReferenceException.
        /// </summary>
        protected SecureString GetSecureString(String password)
        {
            var secured = new SecureString();
            foreach (var ch in password.ToCharArray())
            {
                secured.AppendChar(ch);
            }
            return secured;
        }

        /// <summary>
        /// Runs one command on the instance runspace and turns failures into entries in errorsList.
        /// An exception from Invoke adds its message and leaves the result empty, and each
        /// error-stream record is appended as text.
        /// </summary>
        public Collection<PSObject> ExecuteShellCommand(Command cmd, List<object> errorsList)
        {
            var pipelineObjects = new Collection<PSObject>();

            // Creates a new PowerShell object for each call and disposes it at the end, while the
            // runspace persists across calls.
            using (var powerShell = PowerShell.Create())
            {
                powerShell.Runspace = _runspace;

                powerShell.Commands.AddCommand(cmd);

                try
                {
                    pipelineObjects = powerShell.Invoke();
                }
                catch (Exception e)
                {
                    errorsList.Add(e.Message);
                }


                foreach (var errorPipelineObject in powerShell.Streams.Error.ReadAll())
                {
                    errorsList.Add(errorPipelineObject.ToString());
                }
            }

            return pipelineObjects;
        }

        /// <summary>
        /// Throws with only the first error's text; later errors are dropped.
        /// </summary>
        public Collection<PSObject> ExecuteShellCommandWithException(Command cmd)
        {
            var errors = new List<object>();
            var result =  ExecuteShellCommand(cmd, errors);

            if (errors.Any())
            {
                throw new ApplicationException(errors[0].ToString());
            }

            return result;
        }

        /// <summary>
        /// Handles errors the same way as ExecuteShellCommand, but runs script text through
        /// AddScript.
        /// </summary>
        public Collection<PSObject> ExecuteScript(string script, List<object> errorsList)
        {
            var pipelineObjects = new Collection<PSObject>();

            using (var powerShell = PowerShell.Create())
            {
                powerShell.Runspace = _runspace;

                powerShell.AddScript(script);

                try
                {
                    pipelineObjects = powerShell.Invoke();
                }
                catch (Exception e)
                {
                    errorsList.Add(e.Message);
                }


                foreach (var errorPipelineObject in powerShell.Streams.Error.ReadAll())
                {
                    errorsList.Add(errorPipelineObject.ToString());
                }
            }

            return pipelineObjects;
        }

        public Collection<PSObject> ExecuteScriptWithException(string script)
        {
            var errors = new List<object>();
            var result = ExecuteScript(script, errors);

            if (errors.Any())
            {
                throw new ApplicationException(errors[0].ToString());
            }

            return result;
        }

        /// <summary>
        /// Discards any errors, so failures show only as an empty or partial result.
        /// </summary>
        public Collection<PSObject> ExecuteShellCommand(Command cmd)
        {
            var errors = new List<object>();

            return ExecuteShellCommand(cmd, errors);
        }

        public void Dispose()
        {
            // The session is removed first because Remove-PSSession runs through the runspace,
            // which must still be open.
            var command = new Command("Remove-PSSession");
            command.Parameters.Add("Session", _sfboSession);

            var errors = new List<object>();

            ExecuteShellCommand(command, errors);

            // A failed session removal still closes the runspace before it throws.
            if (_runspace != null && _runspace.RunspaceStateInfo.State == RunspaceState.Opened)
            {
                _runspace.Close();
            }

            if (errors.Any())
            {
                throw new ApplicationException(errors[0].ToString());
            }
        }
    }
}
