// Stand-in for the client and query types of the Azure AD Graph client library
// (Microsoft.Azure.ActiveDirectory.GraphClient). No directory service is reached: every query
// answers one empty page, and every write throws NotSupportedException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Microsoft.Azure.ActiveDirectory.GraphClient
{
    public class ActiveDirectoryClient
    {
        public ActiveDirectoryClient(Uri serviceRoot, Func<Task<string>> accessTokenGetter)
        {
            ServiceRoot = serviceRoot;
            Context = new DataServiceContextWrapper();
        }

        public Uri ServiceRoot { get; }
        public DataServiceContextWrapper Context { get; }

        public IUserCollection Users { get; } = new UserCollection();
        public IGroupCollection Groups { get; } = new GroupCollection();
        public IServicePrincipalCollection ServicePrincipals { get; } = new ServicePrincipalCollection();
        public IReadOnlyQueryableSet<ITenantDetail> TenantDetails { get; } = new StandInCollection<ITenantDetail>();
        public IReadOnlyQueryableSet<ISubscribedSku> SubscribedSkus { get; } = new StandInCollection<ISubscribedSku>();
        public IReadOnlyQueryableSet<IDevice> Devices { get; } = new StandInCollection<IDevice>();
        public IReadOnlyQueryableSet<IDirectoryObject> DirectoryObjects { get; } = new StandInCollection<IDirectoryObject>();

        internal static Exception NoService()
        {
            return new NotSupportedException("Azure AD Graph is not available: this build holds a stand-in for its client library.");
        }
    }

    public class DataServiceContextWrapper
    {
        public IEnumerable<T> CreateQuery<T>(string entitySetName)
        {
            return Enumerable.Empty<T>();
        }

        public void DeleteLink(object source, string sourceProperty, object target)
        {
            throw ActiveDirectoryClient.NoService();
        }

        public void SaveChanges()
        {
            throw ActiveDirectoryClient.NoService();
        }
    }

    public interface IPagedCollection<T>
    {
        IReadOnlyList<T> CurrentPage { get; }
        bool MorePagesAvailable { get; }
        Task<IPagedCollection<T>> GetNextPageAsync();
    }

    public interface IReadOnlyQueryableSet<T>
    {
        IReadOnlyQueryableSet<T> Where(Expression<Func<T, bool>> predicate);
        IReadOnlyQueryableSet<T> Expand<TTarget>(Expression<Func<T, TTarget>> navigationPropertyAccessor);
        IReadOnlyQueryableSet<TOther> OfType<TOther>();
        Task<IPagedCollection<T>> ExecuteAsync();
    }

    public interface IUserCollection : IReadOnlyQueryableSet<IUser>
    {
        Task AddUserAsync(IUser user, bool deferSaveChanges = false);
    }

    public interface IGroupCollection : IReadOnlyQueryableSet<IGroup>
    {
        Task AddGroupAsync(IGroup group, bool deferSaveChanges = false);
    }

    public interface IServicePrincipalCollection : IReadOnlyQueryableSet<IServicePrincipal>
    {
        Task AddServicePrincipalAsync(IServicePrincipal servicePrincipal, bool deferSaveChanges = false);
    }

    internal class StandInCollection<T> : IReadOnlyQueryableSet<T>, IPagedCollection<T>
    {
        public IReadOnlyList<T> CurrentPage { get; } = new T[0];
        public bool MorePagesAvailable { get { return false; } }

        public Task<IPagedCollection<T>> GetNextPageAsync()
        {
            return Task.FromResult<IPagedCollection<T>>(new StandInCollection<T>());
        }

        public IReadOnlyQueryableSet<T> Where(Expression<Func<T, bool>> predicate)
        {
            return this;
        }

        public IReadOnlyQueryableSet<T> Expand<TTarget>(Expression<Func<T, TTarget>> navigationPropertyAccessor)
        {
            return this;
        }

        public IReadOnlyQueryableSet<TOther> OfType<TOther>()
        {
            return new StandInCollection<TOther>();
        }

        public Task<IPagedCollection<T>> ExecuteAsync()
        {
            return Task.FromResult<IPagedCollection<T>>(this);
        }
    }

    internal class UserCollection : StandInCollection<IUser>, IUserCollection
    {
        public Task AddUserAsync(IUser user, bool deferSaveChanges = false) { throw ActiveDirectoryClient.NoService(); }
    }

    internal class GroupCollection : StandInCollection<IGroup>, IGroupCollection
    {
        public Task AddGroupAsync(IGroup group, bool deferSaveChanges = false) { throw ActiveDirectoryClient.NoService(); }
    }

    internal class ServicePrincipalCollection : StandInCollection<IServicePrincipal>, IServicePrincipalCollection
    {
        public Task AddServicePrincipalAsync(IServicePrincipal servicePrincipal, bool deferSaveChanges = false) { throw ActiveDirectoryClient.NoService(); }
    }
}
