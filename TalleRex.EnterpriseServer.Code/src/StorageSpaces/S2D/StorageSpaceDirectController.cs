/*
 * Manages Storage Spaces Direct volumes by pairing calls to a remote storage-space provider with
 * rows kept through StorageSpaceDirectDataProvider. Create, import, resize, rename and remove each
 * run inside a TaskManager task, change the cluster first and then write the database row, reading
 * the real sizes back from the virtual disk through UpdateVolumeSizes before any create, import or
 * resize write. Every provider call goes through GetStorageSpaceService, which builds a fresh
 * proxy for the given service id each time it is called. Requested sizes choose the layout: a
 * performance-only size maps to a mirror volume, a capacity-only size to parity, and both sizes to
 * a two-tier volume. The test and lookup helpers turn errors into false, null or an empty array
 * after logging them in a short task of their own.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Providers;
using TalleRex.Providers.Common;
using TalleRex.Providers.ResultObjects;
using TalleRex.Providers.StorageSpaces;
using TalleRex.Providers.StorageSpaces.S2D;

namespace TalleRex.EnterpriseServer.Code.StorageSpaces.S2D
{
    /// <summary>
    /// Holds no state; each method gets settings, proxies and rows on demand, so calls don't depend
    /// on each other's order.
    /// </summary>
    public static class StorageSpaceDirectController
    {
        /// <summary>
        /// Keeps only services in the "StorageSpaceServices" group whose settings give a non-empty
        /// StoragePoolName, reading the settings once for each service.
        /// </summary>
        public static ServiceInfo[] GetStorageVolumesSupportedServices()
        {
            return ServerController.GetServicesByGroupName("StorageSpaceServices")
                .Where(s => !string.IsNullOrEmpty(GetPoolName(s.ServiceId)))
                .ToArray();
        }

        /// <summary>
        /// Returns true only when both the admin check and the remote test pass; any exception,
        /// including a failed access check, is logged and reported as false.
        /// </summary>
        public static bool TestRemoteConnection(int serviceId, string remoteServer)
        {
            try
            {
                SecurityContext.CheckAccessAdmin();
                GetStorageSpaceService(serviceId).TestRemoteConnection(remoteServer);
                return true;
            }
            catch (Exception ex)
            {
                // A task is opened only on failure, because the success path writes no log; start,
                // write and complete must stay in this order to keep the task balanced.
                TaskManager.StartTask("STORAGE_SPACES", "TEST_REMOTE_SERVER");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();

                return false;
            }
        }

        /// <summary>
        /// Same pattern as TestRemoteConnection, except that the provider's own bool is passed
        /// through on success.
        /// </summary>
        public static bool TestPoolName(int serviceId, string remoteServer, string poolName)
        {
            try
            {
                SecurityContext.CheckAccessAdmin();
                return GetStorageSpaceService(serviceId).TestPoolName(remoteServer, poolName);
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("STORAGE_SPACES", "TEST_POOL_NAME");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();

                return false;
            }
        }

        /// <summary>
        /// Same pattern again: the provider's answer is passed through, and any exception becomes
        /// false.
        /// </summary>
        public static bool IsFileServer(int serviceId, string remoteServer, string fileServer)
        {
            try
            {
                SecurityContext.CheckAccessAdmin();
                return GetStorageSpaceService(serviceId).IsFileServer(remoteServer, fileServer);
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("STORAGE_SPACES", "IsFileServer");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();

                return false;
            }
        }

        /// <summary>
        /// Asks for the first pool matching the pattern "S2D*"; any exception, including a failed
        /// admin check, yields null without writing a log.
        /// </summary>
        public static StoragePool GetSuitableStoragePool(int serviceId, string remoteServer)
        {
            try
            {
                return GetStoragePool(serviceId, remoteServer, "S2D*");
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first pool the provider lists for the name or pattern, or null when it lists
        /// none.
        /// </summary>
        public static StoragePool GetStoragePool(int serviceId, string remoteServer, string poolName)
        {
            SecurityContext.CheckAccessAdmin();

            return GetStorageSpaceService(serviceId).GetStoragePools(remoteServer, poolName).FirstOrDefault();
        }

        /// <summary>
        /// Parity counts as supported when any storage tier reported by the service has
        /// ResiliencySettingName exactly "Parity" (ordinal, case-sensitive); no admin check is made
        /// here.
        /// </summary>
        public static bool IsParityResiliencySupported(int serviceId)
        {
            return GetStorageSpaceService(serviceId).GetStorageTiers().Any(t => t.ResiliencySettingName == "Parity");
        }

        public static StorageVolumesPaged GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
        {
            // The filter value is wrapped in percent signs for a contains match, e.g. "vol"
            // becomes "%vol%"; an empty filter becomes "%%" and matches every row.
            var dataSet = StorageSpaceDirectDataProvider.GetStorageVolumesPaged(filterColumn, "%" + filterValue + "%", sortColumn, startRow, maximumRows);
            // Table 0 holds the total row count in its first cell; table 1 holds only the rows of
            // the requested page.
            var res = new StorageVolumesPaged
            {
                RecordsCount = (int)dataSet.Tables[0].Rows[0][0],
            };

            var volumes = new List<StorageVolume>();
            ObjectUtils.FillCollectionFromDataView(volumes, dataSet.Tables[1].DefaultView);

            if (loadUsage)
            {
                // Builds one proxy per distinct ServiceId on the page, e.g. volumes on services 4,
                // 4 and 7 give two proxies, and keys them by id so the file check below can reuse
                // them.
                var servDict = volumes.Select(v => v.ServiceId).Distinct().ToArray().ToDictionary(id => id, GetStorageSpaceService);
                // Collects every real volume from all those services with the "*" query, so it
                // reaches beyond the rows on this page.
                var realVolumes = servDict.SelectMany(s => s.Value.GetVolume("*")).ToArray();

                foreach (var realVolume in realVolumes)
                {
                    // Pairs a real volume with a row by comparing its FriendlyName to the row's
                    // Name without regard to case; real volumes with no row on this page are
                    // skipped.
                    var dbVolume = volumes.FirstOrDefault(dbv => string.Equals(dbv.Name, realVolume.FriendlyName, StringComparison.InvariantCultureIgnoreCase));
                    if (dbVolume == null)
                        continue;

                    // Used bytes are Size minus SizeRemaining, e.g. 100 GB total with 40 GB
                    // remaining gives 60 GB.
                    dbVolume.ActuallyUsedSizeBytes = realVolume.Size - realVolume.SizeRemaining;

                    // build search mask to find any files
                    var searchMask = Path.Combine(dbVolume.RealPath ?? "", "*\\*");
                    // With RealPath "C:\ClusterStorage\Vol1" the mask is
                    // "C:\ClusterStorage\Vol1\*\*"; a null RealPath becomes "", leaving "*\*".
                    // IsEmpty is true when the provider finds no match on the row's file server.
                    dbVolume.IsEmpty = !servDict[dbVolume.ServiceId].FileExists(dbVolume.FileServer, searchMask);

                }
            }

            // When loadUsage is false, the usage fields stay as they were filled from the data
            // view.
            res.Volumes = volumes.ToArray();

            return res;
        }

        /// <summary>
        /// Maps the reader for this id into a StorageVolume; the callers below treat a null result
        /// as a missing row.
        /// </summary>
        public static StorageVolume GetStorageVolumeById(int id)
        {
            return ObjectUtils.FillObjectFromDataReader<StorageVolume>(StorageSpaceDirectDataProvider.GetStorageVolumeById(id));
        }


        /// <summary>
        /// Lists provider volumes with a non-empty FriendlyName as candidates for import; on error
        /// the failure is logged and an empty array is returned, so it reads the same as having
        /// nothing to import.
        /// </summary>
        public static Volume[] GetStorageVolumeForImport(int serviceId)
        {
            try
            {
                return GetStorageSpaceService(serviceId).GetVolume("*").Where(v => !string.IsNullOrEmpty(v.FriendlyName)).ToArray();
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("STORAGE_SPACES", "GetStorageVolumeForImport");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();

                return new Volume[] {};
            }
        }

        /// <summary>
        /// Imports each name on its own: a failure is logged, the name is collected and the loop
        /// moves on. IsSuccess is true only when no name failed, and Value joins the failed names,
        /// e.g. "Vol2, Vol5"; an empty name array gives success with an empty Value.
        /// </summary>
        public static StringResultObject ImportStorageVolumes(int serviceId, string[] volumeNames)
        {
            SecurityContext.CheckAccessAdmin();

            TaskManager.StartTask("STORAGE_SPACES", "ImportStorageVolumes");
            TaskManager.WriteParameter("serviceId", serviceId);

            var errorImports = new List<string>();
            var ss = GetStorageSpaceService(serviceId);

            foreach (var volumeName in volumeNames)
            {
                // Each name is written before its work, so any error logged after it can be tied
                // to that volume.
                TaskManager.WriteParameter("volumeName", volumeName);
                try
                {
                    // Single throws when the provider returns no volume or more than one for the
                    // name, and the catch then marks this name as failed.
                    var ssVolume = ss.GetVolume(volumeName).Single();

                    // get storage volume by ss volume, but db object
                    var volume = new StorageVolume
                    {
                        Name = ssVolume.FriendlyName,
                        ServiceId = serviceId,
                        DriveLetter = ssVolume.DriveLetter,
                        FileSystem = ssVolume.FileSystemType.ToString(),
                        Path = ssVolume.Path
                    };

                    // A shared volume must be confirmed by the provider, and its DriveLetter is
                    // replaced with the cluster storage path joined with the volume name.
                    if (volume.IsCSV)
                    {
                        // have to check that it is CSV
                        if (!ss.IsClusterSharedVolume(volume.Name))
                        {
                            throw new Exception($"Cluster Shared Volume '{volume.Name}' doesn't exist in C:\\ClusterStorage or similar path, please make sure it exists there to import.");
                        }

                        // For example, a cluster storage path "C:\ClusterStorage" and name "Vol1"
                        // give "C:\ClusterStorage\Vol1".
                        volume.DriveLetter = GetCSVPath(ss, volume.Name);
                    }
                    else
                    {
                        // check that it is in Available Storage or File Server
                        var resources = ss.GetClusterResources();
                        // The cluster resource is found by building "Cluster Virtual Disk (Vol1)"
                        // and comparing names in lower case.
                        var volumeResourceName = "Cluster Virtual Disk (" + volume.Name + ")";
                        var volumeResource = resources.FirstOrDefault(r => r.Name.ToLower() == volumeResourceName.ToLower());
                        if (volumeResource == null)
                        {
                            throw new Exception($"Resource '{volumeResourceName}' can't be found in the result of Get-ClusterResource command.");
                        }

                        // A disk still in the "Available Storage" group has no role yet, so it is
                        // rejected.
                        if (volumeResource.OwnerGroup == "Available Storage")
                        {
                            throw new Exception($"Volume '{volume.Name}' is Available Storage, please add it to Shared Cluster Storage or assign to File Server role to import.");
                        }

                        // The file server is the "File Server" resource in the same owner group as
                        // the disk; FileServer stores that group name, not the resource's own
                        // name.
                        var fileServer = resources.Where(r => r.ResourceType == "File Server").FirstOrDefault(fs => fs.OwnerGroup == volumeResource.OwnerGroup);
                        if (fileServer == null)
                        {
                            throw new Exception($"File Server '{volumeResource.OwnerGroup}' can't be found for Volume {volume.Name}. It was got from the result of Get-ClusterResource command.");
                        }

                        // A volume that isn't shared must have a drive letter, because that letter
                        // is saved as its location.
                        if (string.IsNullOrEmpty(volume.DriveLetter))
                        {
                            throw new Exception($"Volume '{volume.Name}' has the file server but isn't mapped to a drive, doesn't have a drive letter.");
                        }

                        volume.FileServer = fileServer.OwnerGroup;
                    }

                    // UpdateVolumeSizes reads disk.IsMixedTiers without a null check, so a missing
                    // disk is caught here first with a clearer message.
                    var volumeDisk = ss.GetVirtualDisk(volume.Name);
                    if (volumeDisk == null)
                    {
                        throw new Exception($"Can't find Virtual Disk for Volume '{volume.Name}', please rename it as volume to import.");
                    }

                    UpdateVolumeSizes(volume, ss);

                    // The insert returns the new id, and zero or a negative value is treated as a
                    // failed insert.
                    if (StorageSpaceDirectDataProvider.InsertStorageVolume(volume) <= 0)
                    {
                        throw new Exception($"Can't insert Volume '{volume.Name}' into db.");
                    }
                }
                catch (Exception exception)
                {
                    errorImports.Add(volumeName);
                    TaskManager.WriteError(exception);
                }
            }


            // The task is completed once, after every name has been tried.
            TaskManager.CompleteTask();

            var result = new StringResultObject { IsSuccess = !errorImports.Any(), Value = string.Join(", ", errorImports) };

            return result;
        }

        /// <summary>
        /// Checks the sizes, creates the volume on the cluster, reads back its real sizes, path and
        /// drive letter, may move it to the least-loaded file server, then inserts the row. Value
        /// is the id from the insert; errors are added to res rather than thrown.
        /// </summary>
        public static IntResult CreateStorageVolume(StorageVolume volume)
        {
            var res = TaskManager.StartResultTask<IntResult>("STORAGE_SPACES", "CREATE_STORAGE_VOLUME");
            try
            {
                SecurityContext.CheckAccessAdmin();

                if (volume == null)
                    throw new ArgumentNullException("volume");

                // Runs before any cluster change, so invalid sizes leave the cluster untouched.
                CheckMixedTiersSupport(volume);

                var poolName = GetPoolName(volume.ServiceId);

                TaskManager.Write("Creating new Storage Volume");
                LogExtension.WriteVariables(new { poolName, volume.Id });
                
                var ss = GetStorageSpaceService(volume.ServiceId);
                // Performance only gives one size with tier "Mirror", capacity only gives
                // "Parity", and both give a two-tier call, e.g. 100 and 200 become sizes "100,200"
                // with names "Performance,Capacity". Both zero can't reach here, because
                // CheckMixedTiersSupport rejects it.
                if (volume.SizeBytesPerformance != 0 && volume.SizeBytesCapacity == 0)
                {
                    ss.CreateVolume(volume.Name, volume.IsCSV, volume.FileSystem, poolName, volume.SizeBytesPerformance.ToString(), "Mirror");
                }
                else if (volume.SizeBytesPerformance == 0 && volume.SizeBytesCapacity != 0)
                {
                    ss.CreateVolume(volume.Name, volume.IsCSV, volume.FileSystem, poolName, volume.SizeBytesCapacity.ToString(), "Parity");
                }
                else
                {
                    var sizes = $"{volume.SizeBytesPerformance},{volume.SizeBytesCapacity}";
                    var names = "Performance,Capacity";
                    ss.CreateVolume(volume.Name, volume.IsCSV, volume.FileSystem, poolName, sizes, names);
                }

                TaskManager.Write("Volume's created, updating sizes.");

                // The requested sizes are replaced with what the disk reports, so the row holds
                // actual sizes.
                UpdateVolumeSizes(volume, ss);

                TaskManager.Write("Updating Path");
                // Single requires exactly one volume with the new name.
                var vol = ss.GetVolume(volume.Name).Single();
                volume.Path = vol.Path;
                if (volume.IsCSV)
                {
                    volume.DriveLetter = GetCSVPath(ss, volume.Name);
                }
                else
                {
                    volume.DriveLetter = vol.DriveLetter;

                    TaskManager.Write("Check if File Server");
                    // Only volumes that aren't shared are placed on a file server; when no file
                    // servers are configured, the volume is saved without FileServer.
                    var fileServer = GetSuitableFileServer(volume.ServiceId);
                    if (!string.IsNullOrEmpty(fileServer))
                    {
                        TaskManager.Write("Move volume to File Server");
                        // Uses the same resource name format as the import check, so an imported
                        // volume and a created one resolve to the same resource.
                        ss.MoveResourceToFileServer("Cluster Virtual Disk (" + volume.Name + ")", fileServer);
                        volume.FileServer = fileServer;
                    }
                }

                TaskManager.Write("Write Volume to DB.");
                res.Value = StorageSpaceDirectDataProvider.InsertStorageVolume(volume);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                res.AddError("Error saving Storage Space Direct", ex);
            }
            finally
            {
                // On success the task completes without a result; on failure res is passed so its
                // errors are recorded with the task.
                if (res.IsSuccess)
                    TaskManager.CompleteResultTask();
                else
                    TaskManager.CompleteResultTask(res);
            }

            return res;
        }

        /// <summary>
        /// Joins the provider's cluster storage root with the volume name to form the path stored
        /// as the shared volume's DriveLetter.
        /// </summary>
        private static string GetCSVPath(StorageSpaceServices ss, string volumeName)
        {
            var csvPath = ss.GetClusterStoragePath();
            return Path.Combine(csvPath, volumeName);
        }

        /// <summary>
        /// Splits the "FileServers" setting on ';' and drops empty entries, e.g. "FS1;FS2;" gives
        /// FS1 and FS2; a missing setting or an empty list returns null.
        /// </summary>
        private static string GetSuitableFileServer(int serviceId)
        {
            var settings = ServerController.GetServiceSettings(serviceId);
            var fileServers = settings["FileServers"]?.Split(new char[] {';'}, StringSplitOptions.RemoveEmptyEntries);
            if (fileServers == null || !fileServers.Any())
            {
                return null;
            }

            // Loads every volume row (start 0, maximum int.MaxValue, filter "%%") without usage,
            // so counting costs no provider calls.
            var volumes = GetStorageVolumesPaged("", "", "", 0, int.MaxValue, false);
            // Counts the rows whose FileServer equals each configured name and picks the smallest
            // count, e.g. FS1 with 3 and FS2 with 1 gives FS2. A name listed twice makes
            // ToDictionary throw.
            return fileServers
                .GroupJoin(volumes.Volumes, f => f, v => v.FileServer, (f, vs) => new {fileServer = f, volumesCount = vs.Count()})
                .ToDictionary(p => p.fileServer, p => p.volumesCount)
                .OrderBy(p => p.Value)
                .First()
                .Key;
        }

        /// <summary>
        /// Applies the new sizes to the loaded row, checks them, then resizes on the cluster: a
        /// single non-zero size resizes the whole virtual disk, and two resize both tiers. Sizes
        /// are then read back and the row is updated; Value is what the update returns.
        /// </summary>
        public static IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity)
        {
            var res = TaskManager.StartResultTask<IntResult>("STORAGE_SPACES", "RESIZE_STORAGE_VOLUME");
            try
            {
                SecurityContext.CheckAccessAdmin();

                // get storage volume from db
                var volume = GetStorageVolumeById(id);
                if (volume == null)
                {
                    throw new Exception(string.Format("Can't find volume with id = {0}", id));
                }

                // Logs the old sizes before the next lines overwrite them.
                LogExtension.WriteVariables(new { id, volume.SizeBytesPerformance, volume.SizeBytesCapacity, newSizePerformance, newSizeCapacity });
                volume.SizeBytesPerformance = newSizePerformance;
                volume.SizeBytesCapacity = newSizeCapacity;
                CheckMixedTiersSupport(volume);

                TaskManager.Write("Resizing Storage Volume");
                var ss = GetStorageSpaceService(volume.ServiceId);
                if (volume.SizeBytesPerformance != 0 && volume.SizeBytesCapacity == 0)
                {
                    ss.ResizeVirtualDisk(volume.Name, volume.SizeBytesPerformance);
                }
                else if (volume.SizeBytesPerformance == 0 && volume.SizeBytesCapacity != 0)
                {
                    ss.ResizeVirtualDisk(volume.Name, volume.SizeBytesCapacity);
                }
                else
                {
                    ss.ResizeStorageTiers(volume.Name, volume.SizeBytesPerformance, volume.SizeBytesCapacity);
                }

                TaskManager.Write("Volume's resized, updating sizes.");

                UpdateVolumeSizes(volume, ss);

                TaskManager.Write("Write Volume to DB.");
                res.Value = StorageSpaceDirectDataProvider.UpdateStorageVolume(volume);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                res.AddError("Error saving Storage Space Direct", ex);
            }
            finally
            {
                if (res.IsSuccess)
                    TaskManager.CompleteResultTask();
                else
                    TaskManager.CompleteResultTask(res);
            }

            return res;
        }

        /// <summary>
        /// Renames the volume on the cluster first, while the row still holds the old name the
        /// provider needs to find it, and then saves the new name to the row.
        /// </summary>
        public static IntResult RenameStorageVolume(int id, string newName)
        {
            var res = TaskManager.StartResultTask<IntResult>("STORAGE_SPACES", "RENAME_STORAGE_VOLUME");
            try
            {
                SecurityContext.CheckAccessAdmin();

                // get storage volume from db
                var volume = GetStorageVolumeById(id);
                if (volume == null)
                {
                    throw new Exception(string.Format("Can't find volume with id = {0}", id));
                }

                TaskManager.Write("Renaming Storage Volume");
                LogExtension.WriteVariables(new { id, volumeName = volume.Name, newName });

                var ss = GetStorageSpaceService(volume.ServiceId);
                ss.RenameVolume(volume.Name, newName);

                TaskManager.Write("Write Volume to DB.");
                volume.Name = newName;
                res.Value = StorageSpaceDirectDataProvider.UpdateStorageVolume(volume);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                res.AddError("Error saving Storage Space Direct", ex);
            }
            finally
            {
                if (res.IsSuccess)
                    TaskManager.CompleteResultTask();
                else
                    TaskManager.CompleteResultTask(res);
            }

            return res;
        }

        /// <summary>
        /// Refuses removal while any storage space uses the volume or any file is found on it.
        /// Otherwise it deletes the virtual disk if one exists and then the row; Value stays at its
        /// default.
        /// </summary>
        public static IntResult RemoveStorageVolume(int id)
        {
            var res = TaskManager.StartResultTask<IntResult>("STORAGE_SPACES", "REMOVE_STORAGE_VOLUME");
            try
            {
                SecurityContext.CheckAccessAdmin();

                // get storage volume from db
                var volume = GetStorageVolumeById(id);
                if (volume == null)
                {
                    throw new Exception(string.Format("Can't find volume with id = {0}", id));
                }

                if (StorageSpaceDirectDataProvider.AnyStorageSpaceByVolumeId(id))
                {
                    res.AddError("ERROR_STORAGE_VOLUME_DELETE_SPACE_EXISTS");
                    // Returning inside try still runs the finally block, which sees the error and
                    // completes the task with res.
                    return res;
                }

                var ss = GetStorageSpaceService(volume.ServiceId);

                // build search mask to find any files
                var searchMask = Path.Combine(volume.RealPath, "*\\*");
                // Uses the same "*\*" mask under RealPath as the paged listing's IsEmpty check.
                if (ss.FileExists(volume.FileServer, searchMask))
                {
                    res.AddError("ERROR_STORAGE_VOLUME_DELETE_FILES_EXISTS");
                    return res;
                }

                // select virtual disk
                TaskManager.Write($"Removing Storage Volume (service id {volume.ServiceId})");
                var virtualDisk = ss.GetVirtualDisk(volume.Name);
                LogExtension.WriteVariables(new { id, volumeName = volume.Name, virtualDisk });
                // A disk already gone from the cluster doesn't block removal; the row is still
                // deleted.
                if (virtualDisk != null)
                {
                    ss.RemoveVirtualDisk(volume.Name);
                }

                TaskManager.Write("Remove Volume from DB.");
                StorageSpaceDirectDataProvider.RemoveStorageVolume(id);
            }
            catch (Exception ex)
            {
                TaskManager.WriteError(ex);
                res.AddError("Error saving Storage Space Direct", ex);
            }
            finally
            {
                if (res.IsSuccess)
                    TaskManager.CompleteResultTask();
                else
                    TaskManager.CompleteResultTask(res);
            }

            return res;
        }

        /// <summary>
        /// Groups performance metrics by the cluster name after ",Cluster=" in MetricId, e.g.
        /// "Volume.Size.Total,Cluster=C1" gives metric "Volume.Size.Total" and cluster "C1";
        /// without that marker the cluster is "". Metric names not listed below are ignored.
        /// </summary>
        public static StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId)
        {
            try
            {
                var ss = GetStorageSpaceService(serviceId);
                var info = ss.GetPerformanceInfo();
                var clusterDict = new Dictionary<string, StorageSpaceDirectInfo>();

                foreach (var item in info)
                {
                    var sepMetric = item.MetricId.Split(new string[] { ",Cluster=" }, StringSplitOptions.None);
                    var clusterName = "";
                    if (sepMetric.Length == 2)
                    {
                        clusterName = sepMetric[1];
                    }

                    if (!clusterDict.ContainsKey(clusterName))
                    {
                        clusterDict.Add(clusterName, new StorageSpaceDirectInfo());
                    }

                    switch (sepMetric[0])
                    {
                        case "PhysicalDisk.Capacity.Size.Total":
                            // Each metric value is converted with Convert.ToInt64, so a value that
                            // can't be converted throws and is logged by the catch.
                            clusterDict[clusterName].PhysicalTotalSize = Convert.ToInt64(item.Value);
                            break;
                        case "PhysicalDisk.Capacity.Size.Used":
                            clusterDict[clusterName].PhysicalAllocatedSize = Convert.ToInt64(item.Value);
                            break;
                        case "Volume.Size.Total":
                            clusterDict[clusterName].VolumesTotalSize = Convert.ToInt64(item.Value);
                            break;
                        case "Volume.Size.Available":
                            clusterDict[clusterName].VolumeFreeSize = Convert.ToInt64(item.Value);
                            break;
                    }
                }
                // Returns the first cluster in the dictionary; with no metrics at all First
                // throws, and the catch logs and rethrows it.
                return clusterDict.First().Value;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("STORAGE_SPACES", "GET_STORAGE_SPACE_INFO");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Either tier entry may be null when the provider reports no size for that tier name.
        /// </summary>
        public static StorageTiersInfo GetStorageTiersInfo(int serviceId)
        {
            try
            {
                var ss = GetStorageSpaceService(serviceId);

                return new StorageTiersInfo
                {
                    CapacityTierInfo = GetStorageTierInfo(ss, "Capacity"),
                    PerformanceTierInfo = GetStorageTierInfo(ss, "Performance")
                };
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("STORAGE_SPACES", "GET_STORAGE_TIERS");
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// Maps TierSizeMax to free size and TierSizeDivisor to divisor; an error is logged with
        /// the tier name and rethrown, so GetStorageTiersInfo logs it again under its own task.
        /// </summary>
        private static StorageTierInfo GetStorageTierInfo(StorageSpaceServices ss, string name)
        {
            try
            {
                var tierSize = ss.GetStorageTierSize(name);
                if (tierSize == null)
                {
                    return null;
                }
                
                var tierInfo = new StorageTierInfo
                {
                    PhysicalFreeSize = tierSize.TierSizeMax,
                    PhysicalDivisorSize = tierSize.TierSizeDivisor
                };
                return tierInfo;
            }
            catch (Exception ex)
            {
                TaskManager.StartTask("STORAGE_SPACES", "GET_STORAGE_TIER_INFO");
                TaskManager.WriteParameter("name", name);
                TaskManager.WriteError(ex);
                TaskManager.CompleteTask();
                throw;
            }
        }

        /// <summary>
        /// A disk without mixed tiers has its whole size recorded as performance with capacity
        /// zero. A mixed disk must report exactly two tiers, taken as performance first and
        /// capacity second in the order the provider returns them.
        /// </summary>
        private static void UpdateVolumeSizes(StorageVolume volume, StorageSpaceServices ss)
        {
            var disk = ss.GetVirtualDisk(volume.Name);
            if (!disk.IsMixedTiers)
            {
                volume.SizeBytesPerformance = disk.Size;
                volume.SizeBytesCapacity = 0;
            }
            else
            {
                var tiers = ss.GetVolumeStorageTiers(volume.Name);
                if (tiers.Length != 2)
                {
                    throw new Exception($"Can't find Storage Tiers for Volume '{volume.Name}', please rename it as volume.");
                }

                volume.SizeBytesPerformance = tiers[0].Size;
                volume.SizeBytesCapacity = tiers[1].Size;
            }
        }

        /// <summary>
        /// Both sizes zero is always rejected; when parity isn't supported, performance must be
        /// non-zero and capacity must not be above zero. For example, with no parity, performance 0
        /// and capacity 50 fail the second check.
        /// </summary>
        private static bool CheckMixedTiersSupport(StorageVolume volume)
        {
            var isParitySupported = IsParityResiliencySupported(volume.ServiceId);
            LogExtension.WriteVariables(new { isParitySupported });

            if (volume.SizeBytesPerformance == 0 && volume.SizeBytesCapacity == 0)
            {
                throw new Exception("Given sizes are zero");
            }

            if (volume.SizeBytesPerformance == 0 && !isParitySupported)
            {
                throw new Exception("Given SizeBytesPerformance is zero when Parity isn't supported on this cluster");
            }

            if (volume.SizeBytesCapacity > 0 && !isParitySupported)
            {
                throw new Exception("Given SizeBytesCapacity isn't zero when Parity isn't supported on this cluster");
            }

            return isParitySupported;
        }

        #region Private

        /// <summary>
        /// Returns the StoragePoolName setting; a null or empty value is what keeps a service out
        /// of GetStorageVolumesSupportedServices.
        /// </summary>
        private static string GetPoolName(int serviceId)
        {
            var settings = ServerController.GetServiceSettings(serviceId);
            return settings["StoragePoolName"];
        }

        /// <summary>
        /// Creates a new proxy and initialises it for the service id on every call; nothing is
        /// cached, so each operation holds its own instance.
        /// </summary>
        private static StorageSpaceServices GetStorageSpaceService(int serviceId)
        {
            var virtDirectorService = new StorageSpaceServices();
            ServiceProviderProxy.Init(virtDirectorService, serviceId);

            return virtDirectorService;
        }
        #endregion
    }
}
