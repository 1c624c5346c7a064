using System;

namespace TalleRex.EnterpriseServer.Code.Data.Entity.Entities
{
    /// <summary>
    /// A documentation item (organization account, device, location) with the user that owns it: the owner of the
    /// space (package) that holds the item's organization. Rows of EnterpriseServerContext.Accounts, Devices and Locations.
    /// </summary>
    public class DocumentationItemOwner
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public int? UserId { get; set; }
        // Of a device (DexScoreReportTask's rows): its organization (Device.ItemID), when it was removed (a deleted device's
        // last heartbeat), its health score (DeviceInfo.DexScoreOverall). No TalleRex.EnterpriseServer.DataBase column holds the three experience scores: null.
        public int OrganizationId { get; set; }
        public DateTime? RemovedDate { get; set; }
        public int? DeviceHealthScore { get; set; }
        public int? DeviceExperienceScore { get; set; }
        public int? AppExperienceScore { get; set; }
        public int? ConnectionExperienceScore { get; set; }
    }
}
