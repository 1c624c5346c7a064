/*
 * Defines integer enums for hosted account models: account kinds with display labels, archive
 * kinds, account statuses, out-of-office states, directory sync direction and authentication
 * mechanisms. Each value is written out, so a member's number stays fixed even if the members are
 * reordered.
 */
using System.Collections.Generic;
using TalleRex.Providers.ExchangeOnlineServices;
using System.Xml.Serialization;

namespace TalleRex.Providers.HostedSolution
{
    #region Enums

#pragma warning disable 1591

    /// <summary>
    /// Each Description attribute holds a plural display label, separate from the member name, that
    /// can be read through System.ComponentModel. Undefined has no label, and 16 is the highest
    /// value.
    /// </summary>
    public enum ExchangeAccountType : int
    {
        Undefined = 0,
        [System.ComponentModel.Description("Mailboxes")]
        Mailbox = 1, // Old - OnPremise User, New - MbxUser, MbxShared, MbxResource
        [System.ComponentModel.Description("Contacts")]
        Contact = 2,
        [System.ComponentModel.Description("Distribution List")]
        DistributionList = 3,
        [System.ComponentModel.Description("Public Folders")]
        PublicFolder = 4,
        [System.ComponentModel.Description("Rooms")]
        Room = 5, // New - MbxResource
        [System.ComponentModel.Description("Equipment")]
        Equipment = 6, // New - MbxResource
        [System.ComponentModel.Description("Users")]
        User = 7, // New - OnPremise User
        [System.ComponentModel.Description("Security Groups")]
        SecurityGroup = 8, // New - SecurityGroup
        [System.ComponentModel.Description("Default Security Groups")]
        DefaultSecurityGroup = 9, // New - SecurityGroup (Domain Admins, Enterprise Admins)
        [System.ComponentModel.Description("Shared Mailboxes")]
        SharedMailbox = 10, // New - MbxShared
        [System.ComponentModel.Description("Deleted Users")]
        DeletedUser = 11,
        [System.ComponentModel.Description("Journaling Contacts")]
        JournalingContact = 12,
        [System.ComponentModel.Description("Online Room Mailboxes")]
        OnlineRoomMailbox = 13,
        [System.ComponentModel.Description("Online Equipment Mailboxes")]
        OnlineEquipmentMailbox = 14,
        [System.ComponentModel.Description("Online Shared Mailboxes")]
        OnlineSharedMailbox = 15,
        [System.ComponentModel.Description("Online Distribution List")]
        OnlineDistributionList = 16
    }

    /// <summary>
    /// Mailbox is the only member and starts at 1, so a default-initialized value of 0 matches no
    /// member.
    /// </summary>
    public enum ExchangeAccountArchiveTypes : int
    {
        Mailbox = 1
    }

    /// <summary>
    /// Undefined is 0, which is also the value of a default-initialized field. Values 2 to 7 are
    /// pending states for deletion, archiving and creation.
    /// </summary>
    public enum ExchangeAccountStatus : int
    {
        Undefined = 0,
        Active = 1,
        PendingMailboxDeletion = 2,
        PendingUserDeletion = 3,
        PendingMailboxArchiving = 4,
        PendingOnpremiseMailboxArchiving = 5,
        PendingOnlineMailboxArchiving = 6,
        PendingUserCreation = 7
    }

    /// <summary>
    /// Disabled is 0, so a field of this type starts out as Disabled.
    /// </summary>
    public enum ExchangeOOFState : int
    {
        Disabled = 0,
        Enabled = 1,
        Scheduled = 2
    }

    /// <summary>
    /// PanelIsMaster is 0 and so is the value of a direction that was never set.
    /// </summary>
    public enum ADSyncDirection : int
    {
        PanelIsMaster = 0,
        RemoteADIsMaster = 1,
        Bidirectional = 2
    }

    /// <summary>
    /// Declared without a base type, so it uses int like the others; None is 0.
    /// </summary>
    public enum AuthMechanisms
    {
        None = 0,
        BasicAuth = 1,
        BasicAuthRequireTLS = 2,
        ExchangeServer = 3,
        ExternalAuthoritative = 4
    }

#pragma warning restore 1591

    #endregion
}
