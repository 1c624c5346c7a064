/*
 * Keeps the user's Windows network drive letters in line with the cloud folders that a server API
 * reports for the stored credentials. Sync and Remap read the credentials, ask the server for the
 * folder list and read the current mappings through WMI. They then unmap, map or move drives
 * through mpr.dll. Unmap drops every mapped drive classed as a cloud folder. MapDrive and
 * UnmapDrive also update the mapped-drive cache and the Office trusted-locations services, so
 * those stay in step with Windows. Each public method keeps going after a failure on one drive and
 * rethrows the last error at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using TalleRex.Desktop.Agent.Common.Exceptions.Services;
using TalleRex.Desktop.Agent.Common.Helpers;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Settings;
using TalleRex.Desktop.Agent.Common.User.Model;
using TalleRex.Desktop.Agent.Common.User.Properties;
using TalleRex.Desktop.Agent.Common.User.Setting;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using Newtonsoft.Json;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    /// <summary>
    /// Singleton with no instance fields, so each call starts from fresh WMI and API data rather
    /// than from state kept between calls.
    /// </summary>
    public class MapDriveService : Singleton<MapDriveService>
    {
        private const uint ERROR_SESSION_CREDENTIAL_CONFLICT = 1219; // 0x000004C3

        /// <summary>
        /// With force set to true, the connection is cancelled even if files are open on it. The
        /// name may be a local device such as "X:" or a remote UNC path, and both forms are used in
        /// MapDrive.
        /// </summary>
        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>
        /// Returns a Win32 error code, and 0 means the connection was made.
        /// </summary>
        [DllImport("mpr.dll")]
        private static extern uint WNetAddConnection2(
          ref NetResource lpNetResource,
          string lpPassword,
          string lpUsername,
          uint dwFlags);

        /// <summary>
        /// Passes an empty result, so GetMappedLogicalDisks builds its host list only from the
        /// cache and the excluded-providers setting. A drive whose host appears in neither can't be
        /// recognised as a cloud folder and is left mapped.
        /// </summary>
        public void Unmap()
        {
            Exception lastException = null;
            try
            {
                this.Log.Info("Unmap started");
                ClientDrive[] mappedLogicalDisks = this.GetMappedLogicalDisks(new UserDrivesResult());
                this.TryUnmap(ClientDriveType.CloudFolder, mappedLogicalDisks, ref lastException);
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(Unmap));
                lastException = ex;
            }
            // A failure on one drive doesn't stop the others. Only the last recorded exception
            // reaches the caller, after every drive has been tried.
            if (lastException == null)
                return;
            throw lastException;
        }

        /// <summary>
        /// Removes every cloud-folder drive first, then maps the server list from scratch. Sync, by
        /// contrast, leaves correct mappings in place.
        /// </summary>
        public void Remap()
        {
            Exception lastException = null;
            try
            {
                this.Log.Info("Remap started");
                // With mapping disabled, the work is handed to Unmap. Its exception is caught
                // below and rethrown from here.
                if (!SettingsHelper.Get<bool>(CommonSettings.Inst, CommonSettingKeys.MapDrivesEnabled))
                {
                    this.Log.Info("Drive mapping disabled.");
                    this.Unmap();
                }
                else
                {
                    CredentialModel credentials = UserSettingsHelper.GetCredentials(UserSettings.Inst, UserSettingKeys.TalleRexCredentias);
                    UserDrivesResult cloudFolders = this.GetCloudFolders(credentials);
                    ClientDrive[] clientDriveArray = this.GetMappedLogicalDisks(cloudFolders);
                    // If the server flags an internal cloud-folder error, the existing drives are
                    // left untouched. This keeps a server-side fault from wiping the user's
                    // mappings. The test needs the whole flag value to be set.
                    if ((cloudFolders.Error & UserDrivesError.InternalErrorCloudFolders) != UserDrivesError.InternalErrorCloudFolders)
                    {
                        // Drives that couldn't be unmapped stay in the list and still hold their
                        // letters. If their URL is still on the server list, TryMergeDrives sees
                        // that URL as already mapped and doesn't map it again.
                        ClientDrive[] remainingDrives = this.TryUnmap(ClientDriveType.CloudFolder, clientDriveArray, ref lastException);
                        this.TryMergeDrives(ClientDriveType.CloudFolder, credentials, cloudFolders.CloudFoldersDrives, remainingDrives, ref lastException);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(Remap));
                lastException = ex;
            }
            if (lastException == null)
                return;
            throw lastException;
        }

        /// <summary>
        /// Only the difference is applied: stale drives are unmapped, missing folders are mapped,
        /// and drives on the wrong letter are moved.
        /// </summary>
        public void Sync()
        {
            Exception lastException = null;
            try
            {
                this.Log.Info("Sync started");
                if (!SettingsHelper.Get<bool>(CommonSettings.Inst, CommonSettingKeys.MapDrivesEnabled))
                {
                    this.Log.Info("Drive mapping disabled.");
                    this.Unmap();
                }
                else
                {
                    CredentialModel credentials = UserSettingsHelper.GetCredentials(UserSettings.Inst, UserSettingKeys.TalleRexCredentias);
                    UserDrivesResult cloudFolders = this.GetCloudFolders(credentials);
                    ClientDrive[] clientDriveArray = this.GetMappedLogicalDisks(cloudFolders);
                    if ((cloudFolders.Error & UserDrivesError.InternalErrorCloudFolders) != UserDrivesError.InternalErrorCloudFolders)
                        this.TryMergeDrives(ClientDriveType.CloudFolder, credentials, cloudFolders.CloudFoldersDrives, clientDriveArray, ref lastException);
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(Sync));
                lastException = ex;
            }
            if (lastException == null)
                return;
            throw lastException;
        }

        /// <summary>
        /// Works on a copy, and a drive is removed from the copy only when its unmap succeeds. The
        /// returned array is what is still mapped: failed drives plus every drive of another type.
        /// </summary>
        private ClientDrive[] TryUnmap(
          ClientDriveType driveType,
          ClientDrive[] mappedDrives,
          ref Exception lastException)
        {
            List<ClientDrive> list = new List<ClientDrive>(mappedDrives);
            try
            {
                // The matching drives are snapshotted with ToArray because the loop removes items
                // from the list it filters.
                foreach (ClientDrive clientDrive in list.Where<ClientDrive>(x => x.Type == driveType).ToArray<ClientDrive>())
                {
                    try
                    {
                        this.UnmapDrive(clientDrive.Type, clientDrive.Letter, clientDrive.UncPath);
                        list.Remove(clientDrive);
                    }
                    catch (Exception ex)
                    {
                        this.Log.Error(ex, nameof(TryUnmap));
                        lastException = ex;
                    }
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(TryUnmap));
                lastException = ex;
            }
            return list.ToArray();
        }

        /// <summary>
        /// Runs three passes over a working copy of the mapped drives. First it unmaps drives of
        /// this type whose URL is no longer on the server. Then it maps server folders with no
        /// drive yet. Last it moves drives whose letter differs from the folder's preferred letter.
        /// It returns the resulting set.
        /// </summary>
        private ClientDrive[] TryMergeDrives(
          ClientDriveType driveType,
          CredentialModel credentials,
          UserDrive[] cloudFolders,
          ClientDrive[] mappedDrives,
          ref Exception lastException)
        {
            List<ClientDrive> result = new List<ClientDrive>(mappedDrives);
            List<string> outOfDriveLetters = new List<string>();
            try
            {
                // Stale drives are evaluated now, before the working list changes.
                ClientDrive[] array = result.Where<ClientDrive>(drive => drive.Type == driveType && !cloudFolders.Any<UserDrive>(folder => MapDriveServiceHelper.EqualsUrl(folder.Url, drive.UncPath))).ToArray<ClientDrive>();
                // Lazy query, so it runs at the third loop. By then it already sees drives removed
                // in the first pass and drives added in the second. The match is by URL against
                // any drive in the list, whatever its type.
                var list = cloudFolders.Select(folder => new
                {
                    Folder = folder,
                    Drive = result.FirstOrDefault<ClientDrive>(drive => MapDriveServiceHelper.EqualsUrl(folder.Url, drive.UncPath))
                }).Where(x =>
                {
                    // Only folders that already have a drive and sit on another letter count as
                    // moves. Folders with no drive at all are handled by the mapping pass.
                    if (x.Drive != null)
                        return !MapDriveServiceHelper.EqualsDriveLetter(x.Drive.Letter, x.Folder.DriveLetter);
                    return false;
                });
                // Also lazy, so it is checked per folder during the mapping loop. If the server
                // lists the same URL twice, the second entry finds the drive just added for the
                // first one and is skipped.
                IEnumerable<UserDrive> userDrives = cloudFolders.Where<UserDrive>(folder => !result.Any<ClientDrive>(drive => MapDriveServiceHelper.EqualsUrl(drive.UncPath, folder.Url)));
                foreach (ClientDrive clientDrive in array)
                {
                    try
                    {
                        this.UnmapDrive(driveType, clientDrive.Letter, clientDrive.UncPath);
                        result.Remove(clientDrive);
                    }
                    catch (Exception ex)
                    {
                        this.Log.Error(ex, nameof(TryMergeDrives));
                        lastException = ex;
                    }
                }
                foreach (UserDrive folder in userDrives)
                {
                    try
                    {
                        // Returns the preferred letter if it is free, otherwise another free one.
                        // A folder mapped to a fallback letter later shows up in the move pass.
                        string freeDriveLetter = this.GetFreeDriveLetter(result, folder);
                        if (string.IsNullOrEmpty(freeDriveLetter))
                        {
                            // Folders that get no letter are collected and reported together as
                            // one error at the end.
                            outOfDriveLetters.Add(folder.DriveLetter);
                        }
                        else
                        {
                            this.MapDrive(driveType, folder.Id, freeDriveLetter, folder.Url, credentials);
                            result.Add(new ClientDrive()
                            {
                                Letter = freeDriveLetter,
                                Type = driveType,
                                UncPath = MapDriveServiceHelper.NormalUrl(folder.Url)
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Log.Error(ex, nameof(TryMergeDrives));
                        lastException = ex;
                    }
                }
                // Example: a folder prefers S but is mapped on T. It is moved only if S is neither
                // in the working list nor among the drives Windows reports. The old drive is
                // unmapped before the new one is mapped. If MapDrive then fails, the folder is
                // left without a drive and the error is recorded.
                foreach (var moved in list)
                {
                    try
                    {
                        if (!result.Select<ClientDrive, string>(x => MapDriveServiceHelper.NormalDriveLetter(x.Letter)).Union<string>(DriveInfo.GetDrives().Select<DriveInfo, string>(x => MapDriveServiceHelper.NormalDriveLetter(x.Name))).Distinct<string>().ToArray<string>().Contains<string>(moved.Folder.DriveLetter))
                        {
                            this.UnmapDrive(driveType, moved.Drive.Letter, moved.Drive.UncPath);
                            result.Remove(moved.Drive);
                            this.MapDrive(driveType, moved.Folder.Id, moved.Folder.DriveLetter, moved.Folder.Url, credentials);
                            result.Add(new ClientDrive()
                            {
                                Letter = moved.Folder.DriveLetter,
                                Type = driveType,
                                UncPath = MapDriveServiceHelper.NormalUrl(moved.Folder.Url)
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Log.Error(ex, nameof(TryMergeDrives));
                        lastException = ex;
                    }
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(TryMergeDrives));
                lastException = ex;
            }
            // Only one exception is kept, so the out-of-letters error is raised only when nothing
            // else failed.
            if (lastException == null && outOfDriveLetters.Count > 0)
                lastException = new Exception(string.Format(Resources.AllDrivesOccupiedError, string.Join(", ", outOfDriveLetters)));
            return result.ToArray();
        }

        /// <summary>
        /// Rethrows after logging, so the caller's per-folder catch records the failure and moves
        /// on to the next folder.
        /// </summary>
        private string GetFreeDriveLetter(List<ClientDrive> mappedDrives, UserDrive folder)
        {
            try
            {
                string normalDriveLetter = MapDriveServiceHelper.NormalDriveLetter(folder.DriveLetter);
                IEnumerable<string> enumerable = DriveInfo.GetDrives().Select<DriveInfo, string>(x => MapDriveServiceHelper.NormalDriveLetter(x.Name));
                Log.Error("SystemDrives: " + JsonConvert.SerializeObject(enumerable));
                // Occupied letters are those tracked in the working list plus every drive Windows
                // reports, including local disks.
                string[] array = mappedDrives.Select<ClientDrive, string>(x => MapDriveServiceHelper.NormalDriveLetter(x.Letter)).Union<string>(enumerable).Distinct<string>().ToArray<string>();
                // If the preferred letter is taken, the highest free letter from D to Z is chosen.
                // Example: with X, Y and Z in the occupied set, the candidates end at W, so W is
                // returned. If all of D to Z are occupied, LastOrDefault yields null, and
                // TryMergeDrives treats that as out of letters.
                if (array.Contains<string>(normalDriveLetter))
                {
                    List<string> source = new List<string>();
                    for (char ch = 'D'; ch <= 'Z'; ++ch)
                        source.Add(ch.ToString());
                    normalDriveLetter = source.Except<string>(array).LastOrDefault<string>();
                    if (string.IsNullOrEmpty(normalDriveLetter))
                        this.Log.Error(string.Format("There are no free letters for shared folder {0} - {1}", normalDriveLetter, folder.Url));
                }
                return normalDriveLetter;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(GetFreeDriveLetter));
                throw;
            }
        }

        /// <summary>
        /// Connects a UNC path to a drive letter with the given credentials. On success the mapping
        /// is recorded in the cache and the trusted-locations service. Any other result throws with
        /// the Win32 code.
        /// </summary>
        private void MapDrive(
          ClientDriveType driveType,
          string id,
          string driveName,
          string url,
          CredentialModel credentials)
        {
            try
            {
                this.Log.Info(string.Format("MapDrive ('{0}', '{1}', '{2}', '{3}') started", driveType, driveName, url, credentials.Username));
                // dwType 1 is RESOURCETYPE_DISK. The local name needs the trailing colon, so "X"
                // becomes "X:".
                NetResource lpNetResource = new NetResource()
                {
                    dwType = 1U,
                    lpLocalName = driveName + ":",
                    lpRemoteName = url,
                    lpProvider = null
                };
                uint addResult = WNetAddConnection2(ref lpNetResource, credentials.Password, credentials.Username, 0U);
                // Windows returns 1219 when the same server is already connected under different
                // credentials. Both the connection to the path and any existing use of the letter
                // are cancelled, then the add is retried once.
                if (addResult == ERROR_SESSION_CREDENTIAL_CONFLICT)
                {
                    this.Log.Warn("MapDrive: Error 1219 (credential conflict) for " + url + ". Clearing and retrying.");
                    int cancelResult = WNetCancelConnection2(url, 0, true);
                    this.Log.Info(string.Format("WNetCancelConnection2('{0}') returned {1}", url, cancelResult));
                    cancelResult = WNetCancelConnection2(driveName + ":", 0, true);
                    this.Log.Info(string.Format("WNetCancelConnection2('{0}:') returned {1}", driveName, cancelResult));
                    addResult = WNetAddConnection2(ref lpNetResource, credentials.Password, credentials.Username, 0U);
                }
                // Bookkeeping happens only after Windows confirms the connection, so the cache
                // never lists a drive that failed to map.
                if (addResult == 0U)
                {
                    Singleton<MapDriveCahceService>.Inst.AddMappedDrive(driveType, id, driveName, url);
                    Singleton<OfficeTrustedLocationsService>.Inst.AddDriveLetter(driveName);
                    this.Log.Info("Drive " + lpNetResource.lpLocalName + " is now connected to " + lpNetResource.lpRemoteName);
                }
                else
                    throw new Exception(string.Format(Resources.MappingFailedErrorCodeFormat, addResult));
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(MapDrive));
                throw;
            }
        }

        /// <summary>
        /// Accepts the letter with or without a colon. An empty name makes Last throw, which is
        /// logged and rethrown.
        /// </summary>
        private void UnmapDrive(ClientDriveType driveType, string driveName, string url)
        {
            try
            {
                this.Log.Info(string.Format("UnmapDrive ('{0}', '{1}', '{2}') started", driveType, driveName, url));
                string name = driveName.Last<char>() == ':' ? driveName : driveName + ":";
                int cancelResult = WNetCancelConnection2(name, 0, true);
                // A failed cancel is only logged. The cache and trusted-location cleanup still
                // run, so a letter Windows had already dropped is removed from the bookkeeping
                // too.
                if (cancelResult != 0)
                {
                    this.Log.Warn(string.Format("WNetCancelConnection2('{0}') returned error {1}", name, cancelResult));
                }
                Singleton<MapDriveCahceService>.Inst.DeleteMappedDrive(driveType, url);
                Singleton<MapDriveCahceService>.Inst.RemoveObsolete(driveName);
                Singleton<OfficeTrustedLocationsService>.Inst.RemoveDriveLetter(driveName);
                this.Log.Info("Drive " + name + " disconnected successfully");
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(UnmapDrive));
                throw;
            }
        }

        /// <summary>
        /// Lists every mapped network drive Windows reports through WMI. Each row is passed to
        /// ClientDrive.Create together with the known cloud-folder hosts.
        /// </summary>
        private ClientDrive[] GetMappedLogicalDisks(UserDrivesResult userDrives)
        {
            try
            {
                this.Log.Info("GetMappedLogicalDisks started");
                // The hosts come from the server's folder URLs, the cached mappings and the
                // excluded-providers setting, normalised and de-duplicated. Two folders on one
                // host yield one entry. Each URL must be absolute, or the Uri constructor throws
                // and the whole read fails.
                string[] array = (userDrives.CloudFoldersDrives ?? Array.Empty<UserDrive>()).Select<UserDrive, string>(x => x.Url).Union<string>(Singleton<MapDriveCahceService>.Inst.GetMappedDrives(ClientDriveType.CloudFolder).Select<UserDrive, string>(x => x.Url)).Distinct<string>().Select<string, string>(x => new Uri(x).Host).Union<string>(SettingsHelper.Get<string[]>(CommonSettings.Inst, CommonSettingKeys.ExcludedCloudFoldersProviders) ?? new string[0]).Select<string, string>(x => MapDriveServiceHelper.NormalUrl(x)).Distinct<string>().ToArray<string>();
                this.Log.Info("CloudFoldersProviders: " + string.Join(", ", array));
                List<ClientDrive> clientDriveList = new List<ClientDrive>();
                using (ManagementObjectSearcher brilalinLogicalDiskSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_MappedLogicalDisk"))
                {
                    using (ManagementObjectCollection mappedLogicalDisks = brilalinLogicalDiskSearcher.Get())
                    {
                        foreach (ManagementBaseObject managementBaseObject in mappedLogicalDisks)
                        {
                            // Each WMI row is disposed as soon as ClientDrive.Create returns for
                            // it.
                            using (managementBaseObject)
                                clientDriveList.Add(ClientDrive.Create(array, managementBaseObject));
                        }
                    }
                }
                this.Log.Info("GetMappedLogicalDisks: " + JsonConvert.SerializeObject(clientDriveList));
                return clientDriveList.ToArray();
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(GetMappedLogicalDisks));
                throw;
            }
        }

        /// <summary>
        /// Asks the server for the user's drives. With no username, or a null API reply, it returns
        /// an empty result with no error, which Sync reads as having no folders to map.
        /// </summary>
        private UserDrivesResult GetCloudFolders(CredentialModel credentials)
        {
            try
            {
                UserDrivesResult result = new UserDrivesResult()
                {
                    CloudFoldersDrives = new UserDrive[0],
                    Error = UserDrivesError.None
                };
                if (string.IsNullOrEmpty(credentials?.Username))
                {
                    this.Log.Info("GetCloudFolders: UserName is null");
                    return result;
                }
                this.Log.Info("GetCloudFolders ('" + credentials.Username + "') started");
                UriCredentialModel cred = new UriCredentialModel(Singleton<UserApiService>.Inst.GetApiFromRegistry(), credentials.Username, credentials.Password);
                UserDrivesResult fromApi = Singleton<UserApiService>.Inst.GetFromApi<UserDrivesResult>("/api/v2/device/GetUserDrivesResult", cred.Password);
                if (fromApi == null)
                {
                    this.Log.Info("GetCloudFolders: result is null");
                    return result;
                }
                this.Log.Info("GetCloudFolders: " + JsonConvert.SerializeObject(fromApi));
                // The error flags are checked in a fixed order: network, then maintenance, then
                // invalid credentials. The first one set becomes the exception. Callers catch it
                // before touching any drive, so the mappings stay as they were.
                if ((fromApi.Error & UserDrivesError.NetworkError) == UserDrivesError.NetworkError)
                    throw new ServiceUnavailableException(Resources.NetworkError);
                if ((fromApi.Error & UserDrivesError.MaintenanceMode) == UserDrivesError.MaintenanceMode)
                    throw new ServiceUnavailableException(Resources.MaintenanceMode);
                if ((fromApi.Error & UserDrivesError.InvalidCredentials) == UserDrivesError.InvalidCredentials)
                    throw new InvalidCredentialException(Resources.InvalidCredentials);
                // Other flags, such as InternalErrorCloudFolders, are returned unchanged for the
                // caller to check.
                return fromApi;
            }
            catch (Exception ex)
            {
                this.Log.Error(ex, nameof(GetCloudFolders));
                throw;
            }
        }
    }
}
