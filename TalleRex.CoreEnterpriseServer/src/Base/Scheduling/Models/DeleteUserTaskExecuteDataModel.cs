/*
 * Options for a scheduled user deletion: forced archiving, keeping the Office 365 user, mail
 * forwarding lists, remote AD removal, personal folder handling and who deleted the account.
 * Unlike the create model, it carries no [Serializable] attribute. The constructor starts both
 * forwarding lists empty.
 */
using System.Collections.Generic;

namespace TalleRex.CoreEnterpriseServer.Base.Scheduling.Models
{
    public class DeleteUserTaskExecuteDataModel
    {
        public DeleteUserTaskExecuteDataModel()
        {
            Forwards = new List<Core.Common.HostedSolution.ExchangeMailForwarding>();
            ForwardsOnline = new List<Core.Common.HostedSolution.ExchangeOnlineMailForwarding>();
        }

        public int AccountId { get; set; }
        public int ItemId { get; set; }
        public bool EnableForceArchive { get; set; }
        public bool LeaveO365User { get; set; }
        public List<Core.Common.HostedSolution.ExchangeMailForwarding> Forwards { get; set; }
        public List<Core.Common.HostedSolution.ExchangeOnlineMailForwarding> ForwardsOnline { get; set; }
        public string DeletedAccountLink { get; set; }
        public bool EnableExchangeOnlineMailboxArchive { get; set; }
        public bool DeleteFromRemoteAd { get; set; }
        /// <summary>
        /// IgnoreDeletePersonalFolderSettings sits beside IsDeletePersonalFolder, PFDriveLetter and
        /// PFReassignToNewAccountId as the personal-folder options.
        /// </summary>
        public bool IgnoreDeletePersonalFolderSettings { get; set; }
        public bool IsDeletePersonalFolder { get; set; }
        public string PFDriveLetter { get; set; }
        /// <summary>
        /// This id is held as a string, unlike the int AccountId and ItemId.
        /// </summary>
        public string PFReassignToNewAccountId { get; set; }
        public bool IsArchiveUser { get; set; }
        public int DeletedBy { get; set; }
    }
}
