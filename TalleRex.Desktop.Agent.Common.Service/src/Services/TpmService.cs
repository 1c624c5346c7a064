using System;
using System.Management;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Reads the TPM state from WMI (root\CIMV2\Security\MicrosoftTpm, Win32_Tpm). A machine
    /// without a TPM reports TpmPresent false; a failed query returns null.
    /// </summary>
    public class TpmService : Singleton<TpmService>
    {
        private TpmService()
        {
        }

        public DeviceInfo_Tpm GetTpmInfo()
        {
            try
            {
                var scope = new ManagementScope(@"\\.\root\CIMV2\Security\MicrosoftTpm");
                using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM Win32_Tpm")))
                {
                    foreach (ManagementObject tpm in searcher.Get())
                    {
                        bool? Call(string method)
                        {
                            var result = tpm.InvokeMethod(method, null, null);
                            return result?[method.Substring(0, 2) == "Is" ? method.Substring(2) : method] as bool?;
                        }
                        return new DeviceInfo_Tpm
                        {
                            TpmPresent = true,
                            TpmEnabled = Call("IsEnabled"),
                            TpmActivated = Call("IsActivated"),
                            TpmReady = Call("IsReady"),
                            ManufacturerIdTxt = tpm["ManufacturerIdTxt"]?.ToString(),
                            ManufacturerVersion = tpm["ManufacturerVersion"]?.ToString(),
                            ManufacturerVersionFull20 = tpm["ManufacturerVersionFull20"]?.ToString()
                        };
                    }
                }
                return new DeviceInfo_Tpm { TpmPresent = false };
            }
            catch (Exception e)
            {
                Log.Error(e, "GetTpmInfo failed");
                return null;
            }
        }
    }
}
