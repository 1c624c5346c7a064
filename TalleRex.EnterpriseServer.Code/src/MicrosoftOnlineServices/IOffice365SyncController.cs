/*
 * Declares the contract for keeping an organization's local records in step with Office 365, and
 * it inherits IController. Most members take the organization itemId. Group import, mailbox
 * address sync, domain sync, subscription fixes, orphan removal and administrative units each have
 * their own entry point. User sync status can be set for one account, for an array of accounts, or
 * through RunSyncUsersWithO365Task, which returns an int.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Teams;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices
{
    /// <summary>
    /// Interface for Office 365 user sync operations.
    /// </summary>
    public interface IOffice365SyncController : IController
    {
        #region User Sync

        IList<OrganizationSecurityGroup> GetO365GroupsForImport(int itemId);
        IntResult ImportO365Groups(int itemId, IList<ExchangeAccount> importedGroups, int locationId);
        /// <summary>
        /// newGroupsCount defaults to 1 when omitted.
        /// </summary>
        bool CheckO365GroupQuota(int itemId, int newGroupsCount = 1);
        /// <summary>
        /// accountId defaults to 0 and emailsForDelete defaults to null.
        /// </summary>
        ResultObject SynchronizeMailboxEmailAddresses(int itemId, int accountId = 0, List<string> emailsForDelete = null);
        bool ReconcileStaleLocalAlias(int itemId, string emailAddress);
        /// <summary>
        /// domainsForImportOrNull has no default, so callers pass an array or null explicitly.
        /// </summary>
        ResultObject SyncDomainsWithAAD(int itemId, string[] domainsForImportOrNull);
        ResultObject FixO365SubscriptionsQuantity(int itemId);
        ResultObject DisableAutoRenewForSubscriptionsWithoutQuota(int itemId);
        List<InactiveOrganizationUsers> GetMissingO365Users(bool forAdmin);
        List<InactiveOrganizationUsers> GetMissingADUsers(bool forAdmin);
        /// <summary>
        /// The callback maps an Organization, an InactiveOrganizationUsers and
        /// OrganizationO365Settings to an InactiveOrganizationUsers. It takes the same forAdmin
        /// flag as GetMissingO365Users and GetMissingADUsers.
        /// </summary>
        List<InactiveOrganizationUsers> GetMissingUsers(bool forAdmin,
            global::System.Func<TalleRex.Providers.Base.HostedSolution.Organization, InactiveOrganizationUsers, TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings, InactiveOrganizationUsers> getMissingUsersForOrg);
        ResultObject UpdateAzureADUserMobilePhone(int itemId, int accountId, string mobilePhone);
        /// <summary>
        /// Returns a list of string pairs. The WithExtras form below returns the same, but takes a
        /// single account id plus an OrganizationUser.
        /// </summary>
        List<global::System.Tuple<string, string>> SetUsersSynchronizationWithO365(int itemId, int[] accountIds, bool syncStatus);
        List<global::System.Tuple<string, string>> SetUserSynchronizationWithO365WithExtras(int itemId, bool syncStatus, int accountId, OrganizationUser user);
        int RunSyncUsersWithO365Task(int itemId, int[] accountIds, bool syncStatus);
        /// <summary>
        /// Single-account form returning IntResult. leaveUserInO365, deleteUser and
        /// restoreFromRecycleBinOnly default to false, while logError defaults to true.
        /// </summary>
        IntResult SetUserSynchronizationWithO365(int itemId, int accountId, bool syncStatus, bool leaveUserInO365 = false, bool deleteUser = false, bool logError = true, bool restoreFromRecycleBinOnly = false);
        void DeactivateAllSubscriptions(int itemId);
        /// <summary>
        /// The scheduler form takes a syncUnmatchedPrimaryEmails flag.
        /// SynchronizeMailboxEmailAddresses above takes an accountId and a delete list instead.
        /// </summary>
        ResultObject SynchronizeO365MailboxEmailAddressesForShedulerTask(int itemId, bool syncUnmatchedPrimaryEmails);
        ResultObject SynchronizeO365DistributionListsForShedulerTask(int itemId);
        ResultObject SynchronizeO365Microsoft365GroupsForSchedulerTask(int itemId);
        ResultObject SynchronizeO365DynamicDistributionListsForSchedulerTask(int itemId);
        ResultObject SyncAdministrativeUnits(int itemId);
        ResultObject RemoveOrphanedDLists(int itemId);
        ResultObject RemoveOrphanedMicrosoft365Groups(int itemId);
        ResultObject RemoveOrphanedDynamicDistributionLists(int itemId);
        ResultObject SyncAdministrativeUnitsUsers(int itemId);
        void AddAdministrativeUnit(int itemId, int locationId);
        void AddUserToAdministrativeUnit(OrganizationUser user, int locationId);
        /// <summary>
        /// Both location ids are nullable, so either the old or the new side of the change can be
        /// null.
        /// </summary>
        void ChangeUserAdministrativeUnit(OrganizationUser user, int? locationIdOld, int? locationIdNew);
        void RemoveAdministrativeUnit(int itemId, string administrativeUnitId);
        void UpdateAdministrativeUnit(int itemId, string administrativeUnitId);

        #endregion
    }
}
