using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using TalleRex.Desktop.Agent.Common.Exceptions.Helpers;
using TalleRex.Desktop.Agent.Common.Model;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.Desktop.Agent.Common.WebClient;
using TalleRex.Providers.WinAgent;

namespace TalleRex.Desktop.Agent.Common.Helpers
{
    /// <summary>
    /// Maps and unmaps network drives through mpr.dll and records each mapping with DataHelper.
    /// </summary>
    public static class MapDriveHelper
    {
        private const uint ResourcetypeDisk = 0x00000001;

        [DllImport("mpr.dll")]
        private static extern uint WNetAddConnection2(ref NetResource lpNetResource, string lpPassword,
            string lpUsername, uint dwFlags);

        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        internal static void MapDrive(string username, string password, string serverDriveLetter, string userDriveLetter,
            string uncPath)
        {
            var netResource = new NetResource
            {
                dwType = ResourcetypeDisk,
                lpLocalName = $"{userDriveLetter}:",
                lpRemoteName = uncPath,
                lpProvider = null
            };
            // Flags of zero make a non-persistent connection that is not restored at the next
            // logon.
            uint result = WNetAddConnection2(ref netResource, password, username, 0);

            // A zero return is success; any other value is a Win32 error code, placed in the
            // exception message.
            if (result == 0)
            {
                // The mapping is recorded under the server's letter and points to the local drive
                // name, which includes the colon, e.g. "E:".
                DataHelper.Save(serverDriveLetter, netResource.lpLocalName);
                Log.For(null).Info($"Drive {netResource.lpLocalName} is now connected to {netResource.lpRemoteName}");
            }
            else
                throw new Exception("Mapping failed. Error code: " + result);
        }

        /// <summary>
        /// Picks the highest free letter from D to Z; letters already in use and letters in
        /// newLetters both count as taken.
        /// </summary>
        internal static string GetAvailableDriveLetter(IEnumerable<char> newLetters)
        {
            var letters = new List<char>();
            for (char c = 'D'; c <= 'Z'; c++)
                letters.Add(c);

            var driveLetters = DriveInfo.GetDrives().Select(x => x.Name.ToUpper().First()).ToList();
            driveLetters = driveLetters.Union(newLetters).ToList();

            // Last() throws InvalidOperationException when every letter from D to Z is taken.
            // Example: with C, D and E in use and newLetters {Z}, the result is "Y".
            return letters.Except(driveLetters).Last().ToString(CultureInfo.InvariantCulture);
        }

        internal static List<RootFolderModel> GetCloudFolders(string username, string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                Log.For(typeof(MapDriveHelper)).Info("Password is null or empty.");
            }

            Log.For(typeof(MapDriveHelper)).Info($"Get cloud folders by username: {username}");

            try
            {
                var api = ApiHelper.GetApiFromRegistry();
                var result = $"{api}/api/cloudfolders";

                Log.For(typeof (MapDriveHelper)).Info($"Api from registry: {api}");
                Log.For(typeof (MapDriveHelper)).Info("Api method: /api/cloudfolders");
                Log.For(typeof (MapDriveHelper)).Info($"Result api: {result}");

                var account = new AgentAccount
                {
                    Login = username,
                    Password = password,
                    DeviceGuid = GuidHelper.GetDeviceGuid(),
                    ApiKey = ApiKeyHelper.GetApiKey()?.Key
                };

                var json = new JavaScriptSerializer().Serialize(account);

                using (var client = ApiHelper.WebClient())
                {
                    var response = client.UploadString(result, json);

                    var deserializer = new JavaScriptSerializer();
                    return deserializer.Deserialize<List<RootFolderModel>>(response);
                }
            }
            catch (WebException ex)
            {
                Log.For(typeof (RootFolderModel)).Error(ex.Message, ex);
                throw new MapDriveHelperException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                Log.For(typeof (RootFolderModel)).Error(ex.Message, ex);
                return new List<RootFolderModel>();
            }
        }

        internal static void UnmapDrive(string driveName)
        {
            // Last() throws when driveName is empty. A bare letter such as "E" becomes "E:" so the
            // name matches what MapDrive records.
            if (driveName.Last() != ':')
                driveName += ":";

            // The force flag cancels the connection even with open files. The return code is
            // ignored, so the record is removed and success is logged in every case.
            WNetCancelConnection2(driveName, 0, true);
            DataHelper.Remove(driveName);
            Log.For(typeof (MapDriveHelper)).Info($"Drive {driveName} disconnected successfully");
        }
    }
}
