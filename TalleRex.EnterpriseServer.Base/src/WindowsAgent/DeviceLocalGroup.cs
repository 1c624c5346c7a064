using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A local group of a device's Windows, as its agent reports LocalUsersInfo_Group.
    /// </summary>
    public class DeviceLocalGroup
    {
        public Guid Id { get; set; }
        public int DeviceId { get; set; }
        public DateTime LastUpdate { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Domain { get; set; }
        public DateTime? InstallDate { get; set; }
        public string Name { get; set; }
        public string SID { get; set; }
        public string Status { get; set; }

        public DeviceLocalGroup() { }

        /// <summary>The row for a group the agent reports (TalleRex.EnterpriseServer.Code's WindowsAgentController.LocalUsersAndGroups stores the report with it).</summary>
        public DeviceLocalGroup(Infos.LocalUsersInfo_Group group)
        {
            Caption = group.Caption;
            Description = group.Description;
            Domain = group.Domain;
            InstallDate = group.InstallDate;
            Name = group.Name;
            SID = group.SID;
            Status = group.Status;
        }
    }
}
