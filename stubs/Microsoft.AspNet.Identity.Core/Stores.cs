// Stand-in for ASP.NET Identity's user and store contracts (Microsoft.AspNet.Identity.Core, not served).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    /// <summary>A user the manager can name in its claims.</summary>
    public interface IUser<out TKey>
    {
        TKey Id { get; }
        string UserName { get; set; }
    }

    public interface IUserStore<TUser, in TKey> : IDisposable where TUser : class
    {
        Task CreateAsync(TUser user);
        Task UpdateAsync(TUser user);
        Task DeleteAsync(TUser user);
        Task<TUser> FindByIdAsync(TKey userId);
        Task<TUser> FindByNameAsync(string userName);
    }

    public interface IUserRoleStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class
    {
        Task AddToRoleAsync(TUser user, string roleName);
        Task RemoveFromRoleAsync(TUser user, string roleName);
        Task<IList<string>> GetRolesAsync(TUser user);
        Task<bool> IsInRoleAsync(TUser user, string roleName);
    }

    public interface IUserTwoFactorStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class
    {
        Task SetTwoFactorEnabledAsync(TUser user, bool enabled);
        Task<bool> GetTwoFactorEnabledAsync(TUser user);
    }

    /// <summary>Makes, checks and sends the codes of one two-factor method.</summary>
    public interface IUserTokenProvider<TUser, TKey> where TUser : class
    {
        Task<string> GenerateAsync(string purpose, UserManager<TUser, TKey> manager, TUser user);
        Task<bool> ValidateAsync(string purpose, string token, UserManager<TUser, TKey> manager, TUser user);
        Task NotifyAsync(string token, UserManager<TUser, TKey> manager, TUser user);
        Task<bool> IsValidProviderForUserAsync(UserManager<TUser, TKey> manager, TUser user);
    }

    public static class DefaultAuthenticationTypes
    {
        public const string ApplicationCookie = "ApplicationCookie";
        public const string TwoFactorCookie = "TwoFactorCookie";
    }
}
