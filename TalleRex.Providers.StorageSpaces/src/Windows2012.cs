using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.StorageSpaces
{
    /// <summary>
    /// Base of the storage spaces providers: runs the storage and cluster cmdlets in a PowerShell
    /// runspace, on the server named by the last SetRemoteServer call (through WinRM) or, when
    /// none is named, on this machine. The volume operations are the ones the Storage Spaces
    /// Direct providers (Windows2016 and later) implement; the folder, file, quota and share
    /// operations of IStorageSpace stand in Windows2012.FilesAndShares.cs.
    /// </summary>
    public abstract partial class Windows2012 : HostingServiceProviderBase
    {
        /// <summary>
        /// The server the commands run on; null or empty means this machine.
        /// </summary>
        public string RemoteServer { get; protected set; }

        #region Storage Spaces Direct

        public abstract void TestRemoteConnection(string remoteServer);

        public abstract bool TestPoolName(string remoteServer, string poolName);

        public abstract List<StoragePool> GetStoragePools(string remoteServer, string namePattern);

        public abstract List<StorageTier> GetStorageTiers();

        public abstract List<StorageTier> GetVolumeStorageTiers(string name);

        public abstract StorageTierSize GetStorageTierSize(string name);

        public abstract Volume[] GetVolume(string name = "*");

        public abstract void CreateVolume(string name, bool isCSV, string fileSystem, string storagePool, string size, string resiliencyOrTiers);

        public abstract VirtualDisk GetVirtualDisk(string name);

        public abstract void RemoveVirtualDisk(string name);

        public abstract void RenameVolume(string name, string newName);

        public abstract void ResizeStorageTiers(string name, long performanceSize, long capacitySize);

        public abstract void ResizeVirtualDisk(string name, long size);

        public abstract List<StoragePerformanceInfo> GetPerformanceInfo();

        public abstract bool IsFileServer(string remoteServer, string fileServer);

        public abstract List<ClusterResource> GetClusterResources(string resourceName = "*");

        public abstract void MoveResourceToFileServer(string resourceName, string fileServer);

        public abstract string GetClusterStoragePath();

        public abstract bool IsClusterSharedVolume(string volumeName);

        #endregion

        #region PowerShell

        /// <summary>
        /// Names the server for the commands that follow; null or empty leaves the current one.
        /// </summary>
        protected void SetRemoteServer(string remoteServer)
        {
            if (!string.IsNullOrEmpty(remoteServer))
            {
                RemoteServer = remoteServer;
            }
        }

        /// <summary>
        /// A runspace on RemoteServer, or on this machine when none is named.
        /// </summary>
        protected virtual Runspace OpenRunspace()
        {
            if (!string.IsNullOrEmpty(RemoteServer))
            {
                return OpenRemoteRunspace(RemoteServer);
            }

            var runspace = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault());
            runspace.Open();
            return runspace;
        }

        /// <summary>
        /// A WinRM (WS-Management over HTTP, port 5985) runspace on the server, as the server
        /// agent's account.
        /// </summary>
        protected virtual Runspace OpenRemoteRunspace(string remoteServer)
        {
            var connectionInfo = new WSManConnectionInfo(new Uri($"http://{remoteServer}:5985/wsman"));
            var runspace = RunspaceFactory.CreateRunspace(connectionInfo);
            runspace.Open();
            return runspace;
        }

        protected virtual void CloseRunspace(Runspace runspace)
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
        /// Runs the command in the runspace given, or in one of its own that it closes. Records
        /// of the error stream throw, joined in one message, unless skipErrors is set: a Get-*
        /// cmdlet that finds nothing writes such a record, and the caller then gets an empty
        /// result.
        /// </summary>
        protected virtual Collection<PSObject> ExecuteCommand(Command command, Runspace runspace = null, bool skipErrors = false)
        {
            var ownRunspace = runspace == null;
            var runs = ownRunspace ? OpenRunspace() : runspace;
            try
            {
                object[] errors;
                var result = ExecuteCommandReturnErrors(runs, command, out errors);
                if (errors.Any() && !skipErrors)
                {
                    throw new Exception($"{command.CommandText} error(s): " + string.Join("; ", errors));
                }

                return result;
            }
            finally
            {
                if (ownRunspace)
                {
                    CloseRunspace(runs);
                }
            }
        }

        /// <summary>
        /// Runs the command and hands back the error stream's ErrorRecords.
        /// </summary>
        protected virtual Collection<PSObject> ExecuteCommandReturnErrors(Runspace runspace, Command command, out object[] errors)
        {
            using (var powerShell = PowerShell.Create())
            {
                powerShell.Runspace = runspace;
                powerShell.Commands.AddCommand(command);
                var result = powerShell.Invoke();
                errors = powerShell.Streams.Error.ReadAll().Cast<object>().ToArray();
                return result;
            }
        }

        /// <summary>
        /// Runs the lines as one script, so variables set by a line are seen by the next; any
        /// error record throws.
        /// </summary>
        protected virtual Collection<PSObject> ExecuteScript(string[] scriptLines)
        {
            return ExecuteScript(string.Join(Environment.NewLine, scriptLines), new object[0]);
        }

        /// <summary>
        /// Runs the script with the arguments, in order, for its param() block, so no value is
        /// written into the script's text; any error record throws.
        /// </summary>
        protected virtual Collection<PSObject> ExecuteScript(string script, params object[] arguments)
        {
            var runspace = OpenRunspace();
            try
            {
                using (var powerShell = PowerShell.Create())
                {
                    powerShell.Runspace = runspace;
                    powerShell.AddScript(script);
                    foreach (var argument in arguments)
                    {
                        powerShell.AddArgument(argument);
                    }

                    var result = powerShell.Invoke();
                    var errors = powerShell.Streams.Error.ReadAll();
                    if (errors.Any())
                    {
                        throw new Exception("Script error(s): " + string.Join("; ", errors));
                    }

                    return result;
                }
            }
            finally
            {
                CloseRunspace(runspace);
            }
        }

        /// <summary>
        /// The letters D: to Z: that no volume of the server uses, in order.
        /// </summary>
        protected virtual List<string> GetFreeDriveLetters()
        {
            var used = ExecuteCommand(new Command("Get-Volume"), null, true)
                .Select(v => GetPSObjectProperty(v, "DriveLetter")?.ToString())
                .Where(l => !string.IsNullOrEmpty(l))
                .Select(l => char.ToUpperInvariant(l[0]))
                .ToList();

            return Enumerable.Range('D', 'Z' - 'D' + 1)
                .Select(c => (char)c)
                .Where(c => !used.Contains(c))
                .Select(c => c + ":")
                .ToList();
        }

        /// <summary>
        /// The share, or null when the server has none of that name.
        /// </summary>
        protected PSObject GetSmbShare(string name, Runspace runspace)
        {
            var command = new Command("Get-SmbShare");
            command.Parameters.Add("Name", name);
            return ExecuteCommand(command, runspace, true).FirstOrDefault();
        }

        protected virtual bool DirectoryExists(string path)
        {
            return PathExists(path, "Container");
        }

        /// <summary>
        /// The member's value; null for a null object or a missing member.
        /// </summary>
        protected object GetPSObjectProperty(PSObject obj, string name)
        {
            return obj?.Members[name]?.Value;
        }

        #endregion
    }
}
