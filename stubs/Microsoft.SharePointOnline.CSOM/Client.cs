// Stand-in for the SharePoint Online client object model (Microsoft.SharePoint.Client). Objects
// and requests can be built, but no SharePoint service is reached: ExecuteQuery throws
// NotSupportedException, so nothing is ever read back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Security;

namespace Microsoft.SharePoint.Client
{
    public class ClientRuntimeContext : IDisposable
    {
        public ClientRuntimeContext(string webFullUrl)
        {
            Url = webFullUrl;
        }

        public string Url { get; }
        public ICredentials Credentials { get; set; }

        public void Load<T>(T clientObject, params Expression<Func<T, object>>[] retrievals) where T : ClientObject
        {
        }

        public void ExecuteQuery()
        {
            throw new NotSupportedException("SharePoint Online is not available: this build holds a stand-in for its client object model.");
        }

        public void Dispose()
        {
        }
    }

    public class ClientContext : ClientRuntimeContext
    {
        public ClientContext(string webFullUrl) : base(webFullUrl)
        {
            Web = new Web(this);
            Site = new Site(this);
        }

        public Web Web { get; }
        public Site Site { get; }
    }

    public class ClientObject
    {
        public ClientObject(ClientRuntimeContext context)
        {
            Context = context;
        }

        public ClientRuntimeContext Context { get; }

        public void RefreshLoad()
        {
        }
    }

    public class ClientObjectCollection<T> : ClientObject, IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public ClientObjectCollection(ClientRuntimeContext context) : base(context)
        {
        }

        public int Count { get { return _items.Count; } }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class ClientObjectQueryableExtension
    {
        public static IEnumerable<T> Include<T>(this IEnumerable<T> clientObjects, params Expression<Func<T, object>>[] retrievals)
        {
            return clientObjects;
        }
    }

    public class SharePointOnlineCredentials : ICredentials
    {
        public SharePointOnlineCredentials(string username, SecureString password)
        {
            UserName = username;
        }

        public string UserName { get; }

        public NetworkCredential GetCredential(Uri uri, string authType)
        {
            return null;
        }
    }

    public class ServerException : Exception
    {
        public ServerException(string message) : base(message)
        {
        }
    }

    public class Web : ClientObject
    {
        public Web(ClientRuntimeContext context) : base(context)
        {
            Lists = new ListCollection(context);
            RoleAssignments = new RoleAssignmentCollection(context);
            SiteGroups = new GroupCollection(context);
        }

        public ListCollection Lists { get; }
        public RoleAssignmentCollection RoleAssignments { get; }
        public GroupCollection SiteGroups { get; }
        public DateTime LastItemModifiedDate { get; set; }
        public IEnumerable<int> SupportedUILanguageIds { get; set; } = new int[0];
        public UserResource TitleResource { get; set; }

        public User EnsureUser(string logonName)
        {
            return new User(Context) { LoginName = logonName };
        }
    }

    public class UserResource
    {
    }

    public class Site : ClientObject
    {
        public Site(ClientRuntimeContext context) : base(context)
        {
            Owner = new User(context);
            Usage = new UsageInfo();
        }

        public Guid Id { get; set; }
        public User Owner { get; set; }
        public UsageInfo Usage { get; set; }
        public Web RootWeb { get { return new Web(Context); } }
    }

    public class UsageInfo
    {
        public long Storage { get; set; }
        public double StoragePercentageUsed { get; set; }
    }

    public class Principal : ClientObject
    {
        public Principal(ClientRuntimeContext context) : base(context)
        {
        }

        public string Title { get; set; }
        public string LoginName { get; set; }
    }

    public class User : Principal
    {
        public User(ClientRuntimeContext context) : base(context)
        {
        }

        public bool IsSiteAdmin { get; set; }
        public string Email { get; set; }
    }

    public class Group : Principal
    {
        public Group(ClientRuntimeContext context) : base(context)
        {
            Users = new UserCollection(context);
        }

        public UserCollection Users { get; }
    }

    public class UserCollection : ClientObjectCollection<User>
    {
        public UserCollection(ClientRuntimeContext context) : base(context)
        {
        }

        public User AddUser(User user)
        {
            return user;
        }
    }

    public class GroupCollection : ClientObjectCollection<Group>
    {
        public GroupCollection(ClientRuntimeContext context) : base(context)
        {
        }

        public Group GetByName(string name)
        {
            return new Group(Context) { Title = name };
        }
    }

    public class ListCollection : ClientObjectCollection<List>
    {
        public ListCollection(ClientRuntimeContext context) : base(context)
        {
        }

        public List GetByTitle(string title)
        {
            return new List(Context);
        }
    }

    public class List : ClientObject
    {
        public List(ClientRuntimeContext context) : base(context)
        {
        }

        public ListItemCollection GetItems(CamlQuery query)
        {
            return new ListItemCollection(Context);
        }
    }

    public class ListItem
    {
    }

    public class ListItemCollection : ClientObjectCollection<ListItem>
    {
        public ListItemCollection(ClientRuntimeContext context) : base(context)
        {
        }
    }

    public class CamlQuery
    {
        public string ViewXml { get; set; }

        public static CamlQuery CreateAllItemsQuery(int rowLimit)
        {
            return new CamlQuery { ViewXml = "<View Scope=\"RecursiveAll\"><RowLimit>" + rowLimit + "</RowLimit></View>" };
        }
    }

    public class RoleDefinition
    {
        public string Name { get; set; }
    }

    public class RoleAssignment : ClientObject
    {
        public RoleAssignment(ClientRuntimeContext context) : base(context)
        {
            Member = new Principal(context);
        }

        public Principal Member { get; }
        public IEnumerable<RoleDefinition> RoleDefinitionBindings { get; set; } = new RoleDefinition[0];
    }

    public class RoleAssignmentCollection : ClientObjectCollection<RoleAssignment>
    {
        public RoleAssignmentCollection(ClientRuntimeContext context) : base(context)
        {
        }
    }
}
