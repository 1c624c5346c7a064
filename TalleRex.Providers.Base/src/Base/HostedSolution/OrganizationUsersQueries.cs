using System;

// Pages, summaries and search criteria of an organization's users and accounts, as the
// enterprise server's organization controller hands them out.
namespace TalleRex.Providers.Base.HostedSolution
{
    [Serializable]
    public class OrganizationUsersPaged
    {
        public int RecordsCount { get; set; }

        public OrganizationUser[] PageUsers { get; set; }
    }

    /// <summary>A user removed from an organization, kept with who removed it and when.</summary>
    [Serializable]
    public class OrganizationDeletedUser
    {
        public int AccountId { get; set; }

        public ExchangeAccountType OriginAT { get; set; }

        public OrganizationUser User { get; set; }

        public string DeletedByDisplayName { get; set; }

        public DateTime DeletedOn { get; set; }

        // What the deletion took away, as ExchangeDeletedAccounts keeps it for the restore (TalleRex.EnterpriseServer.DataBase's GetOrganizationDeletedUser);
        // lists are comma-separated: offer ids, e-mail addresses, group account ids, RDS collection ids.
        public int DeletedBy { get; set; }
        public bool? IsAzureADUser { get; set; }
        public string KindOfLicenses { get; set; }
        public int? LicenseId { get; set; }
        public int? ServiceLevelId { get; set; }
        public string EmailAliases { get; set; }
        public bool? EnableEmailSecurity { get; set; }
        public bool? EnableEmailProtectionReport { get; set; }
        public int? EmailSignatureId { get; set; }
        public string GroupsAndDistributionLists { get; set; }
        public bool? AccessToRDS { get; set; }
        public string AccessToCloudFolder { get; set; }
        public bool? HavePersonalFolderWithInformation { get; set; }
        public bool? IsOneDriveExists { get; set; }
        public int? OneDriveRetentionDays { get; set; }
        public string OneDriveNewOwner { get; set; }
        public string RDSCollectionIds { get; set; }
        public int? BoundPeerUserId { get; set; }
    }

    [Serializable]
    public class OrganizationDeletedUsersPaged
    {
        public int RecordsCount { get; set; }

        public OrganizationDeletedUser[] PageDeletedUsers { get; set; }
    }

    // The summary, facet, projection and include pages of the user search: handed through by the
    // enterprise server's web API.
    [Serializable]
    public class OrganizationUserSummary
    {
        /// <summary>The organization the user belongs to (esOrganizations filters a cross-organization lookup by it).</summary>
        public int ItemId { get; set; }
    }

    [Serializable]
    public class OrganizationUserSummariesPaged
    {
    }

    [Serializable]
    public class OrganizationUserFacets
    {
    }

    [Serializable]
    public class OrganizationUserProjectionsPaged
    {
    }

    [Serializable]
    public class OrganizationUserIncludesPaged
    {
    }

    /// <summary>
    /// The advanced filters of the user search; a null or empty criterion does not filter.
    /// </summary>
    [Serializable]
    public class UserAdvancedCriteria
    {
        public string[] Departments { get; set; }

        public string[] JobTitles { get; set; }

        public string DisplayNameLike { get; set; }

        public string AccountType { get; set; }

        public bool? Disabled { get; set; }

        public bool? IsVip { get; set; }

        public bool? IsO365 { get; set; }

        public bool? MfaExcluded { get; set; }

        public DateTime? PasswordExpiresBefore { get; set; }

        public DateTime? LastSignInBefore { get; set; }

        public DateTime? LastSignInAfter { get; set; }

        public string[] LicenseSkuIds { get; set; }
    }

    /// <summary>An archive (PST) of an account's mailbox, stored in the organization's space.</summary>
    [Serializable]
    public class ExchangeAccountArchive
    {
        public int AccountId { get; set; }

        public string Name { get; set; }

        public string ArchivePath { get; set; }

        public DateTime Date { get; set; }

        public ExchangeAccountArchiveTypes Type { get; set; }

        public long Size { get; set; }

        // Column ID of ExchangeAccountsArchives (TalleRex.EnterpriseServer.DataBase), which GetExchangeAccountArchives returns; TalleRex.Portal.Modules OrganizationUserArchives downloads by it.
        public int Id { get; set; }

        // What TalleRex.EnterpriseServer.Code's e-discovery search (MicrosoftOnlineServicesController.EDiscoveryAndEmailRemediation) reads of an archive: its file's name, and
        // whether the path is an Azure storage blob (an http(s) address) rather than a file share path.
        public string FileName => string.IsNullOrEmpty(ArchivePath) ? ArchivePath : ArchivePath.Substring(ArchivePath.LastIndexOfAny(new[] { '/', '\\' }) + 1);

        public bool IsAzureBlobLocation => ArchivePath != null &&
            (ArchivePath.StartsWith("https://", StringComparison.OrdinalIgnoreCase) || ArchivePath.StartsWith("http://", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>A pending password change of an account (table Exchange_AccountsPasswordChangeRequests).</summary>
    [Serializable]
    public class ExchangeAccountsPasswordChangeRequest
    {
        public int Id { get; set; }

        public int ItemId { get; set; }

        public int AccountId { get; set; }

        public string Password { get; set; }
    }

    /// <summary>An e-mail signature of an organization, with its optional QR code.</summary>
    [Serializable]
    public class EmailSignature
    {
        public int ID { get; set; }

        public int ItemID { get; set; }

        public string Name { get; set; }

        public string Html { get; set; }

        public string Text { get; set; }

        /// <summary>Comma-separated names of the fields the QR code holds.</summary>
        public string QrCodeFields { get; set; }

        /// <summary>Hex colour without '#'.</summary>
        public string QrCodeColor { get; set; }

        public string QrCodeSecondaryColor { get; set; }

        public bool QrCodeTransparent { get; set; }

        /// <summary>The account a personal signature belongs to (EmailSignatures.AccountId); null or 0 for an organization signature.</summary>
        public int? AccountId { get; set; }
    }

    [Serializable]
    public class EmailSignatureSettings
    {
        public int? SignatureId { get; set; }

        public bool AllowUserControl { get; set; }

        public bool BlockLocalSignatures { get; set; }

        // The account's reply signature (ExchangeAccounts.EmailReplySignatureId), beside SignatureId.
        public int? ReplySignatureId { get; set; }
    }
}
