/*
 * One log entry of a job session, with its id, title and optional start and end times.
 */
using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365
{
    public class VeeamO365JobSessionLog
    {
        public Guid VeeamId { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        public string Title { get; set; }
    }
}
