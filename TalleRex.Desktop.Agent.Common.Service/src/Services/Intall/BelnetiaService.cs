using System;
using System.IO;
using TalleRex.Desktop.Agent.Common.Services;

namespace TalleRex.Desktop.Agent.Common.Service.Services.Intall
{
    public class BelnetiaService : InstallServiceDefaultBase<BelnetiaService>
    {
        private BelnetiaService()
        {
        }

        public override string ApplicationName => "Belnetia SecureAnywhere";
        protected override string InstallerUrl => Singleton<SystemSettingsService>.Inst.OrgSettings.SetupBelnetiaUrl;
        protected override string InstallerArg => "/key=" + Singleton<SystemSettingsService>.Inst.OrgSettings.SetupBelnetiaKey + " /silent";

        protected override bool IsEnabled => Singleton<SystemSettingsService>.Inst.OrgSettings.SetupBelnetia??false;

        protected override void RemoveInternal(string application, string suffix = null)
        {
            Log.Info("RemoveInternal: Removal is not supported.");
        }

        public override void Remove()
        {
            Log.Info("Remove: Removal is not supported.");
        }

        public override bool IsInstalled()
        {
            if (base.IsInstalled())
                return true;

            Log.Info("Belnetia is not installed (based on registry)..");

            if (Environment.Is64BitOperatingSystem)
            {
                var programmW6432 = Environment.GetEnvironmentVariable("ProgramW6432"); //64bit Win, 64-bit proccess
                
                if (BelnetiaExeFileExists(programmW6432))
                    return true;

                var programmFiles32 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86); //64bit Win, 32-bit proccess
                
                if (BelnetiaExeFileExists(programmFiles32))
                    return true;
            }
            else
            {
                var programmFiles32 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles); //32bit Win

                if (BelnetiaExeFileExists(programmFiles32))
                    return true;
            }

            return false;
        }

        private bool BelnetiaExeFileExists(string programmFiles)
        {
            try
            {
                Log.Info("BelnetiaExeFileExists: " + programmFiles);
                if(string.IsNullOrEmpty(programmFiles)) return false;
                var path = Path.Combine(programmFiles, "Belnetia", "WRSA.exe");
                var exists = File.Exists(path);
                Log.Info($"File {path} exists: {exists}");
                return exists;
            }
            catch (Exception ex)
            {
                Log.Error("Failed to find in " + programmFiles, ex);
                return false;
            }
        }
    }
}
