// Stand-in for ASP.NET Identity's UserManager (Microsoft.AspNet.Identity.Core, not served): only the members the
// portal's sign-in calls. Users are found through the store; two-factor codes go through the registered providers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
    public class UserManager<TUser, TKey> : IDisposable where TUser : class
    {
        public const string TwoFactorPurpose = "TwoFactor";

        public UserManager(IUserStore<TUser, TKey> store)
        {
            Store = store ?? throw new ArgumentNullException(nameof(store));
        }

        protected internal IUserStore<TUser, TKey> Store { get; set; }

        public IDictionary<string, IUserTokenProvider<TUser, TKey>> TwoFactorProviders { get; } =
            new Dictionary<string, IUserTokenProvider<TUser, TKey>>();

        public virtual void RegisterTwoFactorProvider(string twoFactorProvider, IUserTokenProvider<TUser, TKey> provider)
        {
            if (twoFactorProvider == null) throw new ArgumentNullException(nameof(twoFactorProvider));
            TwoFactorProviders[twoFactorProvider] = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// The user's claims identity of the given authentication type: name and id (where the user is an
        /// <see cref="IUser{TKey}"/>) and one role claim per role the store grants.
        /// </summary>
        public virtual async Task<ClaimsIdentity> CreateIdentityAsync(TUser user, string authenticationType)
        {
            if (user == null) throw new ArgumentNullException(nameof(user));
            var identity = new ClaimsIdentity(authenticationType, ClaimTypes.Name, ClaimTypes.Role);
            if (user is IUser<TKey> named)
            {
                identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, Convert.ToString(named.Id)));
                identity.AddClaim(new Claim(ClaimTypes.Name, named.UserName ?? ""));
            }
            else
            {
                // A user class that carries IUser's Id and UserName without naming the interface (its library
                // cannot reference this one) is read by those names.
                var type = user.GetType();
                identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, Convert.ToString(type.GetProperty("Id")?.GetValue(user))));
                identity.AddClaim(new Claim(ClaimTypes.Name, Convert.ToString(type.GetProperty("UserName")?.GetValue(user)) ?? ""));
            }
            if (Store is IUserRoleStore<TUser, TKey> roles)
                foreach (var role in await roles.GetRolesAsync(user).ConfigureAwait(false))
                    identity.AddClaim(new Claim(ClaimTypes.Role, role));
            return identity;
        }

        public ClaimsIdentity CreateIdentity(TUser user, string authenticationType)
        {
            return CreateIdentityAsync(user, authenticationType).GetAwaiter().GetResult();
        }

        public virtual async Task<bool> GetTwoFactorEnabledAsync(TKey userId)
        {
            var store = Store as IUserTwoFactorStore<TUser, TKey>
                ?? throw new NotSupportedException("Store does not implement IUserTwoFactorStore.");
            return await store.GetTwoFactorEnabledAsync(await FindUserAsync(userId).ConfigureAwait(false)).ConfigureAwait(false);
        }

        /// <summary>The names of the registered providers that can serve this user, in registration order.</summary>
        public virtual async Task<IList<string>> GetValidTwoFactorProvidersAsync(TKey userId)
        {
            var user = await FindUserAsync(userId).ConfigureAwait(false);
            var valid = new List<string>();
            foreach (var pair in TwoFactorProviders)
                if (await pair.Value.IsValidProviderForUserAsync(this, user).ConfigureAwait(false))
                    valid.Add(pair.Key);
            return valid;
        }

        public IList<string> GetValidTwoFactorProviders(TKey userId)
        {
            return GetValidTwoFactorProvidersAsync(userId).GetAwaiter().GetResult();
        }

        public virtual async Task<string> GenerateTwoFactorTokenAsync(TKey userId, string twoFactorProvider)
        {
            var user = await FindUserAsync(userId).ConfigureAwait(false);
            return await GetProvider(twoFactorProvider).GenerateAsync(twoFactorProvider, this, user).ConfigureAwait(false);
        }

        public virtual async Task<bool> VerifyTwoFactorTokenAsync(TKey userId, string twoFactorProvider, string token)
        {
            var user = await FindUserAsync(userId).ConfigureAwait(false);
            return await GetProvider(twoFactorProvider).ValidateAsync(twoFactorProvider, token, this, user).ConfigureAwait(false);
        }

        public virtual async Task NotifyTwoFactorTokenAsync(TKey userId, string twoFactorProvider, string token)
        {
            var user = await FindUserAsync(userId).ConfigureAwait(false);
            await GetProvider(twoFactorProvider).NotifyAsync(token, this, user).ConfigureAwait(false);
        }

        private IUserTokenProvider<TUser, TKey> GetProvider(string twoFactorProvider)
        {
            if (twoFactorProvider == null || !TwoFactorProviders.TryGetValue(twoFactorProvider, out var provider))
                throw new NotSupportedException("No two-factor provider named '" + twoFactorProvider + "' is registered.");
            return provider;
        }

        private async Task<TUser> FindUserAsync(TKey userId)
        {
            return await Store.FindByIdAsync(userId).ConfigureAwait(false)
                ?? throw new InvalidOperationException("User " + userId + " not found.");
        }

        public void Dispose()
        {
            Store.Dispose();
        }
    }
}
