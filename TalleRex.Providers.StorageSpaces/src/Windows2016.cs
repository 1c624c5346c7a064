/*
 * Manages Storage Spaces and failover-cluster storage on a Windows server. It builds PowerShell
 * commands such as Get-StoragePool, New-Volume and Set-StorageTier, runs them through runspace and
 * execute helpers from the base class, and converts the returned objects into typed lists.
 * GetStoragePools and GetClusterGroups first store the target server with SetRemoteServer before
 * they query. Tiered volumes follow one naming rule: a volume named X has the tiers X-Performance
 * and X-Capacity, and the tier lookup, rename and resize methods each rebuild those names from the
 * volume name. CreateVolume and GetClusterStoragePath open their own runspace and close it in a
 * finally block.
 */
using TalleRex.Core;
using TalleRex.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace TalleRex.Providers.StorageSpaces
{
    public class Windows2016 : Windows2012
    {
        /// <summary>
        /// These are suffixes joined as "{name}-{tier}" to form a tiered volume's tier names; for
        /// example, volume "Data" has the tiers "Data-Performance" and "Data-Capacity".
        /// </summary>
        public const string PERFORMANCE_TIER = "Performance";
        public const string CAPACITY_TIER = "Capacity";

        /// <summary>
        /// Reports the provider as present without checking anything on the server.
        /// </summary>
        public override bool IsInstalled()
        {
            return true;
        }

        /// <summary>
        /// The whole test is opening a remote runspace and closing it again; any failure is logged
        /// as a warning and then rethrown, so the caller still sees it.
        /// </summary>
        public override void TestRemoteConnection(string remoteServer)
        {
            try
            {
                var runspace = OpenRemoteRunspace(remoteServer);
                CloseRunspace(runspace);
            }
            catch (Exception ex)
            {
                Log.WriteWarning($"TestRemoteConnection error for '{remoteServer}'. Please skip it you don't use Storage Space Direct.", ex);
                throw;
            }
        }

        /// <summary>
        /// A pool name counts as valid when Get-StoragePool filtered by that name returns at least
        /// one pool; errors are logged and rethrown rather than turned into false.
        /// </summary>
        public override bool TestPoolName(string remoteServer, string poolName)
        {
            try
            {
                return GetStoragePools(remoteServer, poolName).Any();
            }
            catch (Exception ex)
            {
                Log.WriteWarning($"TestRemoteConnection error for '{remoteServer}'. Please skip it you don't use Storage Space Direct.", ex);
                throw;
            }
        }

        public override List<StoragePool> GetStoragePools(string remoteServer, string namePattern)
        {
            try
            { 
                SetRemoteServer(remoteServer);
                var command = new Command("Get-StoragePool");
                // A null or empty pattern adds no FriendlyName filter, so every pool is returned.
                if (!string.IsNullOrEmpty(namePattern))
                {
                    command.Parameters.Add("FriendlyName", namePattern);
                }

                return ExecuteCommand(command, null, true).ConvertToList<StoragePool>();
            }
            catch (Exception ex)
            {
                Log.WriteWarning($"GetStoragePoolNames error. Please skip it you don't use Storage Space Direct.", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns every storage tier unfiltered; RenameVolume searches this list by friendly name.
        /// </summary>
        public override List<StorageTier> GetStorageTiers()
        {
            var command = new Command("Get-StorageTier");
            return ExecuteCommand(command).ConvertToList<StorageTier>();
        }

        /// <summary>
        /// Finds the two tiers of a tiered volume from their derived names and throws unless
        /// exactly one of each is found.
        /// </summary>
        public override List<StorageTier> GetVolumeStorageTiers(string name)
        {
            var command = new Command("Get-StorageTier");
            command.Parameters.Add("FriendlyName", $"{name}-{PERFORMANCE_TIER}");
            var existingStorageTiers = ExecuteCommand(command).ConvertToList<StorageTier>();
            // Exactly one performance tier must match; zero matches or several throw before the
            // capacity lookup runs.
            if(existingStorageTiers.Count != 1)
            {
                throw new Exception($"Can't find {name}-{PERFORMANCE_TIER} tier. Result count {existingStorageTiers.Count}.");
            }
            
            command = new Command("Get-StorageTier");
            command.Parameters.Add("FriendlyName", $"{name}-{CAPACITY_TIER}");
            // Capacity results are appended to the same list, so a count of 2 means exactly one
            // capacity tier was found; the returned list holds the performance tier first and the
            // capacity tier second.
            existingStorageTiers.AddRange(ExecuteCommand(command).ConvertToList<StorageTier>());
            if (existingStorageTiers.Count != 2)
            {
                throw new Exception($"Can't find {name}-{CAPACITY_TIER} tier. Result count {existingStorageTiers.Count}.");
            }

            return existingStorageTiers;
        }

        /// <summary>
        /// Returns the first supported-size record for the given tier name, or null when the query
        /// returns nothing.
        /// </summary>
        public override StorageTierSize GetStorageTierSize(string name)
        {
            var command = new Command("Get-StorageTierSupportedSize");
            command.Parameters.Add("FriendlyName", name);
            return ExecuteCommand(command, null, true)
                       .ConvertToList<StorageTierSize>()
                       .FirstOrDefault();
        }

        /// <summary>
        /// The default "*" is passed as a wildcard FriendlyName, so every volume is returned.
        /// </summary>
        public override Volume[] GetVolume(string name = "*")
        {
            var command = new Command("Get-Volume");
            command.Parameters.Add("FriendlyName", name);
            return ExecuteCommand(command, null, true).ConvertToList<Volume>().ToArray();
        }

        /// <summary>
        /// A cluster shared volume is created once with no drive letter; any other volume is tried
        /// with each free drive letter until New-Volume succeeds. Whether resiliencyOrTiers is read
        /// as a resiliency setting or as tier names depends on the form of size.
        /// </summary>
        public override void CreateVolume(string name, bool isCSV, string fileSystem, string storagePool, string size, string resiliencyOrTiers)
        {
            var runs = OpenRunspace();
            try
            {
                if (isCSV)
                {
                    // skipDriveLetterError is false here, so any error throws; the return skips
                    // the letter loop but still runs the finally block.
                    CreateVolumeInternal(name, fileSystem, storagePool, size, resiliencyOrTiers, null, false, runs);
                    return;
                }

                var freeLetters = GetFreeDriveLetters();

                // Letters are tried in turn; only a StorageWMI 42002 error moves on to the next
                // one, and any other error throws at once. No free letter, or none that worked,
                // ends in the same error.
                foreach (var cur in freeLetters)
                {
                    var success = CreateVolumeInternal(name, fileSystem, storagePool, size, resiliencyOrTiers, cur, true, runs);
                    if (success)
                    {
                        return; // 1 disk
                    }
                }

                throw new Exception($"Can't find a drive letter for Volume. Please remove unnecessary drives on server {RemoteServer}.");
            }
            finally
            {
                // This runs on every exit, including the early CSV return and any exception.
                CloseRunspace(runs);
            }
        }

        /// <summary>
        /// Runs New-Volume in the caller's runspace. It returns true when there are no errors, and
        /// false only when skipDriveLetterError is set and some error id starts with "StorageWMI
        /// 42002". Otherwise it throws with all errors joined by "; ".
        /// </summary>
        private bool CreateVolumeInternal(string name, string fileSystem, string storagePool, string size, string resiliencyOrTiers, string driveLetter, bool skipDriveLetterError, Runspace runSpace)
        {
            Command command = new Command("New-Volume");
            command.Parameters.Add("FriendlyName", name);
            command.Parameters.Add("FileSystem", fileSystem);
            command.Parameters.Add("StoragePoolFriendlyName", storagePool);
            if (!string.IsNullOrEmpty(driveLetter))
            {
                command.Parameters.Add("AccessPath", driveLetter);
            }

            // A comma in size marks a tiered volume, so size is passed as the tier size list and
            // resiliencyOrTiers as the tier names (for example "100GB,900GB"). Without a comma,
            // size is one total and resiliencyOrTiers is a resiliency setting name.
            if (size.Contains(","))
            {
                command.Parameters.Add("StorageTierSizes", size);
                command.Parameters.Add("StorageTierFriendlyNames", resiliencyOrTiers);
            }           
            else
            {
                command.Parameters.Add("Size", size);
                command.Parameters.Add("ResiliencySettingName", resiliencyOrTiers);
            }

            object[] errors;
            ExecuteCommandReturnErrors(runSpace, command, out errors);
            if (!errors.Any())
            {
                return true;
            }

            var errRecords = errors.Cast<ErrorRecord>();
            if (skipDriveLetterError)
            {
                // One matching error among several is enough to return false, and any other errors
                // from the same call are then dropped.
                if (errRecords.Any(e => e.FullyQualifiedErrorId.StartsWith("StorageWMI 42002")))
                {
                    return false;
                }
            }

            throw new Exception("CreateVolume error(s): " + string.Join("; ", errors));
        }

        /// <summary>
        /// SingleOrDefault gives null when no disk matches and throws when more than one does.
        /// </summary>
        public override VirtualDisk GetVirtualDisk(string name)
        {
            Command command = new Command("Get-VirtualDisk");
            command.Parameters.Add("FriendlyName", name);

            return ExecuteCommand(command, null, true).ConvertToList<VirtualDisk>().SingleOrDefault();
        }

        public override void RemoveVirtualDisk(string name)
        {
            Command command = new Command("Remove-VirtualDisk");
            command.Parameters.Add("FriendlyName", name);

            ExecuteCommand(command);
        }

        /// <summary>
        /// Renames in order: the performance and capacity tiers when they exist (matched
        /// case-insensitively), then the virtual disk, then the volume, then the cluster resource
        /// if one carries the old name. Each step is a separate command, so a failure partway
        /// leaves the earlier renames in place.
        /// </summary>
        public override void RenameVolume(string name, string newName)
        {
            var perfTier = $"{name}-{PERFORMANCE_TIER}";
            var capacityTier = $"{name}-{CAPACITY_TIER}";

            var tiers = GetStorageTiers();
            if (tiers.Any(t => string.Equals(t.FriendlyName, perfTier, StringComparison.InvariantCultureIgnoreCase)))
            {
                var command = new Command("Set-StorageTier");
                command.Parameters.Add("FriendlyName", perfTier);
                command.Parameters.Add("NewFriendlyName", $"{newName}-{PERFORMANCE_TIER}");
                ExecuteCommand(command);
            }

            if (tiers.Any(t => string.Equals(t.FriendlyName, capacityTier, StringComparison.InvariantCultureIgnoreCase)))
            {
                var command = new Command("Set-StorageTier");
                command.Parameters.Add("FriendlyName", capacityTier);
                command.Parameters.Add("NewFriendlyName", $"{newName}-{CAPACITY_TIER}");
                ExecuteCommand(command);
            }

            var vidtualDisk = new Command("Set-VirtualDisk");
            vidtualDisk.Parameters.Add("FriendlyName", name);
            vidtualDisk.Parameters.Add("NewFriendlyName", newName);
            ExecuteCommand(vidtualDisk);

            var volume = new Command("Set-Volume");
            volume.Parameters.Add("FriendlyName", name);
            volume.Parameters.Add("NewFriendlyName", newName);
            ExecuteCommand(volume);

            // Single throws unless exactly one volume now has the new name, which stops the method
            // before the cluster resource is touched.
            var volumeInfo = GetVolume(newName).Single();            
            var resource = GetClusterResources("*").Any(r => r.Name == GetVolumeResourceName(name));
            if (resource)
            {                 
                // The cluster resource is renamed by assigning its Name property in a script; both
                // names sit inside single-quoted PowerShell strings, so they pass through
                // EscapePsString.
                var rescript = new[] { $"(Get-ClusterResource -Name '{EscapePsString(GetVolumeResourceName(name))}').Name = '{EscapePsString(GetVolumeResourceName(volumeInfo.FriendlyName))}'" };
                ExecuteScript(rescript);
            }
        }

        private static string EscapePsString(string value)
        {
            // Doubling each single quote keeps it literal inside a single-quoted PowerShell
            // string, so "it's" becomes "it''s"; a null value stays null.
            return value?.Replace("'", "''");
        }

        private string GetVolumeResourceName(string name)
        {
            // For example, the name "Data" gives "Cluster Virtual Disk (Data)".
            return $"Cluster Virtual Disk ({name})";
        }        

        /// <summary>
        /// Resizes the performance tier, then the capacity tier, then grows the partition into the
        /// new space; both tier names come from the volume name.
        /// </summary>
        public override void ResizeStorageTiers(string name, long performanceSize, long capacitySize)
        {
            Command resizePerfCommand = new Command("Resize-StorageTier");
            resizePerfCommand.Parameters.Add("FriendlyName", $"{name}-{PERFORMANCE_TIER}");
            resizePerfCommand.Parameters.Add("Size", performanceSize);
            ExecuteCommand(resizePerfCommand);

            Command resizeCapacityCommand = new Command("Resize-StorageTier");
            resizeCapacityCommand.Parameters.Add("FriendlyName", $"{name}-{CAPACITY_TIER}");
            resizeCapacityCommand.Parameters.Add("Size", capacitySize);
            ExecuteCommand(resizeCapacityCommand);

            AllocatePartition(name);
        }

        /// <summary>
        /// After the virtual disk grows, AllocatePartition expands partition 2 on it so the added
        /// space can be used.
        /// </summary>
        public override void ResizeVirtualDisk(string name, long size)
        {
            var command = new Command("Resize-VirtualDisk");
            command.Parameters.Add("FriendlyName", name);
            command.Parameters.Add("Size", size);
            ExecuteCommand(command);

            AllocatePartition(name);
        }

        /// <summary>
        /// Finds the disk behind the named virtual disk by its UniqueId and grows partition number
        /// 2 to its largest supported size. The virtual disk must exist, because the script line
        /// reads virtualDisk.UniqueId.
        /// </summary>
        private void AllocatePartition(string name)
        {
            VirtualDisk virtualDisk = GetVirtualDisk(name);
            string[] scriptLines = new[]
            {
                $"$VirtualDisk = Get-VirtualDisk -UniqueId \"{virtualDisk.UniqueId}\"",
                "$Partition = $VirtualDisk | Get-Disk | Get-Partition | Where PartitionNumber -Eq 2",
                "$Partition | Resize-Partition -Size ($Partition | Get-PartitionSupportedSize).SizeMax"
            };

            ExecuteScript(scriptLines);
        }

        public override List<StoragePerformanceInfo> GetPerformanceInfo()
        {
            Command command = new Command("Get-ClusterPerf");
            return ExecuteCommand(command).ConvertToList<StoragePerformanceInfo>();
        }

        /// <summary>
        /// Only the first group returned for the name is checked. No match gives false; otherwise
        /// its GroupType must equal "FileServer" exactly.
        /// </summary>
        public override bool IsFileServer(string remoteServer, string fileServer)
        {
            var groups = GetClusterGroups(remoteServer, fileServer);
            var cluster = groups.FirstOrDefault();
            if (cluster == null)
            {
                return false;
            }

            return cluster.GroupType == "FileServer";
        }

        /// <summary>
        /// SetRemoteServer is called even when remoteServer is null, and the default group name "*"
        /// matches every group.
        /// </summary>
        private List<ClusterGroup> GetClusterGroups(string remoteServer = null, string groupName = "*")
        {
            SetRemoteServer(remoteServer);

            Command command = new Command("Get-ClusterGroup");
            command.Parameters.Add("Name", groupName);
            return ExecuteCommand(command, null, true).ConvertToList<ClusterGroup>();
        }

        public override List<ClusterResource> GetClusterResources(string resourceName = "*")
        {
            Command command = new Command("Get-ClusterResource");
            command.Parameters.Add("Name", resourceName);
            return ExecuteCommand(command).ConvertToList<ClusterResource>();
        }

        /// <summary>
        /// Moves the named cluster resource into the group given as fileServer.
        /// </summary>
        public override void MoveResourceToFileServer(string resourceName, string fileServer)
        {
            Command command = new Command("Move-ClusterResource");
            command.Parameters.Add("Name", resourceName);
            command.Parameters.Add("Group", fileServer);
            ExecuteCommand(command);
        }

        /// <summary>
        /// Reads the Path of the ClusterStorage$ SMB share and falls back to C:\ClusterStorage when
        /// the path is null or empty.
        /// </summary>
        public override string GetClusterStoragePath()
        {
            var runs = OpenRunspace();
            // This runspace is closed on every path.
            try
            {
                var shareProps = GetSmbShare("ClusterStorage$", runs);
                var path = GetPSObjectProperty(shareProps, "Path")?.ToString();
                if (string.IsNullOrEmpty(path))
                {
                    return "C:\\ClusterStorage";
                }

                return path;
            }
            finally
            {
                CloseRunspace(runs);
            }
        }

        /// <summary>
        /// A volume counts as cluster shared when a directory named after it exists under the
        /// cluster storage path, for example C:\ClusterStorage\Data.
        /// </summary>
        public override bool IsClusterSharedVolume(string volumeName)
        {
            var path = GetClusterStoragePath();
            return DirectoryExists(Path.Combine(path, volumeName));
        }
    }
}
