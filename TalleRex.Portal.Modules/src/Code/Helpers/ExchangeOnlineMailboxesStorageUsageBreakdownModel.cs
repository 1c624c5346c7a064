/*
 * Holds a mailbox storage usage breakdown: totals across all mailboxes plus one row per mailbox.
 * Sizes are whole megabytes in 64-bit fields and the average size is a double. Logon and logoff
 * times are kept as preformatted strings.
 */
using System;
using System.Collections.Generic;

namespace TalleRex.Portal.Code.Helpers
{
    public class ExchangeOnlineMailboxesStorageUsageBreakdownModel
    {
        public List<ExchangeOnlineMailboxesStorageUsageBreakdownTableItemModel> MailboxesStatistics { get; set; }

        public int TotalMailboxes { get; set; }

        public int TotalMailboxesItems { get; set; }

        public Int64 TotalMailboxesSizeInMb { get; set; }

        public Int64 TotalMailboxesLitigationSizeInMb { get; set; }

        public Int64 TotalMailboxesArchivingSizeInMb { get; set; }

        public double TotalMailboxesAverageSizeInMb { get; set; }

        /// <summary>
        /// The list starts empty so callers can add rows without a null check.
        /// </summary>
        public ExchangeOnlineMailboxesStorageUsageBreakdownModel()
        {
            MailboxesStatistics = new List<ExchangeOnlineMailboxesStorageUsageBreakdownTableItemModel>();
        }
    }

    public class ExchangeOnlineMailboxesStorageUsageBreakdownTableItemModel
    {
        public string MailboxName { get; set; }

        public int TotalItems { get; set; }

        public Int64 TotalSizeInMb { get; set; }

        public string LastLogonTime { get; set; }

        public string LastLogoffTime { get; set; }

        public Int64 TotalLitigationInMb { get; set; }

        public Int64 TotalArchivingInMb { get; set; }
    }
}
