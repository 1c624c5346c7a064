/*
 * Parses a device-info JSON document and reads the external and internal IP addresses from its
 * SystemInfo "Ip" entry. DeserializeDeviceInfo is called by the string constructor, or called
 * directly after the parameterless one. It stores the parsed token and also feeds the same JSON to
 * a DeviceStatusHelper. The getters return null whenever SystemInfo or Ip is absent or empty.
 * Otherwise the Ip value is deserialized again as DeviceInfo_Ip, and a colon in an address marks
 * it as IPv6.
 */
using TalleRex.Core.Common.Providers.Base.WinAgent.Infos;
using TalleRex.CoreEnterpriseServer.Base.Common;
using TalleRex.CoreEnterpriseServer.Base.WindowsAgent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TalleRex.CoreEnterpriseServer.Code.WindowsAgent.Helpers
{
    public class ESDeviceInfoHelper
    {
        private JToken _deviseInfo;
        private string _jsonInfo;
        private DeviceStatusHelper _deviceStatusHelper;

        /// <summary>
        /// Null when nothing was parsed, when the parsed token has no children, or when it lacks a
        /// SystemInfo token.
        /// </summary>
        private JToken DeviceSystemInfo
        {
            get
            {
                if (_deviseInfo == null || _deviseInfo.HasValues == false || _deviseInfo.SelectToken("SystemInfo") == null)
                {
                    return null;
                }

                return _deviseInfo?["SystemInfo"];
            }
        }

        private bool DeviceSystemInfoIsNull => DeviceSystemInfo == null;

        public ESDeviceInfoHelper()
        {

        }

        public ESDeviceInfoHelper(string jsonInfo)
        {
            DeserializeDeviceInfo(jsonInfo);
        }

        public void DeserializeDeviceInfo(string jsonInfo)
        {
            if(string.IsNullOrEmpty(jsonInfo))
            {
                _deviseInfo = null;
                _jsonInfo = string.Empty;
            }

            // Any parse failure resets the token to null and the stored JSON to empty, so the
            // getters return null instead of throwing.
            try
            {
                _jsonInfo = jsonInfo;
                _deviseInfo = JsonHelper.DeserializeExcludingNulls(jsonInfo);
                _deviceStatusHelper = new DeviceStatusHelper();
                _deviceStatusHelper.DeserializeDeviceInfo(jsonInfo);
            }
            catch (Exception)
            {
                _deviseInfo = null;
                _jsonInfo = string.Empty;
            }
        }

        public string GetExternalIpAddress()
        {
            // Asks for the IPv4 external address by default.
            return GetExternalIpAddress(DevicePropertyFilter.ExternalIpAddressVersion4);
        }

        public string GetExternalIpAddress(DevicePropertyFilter ipAddressVersion)
        {
            if (DeviceSystemInfoIsNull)
            {
                return null;
            }

            var ip = DeviceSystemInfo?["Ip"]?.ToString();

            if (string.IsNullOrEmpty(ip))
            {
                return null;
            }

            // The string form of the Ip token is parsed a second time as DeviceInfo_Ip. Exceptions
            // from this parse are not caught in this method.
            var deviceIp = JsonConvert.DeserializeObject<DeviceInfo_Ip>(ip);

            if(deviceIp == null)
            {
                return null;
            }

            // For IPv4, ExternalIp is returned only if it is non-empty and has no colon. A
            // colon-containing value gives null here.
            if(ipAddressVersion == DevicePropertyFilter.ExternalIpAddressVersion4)
            {
                if (!string.IsNullOrEmpty(deviceIp.ExternalIp) && deviceIp.ExternalIp.Contains(":") == false)
                {
                    return deviceIp.ExternalIp;
                }
                else
                {
                    return null;
                }
            }

            // For IPv6, a non-empty ExternalIpV6 wins. Failing that, ExternalIp is returned if it
            // contains a colon; otherwise the result is null.
            if(ipAddressVersion == DevicePropertyFilter.ExternalIpAddressVersion6)
            {
                if (!string.IsNullOrEmpty(deviceIp.ExternalIpV6))
                {
                    return deviceIp.ExternalIpV6;
                }
                else if(deviceIp.ExternalIp?.Contains(":") ?? false)
                {
                    return deviceIp.ExternalIp;
                }
                else
                {
                    return null;
                }
            }
            // Reached for any other filter value.
            return null;
        }

        public string GetInternalIpAddress()
        {
            if (DeviceSystemInfoIsNull)
            {
                return null;
            }

            var ip = DeviceSystemInfo?["Ip"]?.ToString();

            if (string.IsNullOrEmpty(ip))
            {
                return null;
            }

            var deviceIp = JsonConvert.DeserializeObject<DeviceInfo_Ip>(ip);

            if (deviceIp == null)
            {
                return null;
            }

            // Only colon-free internal addresses are returned, so an IPv6-looking InternalIp gives
            // null.
            if (!string.IsNullOrEmpty(deviceIp.InternalIp) && deviceIp.InternalIp.Contains(":") == false)
            {
                return deviceIp.InternalIp;
            }

            return null;
        }
    }
}
