using System;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Core.Server.Client;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.MicrosoftOnlineServices.SharePointOnline;

namespace TalleRex.EnterpriseServer.Code.SharePointOnline
{
    /// <summary>
    /// The account-type rule and the group-member load SharePointOnlineController's permission reads call on TalleRex.Providers.Base's
    /// types.
    /// </summary>
    internal static class SharePointOnlineUserPermissionExtensions
    {
        /// <summary>
        /// The mailbox-like account types a list permission names by user principal name (the ones
        /// GetPermissionReadAccounts always reads); groups and teams are named by their claim instead.
        /// </summary>
        public static bool IsSharePointUserType(this ExchangeAccountType type)
        {
            return type is ExchangeAccountType.User or ExchangeAccountType.Mailbox or ExchangeAccountType.SharedMailbox
                or ExchangeAccountType.Room or ExchangeAccountType.Equipment
                or ExchangeAccountType.OnlineMailbox or ExchangeAccountType.OnlineSharedMailbox
                or ExchangeAccountType.OnlineRoomMailbox or ExchangeAccountType.OnlineEquipmentMailbox;
        }

        /// <summary>
        /// Fills a group entry's members from the tenant's group (as GetGroupMembersWithOverrides reads them): each
        /// member gets the group's permission levels; without includeAllMembers only members the organization holds
        /// an account for are kept.
        /// </summary>
        public static Task LoadMembers(this LibraryUserPermission permission, MicrosoftOnlineServicesProxy mos,
            OrganizationO365Settings settings, ExchangeAccount[] accounts, bool includeAllMembers)
        {
            return Task.Run(() =>
            {
                var members = mos.GetO365GroupMembers(settings, permission.User.DisplayName) ?? [];
                permission.Members = members
                    .Select(m => accounts.FirstOrDefault(a => string.Equals(a.UserPrincipalName, m.UserPrincipalName, StringComparison.OrdinalIgnoreCase))
                                 ?? (includeAllMembers ? m : null))
                    .Where(m => m != null)
                    .Select(m => new LibraryUserPermission
                    {
                        User = m,
                        PermissionLevels = permission.PermissionLevels,
                        MemberType = m.AccountType == ExchangeAccountType.DistributionList ? MemberType.SharePointGroup : MemberType.User
                    })
                    .ToArray();
            });
        }
    }
}
