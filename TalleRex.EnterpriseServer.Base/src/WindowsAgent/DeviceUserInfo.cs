using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A user of a device (a DeviceUsers row with the organization account it belongs to).
    /// </summary>
    public class DeviceUserInfo
    {
        public int ID { get; set; }

        public Guid Guid { get; set; }

        public int AccountID { get; set; }

        public int ItemID { get; set; }

        public string UserPrincipalName { get; set; }

        // Columns GetDeviceUsers also returns (DU.Name, E.DisplayName AS AccountDisplayName), read by WindowsAgentController.DeviceLite/.SoftwareReportsAndWinAgentSettings.
        public string Name { get; set; }
        public string AccountDisplayName { get; set; }
        // Whether the user is an Azure AD account, as DeviceLoadedUserInfo.IsAzureAd (TalleRex.Portal.Modules DeviceDetails' user list).
        public bool IsAzureAd { get; set; }
    }
}
