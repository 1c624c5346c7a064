/*
 * Lists the ScreenConnect sessions that have a connected guest for a device. Credentials come
 * first from the organization's device settings. The logged-in peer's own pair replaces them when
 * both of its values are set, and agent settings fill them when allowed for peers. The URL also
 * falls back to agent settings. Without a URL, a user name and a password, the result is empty.
 */
using TalleRex.EnterpriseServer.Base.WindowsAgent;
using TalleRex.EnterpriseServer.Base.WindowsAgent.ScreenConnect;
using TalleRex.Providers.WinAgent;
using System;
using System.Collections.Generic;
using System.Web;

namespace TalleRex.Portal.Code.Helpers
{
    public static class ScreenConnectHelper
    {
        public static Dictionary<string, SCHostSession> PopulateScreenConnectSessions(Guid deviceGuid)
        {
            var orgSettings = ES.Services.WindowsAgent.GetOrganizationDeviceSettingsByDeviceGuid(deviceGuid);
            var settings = ES.Services.WindowsAgent.GetWinAgentSettingsByDeviceGuid(deviceGuid);

            var url = orgSettings.ScreenConnectUrl;
            var userName = orgSettings.ScreenConnectUserName;
            var password = orgSettings.ScreenConnectPassword;

            var user = ES.Services.Users.GetCurrentLoggedPeer();

            // Both peer values must be set; a peer with only one of them keeps the organization's
            // pair.
            if (!string.IsNullOrEmpty(user.ScreenConnectUserName) && !string.IsNullOrEmpty(user.ScreenConnectPassword))
            {
                userName = user.ScreenConnectUserName;
                password = user.ScreenConnectPassword;
            }

            if(string.IsNullOrEmpty(url))
            {
                url = settings[WinAgentSettingsKey.ScreenConnectUrl]?.StringValue;
            }

            // A missing flag value counts as false.
            var isCredentialsAllowedForPeers = settings[WinAgentSettingsKey.AllowUseCredentialsForPeers].BoolValue ?? false;

            // The fallback applies only when both values are empty. If exactly one is missing,
            // nothing is filled and the check below returns an empty dictionary.
            if (string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(password) && isCredentialsAllowedForPeers)
            {
                userName = settings[WinAgentSettingsKey.ScreenConnectUserName].StringValue;
                password = settings[WinAgentSettingsKey.ScreenConnectPassword].StringValue;
            }
            
            if(string.IsNullOrEmpty(url) || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                return new Dictionary<string, SCHostSession>();
            }

            var scInterface = new SCHostInterface(url, userName, password);
            var categories = scInterface.access;

            var sessions = new Dictionary<string, SCHostSession>();

            foreach (var category in categories)
            {
                foreach (var session in category.sessions)
                {
                    // Sessions are keyed by name. When the same name appears in several
                    // categories, the first one with a connected guest wins.
                    if (!sessions.ContainsKey(session.Name) && session.GuestConnected)
                    {
                        sessions.Add(session.Name, session);
                    }
                }
            }

            return sessions;
        }
    }
}
