/*
 * Summary of a peer username migration run: overall success, processed, success and error counts,
 * a message, and per-user details.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.Users
{
    public class PeerUsernameMigrationResult
    {
        public bool Success { get; set; }
        public int TotalProcessed { get; set; }
        public int SuccessCount { get; set; }
        public int ErrorCount { get; set; }
        public string Message { get; set; }
        public List<PeerMigrationDetail> Details { get; set; }
    }
}
