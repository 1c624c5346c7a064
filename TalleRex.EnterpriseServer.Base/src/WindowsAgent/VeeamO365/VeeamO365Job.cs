using System.Collections.Generic;
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365
{
    /// <summary>
    /// A backup job the device's Veeam for Microsoft 365 server reports, known by its Veeam id
    /// and name; the job list sync matches stored jobs by VeeamId.
    /// </summary>
    public class VeeamO365Job
    {
        public Guid VeeamId { get; set; }
        public string Name { get; set; }

        // What the agent reports with each job (TalleRex.EnterpriseServer.Code's WindowsAgentController.ScreenConnectAndVeeamO365Sync stores both).
        public List<VeeamO365Object> Objects { get; set; } = new List<VeeamO365Object>();
        public List<VeeamO365JobSession> Sessions { get; set; } = new List<VeeamO365JobSession>();
    }
}
