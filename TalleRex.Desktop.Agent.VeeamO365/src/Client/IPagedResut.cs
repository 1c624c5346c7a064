using System.Collections.Generic;
using TalleRex.Desktop.Agent.VeeamO365.Model;

namespace TalleRex.Desktop.Agent.VeeamO365.Client
{
    /// <summary>
    /// A page of a listing: its items, the page size the server used, and the links, where "next"
    /// is present while more pages follow.
    /// </summary>
    public interface IPagedResut<T>
    {
        int? Limit { get; }

        List<T> Results { get; }

        Dictionary<string, RESTLinkHAL> Links { get; }
    }
}
