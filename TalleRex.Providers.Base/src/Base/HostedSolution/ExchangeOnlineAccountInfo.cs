using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace TalleRex.Providers.Base.HostedSolution
{
    #region Status

    public enum ExchangeAccountStatus
    {
        /// <summary>
        /// Explicit numbers keep stored statuses stable; a new state needs a new number, never a
        /// reused one.
        /// </summary>
        Undefined = 0,
        Active = 1,
        PendingMailboxDeletion = 2,
        PendingUserDeletion = 3,
        PendingMailboxArchiving = 4,
        PendingOnpremiseMailboxArchiving = 5,
        PendingOnlineMailboxArchiving = 6,
        PendingUserCreation = 7,
        PendingOnlineArchiveMailboxArchiving = 8,
        // Mailbox export states the delete pages and user list check.
        Exporting = 9,
        Exported = 10,
        ExportingDelete = 11,
        ExportingMailbox = 12,
        // A synced account whose mailbox is still being provisioned (the User Roles evaluator treats it as pending).
        MailboxPending = 13,
        // ExchangeOnlineController's name of an account the panel created whose Exchange Online creation is pending.
        CreatinginExchange = PendingUserCreation,
        // Mailbox states TalleRex.Portal.Modules ExchangeMailboxesDataTable names.
        PendingArchiving = 14,
        MailboxRemovingInProgress = 15,
        MailboxArchived = 16,
        // Archiving states TalleRex.Portal.Modules OrganizationUserArchives sets and reads while a scheduled archive runs.
        ArchivingOnpremise = 17,
        ArchivingOnline = 18,
        ArchivingOnlineAndOnpremise = 19,
        // CreateOrganizationUserTask's state of an account whose scheduled creation failed.
        Error = 20,
        // DisableMailboxTask's state of an account whose scheduled mailbox disabling failed.
        Disabled = 21,
        // Names TalleRex.Portal.Modules's organization users list reads: the account still being created, a deleted mailbox pending archiving, an archive running (on premises, the first archiving state above).
        CreatingUser = PendingUserCreation,
        Pending = PendingMailboxArchiving,
        ArchivingInProgress = ArchivingOnpremise,
        // A mailbox that holds only a migration licence, whose deletion TalleRex.Portal.Modules OrganizationUsers refuses.
        CreatedExMigrateOnlyLicense = 22
    }

    #endregion

    #region Types

    /// <summary>
    /// The numbers are explicit so stored values keep meaning; Undefined has no Description, so
    /// display code must handle it.
    /// </summary>
    public enum ExchangeAccountType
    { 
        Undefined = 0,
        /// <summary>
        /// The Description text is the display label and may differ from the member name, as with
        /// DistributionList.
        /// </summary>
        [Description("Mailboxes")] Mailbox = 1,
        [Description("Contacts")] Contact = 2,
        [Description("Distribution List")] DistributionList = 3,
        [Description("Public Folders")] PublicFolder = 4,
        [Description("Rooms")] Room = 5,
        [Description("Equipment")] Equipment = 6,
        [Description("Users")] User = 7,
        [Description("Security Groups")] SecurityGroup = 8,
        [Description("Default Security Groups")] DefaultSecurityGroup = 9,
        [Description("Shared Mailboxes")] SharedMailbox = 10,
        [Description("Deleted Users")] DeletedUser = 11,
        [Description("Journaling Contacts")] JournalingContact = 12,
        [Description("Online Room Mailboxes")] OnlineRoomMailbox = 13,
        [Description("Online Equipment Mailboxes")] OnlineEquipmentMailbox = 14,
        [Description("Online Shared Mailboxes")] OnlineSharedMailbox = 15,
        [Description("Online Distribution List")] OnlineDistributionList = 16,
        [Description("Guest User")] GuestUser = 17,
        [Description("Microsoft 365 Group")] Microsoft365Group = 18,
        [Description("Mail Enabled Security Group")] MailEnabledSecurityGroup = 19,
        [Description("Online Dynamic Distribution List")] OnlineDynamicDistributionList = 20,
        [Description("Online Mailboxes")] OnlineMailbox = 21,
        // Names the portal's account lists use: the room, equipment and online distribution list types above, any
        // Microsoft 365 group, and the journaling mailboxes a journaling rule delivers to (a type of its own).
        RoomMailbox = Room,
        EquipmentMailbox = Equipment,
        DistributionListOnline = OnlineDistributionList,
        Group = Microsoft365Group,
        JournalingMailbox = 22,
        // Names the Office 365 sync uses: the online dynamic distribution list above, and a distribution list whose
        // Exchange Online original is gone (nothing stores it yet; the sync only compares against it).
        DynamicDistributionList = OnlineDynamicDistributionList,
        OrphanedDistributionList = 23,
        // SharePointOnlineController's name for a team: its Microsoft 365 group (matched by the group's claim prefix).
        Team = Microsoft365Group,
        // Names ExchangeOnlineController uses: the online dynamic distribution list and the guest user above, and two
        // types its account lookups leave aside (a mailbox of another kind, and a cloud-only account whose on-premises
        // original is gone); nothing stores the last two yet.
        DynamicDistributionGroup = OnlineDynamicDistributionList,
        Guest = GuestUser,
        OtherMailbox = 24,
        StrandedCloudOnly = 25,
        // A type the ConnectWise contact sync names among the accounts it syncs; nothing stores it.
        Archived = 26,
        // The default account type TalleRex.Portal.Modules OrganizationsDataTable hides.
        DefaultAccount = 27,
        // A name that TalleRex.EnterpriseServer.Code's MicrosoftOnlineServicesController uses: a directory-only (MSOL) user; nothing stores it, the sync only compares against it.
        MsolUser = 28,
        // ADFS-federated accounts that TalleRex.EnterpriseServer.Code's DeleteUserAccountTypeGates names (a user, and a shared mailbox signed in through ADFS); nothing stores them.
        AdfsUser = 29,
        SharedMailboxWithAdfsPassword = 30,
        // An organizational unit and a SharePoint Foundation user, which the cloud-folder repair tasks leave out of folder permissions; nothing stores them.
        OrganizationUnit = 31,
        SharepointFoundationUser = 32,
        // TalleRex.Portal.Modules UserActions' resource mailbox, which shares one quota with Equipment: the room (TalleRex.EnterpriseServer.DataBase counts types 5 and 6 as CreatedResourceMailboxes).
        Resource = Room
    }

    #endregion
}
