/*
 * Manages Storage Spaces Direct volumes by pairing rows kept in StorageSpaceDirectDataProvider
 * with a CynedexStorageSpacesProxy that GetStorageSpaceService builds from a service's settings.
 * Create, resize, rename, remove and import each open a named task, run the admin check, act on
 * the cluster through one proxy and then write the row. Create and resize also read back real
 * sizes and paths first, so the row matches what the cluster allocated. Errors in these operations
 * are logged and returned inside IntResult or StringResultObject. Several test and lookup helpers
 * turn errors into false, null or an empty array. CheckMixedTiersSupport checks requested tier
 * sizes against whether the cluster has a Parity tier.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.S2D;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.EnterpriseServer.Code.Common.Extensions;

namespace TalleRex.EnterpriseServer.Code.HostedSolution.CynedexStorageSpaces.S2D
{
    /// <summary>
    /// Holds only the injected dependencies, read-only after construction, and builds a new proxy
    /// for each operation, so no state carries over between calls.
    /// </summary>
    public class StorageSpaceDirectController : IStorageSpaceDirectController, IController
    {
        private readonly TalleRex.Base.BaseProxy.Helpers.ApiEnviromentHelper _apiEnviromentHelper;
        private readonly SecurityContext _securityContext;
        /// <summary>
        /// Resolved through Value at each use; supplies the service group list and per-service
        /// settings such as StoragePoolName and FileServers.
        /// </summary>
        private readonly Defer<Servers.IServerController> _serverController;
        /// <summary>
        /// Log target. Every WriteError, WriteParameter and Write call in this class runs inside a
        /// StartTask scope, sometimes one opened only in a catch block.
        /// </summary>
        private readonly Tasks.ITaskManager _taskManager;
        /// <summary>
        /// Source of persisted volume rows. Paging returns a DataSet whose first table holds the
        /// count and whose second holds the rows, while a lookup by id returns a reader.
        /// </summary>
        private readonly Data.StorageSpaceDirectDataProvider _storageSpaceDirectDataProvider;

        public StorageSpaceDirectController(
            TalleRex.Base.BaseProxy.Helpers.ApiEnviromentHelper apiEnviromentHelper,
            SecurityContext securityContext,
            Defer<Servers.IServerController> serverController,
            Tasks.ITaskManager taskManager,
            Data.StorageSpaceDirectDataProvider storageSpaceDirectDataProvider
            )
        {
            _apiEnviromentHelper = apiEnviromentHelper;
            _securityContext = securityContext;
            _serverController = serverController;
            _taskManager = taskManager;
            _storageSpaceDirectDataProvider = storageSpaceDirectDataProvider;
        }

        /// <summary>
        /// Keeps only the CynedexStorageSpaces services whose StoragePoolName setting is non-empty,
        /// calling GetPoolName once for each service in the group.
        /// </summary>
        public ServiceInfo[] GetStorageVolumesSupportedServices()
        {
            return _serverController.Value.GetServicesByGroupName("CynedexStorageSpaces")
                .Where(s => !string.IsNullOrEmpty(GetPoolName(s.ServiceId))).ToArray();
        }

        /// <summary>
        /// Asks the proxy for serviceId to reach remoteServer. Any exception, including one from
        /// the admin check, is logged under a TEST_REMOTE_SERVER task and comes back as false.
        /// </summary>
        public bool TestRemoteConnection(int serviceId, string remoteServer)
        {
            try
            {
                _securityContext.CheckAccessAdmin();

                var ss = GetStorageSpaceService(serviceId);
                ss.TestRemoteConnection(remoteServer);

                return true;
            }
            catch (Exception e)
            {
                // The task is opened only on failure, so the error is logged under a named
                // operation.
                using (_taskManager.StartTask("STORAGE_SPACES", "TEST_REMOTE_SERVER"))
                {
                    _taskManager.WriteError(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the proxy's answer on whether poolName exists on remoteServer. A thrown error
        /// gives false, the same value as a negative answer.
        /// </summary>
        public bool TestPoolName(int serviceId, string remoteServer, string poolName)
        {
            try
            {
                _securityContext.CheckAccessAdmin();

                var ss = GetStorageSpaceService(serviceId);
                
                return ss.TestPoolName(remoteServer, poolName);
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("STORAGE_SPACES", "TEST_POOL_NAME"))
                {
                    _taskManager.WriteError(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the proxy's answer on whether fileServer is a file server; errors are logged
        /// under an IsFileServer task and give false.
        /// </summary>
        public bool IsFileServer(int serviceId, string remoteServer, string fileServer)
        {
            try
            {
                _securityContext.CheckAccessAdmin();

                var ss = GetStorageSpaceService(serviceId);
                return ss.IsFileServer(remoteServer, fileServer);
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("STORAGE_SPACES", "IsFileServer"))
                {
                    _taskManager.WriteError(e);
                    return false;
                }
            }
        }

        /// <summary>
        /// Looks for the first pool matching the pattern S2D* on remoteServer. Any error, including
        /// a failed admin check, yields null without logging, the same result as no match.
        /// </summary>
        public StoragePool GetSuitableStoragePool(int serviceId, string remoteServer)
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
        /// Returns the first pool the proxy lists for the given name or pattern, or null when none
        /// match. Unlike the wrappers above, errors reach the caller.
        /// </summary>
        public StoragePool GetStoragePool(int serviceId, string remoteServer, string poolName)
        {
            _securityContext.CheckAccessAdmin();

            return GetStorageSpaceService(serviceId).GetStoragePools(remoteServer, poolName).FirstOrDefault();
        }

        /// <summary>
        /// True when any tier reported by the proxy has ResiliencySettingName exactly equal to
        /// Parity (ordinal, case-sensitive). CheckMixedTiersSupport uses this to decide which size
        /// combinations are allowed.
        /// </summary>
        public bool IsParityResiliencySupported(int serviceId)
        {
            var ss = GetStorageSpaceService(serviceId);
            return ss.GetStorageTiers().Any(t => t.ResiliencySettingName == "Parity");
        }

        #region Storage Volumes

        /// <summary>
        /// Joins the cluster storage root reported by the proxy with the volume name. For example,
        /// a root of C:\ClusterStorage and the name Vol1 give C:\ClusterStorage\Vol1. Import and
        /// create store this path as DriveLetter for CSV volumes.
        /// </summary>
        private string GetCSVPath(Core.Server.Client.CynedexStorageSpacesProxy ss, string volumeName)
        {
            var csvPath = ss.GetClusterStoragePath();

            return Path.Combine(csvPath, volumeName);
        }

        /// <summary>
        /// Picks the configured file server that currently has the fewest recorded volumes. For
        /// FileServers set to FS1;FS2, with three rows on FS1 and one on FS2, the result is FS2.
        /// Servers with no rows count as zero through GroupJoin, and the method returns null when
        /// nothing is configured.
        /// </summary>
        private string GetSuitableFileServer(int serviceId)
        {
            // The ?. turns a null setting value into a null array rather than throwing, and
            // RemoveEmptyEntries drops blanks left by doubled or trailing semicolons.
            var fileServers = _serverController.Value.GetServiceSettings(serviceId)["FileServers"]?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (fileServers == null || !fileServers.Any())
                return null;

            // Reads rows with an empty filter and an unbounded page (start 0, int.MaxValue rows),
            // with loadUsage off, so no remote calls are made just to count.
            var volumesPaged = GetStorageVolumesPaged("", "", "", 0, int.MaxValue, false);

            // Entries are matched to each row's FileServer by exact, case-sensitive string
            // equality; a row whose server differs only in case does not count toward that entry.
            return fileServers.GroupJoin(
                    volumesPaged.Volumes, f => f, v => v.FileServer, (f, vs) => new KeyValuePair<string, int>(f, vs.Count()))
                .ToDictionary(p => p.Key, p => p.Value).OrderBy(p => p.Value).First().Key;
        }

        #endregion

        #region Storage Tiers

        /// <summary>
        /// Returns null when the proxy has no size for the tier. Otherwise TierSizeMax becomes
        /// PhysicalFreeSize and TierSizeDivisor becomes PhysicalDivisorSize. Errors are logged with
        /// the tier name and rethrown.
        /// </summary>
        private StorageTierInfo GetStorageTierInfo(Core.Server.Client.CynedexStorageSpacesProxy ss, string name)
        {
            try
            {
                var size = ss.GetStorageTierSize(name);
                if (size == null) return null;

                return new StorageTierInfo
                {
                    PhysicalFreeSize = size.TierSizeMax,
                    PhysicalDivisorSize = size.TierSizeDivisor
                };
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("STORAGE_SPACES", "GET_STORAGE_TIER_INFO"))
                {
                    _taskManager.WriteParameter("name", name);
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }

        #endregion

        #region Pools

        /// <summary>
        /// Refreshes both size fields from the cluster. A single-tier virtual disk puts its whole
        /// size into SizeBytesPerformance and sets capacity to zero. A mixed-tier disk must report
        /// exactly two tiers, read as performance then capacity in the order the proxy returns
        /// them.
        /// </summary>
        private void UpdateVolumeSizes(StorageVolume volume, Core.Server.Client.CynedexStorageSpacesProxy ss)
        {
            var vd = ss.GetVirtualDisk(volume.Name);

            if (!vd.IsMixedTiers)
            {
                volume.SizeBytesPerformance = vd.Size;
                volume.SizeBytesCapacity = 0;
                return;
            }

            var sts = ss.GetVolumeStorageTiers(volume.Name);

            // Any other tier count, such as zero or three, throws and aborts the calling import,
            // create or resize with a logged error.
            if (sts.Length != 2)
                throw new Exception("Can't find Storage Tiers for Volume '" + volume.Name +
                                    "', please rename it as volume.");
            volume.SizeBytesPerformance = sts[0].Size;
            volume.SizeBytesCapacity = sts[1].Size;
        }

        /// <summary>
        /// Runs before any remote change. If both sizes are zero it always throws. Without Parity,
        /// performance must be non-zero and capacity must be zero. With Parity, every combination
        /// except both-zero passes. For example, performance 0 with capacity 100 GB passes only
        /// when a Parity tier exists. The method returns the Parity flag.
        /// </summary>
        private bool CheckMixedTiersSupport(StorageVolume volume)
        {
            var isParityResiliencySupported = IsParityResiliencySupported(volume.ServiceId);

            // Records the Parity flag in the current task's log before any check can throw.
            LogExtension.WriteVariables(new {isParityResiliencySupported}, _taskManager, "");

            if (volume.SizeBytesPerformance == 0 && volume.SizeBytesCapacity == 0)
                throw new Exception("Given sizes are zero");

            if (volume.SizeBytesPerformance == 0 && !isParityResiliencySupported)
                throw new Exception("Given SizeBytesPerformance is zero when Parity isn't supported on this cluster");

            if (volume.SizeBytesCapacity > 0 && !isParityResiliencySupported)
                throw new Exception("Given SizeBytesCapacity isn't zero when Parity isn't supported on this cluster");

            return isParityResiliencySupported;
        }

        #endregion

        /// <summary>
        /// An empty value here hides the service from GetStorageVolumesSupportedServices.
        /// CreateStorageVolume passes the value to CreateVolume as it is.
        /// </summary>
        private string GetPoolName(int serviceId)
        {
            return _serverController.Value.GetServiceSettings(serviceId)["StoragePoolName"];
        }

        /// <summary>
        /// Each call returns a new proxy bound to the server of serviceId through
        /// ServiceProviderHelper.Init. Operations build one and reuse it for all their remote
        /// steps.
        /// </summary>
        private Core.Server.Client.CynedexStorageSpacesProxy GetStorageSpaceService(int serviceId)
        {
            var ss = new Core.Server.Client.CynedexStorageSpacesProxy();
            ServiceProviderHelper.Init(_apiEnviromentHelper, _serverController.Value, ss, serviceId);
            return ss;
        }

        /// <summary>
        /// Returns one page of rows and, when loadUsage is set, fills in used bytes and an
        /// emptiness flag from the live clusters. filterValue is wrapped as %value%, a
        /// contains-style pattern, so an empty value gives %% and matches any text.
        /// </summary>
        public StorageVolumesPaged GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
            bool loadUsage)
        {
            var ds = _storageSpaceDirectDataProvider.GetStorageVolumesPaged(filterColumn, '%' + filterValue + '%', sortColumn, startRow, maximumRows);

            // The total is read from the first cell of table 0, separately from the page rows in
            // table 1.
            var result = new StorageVolumesPaged {RecordsCount = (int)ds.Tables[0].Rows[0][0]};

            var volumes = new List<StorageVolume>();
            ObjectUtils.FillCollectionFromDataView(volumes, ds.Tables[1].DefaultView);

            if (loadUsage)
            {
                // Builds one proxy per distinct ServiceId on the page. For example, ten rows on
                // two services make two proxies, and the same dictionary is reused for the file
                // probe below.
                var services = volumes.Select(v => v.ServiceId).Distinct().ToArray()
                    .ToDictionary(id => id, GetStorageSpaceService);        // Calling GetStorageSpaceService for each ServiceId

                // Fetches every volume of every involved cluster, then matches each one to a row
                // by name, ignoring case. Cluster volumes that have no row are skipped.
                var realVolumes = services.SelectMany(s => s.Value.GetVolume("*")).ToArray();
                for (var i = 0; i < realVolumes.Length; i++)
                {
                    var realVolume = realVolumes[i];
                    var v = volumes.FirstOrDefault(dbv => string.Equals(dbv.Name, realVolume.FriendlyName, StringComparison.InvariantCultureIgnoreCase));
                    if (v != null)
                    {
                        // Used bytes equal Size minus SizeRemaining. For example, 500 GB total
                        // with 120 GB remaining gives 380 GB.
                        v.ActuallyUsedSizeBytes = realVolume.Size - realVolume.SizeRemaining;
                        // Probes for any entry one level below the volume root with the *\*
                        // pattern on the row's file server. A null RealPath leaves only the
                        // pattern. IsEmpty is true when the probe finds nothing.
                        var path = Path.Combine(v.RealPath ?? "", "*\\*");
                        v.IsEmpty = !services[v.ServiceId].FileExists(v.FileServer, path);
                    }
                } 
            }

            result.Volumes = volumes.ToArray();

            return result;
        }

        public StorageVolume GetStorageVolumeById(int id)
        {
            // Maps the provider's reader into a StorageVolume. Resize, rename and remove treat a
            // null result as an unknown id.
            return ObjectUtils.FillObjectFromDataReader<StorageVolume>(_storageSpaceDirectDataProvider.GetStorageVolumeById(id));
        }

        /// <summary>
        /// Lists cluster volumes that could be imported. Errors are logged under a
        /// GetStorageVolumeForImport task and yield an empty array.
        /// </summary>
        public Volume[] GetStorageVolumeForImport(int serviceId)
        {
            try
            {
                var ss = GetStorageSpaceService(serviceId);
                
                var realVolumes = ss.GetVolume("*");
                
                // Only non system, i.e. with FriendlyName
                return realVolumes.Where(v => !string.IsNullOrEmpty(v.FriendlyName)).ToArray();
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("STORAGE_SPACES", "GetStorageVolumeForImport"))
                {
                    _taskManager.WriteError(e);
                    return new Volume[0];
                }
            }
        }

        /// <summary>
        /// Imports existing cluster volumes into the database one name at a time. A failure on one
        /// name is logged and recorded but does not stop the others. The result succeeds only when
        /// no name failed, and Value joins the failed names with ', '. The admin check sits outside
        /// the try, so its exception leaves the method.
        /// </summary>
        public StringResultObject ImportStorageVolumes(int serviceId, string[] volumeNames)
        {
            using (_taskManager.StartTask("STORAGE_SPACES", "ImportStorageVolumes"))
            {
                _securityContext.CheckAccessAdmin();

                _taskManager.WriteParameter("serviceId", serviceId);

                var failedVolumes = new List<string>();

                var ss = GetStorageSpaceService(serviceId);

                foreach (var volumeName in volumeNames)
                {
                    _taskManager.WriteParameter("volumeName", volumeName);

                    try
                    {
                        // Single throws when the name matches zero or several cluster volumes,
                        // which sends that name to the failure list.
                        var volume = ss.GetVolume(volumeName).Single();

                        var dbVolume = new StorageVolume
                        {
                            Name = volume.FriendlyName,
                            ServiceId = serviceId,
                            DriveLetter = volume.DriveLetter,
                            FileSystem = volume.FileSystemType.ToString(),
                            Path = volume.Path,
                        };

                        // CSV volumes must be listed as cluster shared volumes and take their
                        // mount path as DriveLetter. Any other volume must sit in a group that
                        // also holds a File Server resource and must have a drive letter.
                        if (dbVolume.IsCsv)
                        {
                            if (!ss.IsClusterSharedVolume(dbVolume.Name))
                            {
                                throw new Exception("Cluster Shared Volume '" + dbVolume.Name +
                                                    "' doesn't exist in C:\\ClusterStorage or similar path, please make sure it exists there to import.");
                            }

                            dbVolume.DriveLetter = GetCSVPath(ss, dbVolume.Name);
                        }
                        else
                        {
                            var clusterResources = ss.GetClusterResources();

                            // The disk resource is found by the name Cluster Virtual Disk
                            // (<name>), compared in lower case. CreateStorageVolume uses the same
                            // format when it moves a disk to a file server.
                            var volumeResourceName = "Cluster Virtual Disk (" + dbVolume.Name + ")";
                            var volumeResource = clusterResources.FirstOrDefault(r => r.Name.ToLower() == volumeResourceName.ToLower());
                            if (volumeResource == null)
                                throw new Exception("Resource '" + volumeResourceName + "' can't be found in the result of Get-ClusterResource command.");

                            // A disk still owned by the Available Storage group has no role to
                            // serve it, so this name fails.
                            if (volumeResource.OwnerGroup == "Available Storage")
                                throw new Exception("Volume '" + dbVolume.Name +
                                                    "' is Available Storage, please add it to Shared Cluster Storage or assign to File Server role to import.");

                            // The file server is the File Server resource that shares the disk's
                            // owner group. That group name is stored as FileServer.
                            var fileServerGroup = clusterResources.Where(r => r.ResourceType == "File Server").ToArray()
                                .FirstOrDefault(fs => fs.OwnerGroup == volumeResource.OwnerGroup);

                            if (fileServerGroup == null)
                                throw new Exception(
                                    $"File Server '{volumeResource.OwnerGroup}' can't be found for Volume {dbVolume.Name}. It was got from the result of Get-ClusterResource command.");

                            if (string.IsNullOrEmpty(dbVolume.DriveLetter))
                                throw new Exception("Volume '" + dbVolume.Name +
                                                    "' has the file server but isn't mapped to a drive, doesn't have a drive letter.");
                            dbVolume.FileServer = fileServerGroup.OwnerGroup;
                        }

                        // Checked before UpdateVolumeSizes, which reads the virtual disk's fields
                        // directly.
                        var vd = ss.GetVirtualDisk(dbVolume.Name);
                        if (vd == null)
                            throw new Exception("Can't find Virtual Disk for Volume '" + dbVolume.Name +
                                                "', please rename it as volume to import.");

                        UpdateVolumeSizes(dbVolume, ss);

                        // An insert result of zero or less counts as a failure for this name.
                        if (_storageSpaceDirectDataProvider.InsertStorageVolume(dbVolume) <= 0)
                            throw new Exception("Can't insert Volume '" + dbVolume.Name + "' into db.");
                    }
                    catch (Exception e)
                    {
                        failedVolumes.Add(volumeName);
                        _taskManager.WriteError(e);
                    }
                }

                var result = new StringResultObject { IsSuccess = !failedVolumes.Any(), Value = string.Join(", ", failedVolumes)};

                return result;
            }
        }

        /// <summary>
        /// Creates a volume on the cluster and records it. The steps are: validate sizes, create it
        /// with one or two tiers, read back the real sizes and path, and place a non-CSV volume on
        /// the least-loaded file server. The row is inserted last. Any error, including a null
        /// volume or a failed admin check, is logged and returned in the result instead of thrown.
        /// </summary>
        public IntResult CreateStorageVolume(StorageVolume volume)
        {
            var result = new IntResult { IsSuccess = true };

            using (_taskManager.StartTask("STORAGE_SPACES", "CREATE_STORAGE_VOLUME"))
            {
                try
                {
                    _securityContext.CheckAccessAdmin();

                    if (volume == null)
                        throw new ArgumentNullException(nameof(volume));

                    CheckMixedTiersSupport(volume);

                    var poolName = GetPoolName(volume.ServiceId);

                    _taskManager.Write("Creating new Storage Volume");
                    LogExtension.WriteVariables(new {poolName, volume.Id}, _taskManager, "");

                    var ss = GetStorageSpaceService(volume.ServiceId);

                    // If only the performance size is set, a Mirror volume of that size is
                    // created. If only the capacity size is set, a Parity volume is created. If
                    // both are set, one call passes comma lists, for example sizes 100,400 with
                    // tiers Performance,Capacity. Sizes are sent as strings.
                    if (volume.SizeBytesPerformance != 0 && (volume.SizeBytesCapacity == 0))
                        ss.CreateVolume(volume.Name, volume.IsCsv, volume.FileSystem, poolName,
                            volume.SizeBytesPerformance.ToString(), "Mirror");
                    else if (volume.SizeBytesPerformance == 0 && (volume.SizeBytesCapacity != 0))
                        ss.CreateVolume(volume.Name, volume.IsCsv, volume.FileSystem, poolName,
                            volume.SizeBytesCapacity.ToString(), "Parity");
                    else
                    {
                        // Both Non-null scenario
                        var sizes = $"{volume.SizeBytesPerformance},{volume.SizeBytesCapacity}";
                        // Evaluates to the literal Performance,Capacity, in the same order as the
                        // sizes string.
                        var tiers = $"{"Performance"},{"Capacity"}";
                        ss.CreateVolume(volume.Name, volume.IsCsv, volume.FileSystem, poolName, sizes, tiers);
                    }
                    _taskManager.Write("Volume's created, updating sizes.");
                    // Replaces the requested sizes with what the cluster actually allocated, so
                    // the row stores real values.
                    UpdateVolumeSizes(volume, ss);

                    _taskManager.Write("Updating Path");
                    // Single requires the new name to match exactly one volume on the cluster.
                    var realVolume = ss.GetVolume(volume.Name).Single();
                    volume.Path = realVolume.Path;

                    if (volume.IsCsv)
                    {
                        volume.DriveLetter = GetCSVPath(ss, volume.Name);
                    }
                    else
                    {
                        volume.DriveLetter = realVolume.DriveLetter;

                        _taskManager.Write("Check if File Server");
                        // A move happens only when FileServers is configured. Otherwise FileServer
                        // keeps whatever value the caller supplied.
                        var fileServer = GetSuitableFileServer(volume.ServiceId);

                        if (!string.IsNullOrEmpty(fileServer))
                        {
                            _taskManager.Write("Move volume to File Server");

                            ss.MoveResourceToFileServer("Cluster Virtual Disk (" + volume.Name + ")", fileServer);
                            volume.FileServer = fileServer;
                        }
                    }

                    _taskManager.Write("Write Volume to DB.");
                    result.Value = _storageSpaceDirectDataProvider.InsertStorageVolume(volume);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    result.AddError("Error saving Storage Space Direct", ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Loads the row, replaces its sizes with the new values and validates them. It then
        /// resizes on the cluster, re-reads the real sizes and updates the row. Validation runs on
        /// the in-memory copy, so rejected sizes leave both the cluster and the database untouched.
        /// </summary>
        public IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity)
        {
            var result = new IntResult { IsSuccess = true };

            using (_taskManager.StartTask("STORAGE_SPACES", "RESIZE_STORAGE_VOLUME"))
            {
                try
                {
                    _securityContext.CheckAccessAdmin();

                    var volume = GetStorageVolumeById(id);
                    if (volume == null)
                        throw new Exception($"Can't find volume with id = {id}");

                    LogExtension.WriteVariables(new { id, volume.SizeBytesPerformance, volume.SizeBytesCapacity, newSizePerformance, newSizeCapacity }, _taskManager, "");

                    volume.SizeBytesPerformance = newSizePerformance;
                    volume.SizeBytesCapacity = newSizeCapacity;

                    CheckMixedTiersSupport(volume);

                    _taskManager.Write("Resizing Storage Volume");

                    var ss = GetStorageSpaceService(volume.ServiceId);

                    // The branch follows the new sizes, not the volume's current layout. A single
                    // non-zero size resizes the whole virtual disk, while two non-zero sizes
                    // resize each tier.
                    if (volume.SizeBytesPerformance != 0 && (volume.SizeBytesCapacity == 0))
                        ss.ResizeVirtualDisk(volume.Name, volume.SizeBytesPerformance);
                    else if (volume.SizeBytesPerformance == 0 && (volume.SizeBytesCapacity != 0))
                        ss.ResizeVirtualDisk(volume.Name, volume.SizeBytesCapacity);
                    else
                    {
                        // Both Non-null scenario, resize tiers
                        ss.ResizeStorageTiers(volume.Name, volume.SizeBytesPerformance, volume.SizeBytesCapacity);
                    }

                    _taskManager.Write("Volume's resized, updating sizes.");
                    UpdateVolumeSizes(volume, ss);

                    _taskManager.Write("Write Volume to DB.");
                    result.Value = _storageSpaceDirectDataProvider.UpdateStorageVolume(volume);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    result.AddError("Error saving Storage Space Direct", ex);
                }

                return result;
            }
       }

        /// <summary>
        /// Renames the volume on the cluster first and then saves the new name. If the cluster call
        /// throws, the row keeps the old name.
        /// </summary>
        public IntResult RenameStorageVolume(int id, string newName)
        {
            var result = new IntResult {IsSuccess = true};

            using (_taskManager.StartTask("STORAGE_SPACES", "RENAME_STORAGE_VOLUME"))
            {
                try
                {
                    _securityContext.CheckAccessAdmin();

                    var volume = GetStorageVolumeById(id);
                    if (volume == null)
                        throw new Exception($"Can't find volume with id = {id}");

                    _taskManager.Write("Renaming Storage Volume");
                    LogExtension.WriteVariables(new {id, volume.Name, newName}, _taskManager, "");

                    var ss = GetStorageSpaceService(volume.ServiceId);
                    ss.RenameVolume(volume.Name, newName);

                    _taskManager.Write("Write Volume to DB.");
                    volume.Name = newName;
                    result.Value = _storageSpaceDirectDataProvider.UpdateStorageVolume(volume);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    result.AddError("Error saving Storage Space Direct", ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Refuses removal while any storage space uses the volume or while files exist under its
        /// root, returning a coded error without touching the cluster. Otherwise it removes the
        /// virtual disk if the cluster still reports one, then deletes the row, so a row whose disk
        /// is already gone can still be cleared.
        /// </summary>
        public IntResult RemoveStorageVolume(int id)
        {
            var result = new IntResult {IsSuccess = true};

            using (_taskManager.StartTask("STORAGE_SPACES", "REMOVE_STORAGE_VOLUME"))
            {
                try
                {
                    _securityContext.CheckAccessAdmin();

                    var volume = GetStorageVolumeById(id);
                    if (volume == null)
                        throw new Exception($"Can't find volume with id = {id}");

                    // This early return, like the next one, happens inside the using block, so the
                    // task is still closed.
                    if (_storageSpaceDirectDataProvider.AnyStorageSpaceByVolumeId(id))
                    {
                        result.AddError("ERROR_STORAGE_VOLUME_DELETE_SPACE_EXISTS", null);
                        return result;
                    }

                    var ss = GetStorageSpaceService(volume.ServiceId);

                    // The *\* probe matches any entry one level below the volume root; it is the
                    // same test GetStorageVolumesPaged uses to set IsEmpty.
                    var path = Path.Combine(volume.RealPath, "*\\*");
                    if (ss.FileExists(volume.FileServer, path))
                    {
                        result.AddError("ERROR_STORAGE_VOLUME_DELETE_FILES_EXISTS", null);
                        return result;
                    }

                    _taskManager.Write($"Removing Storage Volume (service id {volume.ServiceId})");

                    var virtualDisk = ss.GetVirtualDisk(volume.Name);
                    LogExtension.WriteVariables(new { id, volume.Name, virtualDisk}, _taskManager, "");
                    if (virtualDisk != null)
                        ss.RemoveVirtualDisk(volume.Name);

                    _taskManager.Write("Remove Volume from DB.");
                    _storageSpaceDirectDataProvider.RemoveStorageVolume(id);
                }
                catch (Exception ex)
                {
                    _taskManager.WriteError(ex);
                    result.AddError("Error saving Storage Space Direct", ex);
                }

                return result;
            }
        }

        #region Storage Space Common
        /// <summary>
        /// Turns cluster performance metrics into one info object. Each MetricId is split at
        /// ,Cluster= into a metric name and a cluster name, and ids without that part go under an
        /// empty key. For example, Volume.Size.Total,Cluster=C1 sets VolumesTotalSize for C1.
        /// Metric names not listed below are ignored.
        /// </summary>
        public StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId)
        {
            try
            {
                var ss = GetStorageSpaceService(serviceId);

                var perfInfos =  ss.GetPerformanceInfo();
                // Keyed by cluster name, and one entry is returned. When the proxy reports no
                // metrics, First throws; the error is logged and rethrown.
                var sdInfos = new Dictionary<string, StorageSpaceDirectInfo>();

                foreach (var perfInfo in perfInfos)
                {
                    var mids = perfInfo.MetricId.Split(new []{ ",Cluster="}, StringSplitOptions.None);
                    var clusterName = "";
                    if (mids.Length == 2)
                        clusterName = mids[1];

                    if (!sdInfos.ContainsKey(clusterName))
                        sdInfos.Add(clusterName, new StorageSpaceDirectInfo());

                    switch (mids[0])
                    {
                        case "PhysicalDisk.Capacity.Size.Total":
                            // Convert.ToInt64 throws on a value it cannot convert; that aborts the
                            // whole call through the catch below.
                            sdInfos[clusterName].PhysicalTotalSize = Convert.ToInt64(perfInfo.Value);
                            break;
                        case "PhysicalDisk.Capacity.Size.Used":
                            sdInfos[clusterName].PhysicalAllocatedSize = Convert.ToInt64(perfInfo.Value);
                            break;
                        case "Volume.Size.Total":
                            sdInfos[clusterName].VolumesTotalSize = Convert.ToInt64(perfInfo.Value);
                            break;
                        case "Volume.Size.Available":
                            sdInfos[clusterName].VolumeFreeSize = Convert.ToInt64(perfInfo.Value);
                            break;
                    }
                }

                // Just return the first, correct one, there SHOULD BE ONLY ONE STORAGE IN A CLUSTER

                return sdInfos.First().Value;
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("STORAGE_SPACES", "GET_STORAGE_SPACE_INFO"))
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Queries the Capacity and Performance tiers by name. A tier the proxy cannot size comes
        /// back as null, and any error is logged under GET_STORAGE_TIERS and rethrown.
        /// </summary>
        public StorageTiersInfo GetStorageTiersInfo(int serviceId)
        {
            try
            {
                var ss = GetStorageSpaceService(serviceId);

                var result = new StorageTiersInfo
                {
                    CapacityTierInfo = GetStorageTierInfo(ss, "Capacity"),
                    PerformanceTierInfo = GetStorageTierInfo(ss, "Performance")
                };

                return result;
            }
            catch (Exception e)
            {
                using (_taskManager.StartTask("STORAGE_SPACES", "GET_STORAGE_TIERS"))
                {
                    _taskManager.WriteError(e);
                    throw;
                }
            }
        }
        #endregion
    }
}
