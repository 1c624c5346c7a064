/*
 * Holds one run of a backup job: JobId links it to the job, VeeamId identifies the run, nullable
 * dates and Status may be left unset, and it carries logs and per-object results.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent.VeeamO365
{
    public class VeeamO365JobSession
    {
        public int JobId { get; set; }
        public Guid VeeamId { get; set; }
        public DateTime? StartDateUtc { get; set; }
        public DateTime? EndDateUtc { get; set; }
        public VeeamO365JobSessionStatus? Status { get; set; }
        public List<VeeamO365JobSessionLog> Logs { get; set; }
        public List<VeeamO365JobSessionObject> Objects { get; set; }
    }
}
