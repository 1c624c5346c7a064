/*
 * Clears cached rights-management and protection data for every profile on the machine. Execute
 * reads the profiles root from the machine-wide ProfileList key and empties fixed folders under
 * each profile's AppData\Local with ClearDir. It then deletes fixed Office and MSIPC key trees in
 * each HKEY_USERS hive with ClearRegistryUserKey. Both helpers catch and log their own failures,
 * so one locked path does not stop the rest.
 */
using System;
using Microsoft.Win32;
using System.IO;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Commands;

namespace TalleRex.Desktop.Agent.Common.Service.CommandRunners
{
    [CommandRunner(typeof(ResetAipSettingsCommand))]
    public class ResetAipSettingsCommandRunner : CommandRunnerBase, ICommandRunner
    {
        public void Execute(object command)
        {
            var typedCommand = (ResetAipSettingsCommand)command;

            try
            {
                string profilesDirectory = null;
                using (RegistryKey profilesKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MICROSOFT\WINDOWS NT\CurrentVersion\ProfileList"))
                {
                    // If the key or its value is missing, this line throws and the outer catch
                    // logs it, so neither the folders nor the registry keys are cleared.
                    profilesDirectory = profilesKey.GetValue("ProfilesDirectory").ToString();
                }
                foreach (string score_key in new string[]
                                          {
                    @"AppData\Local"
                                          })
                {
                    foreach (var usrDir in Directory.GetDirectories(profilesDirectory))
                    {
                        ClearDir(Path.Combine(usrDir, score_key, @"Microsoft\DRM"));
                        ClearDir(Path.Combine(usrDir, score_key, @"Microsoft\MSIPC"));
                        // ClearDir only logs and returns when the path is not a directory, so a
                        // Policy.msip that is a file is left to the DeleteFile call that follows.
                        ClearDir(Path.Combine(usrDir, score_key, @"Microsoft\MSIP\Policy.msip"));
                        ClearDir(Path.Combine(usrDir, score_key, @"Microsoft\MSIP\TokenCache"));
                        Singleton<FileService>.Inst.DeleteFile(Path.Combine(usrDir, score_key, @"Microsoft\MSIP\Policy.msip"));
                    }
                }


                // HKEY_USERS lists only the hives loaded at this moment, so only those users' keys
                // are cleared.
                foreach (var subKey in Registry.Users.GetSubKeyNames())
                {
                    ClearRegistryUserKey($"{subKey}\\SOFTWARE\\Microsoft\\Office\\15.0\\Common\\Identity");
                    ClearRegistryUserKey($"{subKey}\\SOFTWARE\\Microsoft\\Office\\14.0\\Common\\DRM");
                    ClearRegistryUserKey($"{subKey}\\SOFTWARE\\Microsoft\\Office\\15.0\\Common\\DRM");
                    ClearRegistryUserKey($"{subKey}\\SOFTWARE\\Microsoft\\Office\\16.0\\Common\\DRM");
                    ClearRegistryUserKey($"{subKey}\\SOFTWARE\\Classes\\Local Settings\\Software\\Microsoft\\MSIPC");

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }


        /// <summary>
        /// Deletes depth-first: the files, then each subdirectory by recursion, then the directory
        /// itself. A failure inside a subdirectory is logged by that call, and the parent still
        /// goes on with its remaining entries.
        /// </summary>
        private void ClearDir(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Log.Info($"Directory {path} does not exists.");
                    return;
                }

                foreach (var file in Directory.GetFiles(path))
                {
                    Singleton<FileService>.Inst.DeleteFile(file);
                }

                foreach (var dir in Directory.GetDirectories(path))
                {
                    ClearDir(dir);
                }
                Singleton<FileService>.Inst.DeleteDirectory(path);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to delete dir {path}:{ex}");
            }
        }

        private void ClearRegistryUserKey(string key)
        {
            try
            {
                // Passing false turns a missing key into a no-op; other failures, such as denied
                // access, are logged.
                Registry.Users.DeleteSubKeyTree(key, false);
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to delete regisrty key {key}:{ex}");
            }
        }

        #region ICommandRunner

        public bool IsLongRunning => false;

        #endregion
    }
}
