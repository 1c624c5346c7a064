/*
 * Office 365 codes for actions, mailboxes, health and resource groups; several members are aliases
 * that share another member's value, so they compare equal and are interchangeable once parsed or
 * stored.
 */
namespace TalleRex.EnterpriseServer.Base.o365
{
    public enum ActionType
    {
        Undefined = 0,
        /// <summary>
        /// Implicit numbering gives Remove 1, Change 2 and Add 3 after Undefined 0.
        /// </summary>
        Remove,
        Change,
        Add,
        // Office365LicensesController's names (its other generations); Delete is the one distinct value.
        AddLicense = Add,
        /// <summary>
        /// Because aliases share values, ToString on such a value may return any of its names, and
        /// a switch cannot list two aliases as separate cases.
        /// </summary>
        RemoveLicense = Remove,
        ChangeLicense = Change,
        License = Add,
        AddExternal = Add,
        DELETE = Remove,
        /// <summary>
        /// Delete needs its explicit 4: left implicit, it would follow DELETE, which is 1, become 2
        /// and collide with Change.
        /// </summary>
        Delete = 4
    }

    public enum ExchangeOnlineMailboxType
    {
        MainMailbox = 0,
        ArchiveMailbox = 1,
        // The names TalleRex.EnterpriseServer.Code's mailbox export (MicrosoftOnlineServicesController.MailboxExport, MailboxArchiveServiceGraphExport, MailboxArchiveServiceEws) uses.
        Main = MainMailbox,
        /// <summary>
        /// Mailbox and UserMailbox are 0, like MainMailbox, which is also the default value.
        /// </summary>
        Mailbox = MainMailbox,
        Archive = ArchiveMailbox,
        UserMailbox = MainMailbox
    }

    public enum O365HealthShortStatus
    {
        Ok = 0,
        Warning = 1,
        Alarm = 2,
        NoStatus = 3
    }

    public enum O365ResourceGroups
    {
        ExchangeOnline = 0,
        SkypeForBusinessOnline = 1,
        MicrosoftTeams = 2,
        Office365ProfessionalPlus = 3,
        Office365Business = 4,
        SharePointOnline = 5,
        Dynamics = 6,
        VisioPro = 7,
        ProjectOnlineProf = 8,
        OneDrive = 9,
        EMS = 10,
        DefenderForEndpointPlan1 = 11,
        DefenderForEndpointPlan2 = 12,
        DefenderForEndpointBusiness = 13,
        DefenderFor365Plan1 = 14,
        DefenderFor365Plan2 = 15,
        DefenderForCloudApps = 16,
        MicrosoftEntraIDP1 = 17,
        MicrosoftEntraIDP2 = 18,
        Intune = 19,
        WindowsAutopatch = 20,
        ArchiveMailbox = 21,
        ArchiveStorageLimit50GB = 22,
        ArchiveStorageLimit1d5TB = 23,
        MailboxStorageLimit50GB = 24,
        MailboxStorageLimit100GB = 25,
        MailboxStorageLimit2GB = 26,
        BusinessPremium = 27,
        /// <summary>
        /// EXCHANGE, at 28, and Exchange, at 36, differ only in letter case, yet they are separate
        /// members with separate values.
        /// </summary>
        EXCHANGE = 28,
        PREMIUM = 29,
        STANDARDWITHARCHIVED = 30,
        ExchangeOnlineSecurityStandardProtectionE1 = 31,
        ExchangeOnlineSecurityStandardProtectionE5 = 32,
        Microsoft365SecuritySafeAttachments = 33,
        Microsoft365SecuritySafeLinks = 34,
        Microsoft365SecuritySpamFiltering = 35,
        // Office365LicensesController compares these names with the licence's resource group names.
        Exchange = 36,
        OneDriveDesktopKiosk = 37
    }
}
