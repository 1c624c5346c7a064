// Stand-in for Microsoft.Exchange.WebServices (EWS Managed API): the service object, its OAuth
// credentials and connection settings, and the requests that TalleRex.EnterpriseServer.Code's EWS mailbox export
// (MailboxArchiveServiceEws, RequestsLimiter, ProcessEwsMailboxOptions, FolderWithMessageCounter)
// makes. The service keeps what its caller sets; there is no Exchange server here, so each request
// (folder hierarchy sync, item search, item bind, property and attachment loads) refuses with
// NotSupportedException.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion
    {
        Exchange2013_SP1
    }

    [Flags]
    public enum TraceFlags
    {
        None = 0,
        EwsResponse = 4
    }

    public enum ConnectingIdType
    {
        PrincipalName,
        SID,
        SmtpAddress
    }

    /// <summary>The mailbox a connection acts for.</summary>
    public class ImpersonatedUserId
    {
        public ImpersonatedUserId(ConnectingIdType idType, string id)
        {
            IdType = idType;
            Id = id;
        }

        public ConnectingIdType IdType { get; private set; }

        public string Id { get; private set; }
    }

    /// <summary>A connection to an Exchange mailbox server, carrying the credentials and settings its requests present.</summary>
    public class ExchangeService
    {
        private readonly Dictionary<string, string> _httpHeaders = new Dictionary<string, string>();

        public ExchangeService(ExchangeVersion requestedServerVersion)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; private set; }

        public ExchangeCredentials Credentials { get; set; }

        public bool TraceEnabled { get; set; }

        public TraceFlags TraceFlags { get; set; }

        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        public Uri Url { get; set; }

        /// <summary>Milliseconds a request may take.</summary>
        public int Timeout { get; set; }

        public IDictionary<string, string> HttpHeaders
        {
            get { return _httpHeaders; }
        }

        public Task<ChangeCollection<FolderChange>> SyncFolderHierarchy(FolderId syncFolderId, PropertySet propertySet, string syncState)
        {
            throw Refuse("ExchangeService.SyncFolderHierarchy");
        }

        public Task<ServiceResponseCollection<ServiceResponse>> LoadPropertiesForItems(IEnumerable<Item> items, PropertySet propertySet)
        {
            throw Refuse("ExchangeService.LoadPropertiesForItems");
        }

        internal static NotSupportedException Refuse(string member)
        {
            return new NotSupportedException(member + ": no Exchange Web Services server is reachable from this build (the EWS client is a stand-in).");
        }
    }

    /// <summary>A bearer token presented as the credentials of an EWS connection.</summary>
    public sealed class OAuthCredentials : ExchangeCredentials
    {
        public OAuthCredentials(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public class Mailbox
    {
        public Mailbox(string smtpAddress)
        {
            Address = smtpAddress;
        }

        public string Address { get; private set; }
    }

    public abstract class ServiceId
    {
        public string UniqueId { get; set; }
    }

    public class FolderId : ServiceId
    {
        public FolderId(WellKnownFolderName folderName, Mailbox mailbox)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        public WellKnownFolderName? FolderName { get; private set; }

        public Mailbox Mailbox { get; private set; }
    }

    public class ItemId : ServiceId
    {
    }

    /// <summary>A mailbox folder as an EWS response gives it.</summary>
    public class Folder
    {
        public FolderId Id { get; set; }

        public FolderId ParentFolderId { get; set; }

        public string DisplayName { get; set; }

        public string FolderClass { get; set; }

        public int TotalCount { get; set; }

        public WellKnownFolderName? WellKnownFolderName { get; set; }

        public System.Threading.Tasks.Task Load()
        {
            throw ExchangeService.Refuse("Folder.Load");
        }

        public System.Threading.Tasks.Task Load(PropertySet propertySet)
        {
            throw ExchangeService.Refuse("Folder.Load");
        }

        public Task<FindItemsResults<Item>> FindItems(ItemView view)
        {
            throw ExchangeService.Refuse("Folder.FindItems");
        }
    }

    public class FolderChange
    {
        public Folder Folder { get; set; }

        public FolderId FolderId { get; set; }
    }

    public class ChangeCollection<TChange> : IEnumerable<TChange>
    {
        private readonly List<TChange> _changes = new List<TChange>();

        public int Count
        {
            get { return _changes.Count; }
        }

        public IEnumerator<TChange> GetEnumerator()
        {
            return _changes.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One page of a folder's items, by offset.</summary>
    public class ItemView
    {
        public ItemView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; private set; }

        public int Offset { get; set; }

        public PropertySet PropertySet { get; set; }
    }

    public class FindItemsResults<TItem>
    {
        public FindItemsResults()
        {
            Items = new List<TItem>();
        }

        public List<TItem> Items { get; private set; }

        public bool MoreAvailable { get; set; }
    }

    public enum ServiceResult
    {
        Success,
        Warning,
        Error
    }

    public class ServiceResponse
    {
        public ServiceResponse()
        {
            ErrorDetails = new Dictionary<string, string>();
            ErrorProperties = new List<PropertyDefinitionBase>();
        }

        public ServiceResult Result { get; set; }

        public string ErrorMessage { get; set; }

        public IDictionary<string, string> ErrorDetails { get; private set; }

        public IList<PropertyDefinitionBase> ErrorProperties { get; private set; }
    }

    public class GetItemResponse : ServiceResponse
    {
        public Item Item { get; set; }
    }

    public class ServiceResponseCollection<TResponse> : List<TResponse> where TResponse : ServiceResponse
    {
    }

    /// <summary>The server answered a request with an error.</summary>
    public class ServiceResponseException : Exception
    {
        public ServiceResponseException(string message)
            : base(message)
        {
        }
    }

    /// <summary>The server asks the client to wait before its next request.</summary>
    public class ServerBusyException : ServiceResponseException
    {
        public ServerBusyException(string message, int backOffMilliseconds)
            : base(message)
        {
            BackOffMilliseconds = backOffMilliseconds;
        }

        public int BackOffMilliseconds { get; private set; }
    }

    /// <summary>A property of an item could not be read; Name is the property's.</summary>
    public class ServiceObjectPropertyException : Exception
    {
        public ServiceObjectPropertyException(string message, string name)
            : base(message)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
