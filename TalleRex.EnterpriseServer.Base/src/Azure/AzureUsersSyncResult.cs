using System;

namespace TalleRex.EnterpriseServer.Base.Azure
{
    /// <summary>
    /// Records when users were last synced for an organization and the delta URL for the next sync.
    /// </summary>
    public class AzureUsersSyncResult
    {
        public int OrganizationItemId { get; set; }

        public DateTime TimeOfLastSync { get; set; }

        public string DeltaUrl { get; set; }
    }
}
