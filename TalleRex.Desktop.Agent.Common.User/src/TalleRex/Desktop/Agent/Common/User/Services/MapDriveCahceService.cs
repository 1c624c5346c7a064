/*
 * Keeps the user's mapped-drive lists in user settings. GetMappedDrives, AddMappedDrive and
 * DeleteMappedDrive each read, filter and rewrite one whole array per drive type, under the
 * settings key that GetDriveKeyType picks. They match entries by normalized URL through the
 * MapDriveServiceHelper extensions. The two obsolete methods work on an older list kept under a
 * different key, which can be filled once from an XML file beside the executable. GetObsolete
 * swallows its errors, while every other public method logs and rethrows.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.User.Model;
using TalleRex.Desktop.Agent.Common.User.Setting;
using TalleRex.EnterpriseServer.Base.StorageSpaces;

namespace TalleRex.Desktop.Agent.Common.User.Services
{
    public class MapDriveCahceService : Singleton<MapDriveCahceService>
    {
        private MapDriveCahceService()
        {
        }

        /// <summary>
        /// Get user mapped drives
        /// </summary>
        /// <remarks>
        /// Obsolete, see GetMappedDrives
        /// </remarks>
        [Obsolete]
        public List<MappedDriveModel> GetObsolete()
        {
            try
            {
                // The settings value wins, so the XML file is read only while this key is still
                // null.
                var values = Singleton<UserSettings>.Inst.Get<MappedDriveModel[]>(UserSettingKeys.MappedDrives);
                if (values != null)
                {
                    return values.ToList();
                }

                var cachePath = AppDomain.CurrentDomain.BaseDirectory + @"\AppData.xml";
                if (File.Exists(cachePath))
                {
                    var formatter = new XmlSerializer(typeof(List<MappedDriveModel>));

                    using (var reader = new StreamReader(cachePath))
                    {
                        var result = (List<MappedDriveModel>)formatter.Deserialize(reader);

                        // Copies the file's list into settings so that later calls take the early
                        // return above; the XML file itself is left on disk.
                        Singleton<UserSettings>.Inst.Set(UserSettingKeys.MappedDrives, result?.ToArray());

                        return result;
                    }
                }
                else
                {
                    return new List<MappedDriveModel>();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(GetObsolete));

                // Any failure, including an unreadable XML file, yields an empty list, so callers
                // can't tell "no drives" from an error.
                return new List<MappedDriveModel>();
            }
        }

        /// <summary>
        /// Remove user mapped drive form config
        /// </summary>
        /// <remarks>
        /// Obsolete, see DeleteMappedDrive
        /// </remarks>
        [Obsolete]
        public void RemoveObsolete(string mappedDrive)
        {
            try
            {
                var drives = GetObsolete();
                // Removes every entry whose U equals the argument; the array is written back even
                // when nothing matched.
                drives.RemoveAll(drive => drive.U == mappedDrive);
                Singleton<UserSettings>.Inst.Set(UserSettingKeys.MappedDrives, drives.ToArray());
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(RemoveObsolete));

                throw;
            }
        }

        /// <summary>
        /// Get storage settings key
        /// </summary>
        /// <returns>Storage settings key</returns>
        private UserSettingKeys GetDriveKeyType(ClientDriveType type)
        {
            // Only CloudFolders has a storage key; any other drive type throws
            // IndexOutOfRangeException, which the public methods log and rethrow.
            switch (type)
            {
                case ClientDriveType.CloudFolders:
                    return UserSettingKeys.MappedDrivesCloudFolders;
                default:
                    throw new IndexOutOfRangeException($"Can't map {type}.");
            }
        }

        /// <summary>
        /// Get user mapped drives form config
        /// </summary>
        /// <returns>Mapped drives array</returns>
        public UserDrive[] GetMappedDrives(ClientDriveType driveType)
        {
            try
            {
                Log.Info($"GetMappedDrives('{driveType}') started");

                // A missing setting becomes an empty array, so callers never receive null.
                var configDrives = Singleton<UserSettings>.Inst.Get<UserDrive[]>(GetDriveKeyType(driveType)) ?? new UserDrive[0];

                Log.Info("GetMappedDrives: " + JsonConvert.SerializeObject(configDrives));

                return configDrives;
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(GetMappedDrives));

                throw;
            }
        }

        /// <summary>
        /// Add mapped drive
        /// </summary>
        /// <param name="url">Mapped drive url</param>
        public void AddMappedDrive(ClientDriveType driveType, string id, string driveLetter, string url)
        {
            try
            {
                url = url.NormalUrl();

                Log.Info($"{nameof(AddMappedDrive)}('{driveType}', '{url}') started");

                // Drops any entry with the same normalized URL before appending the new one, so
                // adding a URL again replaces its id and drive letter instead of adding a second
                // entry.
                Singleton<UserSettings>.Inst.Set(GetDriveKeyType(driveType), GetMappedDrives(driveType)
                    .Where(x => !x.Url.EqualsUrl(url))
                    .Union(new[]
                    {
                        new UserDrive
                        {
                            Id = id,
                            DriveLetter = driveLetter,
                            Url = url
                        }
                    }).ToArray());
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(AddMappedDrive));

                throw;
            }
        }

        /// <summary>
        /// Delete mapped drive
        /// </summary>
        /// <param name="url">Mapped drive url</param>
        public void DeleteMappedDrive(ClientDriveType driveType, string url)
        {
            try
            {
                Log.Info($"{nameof(DeleteMappedDrive)}('{driveType}', '{url}') started");

                // Matching goes through EqualsUrl, so a UNC WebDAV form and its https form remove
                // the same entry; an unmatched URL rewrites the array unchanged.
                Singleton<UserSettings>.Inst.Set(GetDriveKeyType(driveType), GetMappedDrives(driveType)
                    .Where(x => !x.Url.EqualsUrl(url))
                    .ToArray());
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(DeleteMappedDrive));

                throw;
            }
        }
    }
}
