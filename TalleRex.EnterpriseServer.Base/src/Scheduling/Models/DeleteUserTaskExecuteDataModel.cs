/*
 * Carries the inputs of a delete-user task: account and item ids, who deleted it, and flags for
 * mailbox archiving, remote AD, personal folder, OneDrive, password and third-party cleanup, plus
 * two lists of mail forwardings. EnableForceArchive reads and writes the same flag as
 * EnableExchangeOnpremiseMailboxArchive.
 */
using System.Collections.Generic;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Base.Scheduling.Models
{
    public class DeleteUserTaskExecuteDataModel
    {
        /// <summary>
        /// Only the two forwarding lists are created here; every string property starts null, and
        /// OneDriveRetentionDays starts null rather than 0.
        /// </summary>
        public DeleteUserTaskExecuteDataModel()
        {
            Forwards = new List<ExchangeMailForwarding>();
            ForwardsOnline = new List<ExchangeOnlineMailForwarding>();
        }

        public int AccountId { get; set; }
        public int ItemId { get; set; }
        public bool EnableExchangeOnpremiseMailboxArchive { get; set; }
        public bool LeaveO365User { get; set; }
        public List<ExchangeMailForwarding> Forwards { get; set; }
        public List<ExchangeOnlineMailForwarding> ForwardsOnline { get; set; }
        public string DeletedAccountLink { get; set; }
        public bool EnableExchangeOnlineMailboxArchive { get; set; }
        public bool EnableExchangeOnlineArchiveMailboxArchive { get; set; }
        public bool DeleteFromRemoteAd { get; set; }
        public bool IgnoreDeletePersonalFolderSettings { get; set; }
        public bool IsDeletePersonalFolder { get; set; }
        public string PFDriveLetter { get; set; }
        public string PFReassignToNewAccountId { get; set; }
        public string OneDriveNewOwner { get; set; }
        public int? OneDriveRetentionDays { get; set; }
        public bool IsArchiveUser { get; set; }
        public int DeletedBy { get; set; }
        public bool DeleteUserPasswords { get; set; }
        public bool MailboxArchivingFromScratch { get; set; }
        public bool ArchiveMailboxArchivingFromScratch { get; set; }
        public bool DeleteBoundPeerUser { get; set; }
        public bool ReleaseThirdPartyLicenses { get; set; }
        public bool DeleteThirdPartyAccounts { get; set; }
        // The older name of EnableExchangeOnpremiseMailboxArchive, under which the portal's delete pages and the older
        // delete task set it.
        public bool EnableForceArchive
        {
            // Both accessors go straight to EnableExchangeOnpremiseMailboxArchive, so setting
            // either name changes the value read through the other.
            get => EnableExchangeOnpremiseMailboxArchive;
            set => EnableExchangeOnpremiseMailboxArchive = value;
        }
    }
}
