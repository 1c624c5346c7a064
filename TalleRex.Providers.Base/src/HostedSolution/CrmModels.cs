using System.Xml.Serialization;

namespace TalleRex.Providers.HostedSolution
{
    #region Enums

#pragma warning disable 1591

    /// <summary>
    /// State of CrmOrganization
    /// </summary>
    public enum CrmOrganizationState
    {
        /// <summary>
        ///  Disabled. The entity is disabled and behaves as all other entities with the same state except that users cannot assign them. 
        ///  Once an entity in a pack is disabled, all its services are suspended.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// Enabled. This state indicates that the entity is enabled. 
        /// </summary>
        Enabled,

        /// <summary>
        /// Entity is in pending state and cannot be used unless is activated (for example, if pack is created and its services are not provisioned). 
        /// Once an entity in a pack is disabled, all its services are suspended. 
        /// </summary>
        Pending,

        /// <summary>
        /// Failed. This state represents the state of an enabled entity that failed to function for some reason.
        /// </summary>
        Failed,

        /// <summary>
        /// Represents the state of an organization that is under CRM Hosting maintenance.
        /// </summary>
        Maintenance
    }

    /// <summary>
    /// Filter for retrieving Active Directory Entries via PowerShell.
    /// </summary>
    public enum DirectoryEntryForImportFilter
    {
        /// <summary>
        /// All except contacts
        /// </summary>
        All = 0,

        /// <summary>
        /// Mailbox users only.
        /// </summary>
        UserAndMailboxes = 1,
        /// <summary>
        /// Mailboxes only.
        /// </summary>
        Mailboxes = 2,

        /// <summary>
        /// Groups only.
        /// </summary>
        Groups = 3,

        /// <summary>
        /// Distribution lists only.
        /// </summary>
        DistributionLists = 4,

        /// <summary>
        /// Contacts only.
        /// </summary>
        Contacts = 5,
        // User and RDS-user imports TalleRex.Portal.Modules ExchangeImport offers.
        Users = 6,
        RdsUsers = 7
    }

#pragma warning restore 1591

    #region Organization

    /// <summary>
    /// CRM User Access Mode
    /// </summary>
    public enum CRMUserAccessMode
    {
        /// <summary>
        /// Full access to the app for the user.
        /// </summary>
        Full = 0,

        /// <summary>
        /// CRM Administrative access to the app for the user.
        /// </summary>
        Administrative = 1,

        /// <summary>
        /// Read Only access to the app for the user.
        /// </summary>
        ReadOnly = 2
    }

    #endregion
    #endregion
}
