// Stand-in for the tenant administration part of the SharePoint Online client object model
// (Microsoft.Online.SharePoint.TenantAdministration). Requests are queued on the context, whose
// ExecuteQuery throws NotSupportedException, so no tenant is changed or read.
using System.Collections.Generic;
using Microsoft.SharePoint.Client;

namespace Microsoft.Online.SharePoint.TenantAdministration
{
    public class Tenant : ClientObject
    {
        public Tenant(ClientRuntimeContext context) : base(context)
        {
        }

        public long StorageQuota { get; set; }

        public SPOSitePropertiesEnumerable GetSiteProperties(int startIndex, bool includeDetail)
        {
            return new SPOSitePropertiesEnumerable(Context);
        }

        public SiteProperties GetSitePropertiesByUrl(string url, bool includeDetail)
        {
            return new SiteProperties(Context) { Url = url };
        }

        public Site GetSiteByUrl(string url)
        {
            return new Site(Context);
        }

        public void SetSiteAdmin(string siteUrl, string loginName, bool isSiteAdmin)
        {
        }

        public SpoOperation CreateSite(SiteCreationProperties siteCreationProperties)
        {
            return new SpoOperation(Context);
        }

        public SpoOperation RemoveSite(string siteUrl)
        {
            return new SpoOperation(Context);
        }

        public SpoOperation RemoveDeletedSite(string siteUrl)
        {
            return new SpoOperation(Context);
        }
    }

    public class SpoOperation : ClientObject
    {
        public SpoOperation(ClientRuntimeContext context) : base(context)
        {
        }

        public bool IsComplete { get; set; }
    }

    public class SiteProperties : ClientObject
    {
        public SiteProperties(ClientRuntimeContext context) : base(context)
        {
        }

        public string Url { get; set; }
        public string Title { get; set; }
        public string Owner { get; set; }
        public uint Lcid { get; set; }
        public long StorageMaximumLevel { get; set; }
        public long StorageWarningLevel { get; set; }
        public long StorageUsage { get; set; }
    }

    public class SPOSitePropertiesEnumerable : ClientObjectCollection<SiteProperties>
    {
        public SPOSitePropertiesEnumerable(ClientRuntimeContext context) : base(context)
        {
        }
    }

    public class SiteCreationProperties
    {
        public string Url { get; set; }
        public string Title { get; set; }
        public string Owner { get; set; }
        public string Template { get; set; }
        public long StorageMaximumLevel { get; set; }
        public double UserCodeMaximumLevel { get; set; }
        public uint Lcid { get; set; }
    }
}
