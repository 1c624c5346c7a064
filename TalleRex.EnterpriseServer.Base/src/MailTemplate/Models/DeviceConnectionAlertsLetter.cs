/*
 * Mail model for device connection alerts that holds the user and two lists of device states, one
 * for devices that went offline and one for devices that came online. Both lists start empty, so
 * loops over them see no rows rather than null unless a caller replaces them.
 */
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class DeviceConnectionAlertsLetter : StatementModel
    {
        public DeviceConnectionAlertsLetter()
        {
        }

        public NotificationUserInfo User { get; set; }
        /// <summary>
        /// These flags are not computed from the lists below, and nothing here keeps them in step
        /// with those lists.
        /// </summary>
        public bool HasOfflineDevices { get; set; }
        public bool HasOnlineDevices { get; set; }

        [ForeachStatement(Variable = "OfflineDevice")]
        public List<DeviceConnectionState> OfflineDevices { get; set; } = new List<DeviceConnectionState>();

        [ForeachStatement(Variable = "OnlineDevice")]
        public List<DeviceConnectionState> OnlineDevices { get; set; } = new List<DeviceConnectionState>();
    }

    public class NotificationUserInfo
    {
        public string UserName { get; set; }
    }

    public class DeviceConnectionState
    {
        public string Name { get; set; }
        public string FriendlyName { get; set; }
        public string OfflineDateTime { get; set; }
        public string OnlineDateTime { get; set; }
    }
}
