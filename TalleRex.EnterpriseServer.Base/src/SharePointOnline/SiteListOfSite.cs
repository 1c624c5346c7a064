using System;
using TalleRex.Providers.Base.MicrosoftOnlineServices;

namespace TalleRex.EnterpriseServer.Base.SharePointOnline;

/// <summary>
/// A list of a SharePoint site together with the URL and title of its site.
/// </summary>
[Serializable]
public class SiteListOfSite : SiteList
{
    public SiteListOfSite()
    {
    }

    /// <summary>
    /// Copies the list's own fields; SiteUrl and SiteTitle are left for the caller to set.
    /// </summary>
    public SiteListOfSite(SiteList list)
    {
        Id = list.Id;
        Name = list.Name;
        Type = list.Type;
    }

    public string SiteUrl { get; set; }

    public string SiteTitle { get; set; }
}
