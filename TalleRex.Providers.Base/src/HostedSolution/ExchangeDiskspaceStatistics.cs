/*
 * Holds a disk space total together with per-mailbox storage details.
 */
using System.Collections.Generic;

namespace TalleRex.Providers.HostedSolution
{
    public class ExchangeDiskspaceStatistics
    {
        /// <summary>
        /// Starts with zero disk space and an empty list, so a new instance returns a non-null
        /// MailboxesStatistics until a caller sets it.
        /// </summary>
        public ExchangeDiskspaceStatistics()
        {
            DiskSpace = 0;
            MailboxesStatistics = new List<ExchangeMailboxStorageUsageDetailed>();
        }

        public long DiskSpace { get; set; }

        public List<ExchangeMailboxStorageUsageDetailed> MailboxesStatistics { get; set; }
    }
}
