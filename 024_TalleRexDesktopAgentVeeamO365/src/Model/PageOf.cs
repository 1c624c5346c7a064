using System.Collections.Generic;
using System.Runtime.Serialization;
using TalleRex.Desktop.Agent.VeeamO365.Client;

namespace TalleRex.Desktop.Agent.VeeamO365.Model
{
    /// <summary>
    /// A page of a listing: the offset and limit the server used, its items, and its links
    /// ("next" while more pages follow).
    /// </summary>
    [DataContract]
    public class PageOf<T> : IPagedResut<T>
    {
        [DataMember(Name = "offset", EmitDefaultValue = false)]
        public int? Offset { get; set; }

        [DataMember(Name = "limit", EmitDefaultValue = false)]
        public int? Limit { get; set; }

        [DataMember(Name = "results", EmitDefaultValue = false)]
        public List<T> Results { get; set; } = new List<T>();

        [DataMember(Name = "_links", EmitDefaultValue = false)]
        public Dictionary<string, RESTLinkHAL> Links { get; set; } = new Dictionary<string, RESTLinkHAL>();
    }

    public class PageOfRESTUser : PageOf<RESTUser> { }

    public class PageOfRESTGroup : PageOf<RESTGroup> { }

    public class PageOfRESTGroupMember : PageOf<RESTGroupMember> { }

    public class PageOfRESTSite : PageOf<RESTSite> { }

    public class PageOfRESTTeam : PageOf<RESTTeam> { }

    public class PageOfRESTJobSession : PageOf<RESTJobSession> { }

    public class PageOfRESTLogItem : PageOf<RESTLogItem> { }

    public class PageOfRESTJobSessionObject : PageOf<RESTJobSessionObject> { }
}
