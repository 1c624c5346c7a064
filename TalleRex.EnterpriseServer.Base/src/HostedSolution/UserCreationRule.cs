/*
 * Holds the settings used when a user is created: profile fields, password and exclusion flags,
 * group and folder memberships, mailbox and signature choices, licenses and mailbox delegates. It
 * has no logic, and every collection starts out empty rather than null.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.HostedSolution;

public class UserCreationRule
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string JobTitle { get; set; }
    public string Department { get; set; }
    /// <summary>
    /// Nullable ids and types use null to mean no value was chosen, which keeps it distinct from a
    /// real id of zero.
    /// </summary>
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

    /// <summary>
    /// The empty defaults let code enumerate the collections of a new instance without a null
    /// check, unless a caller assigns null.
    /// </summary>
    public string[] SecurityGroups { get; set; } = [];
    public string[] Microsoft365Groups { get; set; } = [];
    public string[] DistributionLists { get; set; } = [];
    public int[] RdsCollectionIds { get; set; } = [];
    public string[] SharedFolders { get; set; } = [];
    /// <summary>
    /// There is one permission value for the whole SharedFolders array, not one per folder.
    /// </summary>
    public string SharedFoldersPermission { get; set; }

    public List<SiteListPermission> SiteListPermissions { get; set; } = [];

    public int? MailboxType { get; set; }
    public int? DeclaimerId { get; set; }
    public int? EmailSignatureId { get; set; }
    public int? ReplySignatureId { get; set; }
    public bool BlockLocalSignatures { get; set; }
    public int? DeviceProfileOverride { get; set; }

    public string[] LicensesOffers { get; set; } = [];
    public int[] IntuneOrgApps { get; set; } = [];

    public string[] FullAccessUsers { get; set; } = [];
    public string[] SendAsUsers { get; set; } = [];
    public string[] SendOnBehalfUsers { get; set; } = [];
}
