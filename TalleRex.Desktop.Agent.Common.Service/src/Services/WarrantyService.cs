using System;
using System.Management;
using System.Net;
using Newtonsoft.Json.Linq;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    /// <summary>
    /// Reads the device's warranty dates from the vendor warranty API the organization settings
    /// name (WarrantyInfoHpApiUrl, key and secret), by the BIOS serial number. Returns null when
    /// warranty info is off, not configured, or the API gives no dates.
    /// </summary>
    public class WarrantyService : Singleton<WarrantyService>
    {
        private WarrantyService()
        {
        }

        public DeviceInfo_Warranty Get()
        {
            try
            {
                var settings = Singleton<SystemSettingsService>.Inst.OrgSettings;
                if (settings == null || !settings.WarrantyInfoEnabled || string.IsNullOrEmpty(settings.WarrantyInfoHpApiUrl))
                    return null;

                string serial = null;
                using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS"))
                    foreach (ManagementObject bios in searcher.Get())
                        serial = bios["SerialNumber"]?.ToString()?.Trim();
                if (string.IsNullOrEmpty(serial))
                    return null;

                using (var client = new System.Net.WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.Headers["apiKey"] = settings.WarrantyInfoHpApiKey;
                    client.Headers["apiSecret"] = settings.WarrantyInfoHpApiSecret;
                    var answer = JToken.Parse(client.UploadString(settings.WarrantyInfoHpApiUrl,
                        new JArray(new JObject { ["sn"] = serial }).ToString()));
                    var item = answer is JArray array ? array.First : answer;
                    var start = item?["startDate"]?.ToObject<DateTime?>();
                    var end = item?["endDate"]?.ToObject<DateTime?>();
                    if (start == null || end == null)
                        return null;
                    return new DeviceInfo_Warranty { StartDate = start.Value, EndDate = end.Value };
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Warranty info failed");
                return null;
            }
        }
    }
}
