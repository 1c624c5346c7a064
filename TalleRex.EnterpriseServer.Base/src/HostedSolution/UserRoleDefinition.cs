using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class UserRoleDefinition
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string JobTitle { get; set; }
        public string Department { get; set; }
        public int? LocationId { get; set; }
        public int? ServiceLevelId { get; set; }
        public bool IsVip { get; set; }
        public bool SendPasswordRequestToEmail { get; set; }
        public bool SendPasswordRequestToMobile { get; set; }
        public bool PasswordNeverExpired { get; set; }
        public bool UserMustChangePassword { get; set; }
        public bool AutoRenewPassword { get; set; }
        public bool SavePassword { get; set; }
        public bool ExcludeFromInactivityReport { get; set; }
        public bool ExcludeFromMailchimpSyncing { get; set; }
        public bool NewAzureAdUser { get; set; }
        public bool ExcludeFromMfaCompliance { get; set; }
        public bool ExcludeFromMailboxLogonBlocking { get; set; }
        public int? MailboxType { get; set; }
        public int? DeclaimerId { get; set; }
        public int? EmailSignatureId { get; set; }
        public int? ReplySignatureId { get; set; }
        public bool BlockLocalSignatures { get; set; }
        public int? DeviceProfileOverride { get; set; }

        /// <summary>
        /// Shared folders rights.
        /// </summary>
        public string SharedFoldersPermission { get; set; }

        /// <summary>
        /// Array and list members start empty rather than null, so a new definition can be
        /// enumerated without checks. A setter can still assign null.
        /// </summary>
        public string[] SecurityGroups { get; set; } = Array.Empty<string>();
        public string[] Microsoft365Groups { get; set; } = Array.Empty<string>();
        public string[] DistributionLists { get; set; } = Array.Empty<string>();
        public int[] RdsCollectionIds { get; set; } = Array.Empty<int>();
        public string[] SharedFolders { get; set; } = Array.Empty<string>();
        public List<SiteListPermission> SiteListPermissions { get; set; } = new List<SiteListPermission>();
        public string[] LicensesOffers { get; set; } = Array.Empty<string>();
        public int[] IntuneOrgApps { get; set; } = Array.Empty<int>();

        /// <summary>
        /// Number of users currently assigned to this role.
        /// </summary>
        public int AssignedUsersCount { get; set; }

        /// <summary>
        /// The most recent user template applied to the users in this role, and when.
        /// </summary>
        public int? TemplateId { get; set; }
        /// <summary>
        /// TemplateName and TemplateAppliedDate go with TemplateId and describe the same template
        /// application.
        /// </summary>
        public string TemplateName { get; set; }
        public DateTime? TemplateAppliedDate { get; set; }

        /// <summary>
        /// Whether this role matches its template; null when not computed.
        /// </summary>
        public bool? MatchesTemplate { get; set; }

        /// <summary>
        /// When true, a user in this role may manage their own profile.
        /// </summary>
        public bool AllowOrgSelfService { get; set; }

        /// <summary>
        /// Clears the Exchange Online panel fields listed in <see cref="ExchangeOnlinePanelFields"/>;
        /// all other fields are preserved.
        /// </summary>
        public void ClearExchangeOnlinePanel()
        {
            // Must clear exactly the properties named in ExchangeOnlinePanelFields. A field added
            // or removed needs changing in both places. Arrays go back to empty, not null, so
            // readers can still enumerate them.
            LicensesOffers = Array.Empty<string>();
            ExcludeFromMfaCompliance = false;
            ExcludeFromMailboxLogonBlocking = false;
            // Nullable panel settings are reset to null rather than to 0.
            MailboxType = null;
            DeclaimerId = null;
            EmailSignatureId = null;
            ReplySignatureId = null;
            BlockLocalSignatures = false;
            // The delegate UPN arrays belong to the panel, so they are reset together with the
            // licence and signature settings.
            FullAccessUsers = Array.Empty<string>();
            SendAsUsers = Array.Empty<string>();
            SendOnBehalfUsers = Array.Empty<string>();
        }

        // ---- Exchange Online delegate arrays ----

        /// <summary>FullAccess delegate UPNs.</summary>
        public string[] FullAccessUsers { get; set; } = Array.Empty<string>();

        /// <summary>SendAs delegate UPNs.</summary>
        public string[] SendAsUsers { get; set; } = Array.Empty<string>();

        /// <summary>SendOnBehalf delegate UPNs.</summary>
        public string[] SendOnBehalfUsers { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Property names of the Exchange Online panel, cleared by
        /// <see cref="ClearExchangeOnlinePanel"/>.
        /// </summary>
        public static readonly string[] ExchangeOnlinePanelFields = new[]
        {
            nameof(LicensesOffers), nameof(ExcludeFromMfaCompliance),
            nameof(ExcludeFromMailboxLogonBlocking), nameof(MailboxType),
            nameof(DeclaimerId), nameof(EmailSignatureId), nameof(ReplySignatureId),
            nameof(BlockLocalSignatures),
            nameof(FullAccessUsers), nameof(SendAsUsers), nameof(SendOnBehalfUsers)
        };
    }
}
