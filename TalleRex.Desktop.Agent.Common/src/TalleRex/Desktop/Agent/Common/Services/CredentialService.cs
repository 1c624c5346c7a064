using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using TalleRex.Desktop.Agent.Common.Model;
using Credential = TalleRex.Desktop.Agent.Common.Helpers.WindowsHelpers.Credential;

namespace TalleRex.Desktop.Agent.Common.Services
{
    /// <summary>
    /// Reads and writes entries of the credential store. On Windows this is the Windows credential
    /// store; elsewhere (Mono, the tests) a plain stand-in keeps the entries in a JSON file in the
    /// machine's application-data folder.
    /// </summary>
    public class CredentialService : Singleton<CredentialService>
    {
        private readonly object _lock = new object();

        private CredentialService()
        {
        }

        private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

        internal static string StandInFile => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create),
            "TalleRex", "credentials.json");

        public CredentialModel Get(string target, CredentialTypeModel type)
        {
            if (IsWindows)
                return Credential.Read(target, (uint)type, out string userName, out string password)
                    ? new CredentialModel(userName, password)
                    : null;

            lock (_lock)
                return ReadStandIn().TryGetValue(target, out var found) ? found : null;
        }

        public void Save(string target, CredentialTypeModel type, CredentialModel credential)
        {
            if (IsWindows)
            {
                Credential.Write(target, (uint)type, credential.Username, credential.Password);
                return;
            }

            lock (_lock)
            {
                var all = ReadStandIn();
                all[target] = credential;
                WriteStandIn(all);
            }
        }

        public void CreateOrUpdate(string target, CredentialTypeModel type, string username, string password)
        {
            Save(target, type, new CredentialModel(username, password));
        }

        public void Delete(string target, CredentialTypeModel type)
        {
            if (IsWindows)
            {
                Credential.Delete(target, (uint)type);
                return;
            }

            lock (_lock)
            {
                var all = ReadStandIn();
                if (all.Remove(target))
                    WriteStandIn(all);
            }
        }

        private static Dictionary<string, CredentialModel> ReadStandIn()
        {
            return File.Exists(StandInFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, CredentialModel>>(File.ReadAllText(StandInFile)) ?? new Dictionary<string, CredentialModel>()
                : new Dictionary<string, CredentialModel>();
        }

        private static void WriteStandIn(Dictionary<string, CredentialModel> all)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StandInFile));
            File.WriteAllText(StandInFile, JsonConvert.SerializeObject(all));
        }
    }
}
