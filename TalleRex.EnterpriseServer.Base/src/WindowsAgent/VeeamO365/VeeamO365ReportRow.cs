/*
 * Defines two flat report rows. The first has one row per item on a device and joins the device,
 * its user, package and remote-access settings with the item's last seen and last backup dates and
 * how it was categorized. The second has one row per job session that touched an item, with the
 * session's times, job name, statuses and logs.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365
{
    public class VeeamO365ReportObjectRow
    {
        public int Id { get; set; }
        public int OrgItemId { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public DateTime LastHeartbeat { get; set; }
        public int DeviceId { get; set; }
        public Guid DeviceGuid { get; set; }
        public int PackageId { get; set; }
        public string DeviceName { get; set; }
        public bool ScreenConnectIntegrationEnabled { get; set; }
        public string ScreenConnectId { get; set; }
        public DeviceConnectStatus DeviceConnectStatus { get; set; }

        public VeeamO365ObjectType ObjectType { get; set; }
        public string ObjectName { get; set; }
        public string VeeamObjectId { get; set; }
        public DateTime? LastSeenDate { get; set; }
        public DateTime? LastBackupDate { get; set; }
        public BackupReportObjectCategory Category { get; set; }
        public BackupReportObjectResult Result { get; set; }
        /// <summary>
        /// Day limits carried with the row; this class stores them but never compares them with the
        /// day counts itself.
        /// </summary>
        public int MaxLastSeenDaysCount { get; set; }
        public int MinRpoDaysAllowed { get; set; }

        /// <summary>
        /// String fields sit beside the values they name. The nullable day counts may be left
        /// unset, and nothing here keeps a string in step with its value.
        /// </summary>
        public string ResultStr { get; set; }
        public string CategoryStr { get; set; }
        public int? LastSeenDaysCount { get; set; }
        public string LastSeenDaysCountStr { get; set; }
        public int? LastBackupDaysCount { get; set; }
        public string LastBackupDaysCountStr { get; set; }

        // The row as TalleRex.EnterpriseServer.Code's WindowsAgentController.BackupReportObjects fills it: the device's organization, the report row's id, job and
        // message, the device's last heartbeat (Unix milliseconds and as text) and the backup's versions and repository.
        public int? OrganizationId { get; set; }
        public string OrganizationName { get; set; }
        public int ObjectId { get; set; }
        public string JobName { get; set; }
        public string Reason { get; set; }
        public long LastSeen { get; set; }
        public string LastSeenStr { get; set; }
        public string Versions { get; set; }
        public string Repository { get; set; }
    }

    /// <summary>
    /// One job session as seen for one item; both statuses are nullable, so the session's outcome
    /// and the item's own outcome in it can each be absent.
    /// </summary>
    public class VeeamO365ReportObjectSessionRow
    {
        public int SessionId { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }

        public string JobName { get; set; }
        public VeeamO365JobSessionStatus? SessionStatus { get; set; }
        public VeeamO365JobSessionObjectStatus? ObjectStatus { get; set; }
        public List<VeeamO365JobSessionLog> Logs { get; set; }
    }

}
