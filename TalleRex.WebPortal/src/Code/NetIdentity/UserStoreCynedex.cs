/*
 * Slim identity store that lets the identity UserManager work with portal users without fetching
 * them. FindByIdAsync returns whatever CurrentUser holds, roles come from a fixed hierarchy keyed
 * by the user's Role, and two-factor enablement comes from a portal-wide setting. Callers must set
 * CurrentUser before any manager call that loads a user.
 */
using TalleRex.EnterpriseServer;
using Microsoft.AspNet.Identity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.WebPortal.Code.NetIdentity
{
    public class UserStoreCynedex : IUserRoleStore<UserInfo, int>, IUserTwoFactorStore<UserInfo, int>
    {
        public UserInfo CurrentUser { get; set; }
        public string CurrentPassword { get; set; }
        
        public async Task CreateAsync(UserInfo user)
        {
            throw new NotImplementedException();
        }

        public async Task UpdateAsync(UserInfo user)
        {
            throw new NotImplementedException();
        }

        public async Task DeleteAsync(UserInfo user)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The userId is ignored; whichever user was placed in CurrentUser is returned.
        /// </summary>
        public async Task<UserInfo> FindByIdAsync(int userId)
        {
            // Throws when no user has been set, so the store never has to load a user by id.
            if (CurrentUser == null)
                throw new Exception("CurrentUser property should be set so that do not make insecure calls to ES");

            return CurrentUser;
        }


        public async Task<UserInfo> FindByNameAsync(string userName)
        {
            throw new NotImplementedException();
        }

        public async Task AddToRoleAsync(UserInfo user, string roleName)
        {
            throw new NotImplementedException();
        }

        public async Task RemoveFromRoleAsync(UserInfo user, string roleName)
        {
            throw new NotImplementedException();
        }

        public async Task<IList<string>> GetRolesAsync(UserInfo user)
        {
            // Role is converted to its string form, which must match the case names in
            // GetAccessibleRoles.
            return GetAccessibleRoles(user.Role.ToString());
        }

        public async Task<bool> IsInRoleAsync(UserInfo user, string roleName)
        {
            return GetAccessibleRoles(user.Role.ToString()).Contains(roleName);
        }

        /// <summary>
        /// Maps a role to itself plus the roles it also covers; e.g. "Reseller" yields Reseller,
        /// ResellerCSR, ResellerHelpdesk and User, and any unlisted name yields just User. A new
        /// list is built on every call, and IsInRoleAsync matches names case-sensitively.
        /// </summary>
        private static List<string> GetAccessibleRoles(string mainRole)
        {
            switch (mainRole)
            {
                case "Administrator":
                    return new List<string> { "Administrator", "PlatformHelpdesk", "PlatformCSR", "Reseller", "ResellerCSR", "ResellerHelpdesk", "User" };
                case "Reseller":
                    return new List<string> { "Reseller", "ResellerCSR", "ResellerHelpdesk", "User" };
                case "PlatformCSR":
                    return new List<string> { "PlatformCSR", "ResellerCSR", "ResellerHelpdesk", "User" };
                case "PlatformHelpdesk":
                    return new List<string> { "PlatformHelpdesk", "ResellerHelpdesk", "User" };
                case "ResellerCSR":
                    return new List<string> { "ResellerCSR", "User" };
                case "ResellerHelpdesk":
                    return new List<string> { "ResellerHelpdesk", "User" };
                default:
                    return new List<string> { "User" };
            }
        }

        public void Dispose()
        {
        }


        public Task SetTwoFactorEnabledAsync(UserInfo user, bool enabled)
        {
            throw new NotImplementedException();
        }

        public Task<bool> GetTwoFactorEnabledAsync(UserInfo user)
        {
            // Same answer for every user: the portal-wide checkbox setting, not a per-user flag.
            return Task.FromResult(Portal.PortalUtils.GetTwoFactorAuthenticationCheckbox());
        }
    }
}
