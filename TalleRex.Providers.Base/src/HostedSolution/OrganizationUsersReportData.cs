using System;
using System.Collections.Generic;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// The data a users report of an organization is built from: its users and, keyed by user
    /// principal name, their mailbox statistics and usage and their OneDrive details.
    /// </summary>
    [Serializable]
    public class OrganizationUsersReportData
    {
        public OrganizationUserExtra[] Users { get; set; }

        public OrganizationUserExtra[] UsersWithLastLoginTimeAD { get; set; }

        public Dictionary<string, ExchangeOnlineMailboxStatistics> OnlineMailboxStatistics { get; set; }

        public Dictionary<string, ExchangeOnlineMailboxUsage> OnlineMailboxUsages { get; set; }

        public Dictionary<string, O365OneDriveInfo> OneDrivesInfo { get; set; }

        public UserStrongAuthentication[] UserStrongAuthentications { get; set; }

        public OrganizationUserExtra[] UsersWithLastPassworChangeDateAad { get; set; }

        public List<TalleRex.Providers.Base.EmailSecurity.EmailSecurityMailboxData> EmailSecurityData { get; set; }

        public List<M365AppUserDetail> M365AppUsage { get; set; }

        // Device name -> the account ids of its users.
        public KeyValuePair<string, int[]>[] DevicesUsers { get; set; }

        public bool ExtraOnlinePropertiesExists { get; set; }
    }
}
