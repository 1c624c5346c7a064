using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base;
using TalleRex.CoreEnterpriseServer.Base.StorageSpaces;
using TalleRex.CoreEnterpriseServer.ServerImplementation;
using TalleRex.CoreEnterpriseServer.StorageSpaces.S2D;
using TalleRex.CoreEsToServerProxy;
using TalleRex.CoreEsToServerProxy.Proxy;
using TalleRex.Core.Common.Providers;
using TalleRex.Core.Common.Providers.Base.StorageSpaces.S2D;
using TalleRex.Core.Common.ResultObjects;
using TalleRex.EnterpriseServer.Extensions;
using TalleRex.Providers.StorageSpaces.S2D;

namespace TalleRex.EnterpriseServer.Code.StorageSpaces.S2D;

/// <summary>
/// Windows Server Storage Spaces Direct functionality Controller.
/// </summary>
public class StorageSpaceDirectController : IStorageSpaceDirectController, IController
{
    #region Fields

    private readonly Lazy<SecurityContext> _securityContext;
    private readonly Lazy<IServerController> _serverController;
    private readonly Lazy<ITaskManager> _taskManager;
    
    private readonly ApiEnviromentHelper _apiEnviromentHelper;

    #endregion

    #region Constructors

    public StorageSpaceDirectController(ApiEnviromentHelper apiEnviromentHelper, Lazy<SecurityContext> securityContext, Lazy<IServerController> serverController, Lazy<ITaskManager> taskManager)
    {
        _apiEnviromentHelper = apiEnviromentHelper;
        _securityContext = securityContext;
        _serverController = serverController;
        _taskManager = taskManager;
    }

    #endregion

    #region StorageSpaceDirect

    /// <summary>
    /// Get list of all SSD services with Pool Name information.
    /// </summary>
    /// <returns>Agrgegare array of all services inside the group (inside the selected reseller scope if provided).</returns>
    public ServiceInfo[] GetStorageVolumesSupportedServices()
    {
        return _serverController.Value.GetServicesByGroupName("StorageSpaceServices")
            .Where(s => !string.IsNullOrEmpty(GetPoolName(s.ServiceId)))
            .ToArray();
    }

    /// <summary>
    /// Test connection to remote server.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <returns>True if connection could be established and uses winrm command.</returns>
    public bool TestRemoteConnection(int serviceId, string remoteServer)
    {
        try
        {
            _securityContext.Value.CheckAccessAdmin();
            
            var s2d = GetStorageSpaceService(serviceId);
            s2d.TestRemoteConnection(remoteServer);

            return true;
        }
        catch (Exception ex)
        {
            _taskManager.Value.StartTask("STORAGE_SPACES", "TEST_REMOTE_SERVER");
            _taskManager.Value.WriteError(ex);
            _taskManager.Value.CompleteTask();
            return false;
        }
    }

    /// <summary>
    /// Test if pool exists.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <param name="poolName">Pool Name.</param>
    /// <returns>True if pool exists on cluster and uses get-storagepool command.</returns>
    public bool TestPoolName(int serviceId, string remoteServer, string poolName)
    {
        try
        {
            _securityContext.Value.CheckAccessAdmin();
            
            var s2d = GetStorageSpaceService(serviceId);
            return s2d.TestPoolName(remoteServer, poolName);
        }
        catch (Exception ex)
        {
            _taskManager.Value.StartTask("STORAGE_SPACES", "TEST_POOL_NAME");
            _taskManager.Value.WriteError(ex);
            _taskManager.Value.CompleteTask();
            return false;
        }
    }

    /// <summary>
    /// Test if remote server is File Server.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <param name="fileServer">file server name.</param>
    /// <returns>True if file server exists on cluster.</returns>
    public bool IsFileServer(int serviceId, string remoteServer, string fileServer)
    {
        try
        {
            _securityContext.Value.CheckAccessAdmin();
            
            var s2d = GetStorageSpaceService(serviceId);
            return s2d.IsFileServer(remoteServer, fileServer);
        }
        catch (Exception ex)
        {
            _taskManager.Value.StartTask("STORAGE_SPACES", "IsFileServer");
            _taskManager.Value.WriteError(ex);
            _taskManager.Value.CompleteTask();
            return false;
        }
    }

    /// <summary>
    /// Returns first storage pool that starts with S2D.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <returns>S2D storage pool object.</returns>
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
    /// Returns storage pool object.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <param name="remoteServer">Remote server.</param>
    /// <param name="poolName">Pool Name.</param>
    /// <returns>Storage pool object.</returns>
    public StoragePool GetStoragePool(int serviceId, string remoteServer, string poolName)
    {
        _securityContext.Value.CheckAccessAdmin();
        
        var s2d = GetStorageSpaceService(serviceId);
        return s2d.GetStoragePools(remoteServer, poolName).FirstOrDefault();
    }

    /// <summary>
    /// Returns true if parity resiliency settings are supported by the cluster.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <returns>True if parity resiliency is supported</returns>
    public bool IsParityResiliencySupported(int serviceId)
    {
        var s2d = GetStorageSpaceService(serviceId);
        var tiers = s2d.GetStorageTiers();

        return tiers.Any(t => t.ResiliencySettingName == "Parity");
    }

    #endregion

    #region Storage Volumes
    
    /// <summary>
    /// Gets Storage Volumes for given service id.
    /// </summary>
    /// <param name="filterColumn">Filter column.</param>
    /// <param name="filterValue">Filter value.</param>
    /// <param name="sortColumn">Sort column.</param>
    /// <param name="startRow">Start row.</param>
    /// <param name="maximumRows">Maximum rows.</param>
    /// <param name="loadUsage">Need to load Usage data.</param>
    /// <returns>Storage Volumes.</returns>
    public StorageVolumesPaged GetStorageVolumesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool loadUsage)
    {
        var ds = StorageSpaceDirectDataProvider.GetStorageVolumesPaged(filterColumn, $"%{filterValue}%", sortColumn, startRow, maximumRows);

        var vp = new StorageVolumesPaged
        {
            RecordsCount = (int)ds.Tables[0].Rows[0][0]
        };

        var volumes = new List<StorageVolume>();
        ObjectUtils.FillCollectionFromDataView(volumes, ds.Tables[1].DefaultView);

        if (loadUsage)
        {
            var sServices = volumes.Select(v => v.ServiceId)
                .Distinct()
                .ToArray()
                .ToDictionary(id => id, GetStorageSpaceService);

            var realVolumes = sServices.SelectMany(s => s.Value.GetVolume("*")).ToArray();

            for (var i = 0; i < realVolumes.Length; i++)
            {
                var realVolume = realVolumes[i];
                var dbVolume = volumes.FirstOrDefault(dbv => string.Equals(dbv.Name, realVolume.FriendlyName, StringComparison.InvariantCultureIgnoreCase));

                if (dbVolume is null)
                {
                    continue;
                }

                dbVolume.ActuallyUsedSizeBytes = realVolume.Size - realVolume.SizeRemaining;

                var check = Path.Combine(dbVolume.RealPath ?? "", @"*\*");
                dbVolume.IsEmpty = !sServices[dbVolume.ServiceId].FileExists(dbVolume.FileServer, check);
            }
        }

        vp.Volumes = volumes.ToArray();
        return vp;
    }

    /// <summary>
    /// Gets Storage Volume from DB by id.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <returns>Storage Volume object.</returns>
    public StorageVolume GetStorageVolumeById(int id)
    {
        var reader = StorageSpaceDirectDataProvider.GetStorageVolumeById(id);
        return ObjectUtils.FillObjectFromDataReader<StorageVolume>(reader);
    }


    #endregion

    #region Import Volume
    /// <summary>
    /// Returns Storage Volumes that can be imported to Storage Space object by combining the result of Get-StorageVolume and Get-Volume commands.
    /// This method requires File Server role on Hyper-V enabled cluster membe since it has a powershell module for FailoverClusters.
    /// </summary>
    /// <param name="serviceId">Service Id.</param>
    /// <returns>Storage Volumes.</returns>
    public Volume[] GetStorageVolumeForImport(int serviceId)
    {
        try
        {
            return GetStorageSpaceService(serviceId).GetVolume("*").Where(v => !string.IsNullOrEmpty(v.FriendlyName)).ToArray();
        }
        catch (Exception ex)
        {
            _taskManager.Value.StartTask("STORAGE_SPACES", "GetStorageVolumeForImport");
            _taskManager.Value.WriteError(ex);
            _taskManager.Value.CompleteTask();
            return Array.Empty<Volume>();
        }
    }

    /// <summary>
    /// Import List of Volumes to database for easy storage space enrollment.
    /// </summary>
    /// <param name="serviceId">Service Id.</param>
    /// <param name="volumeNames">Volume Names.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    public StringResultObject ImportStorageVolumes(int serviceId, string[] volumeNames)
    {
        _securityContext.Value.CheckAccessAdmin();

        _taskManager.Value.StartTask("STORAGE_SPACES", "ImportStorageVolumes");
        _taskManager.Value.WriteParameter("serviceId", serviceId);

        var invalidVolumes = new List<string>();
        var ss = GetStorageSpaceService(serviceId);
        foreach (var volumeName in volumeNames)
        {
            _taskManager.Value.WriteParameter("volumeName", volumeName);

            try
            {
                //we check only for real volumes, so real path, free space, etc. can be set.
                var volume = ss.GetVolume(volumeName).Single();

                var ssVolume = new StorageVolume
                {
                    Name = volume.FriendlyName,
                    ServiceId = serviceId,
                    DriveLetter = volume.DriveLetter,
                    FileSystem = volume.FileSystemType.ToString(), //FAT, FAT32, NTFS, NTFS1, ReFS, exFAT
                    Path = volume.Path
                };

                //exception will be raised if we can't find csv volume.
                if (ssVolume.IsCSV)
                {
                    if (!ss.IsClusterSharedVolume(ssVolume.Name))
                        throw new Exception(
                            $"Cluster Shared Volume '{ssVolume.Name}' doesn't exist in C:\\ClusterStorage or similar path, please make sure it exists there to import.");

                    ssVolume.DriveLetter = GetCSVPath(ss, ssVolume.Name);
                }
                else
                {
                    var cr_list = ss.GetClusterResources();
                    var volumeResourceName = $"Cluster Virtual Disk ({ssVolume.Name})";
                    var volumeResource =
                        cr_list.FirstOrDefault(r => r.Name.ToLower() == volumeResourceName.ToLower());

                    if (volumeResource is null)
                    {
                        throw new Exception(
                            $"Resource '{volumeResourceName}' can't be found in the result of Get-ClusterResource command.");
                    }

                    if (volumeResource.OwnerGroup == "Available Storage")
                    {
                        throw new Exception(
                            $"Volume '{ssVolume.Name}' is Available Storage, please add it to Shared Cluster Storage or assign to File Server role to import.");
                    }

                    var fsResource = cr_list
                        .Where(r => r.ResourceType == "File Server")
                        .ToArray()
                        .FirstOrDefault(fs => fs.OwnerGroup == volumeResource.OwnerGroup);

                    if (fsResource is null)
                    {
                        throw new Exception(
                            $"File Server '{volumeResource.OwnerGroup}' can't be found for Volume {ssVolume.Name}. It was got from the result of Get-ClusterResource command.");
                    }

                    //probably suitable check if it's not CSV
                    if (string.IsNullOrEmpty(ssVolume.DriveLetter))
                    {
                        throw new Exception(
                            $"Volume '{ssVolume.Name}' has the file server but isn't mapped to a drive, doesn't have a drive letter.");
                    }

                    ssVolume.FileServer = fsResource.OwnerGroup;
                }

                var vd = ss.GetVirtualDisk(ssVolume.Name);
                if (vd is null)
                {
                        throw new Exception(
                            $"Can't find Virtual Disk for Volume '{ssVolume.Name}', please rename it as volume to import.");
                }

                UpdateVolumeSizes(ssVolume, ss);

                //everything seems to be fine, write info to db now
                if (StorageSpaceDirectDataProvider.InsertStorageVolume(ssVolume) <= 0)
                    throw new Exception(
                        $"Can't insert Volume '{ssVolume.Name}' into db.");
            }
            catch (Exception ex)
            {
                invalidVolumes.Add(volumeName);
                _taskManager.Value.WriteError(ex);
            }
        }

        _taskManager.Value.CompleteTask();
        return new StringResultObject { IsSuccess = !invalidVolumes.Any(), Value = string.Join(", ", invalidVolumes)};
    }

    #endregion

    #region Volume Management

    /// <summary>
    /// Create new Storage Volume.
    /// </summary>
    /// <param name="volume">Storage Volume.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    public IntResult CreateStorageVolume(StorageVolume volume)
    {
        var result = _taskManager.Value.StartResultTask<IntResult>("STORAGE_SPACES", "CREATE_STORAGE_VOLUME");

        try
        {
            _securityContext.Value.CheckAccessAdmin();
            
            if (volume is null)
            {
                throw new ArgumentNullException(nameof(volume));
            }
            
            CheckMixedTiersSupport(volume);
            var poolName = GetPoolName(volume.ServiceId);

            _taskManager.Value.Write("Creating new Storage Volume");
            LogExtension.WriteVariables(new
            {
                poolName,
                volume.Id
            }, _taskManager, "");

            var s2d = GetStorageSpaceService(volume.ServiceId);

            if (volume.SizeBytesPerformance != 0 && volume.SizeBytesCapacity == 0)
            {
                s2d.CreateVolume(volume.Name, volume.IsCSV, volume.FileSystem, poolName, volume.SizeBytesPerformance.ToString(), "Mirror");
            }
            else if (volume.SizeBytesPerformance == 0 && volume.SizeBytesCapacity != 0)
            {
                s2d.CreateVolume(volume.Name, volume.IsCSV, volume.FileSystem, poolName, volume.SizeBytesCapacity.ToString(), "Parity");
            }
            else
            {
                var tierSizes = $"{volume.SizeBytesPerformance},{volume.SizeBytesCapacity}";
                var resiliencySettingNames = "Performance,Capacity";
                s2d.CreateVolume(volume.Name, volume.IsCSV, volume.FileSystem, poolName, tierSizes, resiliencySettingNames);
            }

            _taskManager.Value.Write("Volume's created, updating sizes.");
            //update sizes.
            UpdateVolumeSizes(volume, s2d);
            _taskManager.Value.Write("Updating Path");
            //get natural path
            var vol = s2d.GetVolume(volume.Name).Single();
            volume.Path = vol.Path;
            //update additional properties
            if (volume.IsCSV)
            {
                //override value, it's hardcoded so sorta mounted.
                volume.DriveLetter = GetCSVPath(s2d, volume.Name);
            }
            else
            {
                volume.DriveLetter = vol.DriveLetter;

                _taskManager.Value.Write("Check if File Server");
                //cluster file server
                var fsResource = GetSuitableFileServer(volume.ServiceId);

                if (!string.IsNullOrEmpty(fsResource))
                {
                    _taskManager.Value.Write("Move volume to File Server");
                    s2d.MoveResourceToFileServer($"Cluster Virtual Disk ({volume.Name})", fsResource);
                    volume.FileServer = fsResource;
                }
            }

            //insert volume to DB
            _taskManager.Value.Write("Write Volume to DB.");
            result.Value = StorageSpaceDirectDataProvider.InsertStorageVolume(volume);
        }
        catch (Exception ex)
        {
            _taskManager.Value.WriteError(ex);
            result.AddError("Error saving Storage Space Direct", ex);
        }
        finally
        {
            if (!result.IsSuccess)
                _taskManager.Value.CompleteResultTask(result);
            else
                _taskManager.Value.CompleteResultTask();
        }

        return result;
    }

    /// <summary>
    /// Return UNC to CSV storage path:
    /// \\LocalCluster\C$\ClusterStorage\VolumeName.
    /// </summary>
    /// <param name="ss">Storage Space controller.</param>
    /// <param name="volumeName">Volume Name.</param>
    /// <returns>UNC path to volume.</returns>
    private string GetCSVPath(StorageSpaceServices ss, string volumeName)
    {
        return Path.Combine(ss.GetClusterStoragePath(), volumeName);
    }

    /// <summary>
    /// Gets suitable file server name where volume should be moved to 
    /// in order to be mapped to a disk by Mount-S2DVirtualDisk command.
    /// </summary>
    /// <param name="serviceId">Service Id.</param>
    /// <returns>Drive Letter or empty string if none is suitable.</returns>
    private string GetSuitableFileServer(int serviceId)
    {
        var serviceSettings = _serverController.Value.GetServiceSettings(serviceId);
        var fileservers = serviceSettings["FileServers"]?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        if (fileservers is null || !fileservers.Any()) //don't use, probably no file servers
            return null;

        //find suitable one, least used to spread usage.
        //apply max size so all volumes are shown
        var usedVolumes = GetStorageVolumesPaged("", "", "", 0, int.MaxValue, false);
        var leastUsedFileServer = fileservers
            .GroupJoin(usedVolumes.Volumes, 
                f => f,
                v => v.FileServer,
                (f, vs) => new KeyValuePair<string, int>(f, vs.Count()))
            .ToDictionary(p => p.Key, p => p.Value)
            .OrderBy(p => p.Value)
            .First();

        return leastUsedFileServer.Key;
    }

    /// <summary>
    /// Resize Storage Volume.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <param name="newSizePerformance">Size of performance tier.</param>
    /// <param name="newSizeCapacity">Size of capacity tier.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    public IntResult ResizeStorageVolume(int id, long newSizePerformance, long newSizeCapacity)
    {
        var result = _taskManager.Value.StartResultTask<IntResult>("STORAGE_SPACES", "RESIZE_STORAGE_VOLUME");

        try
        {
            _securityContext.Value.CheckAccessAdmin();
            
            var volume = GetStorageVolumeById(id);

            if (volume is null)
            {
                throw new Exception($"Can't find volume with id = {id}");
            }

            LogExtension.WriteVariables(new
            {
                id,
                volume.SizeBytesPerformance,
                volume.SizeBytesCapacity,
                newSizePerformance,
                newSizeCapacity
            }, _taskManager, "");
            volume.SizeBytesPerformance = newSizePerformance;
            volume.SizeBytesCapacity = newSizeCapacity;
            CheckMixedTiersSupport(volume);

            _taskManager.Value.Write("Resizing Storage Volume");
            var s2d = GetStorageSpaceService(volume.ServiceId);

            if (volume.SizeBytesPerformance != 0 && volume.SizeBytesCapacity == 0)
            {
                s2d.ResizeVirtualDisk(volume.Name, volume.SizeBytesPerformance);
            }
            else if (volume.SizeBytesPerformance == 0 && volume.SizeBytesCapacity != 0)
            {
                s2d.ResizeVirtualDisk(volume.Name, volume.SizeBytesCapacity);
            }
            else
            {
                s2d.ResizeStorageTiers(volume.Name, volume.SizeBytesPerformance, volume.SizeBytesCapacity);
            }

            _taskManager.Value.Write("Volume's resized, updating sizes.");
            //update sizes.
            UpdateVolumeSizes(volume, s2d);

            //update volume in DB
            _taskManager.Value.Write("Write Volume to DB.");
            result.Value = StorageSpaceDirectDataProvider.UpdateStorageVolume(volume);
        }
        catch (Exception ex)
        {
            _taskManager.Value.WriteError(ex);
            result.AddError("Error saving Storage Space Direct", ex);
        }
        finally
        {
            if (!result.IsSuccess)
                _taskManager.Value.CompleteResultTask(result);
            else
                _taskManager.Value.CompleteResultTask();
        }

        return result;
    }

    /// <summary>
    /// Rename Storage Volume.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <param name="newName">New Volume Name.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    public IntResult RenameStorageVolume(int id, string newName)
    {
        var result = _taskManager.Value.StartResultTask<IntResult>("STORAGE_SPACES", "RENAME_STORAGE_VOLUME");

        try
        {
            _securityContext.Value.CheckAccessAdmin();
            
            var volume = GetStorageVolumeById(id);

            if (volume is null)
            {
                throw new Exception($"Can't find volume with id = {id}");
            }

            _taskManager.Value.Write("Renaming Storage Volume");
            LogExtension.WriteVariables(new
            {
                id,
                oldName = volume.Name,
                newName
            }, _taskManager, "");
            var s2d = GetStorageSpaceService(volume.ServiceId);
            s2d.RenameVolume(volume.Name, newName);

            //update volume in DB
            _taskManager.Value.Write("Write Volume to DB.");
            volume.Name = newName;
            result.Value = StorageSpaceDirectDataProvider.UpdateStorageVolume(volume);
        }
        catch (Exception ex)
        {
            _taskManager.Value.WriteError(ex);
            result.AddError("Error saving Storage Space Direct", ex);
        }
        finally
        {
            if (!result.IsSuccess)
                _taskManager.Value.CompleteResultTask(result);
            else
                _taskManager.Value.CompleteResultTask();
        }

        return result;
    }

    /// <summary>
    /// Remove Storage Volume.
    /// </summary>
    /// <param name="id">Id.</param>
    /// <returns>Identity of added object or negative and not zero value if not successful.</returns>
    public IntResult RemoveStorageVolume(int id)
    {
        var result = _taskManager.Value.StartResultTask<IntResult>("STORAGE_SPACES", "REMOVE_STORAGE_VOLUME");

        try
        {
            _securityContext.Value.CheckAccessAdmin();
            var volume = GetStorageVolumeById(id);

            if (volume is null)
            {
                throw new Exception($"Can't find volume with id = {id}");
            }

            if (StorageSpaceDirectDataProvider.AnyStorageSpaceByVolumeId(id))
            {
                result.AddError("ERROR_STORAGE_VOLUME_DELETE_SPACE_EXISTS", null);
                return result;
            }

            var ss = GetStorageSpaceService(volume.ServiceId);

            var check = Path.Combine(volume.RealPath, @"*\*");
            if (ss.FileExists(volume.FileServer, check))
            {
                result.AddError("ERROR_STORAGE_VOLUME_DELETE_FILES_EXISTS", null);
                return result;
            }

            _taskManager.Value.Write($"Removing Storage Volume (service id {volume.ServiceId})");

            var virtualDisk = ss.GetVirtualDisk(volume.Name);
            LogExtension.WriteVariables(new
            {
                id,
                volumeName = volume.Name,
                virtualDisk
            }, _taskManager, "");
            if (virtualDisk is not null)
            {
                ss.RemoveVirtualDisk(volume.Name);
            }

            _taskManager.Value.Write("Remove Volume from DB.");
            StorageSpaceDirectDataProvider.RemoveStorageVolume(id);
        }
        catch (Exception ex)
        {
            _taskManager.Value.WriteError(ex);
            result.AddError("Error saving Storage Space Direct", ex);
        }
        finally
        {
            if (!result.IsSuccess)
                _taskManager.Value.CompleteResultTask(result);
            else
                _taskManager.Value.CompleteResultTask();
        }

        return result;
    }
    #endregion

    #region Disks Info

    /// <summary>
    /// Returns Storage Space Direct Usage Info.
    /// </summary>
    /// <param name="serviceId">Service Id.</param>
    /// <returns>Storage Space Direct Usage Info.</returns>
    public StorageSpaceDirectInfo GetStorageSpaceDirectInfo(int serviceId)
    {
        try
        {
            var usageInfo = GetStorageSpaceService(serviceId).GetPerformanceInfo();

            //only one pool per cluster, assume pool names are unique.
            var dic = new Dictionary<string, StorageSpaceDirectInfo>();

            //pool-wide
            //some fields will exist in list twice with different cluster names (vt in comment)
            foreach (var metric in usageInfo)
            {
                var idParameters = metric.MetricId.Split(new[] {",Cluster="}, StringSplitOptions.None);

                var poolName = "";
                if (idParameters.Length == 2)
                    poolName = idParameters[1];

                if (!dic.ContainsKey(poolName))
                {
                    dic.Add(poolName, new StorageSpaceDirectInfo());
                }

                switch (idParameters[0])
                {
                    //cluster storage performance nodes will share same Pool Name
                    case "PhysicalDisk.Capacity.Size.Total":
                        dic[poolName].PhysicalTotalSize = Convert.ToInt64(metric.Value);
                        break;
                    case "PhysicalDisk.Capacity.Size.Used":
                        dic[poolName].PhysicalAllocatedSize = Convert.ToInt64(metric.Value);
                        break;
                    case "Volume.Size.Total":
                        dic[poolName].VolumesTotalSize = Convert.ToInt64(metric.Value);
                        break;
                    case "Volume.Size.Available":
                        dic[poolName].VolumeFreeSize = Convert.ToInt64(metric.Value);
                        break;
                }
            }
            
            return dic.First().Value;
        }
        catch (Exception ex)
        {
            _taskManager.Value.StartTask("STORAGE_SPACES", "GET_STORAGE_SPACE_INFO");
            _taskManager.Value.WriteError(ex);
            _taskManager.Value.CompleteTask();
            throw;
        }
    }

    /// <summary>
    /// Returns Storage Tiers Usage Info.
    /// </summary>
    /// <param name="serviceId">Service Id.</param>
    /// <returns>Storage Tiers Usage Info.</returns>
    public StorageTiersInfo GetStorageTiersInfo(int serviceId)
    {
        try
        {
            var ss = GetStorageSpaceService(serviceId);
            return new StorageTiersInfo
            {
                CapacityTierInfo = GetStorageTierInfo(ss, "Capacity"),
                PerformanceTierInfo = GetStorageTierInfo(ss, "Performance"),
            };
        }
        catch (Exception ex)
        {
            _taskManager.Value.StartTask("STORAGE_SPACES", "GET_STORAGE_TIERS");
            _taskManager.Value.WriteError(ex);
            _taskManager.Value.CompleteTask();
            throw;
        }
    }

    private StorageTierInfo GetStorageTierInfo(StorageSpaceServices ss, string name)
    {
        try
        {
            var tierSize = ss.GetStorageTierSize(name);
            if (tierSize is null)
                return null;
            return new StorageTierInfo
            {
                PhysicalFreeSize = tierSize.TierSizeMax,
                PhysicalDivisorSize = tierSize.TierSizeDivisor
            };
        }
        catch (Exception ex)
        {
            _taskManager.Value.StartTask("STORAGE_SPACES", "GET_STORAGE_TIER_INFO");
            _taskManager.Value.WriteParameter("name", name);
            _taskManager.Value.WriteError(ex);
            _taskManager.Value.CompleteTask();
            throw;
        }
    }
    #endregion

    #region Internal Methods.

    private void UpdateVolumeSizes(StorageVolume volume, StorageSpaceServices ss)
    {
        var vd = ss.GetVirtualDisk(volume.Name);

        //no mixed tiers
        if (!vd.IsMixedTiers)
        {
            volume.SizeBytesPerformance = vd.Size;
            volume.SizeBytesCapacity = 0;

            return;
        }

        //one media type in each - analyze
        var tiers = ss.GetVolumeStorageTiers(volume.Name);

        if (tiers.Length != 2)
        {
            throw new Exception($"Can't find Storage Tiers for Volume '{volume.Name}', please rename it as volume.");
        }

        volume.SizeBytesPerformance = tiers[0].Size;
        volume.SizeBytesCapacity = tiers[1].Size;
    }

    /// <summary>
    /// Checks mixed tiers support (parity resiliency settings for capacity storage tier).
    /// </summary>
    /// <param name="volume">Volume.</param>
    /// <returns>Is parity resiliency supported.</returns>
    private bool CheckMixedTiersSupport(StorageVolume volume)
    {
        var parityResiliencySupported = IsParityResiliencySupported(volume.ServiceId);
        LogExtension.WriteVariables(new
        {
            parityResiliencySupported
        }, _taskManager, "");

        if (volume.SizeBytesPerformance == 0 && volume.SizeBytesCapacity == 0)
        {
            throw new Exception("Given sizes are zero");
        }

        if (volume.SizeBytesPerformance == 0 && !parityResiliencySupported)
        {
            throw new Exception("Given SizeBytesPerformance is zero when Parity isn't supported on this cluster");
        }
        
        if (volume.SizeBytesCapacity > 0 && !parityResiliencySupported)
        {
            throw new Exception("Given SizeBytesCapacity isn't zero when Parity isn't supported on this cluster");
        }

        return parityResiliencySupported;
    }

    /// <summary>
    /// Gets the pool name from service settings.
    /// </summary>
    /// <param name="serviceId">Service id.</param>
    /// <returns>PoolName service setting.</returns>
    private string GetPoolName(int serviceId)
    {
        var serviceSettings = _serverController.Value.GetServiceSettings(serviceId);
        return serviceSettings["StoragePoolName"];
    }

    /// <summary>
    /// Returns easy S2D cluster provider controller.
    /// </summary>
    /// <returns>S2D controller.</returns>
    private StorageSpaceServices GetStorageSpaceService(int serviceId)
    {
        var proxy = new StorageSpaceServices();
        ServiceProviderProxy.Init(_apiEnviromentHelper, _serverController.Value, proxy, serviceId, null);
        return proxy;
    }

    #endregion
}
