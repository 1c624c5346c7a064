/*
 * Reads device information sent as JSON and answers IP address questions from it.
 * DeserializeDeviceInfo stores the parsed tree and hands the same text to a DeviceStatusHelper.
 * The IP getters then take SystemInfo's Ip entry as nested JSON text and deserialize it to
 * DeviceInfo_Ip. Until parsing succeeds, or after it fails, every getter returns null.
 */
using System;
using System.Web.Script.Serialization;
using TalleRex.EnterpriseServer.Base;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Code.WindowsAgent.Helpers;
using TalleRex.Providers.WinAgent.Infos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace TalleRex.EnterpriseServer.Code.WindowsAgent.Helper
{
    public class ESDeviceInfoHelper
    {
        /// <summary>
        /// Parsed root of the device JSON; null after empty or failing input.
        /// </summary>
        private JToken _deviseInfo;
        private string _jsonInfo;

        private DeviceStatusHelper _deviceStatusHelper;

        // ReSharper disable once InconsistentNaming
        private JToken DeviceSystemInfo => _deviseInfo != null && _deviseInfo.HasValues &&
            _deviseInfo.SelectToken("SystemInfo") != null ? _deviseInfo?["SystemInfo"] : null;

        // ReSharper disable once InconsistentNaming
        private bool DeviceSystemInfoIsNull => DeviceSystemInfo == null;

        public ESDeviceInfoHelper()
        { }

        public ESDeviceInfoHelper(string jsonInfo)
        {
            DeserializeDeviceInfo(jsonInfo);
        }

        public void DeserializeDeviceInfo(string jsonInfo)
        {
            // Empty input clears the fields first, but the try block below still runs with that
            // input, and its outcome decides the final state.
            if (string.IsNullOrEmpty(jsonInfo))
            {
                _deviseInfo = null;
                _jsonInfo = string.Empty;
            }
            try
            {
                _jsonInfo = jsonInfo;
                _deviseInfo = JsonHelper.DeserializeExcludingNulls(jsonInfo);
                _deviceStatusHelper = new DeviceStatusHelper();
                _deviceStatusHelper.DeserializeDeviceInfo(jsonInfo);
            }
            catch (Exception)
            {
                // A parse failure clears the tree and the stored text; the status helper keeps
                // whatever was created before the exception.
                _deviseInfo = null;
                _jsonInfo = string.Empty;
            }
        }

        public string GetExternalIpAddress()
        {
            // Defaults to the IPv4 filter.
            return GetExternalIpAddress(DevicePropertyFilter.FilterIpvV4);
        }

        public string GetExternalIpAddress(DevicePropertyFilter ipAddressVersion)
        {
            if (DeviceSystemInfoIsNull) return null;

            // Ip holds JSON text of its own, so it is read as a string and parsed a second time.
            string ipInformations = DeviceSystemInfo?["Ip"]?.ToString();
            if (string.IsNullOrEmpty(ipInformations))
                return null;

            var serializer = new JavaScriptSerializer();
            var ipInfo = serializer.Deserialize<DeviceInfo_Ip>(ipInformations);
            if (ipInfo == null) return null;

            if (ipAddressVersion == DevicePropertyFilter.FilterIpvV4)
            {
                // IPv4 is recognised only by the absence of a colon; a value containing one is
                // treated as IPv6 and gives null here.
                if (!string.IsNullOrEmpty(ipInfo.ExternalIp) && !ipInfo.ExternalIp.Contains(":"))
                    return ipInfo.ExternalIp;
                return null;
            }
            if (ipAddressVersion == DevicePropertyFilter.FilterIpvV6)
            {
                // ExternalIpV6 wins when set; otherwise ExternalIp is used if it contains a colon,
                // so an IPv6 value stored in the IPv4 field is still found.
                if (!string.IsNullOrEmpty(ipInfo.ExternalIpV6) )
                    return ipInfo.ExternalIpV6;

                if (ipInfo.ExternalIp != null && ipInfo.ExternalIp.Contains(":"))
                    return ipInfo.ExternalIp;
                return null;
            }
            // Any other filter value yields null.
            return null;
        }

        public string GetInternalIpAddress()
        {
            if (DeviceSystemInfoIsNull)return null;

            string ipInformations = DeviceSystemInfo?["Ip"]?.ToString();
            if (string.IsNullOrEmpty(ipInformations))
                return null;

            var serializer = new JavaScriptSerializer();
            var ipInfo = serializer.Deserialize<DeviceInfo_Ip>(ipInformations);
            if (ipInfo == null) return null;

            // Only an internal address without a colon is returned; internal addresses have no
            // IPv6 variant.
            if (!string.IsNullOrEmpty(ipInfo.InternalIp) && !ipInfo.InternalIp.Contains(":"))
                return ipInfo.InternalIp;

            return null;
        }

    }
}
